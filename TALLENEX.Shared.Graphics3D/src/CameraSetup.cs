/*
 * Holds a camera's target point, rotation, scale and field of view as a value type, and writes it
 * to or reads it from a binary stream in one fixed order.
 */
using System;
using System.IO;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Graphics3D
{
    [Serializable]
    public struct CameraSetup
    {
        public Vector3 Target;
        public Quaternion Rotation;
        public double Scale;
        public double Fov;
        public CameraSetup Clone()
        {
            return new CameraSetup { Target = Target, Rotation = Rotation, Scale = Scale, Fov = Fov };
        }
        /// <summary>
        /// Reads fields in the same order Serialize writes them: target, rotation, scale, then
        /// field of view. Changing the order on one side alone breaks streams written by the other.
        /// </summary>
        public void Deserialize(
             BinaryReader reader)
        {
            Target = Vector3SerialisationHelper.ReadVector3Double(reader);

            Rotation.Deserialize(reader);

            Scale = reader.ReadDouble();
            Fov = reader.ReadDouble();
        }
        public void Serialize(
          BinaryWriter writer)
        {
            Vector3SerialisationHelper.WriteDouble(writer, Target);
            Rotation.Serialize(writer);
            writer.Write(Scale);
            writer.Write(Fov);
        }
    }
}
