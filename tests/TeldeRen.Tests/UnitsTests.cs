/*
 * Checks Units.TryParseToInternal. A case-insensitive mm or mil suffix overrides the default unit,
 * and leading spaces are allowed. A bare number takes the default, and text without a number
 * fails.
 */
using TeldeRen.Helpers;
using Xunit;

namespace TeldeRen.Tests
{
    public class UnitsTests
    {
        [Fact]
        public void TryParseToInternalReadsTheUnitFromTheSuffixOrTakesTheGivenOne()
        {
            Assert.True(Units.TryParseToInternal("1.5mm", Units.Unit.mil, out var mm));
            Assert.Equal(590551, mm);
            Assert.True(Units.TryParseToInternal(" 10 MIL", Units.Unit.mm, out var mil));
            Assert.Equal(100000, mil);
            Assert.True(Units.TryParseToInternal("2", Units.Unit.mil, out var bare));
            Assert.Equal(20000, bare);
            // 0.254 mm is 10 mil, which is 100000 internal units, 10000 per mil.
            Assert.True(Units.TryParseToInternal("0.254", Units.Unit.mm, out var bareMm));
            Assert.Equal(100000, bareMm);

            Assert.False(Units.TryParseToInternal("abc", Units.Unit.mm, out _));
            Assert.False(Units.TryParseToInternal("mm", Units.Unit.mm, out _));
            Assert.False(Units.TryParseToInternal("", Units.Unit.mm, out _));
        }
    }
}
