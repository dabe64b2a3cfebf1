using System;

using Infragistics.Win.UltraWinGrid;

namespace TALLENEX.Shared.Controls
{
	/// <summary>
	/// Raised for each column before its header is localised. Setting SkipLocalisation keeps the
	/// current caption.
	/// </summary>
	public class BeforeColumnLocalisationEventArgs : EventArgs
	{
		private UltraGridColumn mColumn = null;
		private bool mbSkipLocalisation = false;

		public BeforeColumnLocalisationEventArgs(UltraGridColumn column)
		{
			mColumn = column;
		}

		public UltraGridColumn Column
		{
			get { return mColumn; }
		}

		public bool SkipLocalisation
		{
			get { return mbSkipLocalisation; }
			set { mbSkipLocalisation = value; }
		}
	}
}
