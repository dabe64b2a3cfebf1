using System;

namespace TALLENEX.Applications.StruWalker.Controls
{
	public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);

	public delegate void CompleteEventHandler(object sender, EventArgs e);

	/// <summary>
	/// The progress of a background job: the phase it is in and how far that phase has got.
	/// </summary>
	public class ProgressEventArgs : EventArgs
	{
		public ProgressEventArgs(int phase, int progress, int maximum)
		{
			Phase = phase;
			Progress = progress;
			Maximum = maximum;
		}

		public int Phase { get; private set; }

		public int Progress { get; private set; }

		public int Maximum { get; private set; }
	}
}
