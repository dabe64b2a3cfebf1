using System;
using System.IO;
using GraitecModelExchange;

namespace TALLENEX.Applications.StruWalker.Controls
{
    /// <summary>
    /// Imports a Graitec model exchange file (.gtcx, .smlx) through Graitec's model exchange
    /// library.
    /// </summary>
    internal sealed class GraitecImport : BaseImport
    {
        private string mFileName;

        public GraitecImport(bool importToExistingDocument)
            : base(importToExistingDocument)
        {
        }

        public GraitecImport(bool importToExistingDocument, bool useAlternateImportHandling)
            : base(importToExistingDocument, useAlternateImportHandling)
        {
        }

        /// <summary>
        /// The file name is stored before the worker starts, because LoadModel reads it there.
        /// </summary>
        public void AsynchronousReadGtcFile(string filename)
        {
            mFileName = filename;
            mBackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// A file the library can't open throws, and the worker reports its message.
        /// </summary>
        protected override StruWalkerModel LoadModel()
        {
            StruWalkerModel model = new StruWalkerModel(StruWalkerModel.ModelSource.Graitec);
            model.Name = Path.GetFileNameWithoutExtension(mFileName);

            using (ModelExchangeFile exchangeFile = ModelExchangeFile.Open(mFileName))
            {
            }

            return model;
        }
    }
}
