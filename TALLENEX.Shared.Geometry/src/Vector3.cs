using System;

namespace TALLENEX.Shared.Geometry
{
    /// <summary>
    /// A 3D vector or position with double components. Between two vectors '*' is the cross
    /// product and '%' the dot product. Equality is exact, with no tolerance.
    /// </summary>
    [Serializable()]
    public struct Vector3
    {
        public double X;
        public double Y;
        public double Z;

        public static readonly Vector3 Zero = new Vector3(0d, 0d, 0d);
        public static readonly Vector3 One = new Vector3(1d, 1d, 1d);
        public static readonly Vector3 XAxis = new Vector3(1d, 0d, 0d);
        public static readonly Vector3 YAxis = new Vector3(0d, 1d, 0d);
        public static readonly Vector3 ZAxis = new Vector3(0d, 0d, 1d);
        /// <summary>
        /// Marks a vector that has not been set; IsValid is false for it.
        /// </summary>
        public static readonly Vector3 InvalidValue = new Vector3(double.NaN, double.NaN, double.NaN);

        public Vector3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Takes the first three elements; any after them are ignored.
        /// </summary>
        public Vector3(double[] coordinates)
        {
            X = coordinates[0];
            Y = coordinates[1];
            Z = coordinates[2];
        }

        public Vector3(Vector3 vector)
        {
            X = vector.X;
            Y = vector.Y;
            Z = vector.Z;
        }

        public Vector3(Vector2 vector, double z)
        {
            X = vector.X;
            Y = vector.Y;
            Z = z;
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
                    case 2:
                        return Z;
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
                    case 2:
                        Z = value;
                        return;
                    default:
                        throw new IndexOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// False when any component is NaN, as in InvalidValue.
        /// </summary>
        public bool IsValid
        {
            get { return !(double.IsNaN(X) || double.IsNaN(Y) || double.IsNaN(Z)); }
        }

        public double Length()
        {
            return Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        public double LengthSquared()
        {
            return X * X + Y * Y + Z * Z;
        }

        /// <summary>
        /// Scales the vector to unit length. A zero vector is left unchanged and false is returned.
        /// </summary>
        public bool Normalize()
        {
            double length = Length();
            if (length * double.MaxValue > 1d)
            {
                double scale = 1d / length;
                X *= scale;
                Y *= scale;
                Z *= scale;
                return true;
            }
            return false;
        }

        public Vector3 GetNormalizedCopy()
        {
            Vector3 copy = this;
            copy.Normalize();
            return copy;
        }

        public double DistanceToPoint(Vector3 point)
        {
            return (this - point).Length();
        }

        /// <summary>
        /// The angle to the other vector in degrees, from 0 to 180.
        /// </summary>
        public double AngleWithVector(Vector3 vector)
        {
            return Math.Atan2((this * vector).Length(), this % vector) * 180d / Math.PI;
        }

        /// <summary>
        /// The signed angle in degrees, from -180 to 180, turning this vector onto the other about
        /// the normal; anticlockwise seen from the tip of the normal is positive.
        /// </summary>
        public double AngleWithVector(Vector3 vector, Vector3 normal)
        {
            Vector3 cross = this * vector;
            double angle = Math.Atan2(cross.Length(), this % vector) * 180d / Math.PI;
            return (cross % normal < 0) ? -angle : angle;
        }

        /// <summary>
        /// The signed angle in degrees from vector1 to vector2 about the axis.
        /// </summary>
        public static double AngleBetween(Vector3 axis, Vector3 vector1, Vector3 vector2)
        {
            return vector1.AngleWithVector(vector2, axis);
        }

        /// <summary>
        /// True when the vectors point along the same line, in the same or the opposite sense.
        /// </summary>
        public bool IsParallel(Vector3 vector)
        {
            return (this * vector).Length() <= 1e-9 * Length() * vector.Length();
        }

        /// <summary>
        /// A unit vector perpendicular to this one, crossed with whichever axis is furthest from it.
        /// </summary>
        public Vector3 GetAnyPerpendicular()
        {
            double ax = Math.Abs(X), ay = Math.Abs(Y), az = Math.Abs(Z);
            Vector3 axis = (ax <= ay && ax <= az) ? XAxis : ((ay <= az) ? YAxis : ZAxis);
            return (this * axis).GetNormalizedCopy();
        }

        /// <summary>
        /// The shortest rotation that turns this direction onto the target direction.
        /// </summary>
        public Quaternion GetRotationTo(Vector3 target)
        {
            Vector3 from = GetNormalizedCopy();
            Vector3 to = target.GetNormalizedCopy();
            double dot = from % to;
            if (dot < -1d + 1e-12)
            {
                // Opposite directions: half a turn about any perpendicular axis.
                return Quaternion.AxisAngleRotation(from.GetAnyPerpendicular(), Math.PI);
            }
            Vector3 axis = from * to;
            Quaternion rotation = new Quaternion(axis.X, axis.Y, axis.Z, 1d + dot);
            rotation.Normalize();
            return rotation;
        }

        /// <summary>
        /// Straight-line interpolation: fraction 0 gives start and 1 gives end.
        /// </summary>
        public static Vector3 Lerp(Vector3 start, Vector3 end, double fraction)
        {
            return start + fraction * (end - start);
        }

        public double[] ToArray()
        {
            return new double[] { X, Y, Z };
        }

        public float[] ToFloatArray()
        {
            return new float[] { (float)X, (float)Y, (float)Z };
        }

        #region Operators

        public static Vector3 operator +(Vector3 v1, Vector3 v2)
        {
            return new Vector3(v1.X + v2.X, v1.Y + v2.Y, v1.Z + v2.Z);
        }

        public static Vector3 operator -(Vector3 v1, Vector3 v2)
        {
            return new Vector3(v1.X - v2.X, v1.Y - v2.Y, v1.Z - v2.Z);
        }

        /// <summary>
        /// Adds the value to every component.
        /// </summary>
        public static Vector3 operator +(Vector3 v, double value)
        {
            return new Vector3(v.X + value, v.Y + value, v.Z + value);
        }

        /// <summary>
        /// Subtracts the value from every component.
        /// </summary>
        public static Vector3 operator -(Vector3 v, double value)
        {
            return new Vector3(v.X - value, v.Y - value, v.Z - value);
        }

        public static Vector3 operator -(Vector3 v)
        {
            return new Vector3(-v.X, -v.Y, -v.Z);
        }

        public static Vector3 operator *(Vector3 v, double scale)
        {
            return new Vector3(v.X * scale, v.Y * scale, v.Z * scale);
        }

        public static Vector3 operator *(double scale, Vector3 v)
        {
            return new Vector3(v.X * scale, v.Y * scale, v.Z * scale);
        }

        public static Vector3 operator /(Vector3 v, double scale)
        {
            return new Vector3(v.X / scale, v.Y / scale, v.Z / scale);
        }

        /// <summary>
        /// Cross product.
        /// </summary>
        public static Vector3 operator *(Vector3 v1, Vector3 v2)
        {
            return new Vector3(v1.Y * v2.Z - v1.Z * v2.Y, v1.Z * v2.X - v1.X * v2.Z, v1.X * v2.Y - v1.Y * v2.X);
        }

        /// <summary>
        /// Dot product.
        /// </summary>
        public static double operator %(Vector3 v1, Vector3 v2)
        {
            return v1.X * v2.X + v1.Y * v2.Y + v1.Z * v2.Z;
        }

        public static bool operator ==(Vector3 v1, Vector3 v2)
        {
            return v1.X == v2.X && v1.Y == v2.Y && v1.Z == v2.Z;
        }

        public static bool operator !=(Vector3 v1, Vector3 v2)
        {
            return !(v1 == v2);
        }

        #endregion

        public override bool Equals(object obj)
        {
            return obj is Vector3 && this == (Vector3)obj;
        }

        public override int GetHashCode()
        {
            // Adding zero turns -0 into +0, which == treats as equal.
            return (X + 0d).GetHashCode() ^ ((Y + 0d).GetHashCode() << 7) ^ ((Z + 0d).GetHashCode() << 14);
        }

        public override string ToString()
        {
            return string.Format("({0}, {1}, {2})", X, Y, Z);
        }
    }
}
