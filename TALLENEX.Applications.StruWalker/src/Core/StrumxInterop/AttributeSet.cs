/*
 * Wraps an attribute collection behind the IAttributeSet interface without copying it. The set
 * proxy forwards Count straight to the source. On each enumeration it walks the source's key/value
 * pairs and yields a fresh name/value proxy for each pair.
 */
using StrumxDocument.Interfaces;
using System.Collections;
using System.Collections.Generic;
using TALLENEX.Applications.StruWalker.Controls;

namespace TALLENEX.Applications.StruWalker.Core.StrumxInterop
{
    internal static class AttributeSet
    {
        /// <summary>
        /// A live, read-only view of an attribute collection: each attribute is named by its
        /// definition's key.
        /// </summary>
        public static IAttributeSet Proxy(AttributeCollection Source) => new AttributeSetProxy(Source);

        private class AttributeSetProxy : IAttributeSet
        {
            private readonly AttributeCollection _Source;

            public AttributeSetProxy(AttributeCollection Source) => _Source = Source;

            public int Count => _Source.Count;

            public IEnumerator<IAttribute> GetEnumerator()
            {
                foreach (var pair in _Source)
                {
                    // A new proxy object is made for each pair on every pass, so two enumerations
                    // never yield the same instances. The name is taken from the key's own Key
                    // property, not from the key object itself.
                    yield return new AttributeProxy(pair.Key.Key, pair.Value);
                }
            }

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }

        private class AttributeProxy : IAttribute
        {
            public AttributeProxy(string Name, object Value)
            {
                this.Name = Name;
                this.Value = Value;
            }

            public string Name { get; }

            public object Value { get; }
        }
    }
}
