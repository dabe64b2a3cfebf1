/*
 * Units for lengths to the Nth power, metric at 0–1, imperial at 2–3.
 */
namespace TALLENEX.Shared.Utility
{
    public enum UnitsOfNthPower { MillimetersToPowerN = 0, MetersToPowerN = 1, InchesToPowerN = 2, FeetToPowerN = 3 }
} // TALLENEX.Shared.Utility
