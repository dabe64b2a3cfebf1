/*
 * Holds a background import's outcome: document and import flags on success, otherwise a null
 * document and error message.
 */
using System;

namespace TALLENEX.Applications.StruWalker.Controls
{
    public class ImportResult
    {
        #region Public member variables
        public StruWalkerDocument Document;
        public bool ImportToExistingDocument;
        public bool UseAlternateImportHandling;
        public String ErrorMessage;
        #endregion
    }
}
