/*
 * Checks that a measurement saved as a named group comes back when the file is reopened, and that
 * a right-click during a measurement lets its second point be picked again. Each test builds a
 * SmallModel of boxes and opens it in a viewer on a shown form. It then drives the measure tool by
 * raising the view's protected mouse handlers through reflection, at the client positions where
 * model points appear. The files go in a random temporary folder, which the finally block deletes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Applications.StruWalker.Controls.Measurements;
using TALLENEX.Shared.Geometry;
using Xunit;

namespace TALLENEX.Tests.Tools
{
	public class MeasurementGroupTests
	{
		/// <summary>
		/// Projects the model point to client pixels, then raises move, down and up in that order.
		/// The move carries no button, as a pointer arrives before it presses; only down and up
		/// carry the given button.
		/// </summary>
		private static void Click(StruWalkerControl control, Vector3 location, MouseButtons button = MouseButtons.Left)
		{
			Point point = control.View3DControl.GetClientPosition(location);
			foreach (string handler in new[] { "OnMouseMove", "OnMouseDown", "OnMouseUp" })
			{
				MouseEventArgs args = handler == "OnMouseMove" ? new MouseEventArgs(MouseButtons.None, 0, point.X, point.Y, 0) : new MouseEventArgs(button, 1, point.X, point.Y, 0);
				typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control.View3DControl, new object[] { args });
			}
		}

		[Fact]
		public void AGroupSavedWithTheModelIsRecalledWhenItOpensAgain()
		{
			SmallModel small = new SmallModel();
			small.AddBox("P1", Vector3.Zero, 2000, 500, 200);
			small.AddBox("P2", new Vector3(0, 2000, 0), 500, 500, 500);
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			try
			{
				string file = Path.Combine(folder, "measured.bswx");
				string id;
				using (Form form = new Form())
				{
					StruWalkerControl control = small.Open(form, folder);
					MeasureTool tool = new MeasureTool(control) { Snaps = MeasureTool.SnapsFlag.Vertex };
					tool.CreateNew();
					control.View3DControl.SelectUserTool(tool);
					// With vertex snapping, the first two clicks land on top-face corners 2000
					// apart, and the asserts show that this is the measured length. The third
					// click, at z 400 and not on a vertex, is not one of its points.
					Click(control, new Vector3(0, 0, 200));
					Click(control, new Vector3(2000, 0, 200));
					Click(control, new Vector3(1000, 0, 400));
					tool.SaveGroup("Plate");
					// Keeps the group's ID as a string so the reopened document can be asked for
					// the same group.
					id = Assert.Single(control.StruWalkerDocument.Models[0].MeasurementGroups).IDAsString;
					control.SaveDocumentToFile(file, StruWalkerDocument.FileFormat.Default);
				}
				using (Form form = new Form())
				{
					// Built by hand rather than with SmallModel.Open, which would write and load
					// small.bswx from the model as first built, without the group; this loads
					// measured.bswx instead.
					StruWalkerControl control = new StruWalkerControl { Dock = DockStyle.Fill };
					form.Controls.Add(control);
					form.Show();
					control.CreateView3DControl();
					control.LoadDocumentFromFile(file, false, true, false);
					MeasureTool tool = new MeasureTool(control);
					control.View3DControl.SelectUserTool(tool);
					tool.CreateNew();

					// Asks for the group by its saved ID; the asserts below show its measurement
					// visible and selected, and the parts' transparency changed.
					tool.MeasureSelectRequest(id);

					Measurement_Group group = Assert.Single(control.StruWalkerDocument.Models[0].MeasurementGroups);
					Assert.Equal("Plate", group.GroupName);
					Measurement_Base measurement = Assert.Single(group.Measurements);
					Assert.True(measurement.Visible && measurement.Selected);
					Assert.Equal(2000, measurement.Length, 6);
					// The plate measured on stays opaque; the other part fades.
					Assert.Equal(255, SmallModel.Find(control, "P1").Transparency);
					// 255 is opaque; the part that is not measured drops to 40.
					Assert.Equal(40, SmallModel.Find(control, "P2").Transparency);
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void ARightClickWhileDraggingALineLetsItsSecondPointBePickedAgain()
		{
			SmallModel small = new SmallModel();
			small.AddBox("P1", Vector3.Zero, 2000, 500, 200);
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			try
			{
				using (Form form = new Form())
				{
					StruWalkerControl control = small.Open(form, folder);
					MeasureTool tool = new MeasureTool(control) { Snaps = MeasureTool.SnapsFlag.Vertex };
					tool.CreateNew();
					control.View3DControl.SelectUserTool(tool);
					Click(control, new Vector3(0, 0, 200));
					Click(control, new Vector3(2000, 0, 200));
					// A right-click at the second point while the line is still being dragged
					// frees that point, so the next left-click picks it again.
					Click(control, new Vector3(2000, 0, 200), MouseButtons.Right);
					Click(control, new Vector3(2000, 500, 200));
					Click(control, new Vector3(1000, 0, 400));
					tool.SaveGroup("Plate");

					Measurement_Group group = Assert.Single(control.StruWalkerDocument.Models[0].MeasurementGroups);
					Measurement_Base measurement = Assert.Single(group.Measurements);
					// The second point moved to (2000, 500, 200), so the length is sqrt(2000² +
					// 500²) = sqrt(4,250,000), about 2061.55.
					Assert.Equal(Math.Sqrt(2000 * 2000 + 500 * 500), measurement.Length, 6);
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
