/*
 * Classifies the entities of one assembly into a main part, secondary parts, bolts and welds,
 * using attribute names chosen by the parent model's source. The constructor sets those names
 * first, then collects every other assembly in the model with the same assembly mark into
 * mOtherInstances. Each property is evaluated afresh from mCurrentAssembly.Entities on every read
 * or enumeration, and the part tests use only the attributes that the chosen source defines.
 */
using System;
using System.Collections.Generic;

namespace TALLENEX.Applications.StruWalker.Controls.WeldMarking
{
    public sealed class AssemblyMarking
    {
        /// <summary>
        /// Attribute keys filled by SetModelSource; a key a source leaves null disables the test
        /// that uses it, so for IFC, which sets neither main-part key, MainPart is null.
        /// </summary>
        private string mAssemblyMarkAttribute;
        private string mAssemblyMainPartAttribute;
        private string mIsMainPartAttribute;
        private string mPartMarkAttribute;
        private string mBoltIdentifyingAttribute;

        private Assembly mCurrentAssembly;
        private List<Assembly> mOtherInstances = new List<Assembly>();

        /// <summary>
        /// SetModelSource must run first because GetAllAssemblyInstances reads
        /// mAssemblyMarkAttribute.
        /// </summary>
        public AssemblyMarking(Assembly assembly)
        {
            this.SetModelSource(assembly.ParentModel.Source);
            this.mCurrentAssembly = assembly;
            var otherInstances = this.GetAllAssemblyInstances(assembly);
            foreach (var item in otherInstances)
            {
                // The instance list includes this assembly itself, so it is dropped by reference
                // identity rather than by equal marks.
                if (!ReferenceEquals(item, this.mCurrentAssembly))
                {
                    this.mOtherInstances.Add(item);
                }
            }
        }

        /// <summary>
        /// The main part of the assembly. This is the part that weld faces are measured from.
        /// </summary>
        public Entity MainPart
        {
            // Returns the first entity, in Entities order, whose part mark equals the assembly's
            // main part number or whose main-part flag is true; null when none matches or when the
            // source defines neither key.
            get
            {
                Entity mainPart = null;
                var assemblyMainPartNumber = string.Empty;
                if (!string.IsNullOrWhiteSpace(mAssemblyMainPartAttribute))
                {
                    this.mCurrentAssembly.GetAttribute(mAssemblyMainPartAttribute, out assemblyMainPartNumber);
                }
                foreach (var entity in this.mCurrentAssembly.Entities)
                {
                    var isMainPart = false;
                    var partMark = string.Empty;
                    // Test if matches the main part name from the assembly
                    if (!string.IsNullOrWhiteSpace(assemblyMainPartNumber) && entity.GetAttribute(mPartMarkAttribute, out partMark) && assemblyMainPartNumber == partMark)
                    {
                        mainPart = entity;
                        break;
                    }
                    // Test if the part has attribute set for indicating this is the main part.
                    else if (!string.IsNullOrWhiteSpace(mIsMainPartAttribute) && entity.GetAttribute(mIsMainPartAttribute, out isMainPart) && isMainPart)
                    {
                        mainPart = entity;
                        break;
                    }
                }
                return mainPart;
            }
        }

        /// <summary>
        /// The secondary parts of the assembly. This is all parts except for the main part, welds and bolts.
        /// </summary>
        public IEnumerable<Entity> SecondaryParts
        {
            // Skips welds, any entity carrying the bolt attribute at all, and every entity that
            // MainPart's two tests would accept; when the assembly has no main part number, only
            // the flag test can exclude a part.
            get
            {
                var mainPartMark = string.Empty;
                if (!string.IsNullOrWhiteSpace(this.mAssemblyMainPartAttribute))
                {
                    this.mCurrentAssembly.GetAttribute(mAssemblyMainPartAttribute, out mainPartMark);
                }
                foreach (var entity in this.mCurrentAssembly.Entities)
                {
                    var isMainPart = false;
                    var partMark = string.Empty;
                    object isBolt;
                    // Test if it is a bolt
                    // Test if it is a weld 
                    if (!(entity is TALLENEX.Applications.StruWalker.Controls.Welding.Weld) &&
                        !entity.GetAttribute(mBoltIdentifyingAttribute, out isBolt))
                    {
                        // Test if matches the main part name from the assembly
                        if (string.IsNullOrWhiteSpace(mainPartMark) ||
                           !entity.GetAttribute(mPartMarkAttribute, out partMark) ||
                           mainPartMark != partMark)
                        {
                            // Test if the part has attribute set for indicating this is the main part.
                            if (String.IsNullOrWhiteSpace(mIsMainPartAttribute) || !(entity.GetAttribute(mIsMainPartAttribute, out isMainPart) && isMainPart))
                            {
                                yield return entity;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The bolts in the assembly.
        /// </summary>
        public IEnumerable<Entity> Bolts
        {
            get
            {
                foreach (var entity in this.mCurrentAssembly.Entities)
                {
                    object isBolt;
                    // The presence of the bolt attribute alone marks a bolt; its value is ignored.
                    if (entity.GetAttribute(mBoltIdentifyingAttribute, out isBolt))
                    {
                        yield return entity;
                    }
                }
            }
        }

        public IEnumerable<Entity> Welds
        {
            get
            {
                foreach (var entity in this.mCurrentAssembly.Entities)
                {
                    // Identified by type, not by attribute, so this does not depend on the model
                    // source.
                    if (entity is Welding.Weld)
                    {
                        yield return entity;
                    }
                }
            }
        }

        /// <summary>
        /// The strings are literal attribute keys and must match the model's names exactly; only
        /// the default branch sets a main part number key and only SDSTwo sets a main-part flag
        /// key.
        /// </summary>
        private void SetModelSource(StruWalkerModel.ModelSource modelSource)
        {
            switch (modelSource)
            {
                case StruWalkerModel.ModelSource.IFC:
                    this.mAssemblyMarkAttribute = "Assembly markSystem.String";
                    this.mPartMarkAttribute = "Part markSystem.String";
                    this.mBoltIdentifyingAttribute = "BoltTypeSystem.String";
                    break;
                case StruWalkerModel.ModelSource.SDSTwo:
                    this.mAssemblyMarkAttribute = "Assembly markSystem.String";
                    this.mIsMainPartAttribute = "Main";
                    this.mPartMarkAttribute = "Piecemark";
                    this.mBoltIdentifyingAttribute = "BoltTypeSystem.String";
                    break;
                default:
                    this.mAssemblyMarkAttribute = "Assembly Number";
                    this.mAssemblyMainPartAttribute = "Main Part Number";
                    this.mPartMarkAttribute = "Part Number";
                    this.mBoltIdentifyingAttribute = "Bolt Count";
                    break;
            }
        }

        /// <summary>
        /// With a mark, returns every assembly in the parent model carrying the same mark, the
        /// given one included; without one, returns just the given assembly, which leaves
        /// mOtherInstances empty.
        /// </summary>
        private List<Assembly> GetAllAssemblyInstances(Assembly assembly)
        {
            var assemblies = new List<Assembly>();

            string markNumber;
            if (assembly.GetAttribute(this.mAssemblyMarkAttribute, out markNumber))
            {
                foreach (var item in assembly.ParentModel.Assemblies)
                {
                    string itemAssemblyMark;
                    if (item.GetAttribute(this.mAssemblyMarkAttribute, out itemAssemblyMark) && itemAssemblyMark == markNumber)
                    {
                        assemblies.Add(item);
                    }
                }
            }
            else
            {
                assemblies.Add(assembly);
            }
            return assemblies;
        }
    }
}
