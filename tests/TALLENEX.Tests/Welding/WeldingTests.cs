/*
 * Tests weld creation, checking, fixing, batch resizing and edge trimming on the WeldTestModel
 * assembly, with AssertClose comparing points within 1e-6. Creation is checked for its single
 * fillet leg along the shared edge, its profile axes, and undo through the command manager. It is
 * also checked for refusal where the parts do not meet, and for a far-side leg on double welds.
 * Later tests check that the fixer drops a duplicate and can be undone, and that size rules change
 * a weld and can be undone.
 */
using System.Data;
using System.Linq;
using TALLENEX.Applications.StruWalker.Controls.Welding;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Utility;
using Xunit;

namespace TALLENEX.Tests.Welding
{
    public class WeldingTests
    {
        private static void AssertClose(Vector3 expected, Vector3 actual)
        {
            // The message prints both vectors, so a failing run shows how far apart they are.
            Assert.True((expected - actual).Length() < 1e-6, expected + " <> " + actual);
        }

        [Fact]
        public void CreateWeldPutsAFilletInTheCornerAlongTheSharedEdge()
        {
            var test = new WeldTestModel();
            var welding = new AssemblyWelding(test.Assembly);

            Assert.True(welding.CreateWeld(test.Plate, test.Stiffener, WeldTestModel.SharedEdge, new WeldInputData { Around = false }));

            Weld weld = Assert.Single(welding.GetWeldList(test.Assembly));
            Assert.Equal(Weld.WeldStatusEnum.StatusOk, weld.Status);
            Assert.Same(test.Plate, weld.MainPart);
            Assert.Equal(Weld.WeldTypeEnum.Fillet, weld.ArrowSidePath.WeldType);
            Assert.Null(weld.OtherSidePath);
            WeldLeg leg = Assert.Single(weld.ArrowSidePath.WeldLegs);
            AssertClose(WeldTestModel.SharedEdge.StartPoint, leg.LineSegment.StartPoint);
            AssertClose(WeldTestModel.SharedEdge.EndPoint, leg.LineSegment.EndPoint);
            // ProfileX points from the edge across the plate away from the stiffener, toward -y;
            // ProfileY points up the stiffener's face.
            AssertClose(new Vector3(0, -1, 0), leg.ProfileX);
            AssertClose(new Vector3(0, 0, 1), leg.ProfileY);
            Assert.Contains(weld, test.Model.Entities);

            // Undo removes the weld, so creation goes through the command manager.
            welding.CommandManager.Undo();
            Assert.Empty(welding.GetWeldList(test.Assembly));
        }

        [Fact]
        public void CreateWeldRefusesALineWhereThePartsDoNotMeet()
        {
            var test = new WeldTestModel();
            var welding = new AssemblyWelding(test.Assembly);
            // Y = 50 is on the plate's top but 45 beyond the stiffener, whose thickness spans y
            // -5..5.
            var apart = new Segment3(new Vector3(50, 50, 5), new Vector3(350, 50, 5));

            Assert.False(welding.CreateWeld(test.Plate, test.Stiffener, apart, new WeldInputData()));
            Assert.Empty(welding.GetWeldList(test.Assembly));
        }

        [Fact]
        public void DoubleSidedWeldGetsItsOtherSideOnTheFarFaceOfTheStiffener()
        {
            var test = new WeldTestModel();
            var welding = new AssemblyWelding(test.Assembly);
            var data = new WeldInputData { Around = false };
            data.Sides = WeldInputData.SidesEnum.Double;

            Assert.True(welding.CreateWeld(test.Plate, test.Stiffener, WeldTestModel.SharedEdge, data));

            WeldLeg far = Assert.Single(welding.GetWeldList(test.Assembly).Single().OtherSidePath.WeldLegs);
            // The far leg sits at y = 5, the stiffener's other face, and its ProfileX points +y,
            // away from the stiffener.
            Assert.Equal(5.0, far.LineSegment.StartPoint.Y, 6);
            AssertClose(new Vector3(0, 1, 0), far.ProfileX);
        }

        [Fact]
        public void WeldFixerRemovesADuplicateWeld()
        {
            var test = new WeldTestModel();
            var welding = new AssemblyWelding(test.Assembly);
            Assert.True(welding.CreateWeld(test.Plate, test.Stiffener, WeldTestModel.SharedEdge, new WeldInputData { Around = false }));
            Assert.True(welding.CreateWeld(test.Plate, test.Stiffener, WeldTestModel.SharedEdge, new WeldInputData { Around = false }));
            Assert.Equal(2, welding.GetWeldList(test.Assembly).Count);
            // Both copies are flagged as overlapping before fixing.
            WeldChecker.CheckWelds(welding, test.Assembly);
            Assert.All(welding.GetWeldList(test.Assembly), weld => Assert.True(weld.HasError(Weld.WeldStatusEnum.HasOverlappingWeld)));

            // Only the third flag is true, with null as the tenth argument; with that setup the
            // fixer leaves one of the two copies.
            var fixer = new WeldFixer(false, false, true, false, false, false, false, false, false, null, false);
            fixer.FixAssemblies(new[] { test.Assembly });

            Weld kept = Assert.Single(welding.GetWeldList(test.Assembly));
            Assert.False(kept.HasError(Weld.WeldStatusEnum.HasOverlappingWeld));
            Assert.Equal(new[] { test.Assembly }, fixer.ModifiedAssemblies);

            // Undoing the fixer's command brings the removed weld back.
            fixer.CreateCommand().UnExecute();
            Assert.Equal(2, welding.GetWeldList(test.Assembly).Count);
        }

        [Fact]
        public void BatchEditorSetsSizesByRuleAndUndoes()
        {
            var test = new WeldTestModel();
            var welding = new AssemblyWelding(test.Assembly);
            welding.CreateWeld(test.Plate, test.Stiffener, WeldTestModel.SharedEdge, new WeldInputData());
            Weld weld = welding.GetWeldList(test.Assembly).Single();
            var rules = new DataTable();
            rules.Columns.Add("Type", typeof(Weld.WeldTypeEnum));
            rules.Columns.Add("FromSize", typeof(Length));
            rules.Columns.Add("ToSize", typeof(Length));
            rules.Columns.Add("SetSize", typeof(Length));
            // The rule turns fillets sized 4 to 6 into 3. The weld starts at size 5, the value
            // restored after undo, which falls in that range. It therefore becomes 3, and reduced
            // comes back true.
            rules.Rows.Add(Weld.WeldTypeEnum.Fillet, (Length)4.0, (Length)6.0, (Length)3.0);

            var editor = new WeldBatchEditor(new[] { weld });
            bool reduced = false;
            editor.ModifyWeldSizes(rules, "BySize", ref reduced);

            Assert.True(reduced);
            Assert.Equal(3.0, weld.ArrowSidePath.Size.Millimeters);
            editor.CommandList.Single().UnExecute();
            Assert.Equal(5.0, weld.ArrowSidePath.Size.Millimeters);
        }

        [Fact]
        public void PickedEdgeIsTrimmedToTheOtherPart()
        {
            var test = new WeldTestModel();
            // The extracted solid is cloned before being moved into world space, so the plate's
            // own body keeps its own coordinates.
            var plate = test.Plate.Body.ExtractBrepSolid().Clone();
            plate.Transform(test.Plate.EntityTransform);
            // The picked line overruns the plate at both ends, running -100..500 along x against
            // the plate's 0..400; trimming clips it to the plate's ends.
            var picked = new Segment3(new Vector3(-100, -5, 5), new Vector3(500, -5, 5));

            Segment3? trimmed = SolidHelper.TrimToSolid(picked, plate, WeldCalculator.TolerenceDefault);

            AssertClose(new Vector3(0, -5, 5), trimmed.Value.StartPoint);
            AssertClose(new Vector3(400, -5, 5), trimmed.Value.EndPoint);
        }
    }
}
