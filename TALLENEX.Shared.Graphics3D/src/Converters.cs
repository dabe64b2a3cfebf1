using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;

namespace TALLENEX.Shared.Graphics3D
{
    /// <summary>
    /// Shows a double in a property grid to at most four decimal places, without the noise of the
    /// full binary value; typed text is read as usual.
    /// </summary>
    public class CustomDoubleConverter : DoubleConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is double)
                return ((double)value).ToString("0.####", culture ?? CultureInfo.CurrentCulture);
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Shows a texture in a property grid by the name of its image file.
    /// </summary>
    public class TextureConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                Texture texture = value as Texture;
                if (texture == null || string.IsNullOrEmpty(texture.Filename))
                    return string.Empty;
                return Path.GetFileName(texture.Filename);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
