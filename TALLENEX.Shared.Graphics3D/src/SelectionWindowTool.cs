/*
 * Temporary tool that picks everything inside a rectangle whose two corners are set by left
 * presses. mNumMouseDown drives it: 0 waits for the first corner, 1 waits for the second, and
 * OnMouseDown returns true once the count reaches 2. A right press jumps straight to 2 without
 * picking. The start-point constructor begins at 1 with Cross selection; the other constructor
 * begins at 0 with the given type. Between presses the marquee follows the cursor.
 */
using System;
using System.Drawing;
using TALLENEX.Shared.Geometry;

using System.Windows.Forms;
using TALLENEX.Shared.Controls.Forms;

namespace TALLENEX.Shared.Graphics3D
{
    public class SelectionWindowTool : UserTool
    {
        protected Point mFirstMouseDown;
        protected Point mMousePos;
        protected Selection mSelectType;
        /// <summary>
        /// Left presses so far; 2 marks the tool as finished.
        /// </summary>
        protected int mNumMouseDown;
        /// <summary>
        /// Lets the second press hide the marquee only if a move actually showed it.
        /// </summary>
        private bool mShownMarquee;

        public SelectionWindowTool(View3DControl control, Point pntStart) : base(control)
        {
            mTemporaryTool = true;
            mFirstMouseDown = pntStart;
            mMousePos = pntStart;
            mSelectType = Selection.Cross;
            mNumMouseDown = 1;
            LoadCursor("Cursors.CrossSelection.cur");
        }

        public SelectionWindowTool(View3DControl control, Selection selectType)
            : base(control)
        {
            mTemporaryTool = true;
            mSelectType = selectType;
            if (selectType == Selection.Cross)
                LoadCursor("Cursors.CrossSelection.cur");
            else
                LoadCursor("Cursors.WindowSelection.cur");
        }

        public Selection SelectType { get { return mSelectType; } }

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
                    if (mShownMarquee)
                    {
                        mControl.DisableSelectionMarquee();
                        mShownMarquee = false;
                    }

                    // The first corner may come from the constructor, so a single press can
                    // complete the rectangle.
                    Point beginPos = mFirstMouseDown;
                    Point endPos = e.Location;
                    beginPos.Y = mControl.ClientRectangle.Height - beginPos.Y; //invert to bottom-up y values
                    endPos.Y = mControl.ClientRectangle.Height - endPos.Y;

                    // Corners flipped to (0,100) and (40,20) give centre (20,60) and size (40,80).
                    Vector2 pickPoint = new Vector2(0.5f * (beginPos.X + endPos.X), 0.5f * (beginPos.Y + endPos.Y));
                    Vector2 pickSize = new Vector2(Math.Abs(endPos.X - beginPos.X), Math.Abs(endPos.Y - beginPos.Y));

                    View3DControl.PickType pickType;
                    // The pick type is fixed by the constructor and does not depend on the drag
                    // direction.
                    if (mSelectType == Selection.Cross)
                        pickType = View3DControl.PickType.Cross;
                    else
                        pickType = View3DControl.PickType.Window;

                    mControl.Pick(pickPoint, pickSize, pickType);
                }

                mNumMouseDown++;
            }
            else if(e.Button == MouseButtons.Right) //exit
            {
                mNumMouseDown = 2;
            }

            return mNumMouseDown == 2;
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            // The marquee is shown only once the first corner exists.
            if (mNumMouseDown > 0)
            {
                mControl.EnableSelectionMarquee(mFirstMouseDown, e.Location);
                mShownMarquee = true;
                mMousePos = e.Location;
            }
        }
    }
}
