/*
 * Represents one edge of a 2D boolean-geometry graph. Each edge joins two vertices, starts with an
 * Unknown status and takes its ID from a static counter shared by all edges. Edges are chained
 * through NextEdge and PrevEdge, and SetNext keeps both links in step. Split(Edge2) relies on each
 * subclass's PointOnEdge, Split(Vertex2) and Intersect to cut two edges at each other's endpoints
 * and crossing points, and it marks each new vertex as Boundary.
 */
namespace TALLENEX.Shared.Geometry.Boolean2D
{
    using System;
    using System.Linq;


    public abstract class Edge2
    {
        /// <summary>
        /// Shared by every edge instance. The internal EdgeCount setter can reset it, so IDs are
        /// unique only between resets.
        /// </summary>
        public static int _EdgeCount;

        protected Edge2(Vertex2 start, Vertex2 end)
        {
            this.Start = start;

            this.End = end;

            this.Status = Status.Unknown;

            // This is a post-increment. After a reset to 0, the next edge gets ID 0 and the
            // counter becomes 1.
            this.ID = _EdgeCount++;
        }

        internal static int EdgeCount
        {
            set
            {
                _EdgeCount = value;
            }
        }

        /// <summary>
        /// The setter is private, so the link changes only through SetNext on this edge or
        /// SetPrevNull.
        /// </summary>
        internal Edge2 NextEdge
        {
            get;
            private set;
        }

        internal Edge2 PrevEdge
        {
            get;
            private set;
        }

        public Vertex2 Start { get; set; }

        public Vertex2 End { get; set; }

        internal Status Status { get; set; }

        internal int ID { get; private set; }

        public object Tag { get; set; }

        internal abstract Vector2 MidPoint { get; }

        public virtual bool IsArc
        {
            get
            {
                return false;
            }
        }

        internal virtual bool IsLine
        {
            get
            {
                return false;
            }
        }

        public override string ToString()
        {
            return string.Format("ID = {0} Status = {1}: [{2}] to [{3}]", this.ID, this.Status, this.Start.ID, this.End.ID);
        }

        internal abstract void Split(Vertex2 vertex);

        internal abstract Status PointOnEdge(Vector2 position);

        /// <summary>
        /// Sets the forward link and, when next is non-null, points next's back link at this edge.
        /// Passing null clears only this edge's forward link; the old next edge keeps its PrevEdge
        /// unchanged.
        /// </summary>
        internal void SetNext(Edge2 next)
        {
            this.NextEdge = next;

            if (next != null)
            {
                next.PrevEdge = this;
            }
        }

        internal void SetPrevNull()
        {
            this.PrevEdge = null;
        }

        /// <summary>
        /// Splits this edge at the other edge's endpoints that lie strictly inside it, then at
        /// their crossing points. Splitting at existing vertices first lets the crossing test skip
        /// touching ends of two lines; an arc may still cross the other edge away from a shared end.
        /// </summary>
        internal void Split(Edge2 other)
        {
            var startState = this.PointOnEdge(other.Start.Position);

            if (startState == Status.Inside)
            {
                // The other edge's endpoint lies strictly inside this edge, so it now sits on both
                // edges and is marked Boundary.
                this.Split(other.Start);

                other.Start.Status = Status.Boundary;
            }

            var endState = this.PointOnEdge(other.End.Position);

            if (endState == Status.Inside)
            {
                this.Split(other.End);

                other.End.Status = Status.Boundary;
            }

            // For two lines, the crossing test is skipped when either endpoint of the other edge
            // lies on this edge's boundary (a touching end). Arcs are always tested because they
            // can meet again elsewhere.
            if ((startState != Status.Boundary && endState != Status.Boundary) || this.IsArc || other.IsArc)
            {
                // find intersection
                var intersections = this.Intersect(other);

                if (intersections.Length > 0)
                {
                    // A crossing is used only if it lies strictly inside both edges. The second
                    // point is considered only when the first one qualifies.
                    if (this.PointOnEdge(intersections[0]) == Status.Inside && other.PointOnEdge(intersections[0]) == Status.Inside)
                    {
                        var vertex = new Vertex2(intersections[0]);

                        vertex.Status = Status.Boundary;

                        this.Split(vertex);

                        other.Split(vertex);

                        if (intersections.Length == 2)
                        {
                            var vertex2 = new Vertex2(intersections[1]);

                            vertex2.Status = Status.Boundary;

                            // After the first split, the second point may no longer fall inside
                            // this edge. In that case NextEdge is tried instead.
                            if (this.PointOnEdge(intersections[1]) == Status.Inside)
                            {
                                this.Split(vertex2);
                            }
                            else if (this.NextEdge.PointOnEdge(intersections[1]) == Status.Inside)
                            {
                                this.NextEdge.Split(vertex2);
                            }

                            if (other.PointOnEdge(intersections[1]) == Status.Inside)
                            {
                                other.Split(vertex2);
                            }
                            else if (other.NextEdge.PointOnEdge(intersections[1]) == Status.Inside)
                            {
                                other.NextEdge.Split(vertex2);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Swaps only Start and End. Status, ID and the Next/Prev links stay as they are.
        /// </summary>
        public virtual void Reverse()
        {
            var start = this.Start;

            this.Start = this.End;

            this.End = start;
        }

        internal abstract Vector2[] IntersectWithRay(Line2 ray);

        /// <summary>
        /// Split reads at most two entries from the result and treats an empty array as no
        /// crossing.
        /// </summary>
        internal abstract Vector2[] Intersect(Edge2 other);
    }
}
