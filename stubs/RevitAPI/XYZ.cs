// Stand-in for the Revit API's point/vector class Autodesk.Revit.DB.XYZ (RevitAPI.dll),
// which can't be had here: only the members that 010 calls.
using System;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        /// <summary>True when each coordinate differs from the other point's by no more than the tolerance.</summary>
        public bool IsAlmostEqualTo(XYZ source, double tolerance)
        {
            return Math.Abs(X - source.X) <= tolerance
                && Math.Abs(Y - source.Y) <= tolerance
                && Math.Abs(Z - source.Z) <= tolerance;
        }
    }
}
