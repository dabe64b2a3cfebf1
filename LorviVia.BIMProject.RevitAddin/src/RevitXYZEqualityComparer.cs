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
            // Points equal within the tolerance must share a hash code, so all points hash alike
            // and matching is left to Equals.
            return 0;
        }
    }
}
