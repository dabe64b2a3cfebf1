using System.Windows.Forms;
using TALLENEX.Applications.StruWalker.Controls;

namespace TALLENEX.Applications.StruWalker
{
	public partial class StruWalkerForm
	{
		partial void AddMarkingToolItems(ToolStripMenuItem tools)
		{
			StruWalkerControl control = mStruWalkerControl;
			tools.DropDownItems.AddRange(new ToolStripItem[]
			{
				Item("&Measure", (s, e) => SelectTool(() => StartMeasuring(new MeasureTool(control) { Snaps = MeasureTool.SnapsFlag.Vertex | MeasureTool.SnapsFlag.End | MeasureTool.SnapsFlag.Midpoint | MeasureTool.SnapsFlag.Centre }))),
				Item("&Annotate", (s, e) => SelectTool(() => new AnnotateTool(control)))
			});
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
	}
}
