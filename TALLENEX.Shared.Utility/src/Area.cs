/*
 * Represents an area as one double in square millimeters and converts it to and from square
 * meters, square inches and square feet. The unit property setters, Parse and the implicit
 * conversion from double all write that one field, while formatting, comparison and every
 * IConvertible method read it. Text output picks its unit from a UnitsOfMeasurement/UnitsOfArea
 * pair, an IUnitsProvider, or a one- or two-letter format string, and falls back to square meters.
 * Parse reads text back using the same provider rules. The TypeConverter attribute sends
 * TypeDescriptor string conversions through AreaConverter.
 */
using System;
using System.ComponentModel;


namespace TALLENEX.Shared.Utility
{
    [TypeConverter(typeof(AreaConverter))]
    [Serializable]
    public struct Area : IUnit, IFormattable, IConvertible, IComparable, IComparable<Area>
    {
        /// <summary>
        /// 645.16 is 25.4 mm squared, the exact number of square millimeters in one square inch.
        /// </summary>
        public const double InchToMillimetersSquared = 645.16;
        /// <summary>
        /// 304.8 mm squared, the square millimeters in one square foot; for example, setting
        /// TotalFeetSquared = 2 stores 185806.08 mm².
        /// </summary>
        public const double FeetToMillimetersSquared = 92903.04000000001;
        public const string FloatingPointFormat = "#0.000";

        /// <summary>
        /// The only state: every unit property is computed from this value, so a default Area is
        /// zero in all units.
        /// </summary>
        private double mValueInMillimetersSquared;

        public double MillimetersSquared
        {
            get { return mValueInMillimetersSquared; }
            set { mValueInMillimetersSquared = value; }
        }

        public double MetersSquared
        {
            // A square meter is 1000 mm by 1000 mm, so 2,500,000 mm² reads as 2.5.
            get { return mValueInMillimetersSquared / 1000000; }
            set { mValueInMillimetersSquared = value * 1000000; }
        }

        public double TotalInchesSquared
        {
            get { return mValueInMillimetersSquared / InchToMillimetersSquared; }
            set { mValueInMillimetersSquared = value * InchToMillimetersSquared; }
        }

        public double TotalFeetSquared
        {
            get { return mValueInMillimetersSquared / FeetToMillimetersSquared; }
            set { mValueInMillimetersSquared = value * FeetToMillimetersSquared; }
        }

        /// <summary>
        /// Conversion operator.
        /// </summary>
        /// <param name="area">Area to convert.</param>
        /// <returns>The value in millimeters squared. Think Feet/Meters!!</returns>
        public static implicit operator double(Area area)
        {
            // Callers receive the raw square-millimeter value, so code expecting square meters or
            // feet must convert it first.
            return area.mValueInMillimetersSquared;
        }

        public static implicit operator Area(double area)
        {
            // The number is taken as square millimeters: (Area)1.0 is 1 mm², which is 0.000001 m².
            return new Area { mValueInMillimetersSquared = area };
        }

        #region " Formatting "
        public override string ToString()
        {
            // A null format becomes 'M' below, so the default text is in square meters.
            return ToString(null, null);
        }

        public string ToString(UnitsOfMeasurement units, UnitsOfArea areaUnits)
        {
            // Metric gives square millimeters only when they are asked for and square meters
            // otherwise; any other system gives square inches only when asked and square feet
            // otherwise. For example, 645.16 mm² with a non-metric system and InchesSquared gives
            // "1.000".
            if (units == UnitsOfMeasurement.Metric)
            {
                if (areaUnits == UnitsOfArea.MillimetersSquared)
                {
                    return this.MillimetersSquared.ToString(FloatingPointFormat);
                }

                return this.MetersSquared.ToString(FloatingPointFormat);
            }

            if (areaUnits == UnitsOfArea.InchesSquared)
            {
                return this.TotalInchesSquared.ToString(FloatingPointFormat);
            }

            return this.TotalFeetSquared.ToString(FloatingPointFormat);
        }

        public string ToString(IUnitsProvider unitsProvider)
        {
            if (unitsProvider == null)
            {
                // With no provider the result is in square meters, the same unit as ToString().
                return this.ToString(UnitsOfMeasurement.Metric, UnitsOfArea.MetersSquared);
            }

            return this.ToString(unitsProvider.Units, unitsProvider.UnitsOfArea);
        }

        public static Area Parse(string text, IUnitsProvider unitsProvider)
        {
            Area area = new Area();
            // double.Parse uses the current culture and throws on malformed or null text before
            // any unit is chosen.
            double val = double.Parse(text);

            // The unit choice mirrors ToString(IUnitsProvider), so text written with a provider
            // parses back with the same provider. With no provider, "1.5" becomes 1,500,000 mm².
            if (unitsProvider == null || unitsProvider.Units == UnitsOfMeasurement.Metric)
            {
                if (unitsProvider != null && unitsProvider.UnitsOfArea == UnitsOfArea.MillimetersSquared)
                {
                    area.MillimetersSquared = val;
                }
                else
                {
                    area.MetersSquared = val;
                }
            }
            else
            {
                if (unitsProvider.UnitsOfArea == UnitsOfArea.InchesSquared)
                {
                    area.TotalInchesSquared = val;
                }
                else
                {
                    area.TotalFeetSquared = val;
                }
            }

            return area;

        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            char unitIdentifier = '\0';

            if (format == null || format == string.Empty)
            {
                format = 'M'.ToString();
            }

            // Only a two-character format carries a unit identifier, and longer formats ignore
            // everything past the first character. Case does not matter, so "mm" and "MM" both
            // select square millimeters.
            if (format.Length == 2)
            {
                unitIdentifier = format.ToUpper()[1];
            }

            string fpFormat = "#.000";
            // 'M' gives square meters, 'MM' square millimeters, 'I' square feet and 'II' square
            // inches. So 92903.04 mm² prints 1.000 with "I" and 144.000 with "II".
            switch (format.ToUpper()[0])
            {
                case 'M':
                    if (unitIdentifier == 'M')
                    {
                        return this.MillimetersSquared.ToString(fpFormat, formatProvider);
                    }

                    return this.MetersSquared.ToString(fpFormat, formatProvider);

                case 'I':
                    if (unitIdentifier == 'I')
                    {
                        return this.TotalInchesSquared.ToString(fpFormat, formatProvider);
                    }

                    return this.TotalFeetSquared.ToString(fpFormat, formatProvider);
            }

            throw new FormatException(string.Format("The {0} format string is not supported.",format));


            
        }
        #endregion

        #region " IComparable "
        /// <summary>
        /// Compares the square-millimeter values; any argument that is not an Area, including null,
        /// throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is Area)
            {
                return mValueInMillimetersSquared.CompareTo(((Area)obj).mValueInMillimetersSquared);
            }

            throw new ArgumentException("Object must be of type Area");
        }

        public int CompareTo(Area other)
        {
            return mValueInMillimetersSquared.CompareTo(other.mValueInMillimetersSquared);
        }
        #endregion

        #region " IConvertible Members "
        /// <summary>
        /// Each IConvertible member converts the raw square-millimeter double and ignores the
        /// provider. GetTypeCode therefore reports Double, and integer targets follow Convert's
        /// rounding and overflow rules.
        /// </summary>
        public TypeCode GetTypeCode()
        {
            return Convert.GetTypeCode(mValueInMillimetersSquared);
        }

        public bool ToBoolean(IFormatProvider provider)
        {
            return Convert.ToBoolean(mValueInMillimetersSquared);
        }

        public byte ToByte(IFormatProvider provider)
        {
            return Convert.ToByte(mValueInMillimetersSquared);
        }

        public char ToChar(IFormatProvider provider)
        {
            return Convert.ToChar(mValueInMillimetersSquared);
        }

        public DateTime ToDateTime(IFormatProvider provider)
        {
            return Convert.ToDateTime(mValueInMillimetersSquared);
        }

        public decimal ToDecimal(IFormatProvider provider)
        {
            return Convert.ToDecimal(mValueInMillimetersSquared);
        }

        public double ToDouble(IFormatProvider provider)
        {
            return Convert.ToDouble(mValueInMillimetersSquared);
        }

        public short ToInt16(IFormatProvider provider)
        {
            return Convert.ToInt16(mValueInMillimetersSquared);
        }

        public int ToInt32(IFormatProvider provider)
        {
            return Convert.ToInt32(mValueInMillimetersSquared);
        }

        public long ToInt64(IFormatProvider provider)
        {
            return Convert.ToInt64(mValueInMillimetersSquared);
        }

        public sbyte ToSByte(IFormatProvider provider)
        {
            return Convert.ToSByte(mValueInMillimetersSquared);
        }

        public float ToSingle(IFormatProvider provider)
        {
            return Convert.ToSingle(mValueInMillimetersSquared);
        }

        public string ToString(IFormatProvider provider)
        {
            // Unlike the other IConvertible members, this one formats instead of converting: a
            // null format means square meters, not the stored square millimeters.
            return this.ToString(null,provider);
        }

        public object ToType(Type conversionType, IFormatProvider provider)
        {
            return Convert.ChangeType(mValueInMillimetersSquared, conversionType, provider);
        }

        public ushort ToUInt16(IFormatProvider provider)
        {
            return Convert.ToUInt16(mValueInMillimetersSquared);
        }

        public uint ToUInt32(IFormatProvider provider)
        {
            return Convert.ToUInt32(mValueInMillimetersSquared);
        }

        public ulong ToUInt64(IFormatProvider provider)
        {
            return Convert.ToUInt64(mValueInMillimetersSquared);
        }
        #endregion
    }
}
