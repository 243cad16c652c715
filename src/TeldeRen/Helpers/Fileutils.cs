using System.IO;
using System.Linq;

namespace TeldeRen.Helpers
{
    public static class Fileutils
    {
        // Drops the characters a file name may not hold.
        public static string TrimFilepath(string filename)
        {
            var invalid = Path.GetInvalidFileNameChars().Concat(Path.GetInvalidPathChars()).ToArray();
            return new string(filename.Where(c => !invalid.Contains(c)).ToArray());
        }
    }
}
