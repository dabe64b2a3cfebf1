/*
 * Writes a view point to a binary stream and reads it back, then checks that applying it restores
 * the camera, the hidden entities and each entity's transparency.
 */
using System.IO;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Applications.StruWalker.Controls.ViewPoints;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;
using Xunit;

namespace TALLENEX.Tests.Tools
{
	public class ViewPointTests
	{
		[Fact]
		public void AViewPointRestoresItsCameraHiddenPartsAndTransparency()
		{
			SmallModel small = new SmallModel();
			Entity column = small.AddBox("C1", Vector3.Zero, 200, 200, 3000);
			Entity beam = small.AddBox("B1", new Vector3(0, 0, 3000), 6000, 200, 400);
			beam.Transparency = 80;

			CameraSetup camera = new CameraSetup { Target = new Vector3(1, 2, 3), Rotation = Quaternion.Identity, Scale = 2.5, Fov = 45 };
			ViewPoint saved = new ViewPoint { Name = "North", Viewpoint = camera };
			saved.HiddenEntities.Add(column);
			// Records the beam's transparency of 80 into the view point before it is serialized.
			saved.SetEntityVisualSettings(small.Document);

			MemoryStream stream = new MemoryStream();
			saved.Serialize(new BinaryWriter(stream), small.Document.DocumentFileVersion);
			// Rewinds the stream so the reader starts at the first byte written.
			stream.Position = 0;
			ViewPoint read = new ViewPoint();
			read.Deserialize(new BinaryReader(stream), small.Document);

			// Changing the beam after the read shows that applying the view point restores the 80
			// it recorded.
			beam.Transparency = 255;
			read.ApplyEntityVisualSettings(small.Document);

			Assert.Equal("North", read.Name);
			Assert.Equal(new Vector3(1, 2, 3), read.Viewpoint.Value.Target);
			Assert.Equal(2.5, read.Viewpoint.Value.Scale);
			Assert.Same(column, Assert.Single(read.HiddenEntities));
			Assert.Equal(80, beam.Transparency);
		}
	}
}
