using System;

namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// The systems of units a document may be set up for.
	/// </summary>
	[Flags]
	public enum UnitSystemType
	{
		Metric = 1,
		UKCustomary = 2
	}
}
