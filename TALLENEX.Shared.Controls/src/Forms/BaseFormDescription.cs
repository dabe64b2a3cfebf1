/*
 * Adds a white, bordered formatted link label docked across the top of a help-aware form, with
 * placeholder text for derived forms to replace with an icon and description. Its
 * InitializeComponent runs after the base form's own setup.
 */
namespace TALLENEX.Shared.Controls.Forms
{
	using TALLENEX.Shared.StruCad;
	using Constants = TALLENEX.Shared.StruCad.Constants;
	using System.ComponentModel;

	public class BaseFormDescription : BaseForm
	{
		/// <summary>
		/// Sized automatically, so the band at the top of the form grows with its text.
		/// </summary>
		protected Infragistics.Win.FormattedLinkLabel.UltraFormattedLinkLabel mFormattedLinkLabel;

		private System.ComponentModel.IContainer components = null;

		#region Construction

		public BaseFormDescription() : this(Constants.UserInterface.DefaultContextHelpID)
		{
		}

	
		/// <summary>
		/// Creates the form with the given context help ID.
		/// </summary>
		/// <param name="contextHelpID"></param>
        public BaseFormDescription(int contextHelpID) : base(contextHelpID)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			
		}

		#endregion




		#region Required Designer Code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.mFormattedLinkLabel = new Infragistics.Win.FormattedLinkLabel.UltraFormattedLinkLabel();
            this.SuspendLayout();
            // 
            // mFormattedLinkLabel
            // 
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            appearance2.BackColor = System.Drawing.Color.White;
            appearance2.BorderColor = System.Drawing.Color.LightBlue;
            appearance2.FontData.Name = "Segoe UI";
            appearance2.FontData.SizeInPoints = 8F;
            appearance2.TextHAlignAsString = "Left";
            appearance2.TextVAlignAsString = "Middle";
            this.mFormattedLinkLabel.Appearance = appearance2;
            this.mFormattedLinkLabel.AutoSize = true;
            this.mFormattedLinkLabel.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.mFormattedLinkLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.mFormattedLinkLabel.Location = new System.Drawing.Point(0, 0);
            this.mFormattedLinkLabel.Name = "mFormattedLinkLabel";
            this.mFormattedLinkLabel.Size = new System.Drawing.Size(284, 17);
            this.mFormattedLinkLabel.TabIndex = 0;
            this.mFormattedLinkLabel.TabStop = true;
            this.mFormattedLinkLabel.Value = "Icon plus description goes here...";
            // 
            // BaseFormDescription
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 264);
            this.Controls.Add(this.mFormattedLinkLabel);
            this.Name = "BaseFormDescription";
            this.Text = "BaseFormDescription";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion


		#region Dispose

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion
	

	}
}
