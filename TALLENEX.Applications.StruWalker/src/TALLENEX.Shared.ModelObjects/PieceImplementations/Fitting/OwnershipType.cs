namespace TALLENEX.Shared.ModelObjects.PieceImplementations.Fitting
{
    /// <summary>
    /// Who a fitting belongs to: the fabricator's own part, one attached in the shop, or one
    /// supplied from outside. Stored on bodies as the "Ownership" attribute.
    /// </summary>
    public enum OwnershipType
    {
        Fabricator,
        Shop,
        Attached,
        External
    }
}
