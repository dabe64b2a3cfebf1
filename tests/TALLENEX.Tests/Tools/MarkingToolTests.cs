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
	/// <summary>
	/// The measure and annotate tools, clicked on a plate shown in a viewer control.
	/// </summary>
	public class MarkingToolTests
	{
		/// <summary>
		/// Raises a Windows Forms event handler of a control as its window would.
		/// </summary>
		internal static void Raise(Control control, string handler, EventArgs args)
		{
			typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { args });
		}

		/// <summary>
		/// Moves the mouse over the view to where the point shows and clicks there.
		/// </summary>
		private static void Click(StruWalkerControl control, Vector3 location)
		{
			Point point = control.View3DControl.GetClientPosition(location);
			MouseEventArgs args = new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0);
			Raise(control.View3DControl, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, point.X, point.Y, 0));
			Raise(control.View3DControl, "OnMouseDown", args);
			Raise(control.View3DControl, "OnMouseUp", args);
		}

		internal static void InFolder(Action<string> test)
		{
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			try
			{
				test(folder);
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void TheDistanceMeasuredBetweenTwoVerticesOfAPlateIsItsLength()
		{
			SmallModel small = new SmallModel();
			small.AddBox("P1", new Vector3(100, 200, 0), 2000, 500, 200);
			InFolder(folder =>
			{
				using (Form form = new Form())
				{
					StruWalkerControl control = small.Open(form, folder);
					MeasureTool tool = new MeasureTool(control) { Snaps = MeasureTool.SnapsFlag.Vertex };
					tool.CreateNew();
					control.View3DControl.SelectUserTool(tool);
					Measurement_Base measurement = null;
					tool.MeasureChanged += (s, e) => measurement = e.Measurement;

					Click(control, new Vector3(100, 200, 200));
					Click(control, new Vector3(2100, 200, 200));
					Click(control, new Vector3(1100, 200, 400));

					// The tool stays on for the next measurement.
					Assert.Same(tool, control.View3DControl.CurrentUserTool);
					Assert.NotNull(measurement);
					Assert.Equal(new[] { new Vector3(100, 200, 200), new Vector3(2100, 200, 200) }, measurement.Points);
					Assert.Equal(2000, measurement.Length, 6);
				}
			});
		}

		[Fact]
		public void AnAnnotationMadeOnAnEntityIsSavedWithTheModelAndComesBack()
		{
			SmallModel small = new SmallModel();
			small.AddBox("P1", Vector3.Zero, 2000, 500, 200);
			InFolder(folder =>
			{
				using (Form form = new Form())
				{
					StruWalkerControl control = small.Open(form, folder);
					AnnotateTool tool = new AnnotateTool(control);
					control.View3DControl.SelectUserTool(tool);

					Click(control, new Vector3(1000, 250, 200));
					Click(control, new Vector3(1500, 250, 800));
					// The label's text is typed into the editor that opens on it, and Enter ends it.
					AnnotationEditControl editor = control.Controls.OfType<AnnotationEditControl>().Single();
					editor.AnnotationText = "Check weld";
					Raise(editor.Controls.OfType<TextBox>().Single(), "OnKeyDown", new KeyEventArgs(Keys.Enter));

					string file = Path.Combine(folder, "annotated.bswx");
					control.SaveDocumentToFile(file, StruWalkerDocument.FileFormat.Default);
					StruWalkerDocument opened = StruWalkerDocument.DeserializeFromFile(file, null);

					Annotation annotation = Assert.Single(opened.Annotations);
					Assert.Equal("Check weld", annotation.OriginalText);
					Assert.Same(opened.Models[0].Entities[0], annotation.Entity);
					// The label starts where the entity was hit, on its top face (to the pick's depth precision).
					Assert.InRange(annotation.StartPosition.Z, 190, 210);
				}
			});
		}
	}
}
