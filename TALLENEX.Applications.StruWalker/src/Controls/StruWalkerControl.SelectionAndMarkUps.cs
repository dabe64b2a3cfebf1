/*
 * Handles the selection-driven commands of the 3D control: changing display mode, colour and
 * transparency, isolation, hover tooltips, centre-of-gravity markers, annotations and mark-ups.
 * Most commands gather entities across every model in mStruWalkerDocument through the
 * GetAll/GetSelected helpers, change each one, then call mView3DControl.Invalidate so the next
 * paint shows the result. Commands that change how entities are stored set ChangesMade.
 * Annotations and mark-ups use shared edit state: mActiveAnnotation, mActiveMarkUp and
 * mActiveRedLine are set when an editor opens and cleared by the matching Finish, Completed or
 * Delete method. The overlay editor controls are created on first use and then reused.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolTip;
using TALLENEX.Shared.Controls;
using TALLENEX.Shared.Controls.BaseControls;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.Utility;
using TALLENEX.Applications.StruWalker.Controls.MarkUps;
using TALLENEX.Shared.StruCad;

namespace TALLENEX.Applications.StruWalker.Controls
{
    public partial class StruWalkerControl : BaseControl, IUnitsProvider
    {
        public void DisplayToolTip(Vector3 position, Entity entity)
        {
            // The world position is kept rather than a screen point, so the point is projected to
            // screen space only when the tooltip is shown.
            mToolTipLocation = position;
           
            // The manager is created once, on the first tooltip, and is registered with the
            // control's components container. Later calls reuse it.
            if (mToolTipManager == null)
            {
                mToolTipManager = new UltraToolTipManager(components);
                mToolTipManager.AutoPopDelay = 0;
                mToolTipManager.ContainingControl = this;
                mToolTipManager.DisplayStyle = Infragistics.Win.ToolTipDisplayStyle.Office2007;
            }

            // One tooltip info object is tied to this control, and its formatted text is replaced
            // on every call.
            UltraToolTipInfo info = mToolTipManager.GetUltraToolTip(this);
            string image = Infragistics.Win.FormattedLinkLabel.FormattedLinkEditor.EncodeImage(SystemImageHandler.GetPresetImage(SystemImageHandler.Preset.Information_32));
            info.ToolTipTextStyle = Infragistics.Win.ToolTipTextStyle.Formatted;

            string title;
            string html;

            // Hole information takes priority. Only when GetHoleInformation reports nothing for
            // this position and entity does the tooltip fall back to the attribute list.
            if (GetHoleInformation(position, entity, out title, out html))
            {
                info.ToolTipTextFormatted = ToolTipHelper.FormatToolTip(title, image, html);
            }
            else
            {
                //This adds information from attributes
                StringBuilder holder = new StringBuilder();
                StruWalkerModel sm = entity.ParentModel;

                // Only attribute definitions flagged VisibleInToolTip are listed, in the order the
                // model holds them. A definition the entity lacks produces no row at all, not an
                // empty row.
                foreach (AttributeDefinition definition in sm.AttributeDefinitions.Where(def => def.VisibleInToolTip))
                {
                    object value;
                    // The entity's own attributes are checked before its body's, so an entity
                    // value shadows a body value for the same definition.
                    if (entity.Attributes.TryGetValue(definition, out value) || entity.Body.Attributes.TryGetValue(definition, out value))
                    {
                        string val = GetStringFromAttributeValue(value);
                        // The value is HTML-encoded because the tooltip text is formatted markup,
                        // and a value containing '<' or '&' would otherwise be read as markup.
                        val = System.Web.HttpUtility.HtmlEncode(val);
                        string label = string.Empty;

                        // A localized caption is looked up only for keys of at least three
                        // characters that do not start with "EUA". For example, key "Weight" looks
                        // up "WeightCaption", while key "Ab" or null skips the lookup. An empty
                        // label here or from the lookup falls back to definition.Name.
                        if (definition.Key != null && definition.Key.Length > 2 && definition.Key.Substring(0, 3) != "EUA")
                        {
                            label = SystemStringHandler.GetString(definition.Key + "Caption");
                        }
                        string col = System.Web.HttpUtility.HtmlEncode(label != string.Empty ? label : definition.Name);
                        // Each attribute becomes one line of the form bold label, colon, value,
                        // followed by a line break.
                        holder.AppendFormat("<b>{0}</b>: {1}<br/>", col, val);
                    }
                }
                info.ToolTipTextFormatted = ToolTipHelper.FormatToolTip(StruCadSystemStrings.EntityCaption, image, holder.ToString());
            }
            mToolTipManager.SetUltraToolTip(this, info);
            // The stored world location is converted to screen coordinates at show time through
            // the 3D view.
            mToolTipManager.ShowToolTip(this, mView3DControl.GetScreenPosition(mToolTipLocation));
        }

        

        public void HideToolTip()
        {
            // This is a no-op when no tooltip has ever been shown, because the manager is created
            // only by DisplayToolTip.
            if (mToolTipManager != null && mToolTipManager.IsToolTipVisible(this))
            {
                mToolTipManager.HideToolTip();
            }
        }

        public View3DControl.IdleResult IdleCallback(View3DControl view3DControl)
        {
            // Background work runs only when a document is loaded and the control is not in
            // EmbeddedConsole mode. Otherwise the view is told there is nothing to do.
            if (mStruWalkerDocument != null && this.Mode != StruWalkerMode.EmbeddedConsole)
            {
                View3DControl.IdleResult result = mStruWalkerDocument.DoBackgroundTasks(view3DControl); 
                return result;
            }

            return View3DControl.IdleResult.Idle;
        }

        #region Delegate methods

        /// <summary>
        /// Returns the distinct display states among the selected entities, in the order first met.
        /// For example, selected entities that are edges-only, faces-only and edges-only give
        /// [Edges, Faces]. An empty selection gives an empty list.
        /// </summary>
        public List<DisplayState> GetSelectedDisplayState()
        {
            List<DisplayState> displayStates = new List<DisplayState>();

            DisplayState displayState;
            foreach (Entity entity in GetSelectedEntities())
            {
                // The two flags map to the four states. Both flags set means EdgesAndFaces, and
                // neither set means Hidden.
                if (entity.ShowEdges && entity.ShowFaces)
                {
                    displayState = DisplayState.EdgesAndFaces;
                }
                else if (entity.ShowEdges)
                {
                    displayState = DisplayState.Edges;
                }
                else if (entity.ShowFaces)
                {
                    displayState = DisplayState.Faces;
                }
                else
                {
                    displayState = DisplayState.Hidden;
                }

                // This linear check keeps the list free of duplicates. At most four states can
                // ever be added.
                if (!displayStates.Contains(displayState))
                {
                    displayStates.Add(displayState);
                }
            }

            return displayStates;
        }

        public IEnumerable<Assembly> GetAllAssemblies()
        {
            // These helpers return lazy LINQ queries. Each enumeration walks the document's
            // current Models again, so callers see the selection as it is at that moment.
            return mStruWalkerDocument.Models.SelectMany(x => x.Assemblies);
        }

        public IEnumerable<Entity> GetAllEntities()
        {
            return mStruWalkerDocument.Models.SelectMany(x => x.Entities);
        }

        public IEnumerable<Entity> GetSelectedEntities()
        {
            return mStruWalkerDocument.Models.SelectMany(x => x.GetSelectedEntities());
        }

        public IEnumerable<Body> GetSelectedBodies()
        {
            return mStruWalkerDocument.Models.SelectMany(x => x.GetSelectedBodies());
        }

        public IEnumerable<Assembly> GetSelectedAssemblies()
        {
            return mStruWalkerDocument.Models.SelectMany(x => x.GetSelectedAssemblies());
        }

        /// <summary>
        /// This and the following Set... methods apply one display setting to every selected
        /// entity, then repaint and mark the document changed.
        /// </summary>
        public void HideSelected()
        {
            foreach (Entity entity in GetSelectedEntities())
            {
                entity.ShowEdges = false;
                entity.ShowFaces = false;
            }
            mView3DControl.Invalidate();
            this.ChangesMade = true;
        }

        public void SetDisplayEdgesOnSelected()
        {
            foreach (Entity entity in GetSelectedEntities())
            {
                entity.ShowEdges = true;
                entity.ShowFaces = false;
            }
            mView3DControl.Invalidate();
            this.ChangesMade = true;
        }

        public void SetDisplayFacesOnSelected()
        {
            foreach (Entity entity in GetSelectedEntities())
            {
                entity.ShowEdges = false;
                entity.ShowFaces = true;
            }
            mView3DControl.Invalidate();
            this.ChangesMade = true;
        }

        public void SetDisplayEdgesAndFacesOnSelected()
        {
            foreach (Entity entity in GetSelectedEntities())
            {
                entity.ShowEdges = true;
                entity.ShowFaces = true;
            }
            mView3DControl.Invalidate();
            this.ChangesMade = true;
        }

        public void SetSelectedDisplayColour(Color colour)
        {
            foreach (Entity entity in GetSelectedEntities())
            {
                entity.DisplayColor = colour;
            }
            mView3DControl.Invalidate();
            this.ChangesMade = true;
        }

        public void SetSelectedEdgeDisplayColour(Color colour)
        {
            foreach (Entity entity in GetSelectedEntities())
            {
                entity.EdgeDisplayColor = colour;
            }
            mView3DControl.Invalidate();
            this.ChangesMade = true;
        }

        /// <summary>
        /// Only entities that are not selected are changed. With xray they keep showing but take
        /// the x-ray edge and face transparency values. Without it their edges and faces are
        /// switched off.
        /// </summary>
        public void IsolateSelected( bool xray)
        {
            // The selection test runs during enumeration, so an entity's Selected flag at that
            // moment decides whether it is isolated.
            foreach (Entity entity in mStruWalkerDocument.Models.SelectMany(x => x.Entities.Where(y => !y.Selected)))
            {
                if (xray)
                {
                    entity.EdgeTransparency = EntityXRayEdgeTransparency;
                    entity.Transparency = EntityXRayFaceTransparency;
                }
                else
                {
                    entity.ShowEdges = false;
                    entity.ShowFaces = false;
                }
            }
            mView3DControl.Invalidate();
        }

        /// <summary>
        /// This works like IsolateSelected, but the entities kept untouched are the given set
        /// rather than the current selection. Membership is tested with Contains against that set.
        /// </summary>
        public void IsolateEntities(IEnumerable<Entity> entities, bool xray)
        {
            foreach (Entity entity in mStruWalkerDocument.Models.SelectMany(x => x.Entities.Where(y => !entities.Contains(y))))
            {
                if (xray)
                {
                    entity.EdgeTransparency = EntityXRayEdgeTransparency;
                    entity.Transparency = EntityXRayFaceTransparency;
                }
                else
                {
                    entity.ShowEdges = false;
                    entity.ShowFaces = false;
                }
            }
            mView3DControl.Invalidate();
        }

        public void ResetIsolate( bool xray)
        {
            // Every entity in every model is reset to its default display, whichever isolation
            // mode was used before.
            foreach (Entity entity in mStruWalkerDocument.Models.SelectMany(x => x.Entities))
            {
                entity.ResetDisplayToDefault(false);
            }
            mView3DControl.Invalidate();
        }

        /// <summary>
        /// Builds the union of the world bounding boxes of the selected entities by growing one
        /// Box. With nothing selected, the result is the Box as its default constructor leaves it.
        /// </summary>
        public Box GetSelectedBoundingBox()
        {
            Box retVal = new Box();
            foreach (Entity entity in GetSelectedEntities())
            {
                retVal.Expand(entity.WorldBoundingBox);
            }
            return retVal;
        }

        /// <summary>
        /// Replaces, rather than combines, the display flags of every entity with the given flags.
        /// </summary>
        public void SetAllEntityVisibility(Entity.DisplayFlag flags)
        {
            foreach (Entity entity in GetAllEntities())
            {
                entity.DisplayFlags = flags;
            }
            this.ChangesMade = true;
            mView3DControl.Invalidate();
        }

        /// <summary>
        /// Only one channel is written, edge transparency or face transparency, so the other keeps
        /// its current value.
        /// </summary>
        public void SetAllEntityTransparency(byte transparency, bool isEdgeTransparency)
        {
            foreach (Entity entity in GetAllEntities())
            {
                if (isEdgeTransparency)
                {
                    entity.EdgeTransparency = transparency;
                    
                }
                else
                {
                    entity.Transparency = transparency;
                }
            }
            mView3DControl.Invalidate();
        }

        /// <summary>
        /// This scales the loaded value instead of replacing it: new = loaded × transparency / 255,
        /// truncated to a byte. For example, a loaded edge value of 200 with transparency 128 gives
        /// 200 × 128 / 255 ≈ 100.4, so 100. Transparency 255 restores the loaded value and 0 gives
        /// 0.
        /// </summary>
        public void CombineAllEntityTransparency(byte transparency, bool isEdgeTransparency)
        {
            foreach (Entity entity in GetAllEntities())
            {
                if (isEdgeTransparency)
                {
                    entity.EdgeTransparency = (byte)(entity.LoadedEdgeTransparency * transparency / 255.0);

                }
                else
                {
                    // For faces, the loaded value is the alpha channel of LoadedColor.
                    entity.Transparency = (byte)(entity.LoadedColor.A * transparency / 255.0);
                }
            }
            mView3DControl.Invalidate();
        }

        /// <summary>
        /// This parameterless overload resets every entity to its default display instead of
        /// applying a value.
        /// </summary>
        public void SetAllEntityTransparency()
        {
            foreach (Entity entity in GetAllEntities())
            {
                entity.ResetDisplayToDefault(false);
            }
            mView3DControl.Invalidate();
        }

        /// <summary>
        /// This pairs with RestoreAllCachedEntityColors. It only snapshots the colours, so no
        /// repaint is needed.
        /// </summary>
        public void CacheAllEntityColors()
        {
            foreach (Entity entity in GetAllEntities())
            {
                entity.CacheColors();
            }
        }

        public void RestoreAllCachedEntityColors()
        {
            foreach (Entity entity in GetAllEntities())
            {
                // Entities whose cache is not valid keep their current colours, for example
                // entities that were never cached.
                if (entity.CachedColorsValid())
                {
                    entity.RestoreCachedColors();
                }
            }
            mView3DControl.Invalidate();
        }

        /// <summary>
        /// Places centre-of-gravity markers on the models of the selected items. When
        /// assembliesOnly is false, each selected entity gets a marker. When it is true, each
        /// selected assembly gets one. A weighted mean is used where weights are known: each centre
        /// is multiplied by its weight's share of the total weight, and the results are summed.
        /// </summary>
        public void DisplaySelectedEntitiesCentreOfGravity(bool assembliesOnly)
        {
            Vector3 centre;
            Mass totalWeight = (Mass)0.0;
            Mass weight = (Mass)0.0;

            //First clear out the existing CoGs
            foreach (StruWalkerModel model in mStruWalkerDocument.Models)
            {
                // Markers from earlier calls are removed from every model, so only the current
                // selection's markers remain.
                model.CentresOfGravity.Clear();
            }

            if (!assembliesOnly)
            {
                // Handle selected entities
                foreach (Entity entity in GetSelectedEntities())
                {
                    bool dummy = false;
                    // Dummy bodies are skipped. An entity counts when its body has no IsDummy
                    // attribute or has it set to false.
                    if (!entity.Body.GetAttribute<bool>("IsDummy", out dummy) || !dummy)
                    {
                        object val;
                        Body.BodyType bodyType = Body.BodyType.Unknown;
                        // BodyType is read as an object and cast to the enum. A missing attribute
                        // leaves Unknown, which takes the non-member path.
                        if (entity.Body.GetAttribute<object>("BodyType", out val))
                        {
                            bodyType = (Body.BodyType)val;
                        }
                        if (bodyType == Body.BodyType.Member)
                        {
                            // The total is reset for each member, so every member gets its own
                            // separate marker.
                            totalWeight = (Mass)0.0;
                            Vector3 weightedCentre = new Vector3();

                            List<COG> centresOfGravity = new List<COG>();

                            // First determine member's own COG/Weight
                            if (entity.Body.GetAttribute<Vector3>("CentreOfGravity", out centre) &&
                                entity.Body.GetAttribute<Mass>("NetWeight", out weight))
                            {
                                centresOfGravity.Add(new COG(weight.Kilograms, centre));
                                totalWeight = (Mass)((double)totalWeight + (double)weight);
                            }

                            // Then determine additional COG/Weight that belongs to this member
                            foreach (Entity child in entity.GetChildEntities(true))
                            {
                                TALLENEX.Shared.ModelObjects.PieceImplementations.Fitting.OwnershipType ownership;
                                if (child.GetAttribute<TALLENEX.Shared.ModelObjects.PieceImplementations.Fitting.OwnershipType>("Ownership", out ownership) ||
                                    child.Body.GetAttribute<TALLENEX.Shared.ModelObjects.PieceImplementations.Fitting.OwnershipType>("Ownership", out ownership))
                                {
                                    if (ownership == TALLENEX.Shared.ModelObjects.PieceImplementations.Fitting.OwnershipType.Attached &&
                                        child.Body.GetAttribute<Vector3>("CentreOfGravity", out centre) &&
                                        child.Body.GetAttribute<Mass>("NetWeight", out weight))
                                    {
                                        centresOfGravity.Add(new COG(weight.Kilograms, centre));
                                        totalWeight = (Mass)((double)totalWeight + (double)weight);
                                    }
                                }
                            }

                            // Now determine COG for ACP and attachments on the member

                            foreach (COG cog in centresOfGravity)
                            {
                                Vector3 partialWeightedCentre = cog.Centre * (cog.Weight / totalWeight.Kilograms);
                                weightedCentre += partialWeightedCentre;
                            }

                            entity.ParentModel.CentresOfGravity.Add(new CentreOfGravity(weightedCentre));
                        }
                        else if (entity.Body.GetAttribute<Vector3>("CentreOfGravity", out centre) ||
                            entity.GetAttribute<Vector3>("Centre Of Gravity", out centre))
                        {
                            Vector3 centreOfGravity = centre;
                            entity.ParentModel.CentresOfGravity.Add(new CentreOfGravity(centreOfGravity));
                        }
                    }
                }
            }
            else
            {
                //Handle selected assemblies
                foreach (Assembly assembly in GetSelectedAssemblies())
                {

                    // Assemblies from StruCadBswx models have their centre computed from their
                    // members. Assemblies from other sources rely on a stored assembly attribute.
                    if (assembly.ParentModel.Source == StruWalkerModel.ModelSource.StruCadBswx)
                    {
                        totalWeight = (Mass)0.0;
                        Vector3 weightedCentre = new Vector3();

                        List<COG> centresOfGravity = new List<COG>();

                        foreach (Entity entity in assembly.Entities)
                        {
                            object val;
                            Body.BodyType bodyType = Body.BodyType.Unknown;
                            if (entity.Body.GetAttribute<object>("BodyType", out val))
                            {
                                bodyType = (Body.BodyType)val;
                            }
                            // Only member bodies contribute to an assembly's centre. Other
                            // entities in the assembly are not counted.
                            if (bodyType == Body.BodyType.Member)
                            { // Handle the build-up of the weighted subassembly Centre of Gravity
                                // Each member first gets a combined centre from itself and its
                                // attached children, using the same rules as the entity branch.
                                // That combined point and the member's weight are then one input
                                // to the assembly mean.
                                Mass memberWeight = (Mass)0.0;

                                List<COG> subCentresOfGravity = new List<COG>();
                                Vector3 subWeightedCentre = new Vector3();

                                // First determine member's own COG/Weight
                                if (entity.Body.GetAttribute<Vector3>("CentreOfGravity", out centre) &&
                                    entity.Body.GetAttribute<Mass>("NetWeight", out weight))
                                {
                                    subCentresOfGravity.Add(new COG(weight.Kilograms, centre));
                                    memberWeight = (Mass)((double)memberWeight + (double)weight);
                                }

                                // Then determine additional COG/Weight that belongs to this member
                                foreach (Entity child in entity.GetChildEntities(true))
                                {
                                    TALLENEX.Shared.ModelObjects.PieceImplementations.Fitting.OwnershipType ownership;
                                    if (child.GetAttribute<TALLENEX.Shared.ModelObjects.PieceImplementations.Fitting.OwnershipType>("Ownership", out ownership) ||
                                        child.Body.GetAttribute<TALLENEX.Shared.ModelObjects.PieceImplementations.Fitting.OwnershipType>("Ownership", out ownership))
                                    {
                                        if (ownership == TALLENEX.Shared.ModelObjects.PieceImplementations.Fitting.OwnershipType.Attached &&
                                            child.Body.GetAttribute<Vector3>("CentreOfGravity", out centre) &&
                                            child.Body.GetAttribute<Mass>("NetWeight", out weight))
                                        {
                                            subCentresOfGravity.Add(new COG(weight.Kilograms, centre));
                                            memberWeight = (Mass)((double)memberWeight + (double)weight);
                                        }
                                    }
                                }

                                // Now determine COG for ACP and attachments on the member

                                foreach (COG cog in subCentresOfGravity)
                                {
                                    Vector3 partialWeightedCentre = cog.Centre * (cog.Weight / memberWeight.Kilograms);
                                    subWeightedCentre += partialWeightedCentre;
                                }

                                // The member's combined weight adds to the assembly total and
                                // becomes the weight of its combined centre.
                                totalWeight = (Mass)((double)totalWeight + (double)memberWeight);
                                centresOfGravity.Add(new COG((double)memberWeight, subWeightedCentre));

                            }
                        }

                        // Second-level mean over the members. For example, member A at 150 kg at
                        // (1,0,0) and member B at 50 kg at (5,0,0) give (1,0,0)×150/200 +
                        // (5,0,0)×50/200 = (2,0,0).
                        foreach (COG cog in centresOfGravity)
                        {
                            Vector3 partialWeightedCentre = cog.Centre * (cog.Weight / totalWeight.Kilograms);
                            weightedCentre += partialWeightedCentre;
                        }

                        assembly.ParentModel.CentresOfGravity.Add(new CentreOfGravity(weightedCentre));

                    }
                    else if (assembly.GetAttribute<Vector3>("Centre Of Gravity", out centre))
                    {
                        Vector3 centreOfGravity = centre;
                        assembly.ParentModel.CentresOfGravity.Add(new CentreOfGravity(centreOfGravity));
                    }
                }
            }
            mView3DControl.Invalidate();
        }

        /// <summary>
        /// Ends annotation editing. When saveChanges is set, category, text and a local-time
        /// LastModified are copied from the editor.
        /// </summary>
        private void FinishEditAnnotation(bool saveChanges)
        {
            if (mActiveAnnotation != null)
            {
                if (saveChanges)
                {
                    mActiveAnnotation.Category = mAnnotationEditControl.CategoryText;
                    mActiveAnnotation.OriginalText = mAnnotationEditControl.AnnotationText;
                    mActiveAnnotation.LastModified = DateTime.Now;
                }
                mActiveAnnotation.Editing = false;

                // An annotation left with empty text is deleted instead of kept. This is how a
                // newly added annotation is discarded when the user cancels or enters nothing.
                if (String.IsNullOrEmpty(mActiveAnnotation.OriginalText))
                {
                    DeleteActiveAnnotation();
                }
                else
                {
                    // The change is raised first, and colours are then reapplied to all
                    // annotations in case the category changed.
                    OnAnnotationChanged(mActiveAnnotation);
                    AssignAnnotationColorsByCategory();
                    mActiveAnnotation = null;
                    mView3DControl.Focus();
                    mAnnotationEditControl.Visible = false;
                    mView3DControl.Invalidate();
                }
            }
        }

        /// <summary>
        /// Ends mark-up editing. The active mark-up is captured in a local variable and the shared
        /// state is cleared before the text-changed notification is raised.
        /// </summary>
        private void FinishEditMarkUp(bool saveChanges)
        {
            if (mActiveMarkUp != null)
            {
                MarkUps.MarkUp markUp = mActiveMarkUp;
                mActiveMarkUp = null;
                mActiveRedLine = null;
                mView3DControl.Focus();
                if (mMarkUpEditControl != null)
                {
                    mMarkUpEditControl.Visible = false;
                }
                // The text control's current text and font are passed on whenever that control has
                // been created.
                if (mMarkUpTextControl != null)
                {
                    OnMarkUpTextChanged(markUp, mMarkUpTextControl.MarkUpText, mMarkUpTextControl.MarkUpFont);
                    mMarkUpTextControl.Visible = false;

                }
                mView3DControl.Invalidate();
            }
        }

        /// <summary>
        /// Acts only when both a mark-up and a red line are active.
        /// </summary>
        private void MarkUpCompleted(bool saveChanges)
        {

            if (mActiveMarkUp != null && mActiveRedLine != null)
            {
                if (saveChanges)
                {
                    #region Savechangestosnapshot
                    // Saving document Snapshot for updation 
                    MarkUp markUp = mStruWalkerDocument.MarkUps.Find(e => e.Identifier == mActiveMarkUp.Identifier);
                    // The stored document mark-up with the same Identifier gets a 256×256
                    // thumbnail of the current view. The thumbnail is also written to the
                    // temporary folder as "<Identifier>.png".
                    markUp.ViewPointImage = this.View3DControl.GetScreenshotThumbnail(256, 256, true);
                    markUp.ViewPointImage.Save(ApplicationFolders.GetTemporaryFolder() + "\\"
                      + mActiveMarkUp.Identifier + "."
                      + MarkUps.ImageFileFormat.png.ToString());
                    #endregion
                }
                // Completion handlers see the mark-up before the active state is cleared.
                mMarkUpCompletedHandlers(this, new MarkUpEventArgs(mActiveMarkUp));
                mActiveMarkUp = null;
                mActiveRedLine = null;
                mView3DControl.Focus();
                mMarkUpEditControl.Visible = false;
                mView3DControl.Invalidate();
            }

        }

        private void DeleteRedLine()
        {
            if (mActiveMarkUp != null)
            {
                // The active red line is removed from the stored document mark-up that has the
                // active mark-up's Identifier.
                mStruWalkerDocument.MarkUps.Find(e => e.Identifier == mActiveMarkUp.Identifier).RedLines.Remove(mActiveRedLine);

                mRedLineDeletedHandlers(this, new MarkUpEventArgs(mActiveMarkUp));
                mMarkUpEditControl.Visible = false;
                mView3DControl.Invalidate();
            }
        }

        private void DeleteActiveAnnotation()
        {
            if (mActiveAnnotation != null)
            {
                // Annotations live in the model that owns their entity, so removal goes through
                // that model.
                StruWalkerModel model = mActiveAnnotation.Entity.ParentModel;

                model.Annotations.Remove(mActiveAnnotation);

                OnAnnotationRemoved(mActiveAnnotation);
                mActiveAnnotation = null;
                mView3DControl.Focus();
                mAnnotationEditControl.Visible = false;
                mView3DControl.Invalidate();
            }
        }

        /// <summary>
        /// The annotation is stored in its entity's model and the editor opens at once. If it is
        /// left with empty text, FinishEditAnnotation removes it again.
        /// </summary>
        public void AddAnnotation(Annotation annotation)
        {
            StruWalkerModel model = annotation.Entity.ParentModel;

            model.Annotations.Add(annotation);

            OnAnnotationAdded(annotation);
            EditAnnotation(annotation);
        }

        public void AddMarkUp(MarkUps.MarkUp markup)
        {
            mStruWalkerDocument.MarkUps.Add(markup);
            OnMarkUpAdded(markup);
            mView3DControl.Invalidate();
        }

        public void RemoveMarkUp(MarkUps.MarkUp markup)
        {
            // Red lines are cleared before the mark-up is removed, and removal handlers run after
            // the repaint request.
            markup.RedLines.Clear();
            mStruWalkerDocument.MarkUps.Remove(markup);
            mView3DControl.Invalidate();
            OnMarkUpRemoved(markup);
        }

        /// <summary>
        /// Makes the given mark-up and red line active and shows the edit panel at location, in
        /// this control's client coordinates.
        /// </summary>
        public void EditMarkUp(MarkUps.MarkUp markUp, MarkUps.RedLine redLine, Point location)
        {
            mActiveRedLine = redLine;
            mActiveMarkUp = markUp;

            // The edit panel is built and its event handlers are attached only once. Later calls
            // just move and show the same instance.
            if (mMarkUpEditControl == null)
            {
                mMarkUpEditControl = new MarkUpEditControl();
                mMarkUpEditControl.BackColor = Color.Transparent;
                mMarkUpEditControl.Leave += new EventHandler(this.MarkUpEditControl_Leave);
                mMarkUpEditControl.OnMarkUpCompleteClicked += new EventHandler(this.MarkUpEditControl_OnMarkUpCompleteClickedEvent);
                mMarkUpEditControl.OnRedlineDeleteClicked += new EventHandler(this.MarkUpEditControl_OnRedLineDeleteClickedEvent);
                Controls.Add(mMarkUpEditControl);
            }

            mMarkUpEditControl.Location = location;
            mMarkUpEditControl.BringToFront();
            mMarkUpEditControl.Visible = true;
        }

        /// <summary>
        /// Opens the text editor for a mark-up, pre-filled with markUpText. Its Leave and cancel
        /// events go to the same handlers the annotation editor uses.
        /// </summary>
        public void TextMarkUp(MarkUps.MarkUp markUp, MarkUps.RedLine redLine, Point location, string markUpText)
        {
            this.mActiveRedLine = redLine;
            this.mActiveMarkUp = markUp;

            if (mMarkUpTextControl == null)
            {
                mMarkUpTextControl = new MarkUpTextControl();
                
                mMarkUpTextControl.BackColor = Color.Transparent;
                mMarkUpTextControl.FinishEditEvent += new EventHandler(this.MarkUpTextControl_FinishEditEvent);
                mMarkUpTextControl.Leave += new EventHandler(this.AnnotationEditControl_Leave);
                mMarkUpTextControl.CancelEditEvent += new EventHandler(this.AnnotationEditControl_CancelEditEvent);
                Controls.Add(mMarkUpTextControl);
            }

            mMarkUpTextControl.Location = location;
            mMarkUpTextControl.MarkUpText = markUpText;
            mMarkUpTextControl.BringToFront();
            mMarkUpTextControl.Visible = true;
        }

        public void DisableMarkUpControls()
        {
            if (mMarkUpTextControl != null)
                mMarkUpTextControl.Visible = false;
        }

        /// <summary>
        /// Makes the annotation active and places the editor next to the annotation's end point on
        /// screen.
        /// </summary>
        public void EditAnnotation(Annotation annotation)
        {
            mActiveAnnotation = annotation;

            // The editor is created and wired once, then reused for every annotation.
            if (mAnnotationEditControl == null)
            {
                mAnnotationEditControl = new AnnotationEditControl();
                mAnnotationEditControl.AnnotationText = "";
                mAnnotationEditControl.BackColor = Color.Transparent;
                mAnnotationEditControl.FinishEditEvent += new EventHandler(this.AnnotationEditControl_FinishEditEvent);
                mAnnotationEditControl.Leave += new EventHandler(this.AnnotationEditControl_Leave);
                mAnnotationEditControl.CancelEditEvent += new EventHandler(this.AnnotationEditControl_CancelEditEvent);
                Controls.Add(mAnnotationEditControl);
            }

            Vector3 start;
            Vector3 end;
            FontManager.HorizontalAlignment alignment;
            mActiveAnnotation.GetAnnotationPositions(mView3DControl, out start, out end, out alignment);
            Point editControlPosition = mView3DControl.GetClientPosition(end);

            // A new annotation with empty text shows placeholder captions and is not flagged as
            // Editing. Existing text is loaded into the editor and the annotation is flagged as
            // Editing.
            if (mActiveAnnotation.OriginalText == String.Empty)
            {
                mAnnotationEditControl.AnnotationText = StruCadSystemStrings.EnterTextCaption;
                mAnnotationEditControl.CategoryText = StruCadSystemStrings.CategoryCaption;
            }
            else
            {
                mAnnotationEditControl.AnnotationText = mActiveAnnotation.OriginalText;
                mAnnotationEditControl.CategoryText = mActiveAnnotation.Category;
                mActiveAnnotation.Editing = true;
            }

            // The editor is centred vertically on the end point. Right-aligned annotations shift
            // it left by its width so it ends at the point. For example, end (400,300) with a
            // 200×60 editor gives (400,270), or (200,270) when right-aligned.
            editControlPosition.Y = editControlPosition.Y - mAnnotationEditControl.Size.Height / 2;
            if (alignment == FontManager.HorizontalAlignment.Right)
            {
                editControlPosition.X = editControlPosition.X - mAnnotationEditControl.Size.Width;
            }

            PopulateCategories();
            mAnnotationEditControl.Location = editControlPosition;
            mAnnotationEditControl.BringToFront();
            mAnnotationEditControl.Visible = true;
            mAnnotationEditControl.StartEdit();
        }

        private void PopulateCategories()
        {
            // The category list is the distinct categories of all the document's annotations,
            // sorted with the default string ordering.
            var categories = mStruWalkerDocument.Annotations.Select(x => x.Category).Distinct().OrderBy(y => y);
            mAnnotationEditControl.SetCategories(categories);
        }

        /// <summary>
        /// White annotations are recoloured DodgerBlue before any category lookup. Other
        /// annotations take their category's colour from mCategoryColors when one is mapped, and
        /// keep their colour otherwise.
        /// </summary>
        public void AssignAnnotationColorsByCategory()
        {
            foreach (Annotation annotation in this.mStruWalkerDocument.Annotations)
            {
                if (annotation.DrawColor == Color.White)
                {
                    annotation.DrawColor = Color.DodgerBlue;
                }
                else if (mCategoryColors.ContainsKey(annotation.Category))
                {
                    annotation.DrawColor = mCategoryColors[annotation.Category];
                }

            }
            mView3DControl.Invalidate();
        }

        #endregion
    }
}
