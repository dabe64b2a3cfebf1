using TALLENEX.Shared.Controls.Forms;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Shared.Graphics3D;
using static TALLENEX.Shared.Graphics3D.Render;
using Plane = TALLENEX.Shared.Geometry.SolidModel.Plane;
using TALLENEX.Shared.StruCad;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TALLENEX.Applications.StruWalker.Controls.UserTools
{
    /// <summary>
    /// This is used to allow the user to pick a plane. All the StruWalker Controls
    /// will do is call the event declared below.
    /// </summary>
    internal sealed class PickPlaneTool : UserTool
    {
        #region CONSTRUCTORS

        /// <summary>
        /// Class Constructor.
        /// </summary>
        /// <param name="control">The StruWalkerControl that this tool will work with.</param>
        public PickPlaneTool(StruWalkerControl control)
            : base(control.View3DControl)
        {
            // The base class receives the View3DControl, while the StruWalkerControl is kept for
            // the document and the parent form's status bar.
            mStruWalkerControl = control;
            mTemporaryTool = true;
            LoadCursor("Cursors.PickPoint.cur");
        }

        #endregion // CONSTRUCTORS

        #region MEMBER FUNCTION DECLARATIONS

        /// <summary>
        /// This event is for tracking plane picks.
        /// </summary>
        public event PlanePickedCallback PlanePicked;

        /// <summary>
        /// This function is called when the tool is activated.
        /// </summary>
        /// 
        public override void OnToolActivate()
        {
            base.OnToolActivate();
            if (mStruWalkerControl.ParentForm is BaseRibbonForm)
            {
                ((BaseRibbonForm)mStruWalkerControl.ParentForm).SetStatusBarText(StruCadSystemStrings.PickFlatSurfaceCaption);
            }
        }

        /// <summary>
		/// This function gets called when the user presses a mouse button.
		/// </summary>
        /// <param name="e">The event arguments.</param>
        /// <returns> true to consume the event; false to allow it to be propagated to other controls.</returns>
		/// 
		public override bool OnMouseDown(MouseEventArgs e)
		{
            // Only a left press is recorded. Returning false lets the press still reach other
            // handlers, such as view navigation.
            if(e.Button == MouseButtons.Left)
                mMouseDownPosition = e.Location;
            return false;
		}

        /// <summary>
        /// This function gets called when the user moves the mouse.
        /// </summary>
        /// <param name="e">The event arguments</param>
        public override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            MouseMove(e);
        }

        private delegate void MouseMoveDelegate(MouseEventArgs e);

        /// <summary>
        /// Hover picking drives the translucent plane preview. The same pick on release reports the
        /// plane instead.
        /// </summary>
        private void MouseMove(MouseEventArgs e)
        {
            // Picking and invalidating must run on the control's thread, so a call from another
            // thread is re-dispatched there and handled once.
            if (mControl.InvokeRequired)
            {
                mControl.Invoke(new MouseMoveDelegate(MouseMove), e);
                return;
            }

            // PickResultCallback reads this flag to tell a hover pick (update the preview) from a
            // release pick (raise PlanePicked). The flag is true only around the CustomPick call
            // below, so the result must be handled during that call to count as a hover.
            mMouseMoving = true;

            Point point = e.Location;
            // Window coordinates count Y downward from the top, while the pick takes Y counted
            // upward from the bottom. For example, y = 100 in a 600-pixel-high control becomes
            // 500.
            point.Y = mControl.Height - point.Y;

            Vector2 pnt = new Vector2(point.X, point.Y);
            // A 1 x 1 pixel pick region takes only what lies directly under the cursor.
            mControl.CustomPick(pnt, new Vector2(1, 1), new PickDrawEventHandler(PickDrawCallback), new PickResultEventHandler(PickResultCallback));

            mMouseMoving = false;
        }

		/// <summary>
		/// This function gets called when the user releases a mouse button.
		/// </summary>
        /// <param name="e">The event arguments</param>
        /// 
		public override void OnMouseUp(MouseEventArgs e)
		{
            // The pick uses the press position, not the release position. A release with no
            // recorded left press reports nothing.
            if (mMouseDownPosition != null)
            {
                Point point = (Point)mMouseDownPosition;
                point.Y = mControl.Height - point.Y;

                Vector2 pnt = new Vector2(point.X, point.Y);
                mControl.CustomPick(pnt, new Vector2(1, 1), new PickDrawEventHandler(PickDrawCallback), new PickResultEventHandler(PickResultCallback));
            }

            // This is cleared so that a later release without a new left press cannot report
            // again.
            mMouseDownPosition = null;
		}

        /// <summary>
        /// This function gets called when the user changes the view.
        /// </summary>
        /// <returns>true</returns>
        /// 
        public override bool AllowViewChange()
        {
            return true;
        }

        /// <summary>
        /// This function gets called after the view has been drawn.
        /// </summary>
        /// <param name="view3DControl">The control being drawn.</param>
        /// 
        public override void DrawAfter(View3DControl view3DControl)
        {
            base.DrawAfter(view3DControl);

            if (mActivePlane != null)
            {
                Impl.ResetRenderStates();
                // Depth testing is off so the quad is not hidden by the face it lies on. Alpha
                // blending makes the 75/255 grey translucent, and culling is off so the quad shows
                // from either side.
                Impl.DisableDepthStencilState(RenderConst.DepthStencilState.DepthTest | RenderConst.DepthStencilState.DepthWriteMask);
                Impl.SetBlendMode(RenderConst.BlendMode.Translucent);
                Impl.SetCullFace(RenderConst.CullFace.None);

                Vector3 zAxis = Vector3.ZAxis;
                // Local Z is rotated onto the plane normal, so a quad drawn in local XY lies in
                // the picked plane. The translation centres it on the point where the pick ray hit
                // the plane.
                Quaternion rotation = zAxis.GetRotationTo(mActivePlane.Normal);
                Impl.PushMatrix();

                Matrix4 modelMatrix = Matrix4.Identity;
                modelMatrix.Matrix3 = rotation.GetRotationMatrix();
                modelMatrix.Translation = mPlaneOrigin;
                Impl.MultMatrix(modelMatrix);

                // Sizes are given in pixels times world-units-per-pixel, so the preview keeps the
                // same screen size at any zoom. At 0.5 units per pixel, the quad's half-side is
                // 500 units (1000 pixels) and the arrow is 50 units (100 pixels) long.
                double mmsPerPixel = Impl.Camera.GetScalePerPixel(mPlaneOrigin);

                Impl.SetColor(Color.FromArgb(75, Color.DarkGray));
                double squareSize = mmsPerPixel * 1000;
                Impl.BeginPrimitive(RenderConst.PrimitiveType.TriangleStrip);
                Impl.Vertex3(squareSize, squareSize, 0);
                Impl.Vertex3(squareSize, -squareSize, 0);
                Impl.Vertex3(-squareSize, squareSize, 0);
                Impl.Vertex3(-squareSize, -squareSize, 0);
                Impl.EndPrimitive();

                Impl.SetColor(Color.Black);
                Impl.BeginPrimitive(RenderConst.PrimitiveType.LineLoop);
                Impl.Vertex3(squareSize, squareSize, 0);
                Impl.Vertex3(squareSize, -squareSize, 0);
                Impl.Vertex3(-squareSize, -squareSize, 0);
                Impl.Vertex3(-squareSize, squareSize, 0);
                Impl.EndPrimitive();

                // Depth testing is turned back on so the normal arrow is hidden correctly by the
                // model.
                Impl.EnableDepthStencilState(RenderConst.DepthStencilState.DepthTest | RenderConst.DepthStencilState.DepthWriteMask);
                Impl.SetLightingEnabled(true);
                Impl.Draw3DArrow(Vector3.Zero, Vector3.ZAxis, mmsPerPixel * 100.0, mmsPerPixel * 2.0, mmsPerPixel * 8.0, mmsPerPixel * 40.0, Color.Red);

                Impl.SetLightingEnabled(false);
                Impl.PopMatrix();
                // States are reset after PopMatrix so later drawing does not inherit blending,
                // culling or lighting from this preview.
                Impl.ResetRenderStates();
            }
        }

        /// <summary>
        /// This function is called when the tool is doing a select operation and
        /// it wants to draw a basic object. The objects should have colors as set
        /// by the tool when the objects where added to the select buffer.
        /// </summary>
        /// 
        public void PickDrawCallback()
        {
            if (mStruWalkerControl.StruWalkerDocument != null)
            {
                mStruWalkerControl.StruWalkerDocument.PickDraw();
            }
        }

        /// <summary>
        /// This function is called when the pick operation is complete. At this
        /// point the tool can look at the results.
        /// </summary>
        /// <param name="eventArgs">An object that contains the event data.</param>
        /// 
        public void PickResultCallback(PickResultEventArgs eventArgs)
        {
            if (mStruWalkerControl.StruWalkerDocument != null)
            {
                PickResult result = eventArgs.PickResult;

                Vector3 picked;
                Entity picked_entity;
                // If no entity lies under the cursor, the preview is cleared. If an entity is hit
                // but its face is not planar, the last preview stays.
                if (mStruWalkerControl.StruWalkerDocument.GetPickedEntity(result, out picked, out picked_entity))
                {
                    Ray pickedRay = Impl.Camera.GetWorldPickRay();
                    BrepSolid solid = picked_entity.Body.ExtractBrepSolid();
                    // The extracted solid is in the entity's own coordinates. Applying the model
                    // transform times the entity transform puts it in world space, so FindFace can
                    // test it against the world pick ray.
                    solid.Transform(picked_entity.ParentModel.ModelTransform * picked_entity.EntityTransform);
                    Face face = solid.FindFace(pickedRay);
                    // Only flat faces qualify. Curved faces are ignored on both hover and click.
                    if (face != null && face.Surface is Plane)
                    {
                        if (mMouseMoving)
                        {
                            double lineParam = 0.0;
                            mActivePlane = (Plane) face.Surface;
                            // The preview origin is the ray/plane intersection, so the quad is
                            // centred under the cursor rather than at the plane's own origin.
                            mActivePlane.GetIntersection(pickedRay, out mPlaneOrigin, out lineParam);
                            mControl.Invalidate();
                        }
                        else if (PlanePicked != null)
                        {
                            // A release only reports the plane and leaves the hover preview
                            // unchanged. Nothing is raised when there are no subscribers.
                            PlanePicked(null, new PickPlaneEventArgs((Plane)face.Surface));
                        }
                    }
                }
                else
                {
                    mActivePlane = null;
                    mControl.Invalidate();
                }
            }
        }

        #endregion // MEMBER FUNCTION DECLARATIONS

        #region MEMBER VARIABLE DECLARATIONS

        private StruWalkerControl mStruWalkerControl;
        private bool mMouseMoving = false;

        private Point? mMouseDownPosition = null;

        private Vector3 mPlaneOrigin = Vector3.Zero;
        private Plane mActivePlane = null;

        #endregion // MEMBER VARIABLE DECLARATIONS
    } // class Pick PlaneTool

    /// <summary>
    /// Class for the pick plane event arguments.
    /// </summary>
    public class PickPlaneEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="plane">The picked plane.</param>
        public PickPlaneEventArgs(Plane plane)
        {
            mPlane = plane;
        }

        /// <summary>
        /// The picked plane.
        /// </summary>
        public Plane PickedPlane
        {
            get
            {
                return mPlane;
            }
        }

        private Plane mPlane;
    }

    /// <summary>
    /// Interface for PickPlane events.
    /// </summary>
    /// <param name="sender">Sender object</param>
    /// <param name="plane">The selected plane.</param>
    public delegate void PlanePickedCallback(object sender, PickPlaneEventArgs plane);
} // namespace TALLENEX.Applications.StruWalker.Controls.UserTools
