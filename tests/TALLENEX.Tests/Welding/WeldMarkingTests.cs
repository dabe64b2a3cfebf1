/*
 * Checks weld marking export. A plate and a stiffener get NC data and one single-sided weld along
 * their shared edge. The weld marks are then written into the plate's DSTV data, and their face,
 * leg line and extra diagram strokes are checked.
 */
using System.Linq;
using TALLENEX.Applications.StruWalker;
using TALLENEX.Applications.StruWalker.Controls.LayoutMarking;
using TALLENEX.Applications.StruWalker.Controls.WeldMarking;
using TALLENEX.Applications.StruWalker.Controls.Welding;
using TALLENEX.DSTV;
using TALLENEX.StruCam;
using Xunit;

namespace TALLENEX.Tests.Welding
{
    public class WeldMarkingTests
    {
        private static WeldTestModel WeldedModel(string mainCode)
        {
            var test = new WeldTestModel();
            // mainCode sets the plate's NC profile code; the only caller passes B.
            test.AttachNc(test.Plate, "p1.nc1", WeldTestModel.PlateNc("P1", 400, 200, 10, mainCode));
            test.AttachNc(test.Stiffener, "s1.nc1", WeldTestModel.PlateNc("S1", 300, 100, 10));
            new AssemblyWelding(test.Assembly).CreateWeld(test.Plate, test.Stiffener, WeldTestModel.SharedEdge, new WeldInputData { Around = false });
            return test;
        }

        [Fact]
        public void WeldMarksGoOntoTheMainPartsFaceAsScribeLines()
        {
            WeldTestModel test = WeldedModel("B");
            DstvData data = test.Plate.GetDstvDataForEntity();

            new WeldMarkingDSTVExport().MarkWelds(new AssemblyMarking(test.Assembly), test.Plate, data);

            // The stiffener stands on the side of the plate at thickness 10: the back face.
            Assert.NotEmpty(data.MarkContours);
            Assert.All(data.MarkContours, mark => Assert.Equal(Face.BackFace, mark.Face));
            DstvCommentBlock legBlock = Assert.Single(data.CommentBlocks);
            DstvScribeContour legMark = Assert.IsType<DstvScribeContour>(Assert.Single(legBlock.ItemsInBlock));
            // The leg line covers the weld's 300 along x, from 50 to 350, at NC y 95, which is
            // world y -5 shifted by the plate's 100. Rounding to six places lets exact array
            // equality hold.
            Assert.Equal(new[] { 50.0, 350.0 }, legMark.MarkPoint.Select(p => System.Math.Round(p.X, 6)).ToArray());
            Assert.All(legMark.MarkPoint, p => Assert.Equal(95.0, p.Y, 6));
            // The diagram's strokes come on top of the leg line.
            Assert.True(data.MarkContours.Count > 5);
        }
    }
}
