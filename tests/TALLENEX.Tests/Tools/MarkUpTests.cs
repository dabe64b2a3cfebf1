/*
 * Tests markups in three ways: a binary save-and-reopen round trip of a markup and an annotation,
 * a line drawn through the markup tool's mouse handlers, and recall and deletion of a saved markup
 * through the main window's Tools menu. SaveAndOpen writes the document to a temporary .bswx file
 * and reads it back into a new document. It deletes the file in finally, whether or not the read
 * succeeds.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TALLENEX.Applications.StruWalker;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Applications.StruWalker.Controls.MarkUps;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;
using Xunit;

namespace TALLENEX.Tests.Tools
{
	public class MarkUpTests
	{
		private static StruWalkerDocument SaveAndOpen(StruWalkerDocument document)
		{
			string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".bswx");
			try
			{
				// Binary format here; the third test saves in the default format.
				document.SerializeToFile(file, StruWalkerDocument.FileFormat.Binary, new AdditionalSerialisedData());
				return StruWalkerDocument.DeserializeFromFile(file, null);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void AMarkupAndAnAnnotationSavedWithTheModelComeBack()
		{
			SmallModel small = new SmallModel();
			Entity column = small.AddBox("C1", Vector3.Zero, 200, 200, 3000);
			// The annotation is tied to the column, so after reopening it is expected to point at
			// the reopened entity.
			small.Model.Annotations.Add(new Annotation(column, new Vector3(100, 100, 3000), new Vector3(600, 100, 3500)) { OriginalText = "Check base plate" });

			Rectangle view = new Rectangle(0, 0, 800, 600);
			MarkUp markUp = new MarkUp(new List<string> { small.Model.Identifier }, view);
			markUp.Viewpoint = new CameraSetup { Target = new Vector3(5, 6, 7), Rotation = Quaternion.Identity, Scale = 1.5, Fov = 30 };
			markUp.ViewPointImage = new Bitmap(16, 16);
			RedLine box = new RedLine(Shapes.RECTANGLE, view);
			// Validate runs on these corners before saving, and the reopened order asserted below
			// differs from the order given here.
			box.Shape.MousePoints.AddRange(new[] { new Point(300, 50), new Point(300, 200), new Point(100, 200), new Point(100, 50) });
			box.Shape.Validate();
			RedLine note = new RedLine(Shapes.TEXT, view);
			((Markup_TextShape)note.Shape).Text = "Clash here";
			((Markup_TextShape)note.Shape).TextPoints = new Vector2(120, 400);
			markUp.RedLines.Add(box);
			markUp.RedLines.Add(note);
			small.Document.MarkUps.Add(markUp);

			StruWalkerDocument opened = SaveAndOpen(small.Document);

			MarkUp read = Assert.Single(opened.MarkUps);
			Assert.Equal(markUp.Identifier, read.Identifier);
			Assert.Equal(new Vector3(5, 6, 7), read.Viewpoint.Target);
			Assert.Equal(new Size(16, 16), read.ViewPointImage.Size);
			Assert.Equal(new[] { Shapes.RECTANGLE, Shapes.TEXT }, read.RedLines.Select(r => r.RedLineShape).ToArray());
			// The corners come back in the order the rectangle's editor resizes them in.
			Assert.Equal(new[] { new Point(100, 200), new Point(100, 50), new Point(300, 50), new Point(300, 200) }, read.RedLines[0].Shape.MousePoints);
			Markup_TextShape text = (Markup_TextShape)read.RedLines[1].Shape;
			Assert.Equal("Clash here", text.Text);
			Assert.Equal(new Vector2(120, 400), text.TextPoints);
			Annotation annotation = Assert.Single(opened.Models[0].Annotations);
			Assert.Equal("Check base plate", annotation.OriginalText);
			// Same instance: the link is restored to the reopened model's entity.
			Assert.Same(opened.Models[0].Entities[0], annotation.Entity);
		}

		[Fact]
		public void ALineDrawnWithTheMarkUpToolEndsWithBothPointsAndIsKept()
		{
			SmallModel small = new SmallModel();
			small.AddBox("C1", Vector3.Zero, 200, 200, 3000);
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			try
			{
				using (Form form = new Form())
				{
					StruWalkerControl control = small.Open(form, folder);
					MarkUpTool tool = new MarkUpTool(control);
					control.View3DControl.SelectUserTool(tool);
					tool.ChangeDrawShapeTool(Shapes.LINE);
					// Read before drawing, because the stored points are checked against it.
					int height = control.View3DControl.ClientRectangle.Height;

					tool.OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 40, 50, 0));
					tool.OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, 120, 90, 0));
					// The middle move to (120, 90) is not expected among the stored points; only
					// the press and release points remain.
					tool.OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, 200, 130, 0));
					tool.OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, 200, 130, 0));

					// Points are kept with Y counted up from the bottom of the view.
					MarkUp markUp = Assert.Single(control.StruWalkerDocument.MarkUps);
					RedLine line = Assert.Single(markUp.RedLines);
					// For example, with a 600-pixel view, (40, 50) is kept as (40, 550) and (200,
					// 130) as (200, 470).
					Assert.Equal(new[] { new Point(40, height - 50), new Point(200, height - 130) }, line.Shape.MousePoints);
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void AMarkupSavedWithTheModelIsShownAgainAndDeletedFromTheToolsMenu()
		{
			SmallModel small = new SmallModel();
			small.AddBox("C1", Vector3.Zero, 200, 200, 3000);
			Rectangle view = new Rectangle(0, 0, 800, 600);
			MarkUp markUp = new MarkUp(new List<string> { small.Model.Identifier }, view);
			markUp.Viewpoint = new CameraSetup { Target = new Vector3(5, 6, 7), Rotation = Quaternion.Identity, Scale = 1.5, Fov = 30 };
			RedLine line = new RedLine(Shapes.LINE, view);
			line.Shape.MousePoints.AddRange(new[] { new Point(40, 50), new Point(200, 130) });
			markUp.RedLines.Add(line);
			small.Document.MarkUps.Add(markUp);
			string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".bswx");
			small.Document.SerializeToFile(file, StruWalkerDocument.FileFormat.Default, new AdditionalSerialisedData());
			try
			{
				// No file is given on the command line; the view is created and the saved file is
				// loaded by direct calls, in that order.
				using (StruWalkerForm form = new StruWalkerForm(new string[0]))
				{
					StruWalkerControl control = form.StruWalkerControl;
					control.CreateView3DControl();
					control.LoadDocumentFromFile(file, false, true, false);
					ToolStripMenuItem tools = form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(item => item.Text == "&Tools");
					// The Tools menu is shown before its Markups submenu is read, and shown again
					// after the delete before the submenu is checked.
					tools.ShowDropDown();
					ToolStripMenuItem markUps = tools.DropDownItems.OfType<ToolStripMenuItem>().Single(item => item.Text == "Markups");

					// The one saved markup has its own submenu with Recall and Delete items.
					ToolStripMenuItem saved = Assert.IsType<ToolStripMenuItem>(Assert.Single(markUps.DropDownItems.OfType<ToolStripItem>()));
					saved.DropDownItems.OfType<ToolStripItem>().Single(item => item.Text == "Recall").PerformClick();
					tools.HideDropDown();

					MarkUpTool tool = Assert.IsType<MarkUpTool>(control.View3DControl.CurrentUserTool);
					Assert.Equal(markUp.Identifier, tool.ActiveMarkUp.Identifier);
					Assert.True(tool.ActiveMarkUp.Visible);
					// Recall also restores the markup's saved camera target.
					Assert.Equal(new Vector3(5, 6, 7), control.View3DControl.Camera.CameraSetup.Target);

					saved.DropDownItems.OfType<ToolStripItem>().Single(item => item.Text == "Delete").PerformClick();
					tools.ShowDropDown();
					Assert.Empty(control.StruWalkerDocument.MarkUps);
					Assert.Empty(markUps.DropDownItems);
					// With no markups left, the Markups submenu is empty and disabled.
					Assert.False(markUps.Enabled);
					tools.HideDropDown();
				}
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
