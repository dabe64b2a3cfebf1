using System.Drawing;
using System.Windows.Forms;

namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// A small window showing that work of unknown length is going on: a message over a moving
	/// bar.
	/// </summary>
	public class ActivityIndicatorForm : Form
	{
		public ActivityIndicatorForm(string title, string message)
		{
			Text = title;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(340, 80);
			Controls.Add(new Label { Location = new Point(10, 10), Size = new Size(320, 30), Text = message });
			Controls.Add(new ProgressBar { Location = new Point(10, 45), Size = new Size(320, 20), Style = ProgressBarStyle.Marquee, MarqueeAnimationSpeed = 30 });
		}
	}
}
