/*
 * Mass units, with metric members at 0–1 and imperial ones at 2–4.
 */
namespace TALLENEX.Shared.Utility
{
    public enum UnitsOfMass { Kilograms = 0, MetricTons = 1, Pounds = 2, ShortTons = 3, LongTons = 4 }
} // TALLENEX.Shared.Utility
