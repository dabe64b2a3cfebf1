/*
 * Collects the path of the model's Google Earth package in a fixed-size dialog. The box starts
 * with the document's path with its extension changed, the browse button replaces it with a
 * save-dialog choice, and OK closes the dialog only when the chosen file's folder exists;
 * otherwise a warning is shown and the dialog stays open. Callers read KMZFileLocation after a
 * DialogResult of OK.
 */
using System;
using System.IO;
using System.Windows.Forms;
using TALLENEX.Shared.Controls.Forms;

namespace TALLENEX.Applications.StruWalker.Controls.Forms
{
	/// <summary>
	/// Asks where the Google Earth package (.kmz) of the model is written.
	/// </summary>
	public class GoogleEarthExportForm : BaseForm
	{
		private readonly TextBox mFileTextBox;

		public GoogleEarthExportForm(StruWalkerControl control)
		{
			Text = "Export to Google Earth";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MaximizeBox = false;
			MinimizeBox = false;
			ClientSize = new System.Drawing.Size(420, 90);

			Label label = new Label { Text = "Package file:", Left = 10, Top = 14, Width = 80 };
			mFileTextBox = new TextBox { Left = 90, Top = 10, Width = 280 };
			// The control or its document may be null; the box then starts empty.
			string documentPath = control != null && control.StruWalkerDocument != null ? control.StruWalkerDocument.DocumentPath : null;
			if (!string.IsNullOrEmpty(documentPath))
			{
				mFileTextBox.Text = Path.ChangeExtension(documentPath, GoogleEarthExport.ZippedKMLExtension);
			}
			Button browseButton = new Button { Text = "...", Left = 375, Top = 9, Width = 35 };
			browseButton.Click += BrowseButton_Click;
			Button okButton = new Button { Text = "OK", Left = 250, Top = 55, Width = 75 };
			okButton.Click += OkButton_Click;
			// Cancel closes through its DialogResult, while OK has none, so its click handler
			// alone decides whether the dialog closes.
			Button cancelButton = new Button { Text = "Cancel", Left = 335, Top = 55, Width = 75, DialogResult = DialogResult.Cancel };
			Controls.AddRange(new Control[] { label, mFileTextBox, browseButton, okButton, cancelButton });
			AcceptButton = okButton;
			CancelButton = cancelButton;
		}

		/// <summary>
		/// The package file chosen.
		/// </summary>
		public string KMZFileLocation
		{
			get { return mFileTextBox.Text; }
		}

		private void BrowseButton_Click(object sender, EventArgs e)
		{
			using (SaveFileDialog dialog = new SaveFileDialog())
			{
				dialog.Filter = "Google Earth package (*.kmz)|*.kmz";
				dialog.DefaultExt = GoogleEarthExport.ZippedKMLExtension;
				// Seeding the dialog with the current text opens it at the proposed folder and
				// name.
				dialog.FileName = mFileTextBox.Text;
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					mFileTextBox.Text = dialog.FileName;
				}
			}
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			// The export works in a folder beside the package, so the folder must exist.
			string folder = string.IsNullOrEmpty(KMZFileLocation) ? null : Path.GetDirectoryName(Path.GetFullPath(KMZFileLocation));
			// A null folder covers an empty box and a bare root path such as "C:\", for which
			// GetDirectoryName gives null.
			if (folder == null || !Directory.Exists(folder))
			{
				MessageBox.Show(this, "Choose a package file in an existing folder.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// Setting DialogResult closes the modal dialog.
			DialogResult = DialogResult.OK;
		}
	}
}
