/*
 * Stores a distance as one double in millimeters and derives feet, inches and fractional inches
 * from it, in both directions. Output runs from GetFeetAndInches with a double remainder, through
 * the overload that rounds that remainder to a given denominator and carries into inches and feet,
 * to the string overload that reduces the fraction and picks a layout. Input runs the other way:
 * two regular expressions feed FromFeetAndInches. The Parse and TryParse overloads choose plain
 * number parsing (millimeters) or feet-and-inches parsing from an IUnitsProvider or a
 * UnitsOfMeasurement value. LengthConverter hooks these into TypeDescriptor, taking the units from
 * the edited object when it implements IUnitsProvider.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Globalization;

namespace TALLENEX.Shared.Utility
{
	/// <summary>
	/// Holds physical distances with conversion between metric and imperial systems.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(LengthConverter))]
	public struct Length : IUnit, IFormattable, IConvertible, IComparable, IComparable<Length>
	{
		public static readonly Length Zero = new Length();

		// The value held in millimeters is always metric.
		double mValueInMillimeters;

		/// <summary>
		/// Read only by the GetFeetAndInches overload that returns a double remainder. It is not
		/// part of Equals, GetHashCode or CompareTo. A Length built from a double, or set through
		/// FeetAndInches, starts with it false.
		/// </summary>
		private bool mRoundInchesDown;
		public bool RoundInchesDown
		{
			get { return mRoundInchesDown; }
			set { mRoundInchesDown = value; }
		}

		#region Constants

		/// <summary>
		/// Fixed factors: an inch is 25.4 mm, a foot is 12 × 25.4 = 304.8 mm, and a yard is 3 ×
		/// 304.8 = 914.4 mm.
		/// </summary>
		public const double InchToMillimeters = 25.4;
		public const double FeetToMillimeters = 304.8;

		public const double YardToMillimeters = 914.4;

		/// <summary>
		/// The default denominator: sixteenths of an inch for formatting, and the assumed
		/// denominator when parsed text has no fraction.
		/// </summary>
		public const int DefaultImperialPrecision = 16;

		/// <summary>
		/// At least one integer digit and exactly three decimals, so 0.5 mm prints as "0.500".
		/// </summary>
		public const string FloatingPointFormat = "#0.000";

		#endregion

		#region Properties

		/// <summary>
		/// Get and set how `long' the length is in milimeters.
		/// </summary>
		public double Millimeters
		{
			get { return mValueInMillimeters; }
			set { mValueInMillimeters = value; }
		}

		public double TotalInches
		{
			get { return mValueInMillimeters / InchToMillimeters; }
			set { Millimeters = value * InchToMillimeters; }
		}

		public double TotalFeet
		{
			get { return mValueInMillimeters / FeetToMillimeters; }
			set { Millimeters = value * FeetToMillimeters; }
		}

		public string FeetAndInches
		{
			get { return GetFeetAndInches( Length.DefaultImperialPrecision ); }
			// The setter replaces the whole struct, so RoundInchesDown goes back to false. Text
			// that neither pattern accepts throws FormatException.
			set { this = Length.ParseFeetAndInches( value ); }
		}

		public double Inches
		{
			get
			{
				double feetAndInches = Math.Abs( this.TotalFeet );
				// Takes the fractional part of the absolute feet, rounds it to 9 decimals so float
				// noise does not show, then converts it to inches. For example, 1.5 ft gives 0.5 ×
				// 12 = 6.0. The sign is dropped; read Negative for it.
				return Math.Round( feetAndInches - Math.Floor( feetAndInches ), 9 ) * 12;
			}
		}

		public double Feet
		{
			get
			{
				// Whole feet of the magnitude only. For example, -457.2 mm (-1.5 ft) gives 1.
				double feetAndInches = this.TotalFeet;
				feetAndInches = Math.Abs( feetAndInches );
				return Math.Floor( feetAndInches );
			}
		}

		public bool Negative
		{
			get { return mValueInMillimeters < 0; }
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Splits the magnitude into whole feet, whole inches and a fractional inch. For example,
		/// 317.5 mm is 1.0417 ft: feet is 1, inchAndRemainder is 0.5, inches is 0 and remainder is
		/// 0.5. The sign goes into negative only.
		/// </summary>
		public void GetFeetAndInches( out bool negative, out int feet, out int inches, out double remainder )
		{
			double feetAndInches = this.TotalFeet;
			negative = feetAndInches < 0;
			feetAndInches = Math.Abs( feetAndInches );
			feet = (int)Math.Floor( feetAndInches );
			double inchAndRemainder = ( feetAndInches - feet ) * 12;
			// The value is non-negative here, so truncating equals flooring. The remainder
			// collapses to 1.0 above one half and to 0.0 otherwise, so an exact 0.5 goes down. A
			// 1.0 then makes the fraction overload carry a whole inch, which rounds the result to
			// the nearest inch.
			if ( mRoundInchesDown )
			{
				inches = (int)inchAndRemainder;
				remainder = inchAndRemainder - inches;
				if ( remainder > 0.5 )
				{
					remainder = 1.0;
				}
				else
				{
					remainder = 0.0;
				}
			}
			else
			{
				// Float drift can leave inchAndRemainder just under a whole number, such as
				// 11.9999999. The fraction overload's rounding and carry absorb it.
				inches = (int)Math.Floor( inchAndRemainder );
				remainder = inchAndRemainder - inches;
			}
		}

		/// <summary>
		/// Rounds the remainder to a count of 1/denominator parts with Math.Round's default to-even
		/// rule. A count equal to the denominator becomes one more inch, and 12 inches become one
		/// more foot. For example, a remainder of 0.98 with 16 gives 15.68, which rounds to 16, so
		/// the carry applies and the numerator becomes 0. A denominator of 0 always gives a
		/// numerator of 0 and no carry.
		/// </summary>
		public void GetFeetAndInches( out bool negative, out int feet, out int inches, out int numerator, int denominator )
		{
			double remainder;
			GetFeetAndInches( out negative, out feet, out inches, out remainder );
			numerator = (int)Math.Round( denominator * remainder );
            if (numerator == denominator && denominator != 0)
			{
				inches++;
				numerator = 0;
				if ( inches == 12 )
				{
					feet++;
					inches = 0;
				}
			}
		}

		public string GetFeetAndInches( int precision )
		{
			return GetFeetAndInches( precision, false );
		}

		/// <summary>
		/// Output forms: a fraction alone is 1/2" or [1/2]", whole inches are 7 1/16" or 7 [1/16]",
		/// and with feet 7' 0 1/16" or 7' 0 [1/16]". Zero inches are still printed once there are
		/// feet.
		/// </summary>
		public string GetFeetAndInches( int precision, bool fractionBrackets )
		{
			bool negative = false;
			int feet = 0;
			int inches = 0;
			int numerator = 0;
			GetFeetAndInches( out negative, out feet, out inches, out numerator, precision );

			string signText = string.Empty;
			string numDenText = string.Empty;
			if ( negative ) signText = "-";
			if ( numerator != 0 )
			{
				int denominator = precision;
				// True for powers of two, where halving both parts while the numerator is even
				// keeps the denominator whole. For example, 8/16 becomes 4/8, then 2/4, then 1/2.
				// Other precisions, such as 10, print the fraction unreduced (5/10).
				if ( ( precision & ( precision - 1 ) ) == 0 )
				{
					while ( ( numerator % 2 ) == 0 )
					{
						numerator /= 2;
						denominator /= 2;
					}
				}
				// The separating space goes in only when a whole number precedes the fraction and
				// there are no brackets.
				numDenText = string.Format( ( ( fractionBrackets == false ) && ( feet != 0 || inches != 0 ) ) ? " {0}/{1}" : "{0}/{1}", numerator, denominator );
			}
			// With no fraction either, control falls through to the next block, which prints 0".
			if ( feet == 0 && inches == 0 )
			{
				if ( ( fractionBrackets == true ) && ( numDenText != string.Empty ) ) return string.Format( "{0}[{1}]\"", signText, numDenText );
				if ( numDenText != string.Empty ) return string.Format( "{0}{1}\"", signText, numDenText );
			}
			if ( feet == 0 )
			{
				if ( ( fractionBrackets == true ) && ( numDenText != string.Empty ) ) return string.Format( "{0}{1} [{2}]\"", signText, inches, numDenText );
				return string.Format( "{0}{1}{2}\"", signText, inches, numDenText );
			}
			if ( ( fractionBrackets == true ) && ( numDenText != string.Empty ) ) return string.Format( "{0}{1}' {2} [{3}]\"", signText, feet, inches, numDenText );
			return string.Format( "{0}{1}' {2}{3}\"", signText, feet, inches, numDenText );
		}

		static Length ParseFeetAndInches( string feetAndInches )
		{
			Length result;
			if ( Length.TryParseFeetAndInches( feetAndInches, out result ) )
			{
				return result;
			}
			else
				throw new FormatException( string.Format( "Unrecognised format for feet and inches: {0}", feetAndInches ) );
		}

		/// <summary>
		/// Sums feet, inches and the fraction in millimeters, then negates the total, so the parts
		/// are expected to be non-negative. For example, (false, 7, 0, 1, 16) gives 2133.6 + 0 +
		/// 0.0625 × 25.4 = 2135.1875 mm. A denominator of 0 ignores the fraction. The += steps rely
		/// on the implicit conversions to and from double.
		/// </summary>
		public static Length FromFeetAndInches( bool negative, int feet, int inches, int numerator, int denominator )
		{
			Length totalLength = feet * Length.FeetToMillimeters;
			totalLength += ( inches * Length.InchToMillimeters );
			if ( denominator != 0 )
			{
				totalLength += ( numerator / ( double )denominator ) * Length.InchToMillimeters;
			}
			if ( negative ) totalLength = -totalLength;
			return totalLength;
		}

		/// <summary>
		/// Both patterns are anchored to the whole string, and every part is optional, so an empty
		/// string matches as zero. A bare number such as "12" has neither ' nor " and matches
		/// neither pattern. This pattern ties the inches group to a trailing space, as in 7 1/16".
		/// </summary>
		private static readonly Regex mFeetAndInchesRegularExpression =
			// Examples:
			// 7 1/16"
			// 7' 0 1/16"
			// 7'
			new Regex( @"^(?<sign>-)?(?:(?<feet>\d+)')? *(?:(?<inches>\d+ )? *\[?(?:(?<numer>\d+)/(?<denom>\d+))?\]?"")?$" );

		/// <summary>
		/// Drops the required space after the inches, so whole inches written against the quote,
		/// such as 7", also match.
		/// </summary>
		static readonly Regex mFeetAndInchesRegularExpressionSecondChance =
		new Regex( @"^(?<sign>-)?(?:(?<feet>\d+)')? *(?:(?<inches>\d+)? *\[?(?:(?<numer>\d+)/(?<denom>\d+))?\]?"")?$" );

		private static bool TryParseFeetAndInches( string feetAndInches, out Length result )
		{
			// "0" would otherwise fail both patterns because it has no unit mark, and null cannot
			// be passed to Regex.Match.
			if ( feetAndInches == "0" || feetAndInches == default(string) )
			{
				result = new Length();
				return true;
			}
			Match match = mFeetAndInchesRegularExpression.Match( feetAndInches );
			if ( !match.Success )
			{
				match = mFeetAndInchesRegularExpressionSecondChance.Match( feetAndInches );
				if ( !match.Success )
				{
					result = new Length();
					return false;
				}
			}
			string signText = match.Groups["sign"].Value;
			string feetText = match.Groups["feet"].Value;
			string inchesText = match.Groups["inches"].Value;
			string numText = match.Groups["numer"].Value;
			string denomText = match.Groups["denom"].Value;

			bool negative = false;
			int feet = 0;
			int inches = 0;
			int numerator = 0;
			// Used only when the text has no fraction. The numerator is then 0, so this value has
			// no effect on the result.
			int denominator = Length.DefaultImperialPrecision;

			if ( feetText != string.Empty )
			{
				feet = int.Parse( feetText );
			}
			if ( inchesText != string.Empty )
			{
				inches = int.Parse( inchesText );
			}
			if ( numText != string.Empty )
			{
				numerator = int.Parse( numText );
			}
			if ( denomText != string.Empty )
			{
				denominator = int.Parse( denomText );
			}
			if ( signText == "-" )
			{
				negative = true;
			}
			result = Length.FromFeetAndInches( negative, feet, inches, numerator, denominator );
			return true;
		}

		#endregion

		#region Conversion methods and separate type formats

		/// <summary>
		/// The double is always millimeters in both directions. Converting to Length yields
		/// RoundInchesDown false.
		/// </summary>
		public static implicit operator double( Length length )
		{
			return length.mValueInMillimeters;
		}
		public static implicit operator Length( double length )
		{
			return new Length { Millimeters = length };
		}

		/// <summary>
		/// Goes to format "M" with an empty numeric format, so this prints the raw double, not
		/// FloatingPointFormat.
		/// </summary>
		public override string ToString()
		{
			return ToString( null, null );
		}

		/// <summary>
		/// Any unit other than Metric prints feet and inches.
		/// </summary>
		public string ToString( UnitsOfMeasurement units, int imperialPrecision )
		{
			if ( units == UnitsOfMeasurement.Metric ) return mValueInMillimeters.ToString( Length.FloatingPointFormat );
			else return GetFeetAndInches( imperialPrecision );
		}

		public string ToString( IUnitsProvider unitsProvider )
		{
			if ( unitsProvider == null )
			{
				return ToString( UnitsOfMeasurement.Metric, Length.DefaultImperialPrecision );
			}
			else
			{
				return ToString( unitsProvider.Units, unitsProvider.ImperialPrecision );
			}
		}

		/// <summary>
		/// The metric branch honours the IFormattable format string. The imperial branch ignores it
		/// and uses the provider's precision.
		/// </summary>
		public string ToString( IUnitsProvider unitsProvider, string formatter, IFormatProvider formatProvider )
		{
			if ( unitsProvider == null || unitsProvider.Units == UnitsOfMeasurement.Metric ) return ToString( formatter, formatProvider );
			else return ToString( unitsProvider );
		}

		/// <summary>
		/// Tries feet and inches first, then a double in the current culture, read as millimeters.
		/// For example, 12" gives 304.8 mm and "12" gives 12 mm.
		/// </summary>
		public static Length Parse( string text )
		{
			Length length = new Length();
			if ( Length.TryParseFeetAndInches( text, out length ) ) return length;
			double result;
			if ( double.TryParse( text, out result ) )
			{
				length = result;
				return length;
			}
			else throw new FormatException( "Unrecognised length format: " + text );
		}

		/// <summary>
		/// Unlike Parse(string), only one syntax is tried. Bad text throws from double.Parse or
		/// ParseFeetAndInches.
		/// </summary>
		public static Length Parse( string text, IUnitsProvider unitsProvider )
		{
			if ( unitsProvider == null || unitsProvider.Units == UnitsOfMeasurement.Metric )
			{
				Length length = new Length();
				length.Millimeters = double.Parse( text );
				return length;
			}
			else
			{
				return Length.ParseFeetAndInches( text );
			}
		}

		public static bool TryParse( string text, IUnitsProvider unitsProvider, out Length result )
		{
			if ( unitsProvider == null || unitsProvider.Units == UnitsOfMeasurement.Metric )
			{
				double doubleResult;
				if ( double.TryParse( text, out doubleResult ) )
				{
					result = doubleResult;
					return true;
				}
				else
				{
					result = new Length();
					return false;
				}
			}
			return Length.TryParseFeetAndInches( text, out result );
		}

		public static bool TryParse( string text, IUnitsProvider unitsProvider, IFormatProvider formatProvider, out Length result )
		{
			if ( unitsProvider == null || unitsProvider.Units == UnitsOfMeasurement.Metric )
			{
				double doubleResult;
				// NumberStyles.Any also accepts currency symbols, thousands separators,
				// parentheses and exponents in the metric branch.
				if ( double.TryParse( text, System.Globalization.NumberStyles.Any, formatProvider, out doubleResult ) )
				{
					result = doubleResult;
					return true;
				}
				else
				{
					result = new Length();
					return false;
				}
			}
			return Length.TryParseFeetAndInches( text, out result );
		}

		public static bool TryParse( string text, UnitsOfMeasurement units, out Length result )
		{
			if ( units == UnitsOfMeasurement.Metric )
			{
				double doubleResult;
				if ( double.TryParse( text, out doubleResult ) )
				{
					result = doubleResult;
					return true;
				}
				else
				{
					result = new Length();
					return false;
				}
			}
			return Length.TryParseFeetAndInches( text, out result );
		}

		public override int GetHashCode()
		{
			return mValueInMillimeters.GetHashCode();
		}

		/// <summary>
		/// Compares the exact double in millimeters only, in line with GetHashCode. An object of
		/// another type falls through to ValueType.Equals.
		/// </summary>
		public override bool Equals( object obj )
		{
			if ( obj is Length )
			{
				Length other = ( Length )obj;
				return this.mValueInMillimeters == other.Millimeters;
			}
			else return base.Equals( obj );
		}

		public string ToString( string format, IFormatProvider formatProvider )
		{
			if ( format == default( string ) || format == string.Empty )
			{
				format = "M";
			}
			// Only the first character is checked, case-insensitively. "M" followed by a .NET
			// numeric format applies to millimeters, so "M0.0" on 12.54 gives "12.5". "I" followed
			// by an optional integer sets the denominator, so "I8" gives eighths; a non-integer
			// suffix makes int.Parse throw. The "I" branch ignores formatProvider.
			switch ( format.ToUpper()[ 0 ] )
			{
				case 'M':
					string decimalFormat = format.Substring( 1 );
					return mValueInMillimeters.ToString( decimalFormat, formatProvider );

				case 'I':
					string precisionText = format.Substring( 1 );
					int precision = Length.DefaultImperialPrecision;
					if ( precisionText != string.Empty )
					{
						precision = int.Parse( precisionText );
					}
					return GetFeetAndInches( precision );

				default:
					throw new FormatException( string.Format( "The {0} format string is not supported.", format ) );
			}
		}

		#endregion

		#region IComparable<Length> Members

		public int CompareTo( object obj )
		{
			// double.CompareTo orders NaN before every other value. Null or a non-Length argument
			// throws.
			if ( obj is Length ) return mValueInMillimeters.CompareTo( ( ( Length )obj ).mValueInMillimeters );
			else throw new ArgumentException( "Object must be of type Length" );
		}

		public int CompareTo( Length other )
		{
			return mValueInMillimeters.CompareTo( other.mValueInMillimeters );
		}

		#endregion

		#region IConvertible Members

		/// <summary>
		/// Reports Double. Each conversion hands the millimeter value to Convert, so integral
		/// targets round to nearest-even and throw OverflowException when the value is out of
		/// range, and ToChar and ToDateTime throw InvalidCastException for a double.
		/// </summary>
		public TypeCode GetTypeCode()
		{
			return Type.GetTypeCode( mValueInMillimeters.GetType() );
		}

		public bool ToBoolean( IFormatProvider provider )
		{
			return Convert.ToBoolean( mValueInMillimeters );
		}

		public byte ToByte( IFormatProvider provider )
		{
			return Convert.ToByte( mValueInMillimeters );
		}

		public char ToChar( IFormatProvider provider )
		{
			return Convert.ToChar( mValueInMillimeters );
		}

		public DateTime ToDateTime( IFormatProvider provider )
		{
			return Convert.ToDateTime( mValueInMillimeters );
		}

		public decimal ToDecimal( IFormatProvider provider )
		{
			return Convert.ToDecimal( mValueInMillimeters );
		}

		public double ToDouble( IFormatProvider provider )
		{
			return Convert.ToDouble( mValueInMillimeters );
		}

		public short ToInt16( IFormatProvider provider )
		{
			return Convert.ToInt16( mValueInMillimeters );
		}

		public int ToInt32( IFormatProvider provider )
		{
			return Convert.ToInt32( mValueInMillimeters );
		}

		public long ToInt64( IFormatProvider provider )
		{
			return Convert.ToInt64( mValueInMillimeters );
		}

		public sbyte ToSByte( IFormatProvider provider )
		{
			return Convert.ToSByte( mValueInMillimeters );
		}

		public float ToSingle( IFormatProvider provider )
		{
			return Convert.ToSingle( mValueInMillimeters );
		}

		public string ToString( IFormatProvider provider )
		{
			return ToString( null, provider );
		}

		public object ToType( Type conversionType, IFormatProvider provider )
		{
			return Convert.ToBoolean( mValueInMillimeters );
		}

		public ushort ToUInt16( IFormatProvider provider )
		{
			return Convert.ToUInt16( mValueInMillimeters );
		}

		public uint ToUInt32( IFormatProvider provider )
		{
			return Convert.ToUInt32( mValueInMillimeters );
		}

		public ulong ToUInt64( IFormatProvider provider )
		{
			return Convert.ToUInt64( mValueInMillimeters );
		}

		#endregion
	}

	public class LengthFormatter : IFormatProvider, ICustomFormatter
	{
		public object GetFormat( Type formatType )
		{
			if ( formatType == typeof( ICustomFormatter ) ) return this;
			return null;
		}

		public string Format( string fmt, object arg, IFormatProvider formatProvider )
		{
			Length l = Convert.ToDouble( arg );
			return l.ToString( fmt, null );
		}
	}

	public class LengthConverter : TypeConverter
	{
		/// <summary>
		/// With a context, the edited object supplies the units if it implements IUnitsProvider;
		/// otherwise the value prints as metric with three decimals. Without a context, the value
		/// prints as a raw double.
		/// </summary>
		public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
		{
			if ( destinationType == typeof( string ) )
			{
				if ( context != null )
					return ( ( Length )value ).ToString( context.Instance as IUnitsProvider );
				else
					return ( ( Length )value ).ToString();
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

		/// <summary>
		/// With a context, text that cannot be parsed returns the property's current value instead
		/// of throwing, so an invalid entry reverts. This path reads context.PropertyDescriptor.
		/// Without a context, Parse tries both syntaxes and throws on failure.
		/// </summary>
		public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
		{
			if ( value is string )
			{
				if ( context != null )
				{
					Length result;
					if ( Length.TryParse( ( string )value, context.Instance as IUnitsProvider, out result ) )
					{
						return result;
					}
					else
					{
						return context.PropertyDescriptor.GetValue( context.Instance );
					}
				}
				else
					return Length.Parse( ( string )value );
			}
			else
				return base.ConvertFrom( context, culture, value );
		}
	}
}
