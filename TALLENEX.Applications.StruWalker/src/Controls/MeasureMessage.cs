/*
 * Delegate signatures for handlers raised when a measure changes, when measure groups change, and
 * when COG is selected.
 */
using System;

using TALLENEX.Shared.Graphics3D;

namespace TALLENEX.Applications.StruWalker.Controls
{
    public delegate void MeasureChangedEventHandler(object sender, MeasureChangedEventArgs eventArgs);
    public delegate void MeasureGroupsChangedHandler(object sender);
    public delegate void COGSelectedEventHandler(object sender, EventArgs eventArgs);
}
