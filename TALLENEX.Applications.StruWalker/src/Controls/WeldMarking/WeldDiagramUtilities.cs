using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TALLENEX.Applications.StruWalker.Controls.Welding;
using TALLENEX.Applications.StruWalker.Controls.WeldMarking.Marking;

namespace TALLENEX.Applications.StruWalker.Controls.WeldMarking
{
    /// <summary>
    /// Measuring and moving groups of strokes while a weld diagram is laid out.
    /// </summary>
    public class WeldDiagramUtilities
    {
        /// <summary>
        /// Minimum x, maximum x, minimum y and maximum y over all strokes; all 0 when there are
        /// no points, so an empty group has no width.
        /// </summary>
        public static double[] MaxMinPointsOfStrokes(List<Stroke> strokes)
        {
            List<StrokePoint> points = (strokes ?? new List<Stroke>()).SelectMany(stroke => stroke.StrokePoints).ToList();
            if (points.Count == 0)
            {
                return new double[] { 0, 0, 0, 0 };
            }
            return new double[] { points.Min(p => p.X), points.Max(p => p.X), points.Min(p => p.Y), points.Max(p => p.Y) };
        }

        /// <summary>
        /// Reflects the strokes in the x axis, so what was above the line comes below it.
        /// </summary>
        public static void Mirror(List<Stroke> strokes)
        {
            foreach (StrokePoint point in strokes.SelectMany(stroke => stroke.StrokePoints))
            {
                point.Y = -point.Y;
                point.Radius = -point.Radius;
            }
        }

        public static void Translate(List<Stroke> strokes, double x, double y)
        {
            foreach (StrokePoint point in strokes.SelectMany(stroke => stroke.StrokePoints))
            {
                point.X += x;
                point.Y += y;
            }
        }

        /// <summary>
        /// The larger of the two widths.
        /// </summary>
        public static double GetMaxSymbolLength(double[] minMax1, double[] minMax2)
        {
            return Math.Max(minMax1[1] - minMax1[0], minMax2[1] - minMax2[0]);
        }

        /// <summary>
        /// The letter written before a fillet weld's size: a for a throat size, z for a leg size.
        /// </summary>
        public static string GetSizeDefinitionLabelForFilletWeld(Weld.WeldSizeDefinitionEnum sizeDefinition)
        {
            return sizeDefinition == Weld.WeldSizeDefinitionEnum.Throat ? "a" : "z";
        }

        public void GetWidthAndHeightOfStrokes(List<Stroke> strokes, out double width, out double height)
        {
            double[] minMax = MaxMinPointsOfStrokes(strokes);
            width = minMax[1] - minMax[0];
            height = minMax[3] - minMax[2];
        }
    }
}
