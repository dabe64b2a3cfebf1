/*
 * Contract for a 3D mouse-style input device that drives a View3DControl: flags gate rotation,
 * translation and horizon locking, others choose the rotation centre and its visibility, plus a
 * speed and a popup menu event.
 */
namespace TALLENEX.Shared.Graphics3D
{
    using System;
    using System.Windows.Forms;

    public interface IMouseDevice3d
    {
        bool AllowRotation { get; set; }
        bool AllowTranslation { get; set; }
        /// <summary>
        /// Write-only, so implementers receive the control but callers cannot read it back.
        /// </summary>
        View3DControl Control { set; }
        bool LockHorizon { get; set; }
        bool RotationCentreAuto { get; set; }
        bool RotationCentreSelected { get; set; }
        MouseDeviceOption.RotationCentreVisible RotationCentreVisible { get; set; }
        int Speed { get; set; }
        event EventHandler PopupMenuEvent;
    }
}
