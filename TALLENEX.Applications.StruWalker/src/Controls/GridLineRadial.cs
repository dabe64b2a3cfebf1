/*
 * Draws one labelled grid line as a circular arc about an origin, with an optional text label
 * where the line meets the camera's view. Draw is the entry point. It sets every point's Z to the
 * given level and draws the arc under the pushed transform, using DrawRadialLine3d and
 * GetCirlceVertex. It then clips the straight chord from start to end against four view-frustum
 * planes to choose the label's place and alignment. Start and end only set the arc's angles, while
 * the radius sets its size.
 */
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;
using System;

namespace TALLENEX.Applications.StruWalker.Controls
{
    [Serializable]
    public struct GridLineRadial
    {
        private string mLabel;
        private Vector3 mStartPosition;
        private Vector3 mEndPosition;
        private double mRadius;
        private double mAngle;
        private Vector3 mOrigin;

        /// <summary>
        /// Nothing here checks that start and end lie at the given radius from origin.
        /// </summary>
        public GridLineRadial(string lineLabel, Vector3 startPosition, Vector3 endPosition, double radius, double angle,
            Vector3 origin)
        {
            mLabel = lineLabel;
            mStartPosition = startPosition;
            mEndPosition = endPosition;
            mOrigin = origin;
            mRadius = radius;
            mAngle = angle;
        }
        public Vector3 Start
        {
            get { return mStartPosition; }
            set { mStartPosition = value; }
        }

        public Vector3 End
        {
            get { return mEndPosition; }
            set { mEndPosition = value; }
        }

        public string Label
        {
            get { return mLabel; }
            set { mLabel = value; }
        }

        public Vector3 Origin
        {
            get { return mOrigin; }
            set { mOrigin = value; }
        }


        public double Radius
        {
            get { return mRadius; }
            set { mRadius = value; }
        }

        public double Angle
        {
            get { return mAngle; }
            set { mAngle = value; }
        }

        /// <summary>
        /// The parameters shadow the properties of the same names, so the method draws only what it
        /// is passed, not the stored values.
        /// </summary>
        public void DrawRadialLine3d(Vector3 Start, Vector3 End, double Radius, Vector3 Origin)
        {
            //The centre point becomes the origin of the circle
            var aStartAngle = Math.Atan2(Start.Y - Origin.Y, Start.X - Origin.X) * 180 / Math.PI;
            var aEndAngle = Math.Atan2(End.Y - Origin.Y, End.X - Origin.X) * 180 / Math.PI;
            // Atan2 gives angles from -180 to 180. When End's angle is not greater, 360 is added:
            // Start at 90° and End at 0° gives a 270° sweep, and equal angles give a whole circle.
            if (aEndAngle <= aStartAngle)
                aEndAngle += 360.0;
            var aStepAngle = 0.1f;
            // The arc runs anticlockwise from the angle of Start towards that of End in 0.1° steps,
            // about 900 segments for a quarter circle. The loop stops before reaching End's angle,
            // so the last vertex lies just short of it.
            var p1 = GetCirlceVertex(Radius, aStartAngle, Origin);

            double angle = aStartAngle + aStepAngle;
            Vector3 v1;
            while (angle < (aEndAngle))
            {
                v1 = p1;
                p1 = GetCirlceVertex(Radius, angle, Origin);
                Render.Impl.DrawLine3d(v1, p1);
                angle = angle + aStepAngle;
            }
        }
        /// <summary>
        /// Converts the degree angle to radians and returns the point on the circle in the plane Z
        /// = Origin.Z. For Radius 10, Angle 90 and Origin (1,2,3) it gives about (1,12,3).
        /// </summary>
        private Vector3 GetCirlceVertex(double Radius, double Angle, Vector3 Origin)
        {
            var x = Radius * Math.Cos(Angle * Math.PI / 180) + Origin.X;
            var y = Radius * Math.Sin(Angle * Math.PI / 180) + Origin.Y;
            var z = Origin.Z;
            return new Vector3(x, y, z);
        }
        public void Draw(Matrix4 transform, double level, bool drawText = true)
        {
            // The transform applies only until the PopMatrix at the end, so it does not carry into
            // later drawing.
            Render.Impl.PushMatrix();
            Render.Impl.MultMatrix(transform);

            // level replaces the Z of start, end and origin, so the stored Z values play no part
            // in what is drawn.
            var newStart = mStartPosition;
            var newEnd = mEndPosition;
            newStart.Z = level;
            newEnd.Z = level;

            var newOrigin = mOrigin;
            newOrigin.Z = level;
            DrawRadialLine3d(newStart, newEnd, Radius, newOrigin);

            if (drawText)
            {
                
                // The label is placed along the straight chord from start to end, not along the
                // arc. Direction is scaled to unit length, and l keeps the chord length.
                Ray ray;
                ray.Position = newStart;
                ray.Direction = newEnd - newStart;

                double l = ray.Direction.Length();
                ray.Direction /= l;

                int maxIndex = -1;
                Camera camera = Render.Impl.Camera;
                Frustum viewFrustum = camera.ViewFrustum;
                double min = double.PositiveInfinity;
                double max = double.NegativeInfinity;
                // Only frustum planes 2 to 5 are tested. Hits where Direction % Normal is positive
                // raise max, the farthest such hit along the ray, and maxIndex records that plane.
                // All other hits lower min, the nearest.
                for (int i = 2; i < 6; i++)
                {
                    Vector3 p;
                    double d;
                    Plane plane = viewFrustum[i];
                    bool intersects = plane.GetIntersection(ray, out p, out d);
                    if (!intersects)
                    {
                        continue;
                    }
                    if (ray.Direction % plane.Normal > 0.0)
                    {
                        if (d > max)
                        {
                            max = d;
                            maxIndex = i;
                        }
                    }
                    else
                    {
                        if (d < min)
                        {
                            min = d;
                        }
                    }
                }

                // The label goes at max if a positive hit lies past delta, otherwise slightly
                // before start. With l = 1000, delta is -20, so with no positive hit the label
                // sits 20 units behind start. It is drawn only if that distance is short of both l
                // and min.
                var delta = -0.02 * l;
                var distance = Math.Max(max, delta);
                if (distance < Math.Min(l, min))
                {
                    Vector3 watcherToTextPos = ray.GetPosition(distance);
                    Vector3 offsetVec = Vector3.Zero;
                    
                    var alignmentH = FontManager.HorizontalAlignment.Centre;
                    var alignmentV = FontManager.VerticalAlignment.Centre;
                    // Here the label sits on a frustum plane. It is pushed 500 units along the
                    // normalized Forward * Direction, flipped by the camera Up or Right sign test
                    // for that plane. Its alignment follows the plane index: 2 right, 3 left, 4
                    // top, 5 bottom.
                    if (max > delta)
                    {
                        Vector3 nn = camera.Forward * ray.Direction;
                        nn.Normalize();
                        offsetVec = nn * 500;
                        if (maxIndex == 2 && camera.Up % ray.Direction < 0.0 ||
                            maxIndex == 3 && camera.Up % ray.Direction > 0.0 ||
                            maxIndex == 4 && camera.Right % ray.Direction < 0.0 ||
                            maxIndex == 5 && camera.Right % ray.Direction > 0.0)
                        {
                            offsetVec *= -1;
                        }
                        if (maxIndex == 2)
                        {
                            alignmentH = FontManager.HorizontalAlignment.Right;
                        }
                        if (maxIndex == 3)
                        {
                            alignmentH = FontManager.HorizontalAlignment.Left;
                        }
                        if (maxIndex == 4)
                        {
                            alignmentV = FontManager.VerticalAlignment.Top;
                        }
                        if (maxIndex == 5)
                        {
                            alignmentV = FontManager.VerticalAlignment.Bottom;
                        }

                    }


                    var textPos = watcherToTextPos + offsetVec;
                    Render.Impl.DrawText(textPos, mLabel, Render.TextType.Regular, alignmentH, alignmentV);
                }


            }
            Render.Impl.PopMatrix();
        }
    }
}
