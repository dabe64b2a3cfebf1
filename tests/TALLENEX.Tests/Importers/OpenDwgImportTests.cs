/*
 * Checks the DWG/DXF importer on a small ASCII DXF drawing written as alternating group-code and
 * value lines. Each case writes the text to a temporary file with the given extension, reads it
 * through AsynchronousReadRealDWGFile and deletes it. It then checks the vertices of the imported
 * faceted solids or the refusal message.
 */
using System.IO;
using System.Linq;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using Xunit;

namespace TALLENEX.Tests.Importers
{
    public class OpenDwgImportTests
    {
        static string Dxf(params string[] groups)
        {
            // Codes and values alternate one per line, and the trailing newline ends the last
            // value.
            return string.Join("\n", groups) + "\n";
        }

        // A line, a closed polyline at elevation 5, a reference at (10,0,0) to a block holding a
        // line, and a polyface mesh of two faces on four vertices.
        internal static readonly string Drawing = Dxf(
            "0", "SECTION", "2", "BLOCKS",
            "0", "BLOCK", "8", "0", "2", "Tick", "10", "1.0", "20", "0.0", "30", "0.0",
            "0", "LINE", "8", "0", "10", "1", "20", "0", "30", "0", "11", "1", "21", "2", "31", "0",
            "0", "ENDBLK", "8", "0",
            "0", "ENDSEC",
            "0", "SECTION", "2", "ENTITIES",
            "0", "LINE", "8", "0", "10", "0", "20", "0", "30", "0", "11", "3", "21", "0", "31", "0",
            "0", "LWPOLYLINE", "8", "0", "90", "3", "70", "1", "38", "5.0", "10", "0", "20", "0", "10", "2", "20", "0", "10", "2", "20", "2",
            "0", "INSERT", "8", "0", "2", "Tick", "10", "10.0", "20", "0.0", "30", "0.0",
            "0", "POLYLINE", "8", "Mesh", "66", "1", "10", "0", "20", "0", "30", "0", "70", "64", "71", "4", "72", "2",
            "0", "VERTEX", "8", "Mesh", "10", "0", "20", "0", "30", "0", "70", "192",
            "0", "VERTEX", "8", "Mesh", "10", "1", "20", "0", "30", "0", "70", "192",
            "0", "VERTEX", "8", "Mesh", "10", "1", "20", "1", "30", "0", "70", "192",
            "0", "VERTEX", "8", "Mesh", "10", "0", "20", "1", "30", "1", "70", "192",
            "0", "VERTEX", "8", "Mesh", "10", "0", "20", "0", "30", "0", "70", "128", "71", "1", "72", "2", "73", "3",
            "0", "VERTEX", "8", "Mesh", "10", "0", "20", "0", "30", "0", "70", "128", "71", "1", "72", "3", "73", "-4",
            "0", "SEQEND", "8", "Mesh",
            "0", "ENDSEC",
            "0", "EOF");

        static ImportResult Import(string text, string extension)
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);
            File.WriteAllText(path, text);
            OpenDWGImport importer = new OpenDWGImport(false);
            ImportResult result = ImportRunner.Run(importer, () => importer.AsynchronousReadRealDWGFile(path));
            File.Delete(path);
            return result;
        }

        [Fact]
        public void DrawingGivesTheMeshEntityAndOneEntityForAllLines()
        {
            ImportResult result = Import(Drawing, ".dxf");

            StruWalkerModel model = Assert.Single(result.Document.Models);
            Assert.Equal(StruWalkerModel.ModelSource.DWG, model.Source);
            Assert.Equal(2, model.Entities.Count);

            // The mesh comes first. Its second face record lists 1, 3 and -4, which become the
            // 0-based 0, 2 and 3; under DXF polyface rules the minus sign only marks a hidden
            // edge.
            FacetedSolid mesh = (FacetedSolid)model.Entities[0].Body.SourceSolid;
            Assert.Equal(4, mesh.Vertices.Count);
            Assert.Equal(new[] { 0, 2, 3 }, mesh.Faces[1].Indices);

            // The block's line is moved off its base point and onto the reference's insertion
            // point; the polyline's points sit at its elevation.
            FacetedSolid lines = (FacetedSolid)model.Entities[1].Body.SourceSolid;
            // The block line's end (1,2,0), minus base point (1,0,0), plus insertion point
            // (10,0,0), gives (10,2,0). The polyline's corner (2,2) at elevation 5 gives (2,2,5).
            // (3,0,0) is the end of the plain line.
            Assert.Contains(new Vector3(10, 2, 0), lines.Vertices);
            Assert.Contains(new Vector3(2, 2, 5), lines.Vertices);
            Assert.Contains(new Vector3(3, 0, 0), lines.Vertices);
        }

        [Fact]
        public void ScaledBlockReferenceScalesTheBlock()
        {
            // Only the INSERT matches the replaced text, because the BLOCK's base X is written
            // 1.0. Group codes 41 and 42 add an X scale of 2 and a Y scale of 3.
            ImportResult result = Import(Drawing.Replace("2\nTick\n10\n10.0\n", "2\nTick\n41\n2.0\n42\n3.0\n10\n10.0\n"), ".dxf");

            // The block's line from its base point (1,0,0) to (1,2,0) is three times as long in Y.
            FacetedSolid lines = (FacetedSolid)Assert.Single(result.Document.Models).Entities[1].Body.SourceSolid;
            // Relative to the base point the line runs from (0,0) to (0,2). The X scale leaves 0
            // at 0, the Y scale of 3 turns 2 into 6, and the insertion point moves the line to X
            // 10.
            Assert.Contains(new Vector3(10, 0, 0), lines.Vertices);
            Assert.Contains(new Vector3(10, 6, 0), lines.Vertices);
        }

        [Theory]
        [InlineData("AC1027\0\0\0\0\0\0binary drawing", ".dwg", "Binary DWG")]
        [InlineData("0\nSECTION\n2\nENTITIES\n0\nLINE\n10\nnot a number\n", ".dxf", "line 8")]
        public void BinaryOrDamagedDrawingIsRefused(string text, string extension, string message)
        {
            ImportResult result = Import(text, extension);

            Assert.Null(result.Document);
            // Both cases are refused with no document. The .dwg case's message names Binary DWG.
            Assert.Contains(message, result.ErrorMessage);
        }
    }
}
