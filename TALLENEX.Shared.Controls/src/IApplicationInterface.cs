namespace TALLENEX.Shared.Controls
{
	/// <summary>
	/// Marks a form as an application that a shell hosts and hands out through
	/// IShellInterface.GetApplicationInterface.
	/// </summary>
	public interface IApplicationInterface
	{
	}
}
