/*
 * Shows a registration prompt. The Register button opens the registration website. The Continue
 * button carries dialog result OK and shows a notice that a restart is needed.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using TALLENEX.Shared.Controls;
using TALLENEX.Shared.Controls.Forms;
using TALLENEX.Shared.Controls.Licensing;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.StruCad.Constants;
using TALLENEX.Shared.Utility;

namespace TALLENEX.Applications.StruWalker.Controls
{
	public partial class RegistrationPromptForm : BaseForm
	{
		public RegistrationPromptForm()
		{
			this.InitializeComponent();

			// The placeholder is matched case-insensitively and replaced only once product data
			// has loaded; otherwise the resource text is shown unchanged.
			if (ProductData.Initialised)
				mInstructionLabel.Text = mInstructionLabel.Text.Replace("bim-review", ProductData.ProductName, StringComparison.InvariantCultureIgnoreCase);
		}

		private void RegisterButton_Click(object sender, EventArgs e)
		{
			// Opens the registration address through the system's default handler.
			Process.Start(StruWalkerLicensing.StruWalkerRegistrationWebsite);
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			// Use the default restart message
			string messageString = StruCadSystemStrings.RegisterRequiresRestartCaption;

			// However, if the ProductData data structure has been initialised, use the product name in the default message
			if (ProductData.Initialised)
				messageString = messageString.Replace("bim-review", ProductData.ProductName, StringComparison.InvariantCultureIgnoreCase);

			MessageBox.Show(messageString, StruCadSystemStrings.RegisterRequiresRestartTitleCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
	}
}
