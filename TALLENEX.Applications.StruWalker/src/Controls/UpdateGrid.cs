/*
 * Copies one edited grid value onto the other parts or assemblies that share the edited item's
 * mark. Each grid row's tag weakly references an Entity or an Assembly, and each column's tag
 * weakly references an AttributeDefinition whose key names the attribute being edited. The model's
 * source decides which attribute names count as mark, profile, finish, material, length, width and
 * height. Dimension edits reach matching rows of the same kind. Profile, finish and material edits
 * reach entity rows only. Mark edits rename entity marks inside assemblies that share the parent
 * assembly's mark, without touching the grid.
 */
using TALLENEX.Shared.Controls;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinDataSource;
using System;
using System.Collections.Generic;
using System.Linq;
using TALLENEX.Shared.Utility;
using TALLENEX.Shared.ModelObjects;

namespace TALLENEX.Applications.StruWalker.Controls
{
    public static class UpdateGrid
    {
        public static void Update(UltraGridColumn col, UltraGridRow row, ACUltraGrid Grid, StruWalkerDocument Document, object valueFind, object valueReplace)
        {
            // Whichever of ent and ass is non-null decides which loops below act, and also
            // supplies the model source.
            Entity ent = ((row.ListObject as UltraDataRow).Tag as System.WeakReference).Target as Entity;
            Assembly ass = ((row.ListObject as UltraDataRow).Tag as System.WeakReference).Target as Assembly;
            StruWalkerModel.ModelSource modelSource = ent != null ? ent.ParentModel.Source : ass.ParentModel.Source;
            // Default attribute names, overridden by the switch per model source. For example, an
            // SDSTwo model compares keys against "Piecemark", "Grade" and "Thickness" instead of
            // "Mark", "Material" and "Height". An IFC model only swaps the profile name for
            // "Description".
            String mark = "Mark";
            String profile = "Profile";
            String finish = "Finish";
            String material = "Material";
            String length = "Length";
            String width = "Width";
            String height = "Height";

            switch (modelSource)
            {
                case StruWalkerModel.ModelSource.IFC:
                    profile = "Description";
                    break;
                case StruWalkerModel.ModelSource.SDSTwo:
                    mark = "Piecemark";
                    profile = "Description";
                    finish = "Finish";
                    material = "Grade";
                    length = "Length";
                    width = "Width";
                    height = "Thickness";
                    break;
                case StruWalkerModel.ModelSource.Graitec:
                    mark = "Mark";
                    profile = "Profile";
                    material = "Material";
                    length = "Length";
                    width = "Width";
                    height = "Height";
                    break;
                default:
                    mark = "Mark";
                    profile = "Profile";
                    finish = "Finish";
                    material = "Material";
                    length = "Length";
                    width = "Width";
                    height = "Height";
                    break;
            }

            // Keys outside the seven resolved names fall through every branch, so the edit is not
            // propagated at all.
            string key = ((col.Tag as System.WeakReference).Target as AttributeDefinition).Key;
            HashSet<string> searchFields = new HashSet<string>() { mark, profile, finish, material, length, width, height };

            if (searchFields.Contains(key))
            {
                // Dimension branch: every data row the grid enumerates is checked, including the
                // edited row itself, because its mark equals its own.
                if (key == length || key == width || key == height)
                {
                    foreach (UltraGridRow row0 in Grid.Rows.GetRowEnumerator(GridRowType.DataRow, null, null))
                    {
                        if (ent != null)
                        {
                            Entity entSameMark = ((row0.ListObject as UltraDataRow).Tag as System.WeakReference).Target as Entity;

                            string thisMark = string.Empty;
                            string markClicked = string.Empty;
                            // A row matches only when both items carry the mark attribute as a
                            // string and the two strings are equal. Rows without a mark, and rows
                            // holding an Assembly, are skipped here.
                            if (entSameMark != null
                                && entSameMark.GetAttribute<string>(mark, out markClicked)
                                && ent.GetAttribute<string>(mark, out thisMark)
                                && markClicked == thisMark)
                            {
                                // A null or DBNull replacement clears the cell to DBNull and
                                // removes the attribute. Any other value is written to both the
                                // cell and the entity, which keeps grid and model in step.
                                if (valueReplace == null || valueReplace == DBNull.Value)
                                {
                                    (row0.ListObject as UltraDataRow)[col.Key] = DBNull.Value;
                                    entSameMark.RemoveAttribute(key);
                                }
                                else
                                {
                                    (row0.ListObject as UltraDataRow)[col.Key] = valueReplace;
                                    entSameMark.SetAttribute(key, valueReplace);
                                }
                            }
                        }
                        else if (ass != null)
                        {
                            // Same matching as for entities, but between assemblies. Rows whose
                            // tag targets an Entity give null and are skipped.
                            Assembly assSameMark = ((row0.ListObject as UltraDataRow).Tag as System.WeakReference).Target as Assembly;

                            string thisMark = string.Empty;
                            string markClicked = string.Empty;
                            if (assSameMark != null && assSameMark.GetAttribute<string>(mark, out thisMark)
                                && ass.GetAttribute<string>(mark, out markClicked)
                                && thisMark == markClicked)
                            {
                                if (valueReplace == null || valueReplace == DBNull.Value)
                                {
                                    (row0.ListObject as UltraDataRow)[col.Key] = DBNull.Value;
                                    assSameMark.RemoveAttribute(key);
                                }
                                else
                                {
                                    (row0.ListObject as UltraDataRow)[col.Key] = valueReplace;
                                    assSameMark.SetAttribute(key, valueReplace);
                                }
                            }
                        }
                    }
                }
                else if (key == profile || key == finish || key == material)
                {
                    // Profile, finish and material edits only spread when the edited row is an
                    // entity. Editing these on an assembly row changes nothing here.
                    foreach (UltraGridRow row0 in Grid.Rows.GetRowEnumerator(GridRowType.DataRow, null, null))
                    {
                        Entity entSameMark = ((row0.ListObject as UltraDataRow).Tag as System.WeakReference).Target as Entity;
                        if (ent != null && entSameMark != null)
                        {
                            string thisMark = string.Empty;
                            string markClicked = string.Empty;
                            if (entSameMark.GetAttribute<string>(mark, out markClicked)
                                && ent.GetAttribute<string>(mark, out thisMark) && markClicked == thisMark)
                            {
                                if (valueReplace == null || valueReplace == DBNull.Value)
                                {
                                    (row0.ListObject as UltraDataRow)[col.Key] = DBNull.Value;
                                    entSameMark.RemoveAttribute(key);
                                }
                                else
                                {
                                    (row0.ListObject as UltraDataRow)[col.Key] = valueReplace;
                                    entSameMark.SetAttribute(key, valueReplace);
                                }
                            }
                        }
                    }
                }
                else if(key== mark)
                {
                    // Mark branch: this works only for entity rows and writes to model attributes
                    // only, leaving grid cells as they are. Example: the parent assembly is marked
                    // "A1", valueFind is "p5" and valueReplace is "p7". Every entity marked "p5"
                    // inside any assembly marked "A1" is then set to "p7".
                    if(ent !=null)
                    {
                        string markPrev = string.Empty;
                        // Without a parent assembly, or one lacking a string mark, no entity is
                        // renamed.
                        if (ent.ParentAssembly != null && ent.ParentAssembly.GetAttribute<string>(mark, out markPrev))//If not its a null pointer exception
                        {
                            // With more than one model in the document, assemblies sharing the
                            // mark are searched across all models. Otherwise only the edited
                            // entity's own model is searched.
                            if (Document.Models.Count > 1)
                            {
                                foreach (StruWalkerModel mod in Document.Models)
                                {
                                    foreach (Assembly ass0 in mod.Assemblies)
                                    {
                                        string markCurrent = string.Empty;
                                        if (ass0.GetAttribute<string>(mark, out markCurrent) && markCurrent == markPrev)
                                        {
                                            string markFind = string.Empty;
                                            foreach (Entity ent0 in ass0.Entities)
                                            {
                                                // A null valueFind matches nothing. The comparison
                                                // is against its ToString form, so a non-string find
                                                // value is compared as text.
                                                if (valueFind != null && ent0.GetAttribute<string>(mark, out markFind) && markFind == valueFind.ToString())
                                                {
                                                    ent0.SetAttribute(mark, valueReplace);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                foreach (Assembly ass0 in ent.ParentModel.Assemblies)
                                {
                                    string markCurrent = string.Empty;
                                    if (ass0.GetAttribute<string>(mark, out markCurrent) && markCurrent == markPrev)
                                    {
                                        string markFind = string.Empty;
                                        foreach (Entity ent0 in ass0.Entities)
                                        {
                                            if (valueFind != null && ent0.GetAttribute<string>(mark, out markFind) && markFind == valueFind.ToString())
                                            {
                                                ent0.SetAttribute(mark, valueReplace);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
