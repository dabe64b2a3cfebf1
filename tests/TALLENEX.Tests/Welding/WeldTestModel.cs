using System.IO;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;

namespace TALLENEX.Tests.Welding
{
    /// <summary>
    /// An assembly of a 400 x 200 x 10 main plate, centred on the x axis, with a 300 x 100 x
    /// 10 stiffener plate standing on it, whose long bottom edges run along y = -5 and y = 5 at
    /// z = 5.
    /// </summary>
    internal class WeldTestModel
    {
        public readonly StruWalkerModel Model = new StruWalkerModel();
        public readonly Assembly Assembly;
        public readonly Entity Plate;
        public readonly Entity Stiffener;

        /// <summary>
        /// The stiffener's bottom edge on the -y side: the line the plates meet along.
        /// </summary>
        public static readonly Segment3 SharedEdge = new Segment3(new Vector3(50, -5, 5), new Vector3(350, -5, 5));

        public WeldTestModel()
        {
            foreach (string key in new[] { "Part Number", "GUID", "ID", "Mark", "CamFile", "Assembly Number", "Main Part Number" })
            {
                Model.AddAttributeDefinition(key, key == "ID" ? typeof(int) : typeof(string));
            }
            Assembly = new Assembly(Model);
            Model.AddAssembly(Assembly);
            Assembly.SetAttribute("Assembly Number", "A1");
            Assembly.SetAttribute("Main Part Number", "P1");
            Assembly.SetAttribute("ID", 7);

            // The plate's own space is centred on its section, as an NC file's section is.
            Plate = AddBox(new Vector3(400, 200, 10), new Vector3(0, -100, -5), new CoordinateSystem(), "P1", 1);
            // The stiffener is a flat plate in its own space, stood up: its y runs up world z and
            // its thickness along world -y.
            Stiffener = AddBox(new Vector3(300, 100, 10), Vector3.Zero, new CoordinateSystem(Vector3.XAxis, Vector3.ZAxis, -1.0 * Vector3.YAxis, new Vector3(50, 5, 5)), "S1", 2);
        }

        private Entity AddBox(Vector3 size, Vector3 offset, CoordinateSystem placement, string partNumber, int id)
        {
            Face face;
            Construct.MakeRectangleFace(new Vector3(0.5 * size.X, 0.5 * size.Y, 0), size.X, size.Y, out face);
            BrepSolid solid;
            Sweep.SweepFace(face, new Vector3(0, 0, size.Z), out solid);
            solid.Transform(Matrix4.TranslationMatrix(offset));
            // Held unpacked, as an importer's solid is: what a caller extracts must be its own.
            var entity = new Entity(Model, new Body(Model, solid), placement);
            entity.SetAttribute("Part Number", partNumber);
            entity.SetAttribute("Mark", partNumber);
            entity.SetAttribute("GUID", entity.InstanceID);
            entity.SetAttribute("ID", id);
            Model.AddEntity(entity);
            Assembly.AddEntity(entity);
            return entity;
        }

        /// <summary>
        /// Gives the part NC data: the text is stored in the model's CAM files and named by the
        /// part's body.
        /// </summary>
        public void AttachNc(Entity part, string name, string nc)
        {
            string folder = Path.Combine(Path.GetTempPath(), "weldtests-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, name), nc);
            Model.CamFileContainer.AddCamFile(folder, name);
            part.Body.SetAttribute("CamFile", name);
        }

        public static string PlateNc(string piece, double length, double height, double thickness, string code = "B")
        {
            return string.Join("\n", new[]
            {
                "ST", "  ORD1", "  D1", "  1", "  " + piece, "  S355", "  1", "  PL", "  " + code,
                "  " + length, "  " + height, "  " + thickness, "  " + thickness, "  " + thickness, "  0", "  0", "  0", "  0", "  0", "  0", "  0",
                "AK",
                "  v 0.00 0.00 0.00", "  v " + length + " 0.00 0.00", "  v " + length + " " + height + " 0.00", "  v 0.00 " + height + " 0.00", "  v 0.00 0.00 0.00",
                "EN", ""
            });
        }
    }
}
