using TALLENEX.Applications.StruWalker.Controls.BIMShare;

namespace TALLENEX.Applications.StruWalker.Controls
{
	public partial class StruWalkerDocument
	{
		/// <summary>
		/// The shared project the document was opened from, if any.
		/// </summary>
		public BIMShareProject BIMShareProject { get; set; }
	}
}
