using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Applications.StruWalker.Controls.MarkUps;
using TALLENEX.Applications.StruWalker.Controls.Measurements;

namespace TALLENEX.Applications.StruWalker
{
	public partial class StruWalkerForm
	{
		partial void AddMarkingToolItems(ToolStripMenuItem tools)
		{
			StruWalkerControl control = mStruWalkerControl;
			ToolStripMenuItem saveGroup = Item("Save measurements as group", (s, e) => SaveMeasurementGroup());
			ToolStripMenuItem groups = new ToolStripMenuItem("Measurement groups");
			ToolStripMenuItem markUps = new ToolStripMenuItem("Markups");
			tools.DropDownItems.AddRange(new ToolStripItem[]
			{
				Item("&Measure", (s, e) => SelectTool(() => StartMeasuring(NewMeasureTool()))),
				saveGroup,
				groups,
				Item("&Annotate", (s, e) => SelectTool(() => new AnnotateTool(control))),
				markUps
			});
			tools.DropDownOpening += (s, e) =>
			{
				saveGroup.Enabled = control.View3DControl != null && control.View3DControl.CurrentUserTool is MeasureTool;
				groups.DropDownItems.Clear();
				foreach (Measurement_Group group in MeasurementGroups())
				{
					Measurement_Group recalled = group;
					groups.DropDownItems.Add(Item(recalled.GroupName, (s2, e2) => RecallMeasurementGroup(recalled)));
				}
				groups.Enabled = groups.DropDownItems.Count > 0;
				markUps.DropDownItems.Clear();
				foreach (MarkUp markUp in control.StruWalkerDocument.MarkUps)
				{
					MarkUp recalled = markUp;
					markUps.DropDownItems.Add(new ToolStripMenuItem(string.Format("Markup {0:g}", recalled.MarkUpDateTime), null, Item("Recall", (s2, e2) => RecallMarkUp(recalled)), Item("Delete", (s2, e2) => control.RemoveMarkUp(recalled))));
				}
				markUps.Enabled = markUps.DropDownItems.Count > 0;
			};
		}

		private MeasureTool NewMeasureTool()
		{
			MeasureTool tool = new MeasureTool(mStruWalkerControl) { Snaps = MeasureTool.SnapsFlag.Vertex | MeasureTool.SnapsFlag.End | MeasureTool.SnapsFlag.Midpoint | MeasureTool.SnapsFlag.Centre };
			tool.MeasureGroupsChanged += sender => mStruWalkerControl.ChangesMade = true;
			return tool;
		}

		/// <summary>
		/// The tool measures only in a creation session; without one it just selects saved
		/// measurements.
		/// </summary>
		private static MeasureTool StartMeasuring(MeasureTool tool)
		{
			tool.CreateNew();
			return tool;
		}

		/// <summary>
		/// The saved groups, each once: the tool adds one group to every model.
		/// </summary>
		private List<Measurement_Group> MeasurementGroups()
		{
			return mStruWalkerControl.StruWalkerDocument.Models.SelectMany(model => model.MeasurementGroups).GroupBy(group => group.IDAsString).Select(same => same.First()).ToList();
		}

		/// <summary>
		/// Keeps the measure tool's measurements as a group, named like the viewpoints.
		/// </summary>
		private void SaveMeasurementGroup()
		{
			WithView(view =>
			{
				MeasureTool tool = view.CurrentUserTool as MeasureTool;
				if (tool != null)
				{
					tool.SaveGroup(string.Format("Measurements {0}", MeasurementGroups().Count + 1));
				}
			});
		}

		/// <summary>
		/// Shows a saved group through the measure tool, which is picked if it is not the tool.
		/// </summary>
		private void RecallMeasurementGroup(Measurement_Group group)
		{
			WithView(view =>
			{
				PickedTool(view, NewMeasureTool).MeasureSelectRequest(group.IDAsString);
			});
		}

		/// <summary>
		/// Shows a saved markup through the markup tool, which is picked if it is not the tool: the
		/// view goes to the markup's camera and the markup alone is shown, so its redlines can be
		/// picked.
		/// </summary>
		private void RecallMarkUp(MarkUp markUp)
		{
			WithView(view =>
			{
				MarkUpTool tool = PickedTool(view, () => new MarkUpTool(mStruWalkerControl));
				mStruWalkerControl.StruWalkerDocument.MarkUps.ForEach(other => other.Visible = false);
				view.Camera.CameraSetup = markUp.Viewpoint;
				markUp.Visible = true;
				tool.ActiveMarkUp = markUp;
				view.Invalidate();
			});
		}
	}
}
