using System;
using Infragistics.Win;

namespace TALLENEX.Shared.Controls
{
    /// <summary>
    /// Shows enumeration values in a grid as localised text and reads the chosen text back into the
    /// enumeration.
    /// </summary>
    public class EnumDataFilter : IEditorDataFilter
    {
        #region IEditorDataFilter Members

        public object Convert(EditorDataFilterConvertArgs conversionArgs)
        {
            // Check to see if we should convert the displayed text into the editor's value.
            //
            if (conversionArgs.Direction == ConversionDirection.DisplayToEditor)
            {
                // Ensure the value is a string and the destination type is an enumeration.
                //
                if (conversionArgs.Value is string && conversionArgs.DestinationType.IsEnum)
                {
                    conversionArgs.Handled = true;

                    // Return the enumeration value matching the localised text.
                    //
                    return TALLENEX.Shared.StruCad.SystemStringHandler.ParseLocalisedEnumValue(conversionArgs.DestinationType, (string)conversionArgs.Value);
                }
            }
                // Otherwise, check to see if we should convert the editor's value into display text.
                //
            else if (conversionArgs.Direction == ConversionDirection.EditorToDisplay)
            {
                // Any enumeration type is accepted here, whatever the type of the column.
                if (conversionArgs.Value is Enum)
                {
                    conversionArgs.Handled = true;

                    // Convert the underlying enumeration value into a descriptive string.
                    //
                    return TALLENEX.Shared.StruCad.SystemStringHandler.GetLocalisedEnumValue(conversionArgs.Value as Enum);
                }
            }

            return null;
        }

        #endregion
    }
}
