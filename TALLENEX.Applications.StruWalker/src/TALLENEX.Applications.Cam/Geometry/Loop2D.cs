using System;
using System.Collections.Generic;
using System.Linq;
using TALLENEX.Shared.Geometry;
using TALLENEX.StruCam;
using TALLENEX.StruCam.Profile;

namespace TALLENEX.Applications.Cam.Geometry
{
    /// <summary>
    /// A chain of 2D edges, each starting where the one before ends.
    /// </summary>
    public class Loop2D
    {
        /// <summary>
        /// Points further than this from the circle through a run are not on that arc.
        /// </summary>
        private const double ArcFitTolerance = 0.1;

        /// <summary>
        /// A run turning more than this at one corner is not a faceted arc.
        /// </summary>
        private const double MaximumFacetTurnDegrees = 45.0;

        private const double TurnTolerance = 0.5;

        public Loop2D(ProfileType profileType, ScribeType scribeType)
        {
            ProfileType = profileType;
            ScribeType = scribeType;
            Edges = new List<Edge2D>();
        }

        public ProfileType ProfileType { get; private set; }
        public ScribeType ScribeType { get; private set; }

        public List<Edge2D> Edges { get; private set; }

        public void AddEdge(Edge2D edge)
        {
            Edges.Add(edge);
        }

        public void RemoveEdge(int index)
        {
            Edges.RemoveAt(index);
        }

        /// <summary>
        /// Replaces each run of three or more straight edges that turn the same way by the same
        /// small angle, with all corners on one circle, by a single arc. A loop made only of
        /// such edges becomes one full circle.
        /// </summary>
        public void ConvertPieceWiseLinearCurvesIntoArcs()
        {
            int count = Edges.Count;
            if (count < 3)
            {
                return;
            }

            // The turn at the end of edge i, towards edge i + 1 (wrapping round).
            var turns = new double[count];
            for (int i = 0; i < count; i++)
            {
                turns[i] = IsStraight(Edges[i]) && IsStraight(Edges[(i + 1) % count])
                    ? Edges[i].DirectionVector.AngleWithVector(Edges[(i + 1) % count].DirectionVector)
                    : double.NaN;
            }

            bool closed = Edges[count - 1].EndVertex == Edges[0].StartVertex;
            if (closed && turns.All(t => IsFacetTurn(t, turns[0])) && FitsCircle(0, count, out Vector2 circleCentre))
            {
                Edge2D first = Edges[0];
                Edges.Clear();
                Edges.Add(new ArcEdge2D(first.StartVertex, first.StartVertex, circleCentre,
                    turns[0] > 0 ? CurveDirection.Anticlockwise : CurveDirection.Clockwise, first.BevelA, first.BevelA));
                return;
            }

            var result = new List<Edge2D>();
            int index = 0;
            while (index < count)
            {
                // Grow the run from edge index while the corners keep the same turn.
                int end = index;
                while (end + 1 < count && IsFacetTurn(turns[end], turns[index]))
                {
                    end++;
                }

                int runLength = end - index + 1;
                if (runLength >= 3 && FitsCircle(index, runLength, out Vector2 centre))
                {
                    result.Add(new ArcEdge2D(Edges[index].StartVertex, Edges[end].EndVertex, centre,
                        turns[index] > 0 ? CurveDirection.Anticlockwise : CurveDirection.Clockwise, Edges[index].BevelA, Edges[end].BevelB));
                    index = end + 1;
                }
                else
                {
                    result.Add(Edges[index]);
                    index++;
                }
            }

            Edges.Clear();
            Edges.AddRange(result);
        }

        private static bool IsStraight(Edge2D edge)
        {
            return !(edge is ArcEdge2D);
        }

        private static bool IsFacetTurn(double turn, double firstTurn)
        {
            return !double.IsNaN(turn) && Math.Abs(turn) > TurnTolerance && Math.Abs(turn) < MaximumFacetTurnDegrees &&
                   Math.Abs(turn - firstTurn) < TurnTolerance;
        }

        /// <summary>
        /// Takes the circle through the first, middle and last corners of the run and checks
        /// every corner of the run against it.
        /// </summary>
        private bool FitsCircle(int first, int runLength, out Vector2 centre)
        {
            var points = new List<Vector2>();
            for (int i = first; i < first + runLength; i++)
            {
                points.Add(Edges[i].StartVertex.Position);
            }
            points.Add(Edges[first + runLength - 1].EndVertex.Position);

            Vector2 a = points[0];
            Vector2 b = points[points.Count / 2];
            Vector2 c = points[points.Count - 1];
            if ((a - c).Length() < ArcFitTolerance)
            {
                // A closed run: take the corner a third of the way round instead.
                c = points[(2 * points.Count) / 3];
                b = points[points.Count / 3];
            }

            if (!CircleThroughPoints(a, b, c, out centre))
            {
                return false;
            }

            double radius = (a - centre).Length();
            foreach (Vector2 point in points)
            {
                if (Math.Abs((point - centre).Length() - radius) > ArcFitTolerance)
                {
                    return false;
                }
            }
            return true;
        }

        private static bool CircleThroughPoints(Vector2 a, Vector2 b, Vector2 c, out Vector2 centre)
        {
            centre = Vector2.Zero;
            double d = 2.0 * (a.X * (b.Y - c.Y) + b.X * (c.Y - a.Y) + c.X * (a.Y - b.Y));
            if (Math.Abs(d) < 1e-12)
            {
                return false;
            }

            double a2 = a.LengthSquared();
            double b2 = b.LengthSquared();
            double c2 = c.LengthSquared();
            centre = new Vector2((a2 * (b.Y - c.Y) + b2 * (c.Y - a.Y) + c2 * (a.Y - b.Y)) / d,
                                 (a2 * (c.X - b.X) + b2 * (a.X - c.X) + c2 * (b.X - a.X)) / d);
            return true;
        }
    }
}
