using System;
using System.Globalization;

using Infragistics.Win;

using TALLENEX.Shared.Utility;

namespace TALLENEX.Shared.Controls
{
    /// <summary>
    /// Class to manage the value conversions for the UltraGridCell.
    /// </summary>
    [Serializable]
    public class LengthEditorDataFilter : IEditorDataFilter 
    {
        #region Fields
      
        /// <summary>
        /// Millimeters takes the plain-number path in Convert. Any other unit reads and writes
        /// feet-and-inches text.
        /// </summary>
        private UnitsOfMeasurement mUnits = UnitsOfMeasurement.Metric;
        private int mImperialPrecision = 16;
        private bool mUseMaskedEdit = true;
        private IFormatProvider mFormatProvider = null;
        private string mFloatingPointFormat = null;
        
        #endregion

        #region Constructors

        public LengthEditorDataFilter(UnitsOfMeasurement units)
        {
            mUnits = units;
        }

        public LengthEditorDataFilter(UnitsOfMeasurement units, int imperialPrecision)
        {
            mUnits = units;
            mImperialPrecision = imperialPrecision;
        }

        /// <summary>
        /// The units and precision are copied once here, so later changes on the provider are not
        /// seen. Masked edit is turned off, so display text comes from Length.ToString with these
        /// units.
        /// </summary>
        public LengthEditorDataFilter(IUnitsProvider unitsProvider, IFormatProvider formatProvider, string floatingPointFormat)
        {
            mUnits = unitsProvider.Units;
            mImperialPrecision = unitsProvider.ImperialPrecision;
            mFloatingPointFormat = floatingPointFormat;
            mFormatProvider = formatProvider;

            mUseMaskedEdit = false;
        }
        #endregion

        #region Properties

        public int ImperialPrecision 
        {
            get { return mImperialPrecision; }
            set { mImperialPrecision = value; }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds text such as 2' 3 1/2" from 2 ft, 3 in and 8/16. A zero fraction stays as 0/16.
        /// </summary>
        private string GetMaskedEditString(Length length)
        {
            bool sign;
            int feet, wholeInch, numerator;
            
            //Calculate the denominator
            int denominator = mImperialPrecision;
            length.GetFeetAndInches(out sign, out feet, out wholeInch, out numerator, denominator);
            
            string sSign = string.Empty;
            if (sign)
                sSign = "-";
     
            //Reduce the fraction
            while (numerator != 0 && numerator % 2 == 0)
            {
                numerator /= 2;
                denominator /= 2;
            }

            return String.Format("{0}{1}' {2} {3}/{4}\"",
               sSign, feet, wholeInch, numerator, denominator);
        }

        #endregion

        #region Implementation of IEditorDataFilter

        /// <summary>
        /// This method is called when the data is transfered between
        /// the editor and the control.
        /// </summary>
        public object Convert(EditorDataFilterConvertArgs conversionArgs) 
        {
            if (mUnits == UnitsOfMeasurement.Metric)
            {
                // this method will get called when the text is read from the control
                //
                if ( ConversionDirection.DisplayToEditor == conversionArgs.Direction ) 
                {
                    // if the string we are getting is valid
                    //
                    if (conversionArgs.Value is string)
                    {
                        // tell the editor that we are taking care of the conversion
                        //
                        conversionArgs.Handled = true;

                        double val;
                        // When parsing fails, val is 0, so a zero length is still returned, marked
                        // invalid.
                        conversionArgs.IsValid = double.TryParse((string)conversionArgs.Value, NumberStyles.Float | NumberStyles.AllowThousands, mFloatingPointFormat == null ? null : mFormatProvider, out val);

                        //Return a length in default units i.e. millimeters
                        return (Length)val;
                    }
                } 
                    // this method will get called when the text should be set in the control
                    //
                else if ( ConversionDirection.EditorToDisplay == conversionArgs.Direction ) 
                {
                    // if the object is a Length object
                    //
                    if (conversionArgs.Value is Length)
                    {
                        // tell the editor that we are taking care of the conversion
                        //
                        conversionArgs.Handled = true;

                        Length length = (Length)conversionArgs.Value;

                        //Ignore any filter provider while getting value as string
                        if (mFloatingPointFormat == null)
                            return length.Millimeters.ToString("#0.000");
                        else
                            return length.Millimeters.ToString(mFloatingPointFormat, mFormatProvider);
                    }
                }
            }
            else //Not default units, UnitOfMeasurement is either Metric or Imperial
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
                        conversionArgs.IsValid = true;  //By default, its valid

                        Length length = new Length();

                        try //To assign value from string, use FeetAndInches because it throws up
                        {
                            // This setter throws FormatException on bad text. The length then
                            // keeps its default value and is returned marked invalid.
                            length.FeetAndInches = (string)conversionArgs.Value;
                        }
                        catch (FormatException)
                        {
                            conversionArgs.IsValid = false;
                        }

                        //Latest user input is in ft & in, this should be in original units
                        //No need to call length.ConvertToUnits(mUnits) because using the 
                        // FeetAndInches value would have already changed the length instance's 
                        //metric value (Units property is read-only but length's value is different).

                        //Finally convert it to unit of measurement and return value
                        return length;
                    }
                }
                // this method will get called when the text should be set in the control
                //
                else if (ConversionDirection.EditorToDisplay == conversionArgs.Direction)
                {
                    // tell the editor that we are taking care of the conversion
                    //
                    conversionArgs.Handled = true;
                    // Handled is set before the type check, so values that are not Length display
                    // as null.
                    conversionArgs.IsValid = true;
                    
                    // if the object is a Length object
                    //
                    if (conversionArgs.Value is Length)
                    {
                        // tell the editor that we are taking care of the conversion
                        //
                        conversionArgs.Handled = true;
                        conversionArgs.IsValid = true;

                        string s = null;

                        if (mUseMaskedEdit) 
                            s = GetMaskedEditString((Length)conversionArgs.Value);
                        else
                        {
                            s = ((Length)conversionArgs.Value).ToString(mUnits, mImperialPrecision);
                        }

                        return s;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            return null;
        }

        #endregion
    }
}
