using System;

using Infragistics.Win;

using TALLENEX.Shared.Utility;

namespace TALLENEX.Shared.Controls
{
    /// <summary>
    /// Class to manage the value conversions for the UltraGridCell.
    /// </summary>
    public class MassEditorDataFilter : IEditorDataFilter
    {
        #region Fields

        /// <summary>
        /// Kilograms is the fallback when no unit is given; Units can be changed later.
        /// </summary>
        private UnitsOfMass mUnits = UnitsOfMass.Kilograms;

        #endregion

        #region Constructors

        public MassEditorDataFilter(UnitsOfMass units)
        {
            mUnits = units;
        }

        #endregion

        #region Properties

        public UnitsOfMass Units
        {
            get { return mUnits; }
            set { mUnits = value; }
        }

        #endregion

        #region Implementation of IEditorDataFilter

        /// <summary>
        /// This method is called when the data is transfered between
        /// the editor and the control.
        /// </summary>
        public object Convert(EditorDataFilterConvertArgs conversionArgs)
        {
            // this method will get called when the text is read from the control
            //
            if (ConversionDirection.DisplayToEditor == conversionArgs.Direction)
            {
                // if the string we are getting is valid
                //
                if (conversionArgs.Value is string)
                {
                    // tell the editor that we are taking care of the conversion
                    //
                    conversionArgs.Handled = true;

                    double val;
                    // When parsing fails, val is 0 and a zero mass is returned, marked invalid.
                    conversionArgs.IsValid = double.TryParse((string)conversionArgs.Value, out val);

                    Mass mass = new Mass();

                    //Assigning to mass will throw up invalid entry if not valid
                    switch (mUnits)
                    {
                        case UnitsOfMass.Kilograms:
                            mass.Kilograms = val;
                            break;
                        case UnitsOfMass.MetricTons:
                            mass.MetricTons = val;
                            break;
                        case UnitsOfMass.Pounds:
                            mass.Pounds = val;
                            break;
                        case UnitsOfMass.ShortTons:
                            mass.ShortTons = val;
                            break;
                        case UnitsOfMass.LongTons:
                            mass.LongTons = val;
                            break;
                    }

                    return mass;
                }
            }
            // this method will get called when the text should be set in the control
            //
            else if (ConversionDirection.EditorToDisplay == conversionArgs.Direction)
            {
                // if the object is a Mass object
                //
                if (conversionArgs.Value is Mass)
                {
                    // tell the editor that we are taking care of the conversion
                    //
                    conversionArgs.Handled = true;

                    Mass mass = (Mass)conversionArgs.Value;

                    // Every unit shows three decimals, for example 12.5 as "12.500". An unmatched
                    // unit falls through and returns null while still marked handled.
                    switch (mUnits)
                    {
                        case UnitsOfMass.Kilograms:
                            return mass.Kilograms.ToString("#0.000");
                        case UnitsOfMass.MetricTons:
                            return mass.MetricTons.ToString("#0.000");
                        case UnitsOfMass.Pounds:
                            return mass.Pounds.ToString("#0.000");
                        case UnitsOfMass.ShortTons:
                            return mass.ShortTons.ToString("#0.000");
                        case UnitsOfMass.LongTons:
                            return mass.LongTons.ToString("#0.000");
                    }
                }
            }
            return null;
        }

        #endregion
    }
}
