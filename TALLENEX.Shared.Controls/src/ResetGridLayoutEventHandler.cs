/*
 * Grid-layout-reset handler signature taking a sender and HandledEventArgs rather than plain
 * EventArgs.
 */
using TALLENEX.Shared.Utility;

namespace TALLENEX.Shared.Controls
{
	public delegate void ResetGridLayoutEventHandler(object sender, HandledEventArgs e);
}
