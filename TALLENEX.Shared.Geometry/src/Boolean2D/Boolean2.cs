/*
 * Performs boolean operations between two edge loops by classifying the edges of each loop against
 * the other and relinking the chosen edges into result loops. PreProcessing runs first and changes
 * both inputs in place. It clears statuses, makes coincident vertices shared objects, splits edges
 * where the loops touch or cross, and marks vertices and edges Inside, Outside or Boundary.
 * Intersect and Subtract then pick loop1 edges by status and pass them to a PostProcessing
 * overload, which chains edges whose End and Start are the same Vertex2 object. Exceptions thrown
 * during an operation are caught, written to Trace and returned as UnknownError.
 */
namespace TALLENEX.Shared.Geometry.Boolean2D
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    public static class Boolean2
    {
        /// <summary>
        /// Outcome codes of the operations. The methods of this class only ever return Success,
        /// UnknownError, MultipleRegions or NoIntersection.
        /// </summary>
        public enum Result
        {
            Success = 0,

            UnknownError = 1,

            MultipleRegions = 2,

            RemovedAll = 3,

            StartPointOutsideProfile = 4,

            EndPointOutsideProfile = 5,

            StartPointInsideProfile = 6,

            EndPointInsideProfile = 7,

            OneIntersectionNotEnding = 8,

            IntersectionsWrongOrder = 9,

            NoIntersection = 10,
        }

        /// <summary>
        /// Guards divisions by near-zero determinants in Line2 and Circle2.
        /// </summary>
        internal const double ComputationalTolerance = 1.0e-30;

        /// <summary>
        /// Distance below which two positions count as the same point, or a point counts as lying
        /// on an edge.
        /// </summary>
        internal const double LengthTolerance = 0.001;

        /// <summary>
        /// Square of LengthTolerance (0.001² = 0.000001). It is compared against squared distances,
        /// so no square root is needed.
        /// </summary>
        internal const double LengthTolerance2 = 0.000001;

        internal const double AngleTolerance = 0.000001;

        /// <summary>
        /// Keeps every loop1 edge not classified Outside of loop2 (Inside, Boundary and any left
        /// Unknown) and rebuilds them into one or more loops. intersections is only assigned when
        /// at least one edge is kept, so on NoIntersection or UnknownError the caller's array is
        /// left as passed.
        /// </summary>
        public static Result Intersect(Loop2 loop1, Loop2 loop2, ref Loop2[] intersections)
        {
            Result result = Result.Success;

            try
            {
                // Read before PostProcessing, which clears the links of kept edges and would
                // change what IsClosed reports for loop1.
                bool isClosed = loop1.IsClosed;

                PreProcessing(loop1, loop2);

                var keepEdges = loop1.Edges.Where(edge => edge.Status != Status.Outside).ToList();

                if (keepEdges.Count == 0)
                {
                    result = Result.NoIntersection;
                }
                else
                {
                    var loopList = new List<Loop2>();

                    // Each PostProcessing call removes at least the first remaining edge from
                    // keepEdges, so this loop ends. Each pass yields one connected chain.
                    while (keepEdges.Count > 0)
                    {
                        Loop2 loop = null;

                        result = PostProcessing(keepEdges, isClosed, out loop);

                        if (result == Result.Success)
                        {
                            // Merges neighbouring edges that continue one another, undoing extra
                            // pieces left by the splitting.
                            loop.Clean();

                            if (!loop.IsClosed)
                            {
                                loop.FirstEdge.SetPrevNull();
                            }

                            loopList.Add(loop);
                        }
                    }

                    intersections = loopList.ToArray();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                result = Result.UnknownError;
            }

            return result;
        }

        /// <summary>
        /// Works like the Intersect overload that returns loops, but keeps loop1 edges that are
        /// Outside loop2 or lie on its boundary. The result is the parts of loop1 beyond loop2 plus
        /// the stretches the two loops share.
        /// </summary>
        public static Result Subtract(Loop2 loop1, Loop2 loop2, ref Loop2[] intersections)
        {
            Result result = Result.Success;

            try
            {
                bool isClosed = loop1.IsClosed;

                PreProcessing(loop1, loop2);

                var keepEdges = loop1.Edges.Where(edge => edge.Status == Status.Outside || edge.Status == Status.Boundary).ToList();

                if (keepEdges.Count == 0)
                {
                    result = Result.NoIntersection;
                }
                else
                {
                    var loopList = new List<Loop2>();

                    while (keepEdges.Count > 0)
                    {
                        Loop2 loop = null;
                        result = PostProcessing(keepEdges, isClosed, out loop);

                        if (result == Result.Success)
                        {
                            loop.Clean();

                            if (!loop.IsClosed)
                            {
                                loop.FirstEdge.SetPrevNull();
                            }

                            loopList.Add(loop);
                        }
                    }

                    intersections = loopList.ToArray();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                result = Result.UnknownError;
            }

            return result;
        }

        /// <summary>
        /// Closed-only intersection done in place: the result replaces loop1's chain and loop2 is
        /// left empty. Inside edges of loop2 join loop1's non-Outside edges so the chain can run
        /// along both boundaries.
        /// </summary>
        public static Result Intersect(Loop2 loop1, Loop2 loop2)
        {
            var result = Result.Success;

            try
            {
                if (loop1.IsClosed && loop2.IsClosed)
                {
                    PreProcessing(loop1, loop2);

                    var firstLoopEdges = loop1.Edges;

                    var keepEdges = firstLoopEdges.Where(edge => edge.Status != Status.Outside).ToList();

                    // Only loop2's Inside edges are added. Its Boundary edges are never added, so
                    // a stretch both loops share appears once, as loop1's edge.
                    foreach (var edge in loop2.Edges)
                    {
                        if (edge.Status == Status.Inside)
                        {
                            keepEdges.Add(edge);
                        }
                        else if (edge.Status == Status.Boundary)
                        {
                            // A loop1 edge that runs between the same two Vertex2 objects in the
                            // opposite direction is dropped. Comparing by reference works because
                            // CombineVertices and the splitting made touching vertices shared
                            // objects.
                            foreach (var e in firstLoopEdges)
                            {
                                if (e.Start == edge.End && e.End == edge.Start)
                                {
                                    keepEdges.Remove(e);
                                    break;
                                }
                            }
                        }
                    }

                    if (keepEdges.Count == 0)
                    {
                        result = Result.NoIntersection;
                    }
                    else
                    {
                        result = PostProcessing(loop1, loop2, keepEdges);

                        if (result == Result.Success)
                        {
                            loop1.Clean();
                        }
                    }
                }
                else
                {
                    // Open loops are rejected; the exception is caught below and reported as
                    // UnknownError.
                    throw new NotSupportedException();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                result = Result.UnknownError;
            }

            return result;
        }

        /// <summary>
        /// For each loop1 vertex within LengthTolerance of a loop2 vertex, rewires the loop2 edges
        /// ending and starting there to use loop1's Vertex2 object, so later steps can match
        /// vertices by reference. Marking it Boundary keeps ClassifyVertices from reclassifying it.
        /// Only the first matching loop2 vertex that FindVertex finds is rewired.
        /// </summary>
        private static void CombineVertices(Loop2 loop1, Loop2 loop2)
        {
            foreach (var vertex in loop1.Vertices)
            {
                Edge2 edgeEnding = null;
                Edge2 edgeStarting = null;

                if (loop2.FindVertex(vertex.Position, out edgeEnding, out edgeStarting) != null)
                {
                    vertex.Status = Status.Boundary;

                    if (edgeEnding != null)
                    {
                        edgeEnding.End = vertex;
                    }

                    if (edgeStarting != null)
                    {
                        edgeStarting.Start = vertex;
                    }
                }
            }
        }

        /// <summary>
        /// Tests every edge of loop1 against every edge of loop2 through Edge2.Split. Splits insert
        /// new pieces after the current edge, so both walks also visit those pieces. Each walk
        /// stops at the end of an open chain or on returning to FirstEdge.
        /// </summary>
        private static void SplitEdgesOfFirstLoop(Loop2 loop1, Loop2 loop2)
        {
            var edge1 = loop1.FirstEdge;

            do
            {
                var edge2 = loop2.FirstEdge;

                do
                {
                    edge1.Split(edge2);
                    edge2 = edge2.NextEdge;
                }
                while (edge2 != null && edge2 != loop2.FirstEdge);

                edge1 = edge1.NextEdge;
            }
            while (edge1 != null && edge1 != loop1.FirstEdge);
        }

        /// <summary>
        /// Statuses from an earlier operation must be cleared because ClassifyVertices only
        /// classifies vertices that are still Unknown.
        /// </summary>
        private static void ResetStatus(Loop2 loop)
        {
            foreach (var vertex in loop.Vertices)
            {
                vertex.Status = Status.Unknown;
            }

            foreach (var edge in loop.Edges)
            {
                edge.Status = Status.Unknown;
            }
        }

        /// <summary>
        /// Vertices already Boundary from combining or splitting keep that status; the rest get a
        /// point-in-loop test against loop2.
        /// </summary>
        private static void ClassifyVertices(Loop2 loop1, Loop2 loop2)
        {
            foreach (var p in loop1.Vertices)
            {
                if (p.Status == Status.Unknown)
                {
                    p.Status = loop2.PointInLoop(p.Position);
                }
            }
        }

        /// <summary>
        /// Derives each edge's status from its end vertices. Because crossings were split earlier,
        /// an edge whose ends are Outside and Inside is left Unknown rather than guessed. An edge
        /// with an Unknown start matches no case and keeps the Unknown set by ResetStatus.
        /// </summary>
        private static void ClassifyEdges(Loop2 loop1, Loop2 loop2)
        {
            foreach (var edge in loop1.Edges)
            {
                var startStatus = edge.Start.Status;

                switch (startStatus)
                {
                    case Status.Outside:
                        if (edge.End.Status == Status.Boundary || edge.End.Status == Status.Outside)
                        {
                            edge.Status = Status.Outside;
                        }
                        else
                        {
                            edge.Status = Status.Unknown;
                        }
                        break;

                    case Status.Inside:
                        if (edge.End.Status == Status.Boundary || edge.End.Status == Status.Inside)
                        {
                            edge.Status = Status.Inside;
                        }
                        else
                        {
                            edge.Status = Status.Unknown;
                        }
                        break;

                    // With both ends on loop2 the edge may run inside, outside or along loop2, so
                    // its midpoint decides. An edge lying along loop2 comes out Boundary.
                    case Status.Boundary:
                        {
                            if (edge.End.Status == Status.Outside)
                            {
                                edge.Status = Status.Outside;
                            }
                            else if (edge.End.Status == Status.Inside)
                            {
                                edge.Status = Status.Inside;
                            }
                            else
                            {
                                edge.Status = loop2.PointInLoop(edge.MidPoint);
                            }

                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Vertex statuses must be set before ClassifyEdges reads them, so the vertex passes run
        /// first.
        /// </summary>
        private static void PreProcessing(Loop2 loop1, Loop2 loop2)
        {
            // reset stati
            ResetStatus(loop1);

            ResetStatus(loop2);

            // combine close vertices
            CombineVertices(loop1, loop2);

            // split crossing edges
            SplitEdgesOfFirstLoop(loop1, loop2);
            // Edge2.Split only splits this edge at the other edge's endpoints, so the reversed
            // call is needed to split loop2's edges at loop1's vertices.
            SplitEdgesOfFirstLoop(loop2, loop1);

            // classify vertices of first loop
            if (loop2.IsClosed)
            {
                ClassifyVertices(loop1, loop2);
            }

            // classify vertices of second loop
            if (loop1.IsClosed)
            {
                ClassifyVertices(loop2, loop1);
            }

            // classify edges of first loop
            if (loop2.IsClosed)
            {
                ClassifyEdges(loop1, loop2);
            }

            // classify edges of second loop
            if (loop1.IsClosed)
            {
                ClassifyEdges(loop2, loop1);
            }
        }

        /// <summary>
        /// Linear scan for the first non-null entry whose Start is the same object as edge.End;
        /// returns -1 when there is none.
        /// </summary>
        private static int FindNextEdge(Edge2 edge, Edge2[] edgeArray)
        {
            for (var i = 0; i < edgeArray.Length; i++)
            {
                if (edgeArray[i] != null)
                {
                    if (edgeArray[i].Start == edge.End)
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Mirror of FindNextEdge, matching an entry's End to edge.Start.
        /// </summary>
        private static int FindPrevEdge(Edge2 edge, Edge2[] edgeArray)
        {
            for (var i = 0; i < edgeArray.Length; i++)
            {
                if (edgeArray[i] != null)
                {
                    if (edgeArray[i].End == edge.Start)
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Builds one chain from the kept edges and removes its edges from keepEdgeList, leaving
        /// the rest for later calls. Edges are joined only when one's End is the same Vertex2
        /// object as the next one's Start. Example: kept edges A(v1→v2), B(v3→v4) and C(v2→v3) give
        /// A→C→B.
        /// </summary>
        private static Result PostProcessing(List<Edge2> keepEdgeList, bool isClosed, out Loop2 loop)
        {
            var result = Result.Success;

            // Kept edges still link to discarded neighbours in loop1, so all links are cleared
            // before relinking.
            foreach (var edge in keepEdgeList)
            {
                edge.SetPrevNull();

                edge.SetNext(null);
            }

            loop = Loop2.CreateEmpty();

            var e = keepEdgeList.First();

            loop.FirstEdge = e;

            keepEdgeList.Remove(e);

            do
            {
                Edge2 nextEdge = null;

                foreach (var edge in keepEdgeList)
                {
                    if (edge.Start == e.End)
                    {
                        nextEdge = edge;
                        break;
                    }
                }

                if (nextEdge != null)
                {
                    e.SetNext(nextEdge);
                    keepEdgeList.Remove(nextEdge);
                }

                e = nextEdge;
            }
            while (e != null);

            // A chain meant to be closed is only made a ring if its tail ends at the head's start.
            // Otherwise it is treated as open and extended backwards below.
            if (isClosed)
            {
                // connect the list
                e = loop.FirstEdge;

                for (; e.NextEdge != null; e = e.NextEdge)
                {
                }

                if (e.End == loop.FirstEdge.Start)
                {
                    e.SetNext(loop.FirstEdge);
                }
                else
                {
                    isClosed = false;
                }
            }

            // Prepends edges that end at the current head's start. The forward walk began at the
            // list's first edge, which need not be the start of the chain.
            if (!isClosed)
            {
                var loopEdge = loop.FirstEdge;

                do
                {
                    Edge2 prevEdge = null;

                    foreach (var edge in keepEdgeList)
                    {
                        if (edge.End == loopEdge.Start)
                        {
                            prevEdge = edge;
                            break;
                        }
                    }

                    if (prevEdge != null)
                    {
                        loop.FirstEdge = prevEdge;

                        prevEdge.SetNext(loopEdge);

                        keepEdgeList.Remove(prevEdge);
                    }

                    loopEdge = prevEdge;
                }
                while (loopEdge != null);
            }

            return result;
        }

        /// <summary>
        /// In-place variant used by the closed Intersect: relinks keepEdgeList into loop1, starting
        /// at its first entry. The array copy marks consumed edges by setting them to null.
        /// </summary>
        private static Result PostProcessing(Loop2 loop1, Loop2 loop2, List<Edge2> keepEdgeList)
        {
            var result = Result.Success;

            var closed = loop1.IsClosed;

            var keepEdges = keepEdgeList.ToArray();

            loop1.FirstEdge = keepEdges[0];

            var edge = loop1.FirstEdge;

            // forward links
            do
            {
                // keepEdges[0] is not cleared before this walk, so finding it again links the tail
                // to the head and ends the loop with a closed ring. If no successor exists, the
                // chain ends open.
                var n = FindNextEdge(edge, keepEdges);

                if (n > -1)
                {
                    edge.SetNext(keepEdges[n]);
                    keepEdges[n] = null;
                }
                else
                {
                    edge.SetNext(null);
                }

                edge = edge.NextEdge;
            }
            while (edge != null && edge != loop1.FirstEdge);

            // backwards link
            if (!closed)
            {
                // For an open loop1 the head is cleared first so the backward walk cannot link
                // back to it.
                for (var i = 0; i < keepEdges.Length; i++)
                {
                    if (loop1.FirstEdge == keepEdges[i])
                    {
                        keepEdges[i] = null;
                    }
                }

                edge = loop1.FirstEdge;

                do
                {
                    var n = FindPrevEdge(edge, keepEdges);

                    if (n > -1)
                    {
                        keepEdges[n].SetNext(edge);
                        keepEdges[n] = null;

                        // Each predecessor found becomes the new head.
                        loop1.FirstEdge = edge.PrevEdge;
                    }
                    else
                    {
                        edge.SetPrevNull();
                    }

                    edge = edge.PrevEdge;
                }
                while (edge != null);
            }

            // loop2's inside edges now belong to loop1's chain, so loop2 is emptied.
            loop2.FirstEdge = null;

            // Any kept edge left unlinked that is not Boundary belongs to a second, separate
            // region. Leftover Boundary edges are ignored.
            foreach (var e in keepEdges)
            {
                if (e != null && e.Status != Status.Boundary)
                {
                    result = Result.MultipleRegions;
                }
            }

            return result;
        }
    }
}
