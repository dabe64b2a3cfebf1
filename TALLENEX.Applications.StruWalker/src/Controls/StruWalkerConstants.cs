/*
 * Holds lookup tables, one per model property named by each field, each keyed by
 * StruWalkerModel.ModelSource and giving the attribute key string that source uses for that
 * property.
 */
using System.Collections.Generic;

namespace TALLENEX.Applications.StruWalker.Controls
{
    static class StruWalkerConstants
    {
        internal static class ModelSourceAttributeKeys
        {
            /// <summary>
            /// Each table starts empty here. Readonly fixes only the reference, so entries can
            /// still be added or replaced. An indexer lookup for a source with no entry throws
            /// KeyNotFoundException, while TryGetValue returns false.
            /// </summary>
            internal static readonly Dictionary<StruWalkerModel.ModelSource, string> UniqueIDAttributeKeys = new Dictionary<StruWalkerModel.ModelSource, string>();
            internal static readonly Dictionary<StruWalkerModel.ModelSource, string> MarkAttributeKeys = new Dictionary<StruWalkerModel.ModelSource, string>();
            internal static readonly Dictionary<StruWalkerModel.ModelSource, string> SectionSizeAttributeKeys = new Dictionary<StruWalkerModel.ModelSource, string>();
            internal static readonly Dictionary<StruWalkerModel.ModelSource, string> GradeAttributeKeys = new Dictionary<StruWalkerModel.ModelSource, string>();
            internal static readonly Dictionary<StruWalkerModel.ModelSource, string> LengthAttributeKeys = new Dictionary<StruWalkerModel.ModelSource, string>();
            internal static readonly Dictionary<StruWalkerModel.ModelSource, string> WidthAttributeKeys = new Dictionary<StruWalkerModel.ModelSource, string>();
            internal static readonly Dictionary<StruWalkerModel.ModelSource, string> HeightAttributeKeys = new Dictionary<StruWalkerModel.ModelSource, string>();
            internal static readonly Dictionary<StruWalkerModel.ModelSource, string> AreaAttributeKeys = new Dictionary<StruWalkerModel.ModelSource, string>();
            internal static readonly Dictionary<StruWalkerModel.ModelSource, string> VolumeAttributeKeys = new Dictionary<StruWalkerModel.ModelSource, string>();
            internal static readonly Dictionary<StruWalkerModel.ModelSource, string> WeightAttributeKeys = new Dictionary<StruWalkerModel.ModelSource, string>();
        }
    }
}
