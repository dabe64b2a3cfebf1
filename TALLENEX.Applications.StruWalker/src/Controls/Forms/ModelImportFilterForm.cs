/*
 * Shows a model document's entities and assemblies in a grid with a tick column, so the user can
 * choose what to import, then deletes every unticked item from that same document. The public
 * constructor stores the document and sets up the toolbar. The form's Load event calls
 * PopulateGrid, which builds parent-to-child maps and a data source. The source is either one flat
 * band or nested bands (model, then assemblies and entities). Each row's Tag holds a WeakReference
 * to its domain object. Tick changes spread down to child rows and up to the top row in
 * mFilterGrid_AfterCellUpdate. Reading FilteredDocument walks the tick column and deletes items
 * between BeginModelUpdate and EndModelUpdate calls.
 */
namespace TALLENEX.Applications.StruWalker.Controls.Forms
{
    #region Directives...
    using Bentley.GeometryNET.Common;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows.Forms;
    using TALLENEX.Applications.StruWalker.Controls.Clash;
    using TALLENEX.Applications.StruWalker.Controls.ViewPoints;
    using TALLENEX.Shared.Controls;
    using TALLENEX.Shared.Controls.Forms;
    using TALLENEX.Shared.StruCad;
    using TALLENEX.Shared.Utility;
    using Infragistics.Shared;
    using Infragistics.Win.UltraWinDataSource;
    using Infragistics.Win.UltraWinGrid;
    using Infragistics.Win.UltraWinToolbars;
    #endregion

    /// <summary>
    /// Filter dialog; OK closes it with DialogResult.OK once at least one top-band row is ticked,
    /// and FilteredDocument then applies the ticks to the document passed to the constructor.
    /// </summary>
    public class ModelImportFilterForm : BaseFormLite
    {
        /// <summary>
        /// Flat puts every entity and assembly row into one band; Hierarchical nests rows under a
        /// model row through bands named "Model: Layer n".
        /// </summary>
        private enum GridViewMode
        {
            Flat,
            Hierarchical
        }

        /// <summary>
        /// Starts as Flat, the enum's default value. PopulateGrid and FilterDocument both branch on
        /// it, so the grid must be rebuilt whenever it changes; HierarchicalTool_ToolClick does
        /// that.
        /// </summary>
        private GridViewMode mGridViewMode;
        private StruWalkerDocument mDocument;
        /// <summary>
        /// Maps each attribute to the string key of its grid column. The comparer makes equal
        /// definitions from different models share one column. The map exists only while
        /// PopulateGrid runs and is null at other times.
        /// </summary>
        private Dictionary<AttributeDefinition, string> mAttributeColumnMap;
        /// <summary>
        /// Parent entity to its direct child entities; rebuilt by each PopulateGrid and released at
        /// the end of it.
        /// </summary>
        private Dictionary<Entity, List<Entity>> mChildEntitiesMap;
        /// <summary>
        /// Parent assembly to its direct child assemblies; same lifetime as mChildEntitiesMap.
        /// </summary>
        private Dictionary<Assembly, List<Assembly>> mChildAssembliesMap;

        #region Constructors...
        /// <summary>
        /// Used by the designer and chained from the public constructor, which adds the document
        /// and toolbar setup.
        /// </summary>
        private ModelImportFilterForm()
        {
            InitializeComponent();
            acGridOptionsControl1.BoundGrid = mFilterGrid;

            // A header checkbox changes every cell in column 0 at once; UpdateData commits those
            // values to the data source so later reads of column 0 see them.
            mFilterGrid.AfterHeaderCheckStateChanged += FilterGrid_AfterHeaderCheckStateChanged;
        }

        private void FilterGrid_AfterHeaderCheckStateChanged(object sender, AfterHeaderCheckStateChangedEventArgs e)
        {
            mFilterGrid.UpdateData();
        }

        /// <summary>
        /// BoundGrid is set again here after the chained constructor set it; SetupGridOptions needs
        /// the options control's toolbar manager.
        /// </summary>
        public ModelImportFilterForm(StruWalkerDocument document) : this()
        {
            mDocument                   = document;
            acGridOptionsControl1.BoundGrid = mFilterGrid;
            SetupGridOptions();
        }

        /// <summary>
        /// Shows only the twelve tool keys listed in the switch and hides every other tool. It then
        /// adds a HierarchicalView state button that switches the grid between flat and nested
        /// layout.
        /// </summary>
        private void SetupGridOptions()
        {
            UltraToolbarsManager manager = acGridOptionsControl1.ToolbarsManager;
            for (int i = 0; i < manager.Tools.Count; i++)
            {
                switch (manager.Tools[i].Key)
                {
                    case "GridDropDown":
                        manager.Tools[i].SharedProps.Visible = true;
                        break;
                    case "SelectAll":
                        manager.Tools[i].SharedProps.Visible = true;
                        break;
                    case "DeselectAll":
                        manager.Tools[i].SharedProps.Visible = true;
                        break;
                    case "ExpandAll":
                        manager.Tools[i].SharedProps.Visible = true;
                        break;
                    case "CollapseAll":
                        manager.Tools[i].SharedProps.Visible = true;
                        break;
                    case "GroupBy":
                        manager.Tools[i].SharedProps.Visible = true;
                        break;
                    case "FilterColumns":
                        manager.Tools[i].SharedProps.Visible = true;
                        break;
                    case "ResetSortOrder":
                        manager.Tools[i].SharedProps.Visible = true;
                        break;
                    case "RowSummaries":
                        manager.Tools[i].SharedProps.Visible = true;
                        break;
                    case "ShowHideColumns":
                        manager.Tools[i].SharedProps.Visible = true;
                        break;
                    case "SaveGrid":
                        manager.Tools[i].SharedProps.Visible = true;
                        break;
                    case "LoadGrid":
                        manager.Tools[i].SharedProps.Visible = true;
                        break;
                    default:
                        manager.Tools[i].SharedProps.Visible = false;
                        break;
                }
            }

            // The tool is added to the manager's root Tools collection first, and the same tool is
            // then placed inside the GridDropDown popup menu below.
            StateButtonTool hierarchicalTool = new StateButtonTool("HierarchicalView");
            hierarchicalTool.SharedProps.Caption = StruCadSystemStrings.UIToolHierarchicalViewCaption;
            hierarchicalTool.ToolClick += HierarchicalTool_ToolClick;
            hierarchicalTool.SharedProps.AppearancesSmall.Appearance.Image = SystemImageHandler.GetImage("Branch16");
            hierarchicalTool.SharedProps.AppearancesLarge.Appearance.Image = SystemImageHandler.GetImage("Branch24");
            hierarchicalTool.SharedProps.Visible = true;
            manager.Tools.Add(hierarchicalTool);

            ((PopupMenuTool)manager.Tools["GridDropDown"]).Tools.Add(hierarchicalTool);
        }

        /// <summary>
        /// UpdateData first commits any edit in progress. Rebuilding the grid creates every row
        /// with column 0 set to true, so switching view resets all ticks.
        /// </summary>
        private void HierarchicalTool_ToolClick(object sender, ToolClickEventArgs e)
        {
            mFilterGrid.UpdateData();
            StateButtonTool tool = (StateButtonTool)e.Tool;
            if (tool.Checked)
            {
                mGridViewMode = GridViewMode.Hierarchical;
            }
            else
            {
                mGridViewMode = GridViewMode.Flat;
            }
            PopulateGrid();
        }
        #endregion

        #region Methods...
        /// <summary>
        /// Each read runs FilterDocument on mDocument, which deletes items from that object and
        /// returns it rather than a copy; the constructor's document is changed in place.
        /// </summary>
        public StruWalkerDocument FilteredDocument
        {
            get
            {
                return FilterDocument(mDocument);
            }
        }

        /// <summary>
        /// Removes any data from the input document that does not contain checked entries in the grid; returns the newly filtered document.
        /// </summary>
        private StruWalkerDocument FilterDocument(StruWalkerDocument document)
        {
            // Commits pending cell edits so column 0 holds the user's latest ticks before it is
            // read.
            mFilterGrid.UpdateData();

            // Every model still in the document gets the matching EndModelUpdate after the
            // removals below.
            foreach (StruWalkerModel model in document.Models)
            {
                model.BeginModelUpdate();
            }

            // Flat mode: band 0 holds every entity and assembly row. Entity rows act only when
            // unticked; assembly rows always act, since roots get their ParentAssembly cleared.
            if (mGridViewMode == GridViewMode.Flat)
            {
                foreach (UltraGridRow row in mFilterGrid.Rows.GetRowEnumerator(GridRowType.DataRow, mFilterGrid.DisplayLayout.Bands[0], null))
                {
                    bool check = (bool)row.GetCellValue(row.Band.Columns[0]);
                    // The Tag was set by PopulateGridRows. If its target has been collected,
                    // neither "is" test below matches and the row is skipped.
                    WeakReference tag = ((UltraDataRow)row.ListObject).Tag as WeakReference;
                    if (tag != null)
                    {
                        int modelIndex = 0, assemblyIndex = 0;
                        if (tag.Target is Entity && !check)
                        {
                            Entity entity   = (Entity)tag.Target;
                            // Finds the owning model by Identifier. First throws
                            // InvalidOperationException if no model in the document matches.
                            modelIndex      = document.Models.IndexOf(document.Models.Where(model => model.Identifier == entity.ParentModel.Identifier).First());
                            // IndexOf gives -1 when the entity has no parent assembly or that
                            // assembly is not in the model's list; the guard below then skips
                            // removal from the assembly.
                            assemblyIndex   = document.Models[modelIndex].Assemblies.IndexOf(entity.ParentAssembly);

                            if (assemblyIndex >= 0 && entity.ParentAssembly != null && document.Models[modelIndex].Assemblies.Count > assemblyIndex)
                            {
                                Assembly containerAssembly = document.Models[modelIndex].Assemblies[assemblyIndex];
                                containerAssembly.RemoveEntity(entity);
                            }

                            document.Models[modelIndex].RemoveEntity(entity);
                        }
                        else if (tag.Target is Assembly)
                        {
                            Assembly assembly   = (Assembly)tag.Target;
                            // assemblyIndex is the parent assembly's position in the model list
                            // and assemblyToRerootIndex is this assembly's own position; either
                            // can be -1.
                            modelIndex          = document.Models.IndexOf(document.Models.Where(model => model.Identifier == assembly.ParentModel.Identifier).First());
                            assemblyIndex       = document.Models[modelIndex].Assemblies.IndexOf(assembly.ParentAssembly);
                            int assemblyToRerootIndex = document.Models[modelIndex].Assemblies.IndexOf(assembly);

                            // An unticked assembly with a parent in the list hands its entities up
                            // to that parent before it is removed, so those entities stay in the
                            // model.
                            if (assemblyIndex >= 0 && !check)
                            {
                                TransferEntities(document.Models[modelIndex].Assemblies[assemblyToRerootIndex], document.Models[modelIndex].Assemblies[assemblyIndex]);

                                // Removing this assembly shifts later items down by one. For
                                // example, own index 2 and parent index 5 give a parent index of 4
                                // after removal.
                                if (assemblyToRerootIndex < assemblyIndex)
                                {
                                    assemblyIndex--;
                                }

                                assemblyToRerootIndex = assemblyIndex;
                            }
                            else if (assemblyIndex < 0 && assemblyToRerootIndex >= 0)
                            {
                                // No parent in the model list: the assembly becomes a root,
                                // whether ticked or not.
                                document.Models[modelIndex].Assemblies[assemblyToRerootIndex].ParentAssembly = null;
                            }

                            if (!check)
                            {
                                document.Models[modelIndex].RemoveAssembly(assembly);
                            }
                        }
                    }
                }
            }
            else
            {
                // Hierarchical mode: band 0 rows are model rows. A ticked model is walked through
                // its child bands; an unticked model is removed together with the clash jobs,
                // selection sets and viewpoints that refer to it.
                foreach (UltraGridRow row in mFilterGrid.Rows.GetRowEnumerator(GridRowType.DataRow, mFilterGrid.DisplayLayout.Bands[0], null))
                {
                    bool check = (bool)row.GetCellValue(row.Band.Columns[0]);
                    WeakReference tag = ((UltraDataRow)row.ListObject).Tag as WeakReference;
                    // Stays 0 when the row's Tag is dead or not a model.
                    int modelIndex = 0;
                    if (tag != null && tag.Target is StruWalkerModel)
                    {
                        modelIndex = document.Models.IndexOf((StruWalkerModel)tag.Target);
                    }

                    if (check)
                    {
                        if (row.ChildBands != null)
                        {
                            foreach (UltraGridChildBand childBand in row.ChildBands)
                            {
                                RowsCollection childRows = childBand.Rows;
                                // A null assembly index marks rows that sit directly under the
                                // model row.
                                ProcessFilterChildRows(document, modelIndex, null, childRows);
                            }
                        }
                    }
                    else
                    {
                        #region Remove unwanted ClashJobs / SelectionGroups
                        // The removal loops below step i back after each Remove so the item that
                        // moves into slot i is not skipped.
                        StruWalkerModel model = document.Models[modelIndex];
                        Func<ClashGroup, bool> modelPredicate = null;
                        for (int i = 0; i < document.ClashJobs.Count; i++)
                        {
                            ClashJob clashJob                   = document.ClashJobs[i];
                            List<ClashGroup> selectionGroups    = clashJob.SelectionGroups;

                            if (modelPredicate == null)
                            {
                                // The predicate is built once and reused for every clash job; it
                                // captures the model being removed.
                                modelPredicate = (group) => group.ModelIdentifier == model.Identifier;
                            }

                            // A clash job is dropped if any of its selection groups belongs to
                            // this model.
                            int selectionGroupsLeft = selectionGroups.Where(modelPredicate).Count();
                            if (selectionGroupsLeft > 0)
                            {
                                document.ClashJobs.Remove(clashJob);
                                i--;
                            }
                        }
                        #endregion

                        #region Remove unwanted ClashSelections
                        bool isSelectionSetWithinSameModel;
                        for (int i = 0; i < document.ClashSelectionSets.Count; i++)
                        {
                            ClashSelection selectionSet = document.ClashSelectionSets[i];
                            // Selection sets are matched on their single ModelIdentifier.
                            isSelectionSetWithinSameModel = (selectionSet.ModelIdentifier == model.Identifier);
                            if (isSelectionSetWithinSameModel)
                            {
                                document.ClashSelectionSets.Remove(selectionSet);
                                i--;
                            }
                        }
                        #endregion

                        #region Remove unwanted Viewpoints
                        for (int i = 0; i < document.ViewPoints.Count; i++)
                        {
                            ViewPoint viewPoint = document.ViewPoints[i];
                            // A viewpoint is dropped if this model is any one of its parent
                            // models.
                            if (viewPoint.ParentModelIdentifiers.Contains(model.Identifier))
                            {
                                document.ViewPoints.Remove(viewPoint);
                                i--;
                            }
                        }
                        #endregion

                        // The model is removed last, after the objects that refer to its
                        // Identifier.
                        document.RemoveModel(model);
                    }
                }
            }

            foreach (StruWalkerModel model in document.Models)
            {
                model.EndModelUpdate();
            }

            return document;
        }

        /// <summary>
        /// Recursive walk of one rows collection. assemblyIndex is the position in the model's
        /// Assemblies list of the enclosing assembly, or null under the model row or under an
        /// unticked assembly. The index passed to a row's children depends on the row. A ticked
        /// assembly passes its own index. An unticked assembly passes null. An unticked entity
        /// passes the enclosing index. Any other row passes whatever the previous sibling left,
        /// starting from null.
        /// </summary>
        private void ProcessFilterChildRows(StruWalkerDocument document, int modelIndex, int? assemblyIndex, RowsCollection childRows)
        {
            bool check = true;
            int? reparentAssemblyIndex = null;

            foreach (UltraGridRow row in childRows)
            {
                // Process data rows only i.e. not group by rows
                if (!(row is UltraGridGroupByRow))
                {
                    // check and reparentAssemblyIndex are declared outside the loop, so their
                    // values carry from one sibling row to the next.
                    check = (bool)row.GetCellValue(row.Band.Columns[0]);
                    WeakReference tag = ((UltraDataRow)row.ListObject).Tag as WeakReference;

                    if (tag != null)
                    {
                        if (tag.Target is Entity && !check)
                        {
                            Entity entity = (Entity)tag.Target;

                            // The lifted comparison is false when assemblyIndex is null; otherwise
                            // it requires the index to be inside the model's assembly list.
                            if (assemblyIndex != null && entity.ParentAssembly != null && document.Models[modelIndex].Assemblies.Count > assemblyIndex)
                            {
                                Assembly containerAssembly = document.Models[modelIndex].Assemblies[assemblyIndex.Value];
                                containerAssembly.RemoveEntity(entity);
                            }

                            document.Models[modelIndex].RemoveEntity(entity);
                            reparentAssemblyIndex = assemblyIndex;
                        }
                        else if (tag.Target is Assembly)
                        {
                            Assembly assembly   = (Assembly)tag.Target;
                            // This assembly's own position in the model list; IndexOf gives -1 if
                            // it is absent.
                            reparentAssemblyIndex  = document.Models[modelIndex].Assemblies.IndexOf(assembly);

                            // Unticked under a known enclosing assembly: entities move up one
                            // level, and the index is corrected for the shift the coming removal
                            // causes, as in FilterDocument.
                            if (assemblyIndex != null && !check)
                            {
                                TransferEntities(document.Models[modelIndex].Assemblies[reparentAssemblyIndex.Value], document.Models[modelIndex].Assemblies[assemblyIndex.Value]);

                                if (reparentAssemblyIndex.Value < assemblyIndex.Value)
                                {
                                    assemblyIndex--;
                                }

                                reparentAssemblyIndex = assemblyIndex;
                            }
                            else if (assemblyIndex == null)
                            {
                                // Directly under the model row, the assembly is made a root
                                // whether ticked or not.
                                document.Models[modelIndex].Assemblies[reparentAssemblyIndex.Value].ParentAssembly = null;
                            }

                            if (!check)
                            {
                                document.Models[modelIndex].RemoveAssembly(assembly);
                            }

                            // Children of an unticked assembly are processed with no enclosing
                            // assembly.
                            reparentAssemblyIndex = check ? reparentAssemblyIndex : null;
                        }
                    }
                }

                // Group-by rows skip the block above but are still descended into, so data rows
                // grouped beneath them are processed with the current index.
                if (row.ChildBands != null)
                {
                    foreach (UltraGridChildBand childBand in row.ChildBands)
                    {
                        RowsCollection childRows2 = childBand.Rows;
                        ProcessFilterChildRows(document, modelIndex, reparentAssemblyIndex, childRows2);
                    }
                }
            }
        }

        /// <summary>
        /// Adds each entity of the old assembly to the new one; callers remove the old assembly
        /// afterwards.
        /// </summary>
        private void TransferEntities(Assembly oldAssembly, Assembly newAssembly)
        {
            foreach (Entity entity in oldAssembly.Entities)
            {
                newAssembly.AddEntity(entity);
            }
        }

        /// <summary>
        /// Lazy sequence across all models; it is evaluated each time it is enumerated.
        /// </summary>
        protected IEnumerable<Entity> GetAllEntities()
        {
            return mDocument.Models.SelectMany(model => model.Entities);
        }

        protected IEnumerable<Assembly> GetAllAssemblies()
        {
            return mDocument.Models.SelectMany(model => model.Assemblies);
        }

        private void PopulateGrid()
        {
            // Distinct is lazy and is enumerated again by PopulateColumns, by every row fill and
            // by UpdateGridDisplayLayout. Its order sets the column keys and the position-based
            // tagging of columns, so all of these see the same order.
            IEnumerable<AttributeDefinition> attributeDefinitions   = mDocument.Models.SelectMany(model => model.AttributeDefinitions).Distinct(new AttributeEqualityComparer());
            mAttributeColumnMap                                     = new Dictionary<AttributeDefinition, string>(new AttributeEqualityComparer());

            IEnumerable<Entity> entities        = mDocument.Models.SelectMany(model => model.Entities);
            IEnumerable<Assembly> assemblies    = mDocument.Models.SelectMany(model => model.Assemblies);

            // Both maps cover every entity and assembly of every model before any row is built.
            // PopulateGridRows indexes them directly, so a missing key throws
            // KeyNotFoundException.
            BuildChildEntityMap(entities.ToList());
            BuildChildAssembliesMap(assemblies.ToList());

            UltraDataSource dataSource          = new UltraDataSource();

            if (mGridViewMode == GridViewMode.Hierarchical)
            {
                // The root band has only "0", the tick, and "1", the read-only model name;
                // attribute columns live in the child bands.
                dataSource.Band.Columns.Add("0", typeof(bool));
                UltraDataColumn nameColumn = dataSource.Band.Columns.Add("1", typeof(string));
                dataSource.Band.Key = "Model";
                nameColumn.ReadOnly = Infragistics.Win.DefaultableBoolean.True;

                foreach (StruWalkerModel model in mDocument.Models)
                {
                    // Top-level items: entities without a parent entity that are not inside any of
                    // this model's assemblies, and assemblies without a parent assembly.
                    IEnumerable<Entity>     unfilteredEntities      = model.Entities.Where(x => x.ParentEntity == null);
                    IEnumerable<Assembly>   unfilteredAssemblies    = model.Assemblies.Where(x => x.ParentAssembly == null);

                    HashSet<Entity> entitesPartOfAssemblies         = new HashSet<Entity>();
                    entitesPartOfAssemblies.UnionWith(model.Assemblies.SelectMany(x => x.Entities));
                    unfilteredEntities                              = unfilteredEntities.Where(x => !entitesPartOfAssemblies.Contains(x));

                    // Each model row starts ticked and holds a weak reference to its model, which
                    // FilterDocument reads back.
                    UltraDataRow modelRow = dataSource.Rows.Add(new object[] { true, model.Name });
                    modelRow.Tag = new WeakReference(model);

                    // The root band's child band is created once, for the first model, and is
                    // shared by all model rows after it.
                    if (modelRow.Band.ChildBands.Count == 0)
                    {
                        UltraDataBand modelChildBand;
                        if (modelRow.Band.Key == "Model")
                        {
                            // The root band key is "Model", so its first child band is "Model:
                            // Layer 1". Deeper bands raise the trailing number: "Model: Layer 1"
                            // splits into "Model:", "Layer", "1" and becomes "Model: Layer 2".
                            modelChildBand = modelRow.Band.ChildBands.Add(modelRow.Band.Key + ": Layer 1");
                        }
                        else
                        {
                            string[] parentLayerNameSegments                = modelRow.Band.Key.Split(' ');
                            parentLayerNameSegments[parentLayerNameSegments.Length - 1] = (Convert.ToInt32(parentLayerNameSegments[parentLayerNameSegments.Length - 1]) + 1).ToString();
                            string childLayerName                           = string.Join(" ", parentLayerNameSegments);

                            modelChildBand = modelRow.Band.ChildBands.Add(childLayerName);
                        }
                        PopulateColumns(attributeDefinitions, modelChildBand);
                    }

                    // GetChildRows(0) returns this model row's rows in its single child band.
                    PopulateGridRows(modelRow.GetChildRows(0), attributeDefinitions, unfilteredEntities, unfilteredAssemblies);
                }
            }
            else
            {
                IEnumerable<Entity> allEntities = GetAllEntities();
                IEnumerable<Assembly> allAssemblies = GetAllAssemblies();

                // Flat mode uses the assemblies of all models; an entity inside any assembly is
                // listed under that assembly, not on its own.
                HashSet<Entity> entitiesPartOfAssemblies = new HashSet<Entity>(assemblies.SelectMany(x => x.Entities));

                PopulateColumns(attributeDefinitions, dataSource.Band);
                // All assemblies are passed here, nested ones included. PopulateGridRows appends
                // child entities and assembly entities to the same collection, so every item
                // appears once as a flat row.
                PopulateGridRows(dataSource.Rows, attributeDefinitions, entities.Where(x => x.ParentEntity == null && !entitiesPartOfAssemblies.Contains(x)), assemblies);
            }

            // BeginUpdate and EndUpdate hold off repainting while the new source is bound and laid
            // out.
            mFilterGrid.BeginUpdate();
            mFilterGrid.DataSource = dataSource;
            mFilterGrid.DisplayLayout.Override.TipStyleScroll = TipStyle.Hide;
            mFilterGrid.FormatColumns();
            // Attribute columns get their Tag here, before LocaliseColumnHeader is called.
            // FilterGrid_AfterColumnHeaderLocalisation builds captions from those tags.
            UpdateGridDisplayLayout(attributeDefinitions);
            mFilterGrid.LocaliseColumnHeader();
            mFilterGrid.EndUpdate();

            // The maps are needed only while building rows. They are dropped here, so any later
            // use of them between populations would hit null.
            mAttributeColumnMap.Clear();
            mAttributeColumnMap = null;
            mChildEntitiesMap.Clear();
            mChildEntitiesMap = null;
            mChildAssembliesMap.Clear();
            mChildAssembliesMap = null;
            // Row selection is lost on rebuild, so the buttons go back to their "all" captions.
            mDeselectAllButton.Text     = StruCadSystemStrings.DeselectAllCaption;
            mSelectAllButton.Text       = StruCadSystemStrings.SelectAllCaption;
        }

        /// <summary>
        /// Column keys are consecutive integers as strings. An empty band gets "0" as the tick
        /// column and then one key per attribute from "1". A band that already has columns
        /// continues after its last key, which must parse as an integer. For example, three
        /// attributes on a new band give "0", "1", "2", "3". Every new band restarts at "0", so an
        /// attribute gets the same key in every band and mAttributeColumnMap stays valid when
        /// overwritten.
        /// </summary>
        private void PopulateColumns(IEnumerable<AttributeDefinition> attributes, UltraDataBand band)
        {
            int colIndex = 0;

            UltraDataColumn column;
            string columnKey;

            if (band.Columns.Count > 0)
            {
                colIndex = Convert.ToInt32(band.Columns[band.Columns.Count - 1].Key);
                colIndex++;
            }
            else
            {
                columnKey = colIndex++.ToString();
                column    = band.Columns.Add(columnKey, typeof(bool));
            }

            foreach (AttributeDefinition attribute in attributes)
            {
                columnKey = colIndex++.ToString();
                // Boolean attributes keep a bool column; every other type is stored as text made
                // by GetTextFromValue.
                if (attribute.DataType == typeof(bool))
                {
                    column = band.Columns.Add(columnKey, typeof(bool));
                }
                else
                {
                    column = band.Columns.Add(columnKey, typeof(string));
                }

                // Attribute columns are read-only, so column 0 is the only one the user edits.
                column.ReadOnly = Infragistics.Win.DefaultableBoolean.True;
                column.Tag = new WeakReference(attribute);
                mAttributeColumnMap[attribute] = columnKey;
            }
        }

        /// <summary>
        /// Two passes. The first gives every entity an empty list, so lookups of leaf entities
        /// succeed. The second appends each child to its parent's list in input order. A parent
        /// outside the list throws KeyNotFoundException.
        /// </summary>
        private void BuildChildEntityMap(List<Entity> entities)
        {
            mChildEntitiesMap = new Dictionary<Entity, List<Entity>>();
            for (int i = 0; i < entities.Count; i++)
            {
                mChildEntitiesMap[entities[i]] = new List<Entity>();
            }
            foreach (Entity entity in entities)
            {
                if (entity.ParentEntity != null)
                {
                    mChildEntitiesMap[entity.ParentEntity].Add(entity);
                }
            }
        }

        /// <summary>
        /// Same two-pass scheme as BuildChildEntityMap, for assemblies and their parent assemblies.
        /// </summary>
        private void BuildChildAssembliesMap(List<Assembly> assemblies)
        {
            mChildAssembliesMap = new Dictionary<Assembly, List<Assembly>>();
            for (int i = 0; i < assemblies.Count; i++)
            {
                mChildAssembliesMap[assemblies[i]] = new List<Assembly>();
            }
            foreach (Assembly assembly in assemblies)
            {
                if (assembly.ParentAssembly != null)
                {
                    mChildAssembliesMap[assembly.ParentAssembly].Add(assembly);
                }
            }
        }

        /// <summary>
        /// Adds one ticked row per entity, then one per assembly when assemblies is not null, with
        /// attribute values in their mapped columns. Hierarchical mode nests children in child
        /// bands. Flat mode appends them to the same collection right after their parent.
        /// </summary>
        private void PopulateGridRows(UltraDataRowsCollection rows, IEnumerable<AttributeDefinition> attributes, IEnumerable<Entity> entities, IEnumerable<Assembly> assemblies)
        {
            foreach (Entity entity in entities)
            {
                UltraDataRow row = rows.Add();
                row[0] = true;
                row.Tag = new WeakReference(entity);
                foreach (AttributeDefinition attribute in attributes)
                {
                    object value;
                    entity.GetAttribute(attribute, out value);
                    // An attribute the item lacks leaves its cell empty.
                    if (value != null)
                    {
                        if (attribute.DataType == typeof(bool))
                        {
                            row[mAttributeColumnMap[attribute]] = value;
                        }
                        else
                        {
                            row[mAttributeColumnMap[attribute]] = GetTextFromValue(value, attribute.DataType);
                        }
                    }
                }

                List<Entity> childEntities = mChildEntitiesMap[entity];
                if (childEntities.Count > 0)
                {
                    if (mGridViewMode == GridViewMode.Hierarchical)
                    {
                        // One child band per band, created by the first row that needs it and
                        // shared by every later row in that band, whether entity or assembly.
                        if (row.Band.ChildBands.Count == 0)
                        {
                            string[] parentLayerNameSegments = row.Band.Key.Split(' ');
                            parentLayerNameSegments[parentLayerNameSegments.Length - 1] = (Convert.ToInt32(parentLayerNameSegments[parentLayerNameSegments.Length - 1]) + 1).ToString();
                            string childLayerName = string.Join(" ", parentLayerNameSegments);

                            UltraDataBand entityChildBand = row.Band.ChildBands.Add(childLayerName);
                            PopulateColumns(attributes, entityChildBand);
                        }

                        UltraDataRowsCollection entityChildRows = row.GetChildRows(0);
                        // Recursive calls pass null assemblies, so entity branches only ever add
                        // entities.
                        PopulateGridRows(entityChildRows, attributes, childEntities, null);
                    }
                    else
                    {
                        // Flat mode: children follow their parent directly in the single band, at
                        // any depth.
                        PopulateGridRows(rows, attributes, childEntities, null);
                    }
                }
            }

            if (assemblies != null)
            {
                foreach (Assembly assembly in assemblies)
                {
                    UltraDataRow row    = rows.Add();
                    row[0]              = true;
                    row.Tag             = new WeakReference(assembly);
                    foreach (AttributeDefinition attribute in attributes)
                    {
                        object value;
                        // TryGetValue leaves value null when the attribute is absent, so the cell
                        // stays empty.
                        assembly.Attributes.TryGetValue(attribute, out value);
                        if (value != null)
                        {
                            if (attribute.DataType == typeof(bool))
                            {
                                row[mAttributeColumnMap[attribute]] = value;
                            }
                            else
                            {
                                row[mAttributeColumnMap[attribute]] = GetTextFromValue(value, attribute.DataType);
                            }
                        }
                    }

                    // Hierarchical mode: an assembly's child assemblies come first in its child
                    // band, followed by its top-level entities.
                    if (mGridViewMode == GridViewMode.Hierarchical)
                    {
                        if (row.Band.ChildBands.Count == 0)
                        {
                            string[] parentLayerNameSegments    = row.Band.Key.Split(' ');
                            parentLayerNameSegments[parentLayerNameSegments.Length - 1] = (Convert.ToInt32(parentLayerNameSegments[parentLayerNameSegments.Length - 1]) + 1).ToString();
                            string childLayerName               = string.Join(" ", parentLayerNameSegments);

                            UltraDataBand assemblyChildBand     = row.Band.ChildBands.Add(childLayerName);
                            PopulateColumns(attributes, assemblyChildBand);
                        }

                        UltraDataRowsCollection assemblyChildRows   = row.GetChildRows(0);
                        List<Assembly> childAssemblies              = mChildAssembliesMap[assembly];
                        if (childAssemblies.Count > 0)
                        {
                            // Calls the assembly-only overload below, which recurses through
                            // deeper assembly levels.
                            PopulateGridRows(assemblyChildRows, attributes, childAssemblies);
                        }
                        PopulateGridRows(assemblyChildRows, attributes, assembly.Entities.Where(entity => entity.ParentEntity == null), null);
                    }
                    else
                    {
                        // Flat mode adds only this assembly's entities; nested assemblies are
                        // already in the list the caller passed.
                        PopulateGridRows(rows, attributes, assembly.Entities.Where(entity => entity.ParentEntity == null), null);
                    }
                }
            }
        }

        /// <summary>
        /// Hierarchical-only path for assemblies. Each level adds a child band if needed, then its
        /// sub-assemblies, then its top-level entities. For example, an assembly in "Model: Layer
        /// 1" gets its contents in "Model: Layer 2".
        /// </summary>
        private void PopulateGridRows(UltraDataRowsCollection rows, IEnumerable<AttributeDefinition> attributes, IEnumerable<Assembly> assemblies)
        {
            foreach (Assembly assembly in assemblies)
            {
                UltraDataRow row    = rows.Add();
                row[0]              = true;
                row.Tag             = new WeakReference(assembly);
                foreach (AttributeDefinition attribute in attributes)
                {
                    object value;
                    assembly.Attributes.TryGetValue(attribute, out value);
                    if (value != null)
                    {
                        if (attribute.DataType == typeof(bool))
                        {
                            row[mAttributeColumnMap[attribute]] = value;
                        }
                        else
                        {
                            row[mAttributeColumnMap[attribute]] = GetTextFromValue(value, attribute.DataType);
                        }
                    }
                }

                if (row.Band.ChildBands.Count == 0)
                {
                    string[] parentLayerNameSegments    = row.Band.Key.Split(' ');
                    parentLayerNameSegments[parentLayerNameSegments.Length - 1] = (Convert.ToInt32(parentLayerNameSegments[parentLayerNameSegments.Length - 1]) + 1).ToString();
                    string childLayerName               = string.Join(" ", parentLayerNameSegments);

                    UltraDataBand assemblyChildBand     = row.Band.ChildBands.Add(childLayerName);
                    PopulateColumns(attributes, assemblyChildBand);
                }

                UltraDataRowsCollection assemblyChildRows   = row.GetChildRows(0);
                List<Assembly> childAssemblies              = mChildAssembliesMap[assembly];
                if (childAssemblies.Count > 0)
                {
                    PopulateGridRows(assemblyChildRows, attributes, childAssemblies);
                }
                PopulateGridRows(assemblyChildRows, attributes, assembly.Entities.Where(entity => entity.ParentEntity == null), null);
            }
        }

        /// <summary>
        /// Callers pass only non-null values, and the value must match dataType or the cast throws
        /// InvalidCastException. Floats keep three decimals: 2.5f gives "2.500" and 0.1234f gives
        /// "0.123". Dates use the current culture's short format. Length, area, volume and mass
        /// follow the document's unit settings. Any other type falls back to ToString.
        /// </summary>
        private string GetTextFromValue(object value, Type dataType)
        {
            if (dataType == typeof(float))
            {
                return ((float)value).ToString("#0.000");
            }
            else if (dataType == typeof(int))
            {
                return ((int)value).ToString();
            }
            else if (dataType == typeof(DateTime))
            {
                return ((DateTime)value).ToShortDateString();
            }
            else if (dataType == typeof(Length))
            {
                return ((Length)value).ToString(mDocument.Units, mDocument.ImperialPrecision);
            }
            else if (dataType == typeof(Area))
            {
                return ((Area)value).ToString(mDocument.Units, mDocument.UnitsOfArea);
            }
            else if (dataType == typeof(Volume))
            {
                return ((Volume)value).ToString(mDocument.Units, mDocument.UnitsOfVolume);
            }
            else if (dataType == typeof(Mass))
            {
                return ((Mass)value).ToString(mDocument.UnitsOfMass);
            }
            else
            {
                return value.ToString();
            }
        }

        /// <summary>
        /// In each band the first column gets an always-visible header checkbox. Later columns are
        /// paired with attributes by position, via Count and ElementAt on the lazy sequence, and
        /// get the attribute as a weak-reference Tag.
        /// </summary>
        private void UpdateGridDisplayLayout(IEnumerable<AttributeDefinition> attributes)
        {
            foreach (UltraGridBand band in mFilterGrid.DisplayLayout.Bands)
            {
                int index = -1;
                foreach (UltraGridColumn column in band.Columns)
                {
                    if (index < 0)
                    {
                        column.Header.CheckBoxVisibility = HeaderCheckBoxVisibility.Always;
                        index++;
                        continue;
                    }

                    if (index < attributes.Count())
                    {
                        AttributeDefinition attrib = attributes.ElementAt(index++);
                        column.Tag = new WeakReference(attrib);
                        if (attrib.Key == "Mark")
                        {
                            // Columns for the attribute with key "Mark" sort through MarkSorter.
                            column.SortComparer = new MarkSorter();
                        }
                        if (column.IsReadOnly)
                        {
                            // Clicking a read-only cell selects its row instead of starting an
                            // edit.
                            column.CellClickAction = CellClickAction.RowSelect;
                        }
                    }
                }
            }

            // Expands each top-band row so its first level of children is visible.
            foreach (UltraGridRow row in mFilterGrid.Rows.GetRowEnumerator(GridRowType.DataRow, mFilterGrid.DisplayLayout.Bands[0], null))
            {
                row.Expanded = true;
            }

            mFilterGrid.AssignGridColumnSorters();

            // Headers are drawn once for each island of rows, which suits bands nested under
            // different parents.
            mFilterGrid.DisplayLayout.Override.HeaderPlacement = HeaderPlacement.OncePerGroupedRowIsland;
        }

        /// <summary>
        /// Gives the unit label for a column caption. It returns null for types without units and
        /// for any unit setting the switches do not list. Imperial length gives an empty string, so
        /// it gets no suffix either.
        /// </summary>
        private string GetUnits(Type dataType)
        {
            string unitsString = null;
            if (dataType == typeof(Length))
            {
                switch (mDocument.Units)
                {
                    case UnitsOfMeasurement.Imperial:
                        unitsString = string.Empty;
                        break;
                    case UnitsOfMeasurement.Metric:
                        unitsString = "mm";
                        break;
                }
            }
            else if (dataType == typeof(Area))
            {
                switch (mDocument.Units)
                {
                    case UnitsOfMeasurement.Metric:
                        if (mDocument.UnitsOfArea == UnitsOfArea.MillimetersSquared)
                        {
                            unitsString = "mm²";
                        }
                        else
                        {
                            unitsString = "m²";
                        }
                        break;
                    case UnitsOfMeasurement.Imperial:
                        if (mDocument.UnitsOfArea == UnitsOfArea.InchesSquared)
                        {
                            unitsString = "in²";
                        }
                        else
                        {
                            unitsString = "ft²";
                        }
                        break;
                }
            }
            else if (dataType == typeof(Volume))
            {
                switch (mDocument.Units)
                {
                    case UnitsOfMeasurement.Metric:
                        if (mDocument.UnitsOfVolume == UnitsOfVolume.MillimetersCubed)
                        {
                            unitsString = "mm³";
                        }
                        else
                        {
                            unitsString = "m³";
                        }
                        break;
                    case UnitsOfMeasurement.Imperial:
                        if (mDocument.UnitsOfVolume == UnitsOfVolume.InchesCubed)
                        {
                            unitsString = "in³";
                        }
                        else
                        {
                            unitsString = "ft³";
                        }
                        break;
                }
            }
            else if (dataType == typeof(Mass))
            {
                switch (mDocument.UnitsOfMass)
                {
                    case UnitsOfMass.Kilograms:
                        unitsString = "kg";
                        break;
                    case UnitsOfMass.MetricTons:
                        unitsString = "t";
                        break;
                    case UnitsOfMass.Pounds:
                        unitsString = "lb";
                        break;
                    case UnitsOfMass.ShortTons:
                        unitsString = "S/T";
                        break;
                    case UnitsOfMass.LongTons:
                        unitsString = "L/T";
                        break;
                }
            }

            return unitsString;
        }

        private void SetCheckedStateOfAllRows(bool check)
        {
            // Passes no band limits, unlike the band-0 walks elsewhere, then commits all the new
            // values with one UpdateData.
            foreach (UltraGridRow row in mFilterGrid.Rows.GetRowEnumerator(GridRowType.DataRow, null, null))
            {
                row.Cells[0].SetValue(check, false);
            }

            mFilterGrid.UpdateData();
        }
        #endregion

        #region Events
        /// <summary>
        /// The first population runs in Flat mode unless the view tool has already been used.
        /// </summary>
        private void ModelImportFilterForm_Load(object sender, EventArgs e)
        {
            PopulateGrid();
        }

        private void FilterGrid_BeforeColumnHeaderLocalisation(object sender, BeforeColumnLocalisationEventArgs e)
        {
            // Default header localisation is skipped; captions come from
            // FilterGrid_AfterColumnHeaderLocalisation.
            e.SkipLocalisation = true;
        }

        private void FilterGrid_AfterColumnHeaderLocalisation(object sender, AfterColumnLocalisationEventArgs e)
        {
            // The "is" test is false for a null Tag. A dead reference leaves the caption
            // unchanged.
            if (e.Column.Tag is WeakReference)
            {
                WeakReference reference = (WeakReference)e.Column.Tag;
                if (reference != null && reference.IsAlive)
                {
                    AttributeDefinition attribute = (AttributeDefinition)reference.Target;
                    e.Column.Header.Caption = attribute.Name;
                    // A Mass attribute with the document set to kilograms gets " (kg)" appended; a
                    // null or empty unit adds nothing.
                    string units = GetUnits(attribute.DataType);
                    if (!string.IsNullOrEmpty(units))
                    {
                        e.Column.Header.Caption = e.Column.Header.Caption + " (" + units + ")";
                    }
                }
            }
            else
            {
                // Untagged columns: "0" is the tick column and any other is named "Model".
                if (e.Column.Key == "0")
                {
                    e.Column.Header.Caption = "Import";
                }
                else
                {
                    e.Column.Header.Caption = "Model";
                }
            }
        }

        /// <summary>
        /// Set while buttons change ticks in bulk, so mFilterGrid_AfterCellUpdate does not spread
        /// each change to child and parent rows.
        /// </summary>
        private bool editing = false;
        /// <summary>
        /// More than one highlighted row: tick only those. Otherwise, with one or no highlighted
        /// row, tick every row. This is the same test mFilterGrid_Click uses for the button
        /// captions.
        /// </summary>
        private void SelectAllButton_Click(object sender, EventArgs e)
        {
            if (mFilterGrid.Selected.Rows.Count > 1)
            {
                editing = true;
                foreach (UltraGridRow row in mFilterGrid.Selected.Rows)
                {
                    row.Cells[0].Value = true;
                }
                editing = false;
                mFilterGrid.UpdateData();
            }
            else
            {
                editing = true;
                SetCheckedStateOfAllRows(true);
                editing = false;
            }
        }

        /// <summary>
        /// Mirror of SelectAllButton_Click that clears ticks instead.
        /// </summary>
        private void DeselectAllButton_Click(object sender, EventArgs e)
        {
            if (mFilterGrid.Selected.Rows.Count > 1)
            {
                editing = true;
                foreach (UltraGridRow row in mFilterGrid.Selected.Rows)
                {
                    row.Cells[0].Value = false;
                }
                editing = false;
                mFilterGrid.UpdateData();
            }
            else
            {
                editing = true;
                SetCheckedStateOfAllRows(false);
                editing = false;
            }
        }

        /// <summary>
        /// Only band 0 is counted. In Flat mode that is every row; in Hierarchical mode it is the
        /// model rows. Cancel needs no handler because the designer gives it DialogResult.Cancel.
        /// </summary>
        private void OKButton_Click(object sender, EventArgs e)
        {
            // Check for cases where no filter items are checked; this would result in no geometry model being displayed
            int checkedCount = 0;
            foreach (UltraGridRow row in mFilterGrid.Rows.GetRowEnumerator(GridRowType.DataRow, mFilterGrid.DisplayLayout.Bands[0], null))
            {
                if (row.IsDataRow)
                {
                    if ((bool)row.Cells[0].Value)
                    {
                        checkedCount++;
                    }
                }
            }

            if (checkedCount == 0)
            {
                MessageBox.Show("You must select at least one import item from the grid", "Import error", MessageBoxButtons.OK);
                return;
            }

            mFilterGrid.UpdateData();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void mFilterGrid_CellChange(object sender, CellEventArgs e)
        {
            // Committing the row right away writes the tick and raises AfterCellUpdate while the
            // user is still on the row.
            mFilterGrid.PerformAction(UltraGridAction.CommitRow);
        }

        /// <summary>
        /// Spreads a tick change through the hierarchy in Hierarchical mode. A cell with a non-null
        /// Tag was set by this handler to go up only, so the tag is cleared and nothing spreads.
        /// </summary>
        private void mFilterGrid_AfterCellUpdate(object sender, CellEventArgs e)
        {
            if (e.Cell.Tag != null)
            {
                // we use the Tag property to prevent recursively checking a cell
                e.Cell.Tag = null;
                return;
            }

            if (editing)
            {
                return;
            }

            if (mGridViewMode == GridViewMode.Hierarchical)
            {
                // Walks the first child and its siblings, stepping into non-data (group-by) rows.
                // Each assignment raises this event again for that child, and that call carries
                // the value one level deeper.
                if (e.Cell.Row.HasChild())
                {
                    UltraGridRow row = e.Cell.Row.GetChild(ChildRow.First);
                    while (row != null)
                    {
                        if (row.IsDataRow)
                        {
                            // The Tag is cleared so the child's own event goes on spreading
                            // downward.
                            row.Cells[0].Tag    = null;
                            row.Cells[0].Value  = e.Cell.Value;
                            row = row.GetSibling(SiblingRow.Next);
                        }
                        else if (row.HasChild())
                        {
                            row = row.GetChild(ChildRow.First);
                        }
                        else
                        {
                            row = row.GetSibling(SiblingRow.Next);
                        }
                    }
                }

                // Ticking climbs to the topmost data-row ancestor, stopping below any group-by
                // row, and ticks it. Only that top row is set; rows in between keep their value.
                if ((bool)e.Cell.Value)
                {
                    UltraGridRow row = e.Cell.Row;
                    while (row.ParentRow != null)
                    {
                        if (!row.ParentRow.IsDataRow)
                        {
                            break;
                        }
                        row = row.ParentRow;
                    }

                    if (e.Cell.Row != row)
                    {
                        // The "nocascade" tag makes the ancestor's own event only clear the tag,
                        // so its other children are not all ticked.
                        row.Cells[0].Tag    = "nocascade";
                        row.Cells[0].Value  = true;
                    }
                }
            }
        }

        /// <summary>
        /// Captions say "highlighted" only when more than one row is selected, which is the same
        /// test the button handlers use.
        /// </summary>
        private void mFilterGrid_Click(object sender, EventArgs e)
        {
            if (mFilterGrid.Selected.Rows.Count > 1)
            {
                mDeselectAllButton.Text = StruCadSystemStrings.DeselectHighlightedCaption;
                mSelectAllButton.Text   = StruCadSystemStrings.SelectHighlightedCaption;
            }
            else
            {
                mDeselectAllButton.Text = StruCadSystemStrings.DeselectAllCaption;
                mSelectAllButton.Text   = StruCadSystemStrings.SelectAllCaption;
            }
        }

        private void acGridOptionsControl1_Load(object sender, EventArgs e)
        {

        }
        #endregion

        #region Designer...
        private IContainer components;
        private ACUltraButton mCancelButton;
        private ACUltraButton mOkButton;
        private ACUltraButton mSelectAllButton;
        private ACUltraButton mDeselectAllButton;
        private Label lblTitle;
        private ACGridOptionsControl acGridOptionsControl1;
        private ACUltraGrid mFilterGrid;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. It wires the OK, select and deselect buttons, and the grid's
        /// localisation, cell-update, cell-change and click handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinScrollBar.ScrollBarLook scrollBarLook1 = new Infragistics.Win.UltraWinScrollBar.ScrollBarLook();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ModelImportFilterForm));
            this.mCancelButton = new TALLENEX.Shared.Controls.ACUltraButton();
            this.mOkButton = new TALLENEX.Shared.Controls.ACUltraButton();
            this.mSelectAllButton = new TALLENEX.Shared.Controls.ACUltraButton();
            this.mDeselectAllButton = new TALLENEX.Shared.Controls.ACUltraButton();
            this.lblTitle = new System.Windows.Forms.Label();
            this.acGridOptionsControl1 = new TALLENEX.Shared.Controls.ACGridOptionsControl();
            this.mFilterGrid = new TALLENEX.Shared.Controls.ACUltraGrid();
            ((System.ComponentModel.ISupportInitialize)(this.mFilterGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // mCancelButton
            // 
            this.mCancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancelButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mCancelButton.Location = new System.Drawing.Point(725, 559);
            this.mCancelButton.Name = "mCancelButton";
            this.mCancelButton.Size = new System.Drawing.Size(75, 23);
            this.mCancelButton.TabIndex = 0;
            this.mCancelButton.Text = "Cancel";
            this.mCancelButton.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
            // 
            // mOkButton
            // 
            this.mOkButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mOkButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mOkButton.Location = new System.Drawing.Point(644, 559);
            this.mOkButton.Name = "mOkButton";
            this.mOkButton.Size = new System.Drawing.Size(75, 23);
            this.mOkButton.TabIndex = 0;
            this.mOkButton.Text = "OK";
            this.mOkButton.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
            this.mOkButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // mSelectAllButton
            // 
            this.mSelectAllButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mSelectAllButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mSelectAllButton.Location = new System.Drawing.Point(3, 559);
            this.mSelectAllButton.Name = "mSelectAllButton";
            this.mSelectAllButton.Size = new System.Drawing.Size(97, 23);
            this.mSelectAllButton.TabIndex = 2;
            this.mSelectAllButton.Text = "Select All";
            this.mSelectAllButton.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
            this.mSelectAllButton.Click += new System.EventHandler(this.SelectAllButton_Click);
            // 
            // mDeselectAllButton
            // 
            this.mDeselectAllButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mDeselectAllButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mDeselectAllButton.Location = new System.Drawing.Point(106, 559);
            this.mDeselectAllButton.Name = "mDeselectAllButton";
            this.mDeselectAllButton.Size = new System.Drawing.Size(97, 23);
            this.mDeselectAllButton.TabIndex = 2;
            this.mDeselectAllButton.Text = "Deselect All";
            this.mDeselectAllButton.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
            this.mDeselectAllButton.Click += new System.EventHandler(this.DeselectAllButton_Click);
            // 
            // lblTitle
            // 
            this.lblTitle.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(8, 12);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(795, 44);
            this.lblTitle.TabIndex = 3;
            this.lblTitle.Text = "The Model Import Filter allows you to open selected model data. Use the hierarchical grid below to tick the items you would like to open";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // acGridOptionsControl1
            // 
            this.acGridOptionsControl1.BackColor = System.Drawing.Color.Transparent;
            this.acGridOptionsControl1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.acGridOptionsControl1.BoundGrid = null;
            this.acGridOptionsControl1.ContextHelpID = 0;
            this.acGridOptionsControl1.FormBackgroundStyle = TALLENEX.Shared.Controls.BaseControls.BaseControl.BackgroundStyle.None;
            this.acGridOptionsControl1.Location = new System.Drawing.Point(7, 59);
            this.acGridOptionsControl1.Name = "acGridOptionsControl1";
            this.acGridOptionsControl1.ResetGridLayoutsVisible = false;
            this.acGridOptionsControl1.Size = new System.Drawing.Size(795, 463);
            this.acGridOptionsControl1.TabIndex = 7;
            this.acGridOptionsControl1.TransparentBackground = true;
            this.acGridOptionsControl1.Load += new System.EventHandler(this.acGridOptionsControl1_Load);
            // 
            // mFilterGrid
            // 
            this.mFilterGrid.AllowRightClickRowSelection = true;
            this.mFilterGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.mFilterGrid.BindingColumnName = "";
            appearance1.BackColor = System.Drawing.Color.White;
            this.mFilterGrid.DisplayLayout.Appearance = appearance1;
            appearance2.BackColor = System.Drawing.Color.FromArgb(248, 205, 78);
            appearance2.BackColor2 = System.Drawing.Color.FromArgb(255, 246, 117);
            appearance2.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance2.FontData.Name = "Segoe UI";
            appearance2.FontData.SizeInPoints = 8.25F;
            appearance2.ForeColor = System.Drawing.Color.Black;
            this.mFilterGrid.DisplayLayout.Override.ActiveCellColumnHeaderAppearance = appearance2;
            appearance3.BackColor = System.Drawing.Color.FromArgb(248, 205, 78);
            appearance3.BackColor2 = System.Drawing.Color.FromArgb(255, 246, 117);
            appearance3.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            this.mFilterGrid.DisplayLayout.Override.ActiveCellRowSelectorAppearance = appearance3;
            appearance4.BackColor = System.Drawing.Color.FromArgb(157, 196, 242);
            appearance4.FontData.Name = "Segoe UI";
            appearance4.FontData.SizeInPoints = 8.25F;
            appearance4.ForeColor = System.Drawing.Color.Black;
            this.mFilterGrid.DisplayLayout.Override.HeaderAppearance = appearance4;
            this.mFilterGrid.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.Standard;
            this.mFilterGrid.DisplayLayout.Override.HotTrackHeaderAppearance = appearance2;
            this.mFilterGrid.DisplayLayout.Override.HotTrackRowSelectorAppearance = appearance3;
            appearance5.BackColor = System.Drawing.Color.FromArgb(157, 196, 242);
            this.mFilterGrid.DisplayLayout.Override.RowSelectorAppearance = appearance5;
            appearance6.BackColor = System.Drawing.Color.FromArgb(157, 196, 242);
            appearance6.BorderColor = System.Drawing.Color.FromArgb(126, 165, 211);
            scrollBarLook1.Appearance = appearance6;
            appearance7.BackColor = System.Drawing.Color.FromArgb(157, 196, 242);
            appearance7.BackColor2 = System.Drawing.Color.FromArgb(157, 196, 242);
            appearance7.BackColorDisabled = System.Drawing.Color.FromArgb(176, 215, 255);
            scrollBarLook1.ButtonAppearance = appearance7;
            appearance8.BackColor = System.Drawing.Color.FromArgb(157, 196, 242);
            appearance8.BackColor2 = System.Drawing.Color.FromArgb(157, 196, 242);
            appearance8.BorderColor = System.Drawing.Color.FromArgb(126, 165, 211);
            scrollBarLook1.ThumbAppearance = appearance8;
            appearance9.BackColor = System.Drawing.Color.FromArgb(166, 205, 255);
            appearance9.BackColor2 = System.Drawing.Color.FromArgb(166, 205, 255);
            scrollBarLook1.TrackAppearance = appearance9;
            scrollBarLook1.ViewStyle = Infragistics.Win.UltraWinScrollBar.ScrollBarViewStyle.Office2007;
            this.mFilterGrid.DisplayLayout.ScrollBarLook = scrollBarLook1;
            this.mFilterGrid.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
            this.mFilterGrid.EnableEventHandlers = true;
            this.mFilterGrid.ExcludeColumns = null;
            this.mFilterGrid.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mFilterGrid.GridAutoResize = false;
            this.mFilterGrid.GridTranslate = true;
            this.mFilterGrid.InchesDisplayStyle = TALLENEX.Shared.Utility.InchDisplayStyle.Fraction;
            this.mFilterGrid.Location = new System.Drawing.Point(3, 92);
            this.mFilterGrid.Name = "mFilterGrid";
            this.mFilterGrid.Size = new System.Drawing.Size(797, 461);
            this.mFilterGrid.TabIndex = 8;
            this.mFilterGrid.BeforeColumnHeaderLocalisation += new TALLENEX.Shared.Controls.BeforeColumnHeaderLocalisationEventHandler(this.FilterGrid_BeforeColumnHeaderLocalisation);
            this.mFilterGrid.AfterColumnHeaderLocalisation += new TALLENEX.Shared.Controls.AfterColumnHeaderLocalisationEventHandler(this.FilterGrid_AfterColumnHeaderLocalisation);
            this.mFilterGrid.AfterCellUpdate += new Infragistics.Win.UltraWinGrid.CellEventHandler(this.mFilterGrid_AfterCellUpdate);
            this.mFilterGrid.CellChange += new Infragistics.Win.UltraWinGrid.CellEventHandler(this.mFilterGrid_CellChange);
            this.mFilterGrid.Click += new System.EventHandler(this.mFilterGrid_Click);
            // 
            // ModelImportFilterForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(803, 585);
            this.Controls.Add(this.mFilterGrid);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.mDeselectAllButton);
            this.Controls.Add(this.mSelectAllButton);
            this.Controls.Add(this.mOkButton);
            this.Controls.Add(this.mCancelButton);
            this.Controls.Add(this.acGridOptionsControl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = true;
            this.Name = "ModelImportFilterForm";
            this.Padding = new System.Windows.Forms.Padding(0);
            this.ShowInTaskbar = true;
            this.Text = "Model Filter";
            this.Load += new System.EventHandler(this.ModelImportFilterForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.mFilterGrid)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
