/*
 * Read-only unit settings: the measurement system, the inch display style, an imperial precision
 * integer, and units for mass, area, volume and Nth powers.
 */
namespace TALLENEX.Shared.Utility
{
    public interface IUnitsProvider
    {
        UnitsOfMeasurement Units { get; }
        UnitsOfMass UnitsOfMass { get; }
        int ImperialPrecision { get; }
        UnitsOfArea UnitsOfArea { get; }
        UnitsOfVolume UnitsOfVolume { get; }
        UnitsOfNthPower UnitsOfNthPower { get; }
        InchDisplayStyle InchesDisplayStyle { get; }
    }
} // TALLENEX.Shared.Utility
