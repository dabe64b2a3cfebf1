namespace TALLENEX.Shared.Controls.Forms
{
    partial class BackupRestore
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BackupRestore));
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinEditors.EditorButton editorButton1 = new Infragistics.Win.UltraWinEditors.EditorButton();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinListView.UltraListViewSubItemColumn ultraListViewSubItemColumn1 = new Infragistics.Win.UltraWinListView.UltraListViewSubItemColumn("Size");
            Infragistics.Win.UltraWinListView.UltraListViewSubItemColumn ultraListViewSubItemColumn2 = new Infragistics.Win.UltraWinListView.UltraListViewSubItemColumn("DateModified");
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            this.mDirectoryLabel = new ACUltraLabel();
            this.mDirectory = new ACUltraTextBox();
            this.mExistingBackupsLabel = new ACUltraLabel();
            this.mBackupsView = new ACUltraListView();
            this.mFilenameLabel = new ACUltraLabel();
            this.mFileName = new ACUltraTextBox();
            this.mCancelButton = new ACUltraButton();
            this.mOKButton = new ACUltraButton();
            this.mRefreshButton = new ACUltraButton();
            ((System.ComponentModel.ISupportInitialize)(this.mDirectory)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mBackupsView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mFileName)).BeginInit();
            this.SuspendLayout();

            appearance2.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(appearance2.FontData, "appearance2.FontData");
            resources.ApplyResources(appearance2, "appearance2");
            appearance2.ForceApplyResources = "FontData|";
            this.mDirectoryLabel.Appearance = appearance2;
            resources.ApplyResources(this.mDirectoryLabel, "mDirectoryLabel");
            this.mDirectoryLabel.Name = "mDirectoryLabel";

            resources.ApplyResources(this.mDirectory, "mDirectory");
            this.mDirectory.BindingColumnName = "";
            this.mDirectory.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            resources.ApplyResources(appearance4, "appearance4");
            resources.ApplyResources(appearance4.FontData, "appearance4.FontData");
            appearance4.ForceApplyResources = "FontData|";
            editorButton1.Appearance = appearance4;
            resources.ApplyResources(editorButton1, "editorButton1");
            this.mDirectory.ButtonsRight.Add(editorButton1);
            this.mDirectory.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2007;
            this.mDirectory.IsEmailAddress = false;
            this.mDirectory.Name = "mDirectory";
            this.mDirectory.ShowOverflowIndicator = true;
            this.mDirectory.Watermark = "";
            this.mDirectory.WatermarkColor = System.Drawing.Color.Silver;
            this.mDirectory.WatermarkItalic = false;
            this.mDirectory.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Directory_KeyDown);
            this.mDirectory.EditorButtonClick += new Infragistics.Win.UltraWinEditors.EditorButtonEventHandler(this.Directory_EditorButtonClick);

            appearance3.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(appearance3.FontData, "appearance3.FontData");
            resources.ApplyResources(appearance3, "appearance3");
            appearance3.ForceApplyResources = "FontData|";
            this.mExistingBackupsLabel.Appearance = appearance3;
            resources.ApplyResources(this.mExistingBackupsLabel, "mExistingBackupsLabel");
            this.mExistingBackupsLabel.Name = "mExistingBackupsLabel";

            resources.ApplyResources(this.mBackupsView, "mBackupsView");
            this.mBackupsView.ItemSettings.AllowEdit = Infragistics.Win.DefaultableBoolean.False;
            this.mBackupsView.ItemSettings.SelectionType = Infragistics.Win.UltraWinListView.SelectionType.Single;
            this.mBackupsView.MainColumn.DataType = typeof(string);
            this.mBackupsView.MainColumn.Text = resources.GetString("mBackupsView.MainColumn.Text");
            this.mBackupsView.Name = "mBackupsView";
            this.mBackupsView.ScrollBarLook.ViewStyle = Infragistics.Win.UltraWinScrollBar.ScrollBarViewStyle.Office2007;
            ultraListViewSubItemColumn1.DataType = typeof(long);
            ultraListViewSubItemColumn1.Key = "Size";
            resources.ApplyResources(ultraListViewSubItemColumn1, "ultraListViewSubItemColumn1");
            ultraListViewSubItemColumn2.DataType = typeof(System.DateTime);
            ultraListViewSubItemColumn2.Key = "DateModified";
            resources.ApplyResources(ultraListViewSubItemColumn2, "ultraListViewSubItemColumn2");
            this.mBackupsView.SubItemColumns.AddRange(new Infragistics.Win.UltraWinListView.UltraListViewSubItemColumn[] {
            ultraListViewSubItemColumn1,
            ultraListViewSubItemColumn2});
            this.mBackupsView.View = Infragistics.Win.UltraWinListView.UltraListViewStyle.Details;
            this.mBackupsView.ViewSettingsTiles.SubItemsVisibleByDefault = true;
            this.mBackupsView.ItemSelectionChanged += new Infragistics.Win.UltraWinListView.ItemSelectionChangedEventHandler(this.BackupsView_ItemSelectionChanged);

            resources.ApplyResources(this.mFilenameLabel, "mFilenameLabel");
            appearance1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            resources.ApplyResources(appearance1, "appearance1");
            appearance1.ForceApplyResources = "FontData|";
            this.mFilenameLabel.Appearance = appearance1;
            this.mFilenameLabel.Name = "mFilenameLabel";

            resources.ApplyResources(this.mFileName, "mFileName");
            this.mFileName.BindingColumnName = "";
            this.mFileName.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.mFileName.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2007;
            this.mFileName.IsEmailAddress = false;
            this.mFileName.Name = "mFileName";
            this.mFileName.Watermark = "";
            this.mFileName.WatermarkColor = System.Drawing.Color.Silver;
            this.mFileName.WatermarkItalic = false;

            resources.ApplyResources(this.mCancelButton, "mCancelButton");
            this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancelButton.Name = "mCancelButton";
            this.mCancelButton.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;

            resources.ApplyResources(this.mOKButton, "mOKButton");
            this.mOKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.mOKButton.Name = "mOKButton";
            this.mOKButton.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
            this.mOKButton.Click += new System.EventHandler(this.OKButton_Click);

            resources.ApplyResources(this.mRefreshButton, "mRefreshButton");
            this.mRefreshButton.Name = "mRefreshButton";
            this.mRefreshButton.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
            this.mRefreshButton.Click += new System.EventHandler(this.RefreshButton_Click);

            this.AcceptButton = this.mOKButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.mCancelButton;
            this.Controls.Add(this.mRefreshButton);
            this.Controls.Add(this.mOKButton);
            this.Controls.Add(this.mCancelButton);
            this.Controls.Add(this.mFileName);
            this.Controls.Add(this.mFilenameLabel);
            this.Controls.Add(this.mBackupsView);
            this.Controls.Add(this.mExistingBackupsLabel);
            this.Controls.Add(this.mDirectory);
            this.Controls.Add(this.mDirectoryLabel);
            this.Name = "BackupRestore";
            this.Load += new System.EventHandler(this.BackupRestore_Load);
            ((System.ComponentModel.ISupportInitialize)(this.mDirectory)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mBackupsView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mFileName)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private ACUltraLabel mDirectoryLabel;
        private ACUltraTextBox mDirectory;
        private ACUltraLabel mExistingBackupsLabel;
        private ACUltraListView mBackupsView;
        private ACUltraLabel mFilenameLabel;
        private ACUltraTextBox mFileName;
        private ACUltraButton mCancelButton;
        private ACUltraButton mOKButton;
        private ACUltraButton mRefreshButton;
    }
}
