// Replacement for the LZString C# library member this plug-in calls: LZ-string
// compression to Base64, in the format that the npm package lz-string reads back
// with LZString.decompressFromBase64.
using System.Collections.Generic;
using System.Text;

namespace LZStringCSharp
{
    public static class LZString
    {
        private const string KeyStrBase64 = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=";

        public static string CompressToBase64(string input)
        {
            if (input == null)
            {
                return "";
            }

            var result = new StringBuilder(Compress(input));
            while (result.Length % 4 != 0)
            {
                result.Append('=');
            }
            return result.ToString();
        }

        // LZ-string's _compress with 6 bits per output character. Input is read
        // as UTF-16 code units, like JavaScript's charAt.
        private static string Compress(string input)
        {
            var writer = new BitWriter();
            var dictionary = new Dictionary<string, int>();
            var dictionaryToCreate = new HashSet<string>();
            var w = "";
            var enlargeIn = 2;
            var dictSize = 3;
            var numBits = 2;

            foreach (var ch in input)
            {
                var c = ch.ToString();
                if (!dictionary.ContainsKey(c))
                {
                    dictionary[c] = dictSize++;
                    dictionaryToCreate.Add(c);
                }

                var wc = w + c;
                if (dictionary.ContainsKey(wc))
                {
                    w = wc;
                }
                else
                {
                    WritePhrase(writer, w, dictionary, dictionaryToCreate, ref enlargeIn, ref numBits);
                    dictionary[wc] = dictSize++;
                    w = c;
                }
            }

            if (w.Length > 0)
            {
                WritePhrase(writer, w, dictionary, dictionaryToCreate, ref enlargeIn, ref numBits);
            }

            // End of stream marker, then flush the last partial character.
            writer.Write(2, numBits);
            writer.Flush();
            return writer.ToString();
        }

        private static void WritePhrase(BitWriter writer, string w, Dictionary<string, int> dictionary,
            HashSet<string> dictionaryToCreate, ref int enlargeIn, ref int numBits)
        {
            if (dictionaryToCreate.Remove(w))
            {
                // A new single character: marker 0 then 8 bits, or marker 1 then 16 bits.
                int code = w[0];
                if (code < 256)
                {
                    writer.Write(0, numBits);
                    writer.Write(code, 8);
                }
                else
                {
                    writer.Write(1, numBits);
                    writer.Write(code, 16);
                }
                Enlarge(ref enlargeIn, ref numBits);
            }
            else
            {
                writer.Write(dictionary[w], numBits);
            }
            Enlarge(ref enlargeIn, ref numBits);
        }

        private static void Enlarge(ref int enlargeIn, ref int numBits)
        {
            enlargeIn--;
            if (enlargeIn == 0)
            {
                enlargeIn = 1 << numBits;
                numBits++;
            }
        }

        // Packs bits (least significant bit of each value first) into 6-bit
        // Base64 characters, first bit in the highest position.
        private sealed class BitWriter
        {
            private readonly StringBuilder m_Output = new StringBuilder();
            private int m_Value;
            private int m_Position;

            public void Write(int value, int bitCount)
            {
                for (var i = 0; i < bitCount; i++)
                {
                    WriteBit(value & 1);
                    value >>= 1;
                }
            }

            // Like lz-string, always pads with 1 to 6 zero bits, so a full last
            // character is followed by one more.
            public void Flush()
            {
                do
                {
                    WriteBit(0);
                }
                while (m_Position != 0);
            }

            private void WriteBit(int bit)
            {
                m_Value = (m_Value << 1) | bit;
                m_Position++;
                if (m_Position == 6)
                {
                    m_Output.Append(KeyStrBase64[m_Value]);
                    m_Value = 0;
                    m_Position = 0;
                }
            }

            public override string ToString()
            {
                return m_Output.ToString();
            }
        }
    }
}
