/*
 * Builds an assembly out of documents, parts and surface bodies from the Inventor namespace. It
 * activates the add-in server against that assembly and presses its one Export button with the
 * save dialog answered. It then deserializes the written file and checks its single model. The
 * cases cover colours and attributes on plain parts, a BOUGHT-OUT assembly that becomes one merged
 * entity, a part whose body can't be read, and a sub-assembly marked NO that stays an assembly.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Inventor;
using LorviVia.BIMReview.Inventor2014Addin;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Shared.Utility;
using Xunit;

namespace TALLENEX.Tests.InventorAddin
{
    /// <summary>
    /// The add-in on the Inventor stand-in: the host activates it, the Export button is pressed,
    /// the save dialog is answered with a file name, and the written model is opened by the program.
    /// </summary>
    public class InventorExportTests
    {
        [Fact]
        public void ExportWritesPartsWithColoursAndAttributesAndBoughtOutAssemblyAsOnePart()
        {
            var booth = new AssemblyDocument("Booth.iam");
            var plate = Part("Plate.ipt", Box(200, 100, 2), "PL-1");
            plate.PropertySets[0].Add(new Property("Mass", 2500.0));
            // RenderStyle opacities 1.0 and 0.5 become colour alpha values 255 and 127, as checked
            // below.
            booth.ComponentDefinition.Occurrences.Add(plate, Translation(0, 0, 0)).RenderStyle = new RenderStyle(200, 30, 30, 1.0);
            booth.ComponentDefinition.Occurrences.Add(Part("Post.ipt", Box(10, 10, 150), "PO-1"), Translation(50, 20, 2)).RenderStyle = new RenderStyle(30, 30, 200, 0.5);
            var counter = new AssemblyDocument("Counter.iam");
            // The BOUGHT-OUT value YES is what turns the counter's two parts into one entity
            // carrying the counter's properties.
            counter.PropertySets.Add(new PropertySet { new Property("BOUGHT-OUT", "YES"), new Property("Vendor", "Stands Ltd") });
            counter.ComponentDefinition.Occurrences.Add(Part("Top.ipt", Box(80, 40, 3), "CT-1"), Translation(0, 0, 90));
            counter.ComponentDefinition.Occurrences.Add(Part("Base.ipt", Box(80, 40, 90), "CB-1"), Translation(0, 0, 0));
            booth.ComponentDefinition.Occurrences.Add(counter, Translation(100, 50, 2)).RenderStyle = new RenderStyle(30, 160, 30, 1.0);

            StruWalkerModel model = ExportAndOpen(booth);

            Assert.Equal("Booth", model.Name);
            // The bought-out counter leaves no assembly, so there are three entities: the plate,
            // the post and the merged counter.
            Assert.Empty(model.Assemblies);
            Assert.Equal(3, model.Entities.Count);

            Entity plateEntity = EntityWith(model, "Part Number", "PL-1");
            Assert.Equal(Color.FromArgb(255, 200, 30, 30), plateEntity.InitialColor);
            // The Length parameter 200 is in centimetres, so it reads as 2000 mm. The Mass
            // property 2500 comes back as 2.5 kg, a factor of 1000.
            Assert.Equal(2000.0, ((Length)plateEntity.Attributes[model.GetAttributeDefinition("Length")]).Millimeters);
            Assert.Equal(2.5, ((Mass)plateEntity.Attributes[model.GetAttributeDefinition("Mass")]).Kilograms, 6);

            Entity postEntity = EntityWith(model, "Part Number", "PO-1");
            Assert.Equal(Color.FromArgb(127, 30, 30, 200), postEntity.InitialColor);
            Assert.Equal(new Vector3(50, 20, 2), postEntity.EntityTransform.Translation);

            // The two boxes of the bought-out counter are one entity, placed where the counter puts them.
            Entity counterEntity = EntityWith(model, "Vendor", "Stands Ltd");
            Assert.Equal(Color.FromArgb(255, 30, 160, 30), counterEntity.InitialColor);
            Assert.Equal("YES", counterEntity.Attributes[model.GetAttributeDefinition("BOUGHT-OUT")]);
            var counterSolid = (FacetedSolid)counterEntity.Body.SourceSolid;
            // Two boxes of eight corners give 16 vertices. The top box's lower corners at z=90
            // coincide with the base's upper corners but stay separate.
            Assert.Equal(16, counterSolid.Vertices.Count);
            // 93 is the top box's height of 3 lifted by 90 inside the counter. The counter's own
            // offset of 2 in the booth is not in the vertices.
            Assert.Equal(90 + 3, counterSolid.Vertices.Max(vertex => vertex.Z), 6);
        }

        [Fact]
        public void PartWhoseBodyCannotBeReadIsSkipped()
        {
            var assembly = new AssemblyDocument("Frame.iam");
            // The body built with this error code is the one the export can't read, so only the
            // beam's part number is expected back.
            assembly.ComponentDefinition.Occurrences.Add(Part("Broken.ipt", new SurfaceBody(unchecked((int)0x80004005)), "BR-1"), Translation(0, 0, 0));
            assembly.ComponentDefinition.Occurrences.Add(Part("Beam.ipt", Box(300, 10, 20), "BE-1"), Translation(0, 0, 0));

            StruWalkerModel model = ExportAndOpen(assembly);

            Assert.Equal("BE-1", model.Entities.Single().Attributes[model.GetAttributeDefinition("Part Number")]);
        }

        [Fact]
        public void SubAssemblyThatIsNotBoughtOutBecomesAnAssemblyOfItsParts()
        {
            var assembly = new AssemblyDocument("Frame.iam");
            var truss = new AssemblyDocument("Truss.iam");
            truss.PropertySets.Add(new PropertySet { new Property("BOUGHT-OUT", "NO") });
            truss.ComponentDefinition.Occurrences.Add(Part("Chord.ipt", Box(300, 10, 20), "CH-1"), Translation(0, 0, 0));
            truss.ComponentDefinition.Occurrences.Add(Part("Strut.ipt", Box(10, 10, 100), "ST-1"), Translation(100, 0, 20));
            assembly.ComponentDefinition.Occurrences.Add(truss, Translation(0, 0, 0));

            StruWalkerModel model = ExportAndOpen(assembly);

            Assert.Equal("NO", model.Assemblies.Single().Attributes[model.GetAttributeDefinition("BOUGHT-OUT")]);
            // Part numbers are sorted before comparing, so the order in which entities are written
            // doesn't matter.
            Assert.Equal(new[] { "CH-1", "ST-1" }, model.Entities.Select(entity => (string)entity.Attributes[model.GetAttributeDefinition("Part Number")]).OrderBy(number => number));
        }

        /// <summary>Does what the host and the user do: activate the add-in, press Export, answer the save dialog; then opens the file.</summary>
        private static StruWalkerModel ExportAndOpen(Document activeDocument)
        {
            // A GUID in the name keeps runs apart; DeserializeFromFile reads the .bswx file.
            string fileName = Path.Combine(Path.GetTempPath(), "InventorExport" + Guid.NewGuid().ToString("N") + ".bswx");
            var application = new Inventor.Application { ActiveDocument = activeDocument };
            new BIMReviewAddInServer().Activate(new ApplicationAddInSite(application), true);
            // Single fails the test unless the add-in put exactly one command control on the
            // Assembly ribbon's add-ins tab.
            ButtonDefinition exportButton = application.UserInterfaceManager.Ribbons["Assembly"].RibbonTabs["id_AddInsTab"]
                .RibbonPanels.SelectMany(panel => panel.CommandControls).Single();

            // The save-dialog answer is in place before Execute runs and is disposed once the
            // command returns.
            using (var answers = new DialogAnswers(DialogAnswers.FileName(fileName)))
            {
                exportButton.Execute();
            }

            try
            {
                // The finally block deletes the file even when reading it or Single fails.
                return StruWalkerDocument.DeserializeFromFile(fileName, null).Models.Single();
            }
            finally
            {
                System.IO.File.Delete(fileName);
            }
        }

        private static Entity EntityWith(StruWalkerModel model, string key, string value)
        {
            // TryGetValue with a default of null makes entities without the key compare unequal,
            // and Single then demands exactly one match.
            return model.Entities.Single(entity => value.Equals(entity.Attributes.TryGetValue<object>(model.GetAttributeDefinition(key), null)));
        }

        /// <summary>A part, sizes in centimetres, with a part number and its Length parameter.</summary>
        private static PartDocument Part(string name, SurfaceBody body, string partNumber)
        {
            var part = new PartDocument(name);
            part.ComponentDefinition.Parameters.Add("Length", 200.0);
            part.PropertySets.Add(new PropertySet { new Property("Part Number", partNumber) });
            part.ComponentDefinition.SurfaceBodies.Add(body);
            return part;
        }

        /// <summary>The twelve triangles of a box from the origin, with 1-based indices as the host gives them.</summary>
        private static SurfaceBody Box(double x, double y, double z)
        {
            // Eight corners, three coordinates each.
            var coordinates = new double[24];
            for (int corner = 0; corner < 8; corner++)
            {
                // Bits 0, 1 and 2 of the corner number choose 0 or the full size along x, y and z.
                // For example, corner 5 (binary 101) is (x, 0, z).
                coordinates[corner * 3] = (corner & 1) * x;
                coordinates[corner * 3 + 1] = (corner >> 1 & 1) * y;
                coordinates[corner * 3 + 2] = (corner >> 2 & 1) * z;
            }
            // 36 indices make twelve triangles, two per side. Index 1 is corner 0, so index k
            // refers to corner k − 1.
            int[] indices = { 1, 3, 4, 1, 4, 2, 5, 6, 8, 5, 8, 7, 1, 2, 6, 1, 6, 5, 3, 7, 8, 3, 8, 4, 1, 5, 7, 1, 7, 3, 2, 4, 8, 2, 8, 6 };
            return new SurfaceBody(0.01, coordinates, new double[24], indices);
        }

        private static Matrix Translation(double x, double y, double z)
        {
            // A row-major 4×4 matrix with the offset in the last entry of each of the first three
            // rows.
            return new Matrix(new double[] { 1, 0, 0, x, 0, 1, 0, y, 0, 0, 1, z, 0, 0, 0, 1 });
        }
    }
}
