namespace TALLENEX.Shared.StruCad.ModelManagerContainers
{
    /// <summary>
    /// Represents a 2D fill object.
    /// </summary>
    public interface IReadOnlyFill : IReadOnlyEntity
    {
        /// <summary>
        /// The fill start position.
        /// </summary>
        double[] FillStartPosition { get; }

        /// <summary>
        /// The fill end position.
        /// </summary>
        double[] FillEndPosition { get; }
    }
}
