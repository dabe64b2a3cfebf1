using System;
using System.Drawing;
using System.Windows.Forms;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Shared.Geometry;
using TALLENEX.Tests.StruWalker;
using Xunit;

namespace TALLENEX.Tests.Tools
{
	/// <summary>
	/// The section and move tools, whose arrows are dragged in a viewer control.
	/// </summary>
	public class ArrowToolTests
	{
		/// <summary>
		/// Presses the left button where the point shows, moves 20 pixels to the right and lets go.
		/// </summary>
		private static void Drag(StruWalkerControl control, Vector3 location)
		{
			control.View3DControl.Refresh();
			Point point = control.View3DControl.GetClientPosition(location);
			MarkingToolTests.Raise(control.View3DControl, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0));
			MarkingToolTests.Raise(control.View3DControl, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, point.X + 20, point.Y, 0));
			MarkingToolTests.Raise(control.View3DControl, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, point.X + 20, point.Y, 0));
		}

		/// <summary>
		/// The middle of the arrow that stands out of the box's +X face.
		/// </summary>
		private static Vector3 OnXArrow(Box box)
		{
			return box.Centre + Vector3.XAxis * (box.Size.X / 2 + box.Size.Length() / 20);
		}

		[Fact]
		public void DraggingTheXArrowOfTheSectionBoxLengthensIt()
		{
			SmallModel small = new SmallModel();
			small.AddBox("B1", new Vector3(0, 0, 0), 2000, 500, 200);
			MarkingToolTests.InFolder(folder =>
			{
				using (Form form = new Form())
				{
					StruWalkerControl control = small.Open(form, folder);
					SectioningTool tool = new SectioningTool(control);
					control.View3DControl.SelectUserTool(tool);

					Drag(control, OnXArrow(control.StruWalkerDocument.BoundingBox));

					Assert.True(control.StruWalkerDocument.SectioningBox.Size.X > 2000);
					Assert.Equal(500, control.StruWalkerDocument.SectioningBox.Size.Y, 6);
				}
			});
		}

		/// <summary>
		/// Two members, B1 and B2, 2000 apart along X, and a first cut: the box keeps the model's box
		/// but for X, 0 to 2000, round B1 alone, whose other faces lie on the box's faces; the check
		/// gets the control.
		/// </summary>
		private static void WithB2CutAway(Action<StruWalkerControl> check)
		{
			SmallModel small = new SmallModel();
			small.AddBox("B1", new Vector3(0, 0, 0), 1000, 500, 200);
			small.AddBox("B2", new Vector3(3000, 0, 0), 1000, 500, 200);
			MarkingToolTests.InFolder(folder =>
			{
				using (Form form = new Form())
				{
					StruWalkerControl control = small.Open(form, folder);
					SectioningTool tool = new SectioningTool(control);
					tool.Length = 2000;
					tool.TranslateCentreX = -1000;
					check(control);
				}
			});
		}

		[Fact]
		public void TheSectionBoxClipsAwayAMemberOutsideItAndKeepsOneOnItsFaces()
		{
			WithB2CutAway(control =>
			{
				StruWalkerDocument document = control.StruWalkerDocument;
				document.BackgroundGradient = false;
				document.DisplayAxes = false;

				Color inside = DocumentViewTests.At(control.View3DControl, SmallModel.Find(control, "B1").WorldBoundingBox.Centre);
				Color outside = DocumentViewTests.At(control.View3DControl, SmallModel.Find(control, "B2").WorldBoundingBox.Centre);
				Assert.NotEqual(document.BackgroundColor.ToArgb(), inside.ToArgb());
				Assert.Equal(document.BackgroundColor.ToArgb(), outside.ToArgb());
			});
		}

		[Fact]
		public void APickFindsNoMemberThatTheSectionBoxCutsAway()
		{
			WithB2CutAway(control =>
			{
				StruWalkerDocument document = control.StruWalkerDocument;
				Func<string, Entity> pickAt = name =>
				{
					Entity picked = null;
					Vector2 point = control.View3DControl.Camera.MapPoint(SmallModel.Find(control, name).WorldBoundingBox.Centre);
					control.View3DControl.CustomPick(point, new Vector2(3, 3), document.PickDraw, args =>
					{
						Vector3 position;
						document.GetPickedEntity(args.PickResult, out position, out picked);
					});
					return picked;
				};
				Assert.Null(pickAt("B2"));
				Assert.Same(SmallModel.Find(control, "B1"), pickAt("B1"));
			});
		}

		[Fact]
		public void DraggingTheXArrowOfTheMoveToolMovesTheModelAndItsBoxAlongX()
		{
			SmallModel small = new SmallModel();
			small.AddBox("B1", new Vector3(0, 0, 0), 2000, 500, 200);
			MarkingToolTests.InFolder(folder =>
			{
				using (Form form = new Form())
				{
					StruWalkerControl control = small.Open(form, folder);
					MoveTool tool = new MoveTool(control);
					control.View3DControl.SelectUserTool(tool);
					Entity member = SmallModel.Find(control, "B1");

					// Clicking the member picks its model and shows the arrows.
					Point point = control.View3DControl.GetClientPosition(member.WorldBoundingBox.Centre);
					MarkingToolTests.Raise(control.View3DControl, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0));
					MarkingToolTests.Raise(control.View3DControl, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0));
					Assert.Same(member.ParentModel, tool.SelectedModel);

					Drag(control, OnXArrow(tool.SelectedModel.BoundingBox));

					Vector3 translation = member.ParentModel.ModelTranslation;
					Assert.True(translation.X > 0);
					Assert.Equal(0, translation.Y, 6);
					Assert.Equal(0, translation.Z, 6);

					// The tool draws the model's box under the model's transform: it lies round the moved member.
					StruWalkerModel model = member.ParentModel;
					Assert.True(model.BoundingBox.GetTransformedBox(model.ModelTransform).Contains(member.WorldBoundingBox));
					Assert.True(control.StruWalkerDocument.BoundingBox.Contains(member.WorldBoundingBox));
				}
			});
		}
	}
}
