using System.IO;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;

namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// Writes and reads the clip planes kept in documents and viewpoints: rotation, origin and
	/// whether the plane clips.
	/// </summary>
	internal static class ClipPlaneSerialisation
	{
		public static void Serialize(this ClipPlane clipPlane, BinaryWriter writer)
		{
			clipPlane.Rotation.Serialize(writer);
			Vector3SerialisationHelper.WriteDouble(writer, clipPlane.Origin);
			writer.Write(clipPlane.Enabled);
		}

		public static void Deserialize(this ClipPlane clipPlane, BinaryReader reader)
		{
			Quaternion rotation = Quaternion.Identity;
			rotation.Deserialize(reader);
			clipPlane.Rotation = rotation;
			clipPlane.Origin = Vector3SerialisationHelper.ReadVector3Double(reader);
			clipPlane.Enabled = reader.ReadBoolean();
		}
	}
}
