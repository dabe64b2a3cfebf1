using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using Xunit;

namespace TALLENEX.Tests
{
	/// <summary>
	/// Checks the layout that a form or control takes from its .resx.
	/// </summary>
	internal static class Layout
	{
		/// <summary>The same of every visible control of the container.</summary>
		public static void AssertLaidOut(Control container)
		{
			AssertLaidOut(container, container.Controls.Cast<Control>().Where(control => control.Visible).ToArray());
		}

		/// <summary>
		/// Each control lies inside the container's client area with a size of its own, no two of them overlap, and
		/// each button, label and check box among them has a text.
		/// </summary>
		public static void AssertLaidOut(Control container, params Control[] controls)
		{
			Rectangle[] bounds = controls.Select(control => container.RectangleToClient(control.RectangleToScreen(control.ClientRectangle))).ToArray();
			for (int i = 0; i < controls.Length; i++)
			{
				string name = controls[i].Name;
				Assert.False(bounds[i].Width <= 0 || bounds[i].Height <= 0, name + " has no size");
				Assert.True(container.ClientRectangle.Contains(bounds[i]), name + " " + bounds[i] + " lies outside " + container.ClientRectangle);
				if (controls[i] is ButtonBase || controls[i] is Label || controls[i] is UltraLabel || controls[i] is UltraCheckEditor)
					Assert.False(string.IsNullOrWhiteSpace(controls[i].Text), name + " has no text");
				for (int j = 0; j < i; j++)
					Assert.False(bounds[i].IntersectsWith(bounds[j]), name + " overlaps " + controls[j].Name);
			}
		}
	}
}
