/*
 * Turns a secondary profile's outline on a main part into scribe contours or pop marks, with the
 * amount of detail set by a marking option. Each public entry shifts the supplied key points by
 * half the profile height and half the flange width, tags each point with a profile face through
 * MarkTShape.TagFacesToLines, and then dispatches on the option. The private marking methods fetch
 * the key points again from the solid face and read tag positions as indexes into that fresh list,
 * so both lists are assumed to hold the same points in the same order. Results are appended to the
 * caller's contour list or, for pop marks, passed to LayoutMarkingHelper with the main part's DSTV
 * data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TALLENEX.Applications.StruWalker.Controls.WeldMarking;
using TALLENEX.DSTV;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;

namespace TALLENEX.Applications.StruWalker.Controls
{
    /// <summary>
    /// Holds no state; each call works only on its arguments and on the contour list it appends to.
    /// </summary>
    public class MarkIShape
    {
        /// <summary>
        /// Case without holes: Highest keeps the whole contour, High scribes the T2 and T4 corners,
        /// Medium adds centre lines on T2 and T4 and two-line marks on T3 and T1, Low draws
        /// two-line marks on T3 and T1 plus a midpoint line on T3, and Lowest only places pop
        /// marks.
        /// </summary>
        public void MarkIShapeNoHolesDraw(PROFILEMARKINGWITHOUTHOLES markingOption, Matrix3 rotation,
            Vector3 translation, AWS.DstvPlateOrientation orientation,
            List<DstvScribeContour> mainPartScribeContoursNotTrimmed, DstvData dstvDataMainPart,
            DstvData dstvDataSecondaryPart,
            List<Vector3> bimReviewFacePoints, Face face, StruCam.Face markFace, DstvScribeContour.MarkType markType, DstvScribeContour contour)
        {
            // Built from the secondary part, not the main part, so tagging compares points against
            // the secondary profile's faces.
            DstvFaceMap map = new DstvFaceMap(dstvDataSecondaryPart);
            // Example: a profile height of 300 and a flange width of 150 give an offset of (0,
            // 150, 75).
            double webHalfHeight = 0.5 * dstvDataSecondaryPart.Header.ProfileHeight;
            double flangeHalfWidth = 0.5 * dstvDataSecondaryPart.Header.FlangeWidth;
            Vector3 offSet = new Vector3(0, webHalfHeight, flangeHalfWidth);
            // Shifts the caller's list in place, so the caller sees the moved points after this
            // call returns.
            for (int i = 0; i < bimReviewFacePoints.Count; i++)
            {
                bimReviewFacePoints[i] = bimReviewFacePoints[i] + offSet;
            }

            // With 20 or fewer points the whole contour is kept as is, and no tagging or option
            // dispatch happens, whatever the marking option.
            if (bimReviewFacePoints.Count <= 20)
            {
                mainPartScribeContoursNotTrimmed.Add(contour);
                return;
            }
            // One tag per point; a tag's position is later used as an index into the key points
            // fetched from the face.
            List<StruCam.Face> faceType = MarkTShape.TagFacesToLines(bimReviewFacePoints, map);
            switch (markingOption)
            {
                case PROFILEMARKINGWITHOUTHOLES.Highest:
                    mainPartScribeContoursNotTrimmed.Add(contour);
                    break;
                case PROFILEMARKINGWITHOUTHOLES.High:
                    MarkCorners(markType, mainPartScribeContoursNotTrimmed, orientation, face, rotation, translation, markFace,
                        faceType);
                    break;
                case PROFILEMARKINGWITHOUTHOLES.Medium:
                    MarkFlangesAndWebs(markType, mainPartScribeContoursNotTrimmed, orientation, face, rotation, translation,
                        markFace, faceType);
                    break;
                case PROFILEMARKINGWITHOUTHOLES.Low:
                    MarkWebAndCentreLine(markType, mainPartScribeContoursNotTrimmed, orientation, face, rotation, translation, markFace, faceType);
                    break;
                case PROFILEMARKINGWITHOUTHOLES.Lowest:
                    PopMarks(dstvDataMainPart, face, rotation, translation, markFace, faceType);
                    break;
                // Any value outside the five handled options is rejected with an exception.
                default:
                    throw new ArgumentOutOfRangeException(nameof(markingOption), markingOption, null);
            }
        }

        /// <summary>
        /// Variant for parts with holes: Highest keeps the whole contour, High draws two-line marks
        /// on T3 and T1, Medium draws centre lines on T2 and T4, and both Low and Lowest place pop
        /// marks.
        /// </summary>
        public void MarkIShapeDraw_WithHoles(PROFILEMARKINGWITHHOLES markingOption, Matrix3 rotation,
            Vector3 translation, AWS.DstvPlateOrientation orientation,
            List<DstvScribeContour> mainPartScribeContoursNotTrimmed, DstvData dstvDataMainPart, DstvData dstvDataSecondaryPart,
            List<Vector3> bimReviewFacePoints, Face face, StruCam.Face markFace, DstvScribeContour.MarkType markType, DstvScribeContour contour)
        {
            //this case is bimreviewpoints will be generated only straight from top to bottom adding holes to the points will give weird results
            DstvFaceMap map = new DstvFaceMap(dstvDataSecondaryPart);
            // Same shift as in the no-holes variant, so tagging sees the same coordinates on both
            // paths.
            double webHalfHeight = 0.5 * dstvDataSecondaryPart.Header.ProfileHeight;
            double flangeHalfWidth = 0.5 * dstvDataSecondaryPart.Header.FlangeWidth;
            Vector3 offSet = new Vector3(0, webHalfHeight, flangeHalfWidth);
            for (int i = 0; i < bimReviewFacePoints.Count; i++)
            {
                bimReviewFacePoints[i] = bimReviewFacePoints[i] + offSet;
            }

            // Same short-list rule: 20 or fewer points keep the contour unchanged.
            if (bimReviewFacePoints.Count <= 20)
            {
                mainPartScribeContoursNotTrimmed.Add(contour);
                return;
            }
            List<StruCam.Face> faceType = MarkTShape.TagFacesToLines(bimReviewFacePoints, map);
            
            switch (markingOption)
            {
                case PROFILEMARKINGWITHHOLES.Highest:
                    mainPartScribeContoursNotTrimmed.Add(contour);
                    break;
                case PROFILEMARKINGWITHHOLES.High:
                    MarkTwoLineWeb(markType, mainPartScribeContoursNotTrimmed, orientation, face, rotation, translation, markFace,
                        faceType);
                    break;
                case PROFILEMARKINGWITHHOLES.Medium:
                    MarkFlanges(markType, mainPartScribeContoursNotTrimmed, orientation, face, rotation, translation,
                        markFace, faceType);
                    break;
                // Low shares the pop-mark path with Lowest here, whereas in the no-holes variant
                // Low draws lines.
                case PROFILEMARKINGWITHHOLES.Low:
                case PROFILEMARKINGWITHHOLES.Lowest:
                    PopMarks(dstvDataMainPart, face, rotation, translation, markFace, faceType);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(markingOption), markingOption, null);
            }
        }

        /// <summary>
        /// Medium option without holes: centre-line marks on T2 and T4 first, then two-line marks
        /// on T3 and T1, appended to the contour list in that order.
        /// </summary>
        private void MarkFlangesAndWebs(DstvScribeContour.MarkType markType,
            List<DstvScribeContour> mainPartScribeContoursNotTrimmed, AWS.DstvPlateOrientation orientation, Face face,
            Matrix3 rotation, Vector3 translation, StruCam.Face markFace, List<StruCam.Face> faceType)
        {
            // Fetched again from the face and not shifted; only the first item of each tuple is
            // kept.
            List<Vector3> bimReviewFacePoints =
                AWS.DstvPlateOrientation.GetBimReviewKeyPoints(face).Select(x => x.Item1).ToList();
            StruCam.Face faceToFind = StruCam.Face.T2;
            LayoutMarkingHelper.AddCentreLineMark(markType, mainPartScribeContoursNotTrimmed, rotation, translation, markFace,
                faceType, faceToFind, bimReviewFacePoints);
            faceToFind = StruCam.Face.T4;
            LayoutMarkingHelper.AddCentreLineMark(markType, mainPartScribeContoursNotTrimmed, rotation, translation, markFace,
                faceType, faceToFind, bimReviewFacePoints);
            faceToFind = StruCam.Face.T3;
            LayoutMarkingHelper.AddTwoLineMark(markType, mainPartScribeContoursNotTrimmed, rotation, translation, markFace, faceType,
                faceToFind, bimReviewFacePoints);
            faceToFind = StruCam.Face.T1;
            LayoutMarkingHelper.AddTwoLineMark(markType, mainPartScribeContoursNotTrimmed, rotation, translation, markFace, faceType,
                faceToFind, bimReviewFacePoints);
        }

        /// <summary>
        /// Medium option with holes: only the T2 and T4 centre-line marks, without the T3 and T1
        /// lines.
        /// </summary>
        private void MarkFlanges(DstvScribeContour.MarkType markType,
            List<DstvScribeContour> mainPartScribeContoursNotTrimmed, AWS.DstvPlateOrientation orientation, Face face,
            Matrix3 rotation, Vector3 translation, StruCam.Face markFace, List<StruCam.Face> faceType)
        {
            List<Vector3> bimReviewFacePoints =
                AWS.DstvPlateOrientation.GetBimReviewKeyPoints(face).Select(x => x.Item1).ToList();

            StruCam.Face faceToFind = StruCam.Face.T2;
            LayoutMarkingHelper.AddCentreLineMark(markType, mainPartScribeContoursNotTrimmed, rotation, translation, markFace,
                faceType, faceToFind, bimReviewFacePoints);
            faceToFind = StruCam.Face.T4;
            LayoutMarkingHelper.AddCentreLineMark(markType, mainPartScribeContoursNotTrimmed, rotation, translation, markFace,
                faceType, faceToFind, bimReviewFacePoints);
        }

        /// <summary>
        /// High option without holes: one corner scribe pair at the first point tagged T2 and one
        /// at the first point tagged T4.
        /// </summary>
        private void MarkCorners(DstvScribeContour.MarkType markType,
            List<DstvScribeContour> mainPartScribeContoursNotTrimmed, AWS.DstvPlateOrientation orientation, Face face,
            Matrix3 rotation, Vector3 translation, StruCam.Face markFace, List<StruCam.Face> faceType)
        {
            List<Vector3> bimReviewFacePoints =
                AWS.DstvPlateOrientation.GetBimReviewKeyPoints(face).Select(x => x.Item1).ToList();

            StruCam.Face faceToFind = StruCam.Face.T2;
            ScribeCorner(markType, mainPartScribeContoursNotTrimmed, markFace, faceType, faceToFind,
                bimReviewFacePoints, rotation, translation);
            faceToFind = StruCam.Face.T4;
            ScribeCorner(markType, mainPartScribeContoursNotTrimmed, markFace, faceType, faceToFind,
                bimReviewFacePoints, rotation, translation);
        }

        /// <summary>
        /// High option with holes: two-line marks on T3, then on T1.
        /// </summary>
        private void MarkTwoLineWeb(DstvScribeContour.MarkType markType,
            List<DstvScribeContour> mainPartScribeContoursNotTrimmed, AWS.DstvPlateOrientation orientation, Face face,
            Matrix3 rotation, Vector3 translation, StruCam.Face markFace, List<StruCam.Face> faceType)
        {
            List<Vector3> bimReviewFacePoints =
                AWS.DstvPlateOrientation.GetBimReviewKeyPoints(face).Select(x => x.Item1).ToList();

            var faceToFind = StruCam.Face.T3;
            LayoutMarkingHelper.AddTwoLineMark(markType, mainPartScribeContoursNotTrimmed, rotation, translation, markFace,
                faceType, faceToFind, bimReviewFacePoints);
            faceToFind = StruCam.Face.T1;
            LayoutMarkingHelper.AddTwoLineMark(markType, mainPartScribeContoursNotTrimmed, rotation, translation, markFace, faceType,
                faceToFind, bimReviewFacePoints);
        }
        
        /// <summary>
        /// Low option without holes: two-line marks on T3 and T1, then a midpoint line on T3.
        /// </summary>
        private void MarkWebAndCentreLine(DstvScribeContour.MarkType markType,
            List<DstvScribeContour> mainPartScribeContoursNotTrimmed, AWS.DstvPlateOrientation orientation, Face face,
            Matrix3 rotation, Vector3 translation, StruCam.Face markFace, List<StruCam.Face> faceType)
        {
            List<Vector3> bimReviewFacePoints = AWS.DstvPlateOrientation.GetBimReviewKeyPoints(face).Select(x => x.Item1).ToList();

            var faceToFind = StruCam.Face.T3;
            LayoutMarkingHelper.AddTwoLineMark(markType, mainPartScribeContoursNotTrimmed, rotation, translation, markFace,
                faceType, faceToFind, bimReviewFacePoints);
            faceToFind = StruCam.Face.T1;
            LayoutMarkingHelper.AddTwoLineMark(markType, mainPartScribeContoursNotTrimmed, rotation, translation, markFace, faceType,
                faceToFind, bimReviewFacePoints);
            faceToFind = StruCam.Face.T3;
            LayoutMarkingHelper.AddMidPointLine(markType, mainPartScribeContoursNotTrimmed, rotation, translation, markFace,
                faceType, faceToFind,
                bimReviewFacePoints);
        }

        /// <summary>
        /// Scribes a pair of contours around the first point tagged faceToFind; if no tag matches,
        /// nothing is added.
        /// </summary>
        private void ScribeCorner(DstvScribeContour.MarkType markType,
            List<DstvScribeContour> mainPartScribeContoursNotTrimmed, StruCam.Face markFace,
            List<StruCam.Face> faceType, StruCam.Face faceToFind, List<Vector3> bimReviewFacePoints, Matrix3 rotation,
            Vector3 translation)
        {
            int index = faceType.FindIndex(x => x == faceToFind);
            if (index >= 0)
            {
                // Neighbours wrap around the point list: before index 0 comes Count-2, skipping
                // the last entry, and after the last index comes 1, skipping index 0. Example with
                // 6 points and index 0: previous 4, current 0, next 1, nextNext 2; with index 5:
                // previous 4, next 1, nextNext 2.
                int previous = index - 1 < 0 ? (bimReviewFacePoints.Count - 2) : index - 1;
                int current = index;
                int next = index + 1 > (bimReviewFacePoints.Count - 1) ? (1) : index + 1;
                int nextNext = next + 1 > (bimReviewFacePoints.Count - 1) ? (1) : next + 1;
                DstvScribeContour markLinePrevious = new DstvScribeContour(markType);
                markLinePrevious.Face = markFace;

                
                // Every point is transformed as rotation * p + translation, rotation first, before
                // it is written.
                Vector3 endPoint = rotation * bimReviewFacePoints[previous] + translation; //endPoint
                Vector3 intersectPoint = rotation * bimReviewFacePoints[current] + translation; //intersectPoint
                Vector3 nextPoint = rotation * bimReviewFacePoints[next] + translation;
                Vector3 nextNextPoint = rotation * bimReviewFacePoints[nextNext] + translation;

                // The first contour runs from the previous point to the corner, then a short way
                // along the next edge.
                LayoutMarkingHelper.SetScribePoint(markFace, markLinePrevious, endPoint);
                LayoutMarkingHelper.SetScribePoint(markFace, markLinePrevious, intersectPoint);
                // Fraction of the next edge to cover, and it grows with the edge length. Example:
                // an edge 400 long gives 0.01 * 400 / 20 = 0.2, so newPoint lies 20% of the way
                // from the corner.
                double percentNewPoint = 0.01 * (nextPoint - intersectPoint).Length() / 20;
                Vector3 newPoint = intersectPoint + percentNewPoint * (nextPoint - intersectPoint);
                LayoutMarkingHelper.SetScribePoint(markFace, markLinePrevious, newPoint);
                mainPartScribeContoursNotTrimmed.Add(markLinePrevious);
                
                DstvScribeContour markLineNext = new DstvScribeContour(markType);
                markLineNext.Face = markFace;
                // The second contour starts the same fraction back from the far end: with fraction
                // 0.2 it starts 80% along the edge and runs through nextPoint to nextNextPoint.
                var intersectPoint2 = intersectPoint + (1.0 - percentNewPoint) * (nextPoint - intersectPoint);
                LayoutMarkingHelper.SetScribePoint(markFace, markLineNext, intersectPoint2);
                LayoutMarkingHelper.SetScribePoint(markFace, markLineNext, nextPoint);
                LayoutMarkingHelper.SetScribePoint(markFace, markLineNext, nextNextPoint);
                mainPartScribeContoursNotTrimmed.Add(markLineNext);
            }
        }

        /// <summary>
        /// Lowest option: pop marks at the first T2 point and the one after it, then at the first
        /// T4 point and the one after it; nothing is placed unless both tags are found.
        /// </summary>
        private void PopMarks(DstvData dstvDataMainPart, Face face, Matrix3 rotation, Vector3 translation,
            StruCam.Face markFace, List<StruCam.Face> lineOnFaces)
        {
            List<Vector3> bimReviewFacePoints = AWS.DstvPlateOrientation.GetBimReviewKeyPoints(face).Select(x => x.Item1).ToList();
            int index = lineOnFaces.FindIndex(x => x == StruCam.Face.T2);
            //bottomflange
            int index2 = lineOnFaces.FindIndex(x => x == StruCam.Face.T4);
            //top flange

            if (index >= 0 && index2 >= 0)
            {
                LayoutMarkingHelper.CreatePopMarkAtPoint(dstvDataMainPart, rotation, translation, markFace, bimReviewFacePoints[index]);
                // The following index comes from LayoutMarkingHelper.GetNextIndex over the tag
                // list and is then used on the fetched points.
                int nextIndex = LayoutMarkingHelper.GetNextIndex(lineOnFaces, index);
                LayoutMarkingHelper.CreatePopMarkAtPoint(dstvDataMainPart, rotation, translation, markFace, bimReviewFacePoints[nextIndex]);
                LayoutMarkingHelper.CreatePopMarkAtPoint(dstvDataMainPart, rotation, translation, markFace, bimReviewFacePoints[index2]);
                nextIndex = LayoutMarkingHelper.GetNextIndex(lineOnFaces, index2);
                LayoutMarkingHelper.CreatePopMarkAtPoint(dstvDataMainPart, rotation, translation, markFace, bimReviewFacePoints[nextIndex]);
            }
        }
    }
}
