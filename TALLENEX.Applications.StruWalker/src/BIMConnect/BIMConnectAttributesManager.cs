/*
 * Builds and applies BIM connection attributes for the entities of a StruWalker model. The base
 * class keeps hooks that return empty or null results, and a factory picks a subclass by model
 * source. Setting Model calls MapModelAttributes, which subclasses use to fill the
 * key-to-definition map. Until that map exists, IsValid is false and GetAttribute returns null.
 * AddEntityAttribute checks a value's runtime type against its definition, then stores it on the
 * entity or its body, or overwrites an existing value of the same type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TALLENEX.Applications.StruWalker.Controls;
using StruMacFile;
using StruMacFile.Entities;


namespace BIMConnect
{
    public class BIMConnectAttributesManager
    {
        public const String AttributeBIMConnection = "BIMConnection";
        public const String AttributeBIMConnectionGroup = "BIMConnectionGroup";

        protected StruWalkerModel m_Model;
        /// <summary>
        /// Nothing in this class assigns the map, so with the base hook IsValid stays false and
        /// every lookup returns null.
        /// </summary>
        protected Dictionary<String, AttributeDefinition> mAttriburesMap;

        public BIMConnectAttributesManager(StruWalkerModel model)
        {
            this.Model = model;
        }

        public bool IsValid
        {
            get { return m_Model != null && mAttriburesMap != null; }
        }

        public StruWalkerModel Model
        {
            get { return m_Model; }
            // Remapping runs on every assignment, including the one in the constructor, where a
            // virtual override runs before any subclass constructor body.
            set
            {
                this.m_Model = value;
                this.MapModelAttributes();
            }
        }

        public AttributeDefinition GetAttribute( String key )
        {
            if( !this.IsValid || !mAttriburesMap.ContainsKey( key ) )
                return null;

            return mAttriburesMap[key];
        }

        /// <summary>
        /// Keeps the first map seen for each id across all records and drops later duplicates. Any
        /// exception ends the loop and returns whatever was gathered so far.
        /// </summary>
        public Dictionary<String, Dictionary<AttributeDefinition, Object>> GenerateAttributes(StruCntFile connFile)
        {
            var list = new Dictionary<String, Dictionary<AttributeDefinition, Object>>();

            try
            {
                foreach (var key in connFile.FileRecords.Keys)
                {
                    var record = connFile.FileRecords[key] as IStruCntRecord;
                    var map = this.GenerateAttritubesList( record );
                    foreach (var id in map.Keys)
                    {
                        if (!list.ContainsKey(id))
                        {
                            list.Add(id, map[id]);
                        }
                    }
                }               
            }
            catch
            {
            }

            return list;
        }

        protected void AddAttribute<T>(IDictionary<AttributeDefinition, Object> collection, String key, T value)
        {
            // Keys with no mapped definition are skipped without error.
            var attr = GetAttribute(key);
            if (attr != null)
            {
                collection.Add(attr, (Object)value);
            }
        }
        public void AddEntityAttribute<T>(Entity entity, AttributeDefinition attr, T value)
        {
            if (entity == null || attr == null || value == null)
                return;

            // The runtime type must equal DataType exactly, so a value of a derived type is
            // refused even when it is assignable.
            if (!attr.DataType.Equals(value.GetType()))
                return;

            Object existed_value;
            // The lookup uses object as T, so it finds any stored value, checking the entity first
            // and the body second.
            if (!TryGetEntityAttributeRecursive(entity, attr, out existed_value))
            {
                if (this.IsBodyAttribute(attr))
                {
                    entity.Body.Attributes.Add(attr, value);
                }
                else
                {
                    entity.Attributes.Add(attr, value);
                }
            }
            else if (existed_value is T)
            {
                // The overwrite always targets the entity's own attributes, even when the existing
                // value was found on the body.
                entity.Attributes[attr] = value;
            }
            else
            {
                // An existing value of a different type is left untouched.
                return;
            }
        }
        public void AddBIMConnectionAttributes( Entity entity, BIMConnection conn )
        {
            this.AddEntityAttribute<String>( entity, GetAttribute( BIMConnectAttributesManager.AttributeBIMConnection ), conn.Name );
        }
        public void AddBIMConnectionGroupAttributes( Entity entity, String group )
        {
            this.AddEntityAttribute<String>(entity, GetAttribute(BIMConnectAttributesManager.AttributeBIMConnectionGroup), group);
        }
        /// <summary>
        /// Copies only the entity and body levels. Any exception, such as one from Add, returns
        /// false and leaves the keys copied so far in place.
        /// </summary>
        public bool CopyEntityAttributesRecursive(Entity from, Entity to)
        {
            try
            {
                foreach (var key in from.Attributes.Keys)
                {
                    to.Attributes.Add(key, from.Attributes[key]);
                }
                foreach (var key in from.Body.Attributes.Keys)
                {
                    to.Body.Attributes.Add(key, from.Body.Attributes[key]);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        public SteelProfile GenerateProfile(int entity_index)
        {
            // An index outside 0 to Count minus 1, or an invalid manager, yields null before the
            // Entity overload is reached.
            if (!this.IsValid || entity_index < 0 || entity_index >= this.Model.Entities.Count)
                return null;

            return this.GenerateProfile(this.Model.Entities[entity_index]);
        }

        protected virtual void MapModelAttributes()
        {
        }

        public virtual BIMConnectionMember GenerateMember( Entity entity )
        {
            return null;
        }

        public virtual SteelProfile GenerateProfile(Entity entity)
        {
            return null;
        }

        protected virtual Dictionary<String, Dictionary<AttributeDefinition, Object>> GenerateAttritubesList(IStruCntRecord record)
        {
            return new Dictionary<String, Dictionary<AttributeDefinition, Object>>();
        }

        public virtual bool IsBodyAttribute(AttributeDefinition attr)
        {
            return false;
        }

        public virtual bool IsMemberOfTypeSteelI(Entity entity)
        {
            return false;
        }

        public virtual void AddGeneralEntityAttributes(Entity entity)
        {
        }

        public virtual void ChangeMemberAttributes(Entity entity, BIMConnectionMember member)
        {
        }

        public static bool TryGetEntityAttributeRecursive<T>(Entity entity, AttributeDefinition key, out T value)
        {
            try
            {
                // The short-circuit reads the body only when the entity's own attributes miss.
                return entity.Attributes.TryGetValue<T>(key, out value) || entity.Body.Attributes.TryGetValue<T>(key, out value);
            }
            catch
            {
                // An exception, for example from a null entity or body, yields false with the
                // default value.
                value = default(T);
                return false;
            }
        }


        public static BIMConnectAttributesManager GenerateAttributesManager(StruWalkerModel model)
        {
            // Only a non-null model from the TeklaBswx source gets the Tekla subclass. Any other
            // case gets a base manager with no model, whose IsValid is false.
            if (model == null)
                return new BIMConnectAttributesManager(null);
            if (model.Source != StruWalkerModel.ModelSource.TeklaBswx)
                return new BIMConnectAttributesManager(null);

            return new BIMConnectAttributesManagerTeklaBswx(model);
        }
    }
}
