/*
 * Applies batch edits to a set of welds grouped by their parent assembly, and records the
 * resulting changes as undoable commands. A constructor fills the assembly-to-welds map, either
 * from a given weld set or from every Weld entity in the given models. Each edit method walks that
 * map and creates an AssemblyWelding for an assembly to make the changes. It keeps only the
 * ModifyWeldCommand entries whose ValueChanged is set and appends them to CommandList as one
 * CompoundCommand. ModifyWeldSizes and ChangeWeldStandard empty the map group by group, where a
 * group is the assembly instances reported by AllInstances, and refill it afterwards.
 * GetCommonValue reads one property by reflection to find a value shared by all welds.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Data;
using TALLENEX.Shared.Utility;
using TALLENEX.Shared.Utility.Commands;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Shared.StruCad;

namespace TALLENEX.Applications.StruWalker.Controls.Welding
{
    public class WeldBatchEditor
    {
        /// <summary>
        /// Groups the given welds by ParentAssembly, keeping their enumeration order inside each
        /// group; a weld whose ParentAssembly is null makes the dictionary throw
        /// ArgumentNullException.
        /// </summary>
        public WeldBatchEditor(IEnumerable<Weld> welds)
        {
            foreach (Weld weld in welds)
            {
                List<Weld> weldListOfAssembly = null;
                // The first weld of an assembly creates its list; later welds of the same assembly
                // reuse it, so each assembly appears once as a key.
                if (!this.mAssemblyWeldMap.TryGetValue(weld.ParentAssembly, out weldListOfAssembly))
                {
                    weldListOfAssembly = new List<Weld>();
                    this.mAssemblyWeldMap.Add(weld.ParentAssembly, weldListOfAssembly);
                }
                weldListOfAssembly.Add(weld);
            }
        }

        /// <summary>
        /// Builds the same grouping as the weld constructor, but scans every entity of every model
        /// and keeps only the Weld instances.
        /// </summary>
        public WeldBatchEditor(IEnumerable<StruWalkerModel> models)
        {
            foreach (StruWalkerModel model in models)
            {
                foreach (Entity entity in model.Entities)
                {
                    if (entity is Weld)
                    {
                        Weld weld = entity as Weld;
                        List<Weld> weldListOfAssembly = null;
                        if (!this.mAssemblyWeldMap.TryGetValue(weld.ParentAssembly, out weldListOfAssembly))
                        {
                            weldListOfAssembly = new List<Weld>();
                            this.mAssemblyWeldMap.Add(weld.ParentAssembly, weldListOfAssembly);
                        }
                        weldListOfAssembly.Add(weld);
                    }
                }
            }
        }

        #region Public properties

        /// <summary>
        /// The list of change commands after batch editing. The commands are for undo and redo.
        /// </summary>
        public List<ICommand> CommandList
        {
            // Returns the live list, so callers see each CompoundCommand appended by later edit
            // calls; nothing shown here clears it.
            get { return mCommandList; }
        }

        /// <summary>
        /// The Assemblies in which the Welds were modified.
        /// </summary>
        public IEnumerable<Assembly> ModifiedAssemblies
        {
            // Returns every assembly key of the map, whether or not an edit changed any of its
            // welds.
            get { return mAssemblyWeldMap.Keys; }
        }

        #endregion

        #region Private properties

        /// <summary>
        /// Get a list of Welds to be modified.
        /// </summary>
        private List<Weld> WeldList
        {
            // Builds a new flat list on each read, ordered by dictionary enumeration and then by
            // each assembly's weld order; an empty map gives an empty list.
            get
            {
                List<Weld> weldList = new List<Weld>();
                foreach (KeyValuePair<Assembly, List<Weld>> kvp in mAssemblyWeldMap)
                {
                    weldList.AddRange(kvp.Value);
                }
                return weldList;
            }
        }

        #endregion

        #region Public methods
        /// <summary>
        /// Change the specified property of all welds.
        /// </summary>
        /// <param name="propertyName">The specified property name.</param>
        /// <param name="value">The value to be set.</param>
        /// <param name="label">The label for the change.</param>
        public bool ChangeProperty(Weld.WeldLinePositionEnum? position, string propertyName, object value, string label)
        {
            // Stays true unless some BatchEdit call returns false; a failure does not stop the
            // remaining assemblies from being edited.
            bool success = true;
            List<ICommand> changeCommandList = new List<ICommand>();
            foreach (KeyValuePair<Assembly, List<Weld>> kvp in mAssemblyWeldMap)
            {
                // A separate AssemblyWelding per assembly, so its command manager holds only that
                // assembly's changes.
                AssemblyWelding assemblyWelding = new AssemblyWelding(kvp.Key);
                // The position argument, which may be null, is passed through unchanged to
                // BatchEdit.
                if (!assemblyWelding.BatchEdit(kvp.Value, position, propertyName, value))
                {
                    success = false;
                }
                // The foreach casts each undo entry to ModifyWeldCommand, so an entry of another
                // type would throw InvalidCastException.
                foreach (ModifyWeldCommand changeCommand in assemblyWelding.CommandManager.UndoCommandList)
                {
                    // Only commands that actually changed a value are kept, so an edit to a value
                    // the welds already had adds nothing to the undo history.
                    if (changeCommand.ValueChanged)
                    {
                        changeCommandList.Add(changeCommand);
                    }
                }
            }
            // One compound command per call, and none at all when nothing changed, so undo reverts
            // the whole batch in one step.
            if (changeCommandList.Count > 0)
            {
                mCommandList.Add(new CompoundCommand(label, changeCommandList));
            }
            return success;
        }

        /// <summary>
        /// Create a dataset of weld properties for batch editing.
        /// </summary>
        /// <returns>A dataset of weld properties.</returns>
        public static DataTable CreatePropertyTable()
        {
            // Each row describes one editable weld property: its key, display caption, value type
            // and a Common flag.
            DataTable propertyTable = new DataTable("Property");
            DataColumn KeyColumn = propertyTable.Columns.Add("Key", typeof(string));
            propertyTable.Columns.Add("Caption", typeof(string));
            propertyTable.Columns.Add("DataType", typeof(Type));
            propertyTable.Columns.Add("Common", typeof(Boolean));
            // Key is the primary key, so adding a duplicate key would raise a ConstraintException.
            propertyTable.PrimaryKey = new DataColumn[] { KeyColumn };

            // The first eight rows, Standard through RootOpening, have Common set to true; the
            // rest have it set to false.
            propertyTable.Rows.Add(new object[] { "Standard", StruCadSystemStrings.StandardCaption, typeof(string), true });
            propertyTable.Rows.Add(new object[] { "ReferenceText", StruCadSystemStrings.ReferenceTextCaption, typeof(string), true });            
            propertyTable.Rows.Add(new object[] { "ElectrodeClassification", StruCadSystemStrings.ElectrodeClassificationCaption, typeof(Weld.WeldElectrodeClassificationEnum), true });
            propertyTable.Rows.Add(new object[] { "NDTInspection", StruCadSystemStrings.NDTInspectionCaption, typeof(Weld.WeldNDTInspectionEnum), true });
            propertyTable.Rows.Add(new object[] { "ShopWeld", StruCadSystemStrings.ShopWeldCaption, typeof(bool), true });
            propertyTable.Rows.Add(new object[] { "Finish", StruCadSystemStrings.FinishCaption, typeof(Weld.WeldFinishEnum), true });
            propertyTable.Rows.Add(new object[] { "RootFace", StruCadSystemStrings.RootFaceCaption, typeof(Length), true });
            propertyTable.Rows.Add(new object[] { "RootOpening", StruCadSystemStrings.RootOpeningCaption, typeof(Length), true });
            propertyTable.Rows.Add(new object[] { "WeldType", StruCadSystemStrings.TypeCaption, typeof(Weld.WeldTypeEnum), false });
            propertyTable.Rows.Add(new object[] { "SizeDefinition", StruCadSystemStrings.WeldSizeDefinitionCaption, typeof(Weld.WeldSizeDefinitionEnum), false });
            propertyTable.Rows.Add(new object[] { "Size", StruCadSystemStrings.WeldSizeCaption, typeof(Length), false });
            propertyTable.Rows.Add(new object[] { "GrooveAngle", StruCadSystemStrings.GrooveAngleCaption, typeof(double), false });
            propertyTable.Rows.Add(new object[] { "Contour", StruCadSystemStrings.ContourCaption, typeof(Weld.WeldContourEnum), false });
            propertyTable.Rows.Add(new object[] { "EffectiveThroat", StruCadSystemStrings.EffectiveThroatCaption, typeof(Length), false });
            propertyTable.Rows.Add(new object[] { "WeldProcess", StruCadSystemStrings.ProcessCaption, typeof(Weld.WeldProcessEnum), false });
            propertyTable.Rows.Add(new object[] { "StitchPitch", StruCadSystemStrings.StitchPitchCaption, typeof(Length), false });
            propertyTable.Rows.Add(new object[] { "StitchLength", StruCadSystemStrings.StitchLengthCaption, typeof(Length), false });
            propertyTable.Rows.Add(new object[] { "StitchOffset", StruCadSystemStrings.StitchOffsetCaption, typeof(Length), false });
            return propertyTable;
        }

        /// <summary>
        /// Get the common value of the specified property to all welds.
        /// </summary>
        /// <param name="propertyName">The specified property name.</param>
        /// <returns>The common value of the specified property to all welds.</returns>
        public object GetCommonValue(string propertyName, Weld.WeldLinePositionEnum? position)
        {
            // Reads WeldList once, because each read of that property builds a new list.
            List<Weld> weldList = WeldList;
            List<object> commonList = new List<object>();
            foreach (Weld weld in weldList)
            {
                // With no position the property is read from the Weld itself; otherwise it is read
                // from the weld's above and/or below WeldPath.
                if (position == null)
                {
                    // InvokeMember with GetProperty reads the named public property by reflection,
                    // and throws if the type has no such property.
                    commonList.Add(typeof(Weld).InvokeMember(propertyName, System.Reflection.BindingFlags.GetProperty, null, weld, null));
                }
                else
                {
                    switch (position.Value)
                    {
                        case Weld.WeldLinePositionEnum.Above:
                            // A weld with no above path adds nothing, so it cannot make the result
                            // ambiguous.
                            if (weld.AbovePath != null)
                            {
                                commonList.Add(typeof(WeldPath).InvokeMember(propertyName, System.Reflection.BindingFlags.GetProperty, null, weld.AbovePath, null));
                            }
                            break;
                        case Weld.WeldLinePositionEnum.Below:
                            if (weld.BelowPath != null)
                            {
                                commonList.Add(typeof(WeldPath).InvokeMember(propertyName, System.Reflection.BindingFlags.GetProperty, null, weld.BelowPath, null));
                            }
                            break;
                        // For Both, a weld can add up to two values, one from each path, so the
                        // two paths of a single weld must agree as well.
                        case Weld.WeldLinePositionEnum.Both:
                            if (weld.AbovePath != null)
                            {
                                commonList.Add(typeof(WeldPath).InvokeMember(propertyName, System.Reflection.BindingFlags.GetProperty, null, weld.AbovePath, null));
                            }
                            if (weld.BelowPath != null)
                            {
                                commonList.Add(typeof(WeldPath).InvokeMember(propertyName, System.Reflection.BindingFlags.GetProperty, null, weld.BelowPath, null));
                            }
                            break;
                    }
                }
            }
            // Distinct compares values with their Equals. For example, sizes 5, 5 and 6 leave {5,
            // 6}, so the result is null. Sizes 5 and 5 leave {5}, so the result is 5.
            commonList = commonList.Distinct().ToList();
            // Zero distinct values, which happens when there are no welds or no matching paths,
            // also returns null, the same result as values that differ.
            if (commonList.Count == 1)
            {
                return commonList.First();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns SetSize from the first row whose Type equals the path's weld type and whose
        /// range holds the path's maximum throat; returns null if no row matches.
        /// </summary>
        private Length? BySizeRule(DataTable dataSource, WeldPath weldPath)
        {
            // The rule rows must have Type, FromSize, ToSize and SetSize columns holding
            // Weld.WeldTypeEnum and Length values, or the casts throw.
            Length maxThroat = weldPath.GetMaximumThroat();
            foreach (DataRow rule in dataSource.Rows)
            {
                Weld.WeldTypeEnum weldType = (Weld.WeldTypeEnum)rule["Type"];
                if (weldType.Equals(weldPath.WeldType))
                {
                    Length fromSize = (Length)rule["FromSize"];
                    Length toSize = (Length)rule["ToSize"];
                    // The range excludes FromSize and includes values up to ToSize plus Tolerance.
                    // For example, with From 3 and To 5, a throat of 5.05 matches because 4.95 <
                    // 5, but 5.2 does not because 5.1 is not below 5.
                    if (fromSize < maxThroat && maxThroat - Tolerance < toSize)
                    {
                        return (Length)rule["SetSize"];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Works like BySizeRule, but compares the rule range with the thicker of the weld's main
        /// and secondary parts instead of the weld's throat.
        /// </summary>
        public static Length? ByThicknessRule(DataTable dataSource, Weld weld, WeldPath weldPath, AssemblyWelding assemblyWelding)
        {
            // Stays zero when neither part thickness is known, so then only a row with a negative
            // FromThickness can match.
            Length maxThickness = Length.Zero;
            Length? mainPartThickness = assemblyWelding.GetPartThickness(weld.MainPart);
            Length? secondaryPartThickness = assemblyWelding.GetPartThickness(weld.SecondaryPart);
            if (mainPartThickness != null)
            {
                maxThickness = mainPartThickness.Value;
            }
            if (secondaryPartThickness != null)
            {
                // Takes the larger thickness through double. For example, a main part of 8 and a
                // secondary part of 12 give 12, which matches a rule From 10 To 12 because 10 < 12
                // and 11.9 < 12.
                maxThickness = (Length)System.Math.Max((double)secondaryPartThickness.Value, (double)maxThickness);
            }
            foreach (DataRow rule in dataSource.Rows)
            {
                Weld.WeldTypeEnum weldType = (Weld.WeldTypeEnum)rule["Type"];
                if (weldType.Equals(weldPath.WeldType))
                {
                    Length fromThickness = (Length)rule["FromThickness"];
                    Length toThickness = (Length)rule["ToThickness"];
                    if (fromThickness < maxThickness && maxThickness - Tolerance < toThickness)
                    {
                        return (Length)rule["SetSize"];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Applies the size-rule result to one path of a weld; a null path, as when a weld has only
        /// one side, is skipped.
        /// </summary>
        private void ModifyBySizeRule(DataTable dataSource, Weld weld, WeldPath weldPath, Weld.WeldLinePositionEnum linePosition, AssemblyWelding assemblyWelding, ref bool sizeReduced)
        {
            if (weldPath != null)
            {
                Length? setSize = BySizeRule(dataSource, weldPath);
                if (setSize != null)
                {
                    // sizeReduced is only ever set to true here, never back to false. For example,
                    // a set size of 4 against a current throat of 5 gives 4.1 < 5, which counts as
                    // a reduction.
                    if (setSize.Value + Tolerance < weldPath.GetMaximumThroat())
                    {
                        sizeReduced = true;
                    }
                    assemblyWelding.ModifyWeldProperty(weld, linePosition, "Size", setSize.Value);
                    // Rule sizes are throat values, so a path defined by leg is switched to throat
                    // after its size is written.
                    if (weldPath.SizeDefinition == Weld.WeldSizeDefinitionEnum.Leg)
                    {
                        assemblyWelding.ModifyWeldProperty(weld, linePosition, "SizeDefinition", Weld.WeldSizeDefinitionEnum.Throat);
                    }
                }
            }
        }

        /// <summary>
        /// The margin used both when matching rule ranges and when deciding whether a new size
        /// counts as a reduction.
        /// </summary>
        private static readonly Length Tolerance = (Length)0.1;

        /// <summary>
        /// Same steps as ModifyBySizeRule, but the size comes from ByThicknessRule.
        /// </summary>
        private void ModifyByThicknessRule(DataTable dataSource, Weld weld, WeldPath weldPath, Weld.WeldLinePositionEnum linePosition, AssemblyWelding assemblyWelding, ref bool sizeReduced)
        {
            if (weldPath != null)
            {
                Length? setSize = ByThicknessRule(dataSource, weld, weldPath, assemblyWelding);
                if (setSize != null)
                {
                    if (setSize.Value + Tolerance < weldPath.GetMaximumThroat())
                    {
                        sizeReduced = true;
                    }
                    assemblyWelding.ModifyWeldProperty(weld, linePosition, "Size", setSize.Value);
                    if (weldPath.SizeDefinition == Weld.WeldSizeDefinitionEnum.Leg)
                    {
                        assemblyWelding.ModifyWeldProperty(weld, linePosition, "SizeDefinition", Weld.WeldSizeDefinitionEnum.Throat);
                    }
                }
            }
        }

        /// <summary>
        /// ruleType selects the rule: "BySize" or "ByThickness". Any other value changes no weld.
        /// sizeReduced is reset here and reports whether any path got a smaller size.
        /// </summary>
        public bool ModifyWeldSizes(DataTable dataSource, string ruleType, ref bool sizeReduced)
        {
            bool success = true;
            List<ICommand> changeCommandList = new List<ICommand>();
            List<KeyValuePair<Assembly, List<Weld>>> assemblyWeldMapList = new List<KeyValuePair<Assembly, List<Weld>>>();
            sizeReduced = false;

            // Each pass removes at least the first key's group from the map, so the loop ends once
            // every assembly has been processed.
            while (mAssemblyWeldMap.Count > 0)
            {
                KeyValuePair<Assembly, List<Weld>> kvp = mAssemblyWeldMap.First();
                AssemblyWelding assemblyWelding = new AssemblyWelding(kvp.Key);
                // All instances share one AssemblyWelding, so their changes gather in a single
                // command manager that is read once per group.
                List<Assembly> sameInstanceList = assemblyWelding.AllInstances;
                foreach (Assembly assembly in sameInstanceList)
                {
                    // Each instance returned by AllInstances is looked up directly in the map, so
                    // each one must still be a key here.
                    List<Weld> weldList = mAssemblyWeldMap[assembly];
                    assemblyWeldMapList.Add(new KeyValuePair<Assembly, List<Weld>>(assembly, weldList));
                    // Removing the instance stops a later pass from handling it again through
                    // another member of the same group.
                    mAssemblyWeldMap.Remove(assembly);
                    foreach (Weld weld in weldList)
                    {
                        if (ruleType == "BySize")
                        {
                            ModifyBySizeRule(dataSource, weld, weld.AbovePath, Weld.WeldLinePositionEnum.Above, assemblyWelding, ref sizeReduced);
                            ModifyBySizeRule(dataSource, weld, weld.BelowPath, Weld.WeldLinePositionEnum.Below, assemblyWelding, ref sizeReduced);
                        }
                        else if (ruleType == "ByThickness")
                        {
                            ModifyByThicknessRule(dataSource, weld, weld.AbovePath, Weld.WeldLinePositionEnum.Above, assemblyWelding, ref sizeReduced);
                            ModifyByThicknessRule(dataSource, weld, weld.BelowPath, Weld.WeldLinePositionEnum.Below, assemblyWelding, ref sizeReduced);
                        }
                    }
                }
                foreach (ModifyWeldCommand changeCommand in assemblyWelding.CommandManager.UndoCommandList)
                {
                    if (changeCommand.ValueChanged)
                    {
                        changeCommandList.Add(changeCommand);
                    }
                }
                // Every entry of the group was saved above for restoring, so afterwards the map
                // and ModifiedAssemblies hold every assembly again.
            }
            // Puts every processed entry back, so the map, WeldList and ModifiedAssemblies match
            // their state before the call.
            foreach (KeyValuePair<Assembly, List<Weld>> kvp in assemblyWeldMapList)
            {
                mAssemblyWeldMap.Add(kvp.Key, kvp.Value);
            }
            if (changeCommandList.Count > 0)
            {
                mCommandList.Add(new CompoundCommand(StruCadSystemStrings.BatchEditWeldSizeRulesCaption, changeCommandList));
            }
            return success;
        }

        #region Weld Standard

        /// <summary>
        /// Selects how far ChangeWeldStandard converts the welds: not at all, the size definition
        /// only, or both the definition and the size.
        /// </summary>
        public enum StandardChangeOptionEnum
        {
            NoChange,
            ChangeSizeDefinition,
            ChangeDefinitionAndSize
        }

        /// <summary>
        /// ISO converts leg-defined paths to throat, and AWS converts throat-defined paths to leg.
        /// Any other standard, or NoChange, leaves the welds as they are but still sets the
        /// standard of every model.
        /// </summary>
        public void ChangeWeldStandard(IEnumerable<StruWalkerModel> models, Weld.WeldStandard weldStandard, StandardChangeOptionEnum option)
        {
            List<ICommand> changeCommandList = new List<ICommand>();
            List<KeyValuePair<Assembly, List<Weld>>> assemblyWeldMapList = new List<KeyValuePair<Assembly, List<Weld>>>();

            while (mAssemblyWeldMap.Count > 0)
            {
                KeyValuePair<Assembly, List<Weld>> kvp = mAssemblyWeldMap.First();
                AssemblyWelding assemblyWelding = new AssemblyWelding(kvp.Key);
                List<Assembly> sameInstanceList = assemblyWelding.AllInstances;
                foreach (Assembly assembly in sameInstanceList)
                {
                    List<Weld> weldList = mAssemblyWeldMap[assembly];
                    foreach (Weld weld in weldList)
                    {
                        if (weldStandard == Weld.WeldStandard.ISO)
                        {
                            // Only the definition flag changes here; the stored size number is
                            // kept, even though it is now read as a throat.
                            if (option == StandardChangeOptionEnum.ChangeSizeDefinition)
                            {
                                if ((weld.AbovePath != null) && (weld.AbovePath.SizeDefinition == Weld.WeldSizeDefinitionEnum.Leg))
                                {
                                    assemblyWelding.ModifyWeldProperty(weld, Weld.WeldLinePositionEnum.Above, "SizeDefinition", Weld.WeldSizeDefinitionEnum.Throat);
                                }
                                if ((weld.BelowPath != null) && (weld.BelowPath.SizeDefinition == Weld.WeldSizeDefinitionEnum.Leg))
                                {
                                    assemblyWelding.ModifyWeldProperty(weld, Weld.WeldLinePositionEnum.Below, "SizeDefinition", Weld.WeldSizeDefinitionEnum.Throat);
                                }
                            }
                            else if (option == StandardChangeOptionEnum.ChangeDefinitionAndSize)
                            {
                                if ((weld.AbovePath != null) && (weld.AbovePath.SizeDefinition == Weld.WeldSizeDefinitionEnum.Leg))
                                {
                                    // The new throat size is the current maximum throat rounded up
                                    // to a whole number; for example, 4.24 becomes 5.
                                    Length size = weld.AbovePath.GetMaximumThroat();
                                    size = (Length)Math.Ceiling((double)size);
                                    // The size is written before the definition is switched.
                                    assemblyWelding.ModifyWeldProperty(weld, Weld.WeldLinePositionEnum.Above, "Size", size);
                                    assemblyWelding.ModifyWeldProperty(weld, Weld.WeldLinePositionEnum.Above, "SizeDefinition", Weld.WeldSizeDefinitionEnum.Throat);
                                }
                                if ((weld.BelowPath != null) && (weld.BelowPath.SizeDefinition == Weld.WeldSizeDefinitionEnum.Leg))
                                {
                                    Length size = weld.BelowPath.GetMaximumThroat();
                                    size = (Length)Math.Ceiling((double)size);
                                    assemblyWelding.ModifyWeldProperty(weld, Weld.WeldLinePositionEnum.Below, "Size", size);
                                    assemblyWelding.ModifyWeldProperty(weld, Weld.WeldLinePositionEnum.Below, "SizeDefinition", Weld.WeldSizeDefinitionEnum.Throat);
                                }
                            }
                        }
                        else if (weldStandard == Weld.WeldStandard.AWS)
                        {
                            if (option == StandardChangeOptionEnum.ChangeSizeDefinition)
                            {
                                if ((weld.AbovePath != null) && (weld.AbovePath.SizeDefinition == Weld.WeldSizeDefinitionEnum.Throat))
                                {
                                    assemblyWelding.ModifyWeldProperty(weld, Weld.WeldLinePositionEnum.Above, "SizeDefinition", Weld.WeldSizeDefinitionEnum.Leg);
                                }
                                if ((weld.BelowPath != null) && (weld.BelowPath.SizeDefinition == Weld.WeldSizeDefinitionEnum.Throat))
                                {
                                    assemblyWelding.ModifyWeldProperty(weld, Weld.WeldLinePositionEnum.Below, "SizeDefinition", Weld.WeldSizeDefinitionEnum.Leg);
                                }
                            }
                            else if (option == StandardChangeOptionEnum.ChangeDefinitionAndSize)
                            {
                                if ((weld.AbovePath != null) && (weld.AbovePath.SizeDefinition == Weld.WeldSizeDefinitionEnum.Throat))
                                {
                                    // Mirrors the ISO case: the maximum leg is rounded up, for
                                    // example 5.3 becomes 6, and then the definition is switched
                                    // to leg.
                                    Length size = weld.AbovePath.GetMaximumLeg();
                                    size = (Length)Math.Ceiling((double)size);
                                    assemblyWelding.ModifyWeldProperty(weld, Weld.WeldLinePositionEnum.Above, "Size", size);
                                    assemblyWelding.ModifyWeldProperty(weld, Weld.WeldLinePositionEnum.Above, "SizeDefinition", Weld.WeldSizeDefinitionEnum.Leg);
                                }
                                if ((weld.BelowPath != null) && (weld.BelowPath.SizeDefinition == Weld.WeldSizeDefinitionEnum.Throat))
                                {
                                    Length size = weld.BelowPath.GetMaximumLeg();
                                    size = (Length)Math.Ceiling((double)size);
                                    assemblyWelding.ModifyWeldProperty(weld, Weld.WeldLinePositionEnum.Below, "Size", size);
                                    assemblyWelding.ModifyWeldProperty(weld, Weld.WeldLinePositionEnum.Below, "SizeDefinition", Weld.WeldSizeDefinitionEnum.Leg);
                                }
                            }
                        }
                    }
                    // Here the entry is saved and removed after its welds are edited, which
                    // ModifyWeldSizes does before editing.
                    assemblyWeldMapList.Add(new KeyValuePair<Assembly, List<Weld>>(assembly, weldList));
                    mAssemblyWeldMap.Remove(assembly);  // Remove the assembly from the batch list.
                }
                foreach (ModifyWeldCommand changeCommand in assemblyWelding.CommandManager.UndoCommandList)
                {
                    if (changeCommand.ValueChanged)
                    {
                        changeCommandList.Add(changeCommand);
                    }
                }
                // As in ModifyWeldSizes, every entry of the group is restored once the loop
                // ends.
            }

            // Each model's command is created while the model still has its old standard, and then
            // the new standard is assigned.
            foreach (StruWalkerModel walkerModel in models)
            {
                changeCommandList.Add(new ModelWeldStandardCommand(walkerModel));
                walkerModel.WeldStandard = weldStandard;
            }

            foreach (KeyValuePair<Assembly, List<Weld>> kvp in assemblyWeldMapList)
            {
                mAssemblyWeldMap.Add(kvp.Key, kvp.Value);
            }

            // With at least one model this list is never empty, so a compound command is recorded
            // even when no weld changed.
            if (changeCommandList.Count > 0)
            {
                // The label here is a fixed literal, while the other edit methods take their label
                // from a parameter or a StruCadSystemStrings caption.
                mCommandList.Add(new CompoundCommand("Change weld standard", changeCommandList));
            }

        }

        #endregion

        #endregion

        #region Private field

        /// <summary>
        /// The list of change commands after batch editing.
        /// </summary>
        private List<ICommand> mCommandList = new List<ICommand>();

        /// <summary>
        /// The key is an Assembly and its values are Welds to be changed.
        /// </summary>
        private Dictionary<Assembly, List<Weld>> mAssemblyWeldMap = new Dictionary<Assembly, List<Weld>>();

        #endregion
    }

}
