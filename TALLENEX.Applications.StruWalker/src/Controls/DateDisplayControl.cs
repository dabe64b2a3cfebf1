/*
 * Bordered display control whose DateString property reads and writes the text of its centred
 * label; the label's click handler does nothing.
 */
using System;

using TALLENEX.Shared.Controls.BaseControls;


namespace TALLENEX.Applications.StruWalker.Controls
{
    public partial class DateDisplayControl : BaseControl
    {
        public DateDisplayControl()
        {
            InitializeComponent();
        }
        public string DateString
        {
            get { return mDateLabel.Text; }
            set { mDateLabel.Text = value; }
        }

        private void mDateLabel_Click(object sender, EventArgs e)
        {
        }
    }
}
