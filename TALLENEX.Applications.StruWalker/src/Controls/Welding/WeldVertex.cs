using TALLENEX.Shared.Geometry;

namespace TALLENEX.Applications.StruWalker.Controls.Welding
{
    /// <summary>
    /// A corner of a weld path. Legs that meet share their vertex.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Position}")]
    public class WeldVertex
    {
        public WeldVertex(Vector3 position)
        {
            Position = position;
        }

        public Vector3 Position { get; set; }
    }
}
