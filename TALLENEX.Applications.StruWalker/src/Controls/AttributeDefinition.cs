/*
 * Describes one attribute by key, display name and value type, with flags for tooltip visibility
 * and propagation to children that both default to true. Identity is the triple of key, name and
 * data type, both in Equals and in the comparer used by attribute dictionaries; the flags play no
 * part.
 */
using System;

namespace TALLENEX.Applications.StruWalker.Controls
{
    [Serializable()]
    public class AttributeDefinition : IEquatable<AttributeDefinition>
    {
        private string mKey;
        private string mName;
        private Type mDataType;
        private bool mVisibleInToolTip = true;
        private bool mPropagateToChildren = true;

        public string Key
        {
            get { return mKey; }
            set { mKey = value; }
        }

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public Type DataType
        {
            get { return mDataType; }
            set { mDataType = value; }
        }

        public bool VisibleInToolTip
        {
            get { return mVisibleInToolTip; }
            set { mVisibleInToolTip = value; }
        }

        public bool PropagateToChildren
        {
            get { return mPropagateToChildren; }
            set { mPropagateToChildren = value; }
        }

        public override string ToString()
        {
            return mName;
        }

        public bool Equals(AttributeDefinition other)
        {
            if (ReferenceEquals(this, other))
                return true;

            if (other == null)
                return false;

            return (this.Key == other.Key) && (this.Name == other.Name) && (this.DataType == other.DataType);
        }
    }

    public class AttributeEqualityComparer : System.Collections.Generic.IEqualityComparer<AttributeDefinition>
    {
        public bool Equals(AttributeDefinition left, AttributeDefinition right)
        {
            if (ReferenceEquals(left, right))
                return true;
            if (left == null || right == null)
                return false;
            return (left.Key == right.Key) && (left.Name == right.Name) && (left.DataType == right.DataType);
        }

        /// <summary>
        /// Hashes the key alone when one is set, which matches Equals because equal definitions
        /// share a key; definitions with a null key hash by name plus type.
        /// </summary>
        public int GetHashCode(AttributeDefinition definition)
        {
            if (definition.Key == null)
                return definition.Name.GetHashCode() + definition.DataType.GetHashCode();
            else
                return definition.Key.GetHashCode();
        }
    }
}
