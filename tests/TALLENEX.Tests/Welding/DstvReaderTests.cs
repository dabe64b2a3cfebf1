/*
 * Feeds hand-written NC1 text to the DSTV reader and checks the data it builds: header fields,
 * outer and inner contours, holes and slots, marks, face changes, notches and bend lines.
 */
using System.IO;
using System.Linq;
using TALLENEX.DSTV;
using TALLENEX.StruCam;
using Xunit;

namespace TALLENEX.Tests.Welding
{
    public class DstvReaderTests
    {
        // A 10 mm plate 500 x 200 with a rounded corner, a round inner cut-out, one hole, one
        // slot and a marking line.
        private const string PlateNc1 =
@"ST
** made by hand
  ORDER1
  DRG-7
  1
  P12
  S355
  2
  PL10
  B
  500.00
  200.00
  10.00
  10.00
  10.00
  0.00
  78.50
  1.00
  0.00
  0.00
  0.00
  0.00
AK
  v      0.00u     0.00     0.00
  v    500.00      0.00    20.00
  v    500.00    200.00     0.00
  v      0.00    200.00     0.00
  v      0.00      0.00     0.00
IK
  v    240.00    100.00    10.00
  v    260.00    100.00    10.00
  v    240.00    100.00     0.00
BO
  v     50.00s    50.00    22.00
  v    400.00     50.00    18.00     0.00l    40.00     0.00     90.00
KO
  v    100.00    150.00     0.00
  v    300.00    150.00     0.00
EN
";

        /// <summary>
        /// The reader takes a file path, so the text goes to a temp file, which is deleted even
        /// when reading throws.
        /// </summary>
        private static DstvData Read(string text)
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, text);
                var reader = new TALLENEX.DstvReader.Reader();
                reader.Read(file);
                return reader.ProcessAsDstvFile();
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ReadsHeaderContoursHolesAndMarks()
        {
            DstvData data = Read(PlateNc1);

            // The header lines are read by position: the order, a quantity of 2, and shape code B
            // read as a plate 500 long and 200 high.
            Assert.Equal("ORDER1", data.Header.Order);
            Assert.Equal(2, data.Header.Quantity);
            Assert.Equal(DstvUtility.Shape.Plate, data.Header.Shape);
            Assert.Equal(500.0, data.Header.Length);
            Assert.Equal(200.0, data.Header.ProfileHeight);
            Assert.False(data.HasBendLines);

            DstvContour outer = Assert.Single(data.ExternalContours);
            Assert.Equal(Face.FrontFace, outer.Face);
            // The last AK point repeats the first, so a four-corner outline has five points.
            Assert.Equal(5, outer.ContourPoints.Count);
            // The third value on the second AK line, 20, is read as that corner's radius.
            Assert.Equal(20.0, outer.ContourPoints[1].Radius);
            Assert.False(outer.HasBevelData);

            // The IK block becomes one internal contour of three points.
            DstvContour inner = Assert.Single(data.InternalContours);
            Assert.Equal(DstvContour.ContourType.INTERNAL, inner.TypeOfContour);
            Assert.Equal(3, inner.ContourPoints.Count);

            // Each BO line is one hole. The plain one has diameter 22; the line with the "l"
            // suffix and extra values is a slot of width 40 at 90 degrees.
            Assert.Equal(2, data.Holes.Count);
            Assert.False(data.Holes[0].IsASlot);
            Assert.Equal(22.0, data.Holes[0].Diameter);
            Assert.True(data.Holes[1].IsASlot);
            Assert.Equal(40.0, data.Holes[1].SlotWidth);
            Assert.Equal(90.0, data.Holes[1].Angle);

            // The KO block becomes one mark contour through x 100 and 300.
            DstvScribeContour mark = Assert.Single(data.MarkContours);
            Assert.Equal(new[] { 100.0, 300.0 }, mark.MarkPoint.Select(p => p.X).ToArray());
        }

        [Fact]
        public void FaceChangeStartsANewContourAndNotchSuffixIsRead()
        {
            DstvData data = Read(
@"ST
  O
  D
  1
  B1
  S275
  1
  HEA200
  I
  1000
  190
  200
  10
  6.5
AK
  v      0.00      0.00     0.00
  v     20.00t     0.00     0.00
  o      0.00      0.00     0.00
  o   1000.00      0.00     0.00
KA
  v    500.00      0.00    90.00
EN
");
            Assert.Equal(DstvUtility.Shape.UC, data.Header.Shape);
            // The face letter changes from v to o partway through the AK block, which splits it
            // into a front contour and a top contour.
            Assert.Equal(new[] { Face.FrontFace, Face.TopFace }, data.ExternalContours.Select(c => c.Face).ToArray());
            // The "t" suffix on the second point is read as a tee notch.
            Assert.Equal(DstvUtility.NotchType.Tee, data.ExternalContours[0].ContourPoints[1].Notch);
            // The KA block makes the data report bend lines.
            Assert.True(data.HasBendLines);
        }
    }
}
