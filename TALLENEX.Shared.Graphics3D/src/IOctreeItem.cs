/*
 * Item that can be stored in an octree: it exposes its bounding Box and a settable integer
 * counter.
 */
namespace TALLENEX.Shared.Graphics3D
{
    public interface IOctreeItem
    {
        Geometry.Box BoundingBox { get; }
        int OctreeCounter { get; set; }
    }
}
