using System;

namespace BIMConnect
{
    /// <summary>
    /// Factors between the angle units.
    /// </summary>
    public static class MathExtensions
    {
        public const double DEGREES_TO_RADIANS = Math.PI / 180.0;
        public const double RADIANS_TO_DEGREES = 180.0 / Math.PI;
    }
}
