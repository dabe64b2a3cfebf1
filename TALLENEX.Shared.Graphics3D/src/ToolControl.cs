/*
 * Event handler signature for a tool's context popup, using the standard sender and EventArgs
 * pair.
 */
namespace TALLENEX.Shared.Graphics3D
{
    using System;

    public delegate void ToolContextPopupEventHandler(object sender, EventArgs e);
}
