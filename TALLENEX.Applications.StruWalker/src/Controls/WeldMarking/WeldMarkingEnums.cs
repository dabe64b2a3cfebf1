namespace TALLENEX.Applications.StruWalker.Controls.WeldMarking
{
    /// <summary>Which side of the reference line a path's symbol is drawn on.</summary>
    public enum PathSide
    {
        Above,
        Below
    }

    /// <summary>The way text and symbols run along the reference line.</summary>
    public enum XDirection
    {
        Left,
        Right
    }

    /// <summary>Where the diagram stands relative to the arrow tip.</summary>
    public enum LeaderPointPlacement
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }

    /// <summary>Whether a diagram is laid along the length of the piece or across it.</summary>
    public enum WeldOrientation
    {
        Horizontal,
        Vertical
    }

    /// <summary>The NC block that weld and layout marks are written to.</summary>
    public enum DstvScribeBlockEnum
    {
        SI,
        PU,
        KO
    }

    /// <summary>The NC block that layout text is written to.</summary>
    public enum DstvTextBlockEnum
    {
        SI,
        KO
    }

    /// <summary>How far layout marks reach past a secondary part's outline.</summary>
    public enum ExtendedMarksOptionsEnum
    {
        None,
        Extended
    }

    /// <summary>Which welds of a kind are left unmarked.</summary>
    public enum ExcludeAll
    {
        None,
        SiteWelds,
        ShopWelds
    }

    /// <summary>Whether the listed weld sizes are left out, or are the only ones marked.</summary>
    public enum ExcludeFilterType
    {
        Exclude,
        IncludeOnly
    }
}
