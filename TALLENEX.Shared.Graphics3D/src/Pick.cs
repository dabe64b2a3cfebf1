/*
 * Delegate and enum types for picking: a callback that draws pickable content, a callback taking
 * PickResultEventArgs, and pick group ids.
 */
namespace TALLENEX.Shared.Graphics3D
{
    using TALLENEX.Shared.Geometry;
    using System.Drawing.Design;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    public delegate void PickDrawEventHandler();

    /// <summary>
    /// Explicit values start at 1, so 0 matches no named group.
    /// </summary>
    public enum PickGroup : uint
    {
        Model = 1,
        ViewCube = 2
    }

    public delegate void PickResultEventHandler(PickResultEventArgs eventArgs);
}
