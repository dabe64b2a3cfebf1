using System;
using System.Drawing;
using System.Windows.Forms;

namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// The buttons shown over the view while a markup is drawn: one completes the markup, the
	/// other deletes the red line being edited.
	/// </summary>
	public class MarkUpEditControl : UserControl
	{
		public event EventHandler OnMarkUpCompleteClicked;

		public event EventHandler OnRedlineDeleteClicked;

		public MarkUpEditControl()
		{
			Size = new Size(170, 30);
			Button completeButton = new Button { Text = "Complete", Location = new Point(0, 0), Size = new Size(80, 28) };
			Button deleteButton = new Button { Text = "Delete", Location = new Point(88, 0), Size = new Size(80, 28) };
			completeButton.Click += (sender, e) => OnMarkUpCompleteClicked?.Invoke(this, EventArgs.Empty);
			deleteButton.Click += (sender, e) => OnRedlineDeleteClicked?.Invoke(this, EventArgs.Empty);
			Controls.Add(completeButton);
			Controls.Add(deleteButton);
		}
	}
}
