using TALLENEX.Shared.Graphics3D;

namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// What a document file carries besides the document: the camera the model was last seen
	/// with.
	/// </summary>
	public class AdditionalSerialisedData
	{
		public Camera Camera { get; set; }
	}
}
