using System;
using System.Data;
using System.Linq;
using TALLENEX.Applications.Cam.Geometry;
using TALLENEX.DSTV;
using TALLENEX.StruCam.Profile;
using TALLENEX.Shared.Utility;
using TALLENEX.Shared.Geometry;
using TALLENEX.StruCam;
using static TALLENEX.DSTV.DstvUtility;

namespace TALLENEX.Applications.StruWalker.Controls.AWS
{
    /// <summary>
    /// Converts DSTV contour to Cam loop
    /// </summary>
    public static class ContourConvertor
    {

        /// <summary>
        /// Creates a CAM loop from a DSTV contour but ignores T-notch calculations
        /// </summary>
        public static Loop2D CreateDstvLoopNoTNotch(DstvContour webContour)
        {
            // Fix loop if it has TNotch in it
            var notchIndexes = Enumerable.Range(0, webContour.ContourPoints.Count).Where(i => webContour.ContourPoints[i].Notch == NotchType.Tee).ToList();
            // This walks the notches from last to first because each pass removes two points, and
            // that would shift any later index. Within a pass, j+1 is removed before j-1, so j
            // still addresses the notch point when its radius and flag are reset. The three notch
            // points collapse into one sharp corner. A notch must not be the first or last point,
            // and the caller's contour is modified in place.
            for (int i = notchIndexes.Count - 1; i >= 0; i--)
            {
                var j = notchIndexes[i];
                webContour.ContourPoints[j].Radius = 0;
                webContour.ContourPoints.RemoveAt(j + 1);
                webContour.ContourPoints[j].Notch = NotchType.None;
                webContour.ContourPoints.RemoveAt(j - 1);
            }

            return CreateDstvLoop(webContour);
        }

        /// <summary>
        /// Creates a CAM loop from a DSTV contour
        /// </summary>
        public static Loop2D CreateDstvLoop(this DstvContour webContour)
        {
            var bevel = new Bevel2D();
            var redLoop = new Loop2D(TALLENEX.StruCam.Profile.ProfileType.Maxi, TALLENEX.StruCam.ScribeType.None);
            var noBevel = new Bevel2D();

            // The contour needs at least one point. Each edge runs from the previous point to the
            // current one, so n points give at most n-1 edges, and the loop closes only if the
            // last point repeats the first.
            var lastPoint = new Vertex2D(webContour.ContourPoints[0].X, webContour.ContourPoints[0].Y);
            var lastContourPoint = webContour.ContourPoints[0];

            for (int i = 1; i < webContour.ContourPoints.Count; i++)
            {
                var contourPoint = webContour.ContourPoints[i];
                var point = new Vertex2D(contourPoint.X, contourPoint.Y);

                // The radius stored on the point that starts a segment describes the arc to the
                // next point.
                if (Math.Abs(lastContourPoint.Radius) > 0.001) // there is a DSTV radius
                {
                    if (GetCircleFromPoints(lastPoint, point, lastContourPoint.Radius, out var centre))
                    {
                        // A radius above 1 gives an anticlockwise arc. Any other non-zero radius,
                        // including a negative one, gives a clockwise arc.
                        if (lastContourPoint.Radius > 1)
                        {
                            var arc = new ArcEdge2D(lastPoint, point, new Vector2(centre.Position), CurveDirection.Anticlockwise, bevel, bevel);
                            redLoop.Edges.Add(arc);
                        }
                        else
                        {
                            var arc = new ArcEdge2D(lastPoint, point, new Vector2(centre.Position), CurveDirection.ClockWise, bevel, bevel);
                            redLoop.Edges.Add(arc);
                        }
                    }
                }
                else
                {
                    var edge = new Edge2D(lastPoint, point, noBevel, noBevel);
                    redLoop.AddEdge(edge);
                }

                lastContourPoint = contourPoint;
                lastPoint = point;
            }

            return redLoop;
        }

        /// <summary>
        /// Calculates the centre of a circle with the given radius passing through two points
        /// </summary>
        public static bool GetCircleFromPoints(Vertex2D p1, Vertex2D p2, double radius, out Vertex2D centre)
        {
            centre = new Vertex2D(0, 0);

            if (Math.Abs(radius) < 0)
            {
                return false;
            }

            // The tolerance is compared with squared lengths, so spans close to a full diameter
            // snap to the midpoint. Example: radius 10 gives r2 = 400, and points 19.96 apart give
            // d2 ≈ 398.4, which is within 2, so the centre is the midpoint.
            double tol = 2;
            if (p1 == p2) // same points
            {
                return false;
            }

            // The sign picks the side of the chord: a positive radius puts the centre to the left
            // of p1→p2, a negative one to the right.
            int sign = Math.Sign(radius);

            // squared distance between two points
            double d2 = ((p1.Position.X - p2.Position.X) * (p1.Position.X - p2.Position.X)) + ((p1.Position.Y - p2.Position.Y) * (p1.Position.Y - p2.Position.Y));

            // diameter squared
            double r2 = 4 * radius * radius;

            // the middle point between two points
            Vertex2D g = new Vertex2D((p1.Position.X + p2.Position.X) / 2.0, (p1.Position.Y + p2.Position.Y) / 2.0);

            // when the points are at opposite ends of a diameter
            if (Math.Abs(d2 - r2) < tol)
            {
                centre.Position = new Vector2(g.Position.X, g.Position.Y);
                return true;
            }

            // distance between any two points bigger than circle diameter. The circle can not pass through both points.
            if(d2 > r2)
            {
                return false;
            }

            // i2 --> distance between pont A --> 0 and the circles intersection point.
            double i2 = Math.Sqrt((radius * radius) - d2 / 4);

            // i1 --> distance between point B --> 0 and R
            double i1 = Math.Sqrt(d2);

            // pp and qq are the chord direction scaled to length i2. In the example, pp = 4 and qq
            // = 0, so the centre is (3,4) for a positive radius and (3,-4) for a negative one.
            double pp = i2 * (p2.Position.X - p1.Position.X) / i1;
            double qq = i2 * (p2.Position.Y - p1.Position.Y) / i1;

            if (sign == 1)
            {
                centre.Position = new Vector2(g.Position.X - qq, g.Position.Y + pp);
            }
            else
            {
                centre.Position = new Vector2(g.Position.X + qq, g.Position.Y - pp);

            }

            return true;
        }
    }
}
