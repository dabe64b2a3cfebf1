/*
 * Temporary tool that selects by circle. The first left click fixes the centre, moving the mouse
 * draws a white overlay circle through the cursor, and the second left click picks inside that
 * circle. A right click ends the tool without picking.
 */
namespace TALLENEX.Shared.Graphics3D
{
    using TALLENEX.Shared.Geometry;
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public class SelectionCircleTool : UserTool
    {
        protected Point mFirstMouseDown;
        /// <summary>
        /// Counts presses toward completion; it reaches 2 through the second left click or is
        /// forced to 2 by any right click.
        /// </summary>
        protected int mNumMouseDown;
        protected System.Drawing.Point mMousePos;

        public SelectionCircleTool(View3DControl control)
            : base(control)
        {
            mTemporaryTool = true;
            LoadCursor("Cursors.CircleSelection.cur");
        }

        public override bool OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (mNumMouseDown == 0)
                {
                    mFirstMouseDown = e.Location;
                    mMousePos = mFirstMouseDown;
                }
                else if (mNumMouseDown == 1)
                {
                    // The pick centre is the first click with Y flipped to bottom-up, and the
                    // radius is the screen distance between the two clicks. For example, a centre
                    // at (100, 100) and a second click at (103, 104) give a radius of 5.
                    Point point = mFirstMouseDown;
                    point.Y = mControl.ClientRectangle.Height - point.Y;

                    // First calculate the x and y distances.
                    double dx = (double)(mFirstMouseDown.X - e.Location.X);
                    double dy = (double)(mFirstMouseDown.Y - e.Location.Y);
                    double d = Math.Sqrt(dx * dx + dy * dy);

                    mControl.Pick(new Vector2(point.X, point.Y), new Vector2(d, d), View3DControl.PickType.Circle);
                }
                mNumMouseDown++;
            }
            else if (e.Button == MouseButtons.Right)
            {
                mNumMouseDown = 2;
            }

            // Reports completion by either path, left or right.
            return mNumMouseDown == 2;
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            if (mNumMouseDown > 0)
            {
                // The circle is drawn only when the control lets a scene overlay start, and it
                // uses unflipped window coordinates in screen space.
                if (mControl.StartSceneOverlay())
                {
                    Render.Impl.PushScreenSpace(true);
                    Render.Impl.SetColor(System.Drawing.Color.White);

                    double dx = (double)(mFirstMouseDown.X - e.Location.X);
                    double dy = (double)(mFirstMouseDown.Y - e.Location.Y);
                    double r = Math.Sqrt(dx * dx + dy * dy);

                    Render.Impl.DrawShapeCircle(mFirstMouseDown, r);
                    Render.Impl.PopScreenSpace();
                    mControl.EndSceneOverlay();
                }

                mMousePos = e.Location;
            }
        }
    }
}
