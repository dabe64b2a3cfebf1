namespace TALLENEX.Shared.Geometry.SolidModel
{
    /// <summary>
    /// Interface class which is implemented by all solids.
    /// </summary>
    public interface ISolid
    {
        /// <summary>
        /// Returns the bounding box of the solid, transformed by the transform.
        /// </summary>
        /// <param name="transform">Transforms the point to model space.</param>
        Box GetBoundingBox(Matrix4 transform);
    }
}
