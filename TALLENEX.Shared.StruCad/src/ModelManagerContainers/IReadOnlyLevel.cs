namespace TALLENEX.Shared.StruCad.ModelManagerContainers
{
    /// <summary>
    /// Represents a level.
    /// </summary>
    public interface IReadOnlyLevel : IReadOnlyLayer
    {
        /// <summary>
        /// The elevation of the level.
        /// </summary>
        double Elevation { get; }

        /// <summary>
        /// Gets a value indicating whether the level is model or markers.
        /// </summary>
        /// <value>
        ///   <c>true</c> if model; otherwise, <c>false</c>.
        /// </value>
        bool Model { get; }
    }
}
