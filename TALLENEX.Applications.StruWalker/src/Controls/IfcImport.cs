/*
 * Loads an IFC model on the import base's background worker, which AsynchronousRead starts.
 * LoadModel opens the file as UTF-8 text, or the first .ifc entry of an .ifczip. It parses the
 * text into a schema and entities, and names a new model after the file. It then picks a converter
 * by schema: IFC2X, IFC2X2 and IFC2X3 each have their own, and every other schema goes to the
 * IFC2X4 converter. The converter fills the model, and its progress is passed on to the worker.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using Ionic.Zip;
using StruMIS.BIMReview.Interop.IFC;
using TALLENEX.Applications.StruWalker.Controls.IFC;

namespace TALLENEX.Applications.StruWalker.Controls
{
    /// <summary>
    /// Imports an IFC file on the background worker. The file is read into the entities of its
    /// schema and the converter of that schema turns them into the model; a schema without a
    /// converter is refused. An .ifczip is read from the first .ifc file it holds.
    /// </summary>
    internal sealed class IfcImport : BaseImport
    {
        /// <summary>
        /// Fixed at construction and read later on the worker thread.
        /// </summary>
        private readonly string mFileName;

        public IfcImport(string fileName, bool importToExistingDocument)
            : base(importToExistingDocument)
        {
            mFileName = fileName;
        }

        public IfcImport(string fileName, bool importToExistingDocument, bool useAlternateImportHandling)
            : base(importToExistingDocument, useAlternateImportHandling)
        {
            mFileName = fileName;
        }

        public void AsynchronousRead()
        {
            mBackgroundWorker.RunWorkerAsync();
        }

        protected override StruWalkerModel LoadModel()
        {
            IfcFile ifcFile;
            // The reader is disposed once parsing ends; for an .ifczip this also releases the
            // in-memory copy.
            using (TextReader reader = OpenFile())
            {
                ifcFile = IfcFile.Read(reader);
            }

            StruWalkerModel model = new StruWalkerModel(StruWalkerModel.ModelSource.IFC);
            model.Name = Path.GetFileNameWithoutExtension(mFileName);

            IfcConverter converter;
            switch (ifcFile.Schema)
            {
                case IfcSchema.IFC2X:
                    converter = new Ifc2XConverter(model);
                    break;
                case IfcSchema.IFC2X2:
                    converter = new Ifc2X2Converter(model);
                    break;
                case IfcSchema.IFC2X3:
                    converter = new Ifc2X3Converter(model);
                    break;
                // Any schema not matched above, including later ones, is converted as IFC2X4.
                default:
                    converter = new Ifc2X4Converter(model);
                    break;
            }
            // Subscribed before conversion starts, so every progress report reaches the worker.
            converter.ProgressEvent += Converter_ProgressEvent;

            // Passed by reference for the converter to count in; its final value isn't used here.
            int elementCount = 0;
            converter.ConvertIfcList(ifcFile.Entities, ref elementCount);
            return model;
        }

        private void Converter_ProgressEvent(object sender, ProgressChangedEventArgs e)
        {
            // Raised on the worker thread during ConvertIfcList; only the percentage is forwarded.
            mBackgroundWorker.ReportProgress(e.ProgressPercentage, string.Empty);
        }

        private TextReader OpenFile()
        {
            // The extension test ignores case, so "model.IFCZIP" is unzipped too.
            if (!Path.GetExtension(mFileName).Equals(".ifczip", StringComparison.OrdinalIgnoreCase))
                return new StreamReader(mFileName, Encoding.UTF8);

            using (ZipFile zip = ZipFile.Read(mFileName))
            {
                // Entries are searched in archive order, and the first whose extension is .ifc in
                // any case is taken.
                ZipEntry entry = zip.FirstOrDefault(e => Path.GetExtension(e.FileName).Equals(".ifc", StringComparison.OrdinalIgnoreCase));
                if (entry == null)
                    throw new InvalidDataException(string.Format("{0} holds no IFC file.", Path.GetFileName(mFileName)));
                // The entry is copied into memory because the archive is disposed when this block
                // ends, and the returned reader must outlive it.
                MemoryStream stream = new MemoryStream();
                entry.Extract(stream);
                stream.Position = 0;
                return new StreamReader(stream, Encoding.UTF8);
            }
        }
    }
}
