/*
 * Converts between text typed into or shown in an Infragistics editor and an NthPower value,
 * expressing the number in one of four units picked by the measurement system and the power unit.
 * The two settings are fixed by a constructor and can be changed later through the properties;
 * every call to Convert reads their current values. Parsing writes the number into the NthPower
 * held in the edited grid column's Tag and returns that NthPower. Formatting reads the matching
 * unit back out as a six-significant-digit string.
 */
using System;
using Infragistics.Win;
using TALLENEX.Shared.Utility;

namespace TALLENEX.Shared.Controls
{
    public class NthPowerEditorDataFilter : IEditorDataFilter
    {
        private UnitsOfMeasurement mUnits = UnitsOfMeasurement.Metric;
        /// <summary>
        /// Defaults to millimetres, so the one-argument constructor with Imperial units takes the
        /// TotalFeet branch, because this default is not InchesToPowerN.
        /// </summary>
        private UnitsOfNthPower mUnitsOfNthPower = UnitsOfNthPower.MillimetersToPowerN;

        public NthPowerEditorDataFilter(UnitsOfMeasurement units)
        {
            mUnits = units;
        }

        public NthPowerEditorDataFilter(UnitsOfMeasurement units, UnitsOfNthPower unitsOfNthPower)
        {
            mUnits = units;
            mUnitsOfNthPower = unitsOfNthPower;
        }

        public UnitsOfMeasurement Units
        {
            get { return mUnits; }
            set { mUnits = value; }
        }

        public UnitsOfNthPower UnitsOfNthPower
        {
            get { return mUnitsOfNthPower; }
            set { mUnitsOfNthPower = value; }
        }

        #region IEditorDataFilter Members

        /// <summary>
        /// Only handles strings going to the editor and NthPower values going to display; anything
        /// else leaves Handled untouched and yields null.
        /// </summary>
        public object Convert(EditorDataFilterConvertArgs conversionArgs)
        {
            // Check to see if we should convert the displayed text into the editor's value.
            //
            if (conversionArgs.Direction == ConversionDirection.DisplayToEditor)
            {
                if (conversionArgs.Value is string)
                {
                    conversionArgs.Handled = true;

                    double result;
                    // When the text does not parse, IsValid becomes false and result is 0, which
                    // the steps below still store.
                    conversionArgs.IsValid = double.TryParse((string)conversionArgs.Value, out result);

                    // Context must be an UltraGridCell whose column Tag holds an NthPower; the
                    // number is written into that value.
                    Infragistics.Win.UltraWinGrid.UltraGridCell cell = conversionArgs.Context as Infragistics.Win.UltraWinGrid.UltraGridCell;
                    NthPower nthPower = (NthPower)cell.Column.Tag;
                    switch (mUnits)
                    {
                        case UnitsOfMeasurement.Metric:
                            // Any power unit other than MillimetersToPowerN, including the
                            // imperial ones, sets Meters here.
                            if (mUnitsOfNthPower == UnitsOfNthPower.MillimetersToPowerN)
                            {
                                nthPower.Millimeters = result;
                            }
                            else
                            {
                                nthPower.Meters = result;
                            }
                            break;
                        case UnitsOfMeasurement.Imperial:
                            if (mUnitsOfNthPower == UnitsOfNthPower.InchesToPowerN)
                            {
                                nthPower.TotalInches = result;
                            }
                            else
                            {
                                nthPower.TotalFeet = result;
                            }
                            break;
                    }
                    // When mUnits matches neither case, the NthPower comes back without the number
                    // being stored.
                    return nthPower;
                }
            }
            // Otherwise, check to see if we should convert the editor's value into display text.
            //
            else if (conversionArgs.Direction == ConversionDirection.EditorToDisplay)
            {
                if (conversionArgs.Value is NthPower)
                {
                    conversionArgs.Handled = true;

                    NthPower nthPower = (NthPower)conversionArgs.Value;

                    switch (mUnits)
                    {
                        case UnitsOfMeasurement.Metric:
                            if (mUnitsOfNthPower == UnitsOfNthPower.MillimetersToPowerN)
                            {
                                // g6 keeps six significant digits, so 1234567.0 shows as
                                // "1.23457E+06" and 0.0012345678 as "0.00123457".
                                return nthPower.Millimeters.ToString("g6");
                            }
                            return nthPower.Meters.ToString("g6");
                        case UnitsOfMeasurement.Imperial:
                            if (mUnitsOfNthPower == UnitsOfNthPower.InchesToPowerN)
                            {
                                return nthPower.TotalInches.ToString("g6");
                            }
                            return nthPower.TotalFeet.ToString("g6");
                    }
                }
            }

            // Also reached when mUnits is neither Metric nor Imperial, with Handled already set to
            // true.
            return null;
        }

        #endregion
    }
}
