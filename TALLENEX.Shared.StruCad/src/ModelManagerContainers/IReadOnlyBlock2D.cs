namespace TALLENEX.Shared.StruCad.ModelManagerContainers
{
    /// <summary>
    /// Represents a 2D block.
    /// </summary>
    public interface IReadOnlyBlock2D : IReadOnlyEntity
    {
        /// <summary>
        /// Pointer to the block block definition.
        /// </summary>
        int BlockPtr { get; }

        /// <summary>
        /// Rotation of the block reference.
        /// </summary>
        double Rotation { get; }

        /// <summary>
        /// Name of the block.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Count of blocks entity for this block.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Origin of this block reference.
        /// </summary>
        double[] Origin { get; }
    }
}
