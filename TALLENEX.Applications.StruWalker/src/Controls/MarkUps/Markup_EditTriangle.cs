/*
 * Lets the user move, reshape or delete a triangle markup. Its MousePoints are point 0 and a base
 * of points 1 and 2, kept at one Y. Draw paints the bounds box, a move icon at the centre, a nail
 * at each point and a delete icon inside the bounds' bottom-right corner. MouseDown picks a
 * gesture from those spots within a 10-unit radius, MouseMove applies each cursor step, and
 * MouseUp ends the gesture or reports a delete. Resizing splits every change evenly between
 * opposite sides and calls the shape's Validate after each step.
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
	public class Markup_EditTriangle : EditMarkup, IMarkupEditing_Tool
	{
        enum Action
        {
            None,
            Moving,
            Expanding
        }

        /// <summary>
        /// Gesture chosen by MouseDown, applied by MouseMove and cleared by MouseUp.
        /// </summary>
        Action action;
        Point startpos;
        Point lastpos;
        /// <summary>
        /// Index 0 to 2 of the point being dragged while action is Expanding.
        /// </summary>
        int pointmoving;

		public Markup_EditTriangle(Markup_TriangleShape shape)
        {
            this.item = shape;
        }

        public override void Draw(Rectangle clientrectangle, View3DControl control, Vector4 windowmod)
        {
            Markup_TriangleShape shape = (Markup_TriangleShape)this.item;
            DrawBoundsBox(windowmod);
            Texture tex = Render.Factory.CreateTexture(Resources.Markup.Move, true, false);
            Point p = ModifyPoint(shape.Center, windowmod.Z, windowmod.X, windowmod.Y);
            Render.Impl.DrawImage(tex, new Rectangle(p.X - 10, p.Y - 10, 20, 20));
            for (int i = 0; i < 3; i++)
            {
                tex = Render.Factory.CreateTexture(Resources.Markup.Nail, true, false);
                Point m = ModifyPoint(shape.MousePoints[i], windowmod.Z, windowmod.X, windowmod.Y);
                Render.Impl.DrawImage(tex, new Rectangle(m.X - 10, m.Y - 10, 20, 20));
            }
            Rectangle bounds = shape.GetBoundingBox(windowmod);
            // The delete icon sits inside the bounds' bottom-right corner; its centre (Right - 10,
            // Bottom - 10) is what MouseDown and MouseUp test.
            bounds = new Rectangle(bounds.Right - 20, bounds.Bottom - 20, 20, 20);
            tex = Render.Factory.CreateTexture(Resources.Markup.Delete, true, false);
            Render.Impl.DrawImage(tex, bounds);
        }

        public override void MouseDown(Point position, MouseButtons button, Vector4 windowmod)
        {
            Rectangle bounds = item.GetBoundingBox(windowmod);
            Markup_TriangleShape shape = (Markup_TriangleShape)this.item;
            Vector2 startmouse = new Vector2(position.X - bounds.Left, bounds.Bottom - position.Y);
            Point translatecenter = ModifyPoint(shape.Center, windowmod.Z, windowmod.X, windowmod.Y);
            Vector2 center = new Vector2(translatecenter.X - position.X, translatecenter.Y - position.Y);
            action = Action.None;
            if (center.Length() < 10)
            {
                action = Action.Moving;
                startpos = position;
                lastpos = position;
            }
            // Points are tested after the centre, so a point hit overrides Moving, and the highest
            // index in range wins.
            for (int i = 0; i < 3; i++)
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
            Vector2 onewithtext = new Vector2(bounds.Right - 10 - position.X, bounds.Bottom - 10 - position.Y);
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
                    Markup_TriangleShape shape = (Markup_TriangleShape)this.item;
                    // The step is lastpos minus position, scaled through ModifyPoint by 1 /
                    // windowmod.Z; subtracting it from every point moves the whole triangle with
                    // the cursor.
                    Point delta = ModifyPoint(new Point(lastpos.X - position.X, lastpos.Y - position.Y), 1 / windowmod.Z, 0, 0);
                    Vector2 vector = new Vector2(delta.X, delta.Y);
                    for (int i = 0; i < 3; i++)
                    {
                        Point p = new Point((int)(shape.MousePoints[i].X - vector.X), (int)(shape.MousePoints[i].Y - vector.Y));
                        shape.MousePoints[i] = p;
                    }
                    lastpos = position;
                    break;
                case Action.Expanding:
                    shape = (Markup_TriangleShape)this.item;
                    Point changevector = new Point(lastpos.X - position.X, lastpos.Y - position.Y);
                    changevector = ModifyPoint(changevector, 1 / windowmod.Z, 0, 0);
                    // Every change is halved with integer division, which truncates toward zero,
                    // so a step of 5 moves by 2 and a step of 1 moves nothing.
                    switch (pointmoving)
                    {
                        // Dragging point 0 splits the vertical change between it and the base in
                        // opposite directions. A scaled change of (0, -10) raises point 0's Y by 5
                        // and lowers the base's Y by 5, so the gap between them changes by 10
                        // around the same middle.
                        case 0:
                            shape.MousePoints[0] = new Point(shape.MousePoints[0].X, shape.MousePoints[0].Y - changevector.Y / 2);
                            shape.MousePoints[1] = new Point(shape.MousePoints[1].X, shape.MousePoints[1].Y + changevector.Y / 2);
                            shape.MousePoints[2] = new Point(shape.MousePoints[2].X, shape.MousePoints[1].Y);
                            shape.Validate();
                            break;
                        // Half the change moves point 1 and the opposite half moves point 2 in X,
                        // so the base widens or narrows evenly. Point 2 copies point 1's Y, and
                        // point 0 is recentred over the base and moves opposite to it in Y.
                        case 1:
                            shape.MousePoints[1] = new Point(shape.MousePoints[1].X - changevector.X / 2, shape.MousePoints[1].Y - changevector.Y / 2);
                            shape.MousePoints[2] = new Point(shape.MousePoints[2].X + changevector.X / 2, shape.MousePoints[1].Y);
                            shape.MousePoints[0] = new Point((shape.MousePoints[1].X + shape.MousePoints[2].X) / 2, shape.MousePoints[0].Y + changevector.Y / 2);
                            shape.Validate();
                            break;
                        // Mirror of case 1 with the X signs swapped, so dragging point 2 outward
                        // also widens the base evenly on both sides.
                        case 2:
                            shape.MousePoints[1] = new Point(shape.MousePoints[1].X + changevector.X / 2, shape.MousePoints[1].Y - changevector.Y / 2);
                            shape.MousePoints[2] = new Point(shape.MousePoints[2].X - changevector.X / 2, shape.MousePoints[1].Y);
                            shape.MousePoints[0] = new Point((shape.MousePoints[1].X + shape.MousePoints[2].X) / 2, shape.MousePoints[0].Y + changevector.Y / 2);
                            shape.Validate();
                            break;
                    }
                    lastpos = position;
                    break;
            }
        }

        public override Markup_MouseUsedState MouseUp(Point position, MouseButtons button, Vector4 windowmod)
        {
            // A delete needs both the press and the release within 10 units of the delete icon's
            // centre; otherwise the flag is cleared.
            if (this.deleting)
            {
                Rectangle bounds = item.GetBoundingBox(windowmod);
                Vector2 up = new Vector2(bounds.Right - 10 - position.X, bounds.Bottom - 10 - position.Y);
                if (up.Length() < 10)
                {
                    return Markup_MouseUsedState.DELETE;
                }
            }
            this.deleting = false;
            // The press started no gesture, so the click is reported as not consumed.
            if (action == Action.None)
            {
                return Markup_MouseUsedState.UNUSED;
            }
            action = Action.None;
            return Markup_MouseUsedState.USED;
        }

    }
}
