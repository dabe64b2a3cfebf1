/*
 * Zooms the camera by vertical mouse movement while the left button is held, and does a contextual
 * pick on a right press. The last mouse position is cleared on activation, so the first move only
 * records a position.
 */
using System.Drawing;

using System.Windows.Forms;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Graphics3D
{
    public class ZoomTool : UserTool
    {
        private Point? mLastMouseLocation = null;
        public ZoomTool(View3DControl view3DControl)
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
            if (mLastMouseLocation != null)
            {
                Point diff = new Point(e.Location.X - mLastMouseLocation.Value.X,
                    e.Location.Y - mLastMouseLocation.Value.Y);

                // The zoom is driven by the vertical delta per move event, e.g. 30 for a move from
                // y=100 to y=130, together with the client height. The view is redrawn only when
                // Zoom returns true.
                bool change = false;
                if (e.Button == MouseButtons.Left)
                    change = mControl.Camera.Zoom(diff.Y, mControl.ClientRectangle.Height);

                if (change)
                    mControl.Invalidate();
            }

            // Updated on every move, even with no button held, so a drag never jumps by the
            // distance moved beforehand.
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
                Point mousePos = e.Location;
                mousePos.Y = mControl.Height - mousePos.Y; //invert to bottom-up y values
                Vector2 pickPoint = new Vector2(mousePos.X, mousePos.Y);

                mControl.Pick(pickPoint, View3DControl.PickType.RightClick);
            }
            else
                PickHandled = true;

            return false;
        }
    }
}
