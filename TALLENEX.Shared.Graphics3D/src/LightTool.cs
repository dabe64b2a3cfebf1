/*
 * Lets the user move and aim the current light in the 3D view by dragging handles, with behaviour
 * chosen by light type. Point lights get three straight arrows along the world axes for moving.
 * Spot lights get two curved arrows for turning about their own X and Y, plus a straight arrow for
 * sliding along their direction. Directional lights get one arrow whose drag changes yaw and
 * pitch. StoreLightOriginalSettings snapshots the light when it is assigned and at each
 * mouse-down, the pick pass records which handle was hit, and each drag applies an offset to that
 * snapshot before raising LightMoved and repainting.
 */
namespace TALLENEX.Shared.Graphics3D
{
    using TALLENEX.Shared.Geometry;
    using TALLENEX.Shared.Utility;
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public class LightTool : UserTool
    {
        /// <summary>
        /// Handle name from the last pick; -1 means no handle, and dragging is then ignored.
        /// </summary>
        private int mSelectedAxis;
        private bool mMouseDown;
        private Point mMouseDownPoint;
        private Vector3 mPickPosition;
        private Vector3 mOriginalPosition;
        private Vector3 mOriginalDirection;
        /// <summary>
        /// Yaw and pitch snapshot, filled only for directional lights.
        /// </summary>
        private double mOriginalYaw;
        private double mOriginalPitch;
        private Light mLight;
        private Geometry.Box mModelBoundingBox;
        /// <summary>
        /// Rotation carrying +Z onto the light direction at mouse-down. mCurrentRotation follows it
        /// during a spot drag and orients the spot handles.
        /// </summary>
        private Quaternion mOriginalRotation;
        private Quaternion mCurrentRotation;

        public LightTool(View3DControl control)
            : base(control)
        {
            mSelectedAxis = -1;
            LoadCursor("Cursors.Selection.cur");
        }

        public View3DControl View3DControl
        {
            get { return mControl; }
        }

        public Light CurrentLight
        {
            get { return mLight; }
            set
            {
                // Assigning a light snapshots it at once, so handles drawn before the first press
                // already use its orientation.
                mLight = value;
                StoreLightOriginalSettings();
            }
        }

        public Geometry.Box ModelBoundingBox
        {
            get { return mModelBoundingBox; }
            set { mModelBoundingBox = value; }
        }

        public event System.EventHandler LightMoved;

        public override bool OnMouseDown(MouseEventArgs e)
        {
            Point point = e.Location;
            point.Y = mControl.ClientRectangle.Height - point.Y;

            mControl.CustomPick(new Vector2(point.X, point.Y), new Vector2(1.0, 1.0), new PickDrawEventHandler(Custom_PickDrawEvent), new PickResultEventHandler(Custom_PickResultEvent));
            mMouseDown = true;
            mMouseDownPoint = point;

            // Re-snapshots on every press, so each drag starts from where the previous drag left
            // the light.
            StoreLightOriginalSettings();

            return false;
        }

        public void StoreLightOriginalSettings()
        {
            if (mLight != null)
            {
                // Each case copies the values its type's drag handler starts from; a type without
                // a case leaves the snapshot as it was.
                switch (mLight.Type)
                {
                    case Light.LightType.Point:
                        PointLight pointLight = (PointLight)mLight;
                        mOriginalPosition = new Vector3(pointLight.Position.X, pointLight.Position.Y, pointLight.Position.Z);
                        mOriginalRotation = mCurrentRotation = Vector3.ZAxis.GetRotationTo(mOriginalDirection);
                        break;
                    case Light.LightType.Directional:
                        DirectionalLight direcLight = (DirectionalLight)mLight;
                        mOriginalDirection = new Vector3(direcLight.Direction.X, direcLight.Direction.Y, direcLight.Direction.Z);
                        mOriginalYaw = direcLight.Yaw;
                        mOriginalPitch = direcLight.Pitch;
                        // GetRotationTo gives the rotation from +Z to the direction, and
                        // SpotLightDrag reverses this by carrying +Z through the rotation.
                        mOriginalRotation = mCurrentRotation = Vector3.ZAxis.GetRotationTo(mOriginalDirection);
                        break;
                    case Light.LightType.Spot:
                        SpotLight spotLight = (SpotLight)mLight;
                        mOriginalPosition = new Vector3(spotLight.Position.X, spotLight.Position.Y, spotLight.Position.Z);
                        mOriginalDirection = new Vector3(spotLight.Direction.X, spotLight.Direction.Y, spotLight.Direction.Z);
                        mOriginalRotation = mCurrentRotation = Vector3.ZAxis.GetRotationTo(mOriginalDirection);
                        break;
                }
            }
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            if (mMouseDown && mSelectedAxis != -1)
            {
                Point newPoint = e.Location;
                newPoint.Y = mControl.ClientRectangle.Height - newPoint.Y;

                if (e.Button == MouseButtons.Left)
                {
                    // mLight must be set here, because a handle can only have been hit if handles
                    // were drawn for a light.
                    switch (mLight.Type)
                    {
                        case Light.LightType.Point:
                            PointLightDrag(newPoint);
                            break;
                        case Light.LightType.Spot:
                            SpotLightDrag(newPoint);
                            break;
                        case Light.LightType.Directional:
                            DirectionalLightDrag(newPoint);
                            break;
                        default:
                            break;
                    }
                }

                // LightMoved fires on any move while a handle is held, before the repaint is
                // requested.
                if (LightMoved != null)
                    LightMoved(this, new System.EventArgs());
                mControl.Invalidate();
            }

            // Base handling runs for every move, whether dragging or not.
            base.OnMouseMove(e);
        }

        public override void OnMouseUp(MouseEventArgs e)
        {
            mMouseDown = false;
        }

        public override bool AllowViewChange()
        {
            return true;
        }

        public override void DrawAfter(View3DControl view3DControl)
        {
            if (mLight != null)
            {
                // Saves and restores the lighting flag, so drawing shaded handles doesn't change
                // the lighting state seen by later drawing.
                bool wasLighting = Render.Impl.IsLightingEnabled();
                Render.Impl.SetLightingEnabled(true);
                DrawLight(view3DControl);
                DrawArrows();
                Render.Impl.SetLightingEnabled(wasLighting);
            }
        }

        private void DrawLight(View3DControl view3DControl)
        {
            Color color = mLight.DiffuseColor;
            // Marker size is one thirtieth of the bounding box diagonal; a diagonal of 60 gives a
            // sphere radius of 2 and a spot cone 4 long.
            double radius = mModelBoundingBox.Size.Length() / 30;
            double distance = 2 * radius;

            switch (mLight.Type)
            {
                case Light.LightType.Point:
                    PointLight pointLight = (PointLight)mLight;
                    Render.Impl.DrawSphere(pointLight.Position, radius, 16, 16, color, false);
                    break;
                case Light.LightType.Spot:
                    SpotLight spotLight = (SpotLight)mLight;
                    // The cone angle is in degrees and the cone's top radius is distance ×
                    // tan(angle), so a 30-degree cone 4 long gets a radius of about 2.31.
                    double topRadius = distance * Math.Tan(spotLight.ConeAngle * Math.PI / 180);
                    // The cone sits one cone length out along the direction and points back toward
                    // the light position.
                    Vector3 position = spotLight.Position + spotLight.Direction * distance;
                    Render.Impl.DrawCone(position, -spotLight.Direction, distance, topRadius, color);
                    break;
                default:
                    break;
            }
        }

        private void DrawArrows()
        {
            // Handles scale with the model at one hundredth of its diagonal; a diagonal of 50
            // gives scale 0.5, with handles 5 units from the light.
            double scale = mModelBoundingBox.Size.Length() / 100;

            double distance = scale * 10;
            double axisRadius = (5.0 * Math.PI / 4.0);
            double innerRadius = scale * 3;
            double outerRadius = scale * 10;
            double radius = scale * 2;
            double coneRadius = scale * 4;
            double angle = Math.PI / 4;

            Vector3 point;
            Quaternion rotation;

            Color color = mLight.DiffuseColor;

            switch (mLight.Type)
            {
                case Light.LightType.Point:
                    PointLight pointLight = (PointLight)mLight;
                    // Point lights have no orientation, so their handles follow the world axes.
                    Matrix3 rotationMatrix = Matrix3.Identity;

                    // Names 0, 1 and 2 become mSelectedAxis and select X, Y or Z in
                    // PointLightDrag.
                    Render.Impl.PushName(0);
                    point = pointLight.Position + (distance * rotationMatrix.Column1);
                    Render.Impl.Draw3DArrow(point, rotationMatrix.Column1, outerRadius, scale, radius, coneRadius, Color.Red);
                    Render.Impl.PopName();

                    Render.Impl.PushName(1);
                    point = pointLight.Position + (distance * rotationMatrix.Column2);
                    rotation = (rotationMatrix * Matrix3.EulerAnglesXYZ(-(Math.PI / 2.0), 0, angle)).GetQuaternion();
                    Render.Impl.Draw3DArrow(point, rotationMatrix.Column2, outerRadius, scale, radius, coneRadius, Color.Green);
                    Render.Impl.PopName();

                    Render.Impl.PushName(2);
                    point = pointLight.Position + (distance * rotationMatrix.Column3);
                    Render.Impl.Draw3DArrow(point, rotationMatrix.Column3, outerRadius, scale, radius, coneRadius, Color.Blue);
                    Render.Impl.PopName();
                    break;
                case Light.LightType.Spot:
                    SpotLight spotLight = (SpotLight)mLight;
                    // Spot handles follow mCurrentRotation, so they turn with the light during a
                    // drag.
                    rotationMatrix = mCurrentRotation.GetRotationMatrix();

                    Render.Impl.PushName(0);
                    point = spotLight.Position + (distance * rotationMatrix.Column1);
                    rotation = (rotationMatrix * Matrix3.EulerAnglesXYZ(Math.PI / 2.0, Math.PI / 2.0, angle - Math.PI)).GetQuaternion();
                    Render.Impl.Draw3DRotationArrow(point, rotation, innerRadius, axisRadius, scale, radius, coneRadius, Color.Red);
                    Render.Impl.PopName();

                    Render.Impl.PushName(1);
                    point = spotLight.Position + (distance * rotationMatrix.Column2);
                    rotation = (rotationMatrix * Matrix3.EulerAnglesXYZ(-(Math.PI / 2.0), 0, angle)).GetQuaternion();
                    Render.Impl.Draw3DRotationArrow(point, rotation, innerRadius, axisRadius, scale, radius, coneRadius, Color.Green);
                    Render.Impl.PopName();

                    Render.Impl.PushName(2);
                    point = spotLight.Position + (distance * rotationMatrix.Column3);
                    Render.Impl.Draw3DArrow(point, rotationMatrix.Column3, outerRadius, scale, radius, coneRadius, Color.Blue);
                    Render.Impl.PopName();
                    break;
                case Light.LightType.Directional:
                    DirectionalLight directLight = (DirectionalLight)mLight;
                    Render.Impl.PushName(0);
                    // Directional lights have no position, so the arrow is placed half a diagonal
                    // out from the box centre along the direction and points back toward the
                    // centre.
                    point = mModelBoundingBox.Centre + (directLight.Direction) * mModelBoundingBox.Size.Length() / 2;
                    Render.Impl.Draw3DArrow(point, -directLight.Direction, outerRadius, scale, radius, coneRadius, color);
                    Render.Impl.PopName();
                    break;
                default:
                    break;
            }
        }

        private void SpotLightDrag(Point mousePoint)
        {
            Vector3 finalPoint;

            SpotLight spotLight = (SpotLight)mLight;

            // Names 0 and 1 turn the light, and 2 slides it along its direction.
            switch (mSelectedAxis)
            {
                case 0:
                case 1:
                    Vector3 rotationZ;

                    if (mSelectedAxis == 0)
                        rotationZ = Vector3.XAxis;
                    else
                        rotationZ = Vector3.YAxis;

                    // The axis is mapped into world space through the live rotation to measure the
                    // drag angle around the mouse-down position. The angle is then applied in
                    // local space on top of the mouse-down rotation.
                    Vector3 rotationAxis = (mCurrentRotation * rotationZ);
                    double angle = GetRotationAngle(mousePoint, mOriginalPosition, rotationAxis, mPickPosition);

                    mCurrentRotation = mOriginalRotation * Quaternion.AxisAngleRotation(rotationZ, angle);

                    // The new direction is +Z carried through the new rotation, the reverse of how
                    // the snapshot was built.
                    spotLight.Direction = mCurrentRotation * Vector3.ZAxis;
                    break;
                case 2:
                    // Slides along the current direction, adding the offset to the mouse-down
                    // position.
                    finalPoint = GetDistanceMoved(mousePoint, spotLight.Direction, mPickPosition);
                    spotLight.Position = mOriginalPosition + finalPoint;
                    break;
            }

            mControl.Invalidate();
        }

        private void DirectionalLightDrag(Point mousePoint)
        {
            DirectionalLight directLight = (DirectionalLight)mLight;

            // Screen delta from the press, with Y already flipped so dragging up is positive. Each
            // pixel adds 0.25: dragging 40 pixels right adds 10 to yaw.
            int diffX = mousePoint.X - mMouseDownPoint.X;
            int diffY = mousePoint.Y - mMouseDownPoint.Y;
            directLight.Yaw = mOriginalYaw + 0.25 * diffX;
            directLight.Pitch = mOriginalPitch + 0.25 * diffY;
        }

        private void PointLightDrag(Point mousePoint)
        {
            PointLight pointLight = (PointLight)mLight;

            Vector3 finalPoint;

            Vector3 axis;
            // Any name other than 0 or 1 maps to Z.
            if (mSelectedAxis == 0)
                axis = Vector3.XAxis;
            else if (mSelectedAxis == 1)
                axis = Vector3.YAxis;
            else
                axis = Vector3.ZAxis;

            // The offset along the chosen world axis is added to the mouse-down position, so the
            // light moves on that axis only.
            finalPoint = GetDistanceMoved(mousePoint, axis, mPickPosition);
            pointLight.Position = mOriginalPosition + finalPoint;
            mControl.Invalidate();
        }

        private void Custom_PickDrawEvent()
        {
            // The pick pass draws only the handles, not the light marker, so the marker itself
            // cannot be picked.
            if (mLight != null)
                DrawArrows();
        }

        private void Custom_PickResultEvent(PickResultEventArgs eventArgs)
        {
            PickResult pickResult = eventArgs.PickResult;
            // Takes the nearest hit handle, and its depth gives the world point the drag is
            // measured from.
            mSelectedAxis = pickResult.GetMinDepthChild();
            if (mSelectedAxis != -1)
                mPickPosition = Render.Impl.Camera.GetWorldPickPosition(pickResult.Children[mSelectedAxis].MinDepth);
        }
    }
}
