using System;

namespace TALLENEX.Shared.StruCad.ACExceptions
{
    /// <summary>
    /// A database error that carries the localized message the user is shown for it.
    /// </summary>
    public class ACSqlException : Exception
    {
        public ACSqlException(string localizedMessage, Exception innerException)
            : base(localizedMessage, innerException)
        {
            LocalizedMessage = localizedMessage;
        }

        public string LocalizedMessage { get; private set; }
    }

    /// <summary>
    /// A broken business rule, with the localized message the user is shown for it.
    /// </summary>
    public class BusinessLogicException : Exception
    {
        public BusinessLogicException(string localizedMessage)
            : base(localizedMessage)
        {
            LocalizedMessage = localizedMessage;
        }

        public string LocalizedMessage { get; private set; }
    }
}
