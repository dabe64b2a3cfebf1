/*
 * Converts a Weld.WeldStatusEnum value for an editor in both directions. Display text is parsed
 * back to the enum by localised enum parsing, and enum values are shown through Weld.FormatStatus.
 * Formatted strings are cached per status in a dictionary that is filled on first use. Conversions
 * it does not recognise are left unhandled and return null.
 */
using System;
using System.Collections.Generic;

using Infragistics.Win;

namespace TALLENEX.Applications.StruWalker.Controls.Welding
{
    public class WeldStatusDataFilter : IEditorDataFilter
    {
        /// <summary>
        /// The cache holds at most one entry per distinct status value.
        /// </summary>
        Dictionary<Weld.WeldStatusEnum, string> mWeldStatusText = new Dictionary<Weld.WeldStatusEnum, string>();

        public WeldStatusDataFilter()
        {
        }

        public object Convert(EditorDataFilterConvertArgs conversionArgs)
        {
            if (conversionArgs.Direction == ConversionDirection.DisplayToEditor)
            {
                if (conversionArgs.Value is string && conversionArgs.DestinationType == typeof(Weld.WeldStatusEnum))
                {
                    conversionArgs.Handled = true;
                    return TALLENEX.Shared.StruCad.SystemStringHandler.ParseLocalisedEnumValue(conversionArgs.DestinationType, (string)conversionArgs.Value);
                }
            }
            else if (conversionArgs.Direction == ConversionDirection.EditorToDisplay)
            {
                if (conversionArgs.Value is Enum)
                {
                    conversionArgs.Handled = true;
                    // The cast assumes the boxed value is a Weld.WeldStatusEnum.
                    Weld.WeldStatusEnum enumValue = (Weld.WeldStatusEnum)conversionArgs.Value;

                    string text = null;
                    if (!mWeldStatusText.TryGetValue(enumValue, out text))
                    {
                        text = Weld.FormatStatus(enumValue);
                        // Add cannot meet a duplicate key here, because TryGetValue has just
                        // missed.
                        mWeldStatusText.Add(enumValue, text);
                    }

                    return text;
                }
            }
            return null;
        }
    }
}
