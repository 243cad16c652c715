/*
 * Chooses a culture from the separator pattern before parsing: "1,234.5" parses as en-US,
 * "1.234,5" as de-DE, and anything else uses the invariant culture; a plain "12" matches the first
 * pattern.
 */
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
            return Double.TryParse(input, NumberStyles.Number, culture, out output);
        }
    }
}
