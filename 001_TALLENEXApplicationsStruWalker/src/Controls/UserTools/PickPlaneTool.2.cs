using System.Windows.Forms;

using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Applications.StruWalker.Controls.UserTools
{
    /// <summary>
    /// Raised when the user picks a plane in the view.
    /// </summary>
    internal delegate void PlanePickedCallback(object sender, PickPlaneEventArgs e);
}
