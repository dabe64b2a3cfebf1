/*
 * Selects the measurement system; Metric is 0, so it is this enum's default value.
 */
namespace TALLENEX.Shared.Utility
{
    public enum UnitsOfMeasurement { Metric = 0, Imperial = 1 }
} // TALLENEX.Shared.Utility
