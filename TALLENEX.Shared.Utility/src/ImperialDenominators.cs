/*
 * Each member's value equals its denominator, doubling from 2 up to 64.
 */
namespace TALLENEX.Shared.Utility
{
    public enum ImperialDenominators { Second = 2, Fourth = 4, Eigth = 8, Sixteenth = 16, ThirtySecond = 32, SixtyFourth = 64 }
}
