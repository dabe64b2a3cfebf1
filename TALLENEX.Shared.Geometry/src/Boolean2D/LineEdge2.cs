/*
 * Straight edge between two vertices. It tests whether points lie on it within LengthTolerance,
 * splits itself in place, and intersects with rays, other lines and arcs' circles. Direction,
 * Length and Line are recomputed from the vertex positions on every access, so they follow any
 * change to Start or End.
 */
namespace TALLENEX.Shared.Geometry.Boolean2D
{
    using System;
    using System.Collections.Generic;


    public class LineEdge2 : Edge2
    {
        public LineEdge2(Vertex2 start, Vertex2 end)
            : base(start, end)
        {
        }

        internal override bool IsLine
        {
            get
            {
                return true;
            }
        }

        internal Vector2 Direction
        {
            get
            {
                var vector = this.End.Position - this.Start.Position;

                vector.Normalize();

                return vector;
            }
        }

        internal override Vector2 MidPoint
        {
            get
            {
                return 0.5 * (this.Start.Position + this.End.Position);
            }
        }

        internal double Length
        {
            get
            {
                return (this.End.Position - this.Start.Position).Length();
            }
        }

        internal Line2 Line
        {
            get
            {
                return new Line2(this.Start.Position, this.Direction);
            }
        }

        /// <summary>
        /// Keeps this edge as the first part and inserts a new edge from vertex to the old End
        /// after it. e is linked to the old NextEdge before this.SetNext(e) so the old neighbour's
        /// PrevEdge moves to e. Example: A(p→q) split at m becomes A(p→m) followed by e(m→q).
        /// </summary>
        internal override void Split(Vertex2 vertex)
        {
            var e = new LineEdge2(vertex, this.End);

            e.SetNext(this.NextEdge);

            this.SetNext(e);

            this.End = vertex;

            e.Tag = this.Tag;
        }

        /// <summary>
        /// Returns Boundary within LengthTolerance of either end, Inside for points strictly
        /// between the ends and within that distance of the segment, and Outside otherwise. The box
        /// test with a 0.001 margin rejects distant points cheaply. Example: for edge (0,0)–(10,0),
        /// (5,0.0005) projects to 5 with squared distance 2.5e-7, so it is Inside; (5,0.002) fails
        /// the box test.
        /// </summary>
        internal override Status PointOnEdge(Vector2 position)
        {
            if (position.X + Boolean2.LengthTolerance < Math.Min(this.Start.Position.X, this.End.Position.X))
            {
                return Status.Outside;
            }

            if (position.X - Boolean2.LengthTolerance > Math.Max(this.Start.Position.X, this.End.Position.X))
            {
                return Status.Outside;
            }

            if (position.Y + Boolean2.LengthTolerance < Math.Min(this.Start.Position.Y, this.End.Position.Y))
            {
                return Status.Outside;
            }

            if (position.Y - Boolean2.LengthTolerance > Math.Max(this.Start.Position.Y, this.End.Position.Y))
            {
                return Status.Outside;
            }

            if ((position - this.Start.Position).LengthSquared() < Boolean2.LengthTolerance2)
            {
                return Status.Boundary;
            }

            if ((position - this.End.Position).LengthSquared() < Boolean2.LengthTolerance2)
            {
                return Status.Boundary;
            }

            // An edge shorter than LengthTolerance holds no interior points. This check comes
            // before Direction would normalise a near-zero vector.
            if ((this.Start.Position - this.End.Position).LengthSquared() < Boolean2.LengthTolerance2)
            {
                return Status.Outside;
            }

            var delta = position - this.Start.Position;

            var direction = this.Direction;

            var dummy = delta % direction;

            if (dummy > 0.0 && dummy < this.Length)
            {
                if ((this.Start.Position + (dummy * direction) - position).LengthSquared() < Boolean2.LengthTolerance2)
                {
                    return Status.Inside;
                }
            }

            return Status.Outside;
        }

        /// <summary>
        /// Counts a hit when the crossing lies on the segment, ends included, and strictly ahead of
        /// the ray origin. PointInLoop avoids rays that pass through vertices, so shared ends are
        /// not counted twice.
        /// </summary>
        internal override Vector2[] IntersectWithRay(Line2 ray)
        {
            var v = this.Line.IntersectionWith(ray);

            if (v != null)
            {
                var s = (v.Value - this.Start.Position) % this.Direction;

                var r = (v.Value - ray.Origin) % ray.Direction;

                if (0.0 <= s && s <= this.Length && 0.0 < r)
                {
                    return new Vector2[] { v.Value };
                }
            }

            return new Vector2[0];
        }

        /// <summary>
        /// Dispatches on the other edge's kind; any kind other than arc or line throws
        /// NotSupportedException.
        /// </summary>
        internal override Vector2[] Intersect(Edge2 other)
        {
            if (other.IsArc)
            {
                return this.Intersect(other as ArcEdge2);
            }

            if (other.IsLine)
            {
                return this.Intersect(other as LineEdge2);
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Parallel or overlapping lines give no point. Otherwise the crossing must lie within both
        /// segments, ends included.
        /// </summary>
        private Vector2[] Intersect(LineEdge2 other)
        {
            var v = this.Line.IntersectionWith(other.Line);

            if (v != null)
            {
                var s = (v.Value - this.Start.Position) % this.Direction;

                var r = (v.Value - other.Start.Position) % other.Direction;

                if (0.0 <= s && s <= this.Length && 0.0 <= r && r <= other.Length)
                {
                    return new Vector2[] { v.Value };
                }
            }

            return new Vector2[0];
        }

        /// <summary>
        /// Keeps only circle points strictly inside both edges, so touches at endpoints are
        /// excluded here and handled as Boundary elsewhere.
        /// </summary>
        private Vector2[] Intersect(ArcEdge2 other)
        {
            var circle = other.Circle;

            var vectors = circle.IntersectionWith(this.Line);

            var validList = new List<Vector2>();

            foreach (var v in vectors)
            {
                if (this.PointOnEdge(v) == Status.Inside && other.PointOnEdge(v) == Status.Inside)
                {
                    validList.Add(v);
                }
            }

            return validList.ToArray();
        }
    }
}
