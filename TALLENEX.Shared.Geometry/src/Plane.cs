using System;

namespace TALLENEX.Shared.Geometry
{
    /// <summary>
    /// The plane A x + B y + C z + D = 0. Normal is (A, B, C) and Distance is D, so that
    /// Normal % point + Distance is zero for a point on the plane.
    /// </summary>
    [Serializable()]
    public struct Plane
    {
        public double A;
        public double B;
        public double C;
        public double D;

        public Plane(Vector3 normal, double distance)
        {
            A = normal.X;
            B = normal.Y;
            C = normal.Z;
            D = distance;
        }

        /// <summary>
        /// The plane with the given normal through the given point.
        /// </summary>
        public Plane(Vector3 normal, Vector3 point)
            : this(normal, -(normal % point))
        {
        }

        public Vector3 Normal
        {
            get { return new Vector3(A, B, C); }
        }

        public double Distance
        {
            get { return D; }
        }

        /// <summary>
        /// A, B, C and D, as glClipPlane takes them.
        /// </summary>
        public double[] Equation
        {
            get { return new double[] { A, B, C, D }; }
        }

        /// <summary>
        /// Scales the equation so that the normal has unit length, which makes DistanceToPoint a
        /// true distance.
        /// </summary>
        public void Normalise()
        {
            double length = Normal.Length();
            if (length * double.MaxValue > 1d)
            {
                A /= length;
                B /= length;
                C /= length;
                D /= length;
            }
        }

        /// <summary>
        /// Signed: positive on the side the normal points to.
        /// </summary>
        public double DistanceToPoint(Vector3 point)
        {
            return Normal % point + D;
        }

        /// <summary>
        /// The plane moved by the matrix: its point nearest the origin goes through the whole
        /// matrix, its normal through the inverse transpose of the 3x3 part (which keeps it square
        /// to the plane under scaling). The result is normalised.
        /// </summary>
        public static Plane operator *(Matrix4 m, Plane plane)
        {
            Vector3 normal = plane.Normal;
            Vector3 point = normal * (-plane.D / (normal % normal));
            Matrix3 normalMatrix;
            m.Matrix3.GetInverse(out normalMatrix);
            normalMatrix.Transpose();
            Plane result = new Plane(normalMatrix * normal, m * point);
            result.Normalise();
            return result;
        }

        /// <summary>
        /// Where the ray meets the plane; distance is the ray parameter there. A ray parallel to
        /// the plane gives false.
        /// </summary>
        public bool GetIntersection(Ray ray, out Vector3 position, out double distance)
        {
            double normalDotDirection = Normal % ray.Direction;
            if (Math.Abs(normalDotDirection) * double.MaxValue > 1d)
            {
                distance = -DistanceToPoint(ray.Position) / normalDotDirection;
                position = ray.GetPosition(distance);
                return true;
            }
            position = Vector3.Zero;
            distance = 0;
            return false;
        }
    }
}
