/*
 * Turns left-button gestures in the 3D view into point or rectangle picks, and right presses into
 * contextual picks. A left press records the screen position. Moving more than 5 pixels from it on
 * either axis switches to rectangle mode and shows the marquee. The left release then picks either
 * a point at the press position or a rectangle spanning press and release. The recorded press
 * position is the state shared by all three mouse handlers, and while it is set the tool refuses
 * view changes.
 */
using System;
using System.Drawing;
using TALLENEX.Shared.Geometry;

using System.Windows.Forms;
using TALLENEX.Shared.Controls.Forms;

namespace TALLENEX.Shared.Graphics3D
{
    public class SelectionMultiPurpose : UserTool
    {
        /// <summary>
        /// Non-null only between a left press and the matching left release.
        /// </summary>
        private Point? mMouseDownPosition = null; //indicates left mouse is down; x-y of mouse position
        /// <summary>
        /// Set once a drag passes the 5-pixel threshold and cleared on each new left press, so it
        /// describes only the current gesture.
        /// </summary>
        private bool mWindowSelect = false;

        public SelectionMultiPurpose(View3DControl control)
            : base(control)
        {
            LoadCursor("Cursors.Selection.cur");
        }

        public override bool OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left) //level 1 point select
            {
                mMouseDownPosition = e.Location;
                mWindowSelect = false;
            }
            else if(e.Button == MouseButtons.Right) //contextual pick
            {
                Point mousePos = e.Location;
                // Screen y grows downward but pick coordinates count from the bottom, e.g. y=20 on
                // a 300-high control becomes 280.
                mousePos.Y = mControl.Height - mousePos.Y; //invert to bottom-up y values
                Vector2 pickPoint = new Vector2(mousePos.X, mousePos.Y);

                mControl.Pick(pickPoint, View3DControl.PickType.RightClick);
            }

            return false;
        }

        public override void OnMouseUp(MouseEventArgs e)
        {
            // The marquee is hidden on any button release in rectangle mode, before the button is
            // checked.
            if (mWindowSelect)
                mControl.DisableSelectionMarquee();

            if (e.Button == MouseButtons.Left && mMouseDownPosition != null)
            {
                if (mWindowSelect)
                {
                    //select from window
                    Point beginPos = (Point)mMouseDownPosition;
                    Point endPos = e.Location;
                    beginPos.Y = mControl.Height - beginPos.Y; //invert to bottom-up y values
                    endPos.Y = mControl.Height - endPos.Y;

                    // Centre and size of the rectangle, e.g. flipped press (10,280) and release
                    // (50,200) give centre (30,240) and size (40,80).
                    Vector2 pickPoint = new Vector2((beginPos.X + endPos.X) * 0.5, (beginPos.Y + endPos.Y) * 0.5);
                    Vector2 pickSize = new Vector2(Math.Abs(beginPos.X - endPos.X), Math.Abs(beginPos.Y - endPos.Y));
                    View3DControl.PickType pickType;
                    // Dragging rightward gives a Cross pick; dragging leftward, or ending at the
                    // same X, gives a Window pick.
                    if (endPos.X > beginPos.X)
                        pickType = View3DControl.PickType.Cross;
                    else
                        pickType = View3DControl.PickType.Window;

                    mControl.Pick(pickPoint, pickSize, pickType);
                }
                else
                {
                    // A plain click picks at the press position, not the release position.
                    Point mousePos = (Point)mMouseDownPosition;
                    mousePos.Y = mControl.Height - mousePos.Y; //invert to bottom-up y values
                    Vector2 pickPoint = new Vector2(mousePos.X, mousePos.Y);

                    mControl.Pick(pickPoint, View3DControl.PickType.Point);
                }

                // Clearing ends the gesture, so later moves show no marquee and AllowViewChange
                // returns true again.
                mMouseDownPosition = null;
            }
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            if (mMouseDownPosition != null)
            {
                int diffX = e.Location.X - mMouseDownPosition.Value.X;
                int diffY = e.Location.Y - mMouseDownPosition.Value.Y;
                // Movement of exactly 5 pixels on both axes still counts as a click.
                if (Math.Abs(diffX) > 5 || Math.Abs(diffY) > 5)
                {
                    // The marquee takes unflipped screen coordinates, unlike Pick.
                    mControl.EnableSelectionMarquee((Point)mMouseDownPosition, e.Location);
                    mWindowSelect = true;
                }
            }
        }

        public override bool AllowViewChange()
        {
            if (mMouseDownPosition != null)
                return false;
            else
                return true;
        }
    }
}
