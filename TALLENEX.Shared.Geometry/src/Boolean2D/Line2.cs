/*
 * Infinite line given by an origin and a direction. Its intersection treats both directions as
 * unit vectors, which LineEdge2.Line supplies.
 */
namespace TALLENEX.Shared.Geometry.Boolean2D
{

    public struct Line2
    {
        public Line2(Vector2 origin, Vector2 direction)
            : this()
        {
            Origin = origin;

            Direction = direction;
        }

        public Vector2 Origin { get; set; }

        public Vector2 Direction { get; set; }

        /// <summary>
        /// Finds the closest point on each line and returns their midpoint. delta is sin² of the
        /// angle between the lines, so near-parallel lines give null. Example: (0,0) along (1,0)
        /// and (2,−1) along (0,1) give (2,0).
        /// </summary>
        public Vector2? IntersectionWith(Line2 other)
        {
            var num1 = this.Direction % other.Direction;

            var delta = 1.0 - (num1 * num1);

            if (delta > Boolean2.ComputationalTolerance)
            {
                var v = this.Origin - other.Origin;

                var num2 = (((num1 * other.Direction) - (1.0 * this.Direction)) % v) / delta;

                var num3 = (((1.0 * other.Direction) - (num1 * this.Direction)) % v) / delta;

                var v1 = this.Origin + (num2 * this.Direction);

                var v2 = other.Origin + (num3 * other.Direction);

                return 0.5 * (v1 + v2);
            }

            return null;
        }
    }
}
