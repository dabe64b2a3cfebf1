/*
 * Area units, with metric squares at 0–1 and imperial squares at 2–3.
 */
namespace TALLENEX.Shared.Utility
{
    public enum UnitsOfArea { MillimetersSquared = 0, MetersSquared = 1, InchesSquared = 2, FeetSquared = 3 }
} // TALLENEX.Shared.Utility
