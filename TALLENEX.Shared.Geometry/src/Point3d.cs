using System;

namespace TALLENEX.Shared.Geometry
{
    /// <summary>
    /// A 3D point, as Point2d measures against it.
    /// </summary>
    [Serializable()]
    public struct Point3d
    {
        public double X;
        public double Y;
        public double Z;
    }
}
