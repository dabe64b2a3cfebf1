namespace TALLENEX.Shared.Controls
{
    partial class LegendElement
    {
        private System.Windows.Forms.Panel mColourPanel;
        private Infragistics.Win.FormattedLinkLabel.UltraFormattedLinkLabel mLegendLabel;
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LegendElement));
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            this.mColourPanel = new System.Windows.Forms.Panel();
            this.mLegendLabel = new Infragistics.Win.FormattedLinkLabel.UltraFormattedLinkLabel();
            this.SuspendLayout();
            // 
            // mColourPanel
            // 
            this.mColourPanel.BackColor = System.Drawing.Color.Red;
            this.mColourPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.mColourPanel, "mColourPanel");
            this.mColourPanel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.mColourPanel.Name = "mColourPanel";
            this.mColourPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.ColourPanel_Paint);
            this.mColourPanel.Click += new System.EventHandler(this.ColourPanel_Click);
            // 
            // mLegendLabel
            // 
            appearance1.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            resources.ApplyResources(appearance1, "appearance1");
            this.mLegendLabel.Appearance = appearance1;
            resources.ApplyResources(this.mLegendLabel, "mLegendLabel");
            this.mLegendLabel.Name = "mLegendLabel";
            this.mLegendLabel.TabStop = true;
            // 
            // LegendElement
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.mLegendLabel);
            this.Controls.Add(this.mColourPanel);
            this.MinimumSize = new System.Drawing.Size(50, 10);
            this.Name = "LegendElement";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
