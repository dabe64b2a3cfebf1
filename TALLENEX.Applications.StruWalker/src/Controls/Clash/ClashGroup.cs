/*
 * Holds a group setting made of a group type, a selection key and value, a model identifier, an
 * identifier and a self-clash flag, and stores it in a binary stream. Serialize writes type, key,
 * value, model identifier and flag in that order, and Deserialize reads them back in the same
 * order. The identifier is never stored: each deserialized group receives a new GUID, while Clone
 * keeps the original one.
 */
using System;
using System.IO;

namespace TALLENEX.Applications.StruWalker.Controls.Clash
{
    [Serializable]
    public class ClashGroup : ICloneable
    {
        public enum SelectionGroupType
        {
            All = 0,
            Visible = 1,
            Attribute = 2,
            Selection = 3
        }

        /// <summary>
        /// By default a group has type All, self-clash on and empty strings; Identifier stays empty
        /// until it is set or Deserialize assigns one.
        /// </summary>
        private SelectionGroupType mSelectionGroupType = SelectionGroupType.All;
        private String mSelectionKey = String.Empty;
        private String mSelectionValue = String.Empty;
        private String mModelIdentifier = String.Empty;
        private String mIdentifier = String.Empty;
        private bool mSelfClash = true;

        public ClashGroup()
        {
        }

        private ClashGroup(ClashGroup right)
        {
            mSelectionGroupType = right.GroupType;
            mSelectionKey = right.SelectionKey;
            mSelectionValue = right.SelectionValue;
            mModelIdentifier = right.ModelIdentifier;
            mIdentifier = right.Identifier;
            mSelfClash = right.SelfClash;
        }

        #region "Properties"

        public ClashGroup.SelectionGroupType GroupType
        {
            get { return mSelectionGroupType; }
            set { mSelectionGroupType = value; }
        }

        public String SelectionKey
        {
            get { return mSelectionKey; }
            set { mSelectionKey = value; }
        }

        public String SelectionValue
        {
            get { return mSelectionValue; }
            set { mSelectionValue = value; }
        }

        public String ModelIdentifier
        {
            get { return mModelIdentifier; }
            set { mModelIdentifier = value; }
        }

        public String Identifier
        {
            get { return mIdentifier; }
            set { mIdentifier = value; }
        }

        public bool SelfClash
        {
            get { return mSelfClash; }
            set { mSelfClash = value; }
        }

        #endregion

        /// <summary>
        /// The group type is stored as its int value, so renumbering SelectionGroupType members
        /// changes how existing streams are read.
        /// </summary>
        internal void Serialize(BinaryWriter writer)
        {
            writer.Write((int)mSelectionGroupType);
            writer.Write(mSelectionKey);
            writer.Write(mSelectionValue);
            writer.Write(mModelIdentifier);
            writer.Write(mSelfClash);
        }
        internal void Deserialize(BinaryReader reader)
        {
            mSelectionGroupType = (ClashGroup.SelectionGroupType)reader.ReadInt32();
            mSelectionKey = reader.ReadString();
            mSelectionValue = reader.ReadString();
            mModelIdentifier = reader.ReadString();
            // Generated between two reads but consumes no stream bytes, so the read order still
            // matches Serialize.
            mIdentifier = Guid.NewGuid().ToString();
            mSelfClash = reader.ReadBoolean();
        }

        /// <summary>
        /// Uses the private copy constructor, so the clone carries the same Identifier, unlike a
        /// deserialized group.
        /// </summary>
        public object Clone()
        {
            return new ClashGroup(this);
        }
    }
}
