using System;

namespace TALLENEX.Shared.Geometry
{
    public static class MathHelper
    {
        /// <summary>
        /// True when the values differ by no more than the tolerance.
        /// </summary>
        public static bool ToleranceEqual(double value1, double value2, double tolerance)
        {
            return Math.Abs(value1 - value2) <= tolerance;
        }

        public static double Clamp(double value, double min, double max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        public static void Swap<T>(ref T value1, ref T value2)
        {
            T temp = value1;
            value1 = value2;
            value2 = temp;
        }
    }
}
