/*
 * Groups entities of a parent model into a tree of assemblies and exposes that tree through the
 * document's contract-mark interfaces. Each assembly owns its entity list and a typed attribute
 * collection. Only the upward parent link is stored, so child assemblies are found by scanning the
 * model's assembly list for ones whose parent is this instance. Attribute access by key first
 * resolves the definition through the parent model. Binary loading has to run after the model's
 * entity and assembly lists exist, because entities and the parent are read as indexes into them,
 * and which fields are present depends on the document's file version.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using TALLENEX.Applications.StruWalker.Core.StrumxInterop;

namespace TALLENEX.Applications.StruWalker.Controls
{
    public sealed partial class Assembly : StrumxDocument.Interfaces.IContractMark
    {
        private StruWalkerModel mParentModel;
        /// <summary>
        /// Exposes mAttributes through the document's attribute-set interface; it is rebuilt in the
        /// constructor and not serialized.
        /// </summary>
        [NonSerialized]
        private StrumxDocument.Interfaces.IAttributeSet mStrumxAttributes;
        /// <summary>
        /// The tree is held only here: setting this link alone moves the assembly, since
        /// ContractMarks and GetChildAssemblies derive children by scanning the model for matching
        /// parents.
        /// </summary>
        private Assembly mParentAssembly;
        private AttributeCollection mAttributes = new AttributeCollection();
        private List<Entity> mEntities = new List<Entity>();
        /// <summary>
        /// Supplies the ID, the comparisons and the equality below.
        /// </summary>
        [NonSerialized]
        private StrumxCommon.ObjectModel.Interfaces.IDistinct<Guid> mDistinctProxy;
        private string mInstanceID = string.Empty;

        /// <summary>
        /// The parent model must not be null. Its name is copied into the "Model" attribute, which
        /// needs a "Model" definition in the model because SetAttribute resolves keys through it.
        /// ContractMarks is a filtered view of the model's assemblies whose parent is this
        /// instance.
        /// </summary>
        public Assembly(StruWalkerModel parent)
        {
            mParentModel = parent;
            this.SetAttribute("Model", parent.Name);
            ContractMarks = ReadOnlyDocumentElementCollection.Proxy(this.mParentModel.Assemblies, a => a.ParentAssembly == this);
            ContractMarkItems = ReadOnlyDocumentElementCollection.Proxy(this.mEntities);
            this.mStrumxAttributes = AttributeSet.Proxy(mAttributes);
            // A new Guid is made for each construction and Serialize does not write it, so an
            // assembly loaded from a file gets a different ID than it had when saved.
            mDistinctProxy = Distinct.NewProxy(Guid.NewGuid());
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<Entity> Entities => mEntities.AsReadOnly();
        public AttributeCollection Attributes => mAttributes;
        public StruWalkerModel ParentModel => mParentModel;
        /// <summary>
        /// Reads true only when every entity is selected, and also true for an assembly with no
        /// entities, because All is true on an empty list; setting the value pushes it to each
        /// entity.
        /// </summary>
        public bool Selected
        {
            get { return mEntities.All(x => x.Selected); }
            set { mEntities.ForEach(x => x.Selected = value); }
        }

        public Assembly ParentAssembly
        {
            get
            {
                return mParentAssembly;
            }
            set
            {
                mParentAssembly = value;
            }
        }

        /// <summary>
        /// Written to and read from files only when the document's file version is above 15, so
        /// older files leave it empty.
        /// </summary>
        public string InstanceID
        {
            get
            {
                return mInstanceID;
            }
            set
            {
                mInstanceID = value;
            }
        }

        /// <summary>
        /// Gets the value of an attribute by the attribute definition key
        /// </summary>
        /// <typeparam name="T">Type of the attribute value</typeparam>
        /// <param name="attributeKey">The key of the attribute</param>
        /// <param name="value">The value of the attribute</param>
        /// <returns>Whether the attribute was found</returns>
        /// <exception cref="InvalidTypeException">Throws an exception if the attribute is defined as
        /// one type but the method was called with a different type</exception>
        public bool GetAttribute<T>(string attributeKey, out T value)
        {
            // If the definition lookup yields null, the collection's null-key check returns false
            // with default(T) instead of throwing.
            return mAttributes.TryGetValue(mParentModel.GetAttributeDefinition(attributeKey), out value);
        }

        public bool GetAttribute<T>(AttributeDefinition attribute, out T value)
        {
            return mAttributes.TryGetValue(attribute, out value);
        }

        /// <summary>
        /// Sets the value of an attribute by the attribute definition key
        /// </summary>
        /// <typeparam name="T">Type of the attribute value</typeparam>
        /// <param name="attributeKey">The key of the attribute</param>
        /// <param name="value">The value of the attribute</param>
        public void SetAttribute<T>(string attributeKey, T value)
        {
            // Goes through the collection's indexer, so a null value throws ArgumentNullException
            // and a value whose runtime type is not exactly the definition's type, even a
            // subclass, throws InvalidTypeException.
            mAttributes[mParentModel.GetAttributeDefinition(attributeKey)] = value;
        }

        /// <summary>
        /// Removes an attribute's value by the attribute definition key
        /// </summary>
        /// <param name="attributeKey">The key of the attribute</param>
        public void RemoveAttribute(string attributeKey)
        {
            mAttributes.Remove(mParentModel.GetAttributeDefinition(attributeKey));
        }

        /// <summary>
        /// Adds an entity to the assembly's entity list
        /// </summary>
        /// <param name="entity">The entity to add</param>
        public void AddEntity(Entity entity)
        {
            // List.Add accepts duplicates, so adding the same entity twice lists it twice.
            mEntities.Add(entity);
            entity.ParentAssembly = this;
        }

        /// <summary>
        /// Removes an entity from the assembly's entity list
        /// </summary>
        /// <param name="entity">The entity to remove</param>
        public void RemoveEntity(Entity entity)
        {
            // Clears the link first; List.Remove then drops only the first occurrence.
            entity.ParentAssembly = null;
            mEntities.Remove(entity);
        }

        /// <summary>
        /// Removes all entities that satisfy the provided conditions
        /// </summary>
        /// <param name="match">The conditions to check</param>
        /// <returns>Number of entities removed</returns>
        public int RemoveEntities(Predicate<Entity> match)
        {
            // Parents are cleared before RemoveAll because the removed entities can no longer be
            // found in the list afterwards. This means match runs twice per entity and must give
            // the same answer both times.
            mEntities.FindAll(match).ForEach(delegate (Entity entity)
            {
                entity.ParentAssembly = null;
            });
            return mEntities.RemoveAll(match);
        }

        /// <summary>
        /// Reads what Serialize writes: the entity count, one index into the model's entity list
        /// per entity, and the attribute block. When the file version is above 4 it then reads the
        /// parent assembly index, with -1 for none, and above 15 the instance ID string. The parent
        /// lookup takes only a reference, so the parent may itself not be loaded yet.
        /// </summary>
        internal void Deserialize(BinaryReader reader)
        {
            int entitiesCount = reader.ReadInt32();
            // Pre-sizes the list to the count from the file.
            mEntities.Capacity = entitiesCount;
            for (int i = 0; i < entitiesCount; i++)
            {
                int entityIndex = reader.ReadInt32();
                Entity entity = mParentModel.Entities[entityIndex];
                entity.ParentAssembly = this;
                mEntities.Add(entity);
            }
            // Clearing before loading drops the "Model" attribute set by the constructor, which is
            // why it is set again from the model name right after.
            mAttributes.Clear();
            mAttributes.Deserialize(reader, mParentModel);
            this.SetAttribute("Model", mParentModel.Name);
            // attach to parent assembly
            if (mParentModel.ParentDocument.DocumentFileVersion > 4)
            {
                int parentAssemblyIndex = reader.ReadInt32();
                if (parentAssemblyIndex != -1)
                {
                    mParentAssembly = mParentModel.Assemblies[parentAssemblyIndex];
                }

                if (mParentModel.ParentDocument.DocumentFileVersion > 15)
                {
                    mInstanceID = reader.ReadString();
                }
            }
        }

        /// <summary>
        /// Both maps must contain every listed entity and the parent assembly, or the dictionary
        /// lookup throws KeyNotFoundException. The version checks match Deserialize so the reader
        /// expects exactly the fields written.
        /// </summary>
        internal void Serialize(BinaryWriter writer, Dictionary<Entity, int> entitiesMap,
            Dictionary<Assembly, int> assembliesMap)
        {
            writer.Write((Int32)mEntities.Count);
            foreach (Entity entity in mEntities)
            {
                writer.Write(entitiesMap[entity]);
            }
            mAttributes.Serialize(writer, mParentModel);
            // serialize parent assembly
            if (mParentModel.ParentDocument.DocumentFileVersion > 4)
            {
                // -1 marks a top-level assembly.
                writer.Write(mParentAssembly != null ? assembliesMap[mParentAssembly] : -1);
                if (mParentModel.ParentDocument.DocumentFileVersion > 15)
                {
                    writer.Write(mInstanceID);
                }
            }
        }

        /// <summary>
        /// Scans the whole model assembly list on each call and yields depth first. For example,
        /// with A having children B and C, B having child D, and model order B, C, D, a recursive
        /// call on A yields B, D, C. Parent links must not form a cycle, or the recursion never
        /// ends.
        /// </summary>
        public IEnumerable<Assembly> GetChildAssemblies(bool recursive)
        {
            foreach (Assembly assembly in mParentModel.Assemblies)
            {
                if (assembly.ParentAssembly == this)
                {
                    yield return assembly;
                    if (recursive)
                    {
                        foreach (Assembly childAssembly in assembly.GetChildAssemblies(true))
                        {
                            yield return childAssembly;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Yields the model's entities whose parent is this assembly, each followed, when
        /// recursive, by that entity's own children. Only then, when recursive, it yields each
        /// direct child assembly's entities with their descendants. A non-recursive call returns
        /// just the direct entities.
        /// </summary>
        public IEnumerable<Entity> GetChildEntities(bool recursive)
        {
            foreach (Entity entity in mParentModel.Entities)
            {
                if (entity.ParentAssembly == this)
                {
                    yield return entity;
                    if (recursive)
                    {
                        foreach (Entity childEntity in entity.GetChildEntities(true))
                        {
                            yield return childEntity;
                        }
                    }
                }
            }
            if (recursive)
            {
                foreach (Assembly assembly in GetChildAssemblies(false))
                {
                    foreach (Entity childEntity in assembly.GetChildEntities(true))
                    {
                        yield return childEntity;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the assembly itself rather than null when it has no parent. For C inside B
        /// inside A, C gives B when non-recursive and A when recursive, and A gives A either way.
        /// </summary>
        public Assembly GetParentAssembly(bool recursive)
        {
            if (!recursive)
            {
                return mParentAssembly != null ? mParentAssembly : this;
            }
            else
            {
                return mParentAssembly != null ? mParentAssembly.GetParentAssembly(true) : this;
            }
        }

        [field: NonSerialized]
        public StrumxDocument.Interfaces.IReadOnlyDocumentElementCollection<StrumxDocument.Interfaces.IContractMark, Guid> ContractMarks
        {
            get;
        }

        [field: NonSerialized]
        public StrumxDocument.Interfaces.IReadOnlyDocumentElementCollection<StrumxDocument.Interfaces.IContractMarkItem, Guid> ContractMarkItems
        {
            get;
        }

        /// <summary>
        /// True exactly when no parent link is set.
        /// </summary>
        public bool IsTopLevelContractMark => ParentAssembly == null;

        /// <summary>
        /// Counts only direct child assemblies plus direct entities, not deeper descendants.
        /// </summary>
        public int Count => ContractMarks.Count + ContractMarkItems.Count;

        /// <summary>
        /// Null for a top-level assembly.
        /// </summary>
        public StrumxDocument.Interfaces.IContractMark ContractMark => ParentAssembly;
        public StrumxDocument.Interfaces.IModel Model => ParentModel;

        StrumxDocument.Interfaces.IAttributeSet StrumxDocument.Interfaces.IDecorated.Attributes => mStrumxAttributes;

        /// <summary>
        /// When this assembly has no model, it falls back to the parent assembly's model document.
        /// </summary>
        public StrumxDocument.Interfaces.IDocument Document => (ParentModel?.ParentDocument) ?? (ParentAssembly?.ParentModel?.ParentDocument);
        public string Name => this.Attributes.GetAttributeValue<string>("Name");

        public Guid ID => mDistinctProxy.ID;

        /// <summary>
        /// Yields child assemblies before entities, covering the same members that Count adds up.
        /// </summary>
        public IEnumerator<StrumxDocument.Interfaces.IContractMarkElement> GetEnumerator()
        {
            foreach (var item in ContractMarks)
                yield return item;
            foreach (var item in ContractMarkItems)
                yield return item;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Ordering and equality go by the Guid held in the distinct proxy, not by attributes or
        /// contents.
        /// </summary>
        public int CompareTo(object obj)
        {
            return mDistinctProxy.CompareTo(obj);
        }

        public int CompareTo(StrumxCommon.ObjectModel.Interfaces.IDistinct<Guid> other)
        {
            return mDistinctProxy.CompareTo(other);
        }

        public bool Equals(StrumxCommon.ObjectModel.Interfaces.IDistinct<Guid> other)
        {
            return mDistinctProxy.Equals(other);
        }
    }
}
