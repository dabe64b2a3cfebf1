/*
 * Checks Length.Parse without a units provider: feet, inches and a fraction give 2133.6 + 1.5875
 * mm, inches may be negative, and a plain number is read as millimetres.
 */
using TALLENEX.Shared.Utility;
using Xunit;

namespace TALLENEX.Tests.Utility
{
    public class LengthTests
    {
        [Fact]
        public void FeetAndInchesParseToMillimeters()
        {
            Assert.Equal(7 * 304.8 + 25.4 / 16, Length.Parse("7' 0 1/16\"").Millimeters, 6);
            Assert.Equal(-7 * 25.4, Length.Parse("-7\"").Millimeters, 6);
            Assert.Equal(12.5, Length.Parse("12.5").Millimeters, 6);
        }
    }
}
