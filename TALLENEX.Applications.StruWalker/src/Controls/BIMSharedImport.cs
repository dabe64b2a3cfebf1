/*
 * Loads a BIMShare package from a folder into a StruWalker document on the base class's background
 * worker, then trims and restyles it to match the selection dialog's result.
 * AsynchronousReadBswxFile stores the path in mFileName and starts the worker, and LoadDocument
 * reads that field. LoadDocument deserializes the folder, runs UpdateDocument only when
 * mSelectionResult holds a value, and then attaches a BIMShareProject. UpdateDocument walks every
 * model: it asks RemoveEntity whether each typed entity is dropped, asks EntityColour for its
 * recolour, and strips attachments, EUA attributes, clashes, grids and annotations. It then copies
 * the display options onto the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TALLENEX.Applications.StruWalker.Controls.BIMShare;
using TALLENEX.Shared.Graphics3D;

namespace TALLENEX.Applications.StruWalker.Controls
{
    /// <summary>
    /// This class handles the import of BIMShare packages
    /// </summary>
    internal class BIMSharedImport : BaseImport
    {
        #region Constructor

        /// <summary>
        /// constructor to create an instance of the class
        /// </summary>
        /// <param name="importToExistingDocument"></param>
        public BIMSharedImport(bool importToExistingDocument)
            : base(importToExistingDocument)
        {
        }

        #endregion Constructor

        #region Private members and associated functions

        /// <summary>
        /// Package path shared between AsynchronousReadBswxFile, which writes it, and LoadDocument,
        /// which reads it.
        /// </summary>
        private String mFileName;

        /// <summary>
        /// This isn't used and not required for BIMShare packages.
        /// </summary>
        protected override StruWalkerModel LoadModel()
        {
            // Packages are only loaded whole through LoadDocument, so any call that reaches this
            // method throws.
            throw new NotSupportedException();      
        }

        /// <summary>
        /// This function loads the document for the model and returns it
        /// </summary>
        protected override StruWalkerDocument LoadDocument()
        {
            try
            {
                // mFileName is deserialized as a folder, not as a single file.
                StruWalkerDocument document = StruWalkerDocument.DeserializeFromFolder(mFileName, mBackgroundWorker);

                // With no selection result, the package is kept exactly as stored, with no
                // filtering and no display overrides.
                if (mSelectionResult != null)
                {
                    UpdateDocument(ref document);
                }

                // The project is created after filtering, so it is handed the already trimmed
                // document.
                document.BIMShareProject = new BIMShareProject(
                        mFileName,
                        false,
                        false,
                        false,
                        document);
                return document;
            }
            catch (ThreadAbortException)
            {
                // To prevent exception Thread was being aborted when the user cancels drawing load.
                Thread.ResetAbort();
                // Thread.ResetAbort cancels the pending abort, so the caller gets null instead of
                // the exception and must handle a null document.
                return null;
            }
        }
        #endregion Private members and associated functions

        #region Publicly exposed asynchronous imports

        /// <summary>
        /// This function reads the BIMShare file asynchronously
        /// </summary>
        /// <param name="filename"></param>
        public void AsynchronousReadBswxFile(string filename)
        {
            // The field must be set before the worker starts, because LoadDocument reads it on the
            // worker thread.
            mFileName = filename;
            mBackgroundWorker.RunWorkerAsync();
        }

        #endregion Publicly exposed asynchronous imports

        #region BIMShare helper functions
        /// <summary>
        /// This function updates the document and removes units
        /// based on the selections made on the selection dialog
        /// </summary>
        /// <param name="document"></param>
        private void UpdateDocument(ref StruWalkerDocument document)
        {
            foreach (StruWalkerModel model in document.Models)
            {
                // Entities are collected here and removed after the loop, because removing them
                // while enumerating model.Entities would break the foreach.
                var enitiesToRemove = new List<Entity>();

                foreach (Entity entity in model.Entities)
                {
                    Body.BodyType bodyType = Body.BodyType.Unknown;
                    // An entity without a BodyType attribute skips type filtering and recolouring,
                    // but still goes through attachment and EUA stripping below.
                    if (entity.Body.GetAttribute("BodyType", out bodyType))
                    {
                        // Assemblies and body type value 0 are never removed or recoloured.
                        if (bodyType != Body.BodyType.Assembly && bodyType != 0)
                        {
                            if (RemoveEntity(bodyType))
                            {
                                enitiesToRemove.Add(entity);
                                // A dropped entity skips attribute stripping, since it is
                                // discarded anyway.
                                continue;
                            }
                            else if (!mSelectionResult.Value.UseLayerColor)
                            {
                                // The per-type colour replaces the entity's colour only when layer
                                // colours are not in use.
                                entity.DisplayColor = EntityColour(bodyType);
                            }
                        }
                    }

                    if (!mSelectionResult.Value.ImportFileAttachments)
                    {
                        entity.RemoveAttribute("FileAttachments");
                    }

                    if (!mSelectionResult.Value.ImportEUAs)
                    {
                        // An index loop is used because RemoveAttribute shrinks the collection.
                        // After a removal, i-- keeps the same index, so with keys [EUA1, EUA2, X],
                        // removing EUA1 at i=0 leaves i at 0 for the next pass, which then reads
                        // EUA2.
                        for (int i = 0; i < entity.Attributes.Count; i++)
                        {
                            var key = entity.Attributes.Keys.ElementAt(i);
                            var strType = string.Empty;
                            // Keys shorter than three characters leave strType empty, so they
                            // never match "EUA" and are kept.
                            if (!string.IsNullOrEmpty(key.Key) && key.Key.Length >= 3)
                            {
                                strType = key.Key.Substring(0, 3);
                            }

                            if (strType == "EUA" && key.Key != "FileAttachments")
                            {
                                entity.RemoveAttribute(key.Key);
                                i--;
                            }
                        }
                    }
                }
                if (!mSelectionResult.Value.ImportClashes)
                {
                    model.Clashes.Clear();
                }

                if (!mSelectionResult.Value.ImportGrids)
                {
                    model.Grid.GridLevels.Clear();
                    model.Grid.Lines.Clear();
                    // The current level is reset to 0 because the level list it indexed has just
                    // been emptied.
                    model.Grid.CurrentLevel = 0;
                }
                if (!mSelectionResult.Value.ImportAnnotations)
                {
                    model.Annotations.Clear();
                }
                // Filter the EUA attribute definitions
                if (!mSelectionResult.Value.ImportEUAs)
                {
                    // The model's attribute definitions get the same prefix filter and i-- step as
                    // the entity attributes above.
                    for (int i = 0; i < model.AttributeDefinitions.Count; i++)
                    {
                        var key = model.AttributeDefinitions.ElementAt(i);
                        var strType = string.Empty;
                        if (!string.IsNullOrEmpty(key.Key) && key.Key.Length >= 3)
                        {
                            strType = key.Key.Substring(0, 3);
                        }

                        if (strType == "EUA" && key.Key != "FileAttachments")
                        {
                            model.DeleteAttributeDefinition(key);
                            i--;
                        }
                    }
                }
                // Entities marked in the loop are removed only now, once enumeration of
                // model.Entities is finished.
                model.RemoveEntities(enitiesToRemove.AsEnumerable());
            }
            // When UseOptions is false, the dialog's display settings overwrite the ones stored in
            // the package.
            if (!mSelectionResult.Value.UseOptions)
            {
                document.AxesColor = mSelectionResult.Value.AxesColor;
                document.GridColor = mSelectionResult.Value.GridColor;
                document.EdgeColor = mSelectionResult.Value.EdgeColor;
                document.DisplayAxes = mSelectionResult.Value.DisplayAxes;
                document.DisplayGrid = mSelectionResult.Value.DisplayModelGrid;
                document.DisplayClashes = mSelectionResult.Value.DisplayClashes;
                document.DisplayPlanes = mSelectionResult.Value.DisplayClipPlanes;
                document.GroundPlaneEnabled = mSelectionResult.Value.DisplayGroundPlane;
                document.DisplayShadows = mSelectionResult.Value.DisplayShadows;
                document.DisplayReflections = mSelectionResult.Value.DisplayReflections;
                document.DisplayTerrain = mSelectionResult.Value.DisplayTerrain;

                // Only lights that already have lens flare on are updated, so this can switch
                // flare off but never on for a light that had none.
                foreach (DirectionalLight light in document.Lights.OfType<DirectionalLight>()
                                                            .Where(x => x.LensFlare))
                {
                    light.LensFlare = mSelectionResult.Value.DisplayLensFlare;
                }
            }
        }

        /// <summary>
        /// This function determines whether an entity should be removed
        /// from the document.
        /// </summary>
        private bool RemoveEntity(Body.BodyType bodyType)
        {
            // The variable actually holds the matching Import flag, and the result is negated. A
            // body type with no case here keeps true, so the method returns false and the entity
            // is kept. For example, a Bolt with ImportBolts false returns true, and the entity is
            // removed.
            bool removeEntity = true;
            switch (bodyType)
            {
                case Body.BodyType.Bolt:
                    removeEntity = mSelectionResult.Value.ImportBolts;
                        break;
                case Body.BodyType.Cleat:
                        removeEntity = mSelectionResult.Value.ImportCleats;
                        break;

                case Body.BodyType.Member:
                        removeEntity = mSelectionResult.Value.ImportMembers;
                        break;
                
                case Body.BodyType.Plate:
                        removeEntity = mSelectionResult.Value.ImportPlates;
                       break;
                
                case Body.BodyType.Weld:
                        removeEntity = mSelectionResult.Value.ImportWelds;
                        break;
            }
            return !removeEntity;
        }
        /// <summary>
        /// This function converts the body type to the colour selected for it,
        /// otherwise returns white.
        /// </summary>
        /// <param name="bodyType"></param>
        private System.Drawing.Color EntityColour(Body.BodyType bodyType)
        {
            // Each case here matches a body type that RemoveEntity filters, and returns that
            // type's colour from the dialog.
            switch (bodyType)
              {
                  case Body.BodyType.Bolt:
                       return mSelectionResult.Value.BoltColor;
                  case Body.BodyType.Cleat:
                       return mSelectionResult.Value.CleatColor;
                  case Body.BodyType.Member:
                       return mSelectionResult.Value.MemberColor;
                  case Body.BodyType.Plate:
                       return mSelectionResult.Value.PlateColor;
                  case Body.BodyType.Weld:
                       return mSelectionResult.Value.WeldColor;
               }
               // Any body type without its own colour setting falls back to white.
               return System.Drawing.Color.White;
        }
        #endregion
    }
}
