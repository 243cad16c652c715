/*
 * Converts between integer internal lengths and mils or millimetres, where 10000 internal units
 * make one mil and one mil is 0.0254 mm. It also parses user text with an optional unit suffix
 * into internal units.
 */
using System;

namespace TeldeRen.Helpers
{
    public static class Units
    {
        public enum Unit
        {
            mil,
            mm
        }

        public static decimal ToBoardUnit(this int value, Unit unit)
        {
            // Example: 254000 gives 25.4 mil, or 254000 × 0.0254 / 10000 = 0.64516, which rounds
            // to 0.645 mm.
            return unit == Unit.mil ? Math.Round(value / 10000m, 3) : Math.Round(value * 0.0254m / 10000, 3);
        }

        public static int ToInternal(decimal value, Unit unit)
        {
            // The cast truncates, and it throws OverflowException beyond int range: 300000 mil
            // would be 3,000,000,000.
            return unit == Unit.mil ?
                (int)(value * 10000) :
                (int)(value * 10000 / 0.0254m);
        }

        public static bool TryParseToInternal(string strValue, Unit unit, out int result)
        {
            result = 0;
            // A null strValue throws here; checking after Trim makes whitespace-only input return
            // false.
            strValue = strValue.Trim().ToLower();

            if (string.IsNullOrEmpty(strValue))
            {
                return false;
            }

            if (strValue.IndexOf(' ') >= 0)
            {
                strValue.Remove(strValue.IndexOf(' '));
            }

            var num = strValue;

            // "mm" is checked before "mil", and a found suffix overrides the unit argument.
            // Example: "2.5mm" gives num "2.5" and unit mm, so 2.5 × 10000 / 0.0254 = 984251.96…
            // truncates to 984251.
            var mmidx = strValue.IndexOf("mm", StringComparison.OrdinalIgnoreCase);
            if (mmidx >= 0)
            {
                num = strValue.Substring(0, mmidx);
                unit = Unit.mm;
            }
            else
            {
                var milidx = strValue.IndexOf("mil", StringComparison.OrdinalIgnoreCase);

                if (milidx >= 0)
                {
                    num = strValue.Substring(0, milidx);
                    unit = Unit.mil;
                }
            }

            // The number is parsed with the current culture.
            if (!decimal.TryParse(num, out decimal resultInMm)) return false;
            
            try
            {
                result = ToInternal(resultInMm, unit);
                return true;
            }
            catch (OverflowException)
            {
            }
            return false;
        }
    }
}
