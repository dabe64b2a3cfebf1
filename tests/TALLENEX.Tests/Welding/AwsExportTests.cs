/*
 * Welds a stiffener to a plate, both carrying NC data, then exports the assembly to XML. The test
 * checks the connection, its two weld points, the weld type and each part's NC workpiece.
 */
using System.IO;
using System.Xml;
using TALLENEX.Applications.StruWalker.Controls.AWS;
using TALLENEX.Applications.StruWalker.Controls.Welding;
using TALLENEX.Shared.Utility;
using Xunit;

namespace TALLENEX.Tests.Welding
{
    public class AwsExportTests
    {
        private static WeldTestModel WeldedModel(string mainCode)
        {
            var test = new WeldTestModel();
            // Only the plate's NC data gets the main code passed in.
            test.AttachNc(test.Plate, "p1.nc1", WeldTestModel.PlateNc("P1", 400, 200, 10, mainCode));
            test.AttachNc(test.Stiffener, "s1.nc1", WeldTestModel.PlateNc("S1", 300, 100, 10));
            // Makes one weld along the edge the two parts share, with Around off.
            new AssemblyWelding(test.Assembly).CreateWeld(test.Plate, test.Stiffener, WeldTestModel.SharedEdge, new WeldInputData { Around = false });
            return test;
        }

        [Fact]
        public void AwsExportWritesTheConnectionWithItsWeldLine()
        {
            WeldTestModel test = WeldedModel("I");
            var welding = new AssemblyWelding(test.Assembly);
            string file = Path.Combine(Path.GetTempPath(), "aws-" + System.Guid.NewGuid().ToString("N") + ".xml");

            new AwsExport().Export(UnitsOfMeasurement.Metric, test.Assembly, welding, file);

            var xml = new XmlDocument();
            xml.Load(file);
            XmlElement connection = Assert.IsType<XmlElement>(xml.SelectSingleNode("/Description/Connection"));
            // The connection names the stiffener as its child part by instance ID.
            Assert.Equal(test.Stiffener.InstanceID, connection.GetAttribute("ChildPartID"));
            XmlNodeList points = connection.SelectNodes("Weldline/WeldPoints/Point");
            // The weld line along the shared edge is exported as exactly two points.
            Assert.Equal(2, points.Count);
            Assert.Equal("Fillet", connection.SelectSingleNode("Weldline/WeldProperties/@Type").Value);
            Assert.NotNull(xml.SelectSingleNode("/Description/MainPart/NC/workpiece"));
            Assert.NotNull(xml.SelectSingleNode("/Description/ChildPart/NC/workpiece"));
        }
    }
}
