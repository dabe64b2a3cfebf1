namespace TALLENEX.Applications.StruWalker.Controls.Forms
{
	/// <summary>
	/// The user interface languages offered in the options; the setting stores the position in
	/// this list. The program's strings exist in English only.
	/// </summary>
	public enum BIMReviewSupportedLanguages
	{
		English = 0
	}
}
