/*
 * Stores a volume as one double in cubic millimetres and converts it on access to cubic metres,
 * cubic inches or cubic feet. Text output and Parse take their units from an IUnitsProvider and
 * default to cubic metres when it is null. The IFormattable path takes its units from a format
 * letter instead. Comparison and the IConvertible members work on the raw cubic-millimetre value.
 */
using System;
using System.ComponentModel;

namespace TALLENEX.Shared.Utility
{
	/// <summary>
	/// Represents a unit of measurement for volume (metric and endlessly confusing US standard).
	/// </summary>
	[global::System.Serializable]
	[TypeConverter(typeof(VolumeConverter))]
	public struct Volume: IUnit, IFormattable, IConvertible, IComparable, IComparable<Volume>
	{
		/// <summary>
		/// These are the cubes of the unit lengths: 25.4 mm per inch gives 25.4³ = 16387.064 mm³,
		/// and 304.8 mm per foot gives 304.8³ ≈ 28316846.592 mm³.
		/// </summary>
		public const double InchToMillimetersCubed = 16387.064;
		public const double FeetToMillimetersCubed = 2.8316846592000004e+07;
		/// <summary>
		/// The 0 placeholder keeps a leading zero, so 0.5 prints as "0.500".
		/// </summary>
		public const string FloatingPointFormat = "#0.000";

		/// <summary>
		/// The default struct value is zero volume. Every setter overwrites this one field, so the
		/// unit used last only sets the scale of the stored number.
		/// </summary>
		double mValueInMillimetersCubed;

		// getter/setters
		public double MillimetersCubed
		{
			get 
			{
				return this.mValueInMillimetersCubed;
			}
			set
			{
				this.mValueInMillimetersCubed = value;
			}
		}
		public double MetersCubed
		{
			get 
			{
				// 1 m = 1000 mm, so 1 m³ = 1000³ = 1e9 mm³; for example, 2.5e9 mm³ reads as 2.5.
				return this.mValueInMillimetersCubed / 1000000000;
			}
			set
			{
				this.mValueInMillimetersCubed = value * 1000000000;
			}
		}
		public double TotalInchesCubed
		{
			get 
			{
				return this.mValueInMillimetersCubed / Volume.InchToMillimetersCubed;
			}
			set
			{
				this.mValueInMillimetersCubed = value * Volume.InchToMillimetersCubed;
			}
		}
		public double TotalFeetCubed
		{
			get 
			{
				return this.mValueInMillimetersCubed / Volume.FeetToMillimetersCubed;
			}
			set
			{
				this.mValueInMillimetersCubed = value * Volume.FeetToMillimetersCubed;
			}
		}

		// Implicit conversion constructors
		public static implicit operator double(Volume volume)
		{
			// Both implicit conversions use raw cubic millimetres, so assigning 2.0 to a Volume
			// means 2 mm³, not 2 m³.
			return volume.mValueInMillimetersCubed;
		}
		public static implicit operator Volume(double volume)
		{
			Volume outputVolume;
			outputVolume.mValueInMillimetersCubed = volume;
			return outputVolume;
		}

		// ToString
		public override string ToString()
		{
			return this.ToString(null as string, null as IFormatProvider);
		}
		public string ToString(UnitsOfMeasurement units, UnitsOfVolume volumeUnits)
		{
			if (units == UnitsOfMeasurement.Metric)
			{
				if (volumeUnits == UnitsOfVolume.MillimetersCubed)
					return this.MillimetersCubed.ToString(FloatingPointFormat);
				else
					return this.MetersCubed.ToString(FloatingPointFormat);
			}
			else
			{
				if (volumeUnits == UnitsOfVolume.InchesCubed)
					return this.TotalInchesCubed.ToString(FloatingPointFormat);
				else
					return this.TotalFeetCubed.ToString(FloatingPointFormat);
			}
		}
		public string ToString(IUnitsProvider unitsProvider)
		{
			if (unitsProvider == null)
				return this.ToString(UnitsOfMeasurement.Metric,UnitsOfVolume.MetersCubed);
			else
				return this.ToString(unitsProvider.Units,unitsProvider.UnitsOfVolume);
		}

		public static Volume Parse(string text, IUnitsProvider unitsProvider)
		{
			Volume output = new Volume();

			// double.Parse uses the current culture and throws on text it cannot read. The number
			// is then taken in the provider's units.
			double value = double.Parse(text);

			// A null provider or the Metric system gives cubic metres unless the provider asks for
			// cubic millimetres, so "1.5" with a null provider stores 1.5e9 mm³. Any non-metric
			// system reads cubic inches, or cubic feet for other volume units.
			if ((unitsProvider == null) || (unitsProvider.Units == UnitsOfMeasurement.Metric))
			{
				if ((unitsProvider != null) && (unitsProvider.UnitsOfVolume == UnitsOfVolume.MillimetersCubed))
					output.MillimetersCubed = value;
				else
					output.MetersCubed = value;
			}
			else
			{
				if (unitsProvider.UnitsOfVolume == UnitsOfVolume.InchesCubed)
					output.TotalInchesCubed = value;
				else
					output.TotalFeetCubed = value;
			}

			return output;
		}


		// IFormattable implementation
		public string ToString(string format, IFormatProvider formatProvider)
		{
			char subformat = '\0';

			// A null or empty format behaves as "M". Only a two-character format yields a
			// subformat, so "MMM" is treated like "M".
			if ((format == null) || (format == string.Empty))
				format = 'M'.ToString();

			if (format.Length == 2)
				subformat = format.ToUpper()[1];

			// This pattern has no leading-zero placeholder, so 0.5 prints as ".500".
			string floatingFormat = "#.000";

			switch (format.ToUpper()[0])
			{
				case 'M':
					// For example, 2e9 mm³ prints "2.000" for "M" and "2000000000.000" for "MM".
					if (subformat == 'M')
						return this.MillimetersCubed.ToString(floatingFormat,formatProvider);
					else
						return this.MetersCubed.ToString(floatingFormat,formatProvider);
				case 'I':
					if (subformat == 'I')
						return this.TotalFeetCubed.ToString(floatingFormat,formatProvider);
					else
						return this.TotalInchesCubed.ToString(floatingFormat,formatProvider);
				default:
					throw new FormatException(string.Format("The {0} format string is not supported.",format));
			}
		}

		// IComparable implementation
		public Int32 CompareTo(object obj)
		{
			if (obj is Volume)
			{
				return this.mValueInMillimetersCubed.CompareTo(((Volume)obj).mValueInMillimetersCubed);
			}
			// Null and every non-Volume object throw ArgumentException.
			throw new ArgumentException("Object must be of type Volume");
		}


		public int CompareTo(Volume other)
		{
			return this.mValueInMillimetersCubed.CompareTo(other.mValueInMillimetersCubed);
		}

		// IConvertible implementation
		public TypeCode GetTypeCode()
		{
			return Convert.GetTypeCode(this.mValueInMillimetersCubed);
		}

		public bool ToBoolean(IFormatProvider provider)
		{
			// Each conversion passes the cubic-millimetre value to Convert, so results follow its
			// rounding and range rules. For example, ToInt32 of 2.5 mm³ gives 2, and out-of-range
			// values throw OverflowException.
			return Convert.ToBoolean(this.mValueInMillimetersCubed);
		}

		public byte ToByte(IFormatProvider provider)
		{
			return Convert.ToByte(this.mValueInMillimetersCubed);
		}

		public char ToChar(IFormatProvider provider)
		{
			return Convert.ToChar(this.mValueInMillimetersCubed);
		}

		public DateTime ToDateTime(IFormatProvider provider)
		{
			return Convert.ToDateTime(this.mValueInMillimetersCubed);
		}

		public decimal ToDecimal(IFormatProvider provider)
		{
			return Convert.ToDecimal(this.mValueInMillimetersCubed);
		}

		public double ToDouble(IFormatProvider provider)
		{
			return Convert.ToDouble(this.mValueInMillimetersCubed);
		}

		public short ToInt16(IFormatProvider provider)
		{
			return Convert.ToInt16(this.mValueInMillimetersCubed);
		}

		public int ToInt32(IFormatProvider provider)
		{
			return Convert.ToInt32(this.mValueInMillimetersCubed);
		}

		public long ToInt64(IFormatProvider provider)
		{
			return Convert.ToInt64(this.mValueInMillimetersCubed);
		}

		public sbyte ToSByte(IFormatProvider provider)
		{
			return Convert.ToSByte(this.mValueInMillimetersCubed);
		}

		public float ToSingle(IFormatProvider provider)
		{
			return Convert.ToSingle(this.mValueInMillimetersCubed);
		}

		public string ToString(IFormatProvider provider)
		{
			return this.ToString(null as String,provider);
		}

		public object ToType(Type conversionType, IFormatProvider provider)
		{
			return Convert.ToBoolean(this.mValueInMillimetersCubed);
		}

		public ushort ToUInt16(IFormatProvider provider)
		{
			return Convert.ToUInt16(this.mValueInMillimetersCubed);
		}

		public uint ToUInt32(IFormatProvider provider)
		{
			return Convert.ToUInt32(this.mValueInMillimetersCubed);
		}

		public ulong ToUInt64(IFormatProvider provider)
		{
			return Convert.ToUInt64(this.mValueInMillimetersCubed);
		}
	}
}
