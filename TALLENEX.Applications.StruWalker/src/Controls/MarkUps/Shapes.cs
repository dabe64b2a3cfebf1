using System.Drawing;
using System.Windows.Forms;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;

namespace TALLENEX.Applications.StruWalker.Controls.MarkUps
{
	/// <summary>
	/// The kinds of redline that the markup tool draws. NONE picks existing redlines instead of
	/// drawing a new one.
	/// </summary>
	public enum Shapes
	{
		NONE,
		FREEHAND,
		LINE,
		LINEWITHARROW,
		CIRCLE,
		RECTANGLE,
		TRIANGLE,
		CLOUD,
		TEXT
	}

	/// <summary>
	/// The image formats markup snapshots are saved in.
	/// </summary>
	public enum ImageFileFormat
	{
		png
	}

	/// <summary>
	/// What an edit tool did with a mouse release: nothing, an edit, or a request to delete the
	/// redline.
	/// </summary>
	public enum Markup_MouseUsedState
	{
		UNUSED,
		USED,
		DELETE
	}

	/// <summary>
	/// The grips drawn over a selected redline and the mouse handling that moves, resizes or
	/// deletes it. Positions are window pixels counted up from the bottom edge; windowmod maps the
	/// shape's stored points to the window as it is now (X and Y offsets, Z scale).
	/// </summary>
	public interface IMarkupEditing_Tool
	{
		void Draw(Rectangle clientrectangle, View3DControl control, Vector4 windowmod);

		void MouseDown(Point position, MouseButtons button, Vector4 windowmod);

		void MouseMove(Point position, MouseButtons button, Vector4 windowmod);

		Markup_MouseUsedState MouseUp(Point position, MouseButtons button, Vector4 windowmod);

		Markup_MouseUsedState MouseUp(Point position, MouseButtons button, Control newControl, Rectangle window, Vector4 windowmod);
	}
}
