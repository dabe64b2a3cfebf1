/*
 * Turns one closed scribe contour of a main part into reduced markings chosen by a marking option.
 * The result is the full outline, caps around the shortest edges, short dashes on the longest
 * edges, or zero-diameter holes at its corners. MarkBShapeDraw picks the treatment. The helpers
 * append new contours to the caller's list, or holes to the part's hole list, instead of returning
 * them. The point list is treated as closed, with the last point repeating the first. That is why
 * neighbour indices wrap to Count - 2 or 1, and why pop marks skip the final point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TALLENEX.DSTV;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Applications.StruWalker.Controls
{
    public class MarkBShape
    {
        /// <summary>
        /// Edges whose lengths differ by less than this count as equally long when the longest or
        /// shortest edges are picked.
        /// </summary>
        private const double TOLD3 = 0.001;

        /// <summary>
        /// A contour of two or fewer points is passed through unchanged whatever the option. High
        /// uses a fixed cap length of 50 rather than LINELENGTH. Lowest adds no contour at all, so
        /// the outline is replaced by holes.
        /// </summary>
        public void MarkBShapeDraw(List<DstvScribeContour> mainPartScribeContoursNotTrimmed, DstvData dstvDataMainPart, PROFILEMARKINGWITHOUTHOLES markingOptionForBShape, DstvScribeContour contour, double LINELENGTH)
        {
            if (contour.MarkPoint.Count > 2)
            {
                switch (markingOptionForBShape)
                {
                    case PROFILEMARKINGWITHOUTHOLES.Highest:
                        mainPartScribeContoursNotTrimmed.Add(contour);
                        break;
                    case PROFILEMARKINGWITHOUTHOLES.High:
                        ScribeAsEndCapped(mainPartScribeContoursNotTrimmed, contour, 50);
                        break;
                    case PROFILEMARKINGWITHOUTHOLES.Medium:
                    case PROFILEMARKINGWITHOUTHOLES.Low:
                        ScribeAsSideLines(mainPartScribeContoursNotTrimmed, contour,LINELENGTH);
                        break;
                    case PROFILEMARKINGWITHOUTHOLES.Lowest:
                        ScribeAsPopMarks(dstvDataMainPart.Holes, contour);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else
            {
                mainPartScribeContoursNotTrimmed.Add(contour);
            }
        }

        private void ScribeAsSideLines(List<DstvScribeContour> mainPartScribeContoursNotTrimmed, DstvScribeContour contour,double linelength)
        {
            var modifieDstvContours = new List<DstvScribeContour>();
            var lengths = new List<double>();
            // lengths[i] is the edge arriving at point i. The wrap at i = 0 measures the closing
            // edge a second time, which does not change the maximum.
            for (var i = 0; i < contour.MarkPoint.Count; i++)
            {
                var im1 = i == 0 ? contour.MarkPoint.Count - 2 : i - 1;
                var vec = new Vector2(contour.MarkPoint[i].X - contour.MarkPoint[im1].X, contour.MarkPoint[i].Y - contour.MarkPoint[im1].Y);
                lengths.Add(vec.Length());
            }
            var maxLength = lengths.Max();

            // At the last point, i1 wraps to 0 and the edge has zero length on a closed contour,
            // so it is not picked unless every edge is that short.
            for (var i = 0; i < contour.MarkPoint.Count; i++)
            {
                var i1 = i == contour.MarkPoint.Count - 1 ? 0 : i + 1;

                var vec1 = new Vector2(contour.MarkPoint[i1].X - contour.MarkPoint[i].X, contour.MarkPoint[i1].Y - contour.MarkPoint[i].Y);
                // Every edge within TOLD3 of the longest gets two linelength-long marks, centred at a
                // quarter and at three quarters of its length. On a 200 × 100 rectangle, both 200
                // edges get marks centred 50 and 150 from their start points.
                double d = 0.25;
                if (Math.Abs(vec1.Length() - maxLength) < TOLD3)
                {
                    vec1 = new Vector2(contour.MarkPoint[i1].X - contour.MarkPoint[i].X, contour.MarkPoint[i1].Y - contour.MarkPoint[i].Y);
                    AddSideScribeOnALine(contour, i,d,vec1, linelength, modifieDstvContours);
                    d = 0.75;
                    AddSideScribeOnALine(contour, i, d, vec1, linelength, modifieDstvContours);
                }
            }



            // Only the dashes are added; the original outline is dropped.
            mainPartScribeContoursNotTrimmed.AddRange(modifieDstvContours);

        }

        /// <summary>
        /// Places one dash centred at fraction offset along the edge from point index. sideLength
        /// expresses lineLength as a fraction of the edge. On a 200 edge with lineLength 20 and
        /// offset 0.25, the centre is at 50, sideLength is 0.1, and the dash runs from 40 to 60.
        /// </summary>
        private static void AddSideScribeOnALine(DstvScribeContour contour, int index,double offset, Vector2 vec1, double lineLength, List<DstvScribeContour> modifieDstvContours)
        {
            var newContour = new DstvScribeContour(contour.TypeOfMark) { Face = contour.Face };
            var p5 = new Vector2(contour.MarkPoint[index].X + offset * vec1.X, contour.MarkPoint[index].Y + offset * vec1.Y);

            var sideLength = lineLength / vec1.Length();

            var point1 = new DstvScribePoint { X = p5.X - 0.5 * sideLength * vec1.X, Y = p5.Y - 0.5 * sideLength * vec1.Y };
            newContour.MarkPoint.Add(point1);
            var point2 = new DstvScribePoint { X = p5.X + 0.5 * sideLength * vec1.X, Y = p5.Y + 0.5 * sideLength * vec1.Y };
            newContour.MarkPoint.Add(point2);

            modifieDstvContours.Add(newContour);
        }



        /// <summary>
        /// Each shortest edge becomes a four-point polyline: a cap running back along the previous
        /// edge, the edge itself, then a cap running forward along the next edge. Each cap is
        /// limited to half its neighbouring edge so caps from both ends cannot meet. With
        /// sidelength 50 and neighbours of 300 and 60, the caps are 50 and 30.
        /// </summary>
        private void ScribeAsEndCapped(List<DstvScribeContour> mainPartScribeContoursNotTrimmed, DstvScribeContour contour, double sidelength)
        {
            var modifiedDstvContour = new List<DstvScribeContour>();
            var lengths = new List<double>();
            for (var i = 0; i < contour.MarkPoint.Count; i++)
            {
                var im1 = i == 0 ? contour.MarkPoint.Count - 2 : i - 1;
                var vec = new Vector2(contour.MarkPoint[i].X - contour.MarkPoint[im1].X, contour.MarkPoint[i].Y - contour.MarkPoint[im1].Y);
                lengths.Add(vec.Length());
            }
            var minLength = lengths.Min();

            for (var i = 0; i < contour.MarkPoint.Count; i++)
            {
                var im1 = i == 0 ? contour.MarkPoint.Count - 2 : i - 1;
                var i1 = i == contour.MarkPoint.Count - 1 ? 0 : i + 1;
                // When the edge ends at the last point, i2 jumps to 1 because that point repeats
                // point 0, so the next edge is taken from 0 to 1.
                var i2 = i1 == contour.MarkPoint.Count - 1 ? 1 : i1 + 1;

                var vec1 = new Vector2(contour.MarkPoint[i1].X - contour.MarkPoint[i].X, contour.MarkPoint[i1].Y - contour.MarkPoint[i].Y);

                if (Math.Abs(vec1.Length() - minLength) < TOLD3)
                {
                    var newContour = new DstvScribeContour(contour.TypeOfMark) { Face = contour.Face };
                    var vecm1 = new Vector2(contour.MarkPoint[i].X - contour.MarkPoint[im1].X, contour.MarkPoint[i].Y - contour.MarkPoint[im1].Y);
                    var sideLength = Math.Min(sidelength, 0.5 * vecm1.Length()) / vecm1.Length();
                    var pointEndm1 = new DstvScribePoint { X = contour.MarkPoint[i].X - sideLength * vecm1.X, Y = contour.MarkPoint[i].Y - sideLength * vecm1.Y };
                    newContour.MarkPoint.Add(pointEndm1);
                    var pointEnd = new DstvScribePoint { X = contour.MarkPoint[i].X, Y = contour.MarkPoint[i].Y };
                    newContour.MarkPoint.Add(pointEnd);
                    var pointEnd1 = new DstvScribePoint { X = contour.MarkPoint[i1].X, Y = contour.MarkPoint[i1].Y };
                    newContour.MarkPoint.Add(pointEnd1);

                    var vec2 = new Vector2(contour.MarkPoint[i2].X - contour.MarkPoint[i1].X, contour.MarkPoint[i2].Y - contour.MarkPoint[i1].Y);
                    sideLength = Math.Min(sidelength, 0.5 * vec2.Length()) / vec2.Length();
                    var pointEndp1 = new DstvScribePoint { X = contour.MarkPoint[i1].X + sideLength * vec2.X, Y = contour.MarkPoint[i1].Y + sideLength * vec2.Y };
                    newContour.MarkPoint.Add(pointEndp1);

                    modifiedDstvContour.Add(newContour);
                }
            }



            // The capped pieces replace the outline; the original contour is not added.
            mainPartScribeContoursNotTrimmed.AddRange(modifiedDstvContour);

        }



        /// <summary>
        /// Adds one zero-diameter hole on the contour's face at each point except the last, which
        /// repeats the first. A closed rectangle of five points gives four holes.
        /// </summary>
        private void ScribeAsPopMarks(IList<DstvHole> holes, DstvScribeContour contour)
        {
            for (var i = 0; i < contour.MarkPoint.Count - 1; i++)
            {
                var hole = new DstvHole
                {
                    Face = contour.Face,
                    X = contour.MarkPoint[i].X,
                    Y = contour.MarkPoint[i].Y,
                    Diameter = 0
                };
                holes.Add(hole);
            }
        }
    }
}
