/*
 * Volume units, with cubic millimetres and metres at 0–1 and cubic inches and feet at 2–3.
 */
namespace TALLENEX.Shared.Utility
{
    public enum UnitsOfVolume { MillimetersCubed = 0, MetersCubed = 1, InchesCubed = 2, FeetCubed = 3 }
} // TALLENEX.Shared.Utility
