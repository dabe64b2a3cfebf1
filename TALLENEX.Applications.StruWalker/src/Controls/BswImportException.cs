/*
 * Exception type for failures while importing a StruWalker file, carrying an optional message and
 * inner exception.
 */
using System;

namespace TALLENEX.Applications.StruWalker.Controls
{
    public class BswImportException : Exception
    {

        public BswImportException() : base()
        {
        }

        public BswImportException(string message) : base(message)
        {
        }

        public BswImportException(string message, System.Exception inner) : base(message, inner)
        {
        }
    }


}
