/*
 * Exercises the StruWalker document readers on a saved .bswx file, a shared-project folder and the
 * import filter form. Document builds one in-memory model holding a member and a bolt, each
 * carrying the user attribute EUA Finish. SavedDocument writes that model to a temp .bswx file,
 * which Import reads back through BswxImport, with an ImportSelectionResult applied when one is
 * given. The shared-project test writes the same document as a folder and opens master.asproj from
 * it. The filter test unticks a grid row in ModelImportFilterForm and then reads its
 * FilteredDocument.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using TALLENEX.Applications.StruWalker.Controls.Forms;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using Xunit;

namespace TALLENEX.Tests.Importers
{
    public class BswxImportTests
    {
        /// <summary>
        /// A document of one model: a member carrying a user attribute (EUA) and a bolt.
        /// </summary>
        static StruWalkerDocument Document()
        {
            StruWalkerModel model = new StruWalkerModel(StruWalkerModel.ModelSource.StruwalkerBswx);
            model.Name = "Frame";
            // Attributes are declared on the model before bodies and entities set them. BodyType
            // is what the filter test reads to tell the member from the bolt.
            model.AddAttributeDefinition("BodyType", typeof(Body.BodyType));
            model.AddAttributeDefinition("EUA Finish", typeof(string));
            foreach (Body.BodyType type in new[] { Body.BodyType.Member, Body.BodyType.Bolt })
            {
                // Each body gets its own one-triangle solid, so the two entities share no
                // geometry.
                FacetedSolid solid = new FacetedSolid(new List<Vector3> { Vector3.Zero, Vector3.XAxis, Vector3.YAxis }, new List<List<int>> { new List<int> { 0, 1, 2 } });
                Body body = new Body(model, solid);
                body.SetAttribute("BodyType", type);
                Entity entity = new Entity(model, body, Matrix4.Identity, Color.Gray);
                // The finish is set on the entity, not on the body, and that is where the
                // assertions look for it.
                entity.SetAttribute("EUA Finish", "Painted");
                model.AddEntity(entity);
            }
            StruWalkerDocument document = new StruWalkerDocument();
            document.AddModel(model);
            return document;
        }

        static string SavedDocument()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".bswx");
            Document().SerializeToFile(path, StruWalkerDocument.FileFormat.Default, null);
            return path;
        }

        static ImportResult Import(string path, ImportSelectionResult? selection)
        {
            BswxImport importer = new BswxImport(true);
            // The selection is a nullable value. Without one, the importer keeps its own default,
            // and the first test expects that default to keep both entities and their user
            // attribute.
            if (selection.HasValue)
            {
                importer.SelectionResult = selection.Value;
            }
            return ImportRunner.Run(importer, () => importer.AsynchronousReadBswxFile(path));
        }

        [Fact]
        public void SavedDocumentOpensWithItsEntitiesAndAttributes()
        {
            string path = SavedDocument();
            ImportResult result = Import(path, null);
            File.Delete(path);

            Assert.True(result.ImportToExistingDocument);
            StruWalkerModel model = Assert.Single(result.Document.Models);
            Assert.Equal("Frame", model.Name);
            Assert.Equal(2, model.Entities.Count);
            string finish;
            Assert.True(model.Entities[0].GetAttribute("EUA Finish", out finish));
            Assert.Equal("Painted", finish);
        }

        [Fact]
        public void SelectionDropsUnwantedPartsAndUserAttributesAndRecolours()
        {
            string path = SavedDocument();
            // Bolts and EUAs are excluded. With UseOptions on and UseLayerColor off, the test
            // expects members to take MemberColor.
            ImportSelectionResult selection = new ImportSelectionResult
            {
                ImportMembers = true,
                ImportBolts = false,
                ImportEUAs = false,
                ImportClashes = true,
                ImportGrids = true,
                ImportAnnotations = true,
                ImportFileAttachments = true,
                UseLayerColor = false,
                UseOptions = true,
                MemberColor = Color.Blue
            };
            ImportResult result = Import(path, selection);
            File.Delete(path);

            StruWalkerModel model = Assert.Single(result.Document.Models);
            // Only the member remains once bolts are excluded.
            Entity member = Assert.Single(model.Entities);
            // Colors are compared by ARGB because Color equality also compares names, so a named
            // color and the same value read back would not be equal.
            Assert.Equal(Color.Blue.ToArgb(), member.DisplayColor.ToArgb());
            string finish;
            Assert.False(member.GetAttribute("EUA Finish", out finish));
            // Excluding EUAs removes the attribute definition from the model as well as the
            // values.
            Assert.Null(model.GetAttributeDefinition("EUA Finish"));
        }

        [Fact]
        public void SharedProjectOpensWithItsModelsAndProject()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // Written as a binary folder. The test expects master.asproj inside it, which is the
            // file BIMSharedImport opens.
            Document().SerializeToFolder(folder, StruWalkerDocument.FileFormat.Binary, new AdditionalSerialisedData());
            BIMSharedImport importer = new BIMSharedImport(false);
            ImportResult result = ImportRunner.Run(importer, () => importer.AsynchronousReadBswxFile(Path.Combine(folder, "master.asproj")));

            StruWalkerModel model = Assert.Single(result.Document.Models);
            Assert.Equal(2, model.Entities.Count);
            // A shared project also sets the project object on the document.
            Assert.NotNull(result.Document.BIMShareProject);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void FilterFormDropsTheEntitiesUntickedInItsGrid()
        {
            StruWalkerDocument document = Document();
            using (ModelImportFilterForm form = new ModelImportFilterForm(document))
            {
                // Showing and pumping lets the form build its grid before the grid is searched
                // for.
                form.Show();
                Application.DoEvents();
                // The search goes through nested controls, since the grid need not be a direct
                // child of the form.
                UltraGrid grid = Descendants(form).OfType<UltraGrid>().First();
                // The rows list the entities in their model's order; the second is the bolt.
                grid.Rows[1].Cells[0].Value = false;

                // After the untick, FilteredDocument is expected to hold only the member.
                StruWalkerModel model = Assert.Single(form.FilteredDocument.Models);
                Body.BodyType type;
                Assert.True(Assert.Single(model.Entities).Body.GetAttribute("BodyType", out type));
                Assert.Equal(Body.BodyType.Member, type);
            }
        }

        static IEnumerable<Control> Descendants(Control control)
        {
            // Yields each child before that child's own descendants, a pre-order walk of the whole
            // tree. Because the walk is lazy, First stops as soon as a grid turns up.
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control grandChild in Descendants(child))
                {
                    yield return grandChild;
                }
            }
        }
    }
}
