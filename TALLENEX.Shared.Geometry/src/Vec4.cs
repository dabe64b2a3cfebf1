/*
 * Holds four single-precision components laid out for a shader vec4, filled directly or from a
 * System.Drawing.Color whose channels keep their byte values. Division scales all four components
 * by one divisor, '+' and '*' combine two vectors component by component, and the explicit float[]
 * cast gives the components in X, Y, Z, W order.
 */
using System;
using System.Drawing;

namespace TALLENEX.Shared.Geometry
{
    /// <summary>
    /// Four floats laid out as a shader vec4. '+' and '*' work component by component.
    /// </summary>
    [Serializable()]
    public struct Vec4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vec4(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        /// <summary>
        /// Red, green, blue and alpha as they are, from 0 to 255.
        /// </summary>
        public Vec4(Color color)
        {
            // Channels are not scaled to the range 0 to 1; for example, opaque white gives (255,
            // 255, 255, 255), and dividing by 255 gives (1, 1, 1, 1).
            X = color.R;
            Y = color.G;
            Z = color.B;
            W = color.A;
        }

        public Vec4 Divide(float divisor)
        {
            return new Vec4(X / divisor, Y / divisor, Z / divisor, W / divisor);
        }

        public static Vec4 operator /(Vec4 v, float divisor)
        {
            return v.Divide(divisor);
        }

        public static Vec4 operator +(Vec4 v1, Vec4 v2)
        {
            return new Vec4(v1.X + v2.X, v1.Y + v2.Y, v1.Z + v2.Z, v1.W + v2.W);
        }

        public static Vec4 operator *(Vec4 v1, Vec4 v2)
        {
            return new Vec4(v1.X * v2.X, v1.Y * v2.Y, v1.Z * v2.Z, v1.W * v2.W);
        }

        public static implicit operator Vec4(Color color)
        {
            return new Vec4(color);
        }

        public static explicit operator float[](Vec4 vector)
        {
            return new float[] { vector.X, vector.Y, vector.Z, vector.W };
        }
    }
}
