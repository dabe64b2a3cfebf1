/*
 * Holds a saved view of the document: camera setup, clip planes, notes, name, thumbnail, hidden
 * and clash-isolated entities, and per-entity display overrides. The binary stream carries no
 * field tags, so Serialize and Deserialize must stay in step field by field. An entity is written
 * as its index in its parent model's entity list plus that model's identifier, and is resolved
 * back against the document's models on load. SetEntityVisualSettings captures display overrides
 * from the entities, and ApplyEntityVisualSettings pushes them back. Those overrides are only
 * written and read when the document version is above 9.
 */
using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace TALLENEX.Applications.StruWalker.Controls.ViewPoints
{
    /// <summary>
    /// Selected and the display override dictionary are marked NonSerialized, so formatter-based
    /// serialization skips them. Only the hand-written Serialize below persists the overrides.
    /// </summary>
    [global::System.Serializable()]
    public class ViewPoint
    {

        /// <summary>
        /// The overrides dictionary is created here rather than at its declaration. Deserialize
        /// clears and refills it, so it must exist before that call.
        /// </summary>
        public ViewPoint()
        {
            entitytransparencies = new Dictionary<string, DisplayOverrideSettings>();
        }
        /// <summary>
        /// Each new view point gets a fresh GUID string, which Deserialize replaces with the stored
        /// one.
        /// </summary>
        private string mIdentifier = Guid.NewGuid().ToString();
        public string Identifier
        {
            get { return mIdentifier; }
            set { mIdentifier = value; }
        }
        private List<string> mParentModelIdentifiers = new List<string>();
        public List<string> ParentModelIdentifiers
        {
            get { return mParentModelIdentifiers; }
            set { mParentModelIdentifiers = value; }
        }

        private string mNotes = String.Empty;
        public string Notes
        {
            get { return mNotes; }
            set { mNotes = value; }
        }

        /// <summary>
        /// Null means no camera; Serialize then writes only a false presence flag for it.
        /// </summary>
        private CameraSetup? mViewPoint;
        public CameraSetup? Viewpoint
        {
            get { return mViewPoint; }
            set { mViewPoint = value; }
        }
        [NonSerialized]
        private bool mSelected;

        public bool Selected
        {
            get { return mSelected; }
            set { mSelected = value; }
        }

        private Image mImage;
        public Image ViewPointImage
        {
            get { return mImage; }
            set { mImage = value; }
        }

        /// <summary>
        /// Defaults to construction time and is persisted as ticks. Rebuilding it from ticks alone
        /// gives an Unspecified DateTimeKind.
        /// </summary>
        private DateTime mModifiedDateTime = DateTime.Now;
        public DateTime ModifiedDateTime
        {
            get { return mModifiedDateTime; }
            set { mModifiedDateTime = value; }
        }

        private string mName = string.Empty;
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        private List<ClipPlane> mEnabledClipPlanes = new List<ClipPlane>();
        /// <summary>
        /// The clip planes stored in a ViewPoint are in World Space
        /// </summary>
        [Browsable(false)]
        public List<ClipPlane> EnabledClipPlanes
        {
            get { return mEnabledClipPlanes; }
            set { mEnabledClipPlanes = value; }
        }

        private List<Entity> mHiddenEntities = new List<Entity>();
        /// <summary>
        /// A ViewPoint holds a reference to Entities which should be hidden, whilst displaying the ViewPoint
        /// </summary>
        [Browsable(false)]
        public List<Entity> HiddenEntities
        {
            get { return mHiddenEntities; }
            set { mHiddenEntities = value; }
        }

        /// <summary>
        /// Each side is written and read with its own presence flag, so either side may be null
        /// independently.
        /// </summary>
        private Pair<Entity, Entity> mIsolatedClashEntities;
        [Browsable(false)]
        public Pair<Entity, Entity> IsolatedClashEntities
        {
            get { return mIsolatedClashEntities; }
            set { mIsolatedClashEntities = value; }
        }

        /// <summary>
        /// documentversion only decides whether the override block is appended at the end. Every
        /// field before it is written the same way for all versions.
        /// </summary>
        internal void Serialize(BinaryWriter writer, byte documentversion)
        {
            writer.Write(mIdentifier);

            writer.Write(mParentModelIdentifiers.Count);
            foreach (var pmi in mParentModelIdentifiers)
                writer.Write(pmi);
            writer.Write(mNotes);

            //world matrix for viewpoint
            writer.Write(mViewPoint.HasValue);
            if (mViewPoint.HasValue)
            {
                mViewPoint.Value.Serialize(writer);
            }

            //thumbnail
            writer.Write(mImage != null);
            if (mImage != null)
            {
                // The image is formatter-serialized into a memory buffer first. That way its byte
                // length can be written ahead of the bytes, and Deserialize reads exactly that
                // many.
                BinaryFormatter bf = new BinaryFormatter();
                MemoryStream ms = new MemoryStream();
                bf.Serialize(ms, mImage);
                var bytes = ms.ToArray();
                writer.Write(bytes.Count());
                writer.Write(bytes);
            }

            writer.Write(mModifiedDateTime.Ticks);
            writer.Write(mName);


            writer.Write(mEnabledClipPlanes.Count);
            foreach (var cp in mEnabledClipPlanes)
            {
                cp.Serialize(writer);
            }

            writer.Write(mHiddenEntities.Count);
            foreach (var entity in mHiddenEntities)
            {
                // Stores position plus model identifier rather than a reference. For example, an
                // entity at position 3 of a model with identifier M writes 3 then M. On reload
                // this only finds the same entity if that model's entity order is unchanged.
                writer.Write(entity.ParentModel.Entities.IndexOf(entity));
                writer.Write(entity.ParentModel.Identifier);
            }


            // A presence flag precedes each side, so a null side writes only false.
            writer.Write(mIsolatedClashEntities.First != null);
            if (mIsolatedClashEntities.First != null)
            {
                writer.Write(mIsolatedClashEntities.First.ParentModel.Entities.IndexOf(mIsolatedClashEntities.First));
                writer.Write(mIsolatedClashEntities.First.ParentModel.Identifier);
            }
            writer.Write(mIsolatedClashEntities.Second != null);
            if (mIsolatedClashEntities.Second != null)
            {
                writer.Write(mIsolatedClashEntities.Second.ParentModel.Entities.IndexOf(mIsolatedClashEntities.Second));
                writer.Write(mIsolatedClashEntities.Second.ParentModel.Identifier);
            }

            //transparency
            if (documentversion > 9)
            {
                // Entries go out in dictionary enumeration order. Each one carries its own entity
                // id, so the reader rebuilds the keys from that id rather than from position.
                writer.Write(entitytransparencies.Count);
                var allentities = entitytransparencies.ToList();
                for (int i = 0; i < entitytransparencies.Count; i++)
                {
                    allentities[i].Value.Serialise(writer);
                }
            }
        }
        /// <summary>
        /// The document's models must already be loaded, because entity references are looked up in
        /// document.Models. The document's file version, not a parameter, decides whether the
        /// override block follows.
        /// </summary>
        internal void Deserialize(BinaryReader reader, StruWalkerDocument document)
        {
            mIdentifier = reader.ReadString();

            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    // Identifiers are appended to whatever the list already holds. Clip planes and
                    // hidden entities, by contrast, are read into new lists.
                    mParentModelIdentifiers.Add(reader.ReadString());
                }
            }
            mNotes = reader.ReadString();

            if (reader.ReadBoolean())
            {
                var cs = new CameraSetup();
                cs.Deserialize(reader);
                mViewPoint = cs;
            }

            if (reader.ReadBoolean())
            {
                int imagebytecount = reader.ReadInt32();
                MemoryStream ms = new MemoryStream(reader.ReadBytes(imagebytecount));
                BinaryFormatter bf = new BinaryFormatter();
                // The binder makes the formatter reject any type other than Bitmap in the
                // thumbnail bytes, throwing SerializationException.
                bf.Binder = new ImageSerializationBinder();
                mImage = (Image)bf.Deserialize(ms);
            }

            // Rebuilt from ticks, so the value comes back with Unspecified kind whatever kind it
            // had when saved.
            mModifiedDateTime = new DateTime(reader.ReadInt64());
            mName = reader.ReadString();


            int nclipplanes = reader.ReadInt32();
            mEnabledClipPlanes = new List<ClipPlane>();
            for (int i = 0; i < nclipplanes; i++)
            {
                var cp = new ClipPlane();
                cp.Deserialize(reader);

                mEnabledClipPlanes.Add(cp);
            }

            int n = reader.ReadInt32();
            mHiddenEntities = new List<Entity>();
            for (int i = 0; i < n; i++)
            {
                int entityIndex = reader.ReadInt32();
                string modelIdentifier = reader.ReadString();

                // If no model has the stored identifier, the entry is skipped, so the list can
                // come back shorter than the count read. ElementAt throws if the stored index is
                // outside the model's entity count.
                StruWalkerModel m = document.Models.Where(model => model.Identifier == modelIdentifier).FirstOrDefault();
                if (m != null)
                {
                    mHiddenEntities.Add(m.Entities.ElementAt(entityIndex));
                }
            }


            // A new empty pair is created first, so any side whose flag is false stays null.
            mIsolatedClashEntities = new Pair<Entity, Entity>();
            if (reader.ReadBoolean())
            {
                int entityIndex = reader.ReadInt32();
                string modelIdentifier = reader.ReadString();

                StruWalkerModel m = document.Models.Where(model => model.Identifier == modelIdentifier).FirstOrDefault();
                if (m != null)
                {
                    mIsolatedClashEntities.First = m.Entities.ElementAt(entityIndex);
                }
            }
            if (reader.ReadBoolean())
            {
                int entityIndex = reader.ReadInt32();
                string modelIdentifier = reader.ReadString();

                StruWalkerModel m = document.Models.Where(model => model.Identifier == modelIdentifier).FirstOrDefault();
                if (m != null)
                {
                    mIsolatedClashEntities.Second = m.Entities.ElementAt(entityIndex);
                }
            }




            //transparency
            if (document.DocumentFileVersion > 9)
            {
                // The dictionary is cleared before refilling. Add throws if the stream holds the
                // same entity id twice.
                int entitycount = reader.ReadInt32();
                entitytransparencies.Clear();
                for (int i = 0; i < entitycount; i++)
                {
                    DisplayOverrideSettings trans = new DisplayOverrideSettings();
                    trans.Deserialise(reader);
                    entitytransparencies.Add(trans.EntityID, trans);
                }
            }
        }

        /// <summary>
        /// Replaces all overrides with a snapshot of every entity in every model, keyed by
        /// InstanceID. Add throws if two entities share an InstanceID.
        /// </summary>
        public void SetEntityVisualSettings(StruWalkerDocument document)
        {
            entitytransparencies = new Dictionary<string, DisplayOverrideSettings>();
            foreach (var model in document.Models)
                foreach (var item in model.Entities)
                {
                    DisplayOverrideSettings ts = new DisplayOverrideSettings(item.InstanceID, item.Transparency, item.EdgeTransparency, item.DisplayFlags);
                    entitytransparencies.Add(item.InstanceID, ts);
                }
        }
        /// <summary>
        /// Only entities whose InstanceID is in the snapshot get their transparency, edge
        /// transparency and display flags restored. Entities not captured keep their current
        /// settings.
        /// </summary>
        public void ApplyEntityVisualSettings(StruWalkerDocument document)
        {
            foreach (var model in document.Models)
                foreach (var item in model.Entities)
                {
                    if (entitytransparencies.ContainsKey(item.InstanceID))
                    {
                        var transparenceyi = entitytransparencies[item.InstanceID];

                        item.Transparency = transparenceyi.Transparency;
                        item.EdgeTransparency = transparenceyi.EdgeTransparency;
                        item.DisplayFlags = transparenceyi.DisplayFlags;
                    }
                }
        }

        private sealed class ImageSerializationBinder : SerializationBinder
        {
            /// <summary>
            /// Matches on full type name only and ignores assemblyName, so a Bitmap from any
            /// assembly name is accepted.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(Bitmap).FullName)
                    return typeof(Bitmap);
                throw new SerializationException("Unexpected type in thumbnail data: " + typeName);
            }
        }

        /// <summary>
        /// Read-only snapshot of one entity's display state, except that Deserialise overwrites the
        /// fields in place.
        /// </summary>
        struct DisplayOverrideSettings
        {
            string entityid;
            byte transparency;
            byte edgetransparency;
            Entity.DisplayFlag displayflags;

            public DisplayOverrideSettings(string entityid, byte transparency, byte edgetransparency, Entity.DisplayFlag displayflags)
            {
                this.entityid = entityid;
                this.transparency = transparency;
                this.edgetransparency = edgetransparency;
                this.displayflags = displayflags;
            }
            public byte Transparency { get { return transparency; } }
            public byte EdgeTransparency { get { return edgetransparency; } }
            public Entity.DisplayFlag DisplayFlags { get { return displayflags; } }
            public string EntityID { get { return entityid; } }

            /// <summary>
            /// Writes the id, the flags as an int, edge transparency, then transparency.
            /// Deserialise reads the same order, so the two methods must change together.
            /// </summary>
            public void Serialise(BinaryWriter writer)
            {
                writer.Write(entityid);
                writer.Write((int)DisplayFlags);
                writer.Write(edgetransparency);
                writer.Write(transparency);
            }

            public void Deserialise(BinaryReader reader)
            {
                entityid = reader.ReadString();
                displayflags = (Entity.DisplayFlag)reader.ReadInt32();
                edgetransparency = reader.ReadByte();
                transparency = reader.ReadByte();
            }

        }
        /// <summary>
        /// Keyed by entity InstanceID, matching the lookups in ApplyEntityVisualSettings.
        /// </summary>
        [NonSerialized]
        Dictionary<string, DisplayOverrideSettings> entitytransparencies;
    }
}
