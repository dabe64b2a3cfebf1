namespace TALLENEX.Shared.Controls.Forms
{
    partial class GridOptionsForm
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GridOptionsForm));
            Infragistics.Win.UltraWinTree.Override _mColumnTree_Override = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.Appearance _mColumnTree_Override_SelectedNodeAppearance = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinScrollBar.ScrollBarLook _mColumnTree_ScrollBarLook = new Infragistics.Win.UltraWinScrollBar.ScrollBarLook();
            this.mOKButton = new TALLENEX.Shared.Controls.ACUltraButton();
            this.mColumnTree = new TALLENEX.Shared.Controls.ACUltraTree();
            ((System.ComponentModel.ISupportInitialize)(this.mColumnTree)).BeginInit();
            this.SuspendLayout();
            // 
            // mOKButton
            // 
            resources.ApplyResources(this.mOKButton, "mOKButton");
            this.mOKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.mOKButton.Name = "mOKButton";
            this.mOKButton.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
            // 
            // mColumnTree
            // 
            resources.ApplyResources(this.mColumnTree, "mColumnTree");
            this.mColumnTree.HideSelection = false;
            this.mColumnTree.Name = "mColumnTree";
            _mColumnTree_Override.NodeStyle = Infragistics.Win.UltraWinTree.NodeStyle.CheckBox;
            _mColumnTree_Override_SelectedNodeAppearance.BackColor = System.Drawing.SystemColors.Highlight;
            _mColumnTree_Override.SelectedNodeAppearance = _mColumnTree_Override_SelectedNodeAppearance;
            _mColumnTree_Override.SelectionType = Infragistics.Win.UltraWinTree.SelectType.Extended;
            this.mColumnTree.Override = _mColumnTree_Override;
            _mColumnTree_ScrollBarLook.ViewStyle = Infragistics.Win.UltraWinScrollBar.ScrollBarViewStyle.VisualStudio2005;
            this.mColumnTree.ScrollBarLook = _mColumnTree_ScrollBarLook;
            this.mColumnTree.ScrollBounds = Infragistics.Win.UltraWinTree.ScrollBounds.None;
            this.mColumnTree.AfterCheck += new Infragistics.Win.UltraWinTree.AfterNodeChangedEventHandler(this.ColumnTree_AfterCheck);
            // 
            // GridOptionsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mColumnTree);
            this.Controls.Add(this.mOKButton);
            this.Name = "GridOptionsForm";
            ((System.ComponentModel.ISupportInitialize)(this.mColumnTree)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private ACUltraButton mOKButton;
        private ACUltraTree mColumnTree;
    }
}
