/*
 * Stores a mass as one double in kilograms and derives metric tonnes, pounds, short tons and long
 * tons from fixed factors, with setters that convert back. Text output takes its unit either from
 * a UnitsOfMass value, printed with FloatingPointFormat, or from a two-letter format code printed
 * with "#.000". Parsing reads a plain double in the current culture and interprets it in the unit
 * an IUnitsProvider names, defaulting to kilograms. MassConverter and MassFormatter connect these
 * to TypeDescriptor and string.Format.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace TALLENEX.Shared.Utility
{
	/// <summary>
	/// Holds physical masses with conversion between metric and imperial systems.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(MassConverter))]
	public struct Mass : IUnit, IFormattable, IConvertible, IComparable, IComparable<Mass>
	{
		/// <summary>
		/// A pound is 0.45359237 kg. A short ton is 2000 lb (907.18474 kg) and a long ton is 2240
		/// lb (1016.0469088 kg).
		/// </summary>
		public const double PoundsToKilograms = 0.45359237;
		public const double ShortTonToKilograms = 907.18474;
		public const double LongTonToKilograms = 1016.0469088;
		public const string FloatingPointFormat = "#0.000";

		// The value held in kilograms is always metric.
		private double mValueInKilograms;

		/// <summary>
		/// Get and set how heavy mass is in kilograms (metric).
		/// </summary>
		public double Kilograms
		{
			get { return mValueInKilograms; }
			set { mValueInKilograms = value; }
		}

		/// <summary>
		/// Get and set how heavy mass is in metric tonnes.
		/// </summary>
		public double MetricTons
		{
			get { return mValueInKilograms / 1000; }
			set { mValueInKilograms = value * 1000; }
		}

		/// <summary>
		/// Get and set how heavy mass is in pounds (imperial).
		/// </summary>
		public double Pounds
		{
			// For example, 1 kg gives about 2.2046 lb.
			get { return mValueInKilograms / PoundsToKilograms; }
			set { mValueInKilograms = value * PoundsToKilograms; }
		}

		/// <summary>
		/// Get and set how heavy mass is in short tons (US tons).
		/// </summary>
		public double ShortTons
		{
			get { return mValueInKilograms / ShortTonToKilograms; }
			set { mValueInKilograms = value * ShortTonToKilograms; }
		}

		/// <summary>
		/// Get and set how heavy mass is in long tons (1016kg).
		/// </summary>
		public double LongTons
		{
			get { return mValueInKilograms / LongTonToKilograms; }
			set { mValueInKilograms = value * LongTonToKilograms; }
		}

		#region Conversion methods and separate type formats

		public static implicit operator double( Mass mass )
		{
			return mass.mValueInKilograms;
		}

		/// <summary>
		/// The double is always kilograms in both directions.
		/// </summary>
		public static implicit operator Mass( double mass )
		{
			return new Mass { mValueInKilograms = mass };
		}

		/// <summary>
		/// Uses format "KG", whose "#.000" pattern has no leading zero, so 0.5 kg prints ".500".
		/// ToString(UnitsOfMass.Kilograms) prints "0.500" instead.
		/// </summary>
		public override string ToString()
		{
			return ToString( null, null );
		}

		public string ToString( UnitsOfMass units )
		{
			switch ( units )
			{
				case UnitsOfMass.Kilograms:
					return Kilograms.ToString( Mass.FloatingPointFormat );
				case UnitsOfMass.MetricTons:
					return MetricTons.ToString( Mass.FloatingPointFormat );
				case UnitsOfMass.Pounds:
					return Pounds.ToString( Mass.FloatingPointFormat );
				case UnitsOfMass.ShortTons:
					return ShortTons.ToString( Mass.FloatingPointFormat );
				case UnitsOfMass.LongTons:
					return LongTons.ToString( Mass.FloatingPointFormat );
			}

			// Reached only when units is not one of the five listed values.
			throw new ArgumentException( "Invalid units specified" );
		}

		public string ToString( IUnitsProvider unitsProvider )
		{
			if ( unitsProvider == null )
			{
				return ToString( UnitsOfMass.Kilograms );
			}
			else
			{
				return ToString( unitsProvider.UnitsOfMass );
			}
		}

		/// <summary>
		/// double.Parse runs before the unit checks, so bad text throws whatever the unit. The
		/// number is read in the provider's unit: "2" with Pounds gives 0.90718474 kg.
		/// </summary>
		public static Mass Parse( string text, IUnitsProvider unitsProvider )
		{
			Mass convertedMass = new Mass();
			double convertedValue = double.Parse( text );
			if ( unitsProvider == null || unitsProvider.UnitsOfMass == UnitsOfMass.Kilograms )
			{
				convertedMass.Kilograms = convertedValue;
			}
			else if ( unitsProvider.UnitsOfMass == UnitsOfMass.MetricTons )
			{
				convertedMass.MetricTons = convertedValue;
			}
			else if ( unitsProvider.UnitsOfMass == UnitsOfMass.Pounds )
			{
				convertedMass.Pounds = convertedValue;
			}
			else if ( unitsProvider.UnitsOfMass == UnitsOfMass.ShortTons )
			{
				convertedMass.ShortTons = convertedValue;
			}
			else if ( unitsProvider.UnitsOfMass == UnitsOfMass.LongTons )
			{
				convertedMass.LongTons = convertedValue;
			}
			return convertedMass;
		}

		public string ToString( string format, IFormatProvider formatProvider )
		{
			if ( format == default( string ) || format == string.Empty )
			{
				format = "KG";
			}
			// Codes need two letters, so a single character is rejected here rather than failing
			// in Substring.
			if ( format.Length < 2 )
			{
				throw new FormatException( string.Format( "The {0} format string is not supported.", format ) );
			}
			string numberFormat = "#.000";
			// Only the first two characters are checked, case-insensitively, and the rest are
			// ignored. The number format is always "#.000", so "lb" on 1 kg gives "2.205".
			switch ( format.Substring( 0, 2 ).ToUpper() )
			{
				case "KG":
					return mValueInKilograms.ToString( numberFormat, formatProvider );
				case "MT":
					return MetricTons.ToString( numberFormat, formatProvider );
				case "LB":
					return Pounds.ToString( numberFormat, formatProvider );
				case "ST":
					return ShortTons.ToString( numberFormat, formatProvider );
				case "LT":
					return LongTons.ToString( numberFormat, formatProvider );
				default:
					throw new FormatException( string.Format( "The {0} format string is not supported.", format ) );
			}
		}

		#endregion

		#region IComparable<Mass> Members

		public int CompareTo( object obj )
		{
			// double.CompareTo orders NaN first. Null or a non-Mass argument throws
			// ArgumentException.
			if ( obj is Mass ) return mValueInKilograms.CompareTo( ( ( Mass )obj ).mValueInKilograms );
			else throw new ArgumentException( "Object must be of type Length" );
		}

		public int CompareTo( Mass other )
		{
			return mValueInKilograms.CompareTo( other.mValueInKilograms );
		}

		#endregion

		#region IConvertible Members

		/// <summary>
		/// Reports Double. Each conversion hands the kilogram value to Convert, so integral targets
		/// round to nearest-even and throw OverflowException when the value is out of range.
		/// </summary>
		public TypeCode GetTypeCode()
		{
			return Type.GetTypeCode( mValueInKilograms.GetType() );
		}

		public bool ToBoolean( IFormatProvider provider )
		{
			return Convert.ToBoolean( mValueInKilograms );
		}

		public byte ToByte( IFormatProvider provider )
		{
			return Convert.ToByte( mValueInKilograms );
		}

		public char ToChar( IFormatProvider provider )
		{
			return Convert.ToChar( mValueInKilograms );
		}

		public DateTime ToDateTime( IFormatProvider provider )
		{
			return Convert.ToDateTime( mValueInKilograms );
		}

		public decimal ToDecimal( IFormatProvider provider )
		{
			return Convert.ToDecimal( mValueInKilograms );
		}

		public double ToDouble( IFormatProvider provider )
		{
			return Convert.ToDouble( mValueInKilograms );
		}

		public short ToInt16( IFormatProvider provider )
		{
			return Convert.ToInt16( mValueInKilograms );
		}

		public int ToInt32( IFormatProvider provider )
		{
			return Convert.ToInt32( mValueInKilograms );
		}

		public long ToInt64( IFormatProvider provider )
		{
			return Convert.ToInt64( mValueInKilograms );
		}

		public sbyte ToSByte( IFormatProvider provider )
		{
			return Convert.ToSByte( mValueInKilograms );
		}

		public float ToSingle( IFormatProvider provider )
		{
			return Convert.ToSingle( mValueInKilograms );
		}

		public string ToString( IFormatProvider provider )
		{
			return ToString( null, provider );
		}

		public object ToType( Type conversionType, IFormatProvider provider )
		{
			return Convert.ToBoolean( mValueInKilograms );
		}

		public ushort ToUInt16( IFormatProvider provider )
		{
			return Convert.ToUInt16( mValueInKilograms );
		}

		public uint ToUInt32( IFormatProvider provider )
		{
			return Convert.ToUInt32( mValueInKilograms );
		}

		public ulong ToUInt64( IFormatProvider provider )
		{
			return Convert.ToUInt64( mValueInKilograms );
		}

		#endregion
	}

	public class MassFormatter : IFormatProvider, ICustomFormatter
	{
		public object GetFormat( Type formatType )
		{
			if ( formatType == typeof( ICustomFormatter ) ) return this;
			return null;
		}

		public string Format( string fmt, object arg, IFormatProvider formatProvider )
		{
			Mass m = Convert.ToDouble( arg );
			return m.ToString( fmt, null );
		}
	}

	public class MassConverter : TypeConverter
	{
		public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
		{
			if ( destinationType == typeof( string ) )
			{
				// With no context, or an edited object that does not implement IUnitsProvider, the
				// value prints in kilograms.
				return ( ( Mass )value ).ToString( context == null ? null : context.Instance as IUnitsProvider );
			}
			else
				return base.ConvertTo( context, culture, value, destinationType );
		}

		public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
		{
			if ( sourceType == typeof( string ) )
				return true;

			return base.CanConvertFrom( context, sourceType );
		}

		public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
		{
			if ( value is string )
			{
				// The unit comes from the edited object, defaulting to kilograms. Unlike
				// LengthConverter, unparsable text throws instead of reverting to the current
				// value.
				return Mass.Parse( ( string )value, context == null ? null : context.Instance as IUnitsProvider );
			}
			else
				return base.ConvertFrom( context, culture, value );
		}
	}
}
