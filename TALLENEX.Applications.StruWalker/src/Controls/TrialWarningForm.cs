/*
 * A dialog that tells the user how many trial days remain. The caller sets NumberOfDays before
 * showing it, OnLoad writes that count into the instruction label, and clicking the buy-now panel
 * opens the address held in the StruWalker settings. The single OK button serves as both accept
 * and cancel button, so Enter and Escape both close the form with DialogResult.OK.
 */
using TALLENEX.Applications.StruWalker.Controls.Properties;
using TALLENEX.Shared.Controls;
using TALLENEX.Shared.Controls.Forms;
using System;
using System.ComponentModel;
using Infragistics.Win;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using TALLENEX.Shared.StruCad;
using System.Diagnostics;

namespace TALLENEX.Applications.StruWalker.Controls
{
    public class TrialWarningForm : BaseForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private ACUltraButton mOKButton;
        private ACUltraLabel mInstructionLabel;
        private System.Windows.Forms.Panel mBuyNowPanel;

        public TrialWarningForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must be set before the form is shown, since OnLoad reads it once and does not refresh
        /// the label if it changes later.
        /// </summary>
        public double NumberOfDays
        {
            get;
            set;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Rounding uses MidpointRounding.ToEven, so halves go to the nearest even number: 2.5
            // days shows as 2 and 3.5 days as 4. The result is cast to int before it is placed
            // into the caption format.
            mInstructionLabel.Text = String.Format(StruCadSystemStrings.TrialRemainingCaption,(int) Math.Round(NumberOfDays, MidpointRounding.ToEven));
        }

        private void BuyNowButton_Click(object sender, EventArgs e)
        {
            // Hands the configured address to Process.Start when the buy-now panel is clicked.
            Process.Start(Core.Properties.StruWalkerSettings.Default.BuyStruWalkerURL);
        }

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrialWarningForm));
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            this.mOKButton = new ACUltraButton();
            this.mInstructionLabel = new ACUltraLabel();
            this.mBuyNowPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // mOKButton
            // 
            resources.ApplyResources(this.mOKButton, "mOKButton");
            this.mOKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.mOKButton.Name = "mOKButton";
            this.mOKButton.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
            // 
            // mInstructionLabel
            // 
            resources.ApplyResources(this.mInstructionLabel, "mInstructionLabel");
            appearance1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            resources.ApplyResources(appearance1, "appearance1");
            appearance1.ForceApplyResources = "FontData|";
            this.mInstructionLabel.Appearance = appearance1;
            this.mInstructionLabel.Name = "mInstructionLabel";
            // 
            // mBuyNowPanel
            // 
            this.mBuyNowPanel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.mBuyNowPanel, "mBuyNowPanel");
            this.mBuyNowPanel.Name = "mBuyNowPanel";
            this.mBuyNowPanel.Click += new System.EventHandler(this.BuyNowButton_Click);
            // 
            // TrialWarningForm
            // 
            this.AcceptButton = this.mOKButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.mOKButton;
            this.Controls.Add(this.mBuyNowPanel);
            this.Controls.Add(this.mInstructionLabel);
            this.Controls.Add(this.mOKButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = false;
            this.Name = "TrialWarningForm";
            this.ShowInTaskbar = true;
            this.ResumeLayout(false);
        }
    }
}
