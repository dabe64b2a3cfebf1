namespace TALLENEX.Shared.Clash
{
    /// <summary>
    /// What a mark on a face that others must keep clear of stands for.
    /// </summary>
    public enum ClashFeatureType
    {
        WeldLeg,
        WeldDiagram
    }
}
