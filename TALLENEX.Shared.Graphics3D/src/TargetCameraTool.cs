/*
 * Temporary tool that retargets the camera with one click: it picks the scene location under the
 * cursor and, if one is found, makes it the camera target.
 */
namespace TALLENEX.Shared.Graphics3D
{
    using TALLENEX.Shared.Geometry;
    using System.Drawing;
    using System.Windows.Forms;

    public class TargetCameraTool : UserTool
    {
        public TargetCameraTool(View3DControl control)
            : base(control)
        {
            mTemporaryTool = true;
            LoadCursor("Cursors.PickPoint.cur");
        }

        public override bool OnMouseDown(MouseEventArgs e)
        {
            Point point = e.Location;
            point.Y = mControl.ClientRectangle.Height - point.Y;
            Vector2 mousePosition = new Vector2(point.X, point.Y);

            // Y is flipped to bottom-up before the location pick; a null result means nothing was
            // hit, and the camera stays put.
            Vector3? vector = mControl.Pick(mousePosition, View3DControl.PickType.GetLocation);
            if (vector.HasValue)
            {
                // Whether the change animates follows View3DControl.AnimateViews.
                mControl.Camera.SetTarget(vector.Value, View3DControl.AnimateViews);
                mControl.Invalidate();
            }

            // Done on every press, hit or miss: the pick is marked handled, the cursor resets to
            // the arrow and true is returned.
            PickHandled = true;
            mControl.Cursor = Cursors.Arrow;
            return true;
        }

        public override bool AllowViewChange()
        {
            return true;
        }
    }
}
