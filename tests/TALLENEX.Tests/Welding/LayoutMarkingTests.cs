using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Applications.StruWalker.Controls.LayoutMarking;
using TALLENEX.Applications.StruWalker.Controls.WeldMarking;
using TALLENEX.Applications.StruWalker.Controls.Welding;
using TALLENEX.Applications.StruWalker.Core.LayoutMarking;
using TALLENEX.DSTV;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Shared.Utility;
using TALLENEX.StruCam;
using Xunit;
using Face = TALLENEX.StruCam.Face;

namespace TALLENEX.Tests.Welding
{
    public class LayoutMarkingTests
    {
        // A closed 200 x 100 outline on the front face.
        private static DstvScribeContour Rectangle()
        {
            var contour = new DstvScribeContour(DstvScribeContour.MarkType.KO) { Face = Face.FrontFace };
            // The fifth point repeats the first, so the outline is closed: it runs +x along y = 0,
            // then comes back in -x along y = 100.
            foreach (var xy in new[] { new[] { 0.0, 0.0 }, new[] { 200.0, 0.0 }, new[] { 200.0, 100.0 }, new[] { 0.0, 100.0 }, new[] { 0.0, 0.0 } })
            {
                contour.MarkPoint.Add(new DstvScribePoint { X = xy[0], Y = xy[1] });
            }
            return contour;
        }

        /// <summary>
        /// Highest keeps one contour, High two, Medium four, and Lowest none, with four pop marks
        /// put in their place.
        /// </summary>
        [Theory]
        [InlineData(PROFILEMARKINGWITHOUTHOLES.Highest, 1, 0)]
        [InlineData(PROFILEMARKINGWITHOUTHOLES.High, 2, 0)]
        [InlineData(PROFILEMARKINGWITHOUTHOLES.Medium, 4, 0)]
        [InlineData(PROFILEMARKINGWITHOUTHOLES.Lowest, 0, 4)]
        public void PlateOutlineIsReducedToTheMarkingLevel(PROFILEMARKINGWITHOUTHOLES level, int contours, int popMarks)
        {
            var marks = new List<DstvScribeContour>();
            var mainPart = new DstvData();

            // Marks go into the list and pop marks into the main part's holes; the last argument,
            // 30, is the length of each side line, as the next test's numbers show.
            new MarkBShape().MarkBShapeDraw(marks, mainPart, level, Rectangle(), 30);

            Assert.Equal(contours, marks.Count);
            Assert.Equal(popMarks, mainPart.Holes.Count(hole => hole.IsAPopMark()));
        }

        [Fact]
        public void SideLinesAreCentredAtAQuarterAndThreeQuartersOfTheLongSides()
        {
            var marks = new List<DstvScribeContour>();

            new MarkBShape().MarkBShapeDraw(marks, new DstvData(), PROFILEMARKINGWITHOUTHOLES.Medium, Rectangle(), 30);

            // Each line is 30 long and centred at a quarter and three quarters of the 200 side, x
            // = 50 and x = 150. The first two start at 50 - 15 = 35 and 150 - 15 = 135. The last
            // two start at 150 + 15 = 165 and 50 + 15 = 65, running -x as the outline's upper side
            // does.
            Assert.Equal(new[] { 35.0, 135.0, 165.0, 65.0 }, marks.Select(mark => mark.MarkPoint[0].X).ToArray());
        }

        // An angle 100 high and 80 wide with 10 thick legs, as the end face of a part whose x
        // runs along it, centred on its section.
        private static TALLENEX.Shared.Geometry.SolidModel.Face AngleSection()
        {
            TALLENEX.Shared.Geometry.SolidModel.Face face;
            // All six points lie at x = 0, so the face is the section seen along the part's x. The
            // leg along z spans -40..40 at y -50..-40, and the leg along y spans -50..50 at z
            // -40..-30.
            Construct.MakePolygonFace(new[]
            {
                new Vector3(0, -50, -40), new Vector3(0, -50, 40), new Vector3(0, -40, 40),
                new Vector3(0, -40, -30), new Vector3(0, 50, -30), new Vector3(0, 50, -40)
            }, out face);
            return face;
        }

        private static DstvData AngleData()
        {
            var data = new DstvData();
            // The header sizes match the section's extents: 100 along y and 80 along z.
            data.Header.ProfileHeight = 100;
            data.Header.FlangeWidth = 80;
            return data;
        }

        [Fact]
        public void AngleAtLowestLevelGetsPunchMarksAtTheCornersOfItsBackAndEdge()
        {
            var mainPart = new DstvData();
            var marks = new List<DstvScribeContour>();
            TALLENEX.Shared.Geometry.SolidModel.Face section = AngleSection();
            // Key points come from the same section the marker is given, keeping only each tuple's
            // position.
            List<Vector3> points = TALLENEX.Applications.StruWalker.Controls.AWS.DstvPlateOrientation.GetBimReviewKeyPoints(section).Select(p => p.Item1).ToList();

            new MarkLShape().MarkLShapeDraw(PROFILEMARKINGWITHOUTHOLES.Lowest, Matrix3.Identity, new Vector3(100, 50, 40), null,
                marks, mainPart, AngleData(), new DstvScribeContour(), points, section, Face.FrontFace, DstvScribeContour.MarkType.PU);

            Assert.Empty(marks);
            // The expected values match the section moved by (100, 50, 40): every X equals 100,
            // and the section's y range of -50..50 becomes 0..100. The order of the holes is
            // checked as well.
            Assert.Equal(new[] { "100,100", "100,100", "100,0" }, mainPart.Holes.Select(h => h.X + "," + h.Y).ToArray());
        }

        [Fact]
        public void ShortOutlineOfAnISectionIsMarkedWhole()
        {
            var marks = new List<DstvScribeContour>();
            var outline = new DstvScribeContour();
            TALLENEX.Shared.Geometry.SolidModel.Face section = AngleSection();
            List<Vector3> points = TALLENEX.Applications.StruWalker.Controls.AWS.DstvPlateOrientation.GetBimReviewKeyPoints(section).Select(p => p.Item1).ToList();

            new MarkIShape().MarkIShapeNoHolesDraw(PROFILEMARKINGWITHOUTHOLES.Lowest, Matrix3.Identity, Vector3.Zero, null,
                marks, new DstvData(), AngleData(), points, section, Face.FrontFace, DstvScribeContour.MarkType.PU, outline);

            Assert.Same(outline, Assert.Single(marks));
        }

        [Fact]
        public void SecondaryProfileIsPlacedOnTheMainPartsNcOrigin()
        {
            var test = new WeldTestModel();
            test.AttachNc(test.Plate, "p1.nc1", WeldTestModel.PlateNc("P1", 400, 200, 10));
            test.AttachNc(test.Stiffener, "s1.nc1", WeldTestModel.PlateNc("S1", 300, 100, 10, "L"));
            var transformation = new DstvTransformation(test.Plate);
            var placed = new Dictionary<Entity, SeconardaryPartTransformations>();

            // The adjustment (0, 100, 5) undoes the plate's centring offset (0, -100, -5),
            // bringing its lower corner to the NC origin.
            Vector3 adjustment = transformation.GetMainMemberTranslationAdjustment(test.Plate.GetDstvDataForEntity());
            // The failure dictionary starts empty, and the stiffener's origin (50, 5, 5) plus the
            // adjustment gives the expected (50, 105, 10).
            transformation.CreateDstvTransformationsForSecondaryParts(new Dictionary<Guid, WeldLayoutPlacementResult>(), adjustment, placed, new List<Entity> { test.Stiffener });

            Assert.Equal(new Vector3(0, 100, 5), adjustment);
            Assert.Equal(new Vector3(50, 105, 10), placed[test.Stiffener].DstvSecondaryPartToDstvMain.Translation);
        }

        [Fact]
        public void SecondaryPartWithBendsIsRecordedAsAFailure()
        {
            var test = new WeldTestModel();
            // Replace inserts a KA block with one bend line before the EN end marker; EN occurs
            // only once in PlateNc's text.
            test.AttachNc(test.Stiffener, "s1.nc1", WeldTestModel.PlateNc("S1", 300, 100, 10).Replace("EN", "KA\n  v 150.00 0.00 90.00\nEN"));
            var failures = new Dictionary<Guid, WeldLayoutPlacementResult>();

            new DstvTransformation(test.Plate).FilterOutSecondaryPartsWithUnSupportedDstv(new List<Entity> { test.Stiffener }, failures);

            // Failures are keyed by the Guid parsed from the part's InstanceID.
            Assert.Equal(WeldLayoutPlacementResult.FAIL_BendsInDSTV, failures[new Guid(test.Stiffener.InstanceID)]);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void LayoutMarksAreWrittenWithOrWithoutAnOptionsFile(bool withOptions)
        {
            var test = new WeldTestModel();
            test.AttachNc(test.Plate, "p1.nc1", WeldTestModel.PlateNc("P1", 400, 200, 10));
            test.AttachNc(test.Stiffener, "s1.nc1", WeldTestModel.PlateNc("S1", 300, 100, 10));
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // The program's options file, where LayoutMarkingSettings reads it; what was there is put back.
            string options = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BrivoRix Ltd\\BIMReview\\"), "BIMReviewOptions.xml");
            // Null records that no file existed, so the finally block deletes the file rather than
            // rewriting it.
            byte[] before = File.Exists(options) ? File.ReadAllBytes(options) : null;
            try
            {
                // Deleting first makes the false case run with no options file at all, whatever
                // the machine had.
                File.Delete(options);
                if (withOptions)
                {
                    // Some of what Tools > Options writes: it writes no profile lists.
                    Directory.CreateDirectory(Path.GetDirectoryName(options));
                    var settings = new SettingsFile(options);
                    settings.AddOrUpdateSetting("Units", UnitsOfMeasurement.Metric);
                    settings.AddOrUpdateSetting("PlateCentrelineLength", 100.0);
                    settings.AddOrUpdateSetting("LayoutScribeMarkBlock", DstvScribeBlockEnum.PU);
                    Assert.True(settings.Write());
                }

                // The returned string is handed to GetDstvData below to read the written marks
                // back.
                string written = new WeldingEnvironment(test.Assembly).ExportLayoutMarks(folder);

                // The stiffener's footprint, as a scribe outline on the main plate.
                Assert.Equal(5, Assert.Single(DstvDataExtensions.GetDstvData(written).MarkContours).MarkPoint.Count);
            }
            finally
            {
                if (before == null)
                    File.Delete(options);
                else
                    File.WriteAllBytes(options, before);
            }
        }
    }
}
