using System;

namespace TALLENEX.Shared.Geometry
{
    /// <summary>
    /// A 4D vector with double components, such as a homogeneous position or a plane equation.
    /// </summary>
    [Serializable()]
    public struct Vector4
    {
        public double X;
        public double Y;
        public double Z;
        public double W;

        public Vector4(double x, double y, double z, double w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public Vector4(Vector3 vector, double w)
        {
            X = vector.X;
            Y = vector.Y;
            Z = vector.Z;
            W = w;
        }

        /// <summary>
        /// Takes the first four elements.
        /// </summary>
        public Vector4(double[] values)
        {
            X = values[0];
            Y = values[1];
            Z = values[2];
            W = values[3];
        }

        /// <summary>
        /// Scales all four components, W included, to unit length. A zero vector is left unchanged
        /// and false is returned.
        /// </summary>
        public bool Normalize()
        {
            double length = Math.Sqrt(X * X + Y * Y + Z * Z + W * W);
            if (length * double.MaxValue > 1d)
            {
                X /= length;
                Y /= length;
                Z /= length;
                W /= length;
                return true;
            }
            return false;
        }

        public float[] ToFloatArray()
        {
            return new float[] { (float)X, (float)Y, (float)Z, (float)W };
        }

        public static implicit operator Vec4(Vector4 vector)
        {
            return new Vec4((float)vector.X, (float)vector.Y, (float)vector.Z, (float)vector.W);
        }
    }
}
