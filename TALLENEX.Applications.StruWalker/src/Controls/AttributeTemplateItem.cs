using System.Xml.Linq;

namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// One item that an attribute template colours: read from its XML file in the user's template
	/// items folder, whose root carries the item's name.
	/// </summary>
	public class AttributeTemplateItem
	{
		public string ItemName { get; set; } = string.Empty;

		public void Read(string filePath)
		{
			XElement item = XElement.Load(filePath);
			XAttribute name = item.Attribute("Name");
			ItemName = name != null ? name.Value : string.Empty;
		}
	}
}
