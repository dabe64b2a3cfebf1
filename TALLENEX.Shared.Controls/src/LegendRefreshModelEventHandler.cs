/*
 * Handler signature for legend model refreshes, with only a sender and base EventArgs.
 */
using System;

namespace TALLENEX.Shared.Controls
{
	public delegate void LegendRefreshModelEventHandler(object sender, EventArgs e);
}
