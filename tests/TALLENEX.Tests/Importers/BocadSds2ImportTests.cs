/*
 * Checks the Bocad and SDS/2 XML importers. Each reads a job XML file, loads the IFC file that the
 * XML names from the same folder, and attaches the XML's attributes to that IFC geometry. Each
 * test writes the sample frame and a job.xml into a fresh temporary folder, runs the import,
 * deletes the folder and then inspects the model. Bocad imports run straight through ImportRunner.
 * SDS/2 imports go through the viewer control, so its properties dialog appears and an answer
 * function can respond to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Shared.Utility;
using TALLENEX.Tests.Ifc;
using Xunit;

namespace TALLENEX.Tests.Importers
{
    /// <summary>
    /// Bocad and SDS/2 XML files take their geometry from the IFC file beside them (the hand-made
    /// frame of a column and a beam) and add their own attributes to what it holds.
    /// </summary>
    public class BocadSds2ImportTests
    {
        /// <summary>
        /// The IFC GUID that one entity of the sample frame carries; the tests pick that entity out
        /// by this attribute and expect the XML's attributes on it.
        /// </summary>
        const string ColumnGuid = "0A6omz0010080000000001";

        /// <summary>
        /// Makes a new random folder under the temp path holding the sample frame as frame.ifc. The
        /// job XML names that file by its bare name, so both must share the folder. The caller
        /// deletes the folder.
        /// </summary>
        static string Folder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "frame.ifc"), IfcSamples.Frame2X3);
            return folder;
        }

        [Fact]
        public void BocadPartsAddTheirAttributesToTheIfcEntitiesOfTheirGuid()
        {
            string folder = Folder();
            string xml = Path.Combine(folder, "job.xml");
            // Inches as the length unit scale every length by 25.4, so the part's Length of 100
            // comes out as 2540 mm. The PartInstance joins part ID 10 through BaseID to the IFC
            // entity with the matching IfcGUID, which is how Grade and Phase reach that entity.
            File.WriteAllText(xml, "<bocad><Config><Units><Length>Inches</Length></Units><IFC>frame.ifc</IFC></Config>"
                + "<Part><ID>10</ID><Mark>c1</Mark><Name>Column</Name><MaterialGrade>S355</MaterialGrade><Length>100</Length></Part>"
                + "<PartInstance><IfcGUID>" + ColumnGuid + "</IfcGUID><BaseID>10</BaseID><GUID>pi-1</GUID><Phase>2</Phase></PartInstance></bocad>");
            BocadImport importer = new BocadImport(false);
            ImportResult result = ImportRunner.Run(importer, () => importer.AsynchronousReadFiles(xml));
            // The folder can go before the assertions, because they only look at the document
            // already held in the result.
            Directory.Delete(folder, true);

            // One XML file gives one model, tagged with the Bocad source.
            StruWalkerModel model = Assert.Single(result.Document.Models);
            Assert.Equal(StruWalkerModel.ModelSource.Bocad, model.Source);
            // The model name is the XML file name without its extension.
            Assert.Equal("job", model.Name);
            // Both IFC entities come through: the XML adds attributes, not entities.
            Assert.Equal(2, model.Entities.Count);
            Entity column = model.Entities.Single(e => e.Attributes.GetAttributeValue<string>("IFC GUID") == ColumnGuid);
            Assert.Equal("S355", column.Attributes.GetAttributeValue<string>("Grade"));
            Assert.Equal("2", column.Attributes.GetAttributeValue<string>("Phase"));
            Assert.Equal(2540.0, column.Attributes.GetAttributeValue<Length>("Length").Millimeters, 6);
        }

        [Fact]
        public void BocadWithoutUnitsReadsMillimetres()
        {
            string folder = Folder();
            string xml = Path.Combine(folder, "job.xml");
            // With no Units element, the Length of 100 is taken as millimetres and stays 100.
            File.WriteAllText(xml, "<bocad><Config><IFC>frame.ifc</IFC></Config><Part><ID>10</ID><Length>100</Length></Part>"
                + "<PartInstance><IfcGUID>" + ColumnGuid + "</IfcGUID><BaseID>10</BaseID></PartInstance></bocad>");
            BocadImport importer = new BocadImport(false);
            ImportResult result = ImportRunner.Run(importer, () => importer.AsynchronousReadFiles(xml));
            Directory.Delete(folder, true);

            Entity column = Assert.Single(result.Document.Models).Entities.Single(e => e.Attributes.GetAttributeValue<string>("IFC GUID") == ColumnGuid);
            Assert.Equal(100.0, column.Attributes.GetAttributeValue<Length>("Length").Millimeters, 6);
        }

        [Fact]
        public void BocadBoltsInInchesAreScaledToMillimetresAndAsWideAsTheirDiameter()
        {
            string folder = Folder();
            string xml = Path.Combine(folder, "job.xml");
            // The bolt's IfcGUID matches no IFC entity, so it is built from its own data. A
            // diameter of 0.75 in gives 19.05 mm, and the axis from z 0 to z 2 gives 50.8 mm of
            // length.
            File.WriteAllText(xml, "<bocad><Config><Units><Length>Inches</Length></Units><IFC>frame.ifc</IFC></Config>"
                + "<Bolt><IfcGUID>none</IfcGUID><GUID>b-1</GUID><BoltDiameter>0.75</BoltDiameter><Locations><Axis x1=\"0\" y1=\"0\" z1=\"0\" x2=\"0\" y2=\"0\" z2=\"2\" /></Locations></Bolt></bocad>");
            BocadImport importer = new BocadImport(false);
            ImportResult result = ImportRunner.Run(importer, () => importer.AsynchronousReadFiles(xml));
            Directory.Delete(folder, true);

            Entity bolt = Assert.Single(result.Document.Models).Entities.Single(e => e.Attributes.GetAttributeValue<string>("GUID") == "b-1");
            Assert.Equal(19.05, bolt.Attributes.GetAttributeValue<Length>("Diameter").Millimeters, 6);
            Box bounds = ((BrepSolid)bolt.Body.SourceSolid).GetBoundingBox();
            Assert.Equal(50.8, bounds.Size.Z, 6);
            // The bolt is as wide as its diameter.
            Assert.InRange(bounds.Size.X, 18.0, 19.051);
            Assert.InRange(bounds.Size.Y, 18.0, 19.051);
        }

        [Fact]
        public void BocadWithoutConfigSaysItsIfcModelCouldNotBeRead()
        {
            string folder = Folder();
            string xml = Path.Combine(folder, "job.xml");
            // With no Config element there is no IFC file name, so the whole import fails and
            // yields no document.
            File.WriteAllText(xml, "<bocad><Part><ID>10</ID><Mark>c1</Mark></Part></bocad>");
            BocadImport importer = new BocadImport(false);
            ImportResult result = ImportRunner.Run(importer, () => importer.AsynchronousReadFiles(xml));
            Directory.Delete(folder, true);

            Assert.Null(result.Document);
            // The message names the XML file by its name alone.
            Assert.Equal("The IFC model of job.xml could not be read.", result.ErrorMessage);
        }

        [Fact]
        public void Sds2MembersBecomeAssembliesOverTheIfcModel()
        {
            string folder = Folder();
            string xml = Path.Combine(folder, "job.xml");
            // There is no Units element, yet ActualLength 10 is expected as 254 mm, so SDS/2
            // lengths are read as inches. The model name is the Job from MetaData, not the file
            // name.
            File.WriteAllText(xml, "<SDS2_Data_Transfer><MetaData><Job>Warehouse</Job><IFCFileName>frame.ifc</IFCFileName></MetaData>"
                + "<Members><Member><IfcGUID>none</IfcGUID><Piecemark>B7</Piecemark><MemberNumber>7</MemberNumber><ActualLength>10</ActualLength></Member></Members></SDS2_Data_Transfer>");
            // The custom properties dialog is shown once, and closing it imports none.
            StruWalkerModel model = Open(xml, DialogAnswers.Result(DialogResult.Cancel));
            Directory.Delete(folder, true);

            Assert.Equal(StruWalkerModel.ModelSource.SDSTwo, model.Source);
            Assert.Equal("Warehouse", model.Name);
            Assert.Equal(2, model.Entities.Count);
            // The member's IfcGUID of none matches no IFC entity, yet the member still becomes an
            // assembly found by its Piecemark.
            Assembly member = model.Assemblies.Single(a => a.Attributes.GetAttributeValue<string>("Piecemark") == "B7");
            Assert.Equal(254.0, member.Attributes.GetAttributeValue<Length>("Length").Millimeters, 6);
        }

        [Fact]
        public void Sds2GroupMembersReferToTheirMembersWithoutMakingAssemblies()
        {
            string folder = Folder();
            string xml = Path.Combine(folder, "job.xml");
            // The group member's Member element holds B7's ManufacturingGUID, and that is the link
            // that makes G1 the parent of B7.
            File.WriteAllText(xml, "<SDS2_Data_Transfer><MetaData><IFCFileName>frame.ifc</IFCFileName></MetaData>"
                + "<Members><Member><IfcGUID>none</IfcGUID><Piecemark>B7</Piecemark><ManufacturingGUID>m-7</ManufacturingGUID></Member></Members>"
                + "<GroupMembers><GroupMember><Piecemark>G1</Piecemark><Member>m-7</Member></GroupMember></GroupMembers></SDS2_Data_Transfer>");
            StruWalkerModel model = Open(xml, DialogAnswers.Result(DialogResult.Cancel));
            Directory.Delete(folder, true);

            Assembly member = model.Assemblies.Single(a => a.Attributes.GetAttributeValue<string>("Piecemark") == "B7");
            Assert.Equal("G1", member.ParentAssembly.Attributes.GetAttributeValue<string>("Piecemark"));
            // A group member must not leave behind an extra assembly with an empty Piecemark.
            Assert.DoesNotContain(model.Assemblies, a => a.Attributes.GetAttributeValue<string>("Piecemark") == string.Empty);
        }

        [Fact]
        public void Sds2UserPropertiesAreAnsweredOnTheControlsThread()
        {
            string folder = Folder();
            string xml = Path.Combine(folder, "job.xml");
            File.WriteAllText(xml, "<SDS2_Data_Transfer><MetaData><IFCFileName>frame.ifc</IFCFileName></MetaData><Members><Member><IfcGUID>none</IfcGUID>"
                + "<Piecemark>B7</Piecemark><MemberProperties><Shop><ShopCoat>Galvanised</ShopCoat></Shop></MemberProperties></Member></Members></SDS2_Data_Transfer>");
            // The user-defined properties form: OK, as it lists them. It must show on the control's thread: on the
            // import's worker it hangs the program or ends it.
            List<bool> onWorker = new List<bool>();
            // For each dialog it is given, the answer records InvokeRequired, clicks the accept
            // button and returns true.
            StruWalkerModel model = Open(xml, dialog => { onWorker.Add(dialog.InvokeRequired); dialog.AcceptButton.PerformClick(); return true; });
            Directory.Delete(folder, true);

            // Exactly one dialog was answered, and InvokeRequired was false, so it ran on the
            // thread that owns the dialog's handle.
            Assert.Equal(new[] { false }, onWorker);
            Assembly member = model.Assemblies.Single(a => a.Attributes.GetAttributeValue<string>("Piecemark") == "B7");
            // Accepting the listed properties imports them, so the nested ShopCoat becomes an
            // attribute of the member.
            Assert.Equal("Galvanised", member.Attributes.GetAttributeValue<string>("ShopCoat"));
        }

        /// <summary>Opens an SDS/2 transfer in the viewer control, as File Open does, answering its properties form.</summary>
        static StruWalkerModel Open(string xml, Func<Form, bool> answer)
        {
            // The control is placed on a shown form so it has a window handle, and its 3D view is
            // created before LoadDocument runs.
            using (Form form = new Form())
            {
                StruWalkerControl control = new StruWalkerControl { Dock = DockStyle.Fill };
                form.Controls.Add(control);
                form.Show();
                control.CreateView3DControl();
                // The answers object lives only around the load, so only dialogs raised by this
                // import are counted.
                using (DialogAnswers answers = new DialogAnswers(answer))
                {
                    control.LoadDocument(xml, false, true, false);
                    // DoEvents pumps pending window messages, so any work the load posted back to
                    // this thread runs before the count is checked.
                    Application.DoEvents();
                    Assert.Equal(1, answers.Answered);
                }
                return Assert.Single(control.StruWalkerDocument.Models);
            }
        }
    }
}
