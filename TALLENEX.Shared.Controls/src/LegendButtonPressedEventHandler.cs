/*
 * Handler signature for legend button presses, passing only a sender and base EventArgs.
 */
using System;

namespace TALLENEX.Shared.Controls
{
	public delegate void LegendButtonPressedEventHandler(object sender, EventArgs e);
}
