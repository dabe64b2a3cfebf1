using System;

namespace TALLENEX.Shared.Utility
{
    /// <summary>
    /// Lets string.Format apply Area formats to numbers, treating each argument as square
    /// millimetres.
    /// </summary>
    public class AreaFormatter : IFormatProvider, ICustomFormatter
    {
        /// <summary>
        /// Note: this method doesn't return IFormatProvider, because it 
        /// consider this instance of AreaFormatter as IFormatProvider
        /// </summary>
        public Object GetFormat(Type formatType)
        {
            if (formatType == typeof(ICustomFormatter)) return this;
            else return null;
        }

        /// <summary>
        /// Implements ICustomFormatter to call ToString on Area instances
        /// </summary>
        public string Format(string fmt, object arg, IFormatProvider formatProvider)
        {
            // The argument must convert to double; the value is then formatted with Area's own
            // format codes.
            return ((Area)Convert.ToDouble(arg)).ToString(fmt, null);
        }
    }
}
