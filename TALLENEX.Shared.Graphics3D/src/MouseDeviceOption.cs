/*
 * Holds a nested enum for rotation-centre visibility: always, on motion, or hidden.
 */
namespace TALLENEX.Shared.Graphics3D {
   public class MouseDeviceOption {
      public MouseDeviceOption() {
      }

      public enum RotationCentreVisible {
         AlwaysShow,
         ShowOnMotion,
         Hide
      }
   }
}
