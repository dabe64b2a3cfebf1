using System;

namespace TALLENEX.Shared.Utility
{
    /// <summary>
    /// Thrown when an NthPower is given a power outside the range it supports.
    /// </summary>
    [Serializable]
    public class NthPowerException : Exception
    {
        public NthPowerException()
        {
        }

        public NthPowerException(string message) : base(message)
        {
        }

        public NthPowerException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
