/*
 * Holds a mutable 2D point whose equality operators compare by distance, with scalar arithmetic
 * and distance helpers built on them. Subtracting two points yields a Vector2, while adding or
 * subtracting a Vector2 yields a point. GetVectorTo, ScaleFromPoint, MultiplyBy, DivideBy and
 * Subtract all route through these operators, so the operators define the maths for the whole
 * type. ToString accepts an "I" format with a count of decimals, or falls back to three fixed
 * decimals.
 */
using System;

using TALLENEX.Shared.Utility;

namespace TALLENEX.Shared.Geometry
{
	//2D point that supports equality tests using a specified tolerance. Includes common vector math
	//functions that can be applied to a point, such as distance between two points, or a vector between
	//two points. Supports multiplication & division by a scalar, and provides a conversion to 
	//the Vector2 class
	[Serializable()]
	public struct Point2d : IFormattable
	{
		/// <summary>
		/// Two points within 0.001 of each other compare equal: (0, 0) and (0.0006, 0.0008) are
		/// exactly 0.001 apart and are equal, while (0, 0.002) is not.
		/// </summary>
		public const double EqualityTolerance = 0.001;
		/// <summary>
		/// Used by ToString for every format that does not start with I: 1.23456 prints as 1.235
		/// and 0.5 as 0.500.
		/// </summary>
		public const string FloatingPointFormat = "#0.000";

		public double X;
		public double Y;

		#region CONSTRUCTORS

		public Point2d(double x, double y)
		{
			X = x;
			Y = y;
		}

		public Point2d(Point2d point)
		{
			X = point.X;
			Y = point.Y;
		}

		public Point2d(double[] coordinates)
		{
			// Only the first two elements are read; a longer array is accepted and its extra
			// entries are ignored.
			if (coordinates.Length < 2)
				throw (new Exception("Too few elements in array - need two to create a Point2d"));

			X = coordinates[0];
			Y = coordinates[1];
		}

		#endregion

		/// <summary>
		/// Index 0 is X and 1 is Y; any other index throws, for both get and set.
		/// </summary>
		public double this[int index]
		{
			get
			{
				switch (index)
				{
					case 0:
						return X;
					case 1:
						return Y;
					default:
						throw (new IndexOutOfRangeException());
				}
			}
			set
			{
				switch (index)
				{
					case 0:
						X = value;
						return;
					case 1:
						Y = value;
						return;
					default:
						throw (new IndexOutOfRangeException());
				}
			}
		}


		public void SetTo(Point2d point)
		{
			X = point.X;
			Y = point.Y;
		}

		public void SetTo(double x, double y)
		{
			X = x;
			Y = y;
		}

		public void Add(Vector2 vector)
		{
			X += vector.X;
			Y += vector.Y;
		}

		public void Add(double dx, double dy)
		{
			X += dx;
			Y += dy;
		}


		public Point2d Clone()
		{
			return new Point2d(X, Y);
		}

		/// <summary>
		/// Reads only the X and Y of the two given points, ignores this instance, and drops any Z
		/// difference between them.
		/// </summary>
		public double Distance(Point3d point1, Point3d point2)
		{
			double dx = point1.X - point2.X;
			double dy = point1.Y - point2.Y;

			return Math.Sqrt(dx * dx + dy * dy);
		}

		public double DistanceTo(Point2d point)
		{
			double dx = X - point.X;
			double dy = Y - point.Y;

			return Math.Sqrt(dx * dx + dy * dy);
		}

		public Point2d DivideBy(double scaleFactor)
		{
			return this / scaleFactor;
		}

		public bool Equals(Point2d point, double tolerance)
		{
			return DistanceTo(point) <= tolerance;
		}

		public bool Equals(Point2d point)
		{
			return this == point;
		}

		public Vector2 GetAsVector()
		{
			return new Vector2(X, Y);
		}

		public Point2d MultiplyBy(double scaleFactor)
		{
			return this * scaleFactor;
		}

		public Vector2 GetVectorTo(Point2d point)
		{
			return point - this;
		}

		//Scale the point from a base point
		public Point2d ScaleFromPoint(double scaleFactor, Point2d basePoint)
		{
			// With base (1, 1), this point (3, 5) and factor 2, the vector (2, 4) doubles to (4,
			// 8), giving (5, 9). A factor of 1 returns this point, and 0 returns the base.
			var scaledVector = basePoint.GetVectorTo(this) * scaleFactor;
			return basePoint + scaledVector;
		}

		public double XYDistanceTo(Point2d point)
		{
			double dx = X - point.X;
			double dy = Y - point.Y;

			return Math.Sqrt(dx * dx + dy * dy);
		}

		public Vector2 Subtract(Point2d point)
		{
			return this - point;
		}

		public double[] ToArray()
		{
			return new[] { X, Y };
		}

		public double XDistanceTo(Point2d point)
		{
			return Math.Abs(X - point.X);
		}

		public double YDistanceTo(Point3d point)
		{
			return Math.Abs(Y - point.Y);
		}

		public static Point2d operator +(Point2d point, Vector2 vector)
		{
			return new Point2d(point.X + vector.X, point.Y + vector.Y);
		}

		public static Point2d operator -(Point2d point, Vector2 vector)
		{
			return new Point2d(point.X- vector.X, point.Y- vector.Y);
		}

		public static Vector2 operator -(Point2d point1, Point2d point2)
		{
			return new Vector2(point1.X - point2.X, point1.Y - point2.Y);
		}

		public static Point2d operator *(Point2d point, double scalefactor)
		{
			return new Point2d(point.X * scalefactor, point.Y * scalefactor);
		}

		public static Point2d operator *(double scalefactor, Point2d point)
		{
			return new Point2d(point.X * scalefactor, point.Y * scalefactor);
		}


		public static Point2d operator /(Point2d point, double scalefactor)
		{
			// A zero divisor does not throw; double division gives infinities or NaN coordinates.
			return new Point2d(point.X / scalefactor, point.Y / scalefactor);
		}

		/// <summary>
		/// Equals(Point2d) and Equals(object) both delegate to this operator, so all three share
		/// the same tolerance.
		/// </summary>
		public static bool operator ==(Point2d point1, Point2d point2)
		{
			return point1.DistanceTo(point2) <= EqualityTolerance;
		}

		public static bool operator !=(Point2d point1, Point2d point2)
		{
			return point1.DistanceTo(point2) > EqualityTolerance;
		}

		public string ToString(string format, IFormatProvider fp)
		{
			if (!String.IsNullOrEmpty(format) && (format.Substring(0, 1) == "I"))
			{
				var noOfDecPlaces = Convert.ToInt32(format.Remove(0, 1));

				var xStr = ((Length)X).ToString(UnitsOfMeasurement.Metric, noOfDecPlaces);
				var yStr = ((Length)Y).ToString(UnitsOfMeasurement.Metric, noOfDecPlaces);

				//Imperial representation
				return String.Format("X: {0} Y: {1}", xStr, yStr);
			}

			// Any other format, including null, is replaced by FloatingPointFormat; the given
			// provider still applies.
			format = FloatingPointFormat;
			return String.Format("X: {0} Y: {1}", X.ToString(format, fp), Y.ToString(format, fp));
		}

		//Overriden object methods
		public override Boolean Equals(Object obj)
		{
			// Null or a boxed value of another type returns false before the cast is attempted.
			return obj is Point2d && this == (Point2d)obj;
		}

		public override int GetHashCode()
		{
			// Equality uses a tolerance and is not transitive, so every point shares one hash code.
			return 0;
		}
	}
}
