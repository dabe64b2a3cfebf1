using System;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.StruCad.ModelManagerContainers
{
    /// <summary>
    /// Represents a CAD entity, eg: Member, Line, Arc, Text, Fill.
    /// </summary>
    public interface IReadOnlyEntity
    {
        /// <summary>
        /// The unique record ID which is not 0 for unsaved records.
        /// </summary>
        int UniqueRecordID { get; }

        /// <summary>
        /// The database ID which is 0 for unsaved records.
        /// </summary>
        int DatabaseID { get; set; }

        /// <summary>
        /// The entity type identifier.
        /// </summary>
        Entity.TypeIdentifier Type { get; }

        /// <summary>
        /// Flag to indicate if the object is deleted.
        /// </summary>
        bool Deleted { get; }

        /// <summary>
        /// The ID of the level this entity belongs to.
        /// </summary>
        int LayerIndex { get; }

        /// <summary>
        /// The database ID of the level this entity belongs to.
        /// </summary>
        int LayerDatabaseID { get; set; }

        /// <summary>
        /// The level this entity belongs to.
        /// </summary>
        IReadOnlyLayer LayerValue { get; }

        /// <summary>
        /// The entity colour identifier.
        /// </summary>
        int Colour { get; }

        /// <summary>
        /// The type of line style to be used when drawing the entity.
        /// </summary>
        LineProperty.Type LineStyle { get; }

        /// <summary>
        /// The thickness to use when drawing lines.
        /// </summary>
        int LineThickness { get; }

        /// <summary>
        /// The ID of the block this entity belongs to.
        /// </summary>
        int Block2D { get; }

        /// <summary>
        /// The block this entity belongs to.
        /// </summary>
        IReadOnlyBlock2D Block2DValue { get; }

        /// <summary>
        /// The start position of this entity.
        /// </summary>
        double[] StartPosition { get; }

        /// <summary>
        /// The end position of this entity.
        /// </summary>
        double[] EndPosition { get; }

        /// <summary>
        /// An attribute for rendering, eg, roof position.
        /// </summary>
        int Attribute { get; }

        /// <summary>
        /// Bit mask used to control which view the entity belongs.
        /// </summary>
        int View { get; }

        /// <summary>
        /// Version of this entity.
        /// </summary>
        int Version { get; }

        /// <summary>
        /// A number which isn't to be used as an index, but instead as a memory based identifier.
        /// </summary>
        int Family { get; }

        /// <summary>
        /// Flag to identify if the item is new, ie has not been saved to database.
        /// </summary>
        bool IsNew { get; }

        /// <summary>
        /// Flag for comparing items after saving.
        /// </summary>
        int ContentModified { get; set; }

        /// <summary>
        /// A link to the model object.
        /// </summary>
        ModelData ParentModel { get; set; }

        /// <summary>
        /// Flag to indicate if the type is supported.
        /// </summary>
        bool IsSupported { get; }

        /// <summary>
        /// Flag to determine if this entity is a member or curve.
        /// </summary>
        bool IsMemberOrCurve { get; }

        /// <summary>
        /// Determines whether the specified <see cref="IReadOnlyEntity" /> is equal.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        bool IsEqual(IReadOnlyEntity other);
    }
}
