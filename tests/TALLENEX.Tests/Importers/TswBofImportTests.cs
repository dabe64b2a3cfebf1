/*
 * Writes small TSW text files and BOF binary files to the temp folder, runs each through its
 * importer with ImportRunner, and checks the single model that comes back. The TSW test shows that
 * each solid numbers its vertices from zero. The BOF tests build one solid whose fifth point
 * repeats the first. The face index passed to Bof decides the case: 4 points at that repeat and
 * gets shared, while 5 points past the last point and is refused.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using Xunit;

namespace TALLENEX.Tests.Importers
{
    public class TswBofImportTests
    {
        /// <summary>
        /// Random file name plus the given extension, so repeated runs don't reuse a file.
        /// </summary>
        static string TempFile(string extension)
        {
            return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);
        }

        [Fact]
        public void TswSolidsBecomeEntitiesWithTheirOwnVertexNumbering()
        {
            string path = TempFile(".tsw");
            // Text layout of one solid: three vertices between -Verts and --Verts, then one face
            // with indices 0, 1, 2. The second copy changes only its third vertex, to z=3.
            string solid = "-Solid\n-Verts\n0,0,0\n1,0,0\n1,1,0\n--Verts\n-Indices\n-Face\n0\n1\n2\n--Face\n--Indices\n--Solid\n";
            File.WriteAllText(path, solid + solid.Replace("1,1,0", "1,1,3"));
            TswImport importer = new TswImport(false);
            ImportResult result = ImportRunner.Run(importer, () => importer.AsynchronousReadTswFile(path));
            File.Delete(path);

            StruWalkerModel model = Assert.Single(result.Document.Models);
            Assert.Equal(2, model.Entities.Count);
            FacetedSolid second = (FacetedSolid)model.Entities[1].Body.SourceSolid;
            Assert.Equal(3, second.Vertices.Count);
            // The face's third index is 2. It picks (1,1,3) only if the second solid's indices
            // count from its own first vertex, not from after the first solid's three.
            Assert.Equal(new Vector3(1, 1, 3), second.Vertices[second.Faces.Single().Indices[2]]);
        }

        /// <summary>
        /// One solid: a square whose first vertex is repeated, a colour, a name, an area and a
        /// volume, as the IGES and STEP conversion writes it.
        /// </summary>
        static byte[] Bof(int faceIndex)
        {
            // Each section starts with a one-character tag. With ASCII encoding a char takes one
            // byte. Counts are four-byte ints, coordinates eight-byte doubles, and colour, area
            // and volume four-byte floats.
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream, Encoding.ASCII);
            writer.Write(1);
            writer.Write('s');
            writer.Write('v');
            double[][] points = { new double[] { 0, 0, 0 }, new double[] { 1, 0, 0 }, new double[] { 1, 1, 0 }, new double[] { 0, 1, 0 }, new double[] { 0, 0, 0 } };
            writer.Write(points.Length);
            foreach (double[] point in points)
            {
                writer.Write(point[0]);
                writer.Write(point[1]);
                writer.Write(point[2]);
            }
            writer.Write('i');
            writer.Write(1);
            writer.Write('f');
            // A face of four indices. With faceIndex 4 it starts at the repeat of point 0; with 5
            // it points past the five points, numbered 0 to 4.
            writer.Write(4);
            foreach (int index in new[] { faceIndex, 1, 2, 3 })
            {
                writer.Write(index);
            }
            writer.Write('c');
            writer.Write(1.0f);
            writer.Write(0.0f);
            writer.Write(0.0f);
            writer.Write('n');
            // The name's length as a two-byte short, then the five characters of "Plate" with no
            // terminator.
            writer.Write((short)5);
            writer.Write("Plate".ToCharArray());
            writer.Write('a');
            writer.Write(2.5f);
            writer.Write('v');
            writer.Write(0.25f);
            writer.Flush();
            return stream.ToArray();
        }

        static ImportResult ImportBof(byte[] content, out string path)
        {
            string file = TempFile(".bof");
            path = file;
            File.WriteAllBytes(file, content);
            // The model source given here is what the first BOF test reads back from model.Source.
            BofImport importer = new BofImport(false, StruWalkerModel.ModelSource.OpenCascadeSTEP);
            return ImportRunner.Run(importer, () => importer.AsynchronousReadBofFile(file));
        }

        [Fact]
        public void BofSolidKeepsItsColourNameAreaAndSharesRepeatedVertices()
        {
            string path;
            ImportResult result = ImportBof(Bof(4), out path);

            // The converter's file is removed once it has been read.
            Assert.False(File.Exists(path));
            StruWalkerModel model = Assert.Single(result.Document.Models);
            Assert.Equal(StruWalkerModel.ModelSource.OpenCascadeSTEP, model.Source);
            Entity entity = Assert.Single(model.Entities);
            Assert.Equal("Plate", entity.Name);
            float area;
            Assert.True(entity.GetAttribute("Area", out area));
            Assert.Equal(2.5f, area);
            // The colour floats 1.0, 0, 0 come back as red 255.
            Assert.Equal(255, entity.InitialColor.R);

            FacetedSolid solid = (FacetedSolid)entity.Body.SourceSolid;
            // Five points come back as four vertices because the repeat of (0,0,0) at index 4 is
            // merged with index 0, so the face 4,1,2,3 reads as 0,1,2,3.
            Assert.Equal(4, solid.Vertices.Count);
            Assert.Equal(new[] { 0, 1, 2, 3 }, solid.Faces.Single().Indices);
        }

        [Fact]
        public void BofFaceIndexOutsideTheVerticesIsRefused()
        {
            string path;
            ImportResult result = ImportBof(Bof(5), out path);
            // File.Delete doesn't throw on a missing file, so this clean-up works whether or not
            // the failed import removed it.
            File.Delete(path);

            Assert.Null(result.Document);
            Assert.Equal("Face index out of range.", result.ErrorMessage);
        }
    }
}
