/*
 * Checks the BSW binary importer against files built in memory with BinaryWriter. A file holds a
 * header, then member records with length-prefixed strings, then vertex, edge and loop records for
 * a solid. Each case writes the bytes to a temporary .bsw file, imports it through ImportRunner,
 * deletes the file and checks either the model or the error message.
 */
using System.IO;
using System.Text;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Shared.Geometry.SolidModel;
using Xunit;

namespace TALLENEX.Tests.Importers
{
    public class BswImportTests
    {
        static void WriteString(BinaryWriter writer, string text)
        {
            // A string is a 16-bit byte count followed by its bytes in Encoding.Default, so a
            // non-ASCII mark is stored however the runtime's default encoding writes it.
            byte[] bytes = Encoding.Default.GetBytes(text);
            writer.Write((short)bytes.Length);
            writer.Write(bytes);
        }

        static void WriteMember(BinaryWriter writer, int number, string mark)
        {
            // The writer uses ASCII, so each char tag is one byte. 'B' and 'M' open a member,
            // followed by its int number and three strings, the second of which is the mark.
            writer.Write('B');
            writer.Write('M');
            writer.Write(number);
            WriteString(writer, "UB203");
            WriteString(writer, mark);
            WriteString(writer, "S275");
        }

        /// <summary>
        /// Member 1 with a triangular face, then member 2 of the same mark with no solid of its own.
        /// </summary>
        static byte[] Bsw(int version, string mark = "M1")
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream, Encoding.ASCII);
            // The header is the version under test, then a zero short and a zero double.
            writer.Write(version);
            writer.Write((short)0);
            writer.Write(0.0);

            WriteMember(writer, 1, mark);
            // Three 'V' vertices of a right triangle in the XY plane.
            foreach (double[] point in new[] { new double[] { 0, 0, 0 }, new double[] { 1, 0, 0 }, new double[] { 0, 1, 0 } })
            {
                writer.Write('V');
                writer.Write(point[0]);
                writer.Write(point[1]);
                writer.Write(point[2]);
            }
            // Edges name vertices by 1-based numbers, 1 to 3, and go round the triangle.
            foreach (short[] edge in new[] { new short[] { 1, 2 }, new short[] { 2, 3 }, new short[] { 3, 1 } })
            {
                writer.Write('S');
                writer.Write(edge[0]);
                writer.Write(edge[1]);
            }
            writer.Write('P');
            writer.Write(0.0f);
            writer.Write(0.0f);
            writer.Write(1.0f);
            // The 'L' list names edges 1, 2 and 3 and ends with a 0.
            writer.Write('L');
            foreach (short edge in new short[] { 1, 2, 3, 0 })
            {
                writer.Write(edge);
            }

            // Member 2 reuses the mark but writes no vertices, so it can only get a solid by
            // sharing one. The 'F' tag ends the file.
            WriteMember(writer, 2, mark);
            writer.Write('F');
            writer.Flush();
            return stream.ToArray();
        }

        static ImportResult Import(byte[] content)
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".bsw");
            File.WriteAllBytes(path, content);
            BswImport importer = new BswImport(false);
            ImportResult result = ImportRunner.Run(importer, () => importer.AsynchronousReadBswFile(path));
            File.Delete(path);
            return result;
        }

        [Fact]
        public void MembersOfOneMarkShareTheSolidOfTheFirst()
        {
            ImportResult result = Import(Bsw(2));

            StruWalkerModel model = Assert.Single(result.Document.Models);
            Assert.Equal(StruWalkerModel.ModelSource.StruCadBsw, model.Source);
            Assert.Equal(2, model.Entities.Count);
            // Both members share the mark, so member 2's entity holds the very same body object as
            // member 1's.
            Assert.Same(model.Entities[0].Body, model.Entities[1].Body);

            int memberNumber;
            Assert.True(model.Entities[1].GetAttribute("MemberNumber", out memberNumber));
            Assert.Equal(2, memberNumber);
            string grade;
            Assert.True(model.Entities[0].Body.GetAttribute("Grade", out grade));
            Assert.Equal("S275", grade);
        }

        [Fact]
        public void LocalizedDummyMarkGivesNoMark()
        {
            // The second member, with no solid of its own, finds none by a dummy mark.
            ImportResult result = Import(Bsw(2, "мнимый"));

            // Only one entity is left: member 2, with no solid of its own, is dropped, and member
            // 1's body gets no Mark attribute.
            Entity member = Assert.Single(Assert.Single(result.Document.Models).Entities);
            string mark;
            Assert.False(member.Body.GetAttribute("Mark", out mark));
        }

        [Fact]
        public void NewerFileVersionIsRefused()
        {
            // Version 2 imports while version 5 is refused, with no document.
            ImportResult result = Import(Bsw(5));

            Assert.Null(result.Document);
            Assert.Equal("Bsw file version is invalid", result.ErrorMessage);
        }
    }
}
