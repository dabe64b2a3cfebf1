using System;
using System.IO;

namespace TALLENEX.Shared.Geometry
{
    /// <summary>
    /// A rotation stored as a unit quaternion: X, Y, Z hold the axis times sin(angle/2) and W holds
    /// cos(angle/2). Between two quaternions '*' composes the rotations (the right one acts first)
    /// and '%' is the 4D dot product; a quaternion times a Vector3 rotates the vector.
    /// </summary>
    [Serializable()]
    public struct Quaternion
    {
        public double X;
        public double Y;
        public double Z;
        public double W;

        public static readonly Quaternion Identity = new Quaternion(0d, 0d, 0d, 1d);

        public Quaternion(double x, double y, double z, double w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        /// <summary>
        /// The rotation by angle radians about the axis, anticlockwise seen from the axis tip. The
        /// axis is normalised here.
        /// </summary>
        public static Quaternion AxisAngleRotation(Vector3 axis, double angle)
        {
            Vector3 unitAxis = axis.GetNormalizedCopy();
            double sin = Math.Sin(0.5 * angle);
            return new Quaternion(unitAxis.X * sin, unitAxis.Y * sin, unitAxis.Z * sin, Math.Cos(0.5 * angle));
        }

        /// <summary>
        /// The rotation that takes the X, Y and Z axes onto the given orthonormal axes.
        /// </summary>
        public static Quaternion AxesRotation(Vector3 xAxis, Vector3 yAxis, Vector3 zAxis)
        {
            return Matrix3.AxesRotation(xAxis, yAxis, zAxis).GetQuaternion();
        }

        public Matrix3 GetRotationMatrix()
        {
            double xx = X * X, yy = Y * Y, zz = Z * Z;
            double xy = X * Y, xz = X * Z, yz = Y * Z;
            double wx = W * X, wy = W * Y, wz = W * Z;

            Matrix3 m;
            m.M11 = 1d - 2d * (yy + zz);
            m.M12 = 2d * (xy - wz);
            m.M13 = 2d * (xz + wy);
            m.M21 = 2d * (xy + wz);
            m.M22 = 1d - 2d * (xx + zz);
            m.M23 = 2d * (yz - wx);
            m.M31 = 2d * (xz - wy);
            m.M32 = 2d * (yz + wx);
            m.M33 = 1d - 2d * (xx + yy);
            return m;
        }

        /// <summary>
        /// Scales to unit length; a zero quaternion becomes the identity.
        /// </summary>
        public void Normalize()
        {
            double length = Math.Sqrt(X * X + Y * Y + Z * Z + W * W);
            if (length * double.MaxValue > 1d)
            {
                X /= length;
                Y /= length;
                Z /= length;
                W /= length;
            }
            else
            {
                this = Identity;
            }
        }

        /// <summary>
        /// Spherical interpolation: fraction 0 gives start and 1 gives end. With shortestPath the
        /// end is negated when needed so that the turn is at most half a revolution.
        /// </summary>
        public static Quaternion Slerp(Quaternion start, Quaternion end, double fraction, bool shortestPath)
        {
            double cos = start % end;
            if (shortestPath && cos < 0d)
            {
                cos = -cos;
                end = -end;
            }

            double startWeight, endWeight;
            if (Math.Abs(cos) < 1d - 1e-9)
            {
                double angle = Math.Acos(cos);
                double sin = Math.Sin(angle);
                startWeight = Math.Sin((1d - fraction) * angle) / sin;
                endWeight = Math.Sin(fraction * angle) / sin;
            }
            else
            {
                // Nearly the same rotation: a straight blend is accurate and avoids dividing by zero.
                startWeight = 1d - fraction;
                endWeight = fraction;
            }

            Quaternion result = new Quaternion(
                startWeight * start.X + endWeight * end.X,
                startWeight * start.Y + endWeight * end.Y,
                startWeight * start.Z + endWeight * end.Z,
                startWeight * start.W + endWeight * end.W);
            result.Normalize();
            return result;
        }

        /// <summary>
        /// Writes X, Y, Z and W as doubles, in the order Deserialize reads them.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            writer.Write(X);
            writer.Write(Y);
            writer.Write(Z);
            writer.Write(W);
        }

        public void Deserialize(BinaryReader reader)
        {
            X = reader.ReadDouble();
            Y = reader.ReadDouble();
            Z = reader.ReadDouble();
            W = reader.ReadDouble();
        }

        public static Quaternion operator *(Quaternion q1, Quaternion q2)
        {
            return new Quaternion(
                q1.W * q2.X + q1.X * q2.W + q1.Y * q2.Z - q1.Z * q2.Y,
                q1.W * q2.Y - q1.X * q2.Z + q1.Y * q2.W + q1.Z * q2.X,
                q1.W * q2.Z + q1.X * q2.Y - q1.Y * q2.X + q1.Z * q2.W,
                q1.W * q2.W - q1.X * q2.X - q1.Y * q2.Y - q1.Z * q2.Z);
        }

        /// <summary>
        /// Rotates the vector.
        /// </summary>
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            // v + 2w(u x v) + 2u x (u x v), with u the vector part.
            Vector3 u = new Vector3(q.X, q.Y, q.Z);
            Vector3 t = 2d * (u * v);
            return v + q.W * t + u * t;
        }

        /// <summary>
        /// Dot product.
        /// </summary>
        public static double operator %(Quaternion q1, Quaternion q2)
        {
            return q1.X * q2.X + q1.Y * q2.Y + q1.Z * q2.Z + q1.W * q2.W;
        }

        /// <summary>
        /// Negates all four components; the rotation stays the same.
        /// </summary>
        public static Quaternion operator -(Quaternion q)
        {
            return new Quaternion(-q.X, -q.Y, -q.Z, -q.W);
        }
    }
}
