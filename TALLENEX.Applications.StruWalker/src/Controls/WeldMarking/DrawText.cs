/*
 * Wraps a Mark as a weld symbol type, positions it relative to a given point and converts it to
 * strokes. One Draw overload places the mark above or below the point according to the path side.
 * The other places it beside the point: to the left for a left tail, otherwise to the right. Both
 * move the stored Mark with Translate before converting it.
 */
using TALLENEX.Applications.StruWalker.Controls.WeldMarking.Marking;
using TALLENEX.Applications.StruWalker.Controls.WeldMarking.WeldSymbols;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace TALLENEX.Applications.StruWalker.Controls.WeldMarking
{
    internal class DrawText : IWeldSymbolType
    {
        private readonly Mark mark;
        internal DrawText(Mark mark)
        {
            this.mark = mark;
        }

        public List<Stroke> Draw(PathSide pathSide, XDirection xAxisDirection, LeaderPointPlacement placement, PointF weldSizePosition)
        {
            // weld size text
            var strokes = new List<Stroke>();
            // 2.0 is the vertical gap between the point and the mark that YPostion keeps.
            double y = YPostion(pathSide, weldSizePosition, mark, 2.0f);
            double x = weldSizePosition.X;

            mark.Translate(x, y);
            strokes.AddRange(mark.ConvertMarkToStrokes());
            return strokes;
        }

        public List<Stroke> Draw(PointF weldSizePosition, bool bTailLeft, double offset = 2.0f)
        {
            // weld size text
            var strokes = new List<Stroke>();

            double x;
            if (bTailLeft)
            {
                // Left tail: the x value is the point minus the mark's width minus the offset,
                // e.g. X 50, width 20 and offset 2 give x = 28.
                x = RightJustified(weldSizePosition, mark) - offset;
            }
            else
            {
                // Otherwise the x value is the offset to the right of the point, with no width
                // involved.
                x = weldSizePosition.X + offset;
            }
            double y = weldSizePosition.Y;
            mark.Translate(x, y);
            strokes.AddRange(mark.ConvertMarkToStrokes());
            return strokes;
        }

        private static double RightJustified(PointF weldSizePosition, Mark mark)
        {
            double[] minMax = mark.MinMaxOfMark();
            double width = minMax[1] - minMax[0];
            return weldSizePosition.X - width;
        }

        private static double CentredVertically(PointF weldSizePosition, Mark mark)
        {
            double[] minMax = mark.MinMaxOfMark();
            double height = minMax[1] - minMax[0];
            double y = 0.5 * height;
            return y;
        }

        /// <summary>
        /// Above: the mark's lowest point lands TEXTFROMBASELINEOFFSET above the position. Below:
        /// the mark's highest point lands TEXTFROMBASELINEOFFSET below the position.
        /// </summary>
        private static double YPostion(PathSide pathSide, PointF weldSizePosition, Mark mark, double TEXTFROMBASELINEOFFSET)
        {
            double[] minMax = mark.MinMaxOfMark();
            double height = minMax[3] - minMax[2];
            // For example, Y 10, offset 2, mark minY -1 and maxY 4 (height 5): Above gives 10 + 2
            // + 1 = 13, Below gives 10 - 2 - 5 + 1 = 4.
            double y;
            if (pathSide == PathSide.Above)
            {
                y = weldSizePosition.Y + TEXTFROMBASELINEOFFSET - minMax[2];
            }
            else
            {
                y = weldSizePosition.Y - (TEXTFROMBASELINEOFFSET) - height - minMax[2];
            }
            return y;
        }

        public PointF PositionOfSymbol(PathSide side, PointF position)
        {
            // Always throws NotSupportedException for this type.
            throw new NotSupportedException();
        }
        /// <summary>
        /// Returns maxY for Above and minY for any other side, read from the mark's current
        /// extents.
        /// </summary>
        internal double NextYValue(PathSide side)
        {
            double[] minMax = mark.MinMaxOfMark();
            if (side == PathSide.Above)
            {
                return minMax[3];
            }
            return minMax[2];
        }
    }
}
