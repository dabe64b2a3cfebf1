/*
 * Lets a user build a mapping expression from a grid's column captions and hands it back to the
 * caller's text box. Captions are appended to a private edit box in brackets, joined by " + ", and
 * the caller's text box changes only when OK is clicked.
 */
using System;
using System.Windows.Forms;

namespace TALLENEX.Shared.Controls.Forms
{
    public partial class BaseColumnMappingForm : BaseForm
    {
        private ACUltraTextBox mTextBox;
        private ACUltraGrid mGrid;

        /// <summary>
        /// Seeds the edit box with the caller's current text and lists only band 0's captions; a
        /// grid with no bands leaves the list empty.
        /// </summary>
        public BaseColumnMappingForm(ACUltraGrid lgrdGrid, ref ACUltraTextBox lobjTextbox)
        {
            InitializeComponent();
            mTextBox = lobjTextbox;
            mGrid = lgrdGrid;
            this.txtMapping.Text = lobjTextbox.Text;

            if (mGrid.DisplayLayout.Bands.Count > 0)
            {
                for (int i = 0; i < mGrid.DisplayLayout.Bands[0].Columns.Count; i++)
                {
                    lstListBox.Items.Add(mGrid.DisplayLayout.Bands[0].Columns[i].Header.Caption);
                }
            }
        }

        
        #region Events
        private void btnAdd_Click(object sender, EventArgs e)
        {
            AddColumn();
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            this.txtMapping.Text = string.Empty;
        }

        private void lstListBox_DoubleClick(object sender, EventArgs e)
        {
            AddColumn();
        }

        private void AddColumn()
        {
            if (lstListBox.SelectedItem == null)
                return;

            if (this.txtMapping.Text == string.Empty)
            {
                this.txtMapping.Text = "[" + lstListBox.SelectedItem.ToString() + "]";
                return;
            }

            // For example, "[Name]" followed by selecting "Age" gives "[Name] + [Age]".
            this.txtMapping.Text += " + [" + lstListBox.SelectedItem.ToString() + "]";
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Cancel closes without touching mTextBox, so only this path writes the edited text
            // back.
            mTextBox.Text = txtMapping.Text;
            this.Close();
        }
        #endregion
    }
}
