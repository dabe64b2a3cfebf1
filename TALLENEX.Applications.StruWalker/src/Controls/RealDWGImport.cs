/*
 * Imports a drawing file on the base class's background worker. The path is stored first and the
 * worker is started afterwards. LoadModel then builds a DWG or DXF model from that path's
 * extension.
 */
using System.IO;
using Teigha.TD;

namespace TALLENEX.Applications.StruWalker.Controls
{
    internal sealed class RealDWGImport : BaseImport
    {
        private string mFilePath;
        private StruWalkerModel mModel;

        public RealDWGImport(bool importToExistingDocument)
            : base(importToExistingDocument)
        {
        }

        /// <summary>
        /// Any extension other than ".dwg", compared without regard to case, is treated as DXF.
        /// </summary>
        protected override StruWalkerModel LoadModel()
        {
            if (string.Equals(Path.GetExtension(mFilePath), ".dwg", System.StringComparison.OrdinalIgnoreCase))
                mModel = new StruWalkerModel(StruWalkerModel.ModelSource.DWG);
            else
            {
                mModel = new StruWalkerModel(StruWalkerModel.ModelSource.DXF);
            }
            // The model is also kept in mModel.
            return mModel;
        }

        object mTypelib;
        System.Runtime.InteropServices.ComTypes.ITypeInfo mTypeInfo;

        public void AsynchronousReadRealDWGFile(string filename)
        {
            // This is set before the worker starts, so that LoadModel reads this file's extension.
            mFilePath = filename;
            mBackgroundWorker.RunWorkerAsync();
        }
    }
}
