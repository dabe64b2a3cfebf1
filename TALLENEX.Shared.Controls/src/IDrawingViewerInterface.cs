namespace TALLENEX.Shared.Controls
{
	/// <summary>
	/// The drawing viewer application, as returned by IShellInterface.LoadDrawing.
	/// </summary>
	public interface IDrawingViewerInterface : IApplicationInterface
	{
	}
}
