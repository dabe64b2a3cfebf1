using System;
using System.Collections.Generic;

namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// The value of a "LinkAttachments" attribute: the links attached to an entity.
	/// </summary>
	[Serializable]
	public class LinkListAttribute
	{
		public List<string> Links { get; } = new List<string>();

		public override string ToString()
		{
			return string.Join(", ", Links);
		}
	}
}
