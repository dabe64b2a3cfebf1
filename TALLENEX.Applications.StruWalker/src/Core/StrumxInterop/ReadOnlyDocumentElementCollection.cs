/*
 * Builds read-only, Guid-keyed IReadOnlyDocumentElementCollection views over existing collections
 * by holding references to them. Factory methods wrap either one collection or a sequence of
 * collections; a sequence is first joined by a composite that walks each inner collection in turn.
 * An optional predicate filters elements lazily during enumeration. Lookups by ID throw
 * NotSupportedException.
 */
using StrumxDocument.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;

namespace TALLENEX.Applications.StruWalker.Core.StrumxInterop
{
    internal static class ReadOnlyDocumentElementCollection
    {
        #region IReadOnlyDocumentElementCollection{TElement, TIndex} Implmementation

        /// <summary>
        /// Keeps only references to the source and filter, so later changes to the source show up
        /// in later enumerations.
        /// </summary>
        private class ReadOnlyElementCollectionProxy<TElement> : IReadOnlyDocumentElementCollection<TElement, Guid> where TElement : IDocumentElement
        {
            #region Properties

            private IReadOnlyCollection<TElement> _Source;
            private Func<TElement, bool> _Filter;

            #endregion

            #region Constructors

            /// <summary>
            /// With no source, Count is 0 and enumeration yields nothing; Empty relies on this.
            /// </summary>
            public ReadOnlyElementCollectionProxy() { }

            public ReadOnlyElementCollectionProxy(IReadOnlyCollection<TElement> Source) => _Source = Source;

            public ReadOnlyElementCollectionProxy(IReadOnlyCollection<TElement> Source, Func<TElement, bool> Filter) : this(Source) => _Filter = Filter;

            #endregion


            #region IReadOnlyDocumentElementCollection{TElement, TIndex} Implmementation

            public TElement this[Guid ID] => throw new NotSupportedException();

            public int Count => _Source?.Count ?? 0;

            public IEnumerator<TElement> GetEnumerator()
            {
                // The filtered or unfiltered loop is chosen once per enumeration, and filtering
                // happens lazily as the caller iterates.
                if (_Source != null)
                {
                    if (_Filter != null)
                    {
                        foreach (var item in _Source)
                        {
                            // Items for which the predicate returns false are skipped; e.g. with
                            // source [a, b, c] and a filter passing only b, enumeration yields
                            // just b.
                            if (_Filter(item))
                            {
                                yield return item;
                            }
                        }
                    }
                    else
                    {
                        foreach (var item in _Source)
                        {
                            yield return item;
                        }
                    }
                }
            }

            public TElement TryGetValue(Guid ID)
            {
                throw new NotSupportedException();
            }

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

            #endregion
        }

        #endregion

        #region IReadOnlyCollection<TElement> Implementation

        /// <summary>
        /// Joins several collections into one without copying them. Count and enumeration each
        /// iterate mCollections again, so the sequence is walked once per call.
        /// </summary>
        private class CompositeReadOnlyCollectionProxy<TElement> : IReadOnlyCollection<TElement>
        {
            private int mCount;
            private IEnumerable<IReadOnlyCollection<TElement>> mCollections;

            public CompositeReadOnlyCollectionProxy(IEnumerable<IReadOnlyCollection<TElement>> Collections)
            {
                mCollections = Collections;
            }

            #region IReadOnlyCollection<TElement> Implementation

            public int Count
            {
                get
                {
                    // The total is recomputed on every read, e.g. inner counts 2, 0 and 3 give 5.
                    mCount = 0;

                    foreach (var collection in mCollections)
                    {
                        mCount += collection.Count;
                    }

                    return mCount;
                }
            }

            public IEnumerator<TElement> GetEnumerator()
            {
                // Yields inner collections in sequence order, each in its own order; empty inner
                // collections contribute nothing.
                foreach (var collection in mCollections)
                {
                    foreach (var element in collection)
                    {
                        yield return element;
                    }
                }
            }

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

            #endregion
        }

        #endregion

        #region  IReadOnlyDocumentElementCollection<TElement, Guid> Proxy

        public static IReadOnlyDocumentElementCollection<TElement, Guid> Empty<TElement>() where TElement : IDocumentElement
        {
            return new ReadOnlyElementCollectionProxy<TElement>();
        }

        public static IReadOnlyDocumentElementCollection<TElement, Guid> Proxy<TElement>(IReadOnlyCollection<TElement> Source) where TElement : IDocumentElement
        {
            return new ReadOnlyElementCollectionProxy<TElement>(Source);
        }

        public static IReadOnlyDocumentElementCollection<TElement, Guid> Proxy<TElement>(IReadOnlyCollection<TElement> Source, Func<TElement, bool> FilterPredicate) where TElement : IDocumentElement
        {
            return new ReadOnlyElementCollectionProxy<TElement>(Source, FilterPredicate);
        }

        /// <summary>
        /// These overloads let several element lists appear as one, and any predicate is applied
        /// after the lists are joined.
        /// </summary>
        public static IReadOnlyDocumentElementCollection<TElement, Guid> Proxy<TElement>(IEnumerable<IReadOnlyCollection<TElement>> Source) where TElement : IDocumentElement
        {
            return new ReadOnlyElementCollectionProxy<TElement>(new CompositeReadOnlyCollectionProxy<TElement>(Source));
        }

        public static IReadOnlyDocumentElementCollection<TElement, Guid> Proxy<TElement>(IEnumerable<IReadOnlyCollection<TElement>> Source, Func<TElement, bool> FilterPredicate) where TElement : IDocumentElement
        {
            return new ReadOnlyElementCollectionProxy<TElement>(new CompositeReadOnlyCollectionProxy<TElement>(Source), FilterPredicate);
        }

        #endregion
    }
}
