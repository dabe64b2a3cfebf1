namespace TALLENEX.Shared.StruCad.ModelManagerContainers
{
    /// <summary>
    /// Represents an IReadOnlyGrid.
    /// </summary>
    public interface IReadOnlyGrid : IReadOnlyEntity
    {
        /// <summary>
        /// The grid label.
        /// </summary>
        string Name { get; }
    }
}
