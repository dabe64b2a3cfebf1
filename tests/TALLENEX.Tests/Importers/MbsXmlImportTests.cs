/*
 * Checks the MBS XML importer against a small project: one building with a grid, a colour and a
 * single 100 by 200 plate that is 10 thick. The tests build the XML as text and patch it with
 * string Replace to add profiles, segments or field locations. The same text can be imported from
 * a file, a string or a UTF-8 stream. The checks cover the model's structure, the closure, faces
 * and extents of the plate's solid, the outward direction of its faces, and number parsing under a
 * comma-decimal culture.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Shared.Utility;
using Xunit;
using Plane = TALLENEX.Shared.Geometry.SolidModel.Plane;

namespace TALLENEX.Tests.Importers
{
    public class MbsXmlImportTests
    {
        static string Point(int id, double x, double y)
        {
            // string.Format uses the current culture, but only whole numbers are passed here, so
            // no decimal separator is ever written.
            return string.Format("<Point><Id>{0}</Id><X>{1}</X><Y>{2}</Y><Z>0</Z></Point>", id, x, y);
        }

        // One building with one framing system, one piece and one 100 x 200 x 10 plate.
        internal static string Project(string version)
        {
            // The four points trace the 100 by 200 outline, and ThicknessVector (0,0,1) sets the
            // side the 10 of thickness goes to. One X grid and one Y grid give two grid lines. The
            // colour Red is looked up in the Colors table.
            return "<MBSProject><Version>" + version + "</Version><Units>Metric</Units>"
                + "<GridSystem><XGrid><Id>1</Id><Name>A</Name><Locate>0</Locate></XGrid><YGrid><Id>1</Id><Name>1</Name><Locate>0</Locate></YGrid></GridSystem>"
                + "<Profiles/><Colors><Color><Name>Red</Name><Red>255</Red><Green>0</Green><Blue>0</Blue></Color></Colors>"
                + "<Buildings><Building><Id>1</Id><Name>Shed</Name><FramingSystems><FramingSystem><Id>7</Id><Name>Frame</Name><Kind>Rigid</Kind><NumberOfPieces>1</NumberOfPieces>"
                + "<Pieces><Piece><Id>3</Id><Mark>C1</Mark><Kind>Column</Kind><Color>Red</Color><Type>Built</Type><NumberOfPlates>1</NumberOfPlates>"
                + "<Plates><Plate><Id>1</Id><Partname>PLT</Partname><Mark>p1</Mark><Kind>Web</Kind><Width>100</Width><Length>200</Length><Thickness>10</Thickness>"
                + "<ThicknessVector><X>0</X><Y>0</Y><Z>1</Z></ThicknessVector><NumberOfPoints>4</NumberOfPoints>"
                + "<Points>" + Point(1, 0, 0) + Point(2, 100, 0) + Point(3, 100, 200) + Point(4, 0, 200) + "</Points>"
                + "<Holes/><Platemarks/><Welds/><Cuts/></Plate></Plates></Piece></Pieces></FramingSystem></FramingSystems></Building></Buildings></MBSProject>";
        }

        static ImportResult Import(string input, string text)
        {
            MbsXmlImport importer = new MbsXmlImport(false);
            // The input argument picks the entry point. "file" writes and reads a temp .xml file,
            // "stream" reads a MemoryStream, and any other value passes the text itself.
            if (input == "file")
            {
                string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
                File.WriteAllText(path, text);
                ImportResult fileResult = ImportRunner.Run(importer, () => importer.AsynchronousReadMbsXmlFile(path));
                File.Delete(path);
                return fileResult;
            }
            if (input == "stream")
            {
                // The stream starts with the UTF-8 byte order mark, so the reader must accept a
                // leading BOM.
                MemoryStream stream = new MemoryStream(Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes(text)).ToArray());
                return ImportRunner.Run(importer, () => importer.AsynchronousReadMbsXmlMemoryStream(stream));
            }
            return ImportRunner.Run(importer, () => importer.AsynchronousReadMbsTextXml(text));
        }

        [Theory]
        [InlineData("file")]
        [InlineData("text")]
        [InlineData("stream")]
        public void BuildingBecomesAModelOfAssembliesAndPlates(string input)
        {
            ImportResult result = Import(input, Project("2.5"));

            Assert.Equal(UnitsOfMeasurement.Metric, result.Document.Units);
            StruWalkerModel model = Assert.Single(result.Document.Models);
            Assert.Equal("Shed", model.Name);
            Assert.Equal(2, model.Assemblies.Count);

            Entity plate = Assert.Single(model.Entities);
            string mark;
            Assert.True(plate.GetAttribute("Mark", out mark));
            Assert.Equal("p1", mark);
            // The piece's colour name Red resolves through the Colors table to R 255.
            Assert.Equal(255, plate.InitialColor.R);
            BrepSolid solid = (BrepSolid)plate.Body.SourceSolid;
            Assert.True(solid.IsClosed);
            // The rectangle extruded by its thickness has four sides, a top and a bottom, so six
            // faces.
            Assert.Equal(6, solid.FaceList.Count());
            Assert.Equal(2, model.Grid.Lines.Count);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ProfilePlateSolidFacesPointOutwards(bool clockwise)
        {
            // The flat-bar profile is 10 by 20. The clockwise case lists its corners (0,0),
            // (0,20), (10,20), (10,0), the other case runs the opposite way, and both must give
            // outward faces.
            string profile = "<Profiles><Profile><Id>1</Id><Name>FB</Name><NumberOfPoints>4</NumberOfPoints><Points>"
                + (clockwise ? Point(1, 0, 0) + Point(2, 0, 20) + Point(3, 10, 20) + Point(4, 10, 0) : Point(1, 0, 0) + Point(2, 10, 0) + Point(3, 10, 20) + Point(4, 0, 20))
                + "</Points><InsertionPoint><Id>1</Id><X>0</X><Y>0</Y><Z>0</Z></InsertionPoint></Profile></Profiles>";
            // The plate is given the profile by name and a single segment over its outline.
            string text = Project("2.5").Replace("<Profiles/>", profile).Replace("<Partname>PLT</Partname>", "<Partname>PLT</Partname><Profile>FB</Profile>")
                .Replace("<Cuts/>", "<Cuts/><Segments><NumberOfSegments>1</NumberOfSegments><Segment><Id>1</Id><NumberOfPoints>4</NumberOfPoints><Points>"
                + Point(1, 0, 0) + Point(2, 100, 0) + Point(3, 100, 200) + Point(4, 0, 200) + "</Points></Segment></Segments>");
            BrepSolid solid = (BrepSolid)Assert.Single(Assert.Single(Import("text", text).Document.Models).Entities).Body.SourceSolid;

            Vector3 centre = solid.GetBoundingBox().Centre;
            Assert.All(solid.FaceList, face =>
            {
                List<Vector3> loop = face.LoopList[0].CoedgeList.Select(coedge => coedge.StartVertex.Position).ToList();
                // Outwards runs from the box centre to the mean of the face's loop vertices; on
                // this convex solid that vector points out through the face.
                Vector3 outwards = loop.Aggregate(Vector3.Zero, (sum, point) => sum + point) / loop.Count - centre;
                // The face plane's normal must not point inward beyond 1e-6. The normal computed
                // from the loop's vertex order must point strictly outward, so the winding and the
                // plane agree.
                Assert.True(((Plane)face.Surface).Normal % outwards > -1e-6);
                Assert.True(Functions.CalculateNormal(loop) % outwards > 0);
            });
        }

        [Fact]
        public void EachFieldLocationOfAPlateBecomesItsOwnBox()
        {
            // The two field locations cover Y 0 to 100 and Y 150 to 200, with a gap between them.
            string field = "<FieldGeometry><NumberOfFieldLocations>2</NumberOfFieldLocations>"
                + "<FieldLocation><Id>1</Id><NumberOfPoints>4</NumberOfPoints><Points>" + Point(1, 0, 0) + Point(2, 100, 0) + Point(3, 100, 100) + Point(4, 0, 100) + "</Points></FieldLocation>"
                + "<FieldLocation><Id>2</Id><NumberOfPoints>4</NumberOfPoints><Points>" + Point(1, 0, 150) + Point(2, 100, 150) + Point(3, 100, 200) + Point(4, 0, 200) + "</Points></FieldLocation></FieldGeometry>";
            string text = Project("2.5").Replace("<Holes/>", field + "<Holes/>");
            BrepSolid solid = (BrepSolid)Assert.Single(Assert.Single(Import("text", text).Document.Models).Entities).Body.SourceSolid;

            Assert.True(solid.IsClosed);
            // Each field location becomes its own six-faced box, twelve faces in all. Together the
            // boxes still span the full outline in X and Y and the thickness from 0 to 10 along
            // (0,0,1).
            Assert.Equal(12, solid.FaceList.Count());
            Box bounds = solid.GetBoundingBox();
            Assert.Equal(new Vector3(0, 0, 0), bounds.MinPoint);
            Assert.Equal(new Vector3(100, 200, 10), bounds.MaxPoint);
        }

        [Fact]
        public void EachSegmentOfAFlatPlateIsItsOwnPieceCentredOnTheOutline()
        {
            string segments = "<Segments><NumberOfSegments>2</NumberOfSegments>"
                + "<Segment><Id>1</Id><NumberOfPoints>4</NumberOfPoints><Points>" + Point(1, 0, 0) + Point(2, 100, 0) + Point(3, 100, 100) + Point(4, 0, 100) + "</Points></Segment>"
                + "<Segment><Id>2</Id><NumberOfPoints>4</NumberOfPoints><Points>" + Point(1, 0, 100) + Point(2, 100, 100) + Point(3, 100, 200) + Point(4, 0, 200) + "</Points></Segment></Segments>";
            // This removes the thickness vector and splits the outline into two segments, Y 0 to
            // 100 and Y 100 to 200.
            string text = Project("2.5").Replace("<ThicknessVector><X>0</X><Y>0</Y><Z>1</Z></ThicknessVector>", string.Empty).Replace("<Cuts/>", "<Cuts/>" + segments);
            BrepSolid solid = (BrepSolid)Assert.Single(Assert.Single(Import("text", text).Document.Models).Entities).Body.SourceSolid;

            Assert.Equal(2, solid.LumpList.Count);
            // There is one lump per segment, starting at Y 0 and at Y 100.
            Assert.Equal(new[] { 0.0, 100.0 }, solid.LumpList.Select(lump => lump.GetBoundingBox(Matrix4.Identity).MinPoint.Y).OrderBy(y => y));
            Assert.All(solid.LumpList, lump =>
            {
                Box bounds = lump.GetBoundingBox(Matrix4.Identity);
                Assert.Equal(100.0, bounds.Size.Y, 6);
                // Without a thickness vector, the 10 of thickness is centred on the outline plane,
                // giving Z from -5 to 5. With (0,0,1), as in the field test, it runs from 0 to 10.
                Assert.Equal(-5.0, bounds.MinPoint.Z, 6);
                Assert.Equal(5.0, bounds.MaxPoint.Z, 6);
            });
        }

        [Fact]
        public void NumbersAreReadWithADotOnAMachineThatWritesACommaForDecimals()
        {
            string text = Project("2.5").Replace("<Width>100</Width>", "<Width>100.5</Width>");
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes decimals with a comma, but the importer must still read 100.5 as 100.5
            // and not fail or get 1005.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            ImportResult result;
            try
            {
                result = Import("text", text);
            }
            finally
            {
                // Restoring the culture in finally keeps the change from reaching later tests on
                // this thread.
                Thread.CurrentThread.CurrentCulture = culture;
            }

            Entity plate = Assert.Single(Assert.Single(result.Document.Models).Entities);
            Length width;
            Assert.True(plate.GetAttribute("Width", out width));
            Assert.Equal(100.5, width.Millimeters, 6);
        }
    }
}
