using System;
using System.ComponentModel;
using System.Linq;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Applications.StruWalker.Controls.Importers
{
    /// <summary>
    /// Class to use as a temporary (sacrificial) solution for reading "Graitec" ACIS models
    /// into StruWalker. Use this class to create a StruWalker document from an ACIS model input.
    /// </summary>
    internal class AcisSceneImporter : BaseImport
    {
        #region Constructor

        /// <summary>
        /// Passes the flag straight to BaseImport, which decides whether the loaded document is
        /// merged into an existing one.
        /// </summary>
        public AcisSceneImporter(bool importToExistingDocument)
            : base(importToExistingDocument)
        {
        }

        #endregion

        #region Private members and associated functions
        private StruWalkerDocument mDocument;

        private int mFileVersion = 1;

        private string mFileName = String.Empty;

        private static readonly String NameAttributeKey = "Name";

        private static readonly String RoleAttributeKey = "Role";

        #endregion Private members and associated functions

        #region Public members and associated functions

        /// <summary>
        /// This function loads the ACIS model into a new document
        /// and returns the document.
        /// </summary>
        protected override StruWalkerDocument LoadDocument()
        {
            // Load (and check for) an ACIS model
            ACISModelImporter importer = new ACISModelImporter();
            // Progress is reported only at 0 and 100; the file load and body creation between them
            // give no intermediate steps.
            BackgroundWorker.ReportProgress(0);
            importer.LoadFile(mFileName);
            // Create a StruWalker model
            StruWalkerModel model = new StruWalkerModel(StruWalkerModel.ModelSource.Graitec);
            // A fresh model gets a new GUID only when it has no identifier yet, so an identifier
            // set elsewhere is kept.
            if (string.IsNullOrEmpty(model.Identifier))
            {
                model.Identifier = Guid.NewGuid().ToString();
            }
            // Scale the model from metres to millimetres
            model.ModelTransform = model.ModelTransform * Matrix4.ScaleMatrix(1000.0);
            // Create the attribute definitions for the model
            CreateAttributeDefinitions(model);
            // An invalid solid model still yields a document holding one empty model with its
            // attribute definitions.
            Body body;
            Entity entity;
            // Create bodies as required from the SolidModel
            if (importer.IsValidModel)
            {
                body = new Body(model, importer.SolidModel, true);
                entity = new Entity(model, body, Matrix4.Identity, importer.ModelColour);
                entity.SetAttribute(NameAttributeKey, "ACIS Model");
                entity.SetAttribute(RoleAttributeKey, "Example Only");
                model.AddEntity(entity);
            }
            BackgroundWorker.ReportProgress(100);
            // Create a StruWalker document
            mDocument = new StruWalkerDocument();
            // Attach the StruWalker model to the document
            mDocument.AddModel(model);
            return mDocument;
           
        }
        /// <summary>
        /// Must run before entities are created, because SetAttribute stores values under these
        /// keys.
        /// </summary>
        private void CreateAttributeDefinitions(StruWalkerModel model)
        {
            model.AddAttributeDefinition(NameAttributeKey, typeof(string));
            model.AddAttributeDefinition(RoleAttributeKey, typeof(string));
        }
        /// <summary>
        /// This isn't used and not required for ACIS models.
        /// </summary>
        protected override StruWalkerModel LoadModel()
        {
            throw new NotSupportedException();
        }

        #region Publicly exposed asynchronous imports

        /// <summary>
        /// The file name must be set before the worker starts, since LoadDocument reads it on the
        /// background thread.
        /// </summary>
        public void AsynchronousReadGtcFile(string filename)
        {
            mFileName = filename;
            mBackgroundWorker.RunWorkerAsync();
        }

        #endregion

        #endregion
    }
}
