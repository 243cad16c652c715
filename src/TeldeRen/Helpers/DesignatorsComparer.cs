/*
 * Orders designator strings by splitting each into a non-digit prefix, a digit run and a
 * remainder, and comparing those three parts in turn.
 */
using System;
using System.Text.RegularExpressions;

namespace TeldeRen.Helpers
{
    public static class DesignatorsComparer
    {
        // Designator order: the letters, then the number by value, so R2 comes before R10.
        public static int Compare(string x, string y)
        {
            // A null designator is treated as empty; "R10A" splits into "R", "10" and "A".
            var mx = Regex.Match(x ?? "", @"^(\D*)(\d*)(.*)$");
            var my = Regex.Match(y ?? "", @"^(\D*)(\d*)(.*)$");
            var result = string.Compare(mx.Groups[1].Value, my.Groups[1].Value, StringComparison.OrdinalIgnoreCase);
            if (result == 0)
            {
                // Both runs parse only when neither is empty; otherwise the ordinal fallback puts
                // "R" before "R1". Leading zeros tie, so "R02" against "R2" is settled by the
                // remainders.
                result = decimal.TryParse(mx.Groups[2].Value, out var nx) && decimal.TryParse(my.Groups[2].Value, out var ny)
                    ? nx.CompareTo(ny)
                    : string.Compare(mx.Groups[2].Value, my.Groups[2].Value, StringComparison.Ordinal);
            }

            return result != 0 ? result : string.Compare(mx.Groups[3].Value, my.Groups[3].Value, StringComparison.OrdinalIgnoreCase);
        }
    }
}
