/*
 * Xunit tests check that the unit value types (Length, Area, Volume, Mass, NthPower) parse and
 * format according to whatever IUnitsProvider is passed in. A private settable provider supplies
 * those units, two shared instances fix metric and imperial lengths, and other tests build
 * instances inline to choose area, volume, mass or power units. Assertions compare base-unit
 * properties and formatted text, and check the exceptions raised for notation or format codes that
 * are not accepted.
 */
using System;
using TALLENEX.Shared.Utility;
using Xunit;

namespace TALLENEX.Tests.Utility
{
    public class UnitsTests
    {
        /// <summary>
        /// Settable provider, so each test sets only the units it needs and the rest keep their
        /// enum defaults; ImperialPrecision starts at 16, so imperial output rounds to sixteenths
        /// of an inch.
        /// </summary>
        class UnitsProvider : IUnitsProvider
        {
            public UnitsOfMeasurement Units { get; set; }
            public UnitsOfMass UnitsOfMass { get; set; }
            public int ImperialPrecision { get; set; } = 16;
            public UnitsOfArea UnitsOfArea { get; set; }
            public UnitsOfVolume UnitsOfVolume { get; set; }
            public UnitsOfNthPower UnitsOfNthPower { get; set; }
            public InchDisplayStyle InchesDisplayStyle { get; set; }
        }

        static readonly UnitsProvider Metric = new UnitsProvider { Units = UnitsOfMeasurement.Metric };
        static readonly UnitsProvider Imperial = new UnitsProvider { Units = UnitsOfMeasurement.Imperial };

        [Fact]
        public void LengthsFollowTheProvidersUnits()
        {
            // 7 ft is 7 × 304.8 mm and 1/16 in is 25.4 / 16 mm; the last argument compares to six
            // decimal places.
            Assert.Equal(7 * 304.8 + 25.4 / 16, Length.Parse("7' 0 1/16\"", Imperial).Millimeters, 6);
            Assert.Equal(12.5, Length.Parse("12.5", Metric).Millimeters, 6);

            Length length = 1000.0;
            // 1000 mm is 39.370 in, or 3 ft 3.370 in; 0.370 × 16 = 5.92 rounds to 6/16, which is
            // shown reduced as 3/8.
            Assert.Equal("3' 3 3/8\"", length.ToString(Imperial));
            Assert.Equal("1000.000", length.ToString(Metric));
        }

        [Fact]
        public void FractionRoundedUpToAWholeInchCarriesIntoTheFoot()
        {
            // 304.3 mm is 11.980 in; 0.980 × 16 = 15.69 rounds to 16/16, a whole inch, so the
            // total of 12 inches is shown as 1' 0".
            Length length = 12 * 25.4 - 0.5;
            Assert.Equal("1' 0\"", length.ToString(Imperial));
            // A negative length under one foot keeps its sign on the fraction and shows no feet
            // part.
            Assert.Equal("-3/8\"", ((Length)(-25.4 * 3 / 8)).ToString(Imperial));
        }

        [Fact]
        public void LengthTextThatMatchesNoNotationIsRejected()
        {
            Length result;
            // A spelled-out unit is not accepted: Parse throws where TryParse returns false.
            Assert.Throws<FormatException>(() => Length.Parse("7 feet", Imperial));
            Assert.False(Length.TryParse("7 feet", Imperial, out result));
            // The foot mark is rejected under metric units but accepted under imperial ones.
            Assert.False(Length.TryParse("7'", Metric, out result));
            Assert.True(Length.TryParse("7'", Imperial, out result));
            Assert.Equal(7 * 304.8, result.Millimeters, 6);
        }

        [Fact]
        public void AreasVolumesAndMassesParseAndFormatInTheProvidersUnits()
        {
            UnitsProvider provider = new UnitsProvider { Units = UnitsOfMeasurement.Imperial, UnitsOfArea = UnitsOfArea.InchesSquared, UnitsOfVolume = UnitsOfVolume.FeetCubed, UnitsOfMass = UnitsOfMass.ShortTons };

            Area area = Area.Parse("2", provider);
            // One square inch is 25.4² = 645.16 mm².
            Assert.Equal(2 * 645.16, area.MillimetersSquared, 6);
            Assert.Equal("2.000", area.ToString(provider));
            Assert.Equal("1290.320", area.ToString(new UnitsProvider { UnitsOfArea = UnitsOfArea.MillimetersSquared }));

            Volume volume = Volume.Parse("1", provider);
            // 1 ft³ is 304.8³ ≈ 28,316,846.6 mm³, which is 0.028 m³ to three places.
            Assert.Equal(304.8 * 304.8 * 304.8, volume.MillimetersCubed, 3);
            Assert.Equal("0.028", volume.ToString(new UnitsProvider { UnitsOfVolume = UnitsOfVolume.MetersCubed }));

            Mass mass = Mass.Parse("1", provider);
            // A short ton is 2000 lb, or 907.18474 kg.
            Assert.Equal(907.18474, mass.Kilograms, 6);
            Assert.Equal("2000.000", mass.ToString(new UnitsProvider { UnitsOfMass = UnitsOfMass.Pounds }));
            Assert.Equal("907.185", mass.ToString((IUnitsProvider)null));
        }

        [Fact]
        public void FormatCodesPickTheUnitAndUnknownCodesAreRejected()
        {
            // 1,500,000 mm² is 1.5 m² under the "M" code.
            Area area = 1500000.0;
            Assert.Equal("1.500", area.ToString("M", null));
            Assert.Equal("1500000.000", area.ToString("MM", null));
            Mass mass = 500.0;
            // 500 under "MT" prints as .500, with no leading zero.
            Assert.Equal(".500", mass.ToString("MT", null));

            Assert.Throws<FormatException>(() => area.ToString("X", null));
            Assert.Throws<FormatException>(() => mass.ToString("K", null));
            Assert.Throws<FormatException>(() => Area.Parse("two", Metric));
        }

        [Fact]
        public void NthPowersConvertByTheirPower()
        {
            // At power 4, 1 m⁴ = 1000⁴ = 1e12 mm⁴, so metres give 1 and inches divide by 25.4⁴.
            NthPower secondMoment = new NthPower(4, 1e12);
            Assert.Equal("1", secondMoment.ToString(new UnitsProvider { UnitsOfNthPower = UnitsOfNthPower.MetersToPowerN }));
            Assert.Equal("1e+12", secondMoment.ToString(new UnitsProvider { UnitsOfNthPower = UnitsOfNthPower.MillimetersToPowerN }));
            Assert.Equal(1e12 / Math.Pow(25.4, 4), secondMoment.TotalInches, 6);

            // At power 2, 2,500,000 / 1000² = 2.5.
            Assert.Equal("2.500", string.Format(new NthPowerFormatter(), "{0:M}", new NthPower(2, 2500000)));

            Assert.Equal(5, NthPower.Parse("5", new UnitsProvider { UnitsOfNthPower = UnitsOfNthPower.MillimetersToPowerN }).Millimeters);
            Assert.Throws<NthPowerException>(() => new NthPower(21));
        }

        [Fact]
        public void NthPowerParsedInMetresInchesOrFeetKeepsItsNumber()
        {
            // Parsed values scale as a first power: 5 m gives 5000 mm, 2 in gives 50.8 mm and 2 ft
            // gives 609.6 mm.
            Assert.Equal(5000, NthPower.Parse("5", null).Millimeters, 6);
            Assert.Equal(2 * 25.4, NthPower.Parse("2", new UnitsProvider { Units = UnitsOfMeasurement.Imperial, UnitsOfNthPower = UnitsOfNthPower.InchesToPowerN }).Millimeters, 6);
            Assert.Equal(2 * 304.8, NthPower.Parse("2", Imperial).Millimeters, 6);
        }

        [Fact]
        public void DefaultNthPowerConvertsAtPowerZero()
        {
            // A default instance has power zero, where every conversion factor raised to the power
            // is 1, so all units read the same number.
            NthPower unset = new NthPower();
            Assert.Equal(0, unset.Meters);
            unset.Millimeters = 5;
            Assert.Equal(5, unset.Meters);
            Assert.Equal(5, unset.TotalFeet);
            unset.TotalInches = 2;
            Assert.Equal(2, unset.Millimeters);
        }
    }
}
