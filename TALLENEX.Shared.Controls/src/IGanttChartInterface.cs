/*
 * Extends the application interface with loading a Gantt chart from a file name.
 */
namespace TALLENEX.Shared.Controls
{
	public interface IGanttChartInterface : IApplicationInterface
	{
		void LoadGanttChart(string filename);
	}
}
