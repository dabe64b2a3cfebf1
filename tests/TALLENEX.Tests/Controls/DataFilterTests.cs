/*
 * Passes strings and values through the editor data filters in both directions and checks the
 * converted values, the text shown and the flags set on the arguments. Args builds the argument
 * object by reflection, allowing a non-public constructor. ToEditor parses display text into a
 * value and hands back the arguments so tests can read Handled and IsValid, while ToDisplay
 * formats a value as a string.
 */
using System;
using Infragistics.Win;
using TALLENEX.Shared.Controls;
using TALLENEX.Shared.Utility;
using Xunit;

namespace TALLENEX.Tests.Controls
{
    public class DataFilterTests
    {
        /// <summary>
        /// The suite makes these arguments itself when an editor converts a value.
        /// </summary>
        private static EditorDataFilterConvertArgs Args(ConversionDirection direction, object value, Type type, object context)
        {
            // Constructor arguments are the direction, the value, the target type and the context,
            // in that order.
            return (EditorDataFilterConvertArgs)Activator.CreateInstance(typeof(EditorDataFilterConvertArgs),
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public,
                null, new object[] { direction, value, type, context }, null);
        }

        private static object ToEditor(IEditorDataFilter filter, string text, out EditorDataFilterConvertArgs args)
        {
            args = Args(ConversionDirection.DisplayToEditor, text, typeof(object), null);
            return filter.Convert(args);
        }

        private static object ToDisplay(IEditorDataFilter filter, object value)
        {
            return filter.Convert(Args(ConversionDirection.EditorToDisplay, value, typeof(string), null));
        }

        [Fact]
        public void LengthFilterReadsAndWritesMillimetresOrFeetAndInches()
        {
            EditorDataFilterConvertArgs args;
            LengthEditorDataFilter metric = new LengthEditorDataFilter(UnitsOfMeasurement.Metric);
            // Metric text is read as millimetres.
            Assert.Equal(12.5, ((Length)ToEditor(metric, "12.5", out args)).Millimeters, 6);
            Assert.True(args.Handled && args.IsValid);
            // The expected text is built with the same format, so the check holds in any culture.
            Assert.Equal((1234.5).ToString("#0.000"), ToDisplay(metric, (Length)1234.5));

            LengthEditorDataFilter imperial = new LengthEditorDataFilter(UnitsOfMeasurement.Imperial, 16);
            Length length = Length.Parse("7' 0 1/8\"");
            // Imperial text round-trips: 7' 0 1/8" parses, shows unchanged and reads back to the
            // same millimetres.
            Assert.Equal("7' 0 1/8\"", ToDisplay(imperial, length));
            Assert.Equal(length.Millimeters, ((Length)ToEditor(imperial, "7' 0 1/8\"", out args)).Millimeters, 6);
            // Unreadable text sets IsValid to false instead of throwing.
            ToEditor(imperial, "nonsense", out args);
            Assert.False(args.IsValid);
        }

        [Fact]
        public void MassFilterConvertsInItsUnits()
        {
            EditorDataFilterConvertArgs args;
            MassEditorDataFilter filter = new MassEditorDataFilter(UnitsOfMass.Pounds);
            Mass mass = (Mass)ToEditor(filter, "2.5", out args);
            Assert.Equal(2.5, mass.Pounds, 6);
            Assert.Equal((2.5).ToString("#0.000"), ToDisplay(filter, mass));

            // Only the display follows Units; the same mass then shows its kilogram value.
            filter.Units = UnitsOfMass.Kilograms;
            Assert.Equal(mass.Kilograms.ToString("#0.000"), ToDisplay(filter, mass));
        }
            [Fact]
        public void NthPowerFilterUpdatesThePowerOfTheColumn()
        {
            System.Data.DataTable table = new System.Data.DataTable();
            table.Columns.Add("Inertia", typeof(NthPower));
            table.Rows.Add((NthPower)4);
            using (Infragistics.Win.UltraWinGrid.UltraGrid grid = new Infragistics.Win.UltraWinGrid.UltraGrid())
            {
                grid.DataSource = table;
                Infragistics.Win.UltraWinGrid.UltraGridCell cell = grid.Rows[0].Cells["Inertia"];
                // The cell is passed as the conversion context, and its column Tag holds the
                // NthPower 4.
                cell.Column.Tag = (NthPower)4;

                NthPowerEditorDataFilter filter = new NthPowerEditorDataFilter(UnitsOfMeasurement.Metric, UnitsOfNthPower.MetersToPowerN);
                EditorDataFilterConvertArgs args = Args(ConversionDirection.DisplayToEditor, "2", typeof(NthPower), cell);
                NthPower value = (NthPower)filter.Convert(args);
                // Text "2" in metres to the nth power reads as 2.0 metres, and the display uses g6
                // formatting.
                Assert.Equal(2.0, value.Meters, 6);
                Assert.Equal(value.Meters.ToString("g6"), ToDisplay(filter, value));

                // Switching units changes only how the same value is shown.
                filter.UnitsOfNthPower = UnitsOfNthPower.MillimetersToPowerN;
                Assert.Equal(value.Millimeters.ToString("g6"), ToDisplay(filter, value));
            }
        }

        [Fact]
        public void EnumFilterShowsAndReadsCaptions()
        {
            EnumDataFilter filter = new EnumDataFilter();
            // The display text is the enum value's localised caption; converting it back with
            // DayOfWeek as the target type gives Tuesday again.
            string text = (string)ToDisplay(filter, DayOfWeek.Tuesday);
            Assert.Equal(TALLENEX.Shared.StruCad.SystemStringHandler.GetLocalisedEnumValue(DayOfWeek.Tuesday), text);
            EditorDataFilterConvertArgs args = Args(ConversionDirection.DisplayToEditor, text, typeof(DayOfWeek), null);
            Assert.Equal(DayOfWeek.Tuesday, filter.Convert(args));
            Assert.True(args.Handled);
        }
    }
}
