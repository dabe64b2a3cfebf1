/*
 * A dialog that saves the column filters of one grid under names the user types, and loads them
 * back. Each set is written by the layout's Save with only the ColumnFilters category, into a file
 * in a SavedGridFilters folder under the folder that ApplicationFolders.GetTemporaryFolder gives.
 * PopulateList rebuilds the list from the files whose names start with this grid's prefix.
 * Construction, saving and deleting each refresh the list, and choosing an entry copies its name
 * into the text box, so Save then overwrites that set.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Infragistics.Win.UltraWinGrid;

using TALLENEX.Shared.StruCad;

namespace TALLENEX.Shared.Controls.Forms
{
    /// <summary>
    /// Keeps the column filters of a grid under names the user gives, and puts a kept set back on
    /// the grid. Each set is a file in the temporary folder, named after the grid and the set.
    /// </summary>
    public class SavedGridFiltersForm : BaseForm
    {
        private const string FiltersFolderName = "SavedGridFilters";
        private const string FilterFileExtension = ".filter";

        private ListBox mFiltersList;
        private TextBox mNameTextBox;
        private ACUltraButton mSaveButton;
        private ACUltraButton mApplyButton;
        private ACUltraButton mDeleteButton;
        private ACUltraButton mCloseButton;

        /// <summary>
        /// Its Name is part of every file name, so grids with different names keep separate sets.
        /// </summary>
        private ACUltraGrid mGrid = null;

        public SavedGridFiltersForm(ACUltraGrid grid)
        {
            InitializeComponent();
            mGrid = grid;
            PopulateList();
        }

        #region Private Methods

        private string FiltersFolder
        {
            get { return Path.Combine(ApplicationFolders.GetTemporaryFolder(), FiltersFolderName); }
        }

        private string GetFilterFileName(string name)
        {
            // For a grid named Parts and the set Open, this gives Parts_Open.filter inside
            // FiltersFolder.
            return Path.Combine(FiltersFolder, mGrid.Name + "_" + name + FilterFileExtension);
        }

        private void PopulateList()
        {
            mFiltersList.Items.Clear();
            // Nothing is listed until the first save has created the folder.
            if (Directory.Exists(FiltersFolder))
            {
                string prefix = mGrid.Name + "_";
                // Substring drops the grid prefix after the extension is removed, so
                // Parts_Open.filter is listed as Open.
                foreach (string file in Directory.GetFiles(FiltersFolder, prefix + "*" + FilterFileExtension))
                {
                    mFiltersList.Items.Add(Path.GetFileNameWithoutExtension(file).Substring(prefix.Length));
                }
            }
        }

        #endregion

        #region Event Handlers

        private void SaveButton_Click(object sender, EventArgs e)
        {
            string name = mNameTextBox.Text.Trim();
            // Empty names and names holding characters that a file name cannot take are ignored
            // with no message, since the name becomes part of the file name.
            if (name.Length == 0 || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                return;

            // Does nothing when the folder already exists.
            Directory.CreateDirectory(FiltersFolder);
            // FileMode.Create replaces a set that already has this name.
            using (FileStream fs = new FileStream(GetFilterFileName(name), FileMode.Create))
            {
                mGrid.DisplayLayout.Save(fs, PropertyCategories.ColumnFilters);
            }
            PopulateList();
            // Selecting the new entry can raise SelectedIndexChanged, which writes the same name
            // back into the text box.
            mFiltersList.SelectedItem = name;
        }

        private void ApplyButton_Click(object sender, EventArgs e)
        {
            if (mFiltersList.SelectedItem == null)
                return;

            using (FileStream fs = new FileStream(GetFilterFileName((string)mFiltersList.SelectedItem), FileMode.Open))
            {
                // Only the filter category is read, so the grid's other layout settings stay as
                // they are.
                mGrid.DisplayLayout.Load(fs, PropertyCategories.ColumnFilters);
            }
        }

        private void DeleteButton_Click(object sender, EventArgs e)
        {
            if (mFiltersList.SelectedItem == null)
                return;

            // After the refresh nothing is selected, but the text box still holds the deleted
            // name.
            File.Delete(GetFilterFileName((string)mFiltersList.SelectedItem));
            PopulateList();
        }

        private void FiltersList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (mFiltersList.SelectedItem != null)
            {
                mNameTextBox.Text = (string)mFiltersList.SelectedItem;
            }
        }

        #endregion

        private void InitializeComponent()
        {
            this.mFiltersList = new ListBox();
            this.mNameTextBox = new TextBox();
            this.mSaveButton = new ACUltraButton();
            this.mApplyButton = new ACUltraButton();
            this.mDeleteButton = new ACUltraButton();
            this.mCloseButton = new ACUltraButton();
            this.SuspendLayout();

            this.mFiltersList.Location = new Point(8, 8);
            this.mFiltersList.Name = "mFiltersList";
            this.mFiltersList.Size = new Size(200, 160);
            this.mFiltersList.SelectedIndexChanged += new EventHandler(this.FiltersList_SelectedIndexChanged);

            this.mNameTextBox.Location = new Point(8, 176);
            this.mNameTextBox.Name = "mNameTextBox";
            this.mNameTextBox.Size = new Size(200, 20);

            this.mSaveButton.Location = new Point(216, 174);
            this.mSaveButton.Name = "mSaveButton";
            this.mSaveButton.Size = new Size(75, 23);
            this.mSaveButton.Text = StruCadSystemStrings.SaveCaption;
            this.mSaveButton.Click += new EventHandler(this.SaveButton_Click);

            this.mApplyButton.Location = new Point(216, 8);
            this.mApplyButton.Name = "mApplyButton";
            this.mApplyButton.Size = new Size(75, 23);
            this.mApplyButton.Text = "Apply";
            this.mApplyButton.Click += new EventHandler(this.ApplyButton_Click);

            this.mDeleteButton.Location = new Point(216, 37);
            this.mDeleteButton.Name = "mDeleteButton";
            this.mDeleteButton.Size = new Size(75, 23);
            this.mDeleteButton.Text = "Delete";
            this.mDeleteButton.Click += new EventHandler(this.DeleteButton_Click);

            this.mCloseButton.DialogResult = DialogResult.OK;
            this.mCloseButton.Location = new Point(216, 208);
            this.mCloseButton.Name = "mCloseButton";
            this.mCloseButton.Size = new Size(75, 23);
            this.mCloseButton.Text = "Close";

            this.CancelButton = this.mCloseButton;
            this.ClientSize = new Size(299, 239);
            this.Controls.Add(this.mFiltersList);
            this.Controls.Add(this.mNameTextBox);
            this.Controls.Add(this.mSaveButton);
            this.Controls.Add(this.mApplyButton);
            this.Controls.Add(this.mDeleteButton);
            this.Controls.Add(this.mCloseButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "SavedGridFiltersForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
