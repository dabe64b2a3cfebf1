using System.Drawing;
using System.Windows.Forms;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;

namespace TALLENEX.Applications.StruWalker.Controls.MarkUps
{
	/// <summary>
	/// Edit tool for a redline shape: a dashed box round the shape, a move handle at its centre and
	/// a delete icon just outside the bottom-right of the box. Shapes with corners of their own
	/// (rectangle, triangle, text) have editors derived from this one.
	/// </summary>
	public class EditMarkup : IMarkupEditing_Tool
	{
		protected Markup_Shape item;
		protected bool deleting;

		private bool moving;
		private Point lastpos;

		protected EditMarkup()
		{
		}

		public EditMarkup(Markup_Shape shape)
		{
			this.item = shape;
		}

		/// <summary>
		/// Scales a stored point and offsets it: (X * scale + x, Y * scale + y).
		/// </summary>
		protected static Point ModifyPoint(Point point, double scale, double x, double y)
		{
			return Markup_Shape.ModifyPoint(point, scale, x, y);
		}

		/// <summary>
		/// Draws the shape's bounding box as a dashed outline.
		/// </summary>
		protected void DrawBoundsBox(Vector4 windowmod)
		{
			Rectangle bounds = item.GetBoundingBox(windowmod);
			Render.Impl.PushScreenSpace(true);
			Render.Impl.EnableLineDrawState(RenderConst.LineDrawState.LineStipple);
			Render.Impl.SetLineStipplePattern(2, 0x5555);
			Render.Impl.SetLineWidth(1.0f);
			Render.Impl.SetColor(Color.Gray);
			Render.Impl.BeginPrimitive(RenderConst.PrimitiveType.LineLoop);
			Render.Impl.Vertex2((double)bounds.Left, (double)bounds.Top);
			Render.Impl.Vertex2((double)bounds.Right, (double)bounds.Top);
			Render.Impl.Vertex2((double)bounds.Right, (double)bounds.Bottom);
			Render.Impl.Vertex2((double)bounds.Left, (double)bounds.Bottom);
			Render.Impl.EndPrimitive();
			Render.Impl.DisableLineDrawState(RenderConst.LineDrawState.LineStipple);
			Render.Impl.PopScreenSpace();
		}

		public virtual void Draw(Rectangle clientrectangle, View3DControl control, Vector4 windowmod)
		{
			DrawBoundsBox(windowmod);
			Point p = ModifyPoint(item.Center, windowmod.Z, windowmod.X, windowmod.Y);
			Texture tex = Render.Factory.CreateTexture(Resources.Markup.Move, true, false);
			Render.Impl.DrawImage(tex, new Rectangle(p.X - 10, p.Y - 10, 20, 20));
			Rectangle bounds = item.GetBoundingBox(windowmod);
			tex = Render.Factory.CreateTexture(Resources.Markup.Delete, true, false);
			Render.Impl.DrawImage(tex, new Rectangle(bounds.Right - 20, bounds.Bottom, 20, 20));
		}

		public virtual void MouseDown(Point position, MouseButtons button, Vector4 windowmod)
		{
			Point centre = ModifyPoint(item.Center, windowmod.Z, windowmod.X, windowmod.Y);
			moving = new Vector2(centre.X - position.X, centre.Y - position.Y).Length() < 10;
			lastpos = position;
			Rectangle bounds = item.GetBoundingBox(windowmod);
			deleting = new Vector2(bounds.Right - 10 - position.X, bounds.Bottom + 10 - position.Y).Length() < 10;
		}

		public virtual void MouseMove(Point position, MouseButtons button, Vector4 windowmod)
		{
			if (moving)
			{
				// The window delta is taken back to the shape's stored scale.
				Point step = ModifyPoint(new Point(position.X - lastpos.X, position.Y - lastpos.Y), 1 / windowmod.Z, 0, 0);
				item.Offset(step.X, step.Y);
				lastpos = position;
			}
		}

		public virtual Markup_MouseUsedState MouseUp(Point position, MouseButtons button, Vector4 windowmod)
		{
			if (deleting)
			{
				Rectangle bounds = item.GetBoundingBox(windowmod);
				if (new Vector2(bounds.Right - 10 - position.X, bounds.Bottom + 10 - position.Y).Length() < 10)
				{
					return Markup_MouseUsedState.DELETE;
				}
			}
			deleting = false;
			if (!moving)
			{
				return Markup_MouseUsedState.UNUSED;
			}
			moving = false;
			return Markup_MouseUsedState.USED;
		}

		public virtual Markup_MouseUsedState MouseUp(Point position, MouseButtons button, Control newControl, Rectangle window, Vector4 windowmod)
		{
			return MouseUp(position, button, windowmod);
		}
	}
}
