/*
 * Loads a saved StruWalker document from the file named in mFileName and, when the user made
 * import selections, prunes and restyles it before returning it. AsynchronousReadBswxFile stores
 * the path and only then starts mBackgroundWorker, so LoadDocument must not run before a path is
 * set. When mSelectionResult has a value, UpdateDocument walks every model to drop entities of
 * deselected body types, recolour the rest, strip file attachments and EUA-prefixed attributes and
 * definitions, and clear clashes, grids and annotations as chosen. It can also override the
 * document's display settings. RemoveEntity and EntityColour map a body type to its matching
 * selection flag or colour.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.Utility;





using System.Threading;

namespace TALLENEX.Applications.StruWalker.Controls
{
    internal class BswxImport : BaseImport
    {
        /// <summary>
        /// Path that LoadDocument reads; it stays null until AsynchronousReadBswxFile is called.
        /// </summary>
        private string mFileName;

        public BswxImport(bool importToExistingDocument) : base(importToExistingDocument)
        {
            
        }

        public BswxImport(bool importToExistingDocument, bool useAlternateImportHandling) : base(importToExistingDocument, useAlternateImportHandling)
        {
        }


        /// <summary>
        /// This importer only produces whole documents, so loading a single model is rejected.
        /// </summary>
        protected override StruWalkerModel LoadModel()
        {
            throw new NotSupportedException();
        }

        protected override StruWalkerDocument LoadDocument()
        {
            try
            {
                StruWalkerDocument doc = StruWalkerDocument.DeserializeFromFile(mFileName, mBackgroundWorker);
                // Without import selections, the document is returned exactly as deserialized.
                if (this.mSelectionResult.HasValue)
                {
                    this.UpdateDocument(ref doc);
                }

                return doc;
            }
            catch (ThreadAbortException)
            {
                // Cancels the pending thread abort so the thread keeps running; the method then
                // falls through and returns null.
                Thread.ResetAbort();
            }

            // Reached only after an aborted load, so callers must handle a null document.
            return null;
        }

        public void AsynchronousReadBswxFile(string filename)
        {
            mFileName = filename;
            this.mBackgroundWorker.RunWorkerAsync();
        }

        private void UpdateDocument(ref StruWalkerDocument document)
        {
            // Removals are collected per model in removeEntities and applied after the entity
            // loop, not while model.Entities is being enumerated.
            foreach (StruWalkerModel model in document.Models)
            {
                List<Entity> removeEntities = new List<Entity>();

                foreach (Entity entity in model.Entities)
                {
                    var bodyType = Body.BodyType.Unknown;
                    // Only entities with a readable body type other than Assembly or the enum
                    // default are filtered and recoloured; the others skip straight to the
                    // attribute pruning below.
                    if (entity.Body.GetAttribute<Body.BodyType>("BodyType", out bodyType) && bodyType != Body.BodyType.Assembly &&
                        bodyType != default(Body.BodyType))
                    {
                        // For example, a Bolt entity when ImportBolts is false is queued for
                        // removal and receives no further processing.
                        if (RemoveEntity(bodyType))
                        {
                            removeEntities.Add(entity);
                            continue;
                        }

                        // When UseLayerColor is true, the entity keeps its existing DisplayColor.
                        if (!this.mSelectionResult.Value.UseLayerColor)
                        {
                            entity.DisplayColor = this.EntityColour(bodyType);
                        }
                    }

                    if (!this.mSelectionResult.Value.ImportFileAttachments)
                    {
                        entity.RemoveAttribute("FileAttachments");
                    }

                    if (!this.mSelectionResult.Value.ImportEUAs)
                    {
                        // Removing the current key shortens the collection, so the decrement makes
                        // the next pass re-read the same index. With keys [EUA1, Name], index 0
                        // removes EUA1 and index 0 then reads Name.
                        for (int i = 0; i < entity.Attributes.Count; i++)
                        {
                            var key = entity.Attributes.Keys.ElementAt(i);

                            var substr = string.Empty;

                            // Keys shorter than three characters leave substr empty, so they never
                            // match "EUA".
                            if (!string.IsNullOrEmpty(key.Key) && key.Key.Length >= 3)
                            {
                                substr = key.Key.Substring(0, 3);
                            }

                            if (substr == "EUA" && key.Key != "FileAttachments")
                            {
                                entity.RemoveAttribute(key.Key);
                                i--;
                            }
                        }

                    }
                }

                if (!this.mSelectionResult.Value.ImportClashes)
                {
                    model.Clashes.Clear();
                }

                if (!this.mSelectionResult.Value.ImportGrids)
                {
                    model.Grid.GridLevels.Clear();
                    model.Grid.Lines.Clear();
                    // The level is reset because all grid levels were just cleared.
                    model.Grid.CurrentLevel = 0;
                }

                if (!this.mSelectionResult.Value.ImportAnnotations)
                {
                    model.Annotations.Clear();
                }

                if (!this.mSelectionResult.Value.ImportEUAs)
                {
                    // Uses the same prefix test and index step-back as the per-entity loop,
                    // applied here to the model's attribute definitions.
                    for (int i = 0; i < model.AttributeDefinitions.Count; i++)
                    {
                        var key = model.AttributeDefinitions.ElementAt(i);

                        var substr = string.Empty;

                        if (!string.IsNullOrEmpty(key.Key) && key.Key.Length >= 3)
                        {
                            substr = key.Key.Substring(0, 3);
                        }

                        if (substr == "EUA" && key.Key != "FileAttachments")
                        {
                            model.DeleteAttributeDefinition(key);
                            i--;
                        }
                    }
                }

                model.RemoveEntities(removeEntities.AsEnumerable());
            }

            // When UseOptions is false, the user's chosen display settings replace those stored in
            // the file.
            if (!this.mSelectionResult.Value.UseOptions)
            {
                document.AxesColor = this.mSelectionResult.Value.AxesColor;
                document.GridColor = this.mSelectionResult.Value.GridColor;
                document.EdgeColor = this.mSelectionResult.Value.EdgeColor;
                document.DisplayAxes = this.mSelectionResult.Value.DisplayAxes;
                document.DisplayGrid = this.mSelectionResult.Value.DisplayModelGrid;
                document.DisplayClashes = this.mSelectionResult.Value.DisplayClashes;
                document.DisplayPlanes = this.mSelectionResult.Value.DisplayClipPlanes;
                document.GroundPlaneEnabled = this.mSelectionResult.Value.DisplayGroundPlane;
                document.DisplayShadows = this.mSelectionResult.Value.DisplayShadows;
                document.DisplayReflections = this.mSelectionResult.Value.DisplayReflections;
                document.DisplayTerrain = this.mSelectionResult.Value.DisplayTerrain;

                // Only lights that already have lens flare enabled are changed, so this can switch
                // lens flare off but never turns it on for other lights.
                foreach (DirectionalLight dirLight in document.Lights.OfType<DirectionalLight>().Where(x => x.LensFlare))
                {
                    dirLight.LensFlare = this.mSelectionResult.Value.DisplayLensFlare;
                }

            }
        }

        /// <summary>
        /// Returns true when the selection excludes this body type. Types not listed in the switch
        /// keep displayEntity true and are never removed.
        /// </summary>
        private bool RemoveEntity(Body.BodyType bodyType)
        {
            bool displayEntity = true;

            switch (bodyType)
            {
                case Body.BodyType.Bolt:
                    displayEntity = this.mSelectionResult.Value.ImportBolts;
                    break;
                case Body.BodyType.Cleat:
                    displayEntity = this.mSelectionResult.Value.ImportCleats;
                    break;
                case Body.BodyType.Member:
                    displayEntity = this.mSelectionResult.Value.ImportMembers;
                    break;
                case Body.BodyType.Plate:
                    displayEntity = this.mSelectionResult.Value.ImportPlates;
                    break;
                case Body.BodyType.Weld:
                    displayEntity = this.mSelectionResult.Value.ImportWelds;
                    break;
            }

            return !displayEntity;
        }

        /// <summary>
        /// Returns the user-chosen colour for the five listed body types.
        /// </summary>
        private Color EntityColour(Body.BodyType bodyType)
        {
            switch (bodyType)
            {
                case Body.BodyType.Bolt:
                    return this.mSelectionResult.Value.BoltColor;
                case Body.BodyType.Cleat:
                    return this.mSelectionResult.Value.CleatColor;
                case Body.BodyType.Member:
                    return this.mSelectionResult.Value.MemberColor;
                case Body.BodyType.Plate:
                    return this.mSelectionResult.Value.PlateColor;
                case Body.BodyType.Weld:
                    return this.mSelectionResult.Value.WeldColor;
            }

            // Any other body type falls back to white.
            return Color.White;
        }
    }
}
