/*
 * Drives the weld tool and the welding environment through real WinForms controls. The first test
 * shows a form, builds the 3D view, loads the model, sets the camera and pumps messages before
 * clicking, because clicks are turned into pixels through the camera. Three clicks then pick the
 * main part, the secondary part and their edge. The second test opens the welding environment from
 * the main form and presses its Check button to flag two identical welds.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TALLENEX.Applications.StruWalker;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Applications.StruWalker.Controls.Welding;
using TALLENEX.Shared.Geometry;
using Xunit;

namespace TALLENEX.Tests.Welding
{
    /// <summary>
    /// The weld tool and the welding environment in the viewer, on the X display (Xvfb).
    /// </summary>
    public class WeldToolTests
    {
        private static MouseEventArgs ClickAt(StruWalkerControl control, Vector3 world)
        {
            // World points go through the view's projection, so this gives the intended pixel only
            // once the camera is set up; the event is one left click with no wheel movement.
            Point point = control.View3DControl.GetClientPosition(world);
            return new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0);
        }

        [Fact]
        public void ThreeClicksOnThePlateTheStiffenerAndTheirEdgeMakeAFilletWeld()
        {
            var test = new WeldTestModel();
            using (Form form = new Form { ClientSize = new Size(640, 480) })
            {
                var control = new StruWalkerControl { Dock = DockStyle.Fill };
                form.Controls.Add(control);
                form.Show();
                control.CreateView3DControl();
                control.StruWalkerDocument.AddModel(test.Model);
                control.View3DControl.InitializeCamera(control.StruWalkerDocument.BoundingBox);
                // The camera takes the view's matrices when it draws.
                Application.DoEvents();
                var welding = new AssemblyWelding(test.Assembly);
                var tool = new WeldTool(control, welding) { InputData = new WeldInputData { Around = false } };
                control.View3DControl.SelectUserTool(tool);

                // The view looks from the -y side: the plate's top in front of the stiffener, the
                // stiffener's near face, then the middle of its bottom edge on the plate.
                tool.OnMouseDown(ClickAt(control, new Vector3(200, -60, 5)));
                tool.OnMouseDown(ClickAt(control, new Vector3(200, -5, 55)));
                tool.OnMouseDown(ClickAt(control, new Vector3(200, -5, 5)));

                // Single proves the three clicks made exactly one weld.
                Weld weld = Assert.Single(welding.GetWeldList(test.Assembly));
                Assert.Same(test.Plate, weld.MainPart);
                Assert.Same(test.Stiffener, weld.SecondaryPart);
                Assert.Equal(Weld.WeldTypeEnum.Fillet, weld.ArrowSidePath.WeldType);
                Segment3 leg = Assert.Single(weld.ArrowSidePath.WeldLegs).LineSegment;
                // 300 is the shared edge's length, 350 - 50, so the leg covers the whole contact
                // line. Y -5 and z 5 put it on the stiffener's near face at the plate's top.
                Assert.Equal(300, (leg.EndPoint - leg.StartPoint).Length(), 6);
                Assert.Equal(-5, leg.StartPoint.Y, 6);
                Assert.Equal(5, leg.StartPoint.Z, 6);
                // The parts keep their own geometry in their own space.
                Assert.Equal(0, test.Stiffener.Body.ExtractBrepSolid().VertexList.Min(v => v.Position.Z), 6);
                // ChangesMade confirms the document was marked as edited.
                Assert.True(control.ChangesMade);
            }
        }

        [Fact]
        public void TheMainFormOpensTheWeldingEnvironmentOnTheSelectedAssembly()
        {
            var test = new WeldTestModel();
            var welding = new AssemblyWelding(test.Assembly);
            // Two identical welds give the Check button an overlap to find.
            welding.CreateWeld(test.Plate, test.Stiffener, WeldTestModel.SharedEdge, new WeldInputData { Around = false });
            welding.CreateWeld(test.Plate, test.Stiffener, WeldTestModel.SharedEdge, new WeldInputData { Around = false });
            using (var main = new StruWalkerForm(new string[0]))
            {
                main.StruWalkerControl.CreateView3DControl();
                main.StruWalkerControl.StruWalkerDocument.AddModel(test.Model);

                ((IStruWalkerFormInterface)main).OpenWeldingEnvironment(test.Assembly);

                // Opening the environment selects the assembly it was given.
                Assert.True(test.Assembly.Selected);
                WeldingEnvironmentForm environment = Assert.Single(main.OwnedForms.OfType<WeldingEnvironmentForm>());
                // The button is found by its text inside the environment's only FlowLayoutPanel; a
                // second panel or a renamed button would make Single throw.
                environment.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().Single(b => b.Text == "Check").PerformClick();
                Assert.All(welding.GetWeldList(test.Assembly), weld => Assert.True(weld.HasError(Weld.WeldStatusEnum.HasOverlappingWeld)));
                environment.Close();
            }
        }
    }
}
