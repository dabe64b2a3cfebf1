/*
 * Inch display choices are fraction, decimal or either, valued 0 through 2.
 */
namespace TALLENEX.Shared.Utility
{
    public enum InchDisplayStyle { Fraction = 0, Decimal = 1, FractionOrDecimal = 2 }
} // namespace TALLENEX.Shared.Utility
