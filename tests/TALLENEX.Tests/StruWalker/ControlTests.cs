/*
 * Tests StruWalkerControl commands on a small frame. OpenFrame builds three marked cubes, C1, C2
 * and B1, groups C1 and B1 as assembly A1, saves the model as .bswx and loads it into a shown
 * control. Select and Find locate entities by their Mark attribute through GetAllEntities, so each
 * test acts on what the control loaded, not on the objects built before saving. Two tests instead
 * build models directly in a control: one checks which model an assembly drawing is taken from,
 * the other checks the tool tip of a countersunk hole.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using Infragistics.Win.UltraWinToolTip;
using Xunit;

namespace TALLENEX.Tests.StruWalker
{
    /// <summary>
    /// Drives the viewer control on the X display (Xvfb): a model saved as .bswx is opened in it
    /// and its commands are run on what it shows.
    /// </summary>
    public class ControlTests
    {
        /// <summary>
        /// Adds a cube of the given side, moved to at and coloured red, with its Mark attribute
        /// set. The callers define Mark on the model beforehand.
        /// </summary>
        private static Entity AddCuboid(StruWalkerModel model, Vector3 at, double size, string mark)
        {
            List<Vector3> vertices = new List<Vector3>
            {
                new Vector3(0, 0, 0), new Vector3(size, 0, 0), new Vector3(size, size, 0), new Vector3(0, size, 0),
                new Vector3(0, 0, size), new Vector3(size, 0, size), new Vector3(size, size, size), new Vector3(0, size, size)
            };
            List<List<int>> faces = new List<List<int>>
            {
                new List<int> { 0, 3, 2, 1 }, new List<int> { 4, 5, 6, 7 }, new List<int> { 0, 1, 5, 4 },
                new List<int> { 1, 2, 6, 5 }, new List<int> { 2, 3, 7, 6 }, new List<int> { 3, 0, 4, 7 }
            };
            BrepSolid solid = new FacetedSolid(vertices, faces).ConvertToBrepSolid(FacetedSolid.StitchAction.NoStitch);
            Entity entity = new Entity(model, new Body(model, solid, true), Matrix4.TranslationMatrix(at), Color.Red);
            entity.SetAttribute("Mark", mark);
            model.AddEntity(entity);
            return entity;
        }

        /// <summary>
        /// Opens a frame of two columns and a beam, saved as .bswx, in a control on a form.
        /// </summary>
        private static StruWalkerControl OpenFrame(Form form, string folder)
        {
            StruWalkerDocument document = new StruWalkerDocument();
            StruWalkerModel model = new StruWalkerModel(StruWalkerModel.ModelSource.StruwalkerBswx) { Name = "Frame" };
            model.AddAttributeDefinition("Mark", typeof(string));
            document.AddModel(model);
            // C1 stands at the origin and C2 at x 2000. B1 sits on C1 at z 300, with a beam built
            // as a cube of the same size.
            Entity column = AddCuboid(model, new Vector3(0, 0, 0), 300, "C1");
            AddCuboid(model, new Vector3(2000, 0, 0), 300, "C2");
            Entity beam = AddCuboid(model, new Vector3(0, 0, 300), 300, "B1");
            // Assembly A1 holds C1 and B1, and C2 belongs to no assembly.
            Assembly assembly = new Assembly(model);
            assembly.SetAttribute("Mark", "A1");
            assembly.AddEntity(column);
            assembly.AddEntity(beam);
            model.AddAssembly(assembly);
            string file = Path.Combine(folder, "frame.bswx");
            // Saved and then reloaded, so the entities the tests see are the ones read back from
            // the file.
            document.SerializeToFile(file, StruWalkerDocument.FileFormat.Default, new AdditionalSerialisedData());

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

        private static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Clears every selection first, so only entities whose Mark is in marks end up selected. A
        /// mark that matches nothing selects nothing.
        /// </summary>
        private static void Select(StruWalkerControl control, params string[] marks)
        {
            control.StruWalkerDocument.DeselectAllEntities();
            foreach (Entity entity in control.GetAllEntities().Where(e => marks.Contains(e.Attributes.GetAttributeValue<string>("Mark"))))
            {
                entity.Selected = true;
            }
        }

        /// <summary>
        /// Single throws if no entity, or more than one, has the mark, so a test fails at once on a
        /// wrong or duplicate mark.
        /// </summary>
        private static Entity Find(StruWalkerControl control, string mark)
        {
            return control.GetAllEntities().Single(e => e.Attributes.GetAttributeValue<string>("Mark") == mark);
        }

        [Fact]
        public void HideIsolateAndResetChangeWhatIsShown()
        {
            string folder = NewFolder();
            using (Form form = new Form())
            {
                StruWalkerControl control = OpenFrame(form, folder);
                Assert.Equal(3, control.GetAllEntities().Count());

                Select(control, "C1");
                // Only the selected C1 is hidden, and C2 stays shown.
                control.HideSelected();
                Assert.True(Find(control, "C1").Hidden);
                Assert.False(Find(control, "C2").Hidden);

                Select(control, "C2");
                // Isolating C2 hides the others, B1 among them.
                control.IsolateSelected(false);
                Assert.False(Find(control, "C2").Hidden);
                Assert.True(Find(control, "B1").Hidden);

                // After the reset every entity is shown again, including C1, which was hidden
                // before the isolate.
                control.ResetIsolate(false);
                Assert.All(control.GetAllEntities(), e => Assert.False(e.Hidden));
            }
        }

        [Fact]
        public void ColourAndTransparencyChangeOnTheSelectionOnly()
        {
            string folder = NewFolder();
            using (Form form = new Form())
            {
                StruWalkerControl control = OpenFrame(form, folder);
                Select(control, "B1");
                control.SetSelectedDisplayColour(Color.Blue);
                // C1 is not selected, so it must keep its red colour and the transparency value of
                // 255 it had from creation. Colours are compared by ToArgb.
                control.SetSelectedTransparency(100, false);

                Assert.Equal(Color.Blue.ToArgb(), Find(control, "B1").DisplayColor.ToArgb());
                Assert.Equal(100, Find(control, "B1").Transparency);
                Assert.Equal(Color.Red.ToArgb(), Find(control, "C1").DisplayColor.ToArgb());
                Assert.Equal(255, Find(control, "C1").Transparency);
            }
        }

        [Fact]
        public void TheCadInterfaceExportWritesTheEntitiesAndAssemblies()
        {
            string folder = NewFolder();
            using (Form form = new Form())
            {
                StruWalkerControl control = OpenFrame(form, folder);
                string file = Path.Combine(folder, "cad.xml");

                // The export must report success. The XML is then only searched for the two column
                // marks and the assembly mark A1.
                Assert.True(control.ExportCadInterfaceXML(file));

                XmlDocument xml = new XmlDocument();
                xml.Load(file);
                string text = xml.OuterXml;
                Assert.Contains("C1", text);
                Assert.Contains("C2", text);
                Assert.Contains("A1", text);
            }
        }

        [Fact]
        public void DrawingsAreExtractedToAFolder()
        {
            string folder = NewFolder();
            using (Form form = new Form())
            {
                StruWalkerControl control = OpenFrame(form, folder);
                StruWalkerModel model = control.StruWalkerDocument.Models[0];
                string drawing = Path.Combine(folder, "C1.pdf");
                File.WriteAllText(drawing, "%PDF-1.4 column");
                // The drawing is registered as a part drawing, and the extract by file name must
                // copy its content unchanged into the output folder.
                model.DrawingsContainer.GetOrAddDrawingFile(drawing, DrawingFile.DrawingType.Part);
                string output = Path.Combine(folder, "out");
                Directory.CreateDirectory(output);

                control.ExtractSelectedDrawings(model, output, new List<string> { "C1.pdf" });

                Assert.Equal("%PDF-1.4 column", File.ReadAllText(Path.Combine(output, "C1.pdf")));
            }
        }

        [Fact]
        public void AssemblyDrawingsComeFromTheModelTheAssemblyIsSelectedIn()
        {
            string folder = NewFolder();
            // The control is never put on a form and has no 3D view, because only the drawing
            // lookup is under test.
            using (StruWalkerControl control = new StruWalkerControl())
            {
                List<string> shown = new List<string>();
                // Each shown drawing is recorded by reading the file at e.FilePath at the moment
                // it is shown.
                control.ShowDrawingFile += (sender, e) => shown.Add(File.ReadAllText(e.FilePath));
                List<Assembly> assemblies = new List<Assembly>();
                // Two models of one project, each with its own drawing of its assembly A1.
                foreach (string name in new[] { "North", "South" })
                {
                    StruWalkerModel model = new StruWalkerModel(StruWalkerModel.ModelSource.StruwalkerBswx) { Name = name };
                    model.AddAttributeDefinition("Mark", typeof(string));
                    model.AddAttributeDefinition("Drawing", typeof(string));
                    control.StruWalkerDocument.AddModel(model);
                    Assembly assembly = new Assembly(model);
                    assembly.SetAttribute("Drawing", "A1.pdf");
                    assembly.AddEntity(AddCuboid(model, Vector3.Zero, 300, "C1"));
                    model.AddAssembly(assembly);
                    assemblies.Add(assembly);
                    // Both models register the same path, and the file is rewritten in between, so
                    // it holds "South" when the drawings are shown. Getting "North" back shows the
                    // drawing is taken from the North model, not read from the path's current
                    // content.
                    File.WriteAllText(Path.Combine(folder, "A1.pdf"), name);
                    model.DrawingsContainer.GetOrAddDrawingFile(Path.Combine(folder, "A1.pdf"), DrawingFile.DrawingType.Assembly);
                }
                // Only North's assembly is selected, so exactly one drawing, North's, is expected.
                assemblies[0].Selected = true;

                control.ShowSelectedDrawings(StruWalkerControl.DrawingType.Assembly);

                Assert.Equal(new[] { "North" }, shown);
            }
        }

        [Fact]
        public void TheToolTipOfACountersunkHoleShowsItsDiameter()
        {
            Face face;
            // A 100 by 50 rectangle swept 20 along Z gives the plate, whose top face lies at z 20.
            Assert.True(Construct.MakeRectangleFace(100, 50, out face));
            BrepSolid plate;
            Assert.True(Sweep.SweepFace(face, new Vector3(0, 0, 20), out plate));
            // A 45 degree countersink from diameter 20 at the top down to diameter 10.
            Drill.Hole top = new Drill.Hole(Drill.Hole.HoleShape.Round, new Vector3(10, 0, 20), -Vector3.ZAxis, 10);
            Drill.Hole bottom = new Drill.Hole(Drill.Hole.HoleShape.Round, new Vector3(10, 0, 0), -Vector3.ZAxis, 5);
            Assert.True(Drill.DrillCountersunkHole(plate, top, bottom, 5, false));
            StruWalkerModel model = new StruWalkerModel(StruWalkerModel.ModelSource.StruwalkerBswx) { Name = "Plate" };
            Entity entity = new Entity(model, new Body(model, plate), Matrix4.Identity, Color.Cyan);
            model.AddEntity(entity);
            using (Form form = new Form())
            {
                StruWalkerControl control = new StruWalkerControl();
                form.Controls.Add(control);
                control.CreateView3DControl();
                control.StruWalkerDocument.AddModel(model);

                // The point lies on the countersink cone. The cone narrows at 45 degrees from
                // radius 10 at z 20, so at z 17.5 its radius is 7.5, and measured from the hole
                // centre at x 10 that gives x 17.5.
                control.DisplayToolTip(new Vector3(17.5, 0, 17.5), entity);

                // The tool tip manager is a non-public field, so it is read by reflection.
                UltraToolTipManager tips = (UltraToolTipManager)typeof(StruWalkerControl).GetField("mToolTipManager", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(control);
                // The text must contain ": 20", the countersink's top diameter.
                Assert.Contains(": 20", tips.GetUltraToolTip(control).ToolTipTextFormatted);
            }
        }
    }
}
