/*
 * Lets the user move, resize or delete a rectangle markup with the mouse. Draw paints the bounds
 * box, a move icon at the shape's centre, a nail at each of the four corner points, and a delete
 * icon just past the bounds' bottom-right corner. MouseDown hit-tests those same spots within a
 * 10-unit radius and records the chosen gesture in action. MouseMove applies each cursor step to
 * the shape's MousePoints until MouseUp ends the gesture and reports the click as used, unused or
 * a delete. The calls are expected in the order down, moves, up, since action, lastpos and
 * deleting carry state between them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TALLENEX.Applications.StruWalker.Controls.MarkUps;
using TALLENEX.Applications.StruWalker.Controls.Resources;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;

namespace TALLENEX.Applications.StruWalker.Controls.MarkUps
{
	public class Markup_EditRectangle : EditMarkup, IMarkupEditing_Tool
	{
        /// <summary>
        /// Gesture chosen by MouseDown and carried out by MouseMove until MouseUp sets it back to
        /// None.
        /// </summary>
        enum Action
        {
            None,
            Moving,
            Expanding
        }

        Action action;
        Point startpos;
        /// <summary>
        /// Cursor position at the previous MouseDown or MouseMove; each move applies only the
        /// change since then, so the shape follows the cursor step by step.
        /// </summary>
        Point lastpos;
        /// <summary>
        /// Index 0 to 3 of the corner being dragged while action is Expanding.
        /// </summary>
        int pointmoving;

		public Markup_EditRectangle(Markup_RectangleShape shape)
        {
            this.item = shape;
        }

        public override void Draw(Rectangle clientrectangle, View3DControl control, Vector4 windowmod)
        {
            Markup_RectangleShape shape = (Markup_RectangleShape)this.item;
            DrawBoundsBox(windowmod);
            Texture tex = Render.Factory.CreateTexture(Resources.Markup.Move, true, false);
            // The centre is converted with ModifyPoint and the 20x20 move icon is centred on it,
            // matching the 10-unit hit radius MouseDown uses for moving.
            Point p = ModifyPoint(new Point((int)shape.Center.X, (int)shape.Center.Y), windowmod.Z, windowmod.X, windowmod.Y);
            Render.Impl.DrawImage(tex, new Rectangle(p.X - 10, p.Y - 10, 20, 20));
            for(int i = 0; i < 4; i++)
            {
                tex = Render.Factory.CreateTexture(Resources.Markup.Nail, true, false);
                Point m = ModifyPoint(shape.MousePoints[i], windowmod.Z, windowmod.X, windowmod.Y);
                Render.Impl.DrawImage(tex, new Rectangle(m.X - 8, m.Y - 10, 20, 20));
            }
            Rectangle bounds = shape.GetBoundingBox(windowmod);
            // The delete icon's 20x20 square starts 20 in from the bounds' right edge and at the
            // bottom edge, so its centre (Right - 10, Bottom + 10) is the point MouseDown and
            // MouseUp test for deleting.
            bounds = new Rectangle(bounds.Right - 20, bounds.Bottom, 20, 20);
            tex = Render.Factory.CreateTexture(Resources.Markup.Delete, true, false);
            Render.Impl.DrawImage(tex, bounds);
        }

        public override void MouseDown(Point position, MouseButtons button, Vector4 windowmod)
        {
            Rectangle bounds = item.GetBoundingBox(windowmod);
            Markup_RectangleShape shape = (Markup_RectangleShape)this.item;
            Vector2 startmouse = new Vector2(position.X - bounds.Left, bounds.Bottom - position.Y);
            Point translatecenter = ModifyPoint(new Point((int)shape.Center.X, (int)shape.Center.Y), windowmod.Z, windowmod.X, windowmod.Y);
            // Offset from the converted centre to the cursor; a press within 10 units of the
            // centre starts a move.
            Vector2 center = new Vector2(translatecenter.X - position.X, translatecenter.Y - position.Y);
            action = Action.None;
            if (center.Length() < 10)
            {
                action = Action.Moving;
                startpos = position;
                lastpos = position;
            }
            // Corners are tested after the centre, so a corner hit overrides Moving, and if
            // several corners are in range the highest index wins.
            for (int i = 0; i < 4; i++)
            {
                Point m = ModifyPoint(shape.MousePoints[i], windowmod.Z, windowmod.X, windowmod.Y);
                Vector2 mouse = new Vector2(m.X - position.X, m.Y - position.Y);
                if (mouse.Length() < 10)
                {
                    action = Action.Expanding;
                    pointmoving = i;
                    startpos = position;
                    lastpos = position;
                }
            }
            // The delete test runs last and only sets the flag; any action chosen above stays in
            // place.
            Vector2 onewithtext = new Vector2(bounds.Right - 10 - position.X, bounds.Bottom + 10 - position.Y);
            if (onewithtext.Length() < 10)
            {
                this.deleting = true;
                return;
            }
            this.deleting = false;
        }

        public override void MouseMove(Point position, MouseButtons button, Vector4 windowmod)
        {
            switch (action)
            {
                case Action.None:
                    break;
                case Action.Moving:
                    Markup_RectangleShape shape = (Markup_RectangleShape)this.item;
                    // The step is lastpos minus position, scaled through ModifyPoint by 1 /
                    // windowmod.Z with zero offset. Subtracting it moves the points the same way
                    // as the cursor: a step from (100,100) to (110,95) gives (-10,5) before
                    // scaling, so the points shift by +10 in X and -5 in Y.
                    Point movevector = ModifyPoint(new Point(lastpos.X - position.X, lastpos.Y - position.Y), 1 / windowmod.Z, 0, 0);
                    Vector2 vector = new Vector2(movevector.X, movevector.Y);
                    for (int i = 0; i < 4; i++)
                    {
                        Point p = new Point((int)(shape.MousePoints[i].X - vector.X), (int)(shape.MousePoints[i].Y - vector.Y));
                        shape.MousePoints[i] = p;
                    }
                    lastpos = position;
                    break;
                case Action.Expanding:
                    shape = (Markup_RectangleShape)this.item;
                    Point changevector = new Point(lastpos.X - position.X, lastpos.Y - position.Y);
                    changevector = ModifyPoint(changevector, 1 / windowmod.Z, 0, 0);
                    // The corners stay axis-aligned: 0 and 1 share an X, as do 2 and 3; 1 and 2
                    // share a Y, as do 0 and 3, with 0 and 3 at the larger Y. Each case moves the
                    // dragged corner, clamps it so the rectangle stays at least 30 units wide and
                    // high, then copies its X and Y into the two neighbouring corners, leaving the
                    // opposite corner fixed.
                    switch (pointmoving)
                    {
                        case 0:
                            shape.MousePoints[0] = new Point(shape.MousePoints[0].X - changevector.X, shape.MousePoints[0].Y - changevector.Y);
                            // Example: with corner 3 at X = 50, dragging corner 0 to X = 40 is
                            // clamped back to 50 - 30 = 20.
                            if (shape.MousePoints[0].X + 30 > shape.MousePoints[3].X)
                            {
                                shape.MousePoints[0] = new Point(shape.MousePoints[3].X - 30, shape.MousePoints[0].Y);
                            }
                            if (shape.MousePoints[0].Y - 30 < shape.MousePoints[1].Y)
                            {
                                shape.MousePoints[0] = new Point(shape.MousePoints[0].X, shape.MousePoints[1].Y + 30);
                            }
                            // Neighbours are updated after both clamps, so they take the clamped
                            // values and the sides stay straight.
                            shape.MousePoints[1] = new Point(shape.MousePoints[0].X, shape.MousePoints[1].Y);
                            shape.MousePoints[3] = new Point(shape.MousePoints[3].X, shape.MousePoints[0].Y);
                            break;
                        case 1:
                            shape.MousePoints[1] = new Point(shape.MousePoints[1].X - changevector.X, shape.MousePoints[1].Y - changevector.Y);
                            if (shape.MousePoints[1].X + 30 > shape.MousePoints[2].X)
                            {
                                shape.MousePoints[1] = new Point(shape.MousePoints[2].X - 30, shape.MousePoints[1].Y);
                            }
                            if (shape.MousePoints[1].Y + 30 > shape.MousePoints[0].Y)
                            {
                                shape.MousePoints[1] = new Point(shape.MousePoints[1].X, shape.MousePoints[0].Y - 30);
                            }
                            shape.MousePoints[0] = new Point(shape.MousePoints[1].X, shape.MousePoints[0].Y);
                            shape.MousePoints[2] = new Point(shape.MousePoints[2].X, shape.MousePoints[1].Y);
                            break;
                        case 2:
                            shape.MousePoints[2] = new Point(shape.MousePoints[2].X - changevector.X, shape.MousePoints[2].Y - changevector.Y);
                            if (shape.MousePoints[2].X - 30 < shape.MousePoints[1].X)
                            {
                                shape.MousePoints[2] = new Point(shape.MousePoints[1].X + 30, shape.MousePoints[2].Y);
                            }
                            if (shape.MousePoints[2].Y + 30 > shape.MousePoints[3].Y)
                            {
                                shape.MousePoints[2] = new Point(shape.MousePoints[2].X, shape.MousePoints[3].Y - 30);
                            }
                            shape.MousePoints[1] = new Point(shape.MousePoints[1].X, shape.MousePoints[2].Y);
                            shape.MousePoints[3] = new Point(shape.MousePoints[2].X, shape.MousePoints[3].Y);
                            break;
                        case 3:
                            shape.MousePoints[3] = new Point(shape.MousePoints[3].X - changevector.X, shape.MousePoints[3].Y - changevector.Y);
                            if (shape.MousePoints[3].X - 30 < shape.MousePoints[0].X)
                            {
                                shape.MousePoints[3] = new Point(shape.MousePoints[0].X + 30, shape.MousePoints[3].Y);
                            }
                            if (shape.MousePoints[3].Y - 30 < shape.MousePoints[2].Y)
                            {
                                shape.MousePoints[3] = new Point(shape.MousePoints[3].X, shape.MousePoints[2].Y + 30);
                            }
                            shape.MousePoints[0] = new Point(shape.MousePoints[0].X, shape.MousePoints[3].Y);
                            shape.MousePoints[2] = new Point(shape.MousePoints[3].X, shape.MousePoints[2].Y);
                            break;
                    }
                    lastpos = position;
                    break;
            }
        }

        public override Markup_MouseUsedState MouseUp(Point position, MouseButtons button, Vector4 windowmod)
        {
            // A delete needs both the press and the release within 10 units of the delete icon's
            // centre; releasing elsewhere falls through and clears the flag.
            if (this.deleting)
            {
                Rectangle bounds = item.GetBoundingBox(windowmod);
                Vector2 up = new Vector2(bounds.Right - 10 - position.X, bounds.Bottom + 10 - position.Y);
                if (up.Length() < 10)
                {
                    return Markup_MouseUsedState.DELETE;
                }
            }
            this.deleting = false;
            // The press started no gesture, so the caller is told the click was not consumed.
            if (action == Action.None)
            {
                return Markup_MouseUsedState.UNUSED;
            }
            // Clearing action stops later MouseMove calls from changing the shape until the next
            // press starts a gesture.
            action = Action.None;
            return Markup_MouseUsedState.USED;
        }

    }
}
