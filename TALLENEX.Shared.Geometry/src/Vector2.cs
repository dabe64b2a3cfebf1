using System;

namespace TALLENEX.Shared.Geometry
{
    /// <summary>
    /// A 2D vector or position with double components. Between two vectors '*' is the cross
    /// product (the Z of the 3D cross product) and '%' the dot product. Equality is exact.
    /// </summary>
    [Serializable()]
    public struct Vector2
    {
        public double X;
        public double Y;

        public static readonly Vector2 Zero = new Vector2(0d, 0d);
        public static readonly Vector2 One = new Vector2(1d, 1d);
        public static readonly Vector2 XAxis = new Vector2(1d, 0d);

        public Vector2(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Takes the first two elements; any after them are ignored.
        /// </summary>
        public Vector2(double[] coordinates)
        {
            X = coordinates[0];
            Y = coordinates[1];
        }

        public Vector2(Vector2 vector)
        {
            X = vector.X;
            Y = vector.Y;
        }

        /// <summary>
        /// Drops the Z component.
        /// </summary>
        public Vector2(Vector3 vector)
        {
            X = vector.X;
            Y = vector.Y;
        }

        public Vector2(System.Drawing.Point point)
        {
            X = point.X;
            Y = point.Y;
        }

        public static explicit operator Vector2(System.Drawing.PointF point)
        {
            return new Vector2(point.X, point.Y);
        }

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
                        throw new IndexOutOfRangeException();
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
                        throw new IndexOutOfRangeException();
                }
            }
        }

        public double Length()
        {
            return Math.Sqrt(X * X + Y * Y);
        }

        public double LengthSquared()
        {
            return X * X + Y * Y;
        }

        /// <summary>
        /// Scales the vector to unit length. A zero vector is left unchanged and false is returned.
        /// </summary>
        public bool Normalize()
        {
            double length = Length();
            if (length * double.MaxValue > 1d)
            {
                X /= length;
                Y /= length;
                return true;
            }
            return false;
        }

        public Vector2 GetNormalizedCopy()
        {
            Vector2 copy = this;
            copy.Normalize();
            return copy;
        }

        public double DistanceToPoint(Vector2 point)
        {
            return (this - point).Length();
        }

        /// <summary>
        /// The vector turned a right angle clockwise: (x, y) gives (y, -x).
        /// </summary>
        public Vector2 Perpendicular()
        {
            return new Vector2(Y, -X);
        }

        /// <summary>
        /// The signed angle in degrees, from -180 to 180, turning this vector onto the other;
        /// anticlockwise is positive.
        /// </summary>
        public double AngleWithVector(Vector2 vector)
        {
            return Math.Atan2(this * vector, this % vector) * 180d / Math.PI;
        }

        /// <summary>
        /// True when the vectors point along the same line, in the same or the opposite sense.
        /// </summary>
        public bool IsParallel(Vector2 vector)
        {
            return Math.Abs(this * vector) <= 1e-9 * Length() * vector.Length();
        }

        public float[] ToFloatArray()
        {
            return new float[] { (float)X, (float)Y };
        }

        #region Operators

        public static Vector2 operator +(Vector2 v1, Vector2 v2)
        {
            return new Vector2(v1.X + v2.X, v1.Y + v2.Y);
        }

        public static Vector2 operator -(Vector2 v1, Vector2 v2)
        {
            return new Vector2(v1.X - v2.X, v1.Y - v2.Y);
        }

        public static Vector2 operator -(Vector2 v)
        {
            return new Vector2(-v.X, -v.Y);
        }

        public static Vector2 operator *(Vector2 v, double scale)
        {
            return new Vector2(v.X * scale, v.Y * scale);
        }

        public static Vector2 operator *(double scale, Vector2 v)
        {
            return new Vector2(v.X * scale, v.Y * scale);
        }

        public static Vector2 operator /(Vector2 v, double scale)
        {
            return new Vector2(v.X / scale, v.Y / scale);
        }

        /// <summary>
        /// Cross product: positive when v2 lies anticlockwise of v1.
        /// </summary>
        public static double operator *(Vector2 v1, Vector2 v2)
        {
            return v1.X * v2.Y - v1.Y * v2.X;
        }

        /// <summary>
        /// Dot product.
        /// </summary>
        public static double operator %(Vector2 v1, Vector2 v2)
        {
            return v1.X * v2.X + v1.Y * v2.Y;
        }

        public static bool operator ==(Vector2 v1, Vector2 v2)
        {
            return v1.X == v2.X && v1.Y == v2.Y;
        }

        public static bool operator !=(Vector2 v1, Vector2 v2)
        {
            return !(v1 == v2);
        }

        #endregion

        public override bool Equals(object obj)
        {
            return obj is Vector2 && this == (Vector2)obj;
        }

        public override int GetHashCode()
        {
            // Adding zero turns -0 into +0, which == treats as equal.
            return (X + 0d).GetHashCode() ^ ((Y + 0d).GetHashCode() << 7);
        }

        public override string ToString()
        {
            return string.Format("({0}, {1})", X, Y);
        }
    }
}
