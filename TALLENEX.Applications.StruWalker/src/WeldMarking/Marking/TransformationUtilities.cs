using TALLENEX.Applications.StruWalker.Controls.WeldMarking;
using TALLENEX.Applications.StruWalker.Controls.WeldMarking.Marking;
using System;
using System.Collections.Generic;

namespace TALLENEX.Applications.StruWalker.Controls.WeldMarking.Marking
{
    static class TransformationUtilities
    {
        /// <summary>
        /// Scale along x and y
        /// </summary>
        /// <param name="Strokes">List of strokes to be scaled</param>
        /// <param name="xScaleFactor">Scale factor for scaling along x-direction</param>
        /// <param name="yScaleFactor">Scale factor for scaling along y-direction</param>
        /// <param name="origin">Origin (moving position)</param>
        internal static void Scale(List<Stroke> Strokes, double xScaleFactor, double yScaleFactor, PointF origin)
        {
            foreach (Stroke stroke in Strokes)
            {
                foreach (StrokePoint point in stroke.StrokePoints)
                {
                    // Points are changed in place, and each offset from origin is multiplied, so
                    // origin stays fixed. Origin (10,10), point (12,14) and factors 2 and 0.5 give
                    // (14,12). A factor of 0 collapses every point onto origin.
                    point.X = xScaleFactor * (point.X - origin.X) + origin.X;
                    point.Y = yScaleFactor * (point.Y - origin.Y) + origin.Y;
                }
            }
        }

        /// <summary>
        /// Scale along both x and y
        /// </summary>
        /// <param name="Strokes">List of strokes to be scaled</param>
        /// <param name="scaleFactor">Scale factor for scaling along both directions</param>
        /// <param name="origin">Origin (moving position)</param>
        internal static void Scale(List<Stroke> Strokes, double scaleFactor, PointF origin)
        {
            Scale(Strokes, scaleFactor, scaleFactor, origin);
        }

        /// <summary>
        /// Rotate strokes by a given rotation
        /// </summary>
        /// <param name="Strokes">List of strokes to be rotated</param>
        /// <param name="rotationPoint">Point to rotate the strokes around</param>
        /// <param name="rotation">Rotation angle</param>
        internal static void Rotate(List<Stroke> Strokes, PointF rotationPoint, double rotation)
        {
            var angleRad = MathUtility.DegreesToRadians(rotation);
            // Built once for all points; maps an offset (x, y) to (cos·x + sin·y, −sin·x + cos·y).
            var rotationMatrix = new double[2, 2]
            {
                        { Math.Cos(angleRad), Math.Sin(angleRad) },
                        { -Math.Sin(angleRad), Math.Cos(angleRad) }
            };

            foreach (Stroke stroke in Strokes)
            {
                foreach (StrokePoint point in stroke.StrokePoints)
                {
                    // Offsets are taken from rotationPoint and added back afterwards, so that
                    // point stays fixed.
                    PointF newPoint = new PointF { X = point.X - rotationPoint.X, Y = point.Y - rotationPoint.Y };
                    // Results go into a separate point so the Y formula still reads the unrotated
                    // X. With cos 0 and sin 1, offset (1,0) becomes (0,-1).
                    PointF newPointSave = new PointF { X = rotationMatrix[0, 0] * newPoint.X + rotationMatrix[0, 1] * newPoint.Y, Y = rotationMatrix[1, 0] * newPoint.X + rotationMatrix[1, 1] * newPoint.Y };

                    point.X = newPointSave.X + rotationPoint.X;
                    point.Y = newPointSave.Y + rotationPoint.Y;
                }
            }
        }

        /// <summary>
        /// Translate strokes
        /// </summary>
        /// <param name="Strokes">Strokes to be translated</param>
        /// <param name="translationPoint">Translation point</param>
        internal static void Translate(List<Stroke> Strokes, PointF translationPoint)
        {
            foreach (Stroke stroke in Strokes)
            {
                foreach (StrokePoint point in stroke.StrokePoints)
                {
                    // translationPoint is an offset added to every point, not a target position.
                    point.X = point.X + translationPoint.X;
                    point.Y = point.Y + translationPoint.Y;
                }
            }
        }
    }
}
