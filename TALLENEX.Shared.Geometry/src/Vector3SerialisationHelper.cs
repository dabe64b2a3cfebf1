/*
 * Writes a Vector3 as three consecutive X, Y, Z values through BinaryWriter and reads it back
 * through BinaryReader, either as 8-byte doubles or as 4-byte singles; each reader must match the
 * writer that produced the stream.
 */
using System.IO;

namespace TALLENEX.Shared.Geometry
{
    /// <summary>
    /// Writes a vector as X, Y, Z, in doubles or singles, and reads it back in the same form.
    /// </summary>
    public static class Vector3SerialisationHelper
    {
        public static Vector3 ReadVector3Double(BinaryReader reader)
        {
            double x = reader.ReadDouble();
            double y = reader.ReadDouble();
            double z = reader.ReadDouble();
            return new Vector3(x, y, z);
        }

        public static Vector3 ReadVector3Single(BinaryReader reader)
        {
            float x = reader.ReadSingle();
            float y = reader.ReadSingle();
            float z = reader.ReadSingle();
            return new Vector3(x, y, z);
        }

        public static void WriteDouble(BinaryWriter writer, Vector3 vector)
        {
            writer.Write(vector.X);
            writer.Write(vector.Y);
            writer.Write(vector.Z);
        }

        /// <summary>
        /// Each component is cast to float, so precision beyond single is lost, and
        /// ReadVector3Single widens the values back to double without restoring it.
        /// </summary>
        public static void WriteSingle(BinaryWriter writer, Vector3 vector)
        {
            writer.Write((float)vector.X);
            writer.Write((float)vector.Y);
            writer.Write((float)vector.Z);
        }
    }
}
