using System.IO;

namespace TALLENEX.Shared.Geometry
{
    /// <summary>
    /// Writes a matrix as 16 singles in column-major order and reads it back.
    /// </summary>
    public static class Matrix4SerialisationHelper
    {
        public static Matrix4 ReadMatrix4Single(BinaryReader reader)
        {
            double[] values = new double[16];
            for (int i = 0; i < 16; i++)
                values[i] = reader.ReadSingle();
            return new Matrix4(values);
        }

        public static void WriteSingle(BinaryWriter writer, Matrix4 matrix)
        {
            foreach (float value in matrix.ToFloatArray())
                writer.Write(value);
        }
    }
}
