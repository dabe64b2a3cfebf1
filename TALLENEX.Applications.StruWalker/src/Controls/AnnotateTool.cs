/*
 * Places annotations in the 3D view and opens existing ones for editing. A first click starts a
 * custom pick, and its callback anchors a new in-progress annotation at the picked world point.
 * Mouse moves then drag that annotation's label end, which DrawAfter previews, until a second
 * click hands it to the control. With no annotation in progress, moves hit-test the document's
 * annotation text, and clicking a hovered one opens it for editing.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;

namespace TALLENEX.Applications.StruWalker.Controls
{
    public class AnnotateTool : UserTool
    {
        public AnnotateTool(StruWalkerControl control) : base(control.View3DControl)
        {
            mStruWalkerControl = control;

            LoadCursor("Cursors.Annotation.cur");
        }

        public override bool OnMouseDown(MouseEventArgs e)
        {
            // mSelectedAnnotation is set only by the latest mouse move, so this branch runs only
            // if the cursor was over an annotation's text just before the click.
            if (mSelectedAnnotation != null)
            {
                mStruWalkerControl.EditAnnotation(mSelectedAnnotation);
            }
            else if (mActiveAnnotation == null)
            {
                var screenPos = e.Location;
                // The pick uses bottom-up coordinates, so Y is flipped against the client height:
                // with a height of 600, a click at Y 100 becomes 500.
                screenPos.Y = mControl.ClientRectangle.Height - screenPos.Y;

                // The result arrives in Custom_PickResultEvent, which leaves mActiveAnnotation
                // null if nothing usable was hit.
                mControl.CustomPick(new Vector2(screenPos.X, screenPos.Y), new Vector2(1, 1), Custom_PickResultEvent);
            }
            else
            {
                mStruWalkerControl.AddAnnotation(mActiveAnnotation);
                mActiveAnnotation = null;
            }

            mControl.Invalidate();

            return true;
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            var cursorHover = false;
            mSelectedAnnotation = null;

            if (mActiveAnnotation != null)
            {
                var screenPos = e.Location;
                screenPos.Y = mControl.ClientRectangle.Height - screenPos.Y;

                mActiveAnnotation.EndPosition = GetLabelPosition(screenPos);

                mControl.Invalidate();
            }
            else
            {
                // Text rectangles are tested against the unflipped e.Location, and the first
                // annotation in document order that contains it wins.
                foreach (var annotation in mStruWalkerControl.StruWalkerDocument.Annotations)
                {
                    var textRectangle = annotation.GetTextRectangle(mStruWalkerControl.View3DControl);
                    if (textRectangle.Contains(e.Location))
                    {
                        mSelectedAnnotation = annotation;

                        cursorHover = true;
                        break;
                    }
                }
            }

            if (cursorHover)
            {
                mControl.Cursor = Cursors.IBeam;
            }
            else
            {
                mControl.Cursor = mCursor;
            }
        }

        public override void OnMouseUp(MouseEventArgs e)
        {
            PickHandled = true;
        }

        public override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (e.KeyCode == Keys.Escape && mActiveAnnotation != null)
            {
                mActiveAnnotation = null;
                // Escape is consumed only when an annotation was in progress; otherwise only the
                // base handling applies.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Takes the point on the cursor's camera ray that is closest to the start anchor, then
        /// steps back along the ray by that gap times sin(pi/10). For a gap of 10 units, the step
        /// is about 3.09 times Direction. Requires mActiveAnnotation to be non-null.
        /// </summary>
        public Vector3 GetLabelPosition(System.Drawing.Point screenPos)
        {
            var ray = mControl.Camera.GetCameraRay(screenPos);

            var cameraPoint = ray.GetClosestPointOnRay(mActiveAnnotation.StartPosition);
            var cameraDist = cameraPoint.DistanceToPoint(mActiveAnnotation.StartPosition);

            const double THETA = Math.PI / 10;

            var pointDist = cameraDist * Math.Sin(THETA);

            return cameraPoint - ray.Direction * pointDist;
        }

        public override void DrawAfter(View3DControl view3DControl)
        {
            if (mActiveAnnotation != null)
            {
                // The annotation is not in the document yet, so it is drawn here as a preview.
                mActiveAnnotation.Draw(mControl, mStruWalkerControl.StruWalkerDocument.BackgroundBrightness);
            }
        }

        public override bool AllowViewChange()
        {
            return true;
        }

        public override bool CancelAction()
        {
            if (mActiveAnnotation != null)
            {
                mActiveAnnotation = null;
                mControl.Invalidate();

                return mActiveAnnotation == null;
            }
            return base.CancelAction();
        }

        private void Custom_PickResultEvent(PickResultEventArgs eventArgs)
        {
            // A new annotation is created only when the pick has a WORLD child that the document
            // resolves to an entity. Its start and end both begin at the picked position.
            if (eventArgs.PickResult.Children.TryGetValue((int)PickResult.PickItemType.WORLD, out var localPickResult) && mStruWalkerControl.StruWalkerDocument.GetPickedEntity(localPickResult, out var pickPosition, out var entity))
            {
                mActiveAnnotation = new Annotation(entity, pickPosition, pickPosition);
            }
        }

        private Annotation mActiveAnnotation = null;
        private Annotation mSelectedAnnotation = null;
        private StruWalkerControl mStruWalkerControl = null;
    }
}
