namespace TALLENEX.Shared.Geometry
{
    /// <summary>
    /// Precisions of model positions, as numbers of decimal places.
    /// </summary>
    public static class Tolerance
    {
        public const int ModelPosition = 6;
        public const int ModelPositionCoarse = 3;
    }
}
