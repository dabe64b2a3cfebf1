/*
 * Shows enum names, property names and booleans in localised text in a property grid. The
 * display-name attribute passes its text through SystemStringHandler the first time it is read.
 * The boolean converter maps true and false to caption strings and back, and its Yes/No subclass
 * swaps in different captions. The enum converter turns each enum value into localised text and
 * matches that text back to the value, falling back to the raw enum name.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using TALLENEX.Shared.StruCad.Interfaces;

namespace TALLENEX.Shared.StruCad
{
    /// <summary>
    /// This attribute will make enumeration names displayed on the property grid become localised
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        /// <summary>
        /// Set after the first translation so that DisplayNameValue is translated only once;
        /// without it each read would pass the already translated text through GetString again.
        /// </summary>
        bool mLocalized;

        public LocalizedDisplayNameAttribute(string text)
            : base(text) 
        {
        }

        public override string DisplayName
        {
            get
            {
                if (!mLocalized)
                {
                    mLocalized = true;
                    // Overwrites the stored value so that base.DisplayName returns the translated
                    // text on this read and on every later one.
                    this.DisplayNameValue = SystemStringHandler.GetString(DisplayNameValue);
                }
                return base.DisplayName;
            }
        }
    }

    public class LocalizedBooleanTypeConverter : TypeConverter
    {
        /// <summary>
        /// Field initialisers run before any constructor body, so a subclass constructor can
        /// replace these captions.
        /// </summary>
        protected string mTrueCaption = StruCadSystemStrings.TrueCaption;
        protected string mFalseCaption = StruCadSystemStrings.FalseCaption;

        public LocalizedBooleanTypeConverter()
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture,object value, Type destinationType)
        {
            if (destinationType == typeof(string) 
                && value is bool)
            {
                // Any bool value other than false shows the true caption.
                if (false == (bool)value)
                    return mFalseCaption;
                else
                    return mTrueCaption;
            }
            else
                return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                // A string becomes true only when it equals the true caption exactly; the false
                // caption, or any other text, becomes false.
                return value.Equals(mTrueCaption);
            }
            else if (value is bool)
            {
                return (bool)value;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;

            if (sourceType == typeof(bool))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Together with the two overrides below, which return true, the grid offers a
            // drop-down holding only true and false, shown through ConvertTo.
            return new StandardValuesCollection(new object[] { true, false });
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }

    public class YesNoLocalizedBooleanTypeConverter : LocalizedBooleanTypeConverter
    {
        public YesNoLocalizedBooleanTypeConverter()
        {
            // These run after the base field initialisers, so they overwrite the true/false
            // captions with Yes/No.
            mTrueCaption = StruCadSystemStrings.YesCaption;
            mFalseCaption = StruCadSystemStrings.NoCaption;
        }
    }

    public class LocalizedEnumTypeConverter : EnumConverter
    {
        Type mEnumType;

        public LocalizedEnumTypeConverter(Type type)
            : base(type)
        {
            mEnumType = type;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
        {
            // Only string conversion is reported as supported, in both directions.
            return destType == typeof(string);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
        {
            return srcType == typeof(string);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture,
                                         object value, Type destType)
        {
            // GetString is virtual; if an override returns null or empty, the plain localised enum
            // text is used instead.
            string s = GetString(value);
            if (String.IsNullOrEmpty(s))
            {
                s = SystemStringHandler.GetLocalisedEnumValue(value);
            }

            return s;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture,object value)
        {
            // A non-string value throws InvalidCastException here.
            string s = (string)value;

            // Each enum value is tested against both the GetString text and the localised text,
            // and the first match is returned.
            foreach (object o in Enum.GetValues(mEnumType))
            {
                if (GetString(o) == s)
                    return o;

                if (SystemStringHandler.GetLocalisedEnumValue(o) == s)
                    return o;
            }

            // Reached only when no localised text matches, so the raw enum name is parsed;
            // Enum.Parse throws if the text is not a member name.
            return Enum.Parse(mEnumType, s);
        }

        /// <summary>
        /// Override point for subclasses that want their own display text; the default is the
        /// localised enum value.
        /// </summary>
        public virtual string GetString(object value)
        {
            return SystemStringHandler.GetLocalisedEnumValue(value);
        }
    }
}
