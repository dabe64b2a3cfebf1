namespace TALLENEX.Applications.StruWalker.Controls
{
    partial class ClashNotesEditControl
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ClashNotesEditControl));
            this.mNotesTextBox = new TALLENEX.Shared.Controls.ACUltraTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.mNotesTextBox)).BeginInit();
            this.SuspendLayout();
            // 
            // mNotesTextBox
            // 
            resources.ApplyResources(this.mNotesTextBox, "mNotesTextBox");
            this.mNotesTextBox.BindingColumnName = "";
            this.mNotesTextBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.mNotesTextBox.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2007;
            this.mNotesTextBox.IsEmailAddress = false;
            this.mNotesTextBox.Name = "mNotesTextBox";
            this.mNotesTextBox.Watermark = "";
            this.mNotesTextBox.WatermarkColor = System.Drawing.Color.Silver;
            this.mNotesTextBox.WatermarkItalic = false;
            this.mNotesTextBox.TextChanged += new System.EventHandler(this.NotesTextBox_TextChanged);
            this.mNotesTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.NotesTextBox_KeyDown);
            // 
            // ClashNotesEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mNotesTextBox);
            this.Name = "ClashNotesEditControl";
            ((System.ComponentModel.ISupportInitialize)(this.mNotesTextBox)).EndInit();
            this.ResumeLayout(false);
        }

        private TALLENEX.Shared.Controls.ACUltraTextBox mNotesTextBox;
    }
}
