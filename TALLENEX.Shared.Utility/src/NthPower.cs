/*
 * Stores a measurement raised to a power N (1 to 20 through the constructor) as a single double in
 * millimeters to the Nth power. It also keeps the meter, inch and foot factors raised to the same
 * power, so each unit property is one multiply or divide. CreateConversionFactors must run
 * whenever the power changes, which the constructors and the Power setter do. The struct formats
 * and parses text in metric or imperial units through an IUnitsProvider or IFormattable codes.
 * NthPowerFormatter lets composite formatting route its format code into NthPower.ToString(string,
 * IFormatProvider).
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.ComponentModel.Design;


namespace TALLENEX.Shared.Utility
{
	/// <remarks>
	/// This is a unit defined to the Nth power.
	/// Any value that can be expressed as a raw distance value can be stored as an NthPower, e.g. Area,
	/// Volume, Mass, Perimeter...
	/// 
	/// The real purpose of defining unit types such as this, is to handle the conversions required for
	/// international trading. Most countries use the metric system, but the US and UK still use the
	/// imperial system.
	/// 
	/// Unit values are all stored in millimeters, or powers thereof.
	/// 
	/// Raw distances are stored as millimeters to the first power. These values can also be expressed in
	/// meters, inches or feet.
	/// </remarks>
	[TypeConverter(typeof(NthPowerConverter))]
	[Serializable]
	public struct NthPower : IUnit, IFormattable, IConvertible, IComparable, IComparable<NthPower>
	{
        public const double InchToMillimeters = 25.4;
        public const double FeetToMillimeters = 304.8;
        public const double MeterToMillimeters = 1000.0;

        #region Member variables

        /// <summary>
        /// Six significant digits, used by the IUnitsProvider and unit-enum ToString overloads; the
        /// IFormattable overload uses its own "#.000".
        /// </summary>
        public const string FloatingPointFormat = "g6";
        /// <summary>
        /// The only stored quantity: every unit property reads or writes this field, and
        /// comparisons and IConvertible use it directly.
        /// </summary>
        private double mValueInMillimetersToPowerN;
        private int mPower;
        /// <summary>
        /// The three factors below hold the unit's millimeter length raised to mPower; for power 3
        /// the meter factor is 1000^3 = 1e9.
        /// </summary>
        private double mMeterToMillimeterConversionFactor;
        private double mInchToMillimeterConversionFactor;
        private double mFeetToMillimeterConversionFactor;

		#endregion

        public NthPower(int power)
        {
            // A struct constructor must assign every field before calling an instance method, so
            // the whole struct is zeroed first.
            this = new NthPower();
            mPower = power;

            // The check runs after mPower is assigned, but the exception discards the instance, so
            // no value with an out-of-range power escapes this constructor.
            if (power < 1 || power > 20)
            {
                throw new NthPowerException("Power value must a minimum of 1 and a maximum of 20.");
            }

            CreateConversionFactors();
        }

		/// <summary>
		/// The raw value is taken as already in millimeters to the given power; no unit conversion
		/// is applied.
		/// </summary>
		public NthPower(int power, double rawValue) 
            : this(power)
		{	
            mPower = power;
            mValueInMillimetersToPowerN = rawValue;

            CreateConversionFactors();
		}

        #region Properties

        /// <summary>
        /// Reads and writes the stored value without conversion, whatever the power.
        /// </summary>
        public double Millimeters
		{
			get{return mValueInMillimetersToPowerN;}
			set{mValueInMillimetersToPowerN = value;}
		}

        /// <summary>
        /// For power 2, 2.5 m² is stored as 2,500,000 mm². A default NthPower has power 0 and its
        /// factors still zero; a zero factor is read as 1.0, the factor of power 0.
        /// </summary>
        public double Meters
        {
            get { return (mValueInMillimetersToPowerN / (mMeterToMillimeterConversionFactor == 0.0 ? 1.0 : mMeterToMillimeterConversionFactor)); }
            set { mValueInMillimetersToPowerN = value * (mMeterToMillimeterConversionFactor == 0.0 ? 1.0 : mMeterToMillimeterConversionFactor); }
        }

        /// <summary>
        /// For power 2 the factor is 25.4^2 = 645.16, so 645.16 mm² reads as 1 square inch.
        /// </summary>
        public double TotalInches
        {
            get { return (mValueInMillimetersToPowerN / (mInchToMillimeterConversionFactor == 0.0 ? 1.0 : mInchToMillimeterConversionFactor)); }
            set { mValueInMillimetersToPowerN = value * (mInchToMillimeterConversionFactor == 0.0 ? 1.0 : mInchToMillimeterConversionFactor); }
        }

        /// <summary>
        /// For power 1 the factor is 304.8, so 609.6 mm reads as 2 feet.
        /// </summary>
        public double TotalFeet
        {
            get { return (mValueInMillimetersToPowerN / (mFeetToMillimeterConversionFactor == 0.0 ? 1.0 : mFeetToMillimeterConversionFactor)); }
            set { mValueInMillimetersToPowerN = value * (mFeetToMillimeterConversionFactor == 0.0 ? 1.0 : mFeetToMillimeterConversionFactor); }
        }

        public int Power
        {
            get { return mPower; }
            // Changing the power rebuilds the factors but does not rescale the stored value, so
            // 1,000,000 stored at power 2 (1 m²) reads as 1000 meters after setting power 1. This
            // setter has no range check.
            set 
            { 
                mPower = value;
                CreateConversionFactors();
            }
        }

        #endregion

        #region Operators

        /// <summary>
        /// Yields the power, not the measured value.
        /// </summary>
        public static implicit operator Int32(NthPower nthPower)
        {
            return nthPower.mPower;
        }

        /// <summary>
        /// Builds a value of the given power with a zero measurement, going through the Power
        /// setter so the factors match.
        /// </summary>
        public static implicit operator NthPower(Int32 power)
        {
            return new NthPower() {Power = power};
        }

        #endregion

        public override string ToString()
		{
            // A null format falls to "M", so this yields meters with "#.000" in the current
            // culture; 0.5 m prints ".500" because '#' drops the leading zero.
            return ToString(null, null);
		}

        /// <summary>
        /// For generic unit values, this can be simplied acccessed through the ToString() method. However, when
        /// creating values to the nth power there are two factors which influence the result, the unit format and the
        /// power N. This allows us to place both factors in the ToString() call.
        /// </summary>
        public string ToString(UnitsOfMeasurement units, UnitsOfNthPower nthPowerUnits)
        {
            // In each branch only the exact enum member selects millimeters or inches; any other
            // UnitsOfNthPower value gives meters for metric and feet for any non-metric system.
            if (units == UnitsOfMeasurement.Metric)
            {
                if (nthPowerUnits == UnitsOfNthPower.MillimetersToPowerN)
                {
                    return this.Millimeters.ToString(NthPower.FloatingPointFormat);    
                }
                else
                {
                    return this.Meters.ToString(NthPower.FloatingPointFormat);
                }   
            }
            else
            {
                if (nthPowerUnits == UnitsOfNthPower.InchesToPowerN)
                {
                    return this.TotalInches.ToString(NthPower.FloatingPointFormat);
                }
                else
                {
                    return this.TotalFeet.ToString(NthPower.FloatingPointFormat);
                } 
            }
        }

        public string ToString(IUnitsProvider unitsProvider)
        {
            // A missing provider defaults to meters to the Nth power.
            if (unitsProvider == null)
            {
                return ToString(UnitsOfMeasurement.Metric, UnitsOfNthPower.MetersToPowerN);
            }
            else
            {
                return ToString(unitsProvider.Units, unitsProvider.UnitsOfNthPower);
            }
        }

        public static NthPower Parse(string text, IUnitsProvider unitsProvider)
        {
            // The parsed value always has power 1, whatever the provider describes.
            NthPower unit = new NthPower(1);

            // Parses with the current culture; null text or text that is not a number throws
            // before any unit logic runs.
            double val = Double.Parse(text);

            // With a null provider the text is taken as meters: "2.5" becomes 2500 mm.
            if (unitsProvider == null || unitsProvider.Units == UnitsOfMeasurement.Metric)
            {
                if (unitsProvider != null && unitsProvider.UnitsOfNthPower == UnitsOfNthPower.MillimetersToPowerN)
                {
                    unit.Millimeters = val;
                }
                else
                {
                    unit.Meters = val;
                }
                
            }
            else
            {
                if (unitsProvider.UnitsOfNthPower == UnitsOfNthPower.InchesToPowerN)
                {
                    unit.TotalInches = val;
                }
                else
                {
                    unit.TotalFeet = val;
                }
                
            }


            return unit;
        }

        /// <summary>
        /// Each factor starts at 1.0 and is multiplied mPower times; power 0 leaves all three at
        /// 1.0.
        /// </summary>
        private void CreateConversionFactors()
        {
            this.mMeterToMillimeterConversionFactor = 1.0;
            this.mFeetToMillimeterConversionFactor = 1.0;
            this.mInchToMillimeterConversionFactor = 1.0;

            for (int i = 0; i < mPower; i++)
            {
                this.mMeterToMillimeterConversionFactor *= MeterToMillimeters;
                this.mFeetToMillimeterConversionFactor *= FeetToMillimeters;
                this.mInchToMillimeterConversionFactor *= InchToMillimeters;
            }
        }

        #region IFormattable Methods

        public string ToString(string format, IFormatProvider formatProvider)
        {
            char unitFormat = '\0';

            // An empty or null format defaults to "M", meters.
            if (format == null || format == string.Empty)
			    format = "M";

            // Only two-character codes set a unit letter: "MM" gives millimeters, "M" meters, "II"
            // inches, "I" feet. Longer codes keep only their first letter, so "MMX" gives meters.
            if (format.Length == 2)
			{
				unitFormat = format.ToUpper()[1];
            }

			string floatingPointFormatString = "#.000";

            // The match ignores case, so "mm" also selects millimeters.
            switch (format.ToUpper()[0])
            {
                case 'M':
                    
                    if (unitFormat == 'M')
                    {
                        return this.Millimeters.ToString(floatingPointFormatString, formatProvider);
                    }
                    else
                    {
                        return this.Meters.ToString(floatingPointFormatString, formatProvider);
                    }
                case 'I':
                    if (unitFormat == 'I')
                    {
                        return this.TotalInches.ToString(floatingPointFormatString, formatProvider);
                    }
                    else
                    {
                        return this.TotalFeet.ToString(floatingPointFormatString, formatProvider);
                    }
                default:
					throw new FormatException(string.Format("The {0} format string is not supported.", format));
			}
        }

        #endregion

        #region IComparable Methods

        /// <summary>
        /// Compares raw stored values only, so values of different powers are compared as plain
        /// numbers.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is NthPower) 
            { 
                return this.mValueInMillimetersToPowerN.CompareTo(
                    ((NthPower)obj).mValueInMillimetersToPowerN);
            }

            throw new ArgumentException("Object must be of type Area");
        }

        public int CompareTo(NthPower other)
        {
            // Reads Millimeters on the other value, the same field the object overload reads.
            return this.mValueInMillimetersToPowerN.CompareTo(other.Millimeters);
        }

        #endregion

        #region IConvertible Methods

        public TypeCode GetTypeCode()
        {
            // Always TypeCode.Double, since the stored field is a double.
            return Convert.GetTypeCode(this.mValueInMillimetersToPowerN);
        }

        /// <summary>
        /// Each conversion in this region passes the raw millimeter value to Convert and ignores
        /// the provider. Narrow integer targets throw OverflowException when the value is out of
        /// range.
        /// </summary>
        public bool ToBoolean(IFormatProvider provider)
        {
            return Convert.ToBoolean(this.mValueInMillimetersToPowerN);
        }

        public byte ToByte(IFormatProvider provider)
        {
            return Convert.ToByte(this.mValueInMillimetersToPowerN);
        }

        public char ToChar(IFormatProvider provider)
        {
            return Convert.ToChar(this.mValueInMillimetersToPowerN);
        }

        public DateTime ToDateTime(IFormatProvider provider)
        {
            return Convert.ToDateTime(this.mValueInMillimetersToPowerN);
        }

        public decimal ToDecimal(IFormatProvider provider)
        {
            return Convert.ToDecimal(this.mValueInMillimetersToPowerN);
        }

        public double ToDouble(IFormatProvider provider)
        {
            return Convert.ToDouble(this.mValueInMillimetersToPowerN);
        }

        public Int16 ToInt16(IFormatProvider provider)
        {
            return Convert.ToInt16(this.mValueInMillimetersToPowerN);
        }

        public Int32 ToInt32(IFormatProvider provider)
        {
            return Convert.ToInt32(this.mValueInMillimetersToPowerN);
        }

        public Int64 ToInt64(IFormatProvider provider)
        {
            return Convert.ToInt64(this.mValueInMillimetersToPowerN);
        }

        public sbyte ToSByte(IFormatProvider provider)
        {
            return Convert.ToSByte(this.mValueInMillimetersToPowerN);
        }

        public float ToSingle(IFormatProvider provider)
        {
            return Convert.ToSingle(this.mValueInMillimetersToPowerN);
        }

        /// <summary>
        /// Formats as meters, since the null format falls to "M".
        /// </summary>
        public string ToString(IFormatProvider provider)
        {
            return this.ToString(null, provider);
        }

        public object ToType(Type conversionType, IFormatProvider provider)
        {
            return Convert.ToBoolean(this.mValueInMillimetersToPowerN);
        }

        public ushort ToUInt16(IFormatProvider provider)
        {
            return Convert.ToUInt16(this.mValueInMillimetersToPowerN);
        }

        public uint ToUInt32(IFormatProvider provider)
        {
            return Convert.ToUInt32(this.mValueInMillimetersToPowerN);
        }

        public ulong ToUInt64(IFormatProvider provider)
        {
            return Convert.ToUInt64(this.mValueInMillimetersToPowerN);
        }

        #endregion
	}

    public class NthPowerFormatter : IFormatProvider, ICustomFormatter
    {
        #region IFormatProvider Members

        /// <summary>
        /// Returns itself only when asked for ICustomFormatter, so String.Format with this provider
        /// sends each argument through Format below.
        /// </summary>
        public object GetFormat(Type formatType)
        {
            if (formatType == typeof(ICustomFormatter))
                return this;
            return null;
        }

        #endregion

        #region ICustomFormatter Members

        /// <summary>
        /// Unboxes the argument as NthPower, so any other argument type throws, and passes a null
        /// provider so numbers use the current culture. The placeholder's format code, such as "MM"
        /// in "{0:MM}", chooses the unit.
        /// </summary>
        public string Format(string fmt, object arg, IFormatProvider formatProvider)
        {
            return ((NthPower)arg).ToString(fmt, null);
        }

        #endregion
    }
}
