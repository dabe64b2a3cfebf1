/*
 * Writes CadHeaderFile sections to a temp file and a CadTableFile to a temp folder, then reads
 * both back. The sections are written and read in the same order: version, layers and levels,
 * UCSs, blocks, font names. Null placeholders at the start of lists come back as null.
 */
using System.Collections.Generic;
using System.IO;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.StruCad.ModelManagerContainers;
using Xunit;

namespace TALLENEX.Tests.StruCad
{
    public class CadHeaderFileTests
    {
        [Fact]
        public void AHeaderWrittenToCadTblIsReadBack()
        {
            Layer layer = new Layer { Name = "STEEL", Colour = 3, Visible = true, Frozen = true, Style = LineProperty.Type.Dashed, Thickness = 2, UniqueRecordID = 11 };
            // Level wraps a layer with an elevation and goes into the same list as plain layers;
            // it must come back as a Level, not a plain Layer.
            Level level = new Level(new Layer { Name = "L1", Colour = 5 }, 3500.0) { Model = true };
            UCS ucs = new UCS { Name = "Front", UniqueRecordID = 4 };
            ucs.Origin[2] = 100.0;
            ucs.XAxis[0] = 1.0;
            Block2D block = new Block2D { Name = "TITLE", Count = 12 };
            block.Origin[1] = 25.5;

            string path = Path.GetTempFileName();
            try
            {
                CadHeaderFile writer = new CadHeaderFile();
                Assert.True(writer.CreateFile(path));
                writer.WriteVersion("1.5");
                // The leading null keeps index 0 empty, so the layer read back at index 1 is STEEL
                // and at index 2 the level.
                writer.WriteLayersAndLevels(new List<Layer> { null, layer, level });
                writer.WriteUCSs(new List<UCS> { null, ucs });
                writer.WriteBlocks(new List<Block2D> { block });
                writer.WriteFontNames(new List<string> { "Arial", "Courier New" });
                writer.CloseFile();

                CadHeaderFile reader = new CadHeaderFile();
                Assert.True(reader.OpenFile(path));
                // The version written as the text "1.5" is read back as the number 1.5.
                Assert.Equal(1.5, reader.ReadVersion());
                List<Layer> layers = reader.ReadLayersAndLevels();
                List<UCS> ucss = reader.ReadUCSs();
                List<Block2D> blocks = reader.ReadBlocks();
                List<string> fonts = reader.ReadFontNames();
                // The reads above run in the same order as the writes, all on the one open file.
                reader.CloseFile();

                Assert.Null(layers[0]);
                Layer l = layers[1];
                Assert.Equal(new object[] { "STEEL", 3, true, true, LineProperty.Type.Dashed, 2, 11 }, new object[] { l.Name, l.Colour, l.Visible, l.Frozen, l.Style, l.Thickness, l.UniqueRecordID });
                Level lv = Assert.IsType<Level>(layers[2]);
                Assert.Equal(new object[] { "L1", 5, 3500.0, true }, new object[] { lv.Name, lv.Colour, lv.Elevation, lv.Model });
                Assert.Equal("Front", ucss[1].Name);
                Assert.Equal(100.0, ucss[1].Origin[2]);
                Assert.Equal(1.0, ucss[1].XAxis[0]);
                Assert.Equal(new object[] { "TITLE", 12, 25.5 }, new object[] { blocks[0].Name, blocks[0].Count, blocks[0].Origin[1] });
                Assert.Equal(new[] { "Arial", "Courier New" }, fonts);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void TableStringsWrittenToATableFileAreReadBack()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                CadTableFile table = new CadTableFile(folder);
                // The same file name and 24 go to both the write and the read. The null at index 0
                // survives as null, giving three entries.
                table.WriteTableFile(new List<TableString> { null, new TableString("UB 203x133x25"), new TableString("S355") }, "sizes.tbl", 24);

                IList<TableString> read = table.ReadTableFile("sizes.tbl", 24);
                Assert.Null(read[0]);
                Assert.Equal(new[] { "UB 203x133x25", "S355" }, new[] { read[1].Text, read[2].Text });
                Assert.Equal(3, read.Count);
            }
            finally
            {
                // The recursive delete removes the folder together with the table file.
                Directory.Delete(folder, true);
            }
        }
    }
}
