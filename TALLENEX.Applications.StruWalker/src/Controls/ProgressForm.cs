using System.Drawing;
using System.Windows.Forms;

namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// A small dialog showing the progress of a long task: a picture, a caption and a progress
	/// bar, with a Cancel button when the task may be stopped.
	/// </summary>
	public class ProgressForm : Form
	{
		private PictureBox mPictureBox;
		private Label mCaptionLabel;
		private ProgressBar mProgressBar;
		private Button mCancelButton;

		public ProgressForm(string title, string caption, int maximum, bool allowCancel)
		{
			Text = title;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(380, allowCancel ? 120 : 90);

			mPictureBox = new PictureBox { Location = new Point(10, 10), Size = new Size(48, 48), SizeMode = PictureBoxSizeMode.Zoom };
			mCaptionLabel = new Label { Location = new Point(68, 10), Size = new Size(300, 30), Text = caption };
			mProgressBar = new ProgressBar { Location = new Point(68, 45), Size = new Size(300, 20), Maximum = maximum };
			Controls.Add(mPictureBox);
			Controls.Add(mCaptionLabel);
			Controls.Add(mProgressBar);

			if (allowCancel)
			{
				mCancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(293, 85), Size = new Size(75, 25) };
				Controls.Add(mCancelButton);
				CancelButton = mCancelButton;
			}
		}

		public Image ProgressPicture
		{
			get { return mPictureBox.Image; }
			set { mPictureBox.Image = value; }
		}

		public int ProgressMinimum
		{
			get { return mProgressBar.Minimum; }
			set { mProgressBar.Minimum = value; }
		}

		/// <summary>
		/// Values outside the bar's range are held at its ends.
		/// </summary>
		public int ProgressValue
		{
			get
			{
				return mProgressBar.Value;
			}
			set
			{
				mProgressBar.Value = System.Math.Max(mProgressBar.Minimum, System.Math.Min(mProgressBar.Maximum, value));
			}
		}
	}
}
