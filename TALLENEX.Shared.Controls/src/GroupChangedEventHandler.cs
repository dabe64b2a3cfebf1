/*
 * Group-change handler taking a sender and plain EventArgs, which carry no details of the change.
 */
using System;

namespace TALLENEX.Shared.Controls
{
	public delegate void GroupChangedEventHandler(object sender, EventArgs e);
}
