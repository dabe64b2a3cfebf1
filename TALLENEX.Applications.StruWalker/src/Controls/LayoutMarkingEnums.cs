namespace TALLENEX.Applications.StruWalker.Controls
{
    /// <summary>
    /// How much of a secondary part's outline is marked on a main part without holes, from the
    /// whole outline down to punch marks at its corners.
    /// </summary>
    public enum PROFILEMARKINGWITHOUTHOLES
    {
        Highest,
        High,
        Medium,
        Low,
        Lowest
    }

    /// <summary>
    /// The same levels for a main part that has holes.
    /// </summary>
    public enum PROFILEMARKINGWITHHOLES
    {
        Highest,
        High,
        Medium,
        Low,
        Lowest
    }

    /// <summary>
    /// Which part numbers are written on a main part.
    /// </summary>
    public enum NumbersOnMainPart
    {
        MainPartAndSecondaryPart,
        OnlySecondaryPartNumbers,
        AssemblyNumberAndSecondaryPart,
        OnlyMainPartNumber,
        OnlyAssemblyNumber
    }
}
