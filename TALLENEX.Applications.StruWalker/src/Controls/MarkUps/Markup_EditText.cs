/*
 * Lets the user move, delete or retype a text markup. Draw paints the bounds box with a move icon
 * at the bottom-left and a delete icon at the bottom-right. MouseDown hit-tests those icons, and
 * MouseMove shifts the shape's TextPoints while moving. MouseUp receives the text-entry control
 * and window rectangle and, on a release over the middle of the bounds, places that control over
 * the text through StartTextControl. The control is reached by reflection through a MarkUpText
 * property and FinishEditEvent and CancelEditEvent events. The finish, leave and cancel handlers
 * each detach all three handlers before hiding the control.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using TALLENEX.Applications.StruWalker.Controls.MarkUps;
using TALLENEX.Applications.StruWalker.Controls.Resources;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;

namespace TALLENEX.Applications.StruWalker.Controls.MarkUps
{
	public class Markup_EditText : EditMarkup, IMarkupEditing_Tool
	{
        enum Action
        {
            None,
            Moving,
            Expanding,
            EditText
        }

        Action action;
        Point startpos;
        Point lastpos;
        /// <summary>
        /// Text-entry control supplied by MouseUp; it stays null until the first MouseUp, and
        /// StartTextControl and every handler need it set.
        /// </summary>
        Control control;
        /// <summary>
        /// Window rectangle from the last MouseUp; its height positions the control in
        /// StartTextControl.
        /// </summary>
        Rectangle window;

		public Markup_EditText(Markup_TextShape shape)
        {
            this.item = shape;
            this.control = null;
            this.window = new Rectangle();
        }

        /// <summary>
        /// Raised by FinishEditEvent and also called directly by MouseDown with the control as
        /// sender, so the sender must be a ContainerControl. Handlers are detached first, and an
        /// empty MarkUpText leaves the shape's text unchanged.
        /// </summary>
        private void TextControl_Finished(object sender, EventArgs e)
        {
            this.DetachTextControl();
            ((ContainerControl)sender).Validate();
            string text = this.control.GetType().GetProperty("MarkUpText").GetValue(this.control, null).ToString();
            if (text != String.Empty)
            {
                ((Markup_TextShape)this.item).Text = text;
            }
            this.action = Action.None;
            this.control.Visible = false;
        }

        /// <summary>
        /// Runs when the control loses focus and commits its text the same way as
        /// TextControl_Finished.
        /// </summary>
        private void TextControl_Leave(object sender, EventArgs e)
        {
            this.DetachTextControl();
            ((ContainerControl)sender).Validate();
            string text = this.control.GetType().GetProperty("MarkUpText").GetValue(this.control, null).ToString();
            if (text != String.Empty)
            {
                ((Markup_TextShape)this.item).Text = text;
            }
            this.action = Action.None;
            this.control.Visible = false;
        }

        /// <summary>
        /// Discards the edit: the control's text is not copied back to the shape.
        /// </summary>
        private void TextControl_Cancel(object sender, EventArgs e)
        {
            this.DetachTextControl();
            ((ContainerControl)sender).Validate();
            this.action = Action.None;
            this.control.Visible = false;
        }

        /// <summary>
        /// Requires control to be set by MouseUp. Handlers are attached here and removed by each
        /// handler, so repeated edit sessions do not pile up subscriptions.
        /// </summary>
        private void StartTextControl(Vector4 windowmod)
        {
            Markup_TextShape shape = (Markup_TextShape)this.item;
            Rectangle bounds = shape.GetBoundingBox(windowmod);
            MethodInfo info = this.GetType().GetMethod("TextControl_Finished", BindingFlags.Instance | BindingFlags.NonPublic);
            MethodInfo info2 = this.GetType().GetMethod("TextControl_Cancel", BindingFlags.Instance | BindingFlags.NonPublic);
            // GetEvent returns null when the control's type has no event of that name, so the
            // delegate creation below would then throw.
            EventInfo control_finished = this.control.GetType().GetEvent("FinishEditEvent");
            EventInfo control_cancel = this.control.GetType().GetEvent("CancelEditEvent");
            Delegate del_finished = Delegate.CreateDelegate(control_finished.EventHandlerType, this, info);
            Delegate del_cancel = Delegate.CreateDelegate(control_cancel.EventHandlerType, this, info2);
            control_finished.AddEventHandler(control, del_finished);
            this.control.Leave += new EventHandler(this.TextControl_Leave);
            control_cancel.AddEventHandler(control, del_cancel);
            // The shape's current text is preloaded so the user edits it rather than starting from
            // blank.
            this.control.GetType().GetProperty("MarkUpText").SetValue(this.control, shape.Text, null);
            // The control's Y is the window height minus bounds.Bottom: with a 600-high window and
            // bounds.Bottom = 400, the control is placed at Y = 200.
            this.control.Location = new Point(bounds.Left, this.window.Height - bounds.Bottom);
            // The control is at least 200 wide and takes the bounds' width only when that is
            // wider.
            if (bounds.Width > 200)
            {
                control.Width = bounds.Width;
            }
            else
            {
                control.Width = 200;
            }
            this.control.Height = bounds.Height;
            this.control.BringToFront();
            this.control.BackColor = Color.Transparent;
            this.control.Visible = true;
        }

        private void DetachTextControl()
        {
            // New delegates over the same instance and method compare equal to those added in
            // StartTextControl, which is what lets RemoveEventHandler and -= remove them.
            MethodInfo info = this.GetType().GetMethod("TextControl_Finished", BindingFlags.Instance | BindingFlags.NonPublic);
            MethodInfo info2 = this.GetType().GetMethod("TextControl_Cancel", BindingFlags.Instance | BindingFlags.NonPublic);
            EventInfo control_finished = this.control.GetType().GetEvent("FinishEditEvent");
            EventInfo control_cancel = this.control.GetType().GetEvent("CancelEditEvent");
            Delegate del_finished = Delegate.CreateDelegate(control_finished.EventHandlerType, this, info);
            Delegate del_cancel = Delegate.CreateDelegate(control_cancel.EventHandlerType, this, info2);
            control_finished.RemoveEventHandler(control, del_finished);
            this.control.Leave -= new EventHandler(this.TextControl_Leave);
            control_cancel.RemoveEventHandler(control, del_cancel);
        }

        public override void Draw(Rectangle clientrectangle, View3DControl control, Vector4 windowmod)
        {
            Markup_TextShape shape = (Markup_TextShape)this.item;
            DrawBoundsBox(windowmod);
            Rectangle bounds = shape.GetBoundingBox(windowmod);
            Texture tex = Render.Factory.CreateTexture(Resources.Markup.Move, true, false);
            Point p = ModifyPoint(shape.Center, windowmod.Z, windowmod.X, windowmod.Y);
            // The move icon's 20x20 square starts at the bounds' left and bottom edges, so its
            // centre (Left + 10, Bottom + 10) is what MouseDown tests for moving.
            Render.Impl.DrawImage(tex, new Rectangle(bounds.Left, bounds.Bottom, 20, 20));
            bounds = new Rectangle(bounds.Right - 20, bounds.Bottom, 20, 20);
            tex = Render.Factory.CreateTexture(Resources.Markup.Delete, true, false);
            Render.Impl.DrawImage(tex, bounds);
        }

        public override void MouseDown(Point position, MouseButtons button, Vector4 windowmod)
        {
            Rectangle bounds = item.GetBoundingBox(windowmod);
            Markup_TextShape shape = (Markup_TextShape)this.item;
            // While an edit is open, any press commits it and does nothing else.
            if (action == Action.EditText)
            {
                this.TextControl_Finished(this.control, new EventArgs());
                return;
            }
            Vector2 startmouse = new Vector2(position.X - bounds.Left, bounds.Bottom - position.Y);
            Point translatecenter = ModifyPoint(shape.Center, windowmod.Z, windowmod.X, windowmod.Y);
            // Moving starts only from within 10 units of the bottom-left move icon's centre.
            Vector2 center = new Vector2(bounds.Left + 10 - position.X, bounds.Bottom + 10 - position.Y);
            action = Action.None;
            if (center.Length() < 10)
            {
                action = Action.Moving;
                startpos = position;
                lastpos = position;
            }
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
                    Markup_TextShape shape = (Markup_TextShape)this.item;
                    Point delta = ModifyPoint(new Point(lastpos.X - position.X, lastpos.Y - position.Y), 1 / windowmod.Z, 0, 0);
                    Vector2 vector = new Vector2(delta.X, delta.Y);
                    // TextPoints is a Vector2, and the new coordinates are truncated to whole
                    // numbers before being stored.
                    Vector2 p = new Vector2((int)(shape.TextPoints.X - vector.X), (int)(shape.TextPoints.Y - vector.Y));
                    shape.TextPoints = p;
                    lastpos = position;
                    break;
            }
        }

        /// <summary>
        /// The control and window are stored on every release, so StartTextControl and the handlers
        /// use the latest ones.
        /// </summary>
        public override Markup_MouseUsedState MouseUp(Point position, MouseButtons button, Control newControl, Rectangle window, Vector4 windowmod)
        {
            this.control = newControl;
            this.window = window;
            Rectangle bounds = item.GetBoundingBox(windowmod);
            if (this.deleting)
            {
                Vector2 up = new Vector2(bounds.Right - 10 - position.X, bounds.Bottom + 10 - position.Y);
                if (up.Length() < 10)
                {
                    return Markup_MouseUsedState.DELETE;
                }
            }
            // A release strictly inside the bounds, excluding a 20-unit strip at each side, opens
            // the editor. Because the action checks follow, this path still reports USED and
            // resets action to None.
            if (position.X > bounds.Left + 20 && position.X < bounds.Right - 20 && position.Y > bounds.Top && position.Y < bounds.Bottom)
            {
                action = Action.EditText;
                StartTextControl(windowmod);
            }
            this.deleting = false;
            if (action == Action.None)
            {
                return Markup_MouseUsedState.UNUSED;
            }
            action = Action.None;
            return Markup_MouseUsedState.USED;
        }
    }
}
