using System;

namespace TALLENEX.Shared.Geometry
{
    /// <summary>
    /// A line through Position along Direction; the parameter t gives Position + t * Direction.
    /// </summary>
    [Serializable()]
    public struct Ray
    {
        public Vector3 Position;
        public Vector3 Direction;

        public Ray(Vector3 position, Vector3 direction)
        {
            Position = position;
            Direction = direction;
        }

        public Vector3 GetPosition(double t)
        {
            return Position + t * Direction;
        }

        /// <summary>
        /// The foot of the perpendicular from the point to the line; it may lie before Position.
        /// </summary>
        public Vector3 GetClosestPointOnRay(Vector3 point)
        {
            double lengthSquared = Direction.LengthSquared();
            if (!(lengthSquared * double.MaxValue > 1d))
                return Position;
            return GetPosition(((point - Position) % Direction) / lengthSquared);
        }

        /// <summary>
        /// The point of this line nearest to the other ray's line. Parallel lines give false.
        /// </summary>
        public bool GetClosestPointOnRay(Ray ray, out Vector3 point)
        {
            Vector3 w = Position - ray.Position;
            double a = Direction % Direction;
            double b = Direction % ray.Direction;
            double c = ray.Direction % ray.Direction;
            double d = Direction % w;
            double e = ray.Direction % w;
            double denominator = a * c - b * b;
            if (Math.Abs(denominator) <= 1e-12 * a * c)
            {
                point = Position;
                return false;
            }
            point = GetPosition((b * e - c * d) / denominator);
            return true;
        }
    }
}
