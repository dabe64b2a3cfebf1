using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Applications.StruWalker.Controls.Forms;
using TALLENEX.Applications.StruWalker.Controls.MarkUps;
using TALLENEX.Applications.StruWalker.Controls.UserTools;
using TALLENEX.Shared.Graphics3D;

namespace TALLENEX.Applications.StruWalker
{
	public partial class StruWalkerForm
	{
		/// <summary>
		/// The viewer's tools, each picked in the view, and its options.
		/// </summary>
		partial void AddToolMenus()
		{
			StruWalkerControl control = mStruWalkerControl;
			ToolStripMenuItem tools = new ToolStripMenuItem("&Tools");
			AddMarkingToolItems(tools);
			tools.DropDownItems.AddRange(new ToolStripItem[]
			{
				MarkUpMenu(),
				Item("&Section", (s, e) => SelectTool(() => new SectioningTool(control))),
				Item("M&ove model", (s, e) => SelectTool(() => new MoveTool(control))),
				Item("&Pick plane", (s, e) => SelectTool(() => new PickPlaneTool(control))),
				Item("&BIM connection", (s, e) => SelectTool(() => new BIMConnectionTool(control))),
				Item("&Welding environment", (s, e) => OpenWeldingEnvironment()),
				new ToolStripSeparator(),
				Item("&Options...", (s, e) => ShowOptions())
			});
			mMenuStrip.Items.Add(tools);

			// The drawings other than the fabrication drawings that the File menu shows and prints.
			ToolStripMenuItem drawings = new ToolStripMenuItem("&Drawings");
			foreach (StruWalkerControl.DrawingType type in new[] { StruWalkerControl.DrawingType.Assembly, StruWalkerControl.DrawingType.Fitting, StruWalkerControl.DrawingType.Shaft })
			{
				StruWalkerControl.DrawingType drawingType = type;
				string name = type.ToString().ToLower();
				drawings.DropDownItems.Add(new ToolStripMenuItem("Show " + name + " drawings of selection", null, (s, e) => control.ShowSelectedDrawings(drawingType)) { Tag = type });
				drawings.DropDownItems.Add(new ToolStripMenuItem("Print " + name + " drawings of selection", null, (s, e) => control.PrintSelectedDrawings(drawingType)) { Tag = type });
			}
			drawings.DropDownOpening += (s, e) =>
			{
				HashSet<StruWalkerControl.DrawingType> present = control.GetSelectionDrawings();
				foreach (ToolStripItem item in drawings.DropDownItems)
				{
					item.Enabled = present.Contains((StruWalkerControl.DrawingType)item.Tag);
				}
			};
			mMenuStrip.Items.Insert(mMenuStrip.Items.IndexOf(tools), drawings);
		}

		/// <summary>
		/// The markup tool, one entry for each shape it draws; NONE picks the existing redlines.
		/// </summary>
		private ToolStripMenuItem MarkUpMenu()
		{
			ToolStripMenuItem markUp = new ToolStripMenuItem("Mark &up");
			string[] texts = { "Pick redlines", "Freehand", "Line", "Line with arrow", "Circle", "Rectangle", "Triangle", "Cloud", "Text" };
			foreach (Shapes shape in Enum.GetValues(typeof(Shapes)))
			{
				Shapes drawn = shape;
				markUp.DropDownItems.Add(Item(texts[(int)shape], (s, e) => SelectMarkUpShape(drawn)));
			}
			return markUp;
		}

		/// <summary>
		/// Picks the markup tool, unless it is the tool already, and sets the shape it draws.
		/// </summary>
		private void SelectMarkUpShape(Shapes shape)
		{
			WithView(view =>
			{
				PickedTool(view, () => new MarkUpTool(mStruWalkerControl)).ChangeDrawShapeTool(shape);
			});
		}

		/// <summary>
		/// Adds the tools that measure and annotate the model.
		/// </summary>
		partial void AddMarkingToolItems(ToolStripMenuItem tools);

		private void SelectTool(System.Func<UserTool> create)
		{
			WithView(view => view.SelectUserTool(create()));
		}

		private void ShowOptions()
		{
			using (StruWalkerOptionsForm options = new StruWalkerOptionsForm())
			{
				options.ShowDialog(this);
			}
		}
	}
}
