using System;
using StruMacFile.Records;

namespace StruMacFile.Extensions
{
    public static class StruCntExtensions
    {
        /// <summary>
        /// Slope in radians of the haunch flange from the horizontal, under a beam sloped by
        /// beamangle degrees: the flange runs from the haunch depth below the beam at the support
        /// to the beam underside at the haunch length.
        /// </summary>
        public static double AngleH(this StruCntHaunchRec rec, double beamangle)
        {
            double b = beamangle * Math.PI / 180.0;
            double xl = Math.Abs(rec.Length * Math.Cos(b));
            if (xl <= 0)
                return 0;
            return Math.Atan((rec.Haunch.Profile.Depth + rec.Length * Math.Sin(b)) / xl);
        }
    }
}
