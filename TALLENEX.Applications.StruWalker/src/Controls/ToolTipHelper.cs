namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// Lays out the formatted text of the view's tool tips: the image and the title in bold on the
	/// first line, the body below.
	/// </summary>
	internal static class ToolTipHelper
	{
		public static string FormatToolTip(string title, string image, string body)
		{
			return string.Format("<p>{0}&nbsp;<b>{1}</b></p><p>{2}</p>", image, System.Web.HttpUtility.HtmlEncode(title), body);
		}
	}
}
