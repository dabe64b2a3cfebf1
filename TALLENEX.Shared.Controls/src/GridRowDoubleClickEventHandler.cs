/*
 * Row double-click handlers get only a sender and base EventArgs, so details come from the sender.
 */
using System;

namespace TALLENEX.Shared.Controls
{
	public delegate void GridRowDoubleClickEventHandler(object sender, EventArgs e);
}
