using System.Drawing;


namespace TALLENEX.Shared.Controls.Interfaces
{
	public interface IDrawSplitterTrack
	{
		/// <summary>
		/// Converts a screen rectangle to client coordinates before the splitter track is drawn.
		/// </summary>
		Rectangle RectangleToClient( Rectangle rect );

		// method that does actual drawing on the screen
		void OnDrawSplitter(Rectangle[] rects);
	}
}
