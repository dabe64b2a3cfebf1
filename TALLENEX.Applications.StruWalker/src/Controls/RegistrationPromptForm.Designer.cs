namespace TALLENEX.Applications.StruWalker.Controls
{
	partial class RegistrationPromptForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RegistrationPromptForm));
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            this.mInstructionLabel = new TALLENEX.Shared.Controls.ACUltraLabel();
            this.mContinueButton = new TALLENEX.Shared.Controls.ACUltraButton();
            this.mRegisterButton = new TALLENEX.Shared.Controls.ACUltraButton();
            this.SuspendLayout();
            // 
            // mInstructionLabel
            // 
            appearance1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            resources.ApplyResources(appearance1, "appearance1");
            appearance1.ForceApplyResources = "FontData|";
            this.mInstructionLabel.Appearance = appearance1;
            resources.ApplyResources(this.mInstructionLabel, "mInstructionLabel");
            this.mInstructionLabel.Name = "mInstructionLabel";
            // 
            // mContinueButton
            // 
            this.mContinueButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.mContinueButton, "mContinueButton");
            this.mContinueButton.Name = "mContinueButton";
            this.mContinueButton.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
            this.mContinueButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // mRegisterButton
            // 
            resources.ApplyResources(this.mRegisterButton, "mRegisterButton");
            this.mRegisterButton.Name = "mRegisterButton";
            this.mRegisterButton.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
            this.mRegisterButton.Click += new System.EventHandler(this.RegisterButton_Click);
            // 
            // RegistrationPromptForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mRegisterButton);
            this.Controls.Add(this.mContinueButton);
            this.Controls.Add(this.mInstructionLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "RegistrationPromptForm";
            this.ShowInTaskbar = true;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.ResumeLayout(false);

		}

		#endregion

		private TALLENEX.Shared.Controls.ACUltraLabel mInstructionLabel;
		private TALLENEX.Shared.Controls.ACUltraButton mContinueButton;
		private TALLENEX.Shared.Controls.ACUltraButton mRegisterButton;
	}
}
