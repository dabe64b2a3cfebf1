using TALLENEX.Shared.Geometry;
using System;

namespace BIMConnect.Tools
{
    /// <summary>
    /// Various BIMConnect Tools
    /// </summary>
    public static class BIMConnectTools
    {
        /// <summary>
        /// Indicates if the given points are collinear
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        internal static bool Collinear(params Vector3[] v)
        {
            try
            {
                // A null array gives false, while fewer than three points always count as
                // collinear. Any exception from the point tests is reported as not collinear.
                if (v == null)
                {
                    return false;
                }
                // Each further point is tested against the line through the first two. If v[0] and
                // v[1] coincide, the triangle area is zero and every point counts as collinear.
                for (int i = 2; i < v.Length; i++)
                {
                    if (!PointCollinear3(v[i], v[0], v[1]))
                    {
                        return false;
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the intersection of lines defined by the given points if exist otherwise false with respect to the given tolerance
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <param name="v3"></param>
        /// <param name="v4"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        internal static bool IntersectionPoint(Vector3 v1, Vector3 v2, Vector3 v3, Vector3 v4, double tolerance, out Vector3 point)
        {
            point = Vector3.InvalidValue;
            Vector3 D21 = v2 - v1;
            Vector3 D43 = v4 - v3;
            Vector3 CA = v1 - v3;
            // Here % is the dot product. mone is |D21|²|D43|² − (D21·D43)², which is zero for
            // parallel lines.
            double D21_D21 = D21 % D21;
            double D21_D43 = D21 % D43;
            double D43_D43 = D43 % D43;
            double CA_D43 = CA % D43;
            double CA_D21 = CA % D21;
            double mone = (D21_D21 * D43_D43) - (D21_D43 * D21_D43);
            // The tolerance is compared with a product of squared lengths, not a distance. Two
            // unit-length lines are rejected when sin²θ ≤ 0.1 for a tolerance of 0.1, which means
            // within about 18.4 degrees of parallel.
            if (Math.Abs(mone) <= tolerance)
            {
                return false;
            }
            // t1 and t2 locate the closest points on the two infinite lines and are not clamped to
            // the segments. The point returned lies on the first line.
            double t1 = ((CA_D43 * D21_D43) - (CA_D21 * D43_D43)) / mone;
            double t2 = (CA_D43 + D21_D43 * t1) / D43_D43;
            Vector3 pa = v1 + t1 * D21;
            if ((v3 + t2 * D43 - pa).Length() <= tolerance)
            {
                point = pa;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the Distance between a line and a given point
        /// </summary>
        /// <param name="pnt"></param>
        /// <param name="ls"></param>
        /// <param name="le"></param>
        /// <returns></returns>
        internal static double PointLineDistance(Vector3 pnt, Vector3 ls, Vector3 le)
        {
            Vector3 d = le - ls;
            double d1 = d.Length();
            // A zero-length line falls back to the distance from its start point.
            if (d1 == 0.0)
            {
                return pnt.DistanceToPoint(ls);
            }
            // |d × (pnt − ls)| / |d| gives the perpendicular distance.
            return (d * (pnt - ls)).Length() / d1;
        }

        /// <summary>
        /// Indicates if the given three points are on the same line
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <returns></returns>
        internal static bool PointCollinear3(Vector3 p1, Vector3 p2, Vector3 p3)
        {
            double dist = PointLineDistance(p1, p2, p3);
            double ma = (p1 - p2).Length();
            double mb = (p2 - p3).Length();
            double mc = (p3 - p1).Length();
            // This is Heron's formula for the triangle's area. Either a distance under 0.01 or an
            // area under 0.01 counts as collinear. Rounding can drive the product below zero,
            // giving a NaN area that fails the area test.
            double hp = (ma + mb + mc) / 2.0;
            double sa = Math.Sqrt(hp * (hp - ma) * (hp - mb) * (hp - mc));
            return (dist < 1.0E-2) || sa < 1.0E-2;
        }

        /// <summary>
        /// Returns the given plane placement as a Coordinate System
        /// </summary>
        /// <param name="plane"></param>
        /// <returns></returns>
        internal static CoordinateSystem ConvertPlane2Placement(TALLENEX.Shared.Geometry.SolidModel.Plane plane)
        {
            CoordinateSystem cs = new CoordinateSystem();
            cs.Origin = -plane.Distance * plane.Normal;
            cs.AxisZ = plane.Normal.GetNormalizedCopy();
            cs.AxisY = plane.RefDirection.GetNormalizedCopy();
            // −Z × Y equals Y × Z, the same handedness that LocalSystem uses.
            cs.AxisX = (-cs.AxisZ * cs.AxisY).GetNormalizedCopy();

            return cs;
        }

        /// <summary>
        /// Indictaes if the given two members are in a Secondary-Primary Connection with respect to the given tolerance
        /// </summary>
        /// <param name="beam"></param>
        /// <param name="primary"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        internal static bool IsSecondaryBeamToPrimary(BIMConnectionMember beam, BIMConnectionMember primary, double tolerance)
        {
            if (beam == null || primary == null)
            {
                return false;
            }
            // The beam must be non-vertical and the primary vertical.
            if (beam.IsVertical ||
                    !primary.IsVertical)
            {
                return false;
            }
            Vector3 ip;
            // A fixed 0.1 is used for both the parallel test and the gap between lines. The
            // caller's tolerance applies only to the beam end check below.
            if (!IntersectionPoint(primary.StartPoint, primary.EndPoint,
                              beam.StartPoint, beam.EndPoint, 0.1, out ip))
            {
                return false;
            }
            double t;
            if (!TALLENEX.Shared.Geometry.Functions.PointOnLine(ip, primary.StartPoint, primary.EndPoint, 0.1, out t))
            {
                return false;
            }
            // The intersection must lie within the tolerance of at least one beam end.
            if (ip.DistanceToPoint(beam.StartPoint) > tolerance &&
                    ip.DistanceToPoint(beam.EndPoint) > tolerance)
            {
                return false;
            }
            CoordinateSystem csp = primary.LocalSystem;
            CoordinateSystem csb = beam.LocalSystem;
            Vector3 bay = csp.VectorGlobalToLocal(csb.AxisY);
            Vector3 bax = csp.VectorGlobalToLocal(csb.AxisX);
            Vector3 baz = csp.VectorGlobalToLocal(csb.AxisZ);
            // Only the beam's local X is tested, expressed in the primary's frame. It must lie
            // within 0.1 of the primary's local X direction in both its Y and Z components.
            return Math.Abs(bax.Y) <= 0.1 && Math.Abs(bax.Z) <= 0.1;
        }
    }
}
