namespace TALLENEX.Shared.Controls
{
	/// <summary>
	/// The cam viewer application, as returned by IShellInterface.LoadCamFile.
	/// </summary>
	public interface ICamViewerInterface : IApplicationInterface
	{
	}
}
