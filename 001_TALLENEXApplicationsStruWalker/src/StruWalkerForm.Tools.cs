using System.Windows.Forms;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Applications.StruWalker.Controls.Forms;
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
			tools.DropDownItems.AddRange(new ToolStripItem[]
			{
				Item("&Measure", (s, e) => SelectTool(() => new MeasureTool(control))),
				Item("Mark &up", (s, e) => SelectTool(() => new MarkUpTool(control))),
				Item("&Annotate", (s, e) => SelectTool(() => new AnnotateTool(control))),
				Item("&Section", (s, e) => SelectTool(() => new SectioningTool(control))),
				Item("M&ove model", (s, e) => SelectTool(() => new MoveTool(control))),
				Item("&Pick plane", (s, e) => SelectTool(() => new PickPlaneTool(control))),
				new ToolStripSeparator(),
				Item("&Options...", (s, e) => ShowOptions())
			});
			mMenuStrip.Items.Add(tools);
		}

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
