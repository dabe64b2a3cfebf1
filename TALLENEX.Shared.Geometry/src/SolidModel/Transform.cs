namespace TALLENEX.Shared.Geometry.SolidModel
{
    /// <summary>
    /// Helpers that apply coordinate system changes to topology.
    /// </summary>
    public static class Transform
    {
        /// <summary>
        /// Maps a face from local to global coordinates in place. Only each coedge's start vertex
        /// is moved, so in a closed loop every vertex is moved once as the start of its successor.
        /// A vertex shared by several coedges is transformed more than once.
        /// </summary>
        public static void LocalToGlobal(Face face, CoordinateSystem coords)
        {
            // Transform the surface.
            face.Surface.TransformLocalToGlobal(coords);

            // Transform the curves and stand-alone points of the trim loops
            foreach (Loop loop in face.LoopList)
            {
                foreach (Coedge coedge in loop.CoedgeList)
                {
                    coedge.Edge.Curve.TransformLocalToGlobal(coords);
                    coedge.StartVertex.TransformLocalToGlobal(coords);
                }
            }
        }
    }
}
