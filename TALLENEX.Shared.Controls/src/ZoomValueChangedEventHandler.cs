/*
 * Unlike the other handlers here, the first parameter is the zoom value as a double, not an object
 * sender.
 */
using System;

namespace TALLENEX.Shared.Controls
{
	public delegate void ZoomValueChangedEventHandler (double value, EventArgs e);
}
