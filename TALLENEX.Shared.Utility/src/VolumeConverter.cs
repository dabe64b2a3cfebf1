using System;
using System.ComponentModel;
using System.Globalization;

namespace TALLENEX.Shared.Utility
{
    /// <summary>
    /// Lets property grids and TypeDescriptor show and edit Volume in the units of the object
    /// being edited.
    /// </summary>
    public class VolumeConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // When the edited object implements IUnitsProvider it supplies the units. Without
                // a context, or for any other instance, null is passed.
                return ((Volume)value).ToString(context != null ? context.Instance as IUnitsProvider : null);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Taking strings is what lets a property grid accept typed text for this property.
            if (sourceType == typeof(string)) return true;

            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                // Finds the provider the same way as ConvertTo, so both directions work with the
                // same units object.
                return Volume.Parse((string)value, context != null ? context.Instance as IUnitsProvider : null);
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
}
