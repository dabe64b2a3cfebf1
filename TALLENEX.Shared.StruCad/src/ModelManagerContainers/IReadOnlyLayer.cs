using System;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.StruCad.ModelManagerContainers
{
    /// <summary>
    /// Represents a style for rendering and drawing CAD entities.
    /// </summary>
    public interface IReadOnlyLayer
    {
        /// <summary>
        /// The layer version.
        /// </summary>
        int Version { get; }

        /// <summary>
        /// The layer name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The layer colour.
        /// </summary>
        int Colour { get; }

        /// <summary>
        /// The layer visibility flag.
        /// </summary>
        bool Visible { get; }

        /// <summary>
        /// The layer style.
        /// </summary>
        LineProperty.Type Style { get; }

        /// <summary>
        /// The layer thickness property.
        /// </summary>
        int Thickness { get; }

        /// <summary>
        /// The layer frozen flag.
        /// </summary>
        bool Frozen { get; }

        /// <summary>
        /// Unsaved records have an ID of 0.
        /// </summary>
        int UniqueRecordID { get; }

        /// <summary>
        /// The database ID.
        /// </summary>
        int DatabaseID { get; set; }

        /// <summary>
        /// Flag to indicate if the object is deleted.
        /// </summary>
        bool Deleted { get; }

        /// <summary>
        /// Determines whether the specified <see cref="IReadOnlyLayer" /> is equal.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        bool IsEqual(IReadOnlyLayer other);

        /// <summary>
        /// Gets a value indicating whether the layer is an xref layer.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [xref layer]; otherwise, <c>false</c>.
        /// </value>
        bool XrefLayer { get; }

        /// <summary>
        /// Gets a value indicating whether this layer is new.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this layer is new; otherwise, <c>false</c>.
        /// </value>
        bool IsNew { get; }
    }
}
