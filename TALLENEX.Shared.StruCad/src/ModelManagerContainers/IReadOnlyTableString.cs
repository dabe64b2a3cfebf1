namespace TALLENEX.Shared.StruCad.ModelManagerContainers
{
    /// <summary>
    /// Represents a lookup table string or title.
    /// </summary>
    public interface IReadOnlyTableString
    {
        /// <summary>
        /// The character array.
        /// </summary>
        string Text { get; }

        /// <summary>
        /// The database ID.
        /// </summary>
        int DatabaseID { get; set; }
    }
}
