/*
 * Reads the web face of a plate's secondary DSTV data and turns it into geometry for the export.
 * The web contour is the stored external one or a rectangle built from the header, and DstvLoop
 * strips notch detail from it until its edge count matches a reference loop. Internal contours
 * shaped like circles or capsules become DstvHole entries, which ConvertDstvHolesToHoles maps to
 * Hole objects. Several steps change the shared SecondaryDstvFiles lists and contours in place, so
 * later calls see those changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TALLENEX.Applications.StruWalker.Controls.AwsExport;
using TALLENEX.DSTV;
using TALLENEX.StruCam;
using Loop2D = TALLENEX.Applications.Cam.Geometry.Loop2D;
using Vector3 = TALLENEX.Shared.Geometry.Vector3;

namespace TALLENEX.Applications.StruWalker.Controls.AWS
{
    public class DstvHelper
    {
        readonly DstvPlateOrientation _dstvPlateOrientation;
        /// <summary>
        /// A radius below this in magnitude counts as a straight segment, and two radii closer than
        /// this count as equal.
        /// </summary>
        const double RADIUSTOL = 1e-3;


        public DstvHelper(DstvPlateOrientation dstvPlateOrientation)
        {
            _dstvPlateOrientation = dstvPlateOrientation;
        }


        /// <summary>
        /// Points run counter-clockwise from the origin, and the first point is added again to
        /// close the loop. GetWebContour passes profile height as width, so a 6000 by 300 header
        /// gives corners (0,0), (6000,0), (6000,300), (0,300).
        /// </summary>
        DstvContour CreateWebContourFromHeader(double width, double length)
        {
            DstvContour webContour = new DstvContour
            {
                Face = Face.Web,
                TypeOfContour = DstvContour.ContourType.INTERNAL
            };

            DstvContourPoint a = new DstvContourPoint(Face.Web, 0, 0, 0, DimensionReference.A);
            webContour.ContourPoints.Add(a);
            DstvContourPoint b = new DstvContourPoint(Face.Web, length, 0, 0, DimensionReference.A);
            webContour.ContourPoints.Add(b);
            DstvContourPoint c = new DstvContourPoint(Face.Web, length, width, 0, DimensionReference.A);
            webContour.ContourPoints.Add(c);
            DstvContourPoint d = new DstvContourPoint(Face.Web, 0, width, 0, DimensionReference.A);
            webContour.ContourPoints.Add(d);
            webContour.ContourPoints.Add(a);
            return webContour;
        }

        public List<DstvContour> GetWebInternalContours()
        {
            return _dstvPlateOrientation.SecondaryDstvFiles.InternalContours.Where(x => x.Face == Face.Web).ToList();
        }

        /// <summary>
        /// Up to three conversions are tried, stopping at the first whose edge count matches the
        /// reference; the last one is returned even if it still differs. The W-notch pass edits
        /// webContour in place, so the T-notch fallback and the caller both see the contour without
        /// W notches.
        /// </summary>
        public Loop2D DstvLoop(DstvContour webContour, Loop2D bimReviewLoop)
        {
            Loop2D dstvLoop2D = ContourConvertor.CreateDstvLoop(webContour);

            if (bimReviewLoop.Edges.Count != dstvLoop2D.Edges.Count)
            {
                dstvLoop2D = CreateDstvLoopNoWNotch(webContour);
                if (bimReviewLoop.Edges.Count != dstvLoop2D.Edges.Count || dstvLoop2D.Edges.Count == 0)
                {
                    dstvLoop2D = ContourConvertor.CreateDstvLoopNoTNotch(webContour);
                }
            }

            return dstvLoop2D;
        }

        public static void ExtractFeaturesFromIKBlock(List<DstvContour> dstvInternalContours, List<DstvHole> dstvHoles)
        {
            // Walks backwards because ExtractHole removes the current entry, which would otherwise
            // shift entries not yet visited.
            for (int index = dstvInternalContours.Count - 1; index >= 0; index--)
            {
                DstvContour contour = dstvInternalContours[index];
                // Three points are read as a circle made of two arcs and seven as a capsule slot;
                // other counts stay contours.
                if (contour.ContourPoints.Count == 3)
                {
                    ExtractHole(dstvInternalContours, dstvHoles, contour, index);
                }
                else if (contour.ContourPoints.Count == 7)
                {
                    ExtractSlot(dstvHoles, contour);
                }
            }
        }

        static void ExtractHole(List<DstvContour> dstvInternalContours, List<DstvHole> dstvHoles, DstvContour contour, int index)
        {
            // Points 0 and 1 are treated as opposite ends of the circle, so their midpoint is the
            // centre: (10,0) and (20,0) with radius 5 give a hole at (15,0) with diameter 10.
            if (Math.Abs(contour.ContourPoints[0].Radius - contour.ContourPoints[1].Radius) < RADIUSTOL)
            {
                DstvHole newHole = new DstvHole
                {
                    TypeOfHole = DstvHole.HoleType.CircularHole,
                    X = 0.5 * (contour.ContourPoints[0].X + contour.ContourPoints[1].X),
                    Y = 0.5 * (contour.ContourPoints[0].Y + contour.ContourPoints[1].Y),
                    Diameter = 2 * Math.Abs(contour.ContourPoints[0].Radius)
                };
                dstvHoles.Add(newHole);

                // The list then keeps only contours not turned into holes.
                dstvInternalContours.RemoveAt(index);
            }
        }

        static void ExtractSlot(List<DstvHole> dstvHoles, DstvContour contour)
        {
            // Exactly four arc points are required, all matching the first point's signed radius
            // within tolerance.
            List<DstvContourPoint> capsulePoints = contour.ContourPoints.Where(x => Math.Abs(x.Radius) > RADIUSTOL).ToList();
            if (capsulePoints.Count == 4)
            {
                double radius = capsulePoints[0].Radius;
                bool checkRadius = true;
                for (int index2 = 1; index2 < capsulePoints.Count; index2++)
                {
                    if (Math.Abs(capsulePoints[index2].Radius - radius) > RADIUSTOL)
                    {
                        checkRadius = false; 
                    }
                }

                if (checkRadius)
                {
                    List<Line> straightLines = new List<Line>();
                    // A segment whose start point has no radius is straight; exactly two are
                    // expected, one per long side.
                    for (int index3 = 0; index3 < contour.ContourPoints.Count - 1; index3++)
                    {
                        if (Math.Abs(contour.ContourPoints[index3].Radius) < RADIUSTOL)
                        {
                            Pair c = new Pair(contour.ContourPoints[index3].X, contour.ContourPoints[index3].Y);
                            Pair d = new Pair(contour.ContourPoints[index3 + 1].X, contour.ContourPoints[index3 + 1].Y);
                            Line e = new Line(c, d);
                            straightLines.Add(e);
                        }
                    }

                    if (straightLines.Count == 2)
                    {
                        Line l = straightLines[0];
                        Line m = straightLines[1];
                        // Pairing one side's start with the other side's end finds each rounded
                        // end's centre. For sides (0,0)→(50,0) and (50,20)→(0,20), mid1 is (0,10)
                        // and mid2 is (50,10), so v is (-50,0), the length 50 and the angle 0
                        // degrees, pointing from mid1 to mid2.
                        Vector3 mid1 = new Vector3 { X = 0.5 * (l.GetStartPoint.X + m.GetEndPoint.X), Y = 0.5 * (l.GetStartPoint.Y + m.GetEndPoint.Y) };
                        Vector3 mid2 = new Vector3 { X = 0.5 * (l.GetEndPoint.X + m.GetStartPoint.X), Y = 0.5 * (l.GetEndPoint.Y + m.GetStartPoint.Y) };

                        Vector3 v = mid1 - mid2;
                        double slotLength = v.Length();
                        // The centre-to-centre length goes into SlotWidth and the first end centre
                        // becomes the position; SlotHeight is not set here.
                        DstvHole slot = new DstvHole()
                        {
                            Face = Face.Web,
                            IsASlot = true,
                            TypeOfHole = DstvHole.HoleType.CircularHole,
                            SlotWidth = slotLength,
                            Diameter = 2 * Math.Abs(radius),
                            Angle = Math.Atan2(-v.Y, -v.X) * 180 / Math.PI,
                            X = mid1.X,
                            Y = mid1.Y

                        };
                        dstvHoles.Add(slot);
                    }

                }
            }
        }

        /// <summary>
        /// Each W notch is replaced in place by a single corner before conversion. Notches are
        /// handled last to first so removals never shift the index of one still to be processed.
        /// </summary>
        Loop2D CreateDstvLoopNoWNotch(DstvContour webContour)
        {
            List<int> notchIndexes = Enumerable.Range(0, webContour.ContourPoints.Count).Where(i => webContour.ContourPoints[i].Notch == DstvUtility.NotchType.WNotch).ToList();
            for (int j = notchIndexes.Count - 1; j >= 0; j--)
            {
                int index = notchIndexes[j];
                if (Math.Abs(webContour.ContourPoints[index].Radius) < RADIUSTOL)
                {
                    webContour.ContourPoints.RemoveAt(index);
                }
                else
                {
                    // For a rounded notch, the two points after it and the one before it are
                    // removed, highest index first so index stays valid. This needs one point
                    // before the notch and two after it.
                    webContour.ContourPoints.RemoveAt(index + 2);
                    webContour.ContourPoints.RemoveAt(index + 1);
                    webContour.ContourPoints[index].Notch = DstvUtility.NotchType.NoNotch;
                    webContour.ContourPoints[index].Radius = 0;
                    webContour.ContourPoints.RemoveAt(index - 1);
                }
            }

            return ContourConvertor.CreateDstvLoop(webContour);

        }

        /// <summary>
        /// Only circular holes, slots included, are converted; other types are skipped. Z is always
        /// 0.
        /// </summary>
        public List<Hole> ConvertDstvHolesToHoles(List<DstvHole> dstvHoles)
        {
            List<Hole> holes = new List<Hole>();

            foreach (var dstvHole in dstvHoles)
            {

                switch (dstvHole.TypeOfHole)
                {
                    case DstvHole.HoleType.CircularHole:
                        var hole = new Hole()
                        {
                            Diameter = dstvHole.Diameter,
                            Start = new Vector3(dstvHole.X, dstvHole.Y, 0),
                        };
                        if (dstvHole.IsASlot)
                        {
                            hole.SlotHeight = dstvHole.SlotHeight;
                            hole.SlotLength = dstvHole.SlotWidth;
                            hole.TypeofHole = Hole.HoleType.Slot;
                            // For example, a slot at (0,10) with length 50 and angle 0 ends at
                            // (50,10), the second end centre found by ExtractSlot.
                            double rad = dstvHole.Angle * Math.PI / 180;
                            double endX = hole.Start.X + hole.SlotLength * Math.Cos(rad);
                            double endY = hole.Start.Y + hole.SlotLength * Math.Sin(rad);
                            hole.End = new Vector3(endX, endY, 0);
                            
                        }
                        holes.Add(hole);
                        break;
                    default:
                        break;
                }
            }

            return holes;

        }

        /// <summary>
        /// A rectangle built here is stored in ExternalContours, so later calls return that same
        /// object.
        /// </summary>
        internal DstvContour GetWebContour()
        {
            double height = _dstvPlateOrientation.SecondaryDstvFiles.Header.ProfileHeight;
            double width = _dstvPlateOrientation.SecondaryDstvFiles.Header.Length;
            DstvContour webContour = _dstvPlateOrientation.SecondaryDstvFiles.ExternalContours.FirstOrDefault(x => x.Face == Face.Web);
            if (webContour == null)
            {
                webContour = CreateWebContourFromHeader(height, width);
                _dstvPlateOrientation.SecondaryDstvFiles.ExternalContours.Add(webContour);
            }

            return webContour;
        }

        internal List<DstvHole> GetWebHoles()
        {
            // Pop marks are left out; holes on every face are returned.
            return _dstvPlateOrientation.SecondaryDstvFiles.Holes.Where(hole => !hole.IsAPopMark()).ToList();
        }
    }
}
