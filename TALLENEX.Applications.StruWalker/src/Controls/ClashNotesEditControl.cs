/*
 * User control for editing one clash note in a single text box that grows to fit its text. Hosts
 * call StartEdit to focus and select the text, then listen for FinishEditEvent on Enter or on
 * focus loss, and for CancelEditEvent on Escape.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using TALLENEX.Shared.Controls;

namespace TALLENEX.Applications.StruWalker.Controls
{
    public partial class ClashNotesEditControl : UserControl
    {
        public event EventHandler FinishEditEvent;
        public event EventHandler CancelEditEvent;

        public ClashNotesEditControl()
        {
            InitializeComponent();
        }

        public string ClashResultNotesText
        {
            set { mNotesTextBox.Text = value; }
            get { return mNotesTextBox.Text; }
        }

        public void StartEdit()
        {
            this.mNotesTextBox.Focus();
            this.mNotesTextBox.SelectAll();
        }
        public void UpdateControlSize()
        {
            SizeF size;
            using (Graphics g = mNotesTextBox.CreateGraphics())
            {
                using (StringFormat format = new StringFormat(StringFormatFlags.MeasureTrailingSpaces))
                {
                    string s = mNotesTextBox.Text;
                    // Add a character to the end before measuring
                    s += ".";

                    // Because of the appended ".", an empty box still measures one character's
                    // height and width, and MeasureTrailingSpaces keeps trailing spaces in the
                    // width.
                    size = g.MeasureString(s, this.mNotesTextBox.Font,
                        PointF.Empty, format);
                }
            }
            // The cast truncates, so a measured width of 100.7 gives 100 + 30 = 130 pixels.
            this.Width = (int)size.Width + 30;      // add margin
            this.Height = (int)size.Height + 5;     // add margin
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);

            FinishEditEvent(this, EventArgs.Empty);
        }
        /// <summary>
        /// Resizes on every text change, so the box widens while the user types.
        /// </summary>
        private void NotesTextBox_TextChanged(object sender, EventArgs e)
        {
            UpdateControlSize();
        }
        private void NotesTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Ctrl+Enter and Shift+Enter do not finish the edit and are left to the text box.
                if ((!e.Control) && (!e.Shift))
                {
                    FinishEditEvent(this, EventArgs.Empty);
                }
            }
            else if (e.KeyCode == Keys.Escape)
            {
                CancelEditEvent(this, EventArgs.Empty);
            }
        }
    }
}
