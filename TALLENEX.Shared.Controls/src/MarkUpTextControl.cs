/*
 * A user control filled by a multiline text box, used as an overlay for typing a note. The host
 * sets MarkUpText, shows the control, which then takes focus, and listens for the two events. When
 * one of them fires, the host reads MarkUpText, or drops it on cancel. MarkUpFont exposes the
 * box's font, which is fixed in the constructor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TALLENEX.Shared.Controls
{
    /// <summary>
    /// Overlay box in which the text of a mark-up note is typed. Enter finishes the edit
    /// (Shift+Enter and Ctrl+Enter start a new line), Escape cancels it.
    /// </summary>
    public class MarkUpTextControl : UserControl
    {
        private TextBox mTextBox;

        public event EventHandler FinishEditEvent;
        public event EventHandler CancelEditEvent;

        public MarkUpTextControl()
        {
            mTextBox = new TextBox();
            mTextBox.Multiline = true;
            // AcceptsReturn lets Enter reach KeyDown in the box, instead of pressing a form's
            // accept button.
            mTextBox.AcceptsReturn = true;
            mTextBox.Dock = DockStyle.Fill;
            mTextBox.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            mTextBox.KeyDown += new KeyEventHandler(TextBox_KeyDown);
            Controls.Add(mTextBox);
            Size = new Size(200, 40);
        }

        public string MarkUpText
        {
            get { return mTextBox.Text; }
            set
            {
                mTextBox.Text = value;
                // With all the text selected, the first key typed replaces the whole note.
                mTextBox.SelectAll();
            }
        }

        public Font MarkUpFont
        {
            get { return mTextBox.Font; }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                // Focus is taken each time the control becomes visible, so the host only has to
                // toggle Visible to start an edit.
                mTextBox.Focus();
            }
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && !e.Control && !e.Shift)
            {
                // Stops the box from also inserting a line break for this Enter.
                e.SuppressKeyPress = true;
                if (FinishEditEvent != null)
                {
                    FinishEditEvent(this, EventArgs.Empty);
                }
            }
            else if (e.KeyCode == Keys.Escape)
            {
                // Stops the key from reaching the box after the cancel event.
                e.SuppressKeyPress = true;
                if (CancelEditEvent != null)
                {
                    CancelEditEvent(this, EventArgs.Empty);
                }
            }
        }
    }
}
