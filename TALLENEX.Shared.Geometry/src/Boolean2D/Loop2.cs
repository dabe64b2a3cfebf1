/*
 * Edge chain reached from FirstEdge through NextEdge, either open (ending at null) or closed
 * (returning to FirstEdge). IsClosed tells the two apart by whether FirstEdge has a PrevEdge.
 * Edges and Vertices walk the chain in order, and factories build chains from positions or
 * existing edges. FindVertex, PointInLoop and Clean serve the boolean operations in Boolean2,
 * which relink edges by comparing Vertex2 objects by reference. Members other than Edges and
 * Vertices use FirstEdge without a null check.
 */
namespace TALLENEX.Shared.Geometry.Boolean2D
{
    using System;
    using System.Collections.Generic;
    using System.Linq;


    public class Loop2
    {
        private Loop2()
        {
        }

        internal Edge2 FirstEdge { get; set; }

        internal bool ChamfersAreValid { get; private set; }

        internal CoordinateSystem CoordinateSystem { get; private set; }

        internal bool IsClosed
        {
            get { return FirstEdge.PrevEdge != null; }
        }

        public Edge2[] Edges
        {
            get
            {
                if (FirstEdge == null)
                {
                    return new Edge2[0];
                }

                var array = new List<Edge2>();
                var edge = FirstEdge;

                do
                {
                    array.Add(edge);
                    edge = edge.NextEdge;
                }
                while (edge != null && edge != FirstEdge);

                return array.ToArray();
            }
        }

        /// <summary>
        /// Each edge's Start in order, plus the last edge's End for an open chain unless that End
        /// is already listed, as when an unlinked chain ends where it began.
        /// </summary>
        public Vertex2[] Vertices
        {
            get
            {
                if (FirstEdge == null)
                {
                    return new Vertex2[0];
                }

                var array = new List<Vertex2>();
                var edge = FirstEdge;

                do
                {
                    array.Add(edge.Start);

                    if (edge.NextEdge == null && !array.Contains(edge.End))
                    {
                        array.Add(edge.End);
                    }

                    edge = edge.NextEdge;
                }
                while (edge != null && edge != FirstEdge);

                return array.ToArray();
            }
        }

        /// <summary>
        /// Lists edges, then vertices as each edge's Start, so an open chain's final end vertex is
        /// not listed.
        /// </summary>
        public override string ToString()
        {
            var txt = string.Empty;

            var edge = FirstEdge;

            do
            {
                txt += "Edge: " + edge + "\n";
                edge = edge.NextEdge;
            }
            while (edge != null && edge != FirstEdge);

            txt += "\n";

            edge = FirstEdge;

            do
            {
                txt += "Vertex: " + edge.Start + "\n";
                edge = edge.NextEdge;
            }
            while (edge != null && edge != FirstEdge);

            return txt;
        }

        /// <summary>
        /// Consecutive positions become LineEdge2 edges that share Vertex2 objects; firstEdge holds
        /// the most recently created edge. With closed, an extra edge joins the last vertex back to
        /// the first. Example: three positions with closed give edges a→b, b→c and c→a. Fewer than
        /// two positions create no edge and leave FirstEdge null, and with closed the null
        /// firstEdge throws.
        /// </summary>
        public static Loop2 From2DPositions(bool closed, params Vector2[] posList)
        {
            var loop = new Loop2();
            Vertex2 vertex = null;
            Edge2 firstEdge = null;
            Edge2 edge = null;

            foreach (var pos in posList)
            {
                var v = new Vertex2(pos);

                if (vertex == null)
                {
                    vertex = v;
                }
                else
                {
                    edge = new LineEdge2(vertex, v);

                    vertex = v;

                    if (firstEdge == null)
                    {
                        loop.FirstEdge = edge;
                    }
                    else
                    {
                        firstEdge.SetNext(edge);
                    }

                    firstEdge = edge;
                }
            }

            if (closed)
            {
                edge = new LineEdge2(firstEdge.End, loop.FirstEdge.Start);

                firstEdge.SetNext(edge);

                edge.SetNext(loop.FirstEdge);
            }

            return loop;
        }

        internal static Loop2 CreateEmpty()
        {
            return new Loop2();
        }

        /// <summary>
        /// Links the edges in the given order and closes the ring only when the last edge ends on
        /// the same Vertex2 object the first one starts at. An empty sequence leaves prevEdge null
        /// and throws.
        /// </summary>
        public static Loop2 FromEdges(IEnumerable<Edge2> edges)
        {
            var loop = new Loop2();

            Edge2 prevEdge = null;

            foreach (var edge in edges)
            {
                if (loop.FirstEdge == null)
                {
                    loop.FirstEdge = edge;

                    prevEdge = edge;
                }
                else
                {
                    prevEdge.SetNext(edge);
                }

                prevEdge = edge;
            }

            if (prevEdge.End == loop.FirstEdge.Start)
            {
                prevEdge.SetNext(loop.FirstEdge);
            }

            return loop;
        }

        /// <summary>
        /// Returns the first vertex within LengthTolerance of pos, with the edge ending there (null
        /// at an open head) and the edge starting there (null at an open tail). The tail's End is
        /// only tested when no NextEdge exists. No match returns null with both outs null.
        /// </summary>
        internal Vertex2 FindVertex(Vector2 pos, out Edge2 edgeEnding, out Edge2 edgeStarting)
        {
            edgeStarting = this.FirstEdge;

            edgeEnding = null;

            do
            {
                if ((edgeStarting.Start.Position - pos).LengthSquared() < Boolean2.LengthTolerance2)
                {
                    edgeEnding = edgeStarting.PrevEdge;

                    return edgeStarting.Start;
                }

                if (edgeStarting.NextEdge == null)
                {
                    if ((edgeStarting.End.Position - pos).LengthSquared() < Boolean2.LengthTolerance2)
                    {
                        edgeEnding = edgeStarting;

                        edgeStarting = null;

                        return edgeEnding.End;
                    }
                }

                edgeStarting = edgeStarting.NextEdge;
            }
            while (edgeStarting != null && edgeStarting != this.FirstEdge);

            edgeStarting = null;

            edgeEnding = null;

            return null;
        }

        /// <summary>
        /// A position within tolerance of any edge is Boundary. Otherwise a ray is cast and its
        /// crossings counted, and an odd count means Inside. Example: for the square
        /// (0,0),(2,0),(2,2),(0,2) and point (1,1), the ray along +X passes no vertex and crosses
        /// only the right edge, so the count 1 gives Inside.
        /// </summary>
        internal Status PointInLoop(Vector2 position)
        {
            foreach (var edge in this.Edges)
            {
                var state = edge.PointOnEdge(position);

                if (state == Status.Inside || state == Status.Boundary)
                {
                    return Status.Boundary;
                }
            }

            var alpha = 0.0;

            var counter = 0;

            Vector2? d = null;

            // Directions at 0, 0.1, 0.2… radians are tried until the ray passes no vertex ahead of
            // the position within LengthTolerance, because a ray through a shared vertex would
            // count both edges. If all 10000 tries fail, d stays null and d.Value throws.
            while (!d.HasValue && counter < 10000)
            {
                var direction = new Vector2(Math.Cos(alpha), Math.Sin(alpha));

                var ok = true;

                foreach (var vertex in this.Vertices)
                {
                    var dummy = (vertex.Position - position) % direction;

                    if (dummy > 0.0)
                    {
                        if ((position + dummy * direction - vertex.Position).LengthSquared() < Boolean2.LengthTolerance2)
                        {
                            ok = false;
                            break;
                        }
                    }
                }

                if (ok)
                {
                    d = direction;
                }

                alpha += 0.1;

                counter++;
            }

            var ray = new Line2(position, d.Value);

            var sum = this.Edges.Sum(e => e.IntersectWithRay(ray).Length);

            if (sum % 2 == 1)
            {
                return Status.Inside;
            }

            return Status.Outside;
        }

        /// <summary>
        /// Merges each edge with its successor while CanRemoveNextEdge allows it, staying on the
        /// same edge so several pieces can merge in a row. If the absorbed edge was FirstEdge,
        /// FirstEdge moves to the surviving edge so the ring keeps a valid head. Stops at the open
        /// end or on returning to FirstEdge.
        /// </summary>
        internal void Clean()
        {
            var edge = this.FirstEdge;

            while (edge != null)
            {
                if (this.CanRemoveNextEdge(edge))
                {
                    if (edge.NextEdge == this.FirstEdge)
                    {
                        this.FirstEdge = edge;
                    }

                    // remove edge
                    edge.End = edge.NextEdge.End;

                    edge.SetNext(edge.NextEdge.NextEdge);
                }
                else
                {
                    edge = edge.NextEdge;

                    if (edge == this.FirstEdge)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Collects Boundary vertices where the status of non-Boundary edges changes along the
        /// chain, plus the last edge's End when it is Boundary. Boundary edges are skipped, so a
        /// change across them still counts. The first non-Boundary edge is compared with Unknown.
        /// </summary>
        internal List<Vertex2> GetCrossingVertexes()
        {
            var list = new List<Vertex2>();

            var prevEdgeStatus = Status.Unknown;

            var edges = this.Edges;

            foreach (var edge in edges)
            {
                if (edge.Status != Status.Boundary)
                {
                    if (edge.Start.Status == Status.Boundary && edge.Status != prevEdgeStatus)
                    {
                        list.Add(edge.Start);
                    }

                    prevEdgeStatus = edge.Status;
                }
            }

            if (edges.Last().End.Status == Status.Boundary)
            {
                list.Add(edges.Last().End);
            }


            return list;
        }

        /// <summary>
        /// Probes a point 0.5 units from the first edge's midpoint along diff.Perpendicular() and
        /// returns true when that point is Outside. The result relies on the loop being wider than
        /// 0.5 there.
        /// </summary>
        internal bool IsAntiClockwise()
        {
            var edge = this.FirstEdge;

            var diff = edge.End.Position - edge.Start.Position;

            diff.Normalize();

            var perpendicular = diff.Perpendicular();

            var midPoint = edge.MidPoint;

            var insideDetect = midPoint + 0.5 * perpendicular;

            var inside = this.PointInLoop(insideDetect);

            return inside == Status.Outside;
        }

        /// <summary>
        /// Two line edges merge when the middle vertex lies on the straight edge from e1.Start to
        /// e2.End. Two arcs merge when they share a centre and direction, either has an absolute
        /// Angle below 0.1, and the middle vertex lies on the combined arc. A line next to an arc
        /// never merges.
        /// </summary>
        private bool CanRemoveNextEdge(Edge2 edge)
        {
            if (edge.NextEdge != null)
            {
                if (edge.IsLine && edge.NextEdge.IsLine)
                {
                    var e1 = edge as LineEdge2;

                    var e2 = edge.NextEdge as LineEdge2;

                    var edge1 = new LineEdge2(e1.Start, e2.End);

                    var the = edge1.PointOnEdge(e1.End.Position);

                    return the == Status.Boundary || the == Status.Inside;
                }
                else if (edge.IsArc && edge.NextEdge.IsArc)
                {
                    var e1 = edge as ArcEdge2;

                    var e2 = edge.NextEdge as ArcEdge2;

                    if ((e1.Centre - e2.Centre).LengthSquared() < Boolean2.LengthTolerance2 && e1.Forward == e2.Forward)
                    {
                        if (Math.Abs(e1.Angle) < 1.0 * 0.1 || Math.Abs(e2.Angle) < 1.0 * 0.1)
                        {
                            var e = new ArcEdge2(e1.Centre, e1.Radius, e1.Forward, e1.Start, e2.End);

                            var the = e.PointOnEdge(e1.End.Position);

                            return the == Status.Boundary || the == Status.Inside;
                        }
                    }
                }

            }

            return false;
        }

        /// <summary>
        /// Advances one pointer two edges and another one edge at a time until they meet, which
        /// needs a closed cycle, then walks once around from the meeting point. It throws if
        /// FirstEdge is not on that cycle, and on an open chain the walk reaches null and throws.
        /// </summary>
        private void CheckLinks()
        {
            var fastEdge = this.FirstEdge.NextEdge;

            var slowEdge = this.FirstEdge;

            for (; fastEdge != slowEdge && fastEdge.NextEdge != slowEdge; fastEdge = fastEdge.NextEdge.NextEdge, slowEdge = slowEdge.NextEdge)
            {
            }

            var found = false;

            slowEdge = fastEdge;

            do
            {
                if (fastEdge == this.FirstEdge)
                {
                    found = true;
                }

                fastEdge = fastEdge.NextEdge;
            }
            while (!found && fastEdge != slowEdge);

            if (!found)
            {
                throw new Exception("Error in Loop2");
            }
        }
    }
}
