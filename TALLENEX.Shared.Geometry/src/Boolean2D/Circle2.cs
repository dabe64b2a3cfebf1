/*
 * Circle value type with intersection routines against another circle or an infinite Line2;
 * LineEdge2 uses it to intersect a line edge with an arc's circle.
 */
namespace TALLENEX.Shared.Geometry.Boolean2D
{
    using System;
    using System.Collections.Generic;


    public struct Circle2
    {
        public Circle2(Vector2 centre, double radius)
            : this()
        {
            Centre = centre;

            Radius = radius;
        }

        public Vector2 Centre { get; set; }

        public double Radius { get; set; }

        /// <summary>
        /// Intersects two circles by finding a, the distance from this centre along the centre line
        /// to the common chord, and then r, half the chord. Example: centres (0,0) and (1,0), both
        /// radius 1, give L = 1, c = 0, a = 0.5 and r = √0.75 ≈ 0.866, so the points are (0.5,
        /// ±0.866). Circles too far apart or one inside the other return an empty array.
        /// </summary>
        public Vector2[] IntersectionWith(Circle2 other)
        {
            var vectors = new List<Vector2>();

            var d = other.Centre - this.Centre;

            var lengthSquared = d.Length();

            // lengthSquared holds d.Length(), the centre distance L. Coincident centres give no
            // result.
            if (lengthSquared > Boolean2.ComputationalTolerance)
            {
                var c = (this.Radius * this.Radius) - (other.Radius * other.Radius);

                var a = (0.5 * lengthSquared) + (0.5 * (c / lengthSquared));

                if (-this.Radius < a && a <= this.Radius)
                {
                    var r = Math.Sqrt((this.Radius * this.Radius) - (a * a));

                    var e = d.GetNormalizedCopy();

                    var p = e.Perpendicular();

                    var p1 = this.Centre + (a * e) + (r * p);

                    var p2 = this.Centre + (a * e) - (r * p);

                    // Points that compare equal mean the circles touch, and the point is returned
                    // once.
                    if (p1 == p2)
                    {
                        vectors.Add(0.5 * (p1 + p2));
                    }
                    else
                    {
                        vectors.Add(p1);
                        vectors.Add(p2);
                    }
                }
            }

            return vectors.ToArray();
        }

        /// <summary>
        /// Solves |Origin + t·Direction − Centre|² = Radius², which for a unit Direction is t² +
        /// b·t + c = 0. Example: circle at (0,0) with radius 1 and a line from (−2,0) along (1,0)
        /// give b = −4, c = 3 and s = 4. The roots 3 and 1 give (1,0) and (−1,0).
        /// </summary>
        public Vector2[] IntersectionWith(Line2 line)
        {
            var v = line.Origin - this.Centre;

            double b = 2.0 * (line.Direction % v);

            var lengthSquared = v.LengthSquared();

            double c = lengthSquared - (this.Radius * this.Radius);

            double s = b * b - (4.0 * c);

            var vectors = new List<Vector2>();

            // Two roots give two points unless they lie within LengthTolerance of each other. A
            // discriminant from 0 to ComputationalTolerance is treated as a tangent with one
            // point, and a negative one gives none.
            if (s > Boolean2.ComputationalTolerance)
            {
                s = Math.Sqrt(s);

                var num1 = (-b + s) / 2.0 / 1.0;
                var v1 = line.Origin + (num1 * line.Direction);
                vectors.Add(v1);
                var num2 = -(b + s) / 2.0 / 1.0;
                var v2 = line.Origin + (num2 * line.Direction);
                if ((v2 - v1).LengthSquared() > Boolean2.LengthTolerance2)
                {
                    vectors.Add(v2);
                }
            }
            else if (s >= 0.0)
            {
                var num3 = -b / 2.0 / 1.0;
                var v3 = line.Origin + (num3 * line.Direction);
                vectors.Add(v3);
            }

            return vectors.ToArray();
        }
    }
}
