using System;

namespace TALLENEX.Shared.Utility
{
    /// <summary>
    /// Event data that a handler marks as handled, so the raiser skips its default action.
    /// </summary>
    public class HandledEventArgs : EventArgs
    {
        public HandledEventArgs()
        {
        }

        public bool Handled { get; set; }
    }
}
