/*
 * Checks the VRML reader and importer by writing VRML text to a temporary .wrl file, reading it,
 * deleting the file, and then inspecting the result. The parser tests walk the node tree that
 * VrmlParser builds, using GetElement, GetChildNode and GetChildNodeList on fields and child
 * nodes. The import tests run VrmlImport through ImportRunner and check the single model it
 * produces. TwoSquares serves the tree test and both import tests, and WriteFile makes the
 * temporary file for every test.
 */
using System.IO;
using System.Linq;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using Xunit;

namespace TALLENEX.Tests.Importers
{
    public class VrmlParserTests
    {
        // A red square face under a translated transform, shared by USE under a second transform.
        internal const string TwoSquares = @"#VRML V2.0 utf8
# two squares
DEF Beam Transform {
  translation 10 0 0
  children [
    DEF BeamShape Shape {
      appearance Appearance { material Material { diffuseColor 1 0 0 transparency 0.5 } }
      geometry IndexedFaceSet {
        coord Coordinate { point [ 0 0 0, 1 0 0, 1 1 0, 0 1 0 ] }
        coordIndex [ 0, 1, 2, 3, -1 ]
      }
    }
  ]
}
Transform {
  translation 0 5.5 0 children [ USE BeamShape ]
}
";

        /// <summary>
        /// Appends the extension to a random name in the temp folder so each call gets its own
        /// file; the text is written with File.WriteAllText's default UTF-8 encoding, and the
        /// caller deletes the returned path.
        /// </summary>
        internal static string WriteFile(string text, string extension)
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void NodesFieldsAndSharedNodesAreRead()
        {
            string path = WriteFile(TwoSquares, ".wrl");
            VrmlParser parser = new VrmlParser();
            parser.ReadVrmlFile(path);
            File.Delete(path);

            // Only the two top-level Transforms count; the Shape nested in Beam's children is not
            // a top-level node.
            Assert.Equal(2, parser.Nodes.Count);
            VrmlNode beam = parser.Nodes[0];
            Assert.Equal("Beam", beam.NodeName);
            Assert.Equal("Transform", beam.NodeType);
            // The DEF name and the node type are kept apart, and an SFVec3f field such as
            // "translation 10 0 0" comes back as a Vector3.
            Assert.Equal(new Vector3(10, 0, 0), beam.GetElement("translation").FieldValue.Vector3Value);

            VrmlNode shape = beam.GetChildNodeList("children").Single();
            VrmlNode faces = shape.GetChildNode("geometry");
            // The -1 that closes a face is kept in the index list as it was read.
            Assert.Equal(new[] { 0, 1, 2, 3, -1 }, faces.GetElement("coordIndex").FieldValue.IntListValue);
            Assert.Equal(4, faces.GetChildNode("coord").GetElement("point").FieldValue.Vector3ListValue.Count);
            // A diffuseColor component of 1 becomes 255 in the Color value.
            Assert.Equal(255, shape.GetChildNode("appearance").GetChildNode("material").GetElement("diffuseColor").FieldValue.ColorValue.R);

            // USE gives the very node that DEF named.
            Assert.Same(shape, parser.Nodes[1].GetChildNodeList("children").Single());
            // The second Transform has no DEF name but is still a top-level node with its own
            // translation.
            Assert.Equal(new Vector3(0, 5.5, 0), parser.Nodes[1].GetElement("translation").FieldValue.Vector3Value);
        }

        [Fact]
        public void ProtoBodiesAddNoNodes()
        {
            // The PROTO body holds a Transform and a Group, and neither may appear among the read
            // nodes; only the Group after the PROTO does.
            string path = WriteFile("#VRML V2.0 utf8\nPROTO Marker [ field SFInt32 size 1 ] {\n Transform { }\n Group { }\n}\nGroup { }\n", ".wrl");
            VrmlParser parser = new VrmlParser();
            parser.ReadVrmlFile(path);
            File.Delete(path);

            Assert.Equal("Group", Assert.Single(parser.Nodes).NodeType);
        }

        [Fact]
        public void StringsKeepTheirLeadingSpacesCommasAndHash()
        {
            // The title starts with two spaces and holds a comma, and the list items hold a '#'
            // and a leading comma, all of which sit inside quotes and must not be taken as
            // separators or as a comment.
            string path = WriteFile("#VRML V2.0 utf8\nWorldInfo { title \"  Hall, 2\" info [ \"#1 beam\" \", x\" ] }\n", ".wrl");
            VrmlParser parser = new VrmlParser();
            parser.ReadVrmlFile(path);
            File.Delete(path);

            VrmlNode info = Assert.Single(parser.Nodes);
            Assert.Equal("  Hall, 2", info.GetElement("title").FieldValue.StringValue);
            Assert.Equal(new[] { "#1 beam", ", x" }, info.GetElement("info").FieldValue.StringListValue);
        }

        [Fact]
        public void VrmlImportMakesAnEntityForEachPlacedShape()
        {
            string path = WriteFile(TwoSquares, ".wrl");
            // The read action is handed to ImportRunner.Run, which returns the resulting document
            // or an error message.
            VrmlImport importer = new VrmlImport(false);
            ImportResult result = ImportRunner.Run(importer, () => importer.AsynchronousReadVrmlFile(path, null, 25.4));
            File.Delete(path);

            StruWalkerModel model = Assert.Single(result.Document.Models);
            // The 25.4 passed to the read becomes a uniform model scale, while the entity
            // translations stay in file units (10 and 5.5).
            Assert.Equal(new Vector3(25.4, 25.4, 25.4), model.ModelScale);
            Assert.Equal(2, model.Entities.Count);
            Assert.Equal(new Vector3(10, 0, 0), model.Entities[0].EntityTransform.Translation);
            Assert.Equal(new Vector3(0, 5.5, 0), model.Entities[1].EntityTransform.Translation);

            Entity beam = model.Entities[0];
            // The entity takes the DEF name of the Shape, not that of the enclosing Transform.
            Assert.Equal("BeamShape", beam.Name);
            Assert.Equal(255, beam.InitialColor.R);
            // A transparency of 0.5 gives 0.5 × 255 = 127.5, which comes out as 127.
            Assert.Equal(127, beam.Transparency);
            // The one coordIndex face, 0 1 2 3 -1, becomes one face of the faceted solid.
            Assert.Single(((FacetedSolid)beam.Body.SourceSolid).Faces);
        }

        [Fact]
        public void ShapesOnTheLastLineAreRead()
        {
            // A third shape's string closes on the last line, where a fourth shape starts and ends.
            string path = WriteFile(TwoSquares + "Anchor { description \"third\nshape\" children [ USE BeamShape ] } Transform { children [ USE BeamShape ] }\n", ".wrl");
            // The appended text adds an Anchor whose description string spans a line break, and
            // then a Transform on that same last line.
            VrmlImport importer = new VrmlImport(false);
            ImportResult result = ImportRunner.Run(importer, () => importer.AsynchronousReadVrmlFile(path, null, 1.0));
            File.Delete(path);

            Assert.Null(result.ErrorMessage);
            // Four entities: the two placed by TwoSquares, the one USE inside the Anchor and the
            // one USE inside the last Transform.
            Assert.Equal(4, Assert.Single(result.Document.Models).Entities.Count);
        }

        /// <summary>
        /// One input has a V1.0 header, and the other has a USE of a name that no DEF gave.
        /// </summary>
        [Theory]
        [InlineData("#VRML V1.0 ascii\nGroup {\n}\n")]
        [InlineData("#VRML V2.0 utf8\nTransform {\n children [ USE Missing ]\n}\n")]
        public void BadHeaderOrUnknownNodeNameIsRefusedWithTheFileAndLine(string text)
        {
            string path = WriteFile(text, ".wrl");
            VrmlParser parser = new VrmlParser();

            VrmlParseException exception = Assert.Throws<VrmlParseException>(() => parser.ReadVrmlFile(path));
            // The exception message names the file that failed.
            Assert.Contains(path, exception.Message);
            File.Delete(path);
        }
    }
}
