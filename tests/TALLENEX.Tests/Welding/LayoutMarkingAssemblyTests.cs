/*
 * Checks that marking an assembly draws the stiffener's footprint onto the main plate's NC data.
 * Both plates get NC text, the plate's DSTV data is read, and the marker writes into it. The test
 * then reads back one comment block that holds one closed scribe outline.
 */
using System.Linq;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Applications.StruWalker.Controls.LayoutMarking;
using TALLENEX.DSTV;
using TALLENEX.StruCam;
using Xunit;

namespace TALLENEX.Tests.Welding
{
    public class LayoutMarkingAssemblyTests
    {
        [Fact]
        public void StiffenerFootprintIsMarkedOnTheMainPlate()
        {
            var test = new WeldTestModel();
            test.AttachNc(test.Plate, "p1.nc1", WeldTestModel.PlateNc("P1", 400, 200, 10));
            test.AttachNc(test.Stiffener, "s1.nc1", WeldTestModel.PlateNc("S1", 300, 100, 10));
            DstvData data = test.Plate.GetDstvDataForEntity();

            new AssemblyLayoutMarking(new LayoutMarkingSettings()).MarkAssembly(test.Assembly, test.Plate, data);

            DstvCommentBlock block = Assert.Single(data.CommentBlocks);
            DstvScribeContour outline = Assert.IsType<DstvScribeContour>(Assert.Single(block.ItemsInBlock));
            Assert.Equal(Face.BackFace, outline.Face);
            // There are five points because the outline closes on its first point. In NC terms the
            // plate's world y of -100..100 runs 0..200, so the stiffener's thickness at world y
            // -5..5 lands at 95..105, while its length along x, 50..350, carries over unchanged.
            Assert.Equal(5, outline.MarkPoint.Count);
            Assert.Equal(50.0, outline.MarkPoint.Min(p => p.X), 6);
            Assert.Equal(350.0, outline.MarkPoint.Max(p => p.X), 6);
            Assert.Equal(95.0, outline.MarkPoint.Min(p => p.Y), 6);
            Assert.Equal(105.0, outline.MarkPoint.Max(p => p.Y), 6);
        }
    }
}
