using System.Collections.Generic;
using TALLENEX.Applications.StruWalker.Controls.WeldMarking;
using TALLENEX.DSTV;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Applications.StruWalker.Controls
{
    /// <summary>
    /// Marks drawn along the sides of a secondary part's outline. Outline points are in the
    /// secondary part's space; rotation and translation take them into the main part's NC space,
    /// where they are laid onto the mark face. Outlines are closed, their last point repeating
    /// the first.
    /// </summary>
    internal static class LayoutMarkingHelper
    {
        /// <summary>Length of a centre line across a side.</summary>
        private const double CentreLineLength = 20.0;

        internal static int GetNextIndex(List<StruCam.Face> lineOnFaces, int index)
        {
            return index + 1 >= lineOnFaces.Count - 1 ? 0 : index + 1;
        }

        internal static int GetPreviousIndex(List<StruCam.Face> lineOnFaces, int index)
        {
            return index - 1 < 0 ? lineOnFaces.Count - 2 : index - 1;
        }

        internal static void SetScribePoint(StruCam.Face markFace, DstvScribeContour contour, Vector3 point)
        {
            Vector2 onFace = DstvFaceMap.ProjectVector3OntoDstvFace(markFace, point);
            contour.MarkPoint.Add(new DstvScribePoint { Face = markFace, X = onFace.X, Y = onFace.Y });
        }

        private static bool SideEnds(List<StruCam.Face> lineOnFaces, StruCam.Face faceToFind, List<Vector3> points, Matrix3 rotation, Vector3 translation, out Vector3 start, out Vector3 end)
        {
            start = end = Vector3.Zero;
            int index = lineOnFaces.FindIndex(face => face == faceToFind);
            if (index < 0)
            {
                return false;
            }
            start = rotation * points[index] + translation;
            end = rotation * points[GetNextIndex(lineOnFaces, index)] + translation;
            return true;
        }

        private static void AddLine(DstvScribeContour.MarkType markType, List<DstvScribeContour> contours, StruCam.Face markFace, Vector3 from, Vector3 to)
        {
            var line = new DstvScribeContour(markType) { Face = markFace };
            SetScribePoint(markFace, line, from);
            SetScribePoint(markFace, line, to);
            contours.Add(line);
        }

        /// <summary>
        /// The whole side tagged faceToFind as one line.
        /// </summary>
        internal static void AddOneLineMark(DstvScribeContour.MarkType markType, List<DstvScribeContour> contours, Matrix3 rotation, Vector3 translation,
            StruCam.Face markFace, List<StruCam.Face> lineOnFaces, StruCam.Face faceToFind, List<Vector3> points)
        {
            Vector3 start, end;
            if (SideEnds(lineOnFaces, faceToFind, points, rotation, translation, out start, out end))
            {
                AddLine(markType, contours, markFace, start, end);
            }
        }

        /// <summary>
        /// The side tagged faceToFind as two lines, its first and last thirds.
        /// </summary>
        internal static void AddTwoLineMark(DstvScribeContour.MarkType markType, List<DstvScribeContour> contours, Matrix3 rotation, Vector3 translation,
            StruCam.Face markFace, List<StruCam.Face> lineOnFaces, StruCam.Face faceToFind, List<Vector3> points)
        {
            Vector3 start, end;
            if (SideEnds(lineOnFaces, faceToFind, points, rotation, translation, out start, out end))
            {
                AddLine(markType, contours, markFace, start, start + (end - start) / 3.0);
                AddLine(markType, contours, markFace, end - (end - start) / 3.0, end);
            }
        }

        /// <summary>
        /// A short line across the middle of the side tagged faceToFind.
        /// </summary>
        internal static void AddCentreLineMark(DstvScribeContour.MarkType markType, List<DstvScribeContour> contours, Matrix3 rotation, Vector3 translation,
            StruCam.Face markFace, List<StruCam.Face> lineOnFaces, StruCam.Face faceToFind, List<Vector3> points)
        {
            Vector3 start, end;
            if (!SideEnds(lineOnFaces, faceToFind, points, rotation, translation, out start, out end))
            {
                return;
            }
            Vector2 a = DstvFaceMap.ProjectVector3OntoDstvFace(markFace, start);
            Vector2 b = DstvFaceMap.ProjectVector3OntoDstvFace(markFace, end);
            Vector2 middle = 0.5 * (a + b);
            Vector2 across = (b - a).Perpendicular().GetNormalizedCopy() * (0.5 * CentreLineLength);
            var line = new DstvScribeContour(markType) { Face = markFace };
            line.MarkPoint.Add(new DstvScribePoint { Face = markFace, X = (middle - across).X, Y = (middle - across).Y });
            line.MarkPoint.Add(new DstvScribePoint { Face = markFace, X = (middle + across).X, Y = (middle + across).Y });
            contours.Add(line);
        }

        /// <summary>
        /// The middle third of the side tagged faceToFind.
        /// </summary>
        internal static void AddMidPointLine(DstvScribeContour.MarkType markType, List<DstvScribeContour> contours, Matrix3 rotation, Vector3 translation,
            StruCam.Face markFace, List<StruCam.Face> lineOnFaces, StruCam.Face faceToFind, List<Vector3> points)
        {
            Vector3 start, end;
            if (SideEnds(lineOnFaces, faceToFind, points, rotation, translation, out start, out end))
            {
                AddLine(markType, contours, markFace, start + (end - start) / 3.0, end - (end - start) / 3.0);
            }
        }

        /// <summary>
        /// An L at corner index: a line length long back along the side before it and one along
        /// the side after it, each at most half its side.
        /// </summary>
        internal static void AddCornerScribe(DstvScribeContour.MarkType markType, List<DstvScribeContour> contours, Matrix3 rotation, Vector3 translation,
            StruCam.Face markFace, List<StruCam.Face> lineOnFaces, int index, List<Vector3> points, double length)
        {
            Vector3 corner = rotation * points[index] + translation;
            Vector3 previous = rotation * points[GetPreviousIndex(lineOnFaces, index)] + translation;
            Vector3 next = rotation * points[GetNextIndex(lineOnFaces, index)] + translation;
            Vector3 back = previous - corner;
            Vector3 forward = next - corner;
            var line = new DstvScribeContour(markType) { Face = markFace };
            SetScribePoint(markFace, line, corner + System.Math.Min(length, 0.5 * back.Length()) * back.GetNormalizedCopy());
            SetScribePoint(markFace, line, corner);
            SetScribePoint(markFace, line, corner + System.Math.Min(length, 0.5 * forward.Length()) * forward.GetNormalizedCopy());
            contours.Add(line);
        }

        /// <summary>
        /// A punch mark, a hole of no diameter, where the point lands on the mark face.
        /// </summary>
        internal static void CreatePopMarkAtPoint(DstvData dstvDataMainPart, Matrix3 rotation, Vector3 translation, StruCam.Face markFace, Vector3 point)
        {
            Vector2 onFace = DstvFaceMap.ProjectVector3OntoDstvFace(markFace, rotation * point + translation);
            dstvDataMainPart.Holes.Add(new DstvHole { Face = markFace, X = onFace.X, Y = onFace.Y, Diameter = 0 });
        }
    }
}
