using System;

using Infragistics.Win.UltraWinGrid;

namespace TALLENEX.Shared.Controls
{
	/// <summary>
	/// Raised for each column after its header has been localised, so handlers can change the
	/// caption.
	/// </summary>
	public class AfterColumnLocalisationEventArgs : EventArgs
	{
		private UltraGridColumn mColumn = null;

		public AfterColumnLocalisationEventArgs(UltraGridColumn column)
		{
			mColumn = column;
		}

		public UltraGridColumn Column
		{
			get { return mColumn; }
		}
	}
}
