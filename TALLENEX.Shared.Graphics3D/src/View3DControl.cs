/*
 * Delegates for the draw, idle, shadow-draw and timed update events of View3DControl, plus enums
 * that choose the render API and the stencil shadow method.
 */
namespace TALLENEX.Shared.Graphics3D
{
    using TALLENEX.Shared.Geometry;
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Draw and idle handlers each return a result value of a type nested in View3DControl.
    /// </summary>
    public delegate View3DControl.DrawResult DrawEventHandler(View3DControl view3DControl);

    public delegate View3DControl.IdleResult IdleEventHandler(View3DControl view3DControl);

    public delegate void ShadowDrawEventHandler(View3DControl view3DControl, Camera shadowCam);

    public delegate void UpdateEventHandler(object sender, TimeSpan elapsedTime);

    public enum RenderAPI
    {
        OpenGL,
        DirectX
    }

    public enum StencilShadowMethod
    {
        DepthPass,
        DepthFail
    }
}
