/*
 * Two-click zoom window for View3DControl. The first left click fixes one corner, and each later
 * mouse move draws a selection marquee from that corner to the cursor. The second left click
 * removes the marquee, zooms the camera to the rectangle within the client area and repaints. A
 * press of any other button ends the tool without zooming, and OnMouseDown returns true when the
 * tool has finished.
 */
namespace TALLENEX.Shared.Graphics3D
{
    using System.Drawing;
    using System.Windows.Forms;

    public class WindowInTool : UserTool
    {
        private System.Drawing.Point mFirstMouseDown;
        /// <summary>
        /// Counts left presses; 1 means a corner is fixed and 2 means the tool is done.
        /// </summary>
        private int mNumMouseDown;
        private System.Drawing.Point mMousePos;
        private bool mShownMarquee;

        public WindowInTool(View3DControl control) : base(control)
        {
            // The tool is marked temporary and given its own cursor.
            mTemporaryTool = true;
            LoadCursor("Cursors.WindowIn.cur");
        }

        public override bool OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                mNumMouseDown++;
                if (mNumMouseDown == 1)
                {
                    mFirstMouseDown = e.Location;
                    mMousePos = mFirstMouseDown;
                }
                else
                {
                    // Clears the marquee only if a mouse move showed one after the first click.
                    if (mShownMarquee)
                    {
                        mControl.DisableSelectionMarquee();
                        mShownMarquee = false;
                    }
                    // Both clicks and the client rectangle go to the camera, which changes its own
                    // view; Invalidate then repaints with it.
                    mControl.Camera.WindowIn(mFirstMouseDown, e.Location, mControl.ClientRectangle);
                    mControl.Invalidate();
                }
            }
            else
            {
                // Sets the finishing count so the return below reports done without WindowIn being
                // called.
                mNumMouseDown = 2;
            }
            // Every press is marked handled, including the first corner click.
            base.PickHandled = true;
            return (mNumMouseDown == 2);
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            // Before the first click there is no corner, so moves are ignored.
            if (mNumMouseDown > 0)
            {
                mControl.EnableSelectionMarquee(mFirstMouseDown, e.Location);
                mShownMarquee = true;
                mMousePos = e.Location;
            }
        }

        public override void OnMouseUp(MouseEventArgs e)
        {
        }
    }
}
