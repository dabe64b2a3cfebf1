/*
 * Orbits the camera by the mouse movement between successive move events while the left button is
 * held; right-clicks run a right-click pick.
 */
using System.Windows.Forms;
namespace TALLENEX.Shared.Graphics3D
{
    using TALLENEX.Shared.Geometry;

    public class RotateTool : UserTool
    {
        /// <summary>
        /// Null after activation, so the first move event only stores a position.
        /// </summary>
        System.Drawing.Point? mLastMouseLocation;

        public RotateTool(View3DControl view3DControl)
            : base(view3DControl)
        {
            LoadCursor("Cursors.Selection.cur");
        }

        public override bool AllowViewChange()
        {
            return true;
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            if (mLastMouseLocation.HasValue)
            {
                // Delta since the previous move, so (200, 120) to (195, 130) gives (-5, 10); it is
                // passed with the client rectangle to Camera.Rotate.
                System.Drawing.Point difference = new System.Drawing.Point(e.Location.X - mLastMouseLocation.Value.X, e.Location.Y - mLastMouseLocation.Value.Y);
                bool invalidate = false;

                // A repaint is requested only when Camera.Rotate reports a change.
                if (e.Button == MouseButtons.Left)
                    invalidate = mControl.Camera.Rotate(difference, mControl.ClientRectangle);

                if (invalidate)
                {
                    mControl.Invalidate();
                }
            }

            // Tracked on every move, so drags are measured from the last hover point.
            mLastMouseLocation = e.Location;
        }

        public override void OnToolActivate()
        {
            mLastMouseLocation = null;
        }

        public override bool OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                System.Drawing.Point point = e.Location;
                point.Y = mControl.Height - point.Y;
                Vector2 mousePosition = new Vector2(point.X, point.Y);
                mControl.Pick(mousePosition, View3DControl.PickType.RightClick);
            }
            else
            {
                // Other buttons don't pick; they only set PickHandled.
                PickHandled = true;
            }
            return false;
        }
    }
}
