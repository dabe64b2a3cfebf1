/*
 * Describes a circular arc by its centre, plane normal and radius, bounded by two integer edge
 * indices.
 */
namespace TALLENEX.Shared.Graphics3D
{
    using TALLENEX.Shared.Geometry;
    using System.Runtime.CompilerServices;

    public struct ArcEdge
    {
        public Vector3 Centre;
        public Vector3 Normal;
        public double Radius;
        public int StartEdge;
        public int EndEdge;
    }
}
