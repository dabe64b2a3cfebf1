// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win.FormattedLinkLabel): a label of
// formatted text (a small markup of <b>, <br/>, <span> and <img>). The stand-in shows the text of the markup.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Infragistics.Win.Misc;

namespace Infragistics.Win.FormattedLinkLabel
{
    public static class FormattedLinkEditor
    {
        /// <summary>An image tag that carries <paramref name="image"/> in the formatted text.</summary>
        public static string EncodeImage(Image image)
        {
            if (image == null) return string.Empty;
            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                return "<img data=\"" + Convert.ToBase64String(stream.ToArray()) + "\"/>";
            }
        }
    }

    /// <summary>Turns formatted text into plain text: line breaks for br and p, tags dropped, entities decoded.</summary>
    internal static class FormattedText
    {
        internal static string ToPlainText(string formatted)
        {
            if (string.IsNullOrEmpty(formatted)) return string.Empty;
            string text = Regex.Replace(formatted, @"<\s*(br|/p)\s*/?\s*>", Environment.NewLine, RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", string.Empty);
            return WebUtility.HtmlDecode(text);
        }
    }

    public class UltraFormattedLinkLabel : UltraLabel
    {
        private string mValue;

        /// <summary>The formatted text; the label shows its plain text.</summary>
        public object Value
        {
            get { return mValue; }
            set
            {
                mValue = value == null ? null : value.ToString();
                Text = FormattedText.ToPlainText(mValue);
            }
        }
    }
}
