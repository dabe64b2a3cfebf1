using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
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
		/// Opens the document, saved as .bswx in the folder, in a viewer control on the form.
		/// </summary>
		public StruWalkerControl Open(Form form, string folder)
		{
			string file = Path.Combine(folder, "small.bswx");
			Document.SerializeToFile(file, StruWalkerDocument.FileFormat.Default, new AdditionalSerialisedData());
			StruWalkerControl control = new StruWalkerControl();
			control.Dock = DockStyle.Fill;
			form.ClientSize = new Size(320, 240);
			form.Controls.Add(control);
			form.Show();
			control.CreateView3DControl();
			control.LoadDocumentFromFile(file, false, true, false);
			Application.DoEvents();
			return control;
		}

		/// <summary>
		/// The entity of the given mark among those a control shows.
		/// </summary>
		public static Entity Find(StruWalkerControl control, string mark)
		{
			return control.GetAllEntities().Single(entity => entity.Attributes.GetAttributeValue<string>("Mark") == mark);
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
