/*
 * Tests saving and reopening StruWalkerDocument files. Roundtrip writes a document to a temporary
 * .bswx in the given format, reads it back with DeserializeFromFile and deletes the file. The
 * first test checks that models, shared bodies, parent entities, assemblies, attributes, colours,
 * translation, grid lines and annotations survive both GZipBinary and Binary. The other tests
 * check that a document set to an older file version reloads at that version, and that a file of
 * plain text is refused with InvalidDataException.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Shared.Utility;
using Xunit;

namespace TALLENEX.Tests.StruWalker
{
    public class DocumentFileTests
    {
        /// <summary>
        /// Returns the cuboid as a FacetedSolid without conversion; callers that need a BrepSolid
        /// convert it themselves.
        /// </summary>
        private static FacetedSolid Cuboid(double x, double y, double z)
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

        private static StruWalkerDocument Roundtrip(StruWalkerDocument document, StruWalkerDocument.FileFormat format)
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".bswx");
            try
            {
                // The read happens inside try, so the finally block deletes the file even when the
                // read throws.
                document.SerializeToFile(file, format, new AdditionalSerialisedData());
                return StruWalkerDocument.DeserializeFromFile(file, null);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Theory]
        [InlineData(StruWalkerDocument.FileFormat.GZipBinary)]
        [InlineData(StruWalkerDocument.FileFormat.Binary)]
        public void ASavedModelOpensWithTheSameEntitiesAssembliesAndAttributes(StruWalkerDocument.FileFormat format)
        {
            StruWalkerDocument document = new StruWalkerDocument();
            StruWalkerModel model = new StruWalkerModel(StruWalkerModel.ModelSource.StruwalkerBswx) { Name = "Frame" };
            model.AddAttributeDefinition("Mark", typeof(string));
            model.AddAttributeDefinition("Length", typeof(Length));
            model.AddAttributeDefinition("BodyType", typeof(Body.BodyType));
            model.ModelTranslation = new Vector3(1000, 0, 0);

            // One column body is shared by C1 and C2, and BodyType is set on the body rather than
            // on the entities.
            Body column = new Body(model, Cuboid(200, 200, 3000).ConvertToBrepSolid(FacetedSolid.StitchAction.NoStitch), true);
            column.SetAttribute("BodyType", Body.BodyType.Member);
            Body plate = new Body(model, Cuboid(300, 300, 20));
            Entity c1 = new Entity(model, column, Matrix4.Identity, Color.Cyan);
            c1.SetAttribute("Mark", "C1");
            c1.SetAttribute("Length", (Length)3000.0);
            // C2 sits at x 5000, and with the model translation of 1000 its world box starts at x
            // 6000.
            Entity c2 = new Entity(model, column, Matrix4.TranslationMatrix(new Vector3(5000, 0, 0)), Color.Cyan);
            c2.SetAttribute("Mark", "C2");
            // The base plate's ParentEntity is C1, and the reloaded plate must point at the
            // reloaded C1, not at a copy.
            Entity basePlate = new Entity(model, plate, Matrix4.Identity, Color.Lime) { ParentEntity = c1 };
            basePlate.Transparency = 100;
            model.AddEntity(c1);
            model.AddEntity(c2);
            model.AddEntity(basePlate);
            Assembly assembly = new Assembly(model);
            assembly.AddEntity(c1);
            assembly.AddEntity(basePlate);
            assembly.SetAttribute("Mark", "A1");
            model.AddAssembly(assembly);
            model.Grid.AddGridLine("A", new Vector3(0, 0, 0), new Vector3(0, 10000, 0));
            document.AddModel(model);
            // The annotation belongs to C2 and must come back linked to the reloaded C2.
            model.Annotations.Add(new Annotation(c2, new Vector3(5000, 0, 3000), new Vector3(5500, 0, 3500)) { OriginalText = "check", Category = "QA" });

            StruWalkerDocument loaded = Roundtrip(document, format);

            StruWalkerModel read = Assert.Single(loaded.Models);
            Assert.Equal("Frame", read.Name);
            Assert.Equal(model.Identifier, read.Identifier);
            // Entities keep their insertion order. The base plate has no Mark, so it reads as
            // null.
            Assert.Equal(new[] { "C1", "C2", null }, read.Entities.Select(e => e.Attributes.GetAttributeValue<string>("Mark")));
            Length length;
            Assert.True(read.Entities[0].GetAttribute("Length", out length));
            Assert.Equal(3000.0, length.Millimeters, 6);
            // Both columns must share one body instance after loading, just as before saving.
            Assert.Same(read.Entities[0].Body, read.Entities[1].Body);
            Body.BodyType bodyType;
            Assert.True(read.Entities[0].Body.GetAttribute("BodyType", out bodyType));
            Assert.Equal(Body.BodyType.Member, bodyType);
            Assert.Same(read.Entities[0], read.Entities[2].ParentEntity);
            Assert.Equal(100, read.Entities[2].Transparency);
            // The alpha is forced to 255 before comparing, so only the RGB part must still match
            // Lime.
            Assert.Equal(Color.Lime.ToArgb(), Color.FromArgb(255, read.Entities[2].DisplayColor).ToArgb());
            Assert.Equal(c1.InstanceID, read.Entities[0].InstanceID);

            Assembly readAssembly = Assert.Single(read.Assemblies);
            // The assembly must list the reloaded C1 and the base plate, in that order.
            Assert.Equal(new[] { read.Entities[0], read.Entities[2] }, readAssembly.Entities);
            Assert.Equal("A1", readAssembly.Attributes.GetAttributeValue<string>("Mark"));
            Assert.Same(readAssembly, read.Entities[0].ParentAssembly);

            Assert.Equal(new Vector3(1000, 0, 0), read.ModelTranslation);
            Box box = read.Entities[1].WorldBoundingBox;
            // 5000 from C2's own matrix plus 1000 from the model translation gives a minimum x of
            // 6000; the maximum z of 3000 is the column's height.
            Assert.Equal(6000.0, box.MinPoint.X, 6);
            Assert.Equal(3000.0, box.MaxPoint.Z, 6);
            Assert.Equal("A", Assert.Single(read.Grid.Lines).Label);
            Annotation annotation = Assert.Single(read.Annotations);
            Assert.Same(read.Entities[1], annotation.Entity);
            Assert.Equal("check", annotation.OriginalText);
        }

        [Fact]
        public void AFileOfAnOlderVersionIsWrittenInThatLayout()
        {
            StruWalkerDocument document = new StruWalkerDocument();
            StruWalkerModel model = new StruWalkerModel();
            Entity entity = new Entity(model, new Body(model, Cuboid(10, 10, 10)), Matrix4.Identity, Color.Red);
            entity.EdgeDisplayColor = Color.Blue;
            model.AddEntity(entity);
            document.AddModel(model);
            // Setting the file version to 14 makes the save use that version's layout.
            document.DocumentFileVersion = 14;

            StruWalkerDocument loaded = Roundtrip(document, StruWalkerDocument.FileFormat.Default);

            Assert.Equal(14, loaded.DocumentFileVersion);
            Assert.Equal(7, loaded.OriginalFileVersion);
            // Edge colours are kept from version 15 on; older files take the document's edge colour.
            Assert.Equal(loaded.EdgeColor.ToArgb(), loaded.Models[0].Entities[0].EdgeDisplayColor.ToArgb());
            // The eight corners of the box must survive the older layout, read from the body
            // extracted as a BrepSolid.
            Assert.Equal(8, loaded.Models[0].Entities[0].Body.ExtractBrepSolid().VertexList.Count());
        }

        [Fact]
        public void AFileThatIsNoDocumentIsRefused()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".bswx");
            File.WriteAllText(file, "not a model at all");
            try
            {
                // A file holding plain text instead of a document must throw InvalidDataException
                // rather than load.
                Assert.Throws<InvalidDataException>(() => StruWalkerDocument.DeserializeFromFile(file, null));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
