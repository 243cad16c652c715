using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace TeldeRen.Helpers
{
    public class Parse
    {
        public static bool ParseDouble(string input, out double output)
        {
            output = 0;
            var culture = CultureInfo.InvariantCulture;
            if (Regex.IsMatch(input, @"^(:?[\d,]+\.)*\d+$"))
            {
                culture = new CultureInfo("en-US");
            }
            else if (Regex.IsMatch(input, @"^(:?[\d.]+,)*\d+$"))
            {
                culture = new CultureInfo("de-DE");
            }
            var numberStyles = NumberStyles.Number;
            double tempOutput;
            var isValid = Double.TryParse(input, numberStyles, culture, out tempOutput);
            if (!isValid) return false;
            output = tempOutput;
            return true;
        }
    }
}
