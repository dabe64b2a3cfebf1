namespace TALLENEX.Applications.StruWalker
{
    /// <summary>
    /// The side of a weld leg, as seen on the mark face, that its diagram is drawn on.
    /// </summary>
    public enum DiagramSide
    {
        Unknown,
        Above,
        Below,
        Left,
        Right,
        Top = Above,
        Bot = Below
    }
}
