using System.IO;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// A clash found by the program a model came from, at a point in model coordinates.
	/// </summary>
	public class StruWalkerClash
	{
		public enum ClashType
		{
			Hard,
			Soft,
			Member,
			FlyingFitting
		}

		public StruWalkerClash(ClashType type, Vector3 location)
		{
			Type = type;
			Location = location;
		}

		public ClashType Type { get; }

		public Vector3 Location { get; }

		internal void Serialize(BinaryWriter writer)
		{
			writer.Write((int)Type);
			Vector3SerialisationHelper.WriteDouble(writer, Location);
		}

		internal static StruWalkerClash Deserialize(BinaryReader reader)
		{
			ClashType type = (ClashType)reader.ReadInt32();
			return new StruWalkerClash(type, Vector3SerialisationHelper.ReadVector3Double(reader));
		}
	}
}
