/*
 * Pans the camera by the mouse movement between successive move events while the left button is
 * held; right-clicks run a right-click pick instead.
 */
using System.Windows.Forms;
namespace TALLENEX.Shared.Graphics3D
{
    using TALLENEX.Shared.Geometry;

    public class PanTool : UserTool
    {
        /// <summary>
        /// Location from the previous move event. It is null after activation, so the first move
        /// only records a position and causes no jump.
        /// </summary>
        System.Drawing.Point? mLastMouseLocation;

        public PanTool(View3DControl view3DControl)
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
                // Per-event delta in window pixels: moving from (100, 50) to (110, 45) gives (10,
                // -5).
                System.Drawing.Point difference = new System.Drawing.Point(e.Location.X - mLastMouseLocation.Value.X, e.Location.Y - mLastMouseLocation.Value.Y);
                bool invalidate = false;

                // A repaint is requested only when Camera.Pan reports that the view changed.
                if (e.Button == System.Windows.Forms.MouseButtons.Left)
                    invalidate = mControl.Camera.Pan(difference, mControl.ClientRectangle);

                if (invalidate)
                {
                    mControl.Invalidate();
                }
            }

            // Updated even with no button held, so a drag's first delta is measured from the last
            // hover position.
            mLastMouseLocation = e.Location;
        }

        public override void OnToolActivate()
        {
            mLastMouseLocation = null;
        }

        public override bool OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                System.Drawing.Point point = e.Location;
                // Y is flipped against the control's full height here, not against the client
                // rectangle.
                point.Y = mControl.Height - point.Y;
                Vector2 mousePosition = new Vector2(point.X, point.Y);
                mControl.Pick(mousePosition, View3DControl.PickType.RightClick);
            }
            else
            {
                PickHandled = true;
            }
            return false;
        }
    }
}
