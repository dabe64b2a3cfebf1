/*
 * Turns a secondary profile's outline into scribe contours or pop marks on the main part, chosen
 * by a marking option. The entry shifts the supplied key points by half the profile height and
 * half the flange width, tags each with a profile face through MarkTShape.TagFacesToLines, and
 * then dispatches on the option. The option methods fetch the key points again from the solid face
 * and index them by tag position, so both lists are assumed to hold matching points in the same
 * order. Output goes to the caller's contour list or, for pop marks, to LayoutMarkingHelper with
 * the main part's DSTV data.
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
    /// Holds no state; results go only into the arguments it is given.
    /// </summary>
    public class MarkLShape
    {
        /// <summary>
        /// Highest keeps the whole contour, High draws corner scribes, Medium and Low both draw
        /// one-line marks, and Lowest places pop marks. There is no check for 20 or fewer points
        /// here, so tagging runs for any number of points.
        /// </summary>
        public void MarkLShapeDraw(PROFILEMARKINGWITHOUTHOLES markingOptionForShape, Matrix3 rotation, Vector3 translation, AWS.DstvPlateOrientation orientation,
            List<DstvScribeContour> mainPartScribeContoursNotTrimmed, DstvData dstvDataMainPart, DstvData dstvDataSecondaryPart,
            DstvScribeContour contour, List<Vector3> bimReviewFacePoints, Face face, StruCam.Face markFace, DstvScribeContour.MarkType markType)
        {
            DstvFaceMap map = new DstvFaceMap(dstvDataSecondaryPart);
            double webHalfHeight = 0.5 * dstvDataSecondaryPart.Header.ProfileHeight;
            double flangeHalfWidth = 0.5 * dstvDataSecondaryPart.Header.FlangeWidth;
            Vector3 offSet = new Vector3(0, webHalfHeight, flangeHalfWidth);
            // Shifts the caller's list in place; example: a height of 100 and a flange width of 80
            // give an offset of (0, 50, 40).
            for (int i = 0; i < bimReviewFacePoints.Count; i++)
            {
                bimReviewFacePoints[i] = bimReviewFacePoints[i] + offSet;
            }

            List<StruCam.Face> faceType = MarkTShape.TagFacesToLines(bimReviewFacePoints, map);
            switch (markingOptionForShape)
            {
                case PROFILEMARKINGWITHOUTHOLES.Highest:
                    mainPartScribeContoursNotTrimmed.Add(contour);
                    break;
                case PROFILEMARKINGWITHOUTHOLES.High:
                    LShapeOption2(markType, dstvDataMainPart, dstvDataSecondaryPart, mainPartScribeContoursNotTrimmed, orientation, face,
                        rotation, translation, markFace, faceType);
                    break;
                case PROFILEMARKINGWITHOUTHOLES.Medium:
                case PROFILEMARKINGWITHOUTHOLES.Low:
                    LShapeOption3(markType, dstvDataMainPart, dstvDataSecondaryPart, mainPartScribeContoursNotTrimmed, orientation, face,
                        rotation, translation, markFace, faceType);
                    break;
                case PROFILEMARKINGWITHOUTHOLES.Lowest:
                    LShapeOption4(dstvDataMainPart, dstvDataSecondaryPart, mainPartScribeContoursNotTrimmed, orientation, face, rotation,
                        translation, markFace, faceType);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(markingOptionForShape), markingOptionForShape, null);
            }
        }

        /// <summary>
        /// Medium and Low option: one-line marks on T1, T3, T4 and T2, appended in that order; a
        /// face with no matching tag is left to AddOneLineMark.
        /// </summary>
        private void LShapeOption3(DstvScribeContour.MarkType markType, DstvData dstvDataMainPart, DstvData dstvDataSecondaryPart,
            List<DstvScribeContour> mainPartScribeContoursNotTrimmed, AWS.DstvPlateOrientation orientation, Face face, Matrix3 rotation,
            Vector3 translation, StruCam.Face markFace, List<StruCam.Face> lineOnFaces)
        {
            List<Vector3> bimReviewFacePoints = AWS.DstvPlateOrientation.GetBimReviewKeyPoints(face).Select(x => x.Item1).ToList();

            var faceToFind = StruCam.Face.T1;
            LayoutMarkingHelper.AddOneLineMark(markType, mainPartScribeContoursNotTrimmed, rotation, translation, markFace,
                lineOnFaces, faceToFind, bimReviewFacePoints);

            faceToFind = StruCam.Face.T3;
            LayoutMarkingHelper.AddOneLineMark(markType, mainPartScribeContoursNotTrimmed, rotation, translation, markFace,
                lineOnFaces, faceToFind, bimReviewFacePoints);

            faceToFind = StruCam.Face.T4;
            LayoutMarkingHelper.AddOneLineMark(markType, mainPartScribeContoursNotTrimmed, rotation, translation, markFace,
                lineOnFaces, faceToFind, bimReviewFacePoints);
            
            faceToFind = StruCam.Face.T2;
            LayoutMarkingHelper.AddOneLineMark(markType, mainPartScribeContoursNotTrimmed, rotation, translation, markFace,
                lineOnFaces, faceToFind, bimReviewFacePoints);
        }

        /// <summary>
        /// Places pop marks only when both T4 and T1 are tagged, their first occurrences are
        /// adjacent, and T1 comes directly after T4; if T1 comes directly before T4, nothing is
        /// placed.
        /// </summary>
        private void LShapeOption4(DstvData dstvDataMainPart, DstvData dstvDataSecondaryPart,
            List<DstvScribeContour> mainPartScribeContoursNotTrimmed, AWS.DstvPlateOrientation orientation, Face face,
            Matrix3 rotation,
            Vector3 translation, StruCam.Face markFace, List<StruCam.Face> lineOnFaces)
        {
            List<Vector3> bimReviewFacePoints = AWS.DstvPlateOrientation.GetBimReviewKeyPoints(face).Select(x => x.Item1).ToList();

            int index1 = lineOnFaces.FindIndex(x => x == StruCam.Face.T4);
            //T4 RearWeb
            int index2 = lineOnFaces.FindIndex(x => x == StruCam.Face.T1);
            //T1 BottomFlange
            bool isReverseIndex;
            // Passes the T4 index as bottomFlangeIndex and the T1 index as rearWebIndex, so
            // isReverseIndex is true when T1's index is the one GetNextIndex gives after T4.
            if (index1 >= 0 && index2 >= 0 && AreLinesSequentialRSA(lineOnFaces, index1, index2, out isReverseIndex))
            {
                if (isReverseIndex)
                {
                    // Marks the T4 point, the T1 point and the point after T1, in that order.
                    LayoutMarkingHelper.CreatePopMarkAtPoint(dstvDataMainPart, rotation, translation, markFace, bimReviewFacePoints[index1]);
                    LayoutMarkingHelper.CreatePopMarkAtPoint(dstvDataMainPart, rotation, translation, markFace, bimReviewFacePoints[index2]);
                    int nextIndex = LayoutMarkingHelper.GetNextIndex(lineOnFaces, index2);
                    LayoutMarkingHelper.CreatePopMarkAtPoint(dstvDataMainPart, rotation, translation, markFace, bimReviewFacePoints[nextIndex]);
                }
            }
        }

        /// <summary>
        /// Reports whether rearWebIndex sits directly after or directly before bottomFlangeIndex,
        /// using the helper's next and previous index rules. bDirection is true for after and false
        /// for before; when neither holds it stays true while the method returns false.
        /// </summary>
        private bool AreLinesSequentialRSA(List<StruCam.Face> lineOnFaces, int bottomFlangeIndex, int rearWebIndex, out bool bDirection)
        {
            int nextIndex = LayoutMarkingHelper.GetNextIndex(lineOnFaces, bottomFlangeIndex);
            int previousIndex = LayoutMarkingHelper.GetPreviousIndex(lineOnFaces, bottomFlangeIndex);
            bool bAreLinesSequentialRSA = false;
            bDirection = true;
            // The next-index check runs first, so if both neighbours equal rearWebIndex, the
            // result is reported as after.
            if (nextIndex == rearWebIndex)
            {
                bDirection = true;
                bAreLinesSequentialRSA = true;
            }
            else if (previousIndex == rearWebIndex)
            {
                bDirection = false;
                bAreLinesSequentialRSA = true;
            }

            return bAreLinesSequentialRSA;
        }

        /// <summary>
        /// High option: corner scribes at the first T4 point, the first T1 point and the point
        /// after T1, each given addScribeLengthH; nothing is drawn unless both tags exist.
        /// </summary>
        private void LShapeOption2(DstvScribeContour.MarkType markType, DstvData dstvDataMainPart, DstvData dstvDataSecondaryPart,
            List<DstvScribeContour> mainPartScribeContoursNotTrimmed, AWS.DstvPlateOrientation orientation, Face face, Matrix3 rotation,
            Vector3 translation, StruCam.Face markFace, List<StruCam.Face> lineOnFaces)
        {
            List<Vector3> bimReviewFacePoints = AWS.DstvPlateOrientation.GetBimReviewKeyPoints(face).Select(x => x.Item1).ToList();
            int index1 = lineOnFaces.FindIndex(x => x == StruCam.Face.T4); //T4 rearWeb
            int index2 = lineOnFaces.FindIndex(x => x == StruCam.Face.T1); //T1 bottomFlange
            // The same fixed length is passed to every corner scribe below; how it is applied is
            // left to LayoutMarkingHelper.AddCornerScribe.
            double addScribeLengthH = 10;

            if (index1 >= 0 && index2 >= 0)
            {
                LayoutMarkingHelper.AddCornerScribe(markType, mainPartScribeContoursNotTrimmed, rotation, translation, markFace,
                    lineOnFaces, index1, bimReviewFacePoints, addScribeLengthH);
                LayoutMarkingHelper.AddCornerScribe(markType, mainPartScribeContoursNotTrimmed, rotation, translation, markFace,
                    lineOnFaces, index2, bimReviewFacePoints, addScribeLengthH);
                int newIndex = LayoutMarkingHelper.GetNextIndex(lineOnFaces, index2);
                LayoutMarkingHelper.AddCornerScribe(markType, mainPartScribeContoursNotTrimmed, rotation, translation, markFace,
                    lineOnFaces, newIndex, bimReviewFacePoints, addScribeLengthH);
            }
        }
    }
}
