namespace TALLENEX.Applications.StruWalker.Controls
{
    partial class DateDisplayControl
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
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DateDisplayControl));
            this.mDateLabel = new TALLENEX.Shared.Controls.ACUltraLabel();
            this.SuspendLayout();
            // 
            // mDateLabel
            // 
            this.mDateLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            appearance1.BackColor = System.Drawing.Color.Transparent;
            appearance1.TextHAlignAsString = "Center";
            appearance1.TextVAlignAsString = "Middle";
            this.mDateLabel.Appearance = appearance1;
            this.mDateLabel.BorderStyleOuter = Infragistics.Win.UIElementBorderStyle.TwoColor;
            this.mDateLabel.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mDateLabel.Location = new System.Drawing.Point(3, 3);
            this.mDateLabel.Name = "mDateLabel";
            this.mDateLabel.Size = new System.Drawing.Size(306, 23);
            this.mDateLabel.TabIndex = 0;
            this.mDateLabel.Click += new System.EventHandler(this.mDateLabel_Click);
            // 
            // DateDisplayControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.mDateLabel);
            this.Name = "DateDisplayControl";
            this.Size = new System.Drawing.Size(314, 29);
            this.ResumeLayout(false);
        }

        private TALLENEX.Shared.Controls.ACUltraLabel mDateLabel;
    }
}
