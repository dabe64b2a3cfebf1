/*
 * Reads a connection text file into typed records and checks both the values it keeps and the
 * errors it raises. The sample mixes a comment line, a lowercase section name, a list with a comma
 * and an unknown section, and the first test reads it from a temp file by path. The theory feeds
 * short broken texts through the TextReader overload and expects InvalidDataException messages
 * that begin with the offending line number.
 */
using System.Collections.Generic;
using System.IO;
using StruMacFile;
using StruMacFile.Records;
using Xunit;

namespace TALLENEX.Tests.BIMConnect
{
    public class StruCntFileTests
    {
        private const string EndPlateFile = @"# end plate connection, made by hand
[HEADER]
DatType = EC3
[CONNECTION_TYPE]
Name = Beam2ColumnBoltedTopEdge
ConnectionType = 3
[COLUMN]
Column.Section.Profile.Type = I
Column.Section.Profile.Values = 300 300 11 19 27
[end_plate_beam_left]
Plate.Height = 480
Plate.Width = 220
Plate.Thickness = 20
Plate.Grade = S355
Dtop = -40
[BOLTGRIDTABLE_END_PLATE_LEFT]
Bolt.Diameter = 20
Dy = 50
DistColumns = 120
DistRows = 90, 200 90
[TRANSVERSE_STIFFENER_1]
Category = MORRIS
Flush = RIGHT
BelowBoltRow = 2
Thickness = 12
[RIB_PLATE_1]
Category = STIFFLEFT
List = 1:30 3:25.5
[SOMETHING_ELSE]
Whatever = 1
";

        [Fact]
        public void AHandMadeConnectionFileIsRead()
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, EndPlateFile);
                StruCntFile file = StruCntFile.Read(path);

                // Section names are upper-cased and kept in file order, and SOMETHING_ELSE is left
                // out of the records.
                Assert.Equal(new[] { "HEADER", "CONNECTION_TYPE", "COLUMN", "END_PLATE_BEAM_LEFT", "BOLTGRIDTABLE_END_PLATE_LEFT", "TRANSVERSE_STIFFENER_1", "RIB_PLATE_1" }, file.FileRecords.Keys);
                Assert.Equal(DESIGN_CODE.EC3, file.Header.DatType);
                Assert.Equal(new object[] { "Beam2ColumnBoltedTopEdge", 3 }, new object[] { file.ConnectionType.Name, file.ConnectionType.ConnectionType });
                // Profile values 300 300 11 19 27 map to height, width, web, flange and radius, so
                // the web (11) comes before the flange (19) in the file.
                Assert.Equal(new[] { 300.0, 19.0, 11.0, 27.0 }, new[] { file.Column.Column.Section.Profile.Height, file.Column.Column.Section.Profile.FlangeThickness, file.Column.Column.Section.Profile.WebThickness, file.Column.Column.Section.Profile.Radius });
                Assert.Equal(new object[] { 480.0, 220.0, 20.0, "S355", -40.0, "END_PLATE_BEAM_LEFT" }, new object[] { file.EndPlateBmLeft.Plate.Height, file.EndPlateBmLeft.Plate.Width, file.EndPlateBmLeft.Plate.Thickness, file.EndPlateBmLeft.Plate.Grade, file.EndPlateBmLeft.Dtop, file.EndPlateBmLeft.KeyWord });
                Assert.Null(file.EndPlateBmRight);

                StruCntBoltgridTableRec table = file.BoltgridTableEndPlateLeft;
                // Rows is not in the file: DistRows "90, 200 90" gives three gaps and so 4 rows,
                // with the comma read like a space.
                Assert.Equal(new object[] { 20.0, 50.0, 4 }, new object[] { table.Bolt.Diameter, table.Dy, table.Rows });
                Assert.Equal(new[] { 90.0, 200.0, 90.0 }, table.DistRows);

                // TransverseStiffenerEC3 picks the stiffener by category, and a record read from
                // the file is Present.
                StruCntMorrisRec morris = Assert.IsType<StruCntMorrisRec>(file.TransverseStiffenerEC3(TRANSVERSE_CATEGORY.MORRIS));
                Assert.Equal(new object[] { TRANSVERSE_FLUSH.RIGHT, 2, 12.0, true }, new object[] { morris.Flush, morris.BelowBoltRow, morris.Thickness, morris.Present });
                StruCntRibPlateRec rib = (StruCntRibPlateRec)file.FileRecords["RIB_PLATE_1"];
                // Each index:value pair in List becomes one dictionary entry.
                Assert.Equal(new Dictionary<int, double> { { 1, 30.0 }, { 3, 25.5 } }, rib.List);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Theory]
        [InlineData("Dtop = 5\n[END_PLATE_BEAM_LEFT]\n", 1)]
        [InlineData("[END_PLATE_BEAM_LEFT]\nDtop = 5\nRows = 2\n", 3)]
        [InlineData("[END_PLATE_BEAM_LEFT]\n\nDtop = five\n", 3)]
        [InlineData("[HEADER]\nDatType = DIN\n", 2)]
        [InlineData("[HEADER]\n[HEADER]\n", 2)]
        public void ALineThatIsNotUnderstoodIsRefusedByNumber(string text, int line)
        {
            InvalidDataException ex = Assert.Throws<InvalidDataException>(() => StruCntFile.Read(new StringReader(text)));
            Assert.StartsWith(string.Format("Line {0}:", line), ex.Message);
        }
    }
}
