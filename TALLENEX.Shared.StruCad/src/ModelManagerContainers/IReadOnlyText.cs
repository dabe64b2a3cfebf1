namespace TALLENEX.Shared.StruCad.ModelManagerContainers
{
    /// <summary>
    /// Represents a piece of text.
    /// </summary>
    public interface IReadOnlyText : IReadOnlyEntity
    {
        /// <summary>
        /// The text.
        /// </summary>
        string TextContent { get; }

        /// <summary>
        /// The length of the text.
        /// </summary>
        int TextLength { get; }

        /// <summary>
        /// The position of the start corner.
        /// </summary>
        double[] TextStartPosition { get; }

        /// <summary>
        /// The position of the end corner.
        /// </summary>
        double[] TextEndPosition { get; }

        /// <summary>
        /// The name of the font.
        /// </summary>
        string FontName { get; }

        /// <summary>
        /// The style of the font.
        /// </summary>
        int FontStyle { get; }

        /// <summary>
        /// The alignment of the text.
        /// </summary>
        int Alignment { get; }

        /// <summary>
        /// The font size.
        /// </summary>
        float FontSize { get; }

        /// <summary>
        /// A number that identifies a char set for the font.
        /// </summary>
        int CodePage { get; }

        /// <summary>
        /// A number that identifies the type of font (serif, sans serif etc).
        /// </summary>
        int FontFamily { get; }
    }
}
