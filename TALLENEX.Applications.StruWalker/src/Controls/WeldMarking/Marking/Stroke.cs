using System;
using System.Collections.Generic;
using System.Linq;

namespace TALLENEX.Applications.StruWalker.Controls.WeldMarking.Marking
{
    /// <summary>
    /// A position on a marking drawing.
    /// </summary>
    public struct PointF
    {
        public PointF(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    /// <summary>
    /// A point of a stroke. Its radius describes the arc to the next point: 0 is straight, the
    /// sign gives the sense, as in the NC data.
    /// </summary>
    public class StrokePoint
    {
        public StrokePoint(double x, double y, double radius)
        {
            X = x;
            Y = y;
            Radius = radius;
        }

        public StrokePoint(PointF point, double radius)
            : this(point.X, point.Y, radius)
        {
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Radius { get; set; }
    }

    /// <summary>
    /// One pen-down line of a marking drawing: the points are joined in order.
    /// </summary>
    public class Stroke
    {
        public List<StrokePoint> StrokePoints { get; private set; } = new List<StrokePoint>();

        public double Width
        {
            get
            {
                double[] minMax = MinMaxOfMark();
                return minMax[1] - minMax[0];
            }
        }

        public double Height
        {
            get
            {
                double[] minMax = MinMaxOfMark();
                return minMax[3] - minMax[2];
            }
        }

        /// <summary>
        /// Minimum x, maximum x, minimum y and maximum y of the points; all 0 for an empty stroke.
        /// An arc is taken by its end points.
        /// </summary>
        public double[] MinMaxOfMark()
        {
            if (StrokePoints.Count == 0)
            {
                return new double[] { 0, 0, 0, 0 };
            }
            return new double[]
            {
                StrokePoints.Min(p => p.X),
                StrokePoints.Max(p => p.X),
                StrokePoints.Min(p => p.Y),
                StrokePoints.Max(p => p.Y)
            };
        }

        /// <summary>
        /// Turns every point by angle radians anticlockwise about centre.
        /// </summary>
        public void TransformAboutAPoint(double angle, PointF centre)
        {
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            foreach (StrokePoint point in StrokePoints)
            {
                double dx = point.X - centre.X;
                double dy = point.Y - centre.Y;
                point.X = centre.X + cos * dx - sin * dy;
                point.Y = centre.Y + sin * dx + cos * dy;
            }
        }
    }
}
