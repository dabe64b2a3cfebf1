/*
 * Delegate for a callback that receives the Camera when its animation completes.
 */
namespace TALLENEX.Shared.Graphics3D
{
    using TALLENEX.Shared.Geometry;
    using System.Windows.Forms;

    public delegate void CameraAnimationCompleteHandler(Camera camera);
}
