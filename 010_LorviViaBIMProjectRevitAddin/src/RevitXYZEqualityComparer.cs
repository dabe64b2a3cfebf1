using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace LorviVia.BIMProject.RevitAddin
{
    internal sealed class RevitXYZEqualityComparer : IEqualityComparer<XYZ>
    {
        public bool Equals(XYZ x, XYZ y)
        {
            // A 1E-12 tolerance lets points differing only by floating-point rounding count as the
            // same point.
            return x.IsAlmostEqualTo(y, 1E-12);
        }

        public int GetHashCode(XYZ obj)
        {
            return $"({obj.X},{obj.Y},{obj.Z})".GetHashCode();
        }
    }
}
