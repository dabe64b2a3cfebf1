using System.Collections.Generic;

namespace TALLENEX.Applications.StruWalker.Controls
{
    public partial class AttributeCollection
    {
        /// <summary>
        /// The value held under the definition with this key, or the default of T when there is no
        /// such value or it is of another type.
        /// </summary>
        public T GetAttributeValue<T>(string key)
        {
            foreach (KeyValuePair<AttributeDefinition, object> pair in mAttributes)
            {
                if (pair.Key.Key == key && pair.Value is T)
                {
                    return (T)pair.Value;
                }
            }
            return default(T);
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(KeyValuePair<AttributeDefinition, object> item)
        {
            return ((ICollection<KeyValuePair<AttributeDefinition, object>>)mAttributes).Remove(item);
        }

        public void CopyTo(KeyValuePair<AttributeDefinition, object>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<AttributeDefinition, object>>)mAttributes).CopyTo(array, arrayIndex);
        }
    }
}
