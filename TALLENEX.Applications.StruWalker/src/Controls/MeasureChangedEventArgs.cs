using System;
using TALLENEX.Applications.StruWalker.Controls.Measurements;

namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// The measurement that was added, changed or selected.
	/// </summary>
	public class MeasureChangedEventArgs : EventArgs
	{
		public MeasureChangedEventArgs(Measurement_Base measurement)
		{
			Measurement = measurement;
		}

		public Measurement_Base Measurement { get; private set; }
	}
}
