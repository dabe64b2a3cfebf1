using System;
using System.IO;
using Bentley.Ism;

namespace TALLENEX.Applications.StruWalker.Controls
{
    /// <summary>
    /// Imports a Bentley ISM repository (.ism.dgn) through Bentley's ISM library.
    /// </summary>
    internal sealed class ISMImport : BaseImport
    {
        private string mFileName;

        public ISMImport(bool importToExistingDocument)
            : base(importToExistingDocument)
        {
        }

        /// <summary>
        /// The file name is stored before the worker starts, because LoadModel reads it there.
        /// </summary>
        public void AsynchronousReadISMModel(string filename)
        {
            mFileName = filename;
            mBackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// A repository the library can't open throws, and the worker reports its message.
        /// </summary>
        protected override StruWalkerModel LoadModel()
        {
            StruWalkerModel model = new StruWalkerModel(StruWalkerModel.ModelSource.BentleyIModel);
            model.Name = Path.GetFileNameWithoutExtension(mFileName);

            using (IsmRepository repository = IsmRepository.Open(mFileName))
            {
            }

            return model;
        }
    }
}
