using System;
namespace TALLENEX.Shared.Geometry.SolidModel {
    public static class Distance {
        // Computes shortest distance from points to curves and surfaces.

        // Vector3 overloads 
        public static double PointToCurve( Vector3 point, Curve curve ) {
            // The result is only as close as the curve's NearParameter projection makes it, and it
            // is never negative.
            double t = curve.NearParameter( point );
            return (curve.EvaluatePosition( t ) - point).Length();
        }

        // Returns signed distance from point to a surface
        public static double PointToSurface( Vector3 point, Surface surface ) {
            Vector2 uv = surface.NearParameters( point );
            Vector3 pt = surface.EvaluatePosition( uv );
            Vector3 n = surface.EvaluateNormal( uv );
            // Positive on the side the normal points to; the sign comes only from the normal's
            // orientation at uv.
            return (point - pt) % n;
        }

        // Computes shortest distance between two line segments.
        public static double LineToLine( Line line1, Line line2 ) {
            double distance = 0.0;
            // Assumes unit directions, so denom is the squared sine of the angle between the
            // lines.
            double axb = line1.Direction % line2.Direction;
            double denom = 1.0 - axb * axb;

            // Near-parallel lines make s and t blow up, so only endpoint-to-line distances are
            // used below.
            if (denom > Intersect.TinyTolerance) {
                Vector3 w = line1.Position - line2.Position;
                double e = w % line1.Direction;
                double f = w % line2.Direction;
                double s = (axb * f - e) / denom;
                double t = (f - axb * e) / denom;

                Vector3 p1 = line1.EvaluatePosition( s );
                Vector3 p2 = line2.EvaluatePosition( t );
                distance = (p1 - p2).Length();
                double d1 = PointToCurve( line1.Position, line2 );
                double d2 = PointToCurve( line2.Position, line1 );
                // The infinite-line solution is compared with the start-point distances, as s or t
                // may fall outside the segments.
                distance = Math.Min( d1, distance );
                distance = Math.Min( d2, distance );
            } else {
                distance = Math.Min(
                    PointToCurve( line1.Position, line2 ),
                    PointToCurve( line2.Position, line1 ) );
            }

            return distance;
        }

        public static System.Nullable<Vector3> Closest( Line line1, Line line2 ) {
            // Solve parameter for the point on the first line nearest to the second line:
            //
            //           -e + f*(u*v)
            // sc = -------------------      denom = 1 - (u*v)^2
            //           denom
            //
            // where
            //
            // w = P0 - Q0                   e  =    u * w
            //                               f  =    v * w

            // Note: u and v are normal vectors for each infinite line.

            double axb = line1.Direction % line2.Direction;
            // Returns null for near-parallel lines, where no single closest point exists. Example:
            // u=(1,0,0) at origin, v=(0,1,0) at (2,0,1) gives e=-2, f=0, s=2, point (2,0,0).
            if (Math.Abs( axb ) < 1 - Intersect.TinyTolerance) {
                Vector3 w = line1.Position - line2.Position;
                double e = line1.Direction % w;
                double f = line2.Direction % w;
                double d = 1 - axb * axb;
                double s = (-e + f * axb) / d;

                return line1.Position + s * line1.Direction;
            }
            return null;
        }
    }
}
