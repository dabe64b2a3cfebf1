using System.Collections.Generic;
using System.Linq;

namespace TALLENEX.Applications.StruWalker.Controls.WeldMarking.Marking
{
    /// <summary>
    /// A piece of text drawn as strokes.
    /// </summary>
    public class Mark
    {
        private readonly List<Stroke> mStrokes;

        public Mark(List<Stroke> strokes)
        {
            mStrokes = strokes;
        }

        public void Translate(double x, double y)
        {
            foreach (StrokePoint point in mStrokes.SelectMany(stroke => stroke.StrokePoints))
            {
                point.X += x;
                point.Y += y;
            }
        }

        /// <summary>
        /// Reflects the text in the x axis.
        /// </summary>
        public void MirrorY()
        {
            foreach (StrokePoint point in mStrokes.SelectMany(stroke => stroke.StrokePoints))
            {
                point.Y = -point.Y;
                point.Radius = -point.Radius;
            }
        }

        /// <summary>
        /// Reflects the text in the y axis.
        /// </summary>
        public void MirrorX()
        {
            foreach (StrokePoint point in mStrokes.SelectMany(stroke => stroke.StrokePoints))
            {
                point.X = -point.X;
                point.Radius = -point.Radius;
            }
        }

        /// <summary>
        /// Minimum x, maximum x, minimum y and maximum y of all strokes; all 0 for no text.
        /// </summary>
        public double[] MinMaxOfMark()
        {
            List<StrokePoint> points = mStrokes.SelectMany(stroke => stroke.StrokePoints).ToList();
            if (points.Count == 0)
            {
                return new double[] { 0, 0, 0, 0 };
            }
            return new double[] { points.Min(p => p.X), points.Max(p => p.X), points.Min(p => p.Y), points.Max(p => p.Y) };
        }

        public List<Stroke> ConvertMarkToStrokes()
        {
            return mStrokes;
        }
    }
}
