using System.Collections.Generic;
using System.Drawing;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;

namespace TALLENEX.Tests.Tools
{
	/// <summary>
	/// A document with one model whose entities are boxes placed where a test wants them.
	/// </summary>
	internal class SmallModel
	{
		public SmallModel()
		{
			Document = new StruWalkerDocument();
			Model = new StruWalkerModel(StruWalkerModel.ModelSource.StruwalkerBswx) { Name = "Small" };
			Model.AddAttributeDefinition("Mark", typeof(string));
			Document.AddModel(Model);
		}

		public StruWalkerDocument Document { get; }

		public StruWalkerModel Model { get; }

		public static FacetedSolid Cuboid(double x, double y, double z)
		{
			List<Vector3> vertices = new List<Vector3>
			{
				new Vector3(0, 0, 0), new Vector3(x, 0, 0), new Vector3(x, y, 0), new Vector3(0, y, 0),
				new Vector3(0, 0, z), new Vector3(x, 0, z), new Vector3(x, y, z), new Vector3(0, y, z)
			};
			List<List<int>> faces = new List<List<int>>
			{
				new List<int> { 0, 3, 2, 1 }, new List<int> { 4, 5, 6, 7 }, new List<int> { 0, 1, 5, 4 },
				new List<int> { 1, 2, 6, 5 }, new List<int> { 2, 3, 7, 6 }, new List<int> { 3, 0, 4, 7 }
			};
			return new FacetedSolid(vertices, faces);
		}

		/// <summary>
		/// Adds a box of the given size with its corner at the given point.
		/// </summary>
		public Entity AddBox(string mark, Vector3 corner, double x, double y, double z)
		{
			Body body = new Body(Model, Cuboid(x, y, z).ConvertToBrepSolid(FacetedSolid.StitchAction.NoStitch), true);
			Entity entity = new Entity(Model, body, Matrix4.TranslationMatrix(corner), Color.Cyan);
			entity.SetAttribute("Mark", mark);
			Model.AddEntity(entity);
			return entity;
		}
	}
}
