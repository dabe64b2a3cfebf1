using System;
using System.Collections.Generic;
using System.Linq;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using Plane = TALLENEX.Shared.Geometry.SolidModel.Plane;

namespace TALLENEX.Applications.StruWalker.Controls.Welding
{
    /// <summary>
    /// Where lines meet solids: the stretches of a line inside a solid or on its surface, and the
    /// lines along which two solids touch. Only plane faces are taken into account.
    /// </summary>
    internal static class SolidHelper
    {
        /// <summary>
        /// A direction that no face of a part lies along, for counting crossings.
        /// </summary>
        private static readonly Vector3 RayDirection = new Vector3(0.5773, 0.5771, 0.5779).GetNormalizedCopy();

        private static IEnumerable<Tuple<Face, Plane>> PlaneFaces(BrepSolid solid)
        {
            foreach (Face face in solid.FaceList)
            {
                Plane plane = face.Surface as Plane;
                if (plane != null && face.LoopList.Count > 0)
                {
                    yield return Tuple.Create(face, plane);
                }
            }
        }

        /// <summary>
        /// Whether the point is within tolerance of a face of the solid.
        /// </summary>
        internal static bool IsOnSurface(BrepSolid solid, Vector3 point, double tolerance)
        {
            return FacesAt(solid, point, tolerance).Any();
        }

        /// <summary>
        /// The faces the point lies on, within tolerance.
        /// </summary>
        internal static IEnumerable<Face> FacesAt(BrepSolid solid, Vector3 point, double tolerance)
        {
            foreach (Tuple<Face, Plane> facePlane in PlaneFaces(solid))
            {
                double distance = facePlane.Item2.DistanceToPoint(point);
                if (Math.Abs(distance) <= tolerance)
                {
                    Vector3 projected = point - distance * facePlane.Item2.Normal;
                    if (facePlane.Item1.PointInPlaneFaceCheckInnerLoops(projected) != Face.PointOnFaceState.NotOnFace)
                    {
                        yield return facePlane.Item1;
                    }
                }
            }
        }

        /// <summary>
        /// Whether the point is inside the solid, counting the faces a ray from it crosses.
        /// </summary>
        internal static bool IsInside(BrepSolid solid, Vector3 point)
        {
            int crossings = 0;
            foreach (Tuple<Face, Plane> facePlane in PlaneFaces(solid))
            {
                Plane plane = facePlane.Item2;
                double denominator = plane.Normal % RayDirection;
                if (Math.Abs(denominator) < 1e-12)
                {
                    continue;
                }
                double t = -plane.DistanceToPoint(point) / denominator;
                if (t <= 0.0)
                {
                    continue;
                }
                if (facePlane.Item1.PointInPlaneFaceCheckInnerLoops(point + t * RayDirection) != Face.PointOnFaceState.NotOnFace)
                {
                    crossings++;
                }
            }
            return crossings % 2 == 1;
        }

        /// <summary>
        /// The outward normal of a plane face: the plane's normal, turned round if a point just
        /// off the face on that side is inside the solid.
        /// </summary>
        internal static Vector3 OutwardNormal(BrepSolid solid, Face face)
        {
            Plane plane = (Plane)face.Surface;
            Vector3 normal = plane.Normal.GetNormalizedCopy();
            Vector3 centre = face.GetBoundingBox().Centre;
            centre = centre - plane.DistanceToPoint(centre) * plane.Normal;
            // Try a point inside the face near its box centre.
            if (face.PointInPlaneFaceCheckInnerLoops(centre) == Face.PointOnFaceState.NotOnFace)
            {
                Vertex vertex = face.VertexList.FirstOrDefault();
                if (vertex == null)
                {
                    return normal;
                }
                centre = 0.5 * (vertex.Position + centre);
            }
            return IsInside(solid, centre + 0.01 * normal) ? -normal : normal;
        }

        /// <summary>
        /// The fractions along a to b where the line may go in or out of the solid: where it
        /// crosses a face's plane or passes close to an edge. 0 and 1 are included.
        /// </summary>
        private static List<double> BreakPoints(BrepSolid solid, Vector3 a, Vector3 b, double tolerance)
        {
            var fractions = new List<double> { 0.0, 1.0 };
            Vector3 direction = b - a;
            double length = direction.Length();
            if (length < 1e-12)
            {
                return fractions;
            }
            foreach (Tuple<Face, Plane> facePlane in PlaneFaces(solid))
            {
                double denominator = facePlane.Item2.Normal % direction;
                if (Math.Abs(denominator) > 1e-12)
                {
                    fractions.Add(-facePlane.Item2.DistanceToPoint(a) / denominator);
                }
            }
            foreach (Edge edge in solid.EdgeList)
            {
                double fraction;
                if (ClosestFraction(a, b, edge.StartVertex.Position, edge.EndVertex.Position, tolerance, out fraction))
                {
                    fractions.Add(fraction);
                }
                fractions.Add(((edge.StartVertex.Position - a) % direction) / (length * length));
                fractions.Add(((edge.EndVertex.Position - a) % direction) / (length * length));
            }
            return fractions.Where(f => f >= 0.0 && f <= 1.0).Distinct().OrderBy(f => f).ToList();
        }

        /// <summary>
        /// Where along a to b the line comes within tolerance of the line c to d.
        /// </summary>
        private static bool ClosestFraction(Vector3 a, Vector3 b, Vector3 c, Vector3 d, double tolerance, out double fraction)
        {
            fraction = 0.0;
            Vector3 u = b - a;
            Vector3 v = d - c;
            Vector3 w = a - c;
            double uu = u % u, uv = u % v, vv = v % v, uw = u % w, vw = v % w;
            double denominator = uu * vv - uv * uv;
            if (Math.Abs(denominator) < 1e-12 || vv < 1e-12)
            {
                return false;
            }
            double s = (uv * vw - vv * uw) / denominator;
            double t = (uu * vw - uv * uw) / denominator;
            if (t < 0.0 || t > 1.0)
            {
                return false;
            }
            fraction = s;
            return ((a + s * u) - (c + t * v)).Length() <= tolerance;
        }

        /// <summary>
        /// The stretches of a to b whose points pass the test, joined where they meet.
        /// </summary>
        private static List<Segment3> Stretches(BrepSolid solid, Vector3 a, Vector3 b, double tolerance, Func<Vector3, bool> test)
        {
            var stretches = new List<Segment3>();
            List<double> fractions = BreakPoints(solid, a, b, tolerance);
            double? from = null;
            for (int i = 0; i < fractions.Count - 1; i++)
            {
                double mid = 0.5 * (fractions[i] + fractions[i + 1]);
                bool passes = test(a + mid * (b - a));
                if (passes && from == null)
                {
                    from = fractions[i];
                }
                else if (!passes && from != null)
                {
                    stretches.Add(new Segment3(a + from.Value * (b - a), a + fractions[i] * (b - a)));
                    from = null;
                }
            }
            if (from != null)
            {
                stretches.Add(new Segment3(a + from.Value * (b - a), b));
            }
            return stretches.Where(s => s.Length > tolerance).ToList();
        }

        /// <summary>
        /// The longest stretch of the segment that lies inside the solid or on its surface;
        /// null when none does.
        /// </summary>
        public static Segment3? TrimToSolid(Segment3 segment, BrepSolid solid, double tolerance)
        {
            List<Segment3> stretches = Stretches(solid, segment.StartPoint, segment.EndPoint, tolerance,
                point => IsOnSurface(solid, point, tolerance) || IsInside(solid, point));
            if (stretches.Count == 0)
            {
                return null;
            }
            return stretches.OrderByDescending(s => s.Length).First();
        }

        /// <summary>
        /// The stretches of a leg, moved offset along its approach, that lie inside the solid, in
        /// model space.
        /// </summary>
        public static List<TrimmedCurve> IntersectSolid(WeldLeg leg, Matrix4 weldTransform, BrepSolid solid, double offset)
        {
            Vector3 shift = offset * (weldTransform.Matrix3 * leg.ApproachVector).GetNormalizedCopy();
            var points = new List<Vector3>();
            ArcWeldLeg arc = leg as ArcWeldLeg;
            if (arc != null)
            {
                points.AddRange(arc.GetFacets(WeldCalculatorBase.NumberCircleFacets));
            }
            else
            {
                points.Add(leg.StartVertex.Position);
                points.Add(leg.EndVertex.Position);
            }

            var result = new List<TrimmedCurve>();
            for (int i = 0; i < points.Count - 1; i++)
            {
                Vector3 a = weldTransform * points[i] + shift;
                Vector3 b = weldTransform * points[i + 1] + shift;
                result.AddRange(Stretches(solid, a, b, WeldCalculatorBase.DistanceTolerance,
                    point => IsInside(solid, point) && !IsOnSurface(solid, point, WeldCalculatorBase.DistanceTolerance)).Cast<TrimmedCurve>());
            }
            return result;
        }

        /// <summary>
        /// The lines along which two solids touch, within a gap of maxGap: the stretches of each
        /// solid's straight edges that lie on the other's surface. Each is a run of points.
        /// </summary>
        public static List<Vector3[]> CalculateContacts(BrepSolid solid1, BrepSolid solid2, double maxGap)
        {
            var contacts = new List<Segment3>();
            foreach (Tuple<BrepSolid, BrepSolid> pair in new[] { Tuple.Create(solid2, solid1), Tuple.Create(solid1, solid2) })
            {
                foreach (Edge edge in pair.Item1.EdgeList)
                {
                    if (edge.Curve != null && !(edge.Curve is Line))
                    {
                        continue;
                    }
                    foreach (Segment3 stretch in Stretches(pair.Item2, edge.StartVertex.Position, edge.EndVertex.Position, maxGap,
                        point => IsOnSurface(pair.Item2, point, maxGap)))
                    {
                        bool known = contacts.Any(contact =>
                        {
                            Segment3? shared = contact.IntersectionWith(stretch, maxGap, WeldCalculatorBase.AngularTolerance * 10.0);
                            return shared != null && shared.Value.Length > 0.5 * stretch.Length;
                        });
                        if (!known && stretch.Length > WeldCalculatorBase.DistanceTolerance)
                        {
                            contacts.Add(stretch);
                        }
                    }
                }
            }
            return contacts.Select(contact => new[] { contact.StartPoint, contact.EndPoint }).ToList();
        }
    }
}
