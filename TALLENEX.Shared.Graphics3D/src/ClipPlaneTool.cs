/*
 * Lets the user turn and move a clip plane in the 3D view. It does this either by dragging handles
 * drawn around the plane or by editing rotation and origin values that appear as properties with
 * localized captions. DrawArrows draws three named handles, and the same routine runs in the pick
 * pass, so a mouse-down records which handle lies nearest and the world point that was hit. While
 * the button stays down, OnMouseMove turns the cursor position into a rotation about one of the
 * plane's in-plane axes or a shift along its normal, always measured from the rotation and origin
 * captured at mouse-down.
 */
namespace TALLENEX.Shared.Graphics3D
{
    using TALLENEX.Shared.Geometry;
    using TALLENEX.Shared.StruCad;
    using TALLENEX.Shared.Utility;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Windows.Forms;

    public class ClipPlaneTool : UserTool, IUnitsProvider
    {
        /// <summary>
        /// Handle hit by the last mouse-down: 0 and 1 rotate the plane, 2 moves it, and -1 means
        /// nothing was hit, so drags do nothing.
        /// </summary>
        private int mSelectedAxis;
        private bool mMouseDown;
        /// <summary>
        /// World position of the picked handle point, used as the reference for the angle or
        /// distance worked out during the drag.
        /// </summary>
        private Vector3 mPickPosition;
        private ClipPlane mClipPlane;
        /// <summary>
        /// Snapshot taken at mouse-down. Each drag step is applied to these values rather than the
        /// live ones, so every move event gives an absolute result from the press and nothing
        /// builds up.
        /// </summary>
        private Quaternion mOriginalPlaneRotation;
        private Vector3 mOriginalPlaneOrigin;
        private System.Drawing.Point mMouseDownPoint;

        public ClipPlaneTool(View3DControl control)
            : base(control)
        {
            mSelectedAxis = -1;
            LoadCursor("Cursors.Selection.cur");
        }

        [Browsable(false)]
        public ClipPlane ClipPlane
        {
            get { return mClipPlane; }
            set
            {
                // Assigning the plane already held does nothing. Otherwise the old plane is
                // switched off and the new one switched on, so this tool leaves only the plane it
                // holds active.
                if (mClipPlane != value)
                {
                    if (mClipPlane != null)
                        mClipPlane.Active = false;

                    mClipPlane = value;

                    if (mClipPlane != null)
                        mClipPlane.Active = true;
                }
            }
        }

        [Browsable(false)]
        public View3DControl View3DControl
        {
            get { return mControl; }
        }

        [LocalizedCategory("PlaneRotationCaption")]
        [LocalizedDisplayName("RotationXCaption")]
        [LocalizedDescription("RotationXDescriptionCaption")]
        [TypeConverter(typeof(CustomDoubleConverter))]
        public double RotationX
        {
            // Reads both angles from the plane's rotation and returns the first; the value is in
            // degrees.
            get
            {
                double rotX;
                double rotY;
                GetClipPlaneRotation(out rotX, out rotY);
                return rotX;
            }
            // Setting one angle rebuilds the whole rotation from both angles, reading the current
            // Y angle through its getter.
            set { UpdateClipPlaneRotation(value, RotationY); }
        }

        [LocalizedCategory("PlaneRotationCaption")]
        [LocalizedDisplayName("RotationYCaption")]
        [LocalizedDescription("RotationYDescriptionCaption")]
        [TypeConverter(typeof(CustomDoubleConverter))]
        public double RotationY
        {
            get
            {
                double rotX;
                double rotY;
                GetClipPlaneRotation(out rotX, out rotY);
                return rotY;
            }
            // Like RotationX, this keeps the current X angle; UpdateClipPlaneRotation always
            // passes zero as the third Euler angle.
            set { UpdateClipPlaneRotation(RotationX, value); }
        }

        [LocalizedCategory("PlaneOriginCaption")]
        [LocalizedDisplayName("XValueCaption")]
        [LocalizedDescription("PlaneOriginXDescriptionCaption")]
        public Length OriginX
        {
            get
            {
                // The origin is stored as a plain vector, and the getter casts the coordinate to
                // Length so it can be shown in units.
                return (Length)mClipPlane.Origin.X;
            }
            set
            {
                // The origin vector is read, changed in one coordinate and written back whole,
                // then listeners are told and the view repaints.
                Vector3 tmpPoint = mClipPlane.Origin;
                tmpPoint.X = (double)value;
                mClipPlane.Origin = tmpPoint;
                OnClipPlaneMoved();
            }
        }

        [LocalizedCategory("PlaneOriginCaption")]
        [LocalizedDisplayName("YValueCaption")]
        [LocalizedDescription("PlaneOriginYDescriptionCaption")]
        public Length OriginY
        {
            get
            {
                return (Length)mClipPlane.Origin.Y;
            }
            set
            {
                Vector3 tmpPoint = mClipPlane.Origin;
                tmpPoint.Y = (double)value;
                mClipPlane.Origin = tmpPoint;
                OnClipPlaneMoved();
            }
        }

        [LocalizedCategory("PlaneOriginCaption")]
        [LocalizedDisplayName("ZValueCaption")]
        [LocalizedDescription("PlaneOriginZDescriptionCaption")]
        public Length OriginZ
        {
            get
            {
                return (Length)mClipPlane.Origin.Z;
            }
            set
            {
                Vector3 tmpPoint = mClipPlane.Origin;
                tmpPoint.Z = (double)value;
                mClipPlane.Origin = tmpPoint;
                OnClipPlaneMoved();
            }
        }

        public event EventHandler ClipPlaneMoved;

        public override void DrawAfter(View3DControl view3DControl)
        {
            // Render state is reset before and after, so the handle drawing neither inherits nor
            // leaves behind settings. Culling is off so the back faces of the arrow shapes still
            // show.
            Render.Impl.ResetRenderStates();
            Render.Impl.SetCullFace(RenderConst.CullFace.None);
            DrawArrows();
            Render.Impl.ResetRenderStates();
        }

        public override bool OnMouseDown(MouseEventArgs e)
        {
            // Window Y runs down from the top, and flipping it against the client height gives the
            // bottom-up Y the pick call takes. For example, a click at Y 100 in a 600-pixel-tall
            // client picks at Y 500.
            Point point = e.Location;
            point.Y = mControl.ClientRectangle.Height - point.Y;

            // Runs a 1×1 pixel pick that draws only the handles and reports through
            // Custom_PickResultEvent, which sets mSelectedAxis and mPickPosition.
            mControl.CustomPick(new Vector2(point.X, point.Y), new Vector2(1.0, 1.0), new PickDrawEventHandler(Custom_PickDrawEvent), new PickResultEventHandler(Custom_PickResultEvent));
            mMouseDown = true;
            // The start state is only captured when a plane is set; Rotate and Pan build on it.
            if (mClipPlane != null)
            {
                mOriginalPlaneRotation = mClipPlane.Rotation;
                mOriginalPlaneOrigin = mClipPlane.Origin;
            }
            mMouseDownPoint = point;

            return false;
        }

        public override void OnMouseUp(MouseEventArgs e)
        {
            mMouseDown = false;
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            // Nothing happens unless the last press hit a handle and the button is still held.
            if (mMouseDown && mSelectedAxis != -1)
            {
                Point newPoint = e.Location;
                newPoint.Y = mControl.ClientRectangle.Height - newPoint.Y;

                // Only left drags change the plane, but the repaint and the event below fire for
                // any held button.
                if (e.Button == MouseButtons.Left)
                {
                    switch (mSelectedAxis)
                    {
                        case 0:
                        case 1:
                            Rotate(newPoint);
                            break;
                        case 2:
                            Pan(newPoint);
                            break;
                    }
                }

                mControl.Invalidate();

                if (ClipPlaneMoved != null)
                    ClipPlaneMoved(this, new System.EventArgs());
            }
        }

        public override bool AllowViewChange()
        {
            return true;
        }

        /// <summary>
        /// Handle 0 turns about local X and handle 1 about local Y. The axis is mapped into world
        /// space to measure the drag angle around the plane origin, while the quaternion product
        /// applies the turn in the plane's own frame on top of the mouse-down rotation.
        /// </summary>
        private void Rotate(Point mousePoint)
        {
            Vector3 rotationZ;

            if (mSelectedAxis == 0)
                rotationZ = Vector3.XAxis;
            else
                rotationZ = Vector3.YAxis;

            Vector3 rotationAxis = (mClipPlane.Rotation * rotationZ);
            double angle = GetRotationAngle(mousePoint, mClipPlane.Origin, rotationAxis, mPickPosition);

            mClipPlane.Rotation = mOriginalPlaneRotation * Quaternion.AxisAngleRotation(rotationZ, angle);
        }

        private void Pan(Point mousePoint)
        {
            // Moves along the plane's current normal; the returned offset is added to the origin
            // captured at mouse-down.
            Vector3 finalPoint = GetDistanceMoved(mousePoint, this.ClipPlane.Normal, mPickPosition);
            mClipPlane.Origin = mOriginalPlaneOrigin + finalPoint;
            mControl.Invalidate();
        }

        private void DrawArrows()
        {
            if (mClipPlane != null)
            {
                Render.Impl.SetLightingEnabled(true);

                // Columns 1, 2 and 3 of this matrix are the plane's local X, local Y and normal in
                // world space, and they place each handle.
                Matrix3 rotationMatrix = mClipPlane.Rotation.GetRotationMatrix();

                // Sizes come from world units per pixel at the origin, so the handles keep the
                // same on-screen size when zooming. At 0.02 units per pixel, scale is 0.2 and the
                // rotation handles sit 2 units, about 100 pixels, from the origin.
                double scale = Render.Impl.Camera.GetScalePerPixel(mClipPlane.Origin) * 10;
                double axisRadius = (5.0 * Math.PI / 4.0);
                double innerRadius = scale * 3;
                double outerRadius = scale * 10;
                double radius = scale * 2;
                double coneRadius = scale * 4;
                double angle = Math.PI / 4;
                double distance = scale * 10;

                // Names 0, 1 and 2 come back from the pick as mSelectedAxis, so they must match
                // the cases in OnMouseMove and Rotate.
                Render.Impl.PushName(0);
                Vector3 point = mClipPlane.Origin + (distance * rotationMatrix.Column1);
                // The Euler offset orients the red curved arrow for turning about local X, the
                // axis Rotate uses for handle 0; the green arrow uses its own offset for local Y.
                Quaternion rotation = (rotationMatrix * Matrix3.EulerAnglesXYZ(Math.PI / 2.0, Math.PI / 2.0, angle - Math.PI)).GetQuaternion();
                Render.Impl.Draw3DRotationArrow(point, rotation, innerRadius, axisRadius, scale, radius, coneRadius, Color.Red);
                Render.Impl.PopName();

                Render.Impl.PushName(1);
                point = mClipPlane.Origin + (distance * rotationMatrix.Column2);
                rotation = (rotationMatrix * Matrix3.EulerAnglesXYZ(-(Math.PI / 2.0), 0, angle)).GetQuaternion();
                Render.Impl.Draw3DRotationArrow(point, rotation, innerRadius, axisRadius, scale, radius, coneRadius, Color.Green);
                Render.Impl.PopName();

                Render.Impl.PushName(2);
                // The straight blue arrow starts half its length behind the origin along the
                // normal, so it passes through the plane.
                point = mClipPlane.Origin - 0.5 * outerRadius * rotationMatrix.Column3;
                Render.Impl.Draw3DArrow(point, rotationMatrix.Column3, outerRadius, scale, radius, coneRadius, Color.Blue);
                Render.Impl.PopName();

                Render.Impl.SetLightingEnabled(false);
            }
        }

        /// <summary>
        /// Shared by the property setters: repaint, then notify any ClipPlaneMoved listeners.
        /// </summary>
        private void OnClipPlaneMoved()
        {
            mControl.Invalidate();
            if (ClipPlaneMoved != null)
                ClipPlaneMoved(this, new System.EventArgs());
        }

        private void UpdateClipPlaneRotation(double rotationX, double rotationY)
        {
            // Degrees from the properties become radians, so 90 gives π/2.
            double rotX = rotationX * (Math.PI / 180.0);
            double rotY = rotationY * (Math.PI / 180.0);
            mClipPlane.Rotation = Matrix3.EulerAnglesZYX(rotX, rotY, 0).GetQuaternion();

            OnClipPlaneMoved();
        }

        private void GetClipPlaneRotation(out double rotationX, out double rotationY)
        {
            Quaternion q = this.ClipPlane.Rotation;

            double x, y, z;
            // The decomposition yields radians, which are converted to degrees; only the first two
            // angles are handed back.
            q.GetRotationMatrix().GetEulerAnglesZYX(out x, out y, out z);
            x *= (180.0 / Math.PI);
            y *= (180.0 / Math.PI);
            z *= (180.0 / Math.PI);

            rotationX = x;
            rotationY = y;
        }

        public override void OnToolActivate()
        {
            base.OnToolActivate();
            // Activating the tool re-enables its plane and deactivating disables it, matching what
            // the ClipPlane setter does on assignment.
            if (mClipPlane != null)
                mClipPlane.Active = true;
        }

        public override void OnToolDeactivate()
        {
            base.OnToolDeactivate();
            if (mClipPlane != null)
                mClipPlane.Active = false;
        }

        /// <summary>
        /// The pick pass draws the same handles as DrawAfter, so hit names line up with what the
        /// user sees.
        /// </summary>
        private void Custom_PickDrawEvent()
        {
            DrawArrows();
        }

        private void Custom_PickResultEvent(PickResultEventArgs eventArgs)
        {
            PickResult pickResult = eventArgs.PickResult;
            // Takes the nearest handle under the cursor, and its minimum depth becomes the world
            // point the drag is measured against.
            mSelectedAxis = pickResult.GetMinDepthChild();
            if (mSelectedAxis != -1)
                mPickPosition = Render.Impl.Camera.GetWorldPickPosition(pickResult.Children[mSelectedAxis].MinDepth);
        }

        // IUnitsProvider members
        [Browsable(false)]
        public UnitsOfMeasurement Units { get; set; }

        /// <summary>
        /// These unit settings are plain stored values hidden from the property grid; nothing in
        /// this class reads them.
        /// </summary>
        [Browsable(false)]
        public UnitsOfMass UnitsOfMass { get; set; }

        [Browsable(false)]
        public UnitsOfArea UnitsOfArea { get; set; }

        [Browsable(false)]
        public UnitsOfVolume UnitsOfVolume { get; set; }

        [Browsable(false)]
        public UnitsOfNthPower UnitsOfNthPower { get; set; }

        [Browsable(false)]
        public int ImperialPrecision { get; set; }

        [Browsable(false)]
        public InchDisplayStyle InchesDisplayStyle { get; set; }
    }
}
