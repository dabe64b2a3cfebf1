using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TALLENEX.Applications.StruWalker.Controls.Welding;
using TALLENEX.Applications.StruWalker.Controls.WeldMarking.Marking;
using TALLENEX.Shared.Utility;

namespace TALLENEX.Applications.StruWalker.Controls.WeldMarking.WeldSymbols
{
    /// <summary>
    /// Something drawn on one side of a weld diagram's reference line.
    /// </summary>
    internal interface IWeldSymbolType
    {
        List<Stroke> Draw(PathSide pathSide, XDirection xAxisDirection, LeaderPointPlacement placement, PointF position);

        PointF PositionOfSymbol(PathSide side, PointF position);
    }

    internal static class WeldDrawingSymbolsHelper
    {
        /// <summary>
        /// +1 when the diagram runs to the right, -1 when it runs to the left.
        /// </summary>
        internal static double GetXAxisDirection(XDirection direction)
        {
            return direction == XDirection.Right ? 1.0 : -1.0;
        }

        /// <summary>
        /// The direction away from the reference line on the given side: up for the above side
        /// of a diagram below its arrow tip. Diagrams above their tip are drawn upside down.
        /// </summary>
        internal static double GetYAxisDirection(LeaderPointPlacement placement, PathSide side)
        {
            double direction = side == PathSide.Above ? 1.0 : -1.0;
            if (placement == LeaderPointPlacement.TopLeft || placement == LeaderPointPlacement.TopRight)
            {
                direction = -direction;
            }
            return direction;
        }

        /// <summary>
        /// A length as the drawing shows it: millimetres without needless decimals, or feet and
        /// inches.
        /// </summary>
        internal static string GetLengthInWorkingUnits(Length length, UnitsOfMeasurement units, int imperialPrecision)
        {
            if (units == UnitsOfMeasurement.Metric)
            {
                string text = length.Millimeters.ToString(CultureInfo.CurrentCulture);
                RoundStringToDecimalPlaces(ref text);
                return text;
            }
            return length.ToString(units, imperialPrecision);
        }

        /// <summary>
        /// Rounds a number held as text to the number of decimal places the settings ask for,
        /// dropping trailing zeros. Text that is not a number is left alone.
        /// </summary>
        internal static void RoundStringToDecimalPlaces(ref string text)
        {
            double value;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
            {
                int places = Math.Max(0, Core.Properties.StruWalkerSettings.Default.NumberOfDecimalPlacesInWeldMark);
                text = Math.Round(value, places).ToString("0." + new string('#', places), CultureInfo.CurrentCulture);
            }
        }
    }

    /// <summary>
    /// A symbol held as polylines, y up from the reference line and x along it, that is turned
    /// to the side and direction it is drawn on.
    /// </summary>
    internal class PolylineSymbol : IWeldSymbolType
    {
        /// <summary>
        /// Each polyline is "x,y x,y ..."; a third value on a point is the radius of the arc to
        /// the next point.
        /// </summary>
        private readonly string[] mPolylines;

        internal PolylineSymbol(params string[] polylines)
        {
            mPolylines = polylines;
        }

        public List<Stroke> Draw(PathSide pathSide, XDirection xAxisDirection, LeaderPointPlacement placement, PointF position)
        {
            double xDirection = WeldDrawingSymbolsHelper.GetXAxisDirection(xAxisDirection);
            double yDirection = WeldDrawingSymbolsHelper.GetYAxisDirection(placement, pathSide);
            var strokes = new List<Stroke>();
            foreach (string polyline in mPolylines)
            {
                var stroke = new Stroke();
                foreach (string pointText in polyline.Split(' '))
                {
                    double[] values = pointText.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                    double radius = values.Length > 2 ? values[2] * xDirection * yDirection : 0.0;
                    stroke.StrokePoints.Add(new StrokePoint(position.X + xDirection * values[0], position.Y + yDirection * values[1], radius));
                }
                strokes.Add(stroke);
            }
            return strokes;
        }

        public PointF PositionOfSymbol(PathSide side, PointF position)
        {
            return position;
        }
    }

    internal static class WeldTypeSymbolDescisionMaker
    {
        /// <summary>
        /// The symbol of a path's weld type, or null for a type without one. Simplified marking
        /// draws every groove as a plain V or bevel.
        /// </summary>
        internal static IWeldSymbolType WeldTypeDecisionMaker(WeldPath path, bool simplifyMarking)
        {
            Weld.WeldTypeEnum type = path.WeldType;
            if (simplifyMarking)
            {
                switch (type)
                {
                    case Weld.WeldTypeEnum.VGrooveWithBroadRootFace:
                    case Weld.WeldTypeEnum.UGroove:
                    case Weld.WeldTypeEnum.FlareVGroove:
                    case Weld.WeldTypeEnum.SteepFlankedVGroove:
                        type = Weld.WeldTypeEnum.VGroove;
                        break;
                    case Weld.WeldTypeEnum.BevelGrooveWithBroadRootFace:
                    case Weld.WeldTypeEnum.JGroove:
                    case Weld.WeldTypeEnum.FlareBevelGroove:
                    case Weld.WeldTypeEnum.SteepFlankedBevelGroove:
                        type = Weld.WeldTypeEnum.BevelGroove;
                        break;
                }
            }

            switch (type)
            {
                case Weld.WeldTypeEnum.Fillet:
                    return new PolylineSymbol("0,0 0,8 8,0 0,0");
                case Weld.WeldTypeEnum.SquareGroove:
                    return new PolylineSymbol("0,0 0,8", "4,0 4,8");
                case Weld.WeldTypeEnum.VGroove:
                    return new PolylineSymbol("0,8 4,0 8,8");
                case Weld.WeldTypeEnum.VGrooveWithBroadRootFace:
                    return new PolylineSymbol("0,8 4,3 8,8", "4,0 4,3");
                case Weld.WeldTypeEnum.SteepFlankedVGroove:
                    return new PolylineSymbol("1,8 3,0 5,0 7,8");
                case Weld.WeldTypeEnum.BevelGroove:
                    return new PolylineSymbol("0,8 0,0 6,8");
                case Weld.WeldTypeEnum.BevelGrooveWithBroadRootFace:
                    return new PolylineSymbol("0,0 0,8", "0,3 6,8");
                case Weld.WeldTypeEnum.SteepFlankedBevelGroove:
                    return new PolylineSymbol("0,8 0,0 2,0 4,8");
                case Weld.WeldTypeEnum.UGroove:
                    return new PolylineSymbol("4,0 4,3", "0,8 2,3,-2 6,3 8,8");
                case Weld.WeldTypeEnum.JGroove:
                    return new PolylineSymbol("0,0 0,8", "0,3 3,3,-3 6,8");
                case Weld.WeldTypeEnum.FlareVGroove:
                    return new PolylineSymbol("0,8 3,0,8", "5,0 8,8,8");
                case Weld.WeldTypeEnum.FlareBevelGroove:
                    return new PolylineSymbol("0,0 0,8", "3,0 6,8,8");
                case Weld.WeldTypeEnum.Edge:
                    return new PolylineSymbol("0,0 0,6 4,6 4,0", "2,6 2,8");
                case Weld.WeldTypeEnum.FlangeEdge:
                    return new PolylineSymbol("0,0 2,4,3 2,8", "6,0 4,4,-3 4,8");
                case Weld.WeldTypeEnum.FlangeCorner:
                    return new PolylineSymbol("0,0 0,8", "5,0 3,4,-3 3,8");
                case Weld.WeldTypeEnum.Backing:
                    return new PolylineSymbol("0,0 8,0,4");
                case Weld.WeldTypeEnum.MeltThrough:
                    return new PolylineSymbol("0,0 8,0,4 0,0");
                case Weld.WeldTypeEnum.Plug:
                case Weld.WeldTypeEnum.Slot:
                    return new PolylineSymbol("0,0 0,5 8,5 8,0");
                case Weld.WeldTypeEnum.Spot:
                    return new PolylineSymbol("0,4 8,4,4 0,4,4");
                case Weld.WeldTypeEnum.Seam:
                    return new PolylineSymbol("0,4 8,4,4 0,4,4", "-2,2 10,2", "-2,6 10,6");
                case Weld.WeldTypeEnum.Surfacing:
                    return new PolylineSymbol("0,0 4,0,-2 8,0,-2");
                case Weld.WeldTypeEnum.Fold:
                    return new PolylineSymbol("0,0 4,8 8,0");
                case Weld.WeldTypeEnum.Inclined:
                    return new PolylineSymbol("0,0 8,8");
                case Weld.WeldTypeEnum.PartialPenetrationBevelGroovePlusFillet:
                    return new PolylineSymbol("0,8 0,0 6,8", "0,0 0,-8 8,0");
                case Weld.WeldTypeEnum.PartialPenetrationSquareGroovePlusFillet:
                    return new PolylineSymbol("0,0 0,8", "4,0 4,8", "0,0 0,-8 8,0");
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// The shape of the weld face drawn over the symbol: flush, convex or concave.
    /// </summary>
    internal class ContourSymbol : IWeldSymbolType
    {
        private readonly Weld.WeldContourEnum mContour;
        private readonly PointF mPosition;
        private readonly double mOffset;

        internal ContourSymbol(Weld.WeldContourEnum contour, PointF position, double offset)
        {
            mContour = contour;
            mPosition = position;
            mOffset = offset;
        }

        public List<Stroke> Draw(PathSide pathSide, XDirection xAxisDirection, LeaderPointPlacement placement, PointF position)
        {
            string line;
            switch (mContour)
            {
                case Weld.WeldContourEnum.Convex:
                    line = "0,0,5 8,0";
                    break;
                case Weld.WeldContourEnum.Concave:
                    line = "0,0,-5 8,0";
                    break;
                default:
                    line = "0,0 8,0";
                    break;
            }
            return new PolylineSymbol(line).Draw(pathSide, xAxisDirection, placement, new PointF(position.X + mOffset, position.Y));
        }

        public PointF PositionOfSymbol(PathSide side, PointF position)
        {
            return mPosition;
        }
    }

    /// <summary>
    /// The sign that the stitches on the two sides of the line are staggered.
    /// </summary>
    internal class DrawStaggeredSymbol : IWeldSymbolType
    {
        public List<Stroke> Draw(PathSide pathSide, XDirection xAxisDirection, LeaderPointPlacement placement, PointF position)
        {
            return new PolylineSymbol("0,8 6,8 0,0 6,0").Draw(pathSide, xAxisDirection, placement, position);
        }

        public PointF PositionOfSymbol(PathSide side, PointF position)
        {
            return position;
        }
    }
}

namespace TALLENEX.Applications.StruWalker.Controls.WeldMarking.SupplementarySymbols
{
    using TALLENEX.Applications.StruWalker.Controls.WeldMarking.WeldSymbols;

    /// <summary>
    /// The sign that the weld's toes are blended smoothly into the parts.
    /// </summary>
    internal class DrawBlendedToes : IWeldSymbolType
    {
        public List<Stroke> Draw(PathSide pathSide, XDirection xAxisDirection, LeaderPointPlacement placement, PointF position)
        {
            return new PolylineSymbol("0,0 4,0,-2 8,0,-2").Draw(pathSide, xAxisDirection, placement, position);
        }

        public PointF PositionOfSymbol(PathSide side, PointF position)
        {
            return position;
        }
    }
}
