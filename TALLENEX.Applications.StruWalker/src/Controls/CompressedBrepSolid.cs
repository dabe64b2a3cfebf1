using System.IO;
using System.IO.Compression;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;

namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// A boundary representation solid held packed: written in the solid model format of a
	/// document file version and deflated. It is unpacked on demand with the same version.
	/// </summary>
	public class CompressedBrepSolid : ISolid
	{
		private byte[] mData;

		/// <summary>
		/// The solid's own bounding box, so boxes can be given without unpacking.
		/// </summary>
		private Box mBoundingBox;

		public CompressedBrepSolid(BrepSolid solid, byte fileVersion)
		{
			mBoundingBox = solid.GetBoundingBox();
			using (MemoryStream packed = new MemoryStream())
			{
				using (MemoryStream serialized = new SolidModelSerializer().SerializeBrepSolid(solid, fileVersion))
				using (DeflateStream deflate = new DeflateStream(packed, CompressionMode.Compress, true))
				{
					serialized.CopyTo(deflate);
				}
				mData = packed.ToArray();
			}
		}

		internal CompressedBrepSolid(byte[] data, Box boundingBox)
		{
			mData = data;
			mBoundingBox = boundingBox;
		}

		internal byte[] Data => mData;

		internal Box BoundingBox => mBoundingBox;

		public BrepSolid ExtractBrepSolid(byte fileVersion)
		{
			MemoryStream serialized = new MemoryStream();
			using (DeflateStream inflate = new DeflateStream(new MemoryStream(mData), CompressionMode.Decompress))
			{
				inflate.CopyTo(serialized);
			}
			serialized.Position = 0;
			BrepSolid solid = new BrepSolid();
			new SolidModelSerializer().DeserializeBrepSolid(serialized, solid, fileVersion);
			return solid;
		}

		/// <summary>
		/// The stored box carried through the transform: it holds the solid, though a rotated box
		/// may be larger than the solid's own.
		/// </summary>
		public Box GetBoundingBox(Matrix4 transform)
		{
			return mBoundingBox.GetTransformedBox(transform);
		}
	}
}
