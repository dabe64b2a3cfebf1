using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;

namespace TALLENEX.Applications.StruWalker.Controls.MarkUps
{
	/// <summary>
	/// The drawing of one redline, kept in window pixels counted up from the bottom edge of the view
	/// it was drawn in. windowmod (X and Y offsets, Z scale) maps those points to the window as it
	/// is when drawn: (X * Z + windowmod.X, Y * Z + windowmod.Y).
	/// </summary>
	public abstract class Markup_Shape
	{
		private List<Point> mMousePoints = new List<Point>();
		private IMarkupEditing_Tool mEditTool;

		protected Markup_Shape()
		{
			Colour = Color.Red;
			LineWidth = 2.0f;
		}

		/// <summary>
		/// Makes the empty shape of a kind, to be drawn by the markup tool or read back.
		/// </summary>
		public static Markup_Shape Create(Shapes shape)
		{
			switch (shape)
			{
				case Shapes.FREEHAND:
					return new Markup_FreeHandShape();
				case Shapes.LINE:
					return new Markup_LineShape();
				case Shapes.LINEWITHARROW:
					return new Markup_ArrowedLineShape();
				case Shapes.CIRCLE:
					return new Markup_Circle();
				case Shapes.RECTANGLE:
					return new Markup_RectangleShape();
				case Shapes.TRIANGLE:
					return new Markup_TriangleShape();
				case Shapes.CLOUD:
					return new Markup_CloudShape();
				case Shapes.TEXT:
					return new Markup_TextShape();
				default:
					return null;
			}
		}

		public static Point ModifyPoint(Point point, double scale, double x, double y)
		{
			return new Point((int)Math.Round(point.X * scale + x), (int)Math.Round(point.Y * scale + y));
		}

		public abstract Shapes ShapeType { get; }

		public List<Point> MousePoints => mMousePoints;

		public Color Colour { get; set; }

		public float LineWidth { get; set; }

		/// <summary>
		/// The grips and mouse handling used while the redline is selected for editing.
		/// </summary>
		public IMarkupEditing_Tool EditTool
		{
			get
			{
				if (mEditTool == null)
				{
					mEditTool = CreateEditTool();
				}
				return mEditTool;
			}
		}

		protected virtual IMarkupEditing_Tool CreateEditTool()
		{
			return new EditMarkup(this);
		}

		/// <summary>
		/// The middle of the shape, in stored points.
		/// </summary>
		public virtual Point Center
		{
			get
			{
				Rectangle bounds = GetBoundingBox(new Vector4(0.0, 0.0, 1.0, 0.0));
				return new Point(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2);
			}
		}

		/// <summary>
		/// The box round the shape in window pixels; Top is the lower edge on screen, as Y counts up.
		/// </summary>
		public virtual Rectangle GetBoundingBox(Vector4 windowmod)
		{
			if (mMousePoints.Count == 0)
			{
				return Rectangle.Empty;
			}
			int minX = int.MaxValue, minY = int.MaxValue, maxX = int.MinValue, maxY = int.MinValue;
			foreach (Point stored in mMousePoints)
			{
				Point p = ModifyPoint(stored, windowmod.Z, windowmod.X, windowmod.Y);
				minX = Math.Min(minX, p.X);
				minY = Math.Min(minY, p.Y);
				maxX = Math.Max(maxX, p.X);
				maxY = Math.Max(maxY, p.Y);
			}
			return new Rectangle(minX, minY, maxX - minX, maxY - minY);
		}

		/// <summary>
		/// Puts the points in the order that drawing and editing expect, once they are built.
		/// </summary>
		public virtual void Validate()
		{
		}

		/// <summary>
		/// Moves the whole shape by a step in stored points.
		/// </summary>
		public virtual void Offset(int dx, int dy)
		{
			for (int i = 0; i < mMousePoints.Count; i++)
			{
				mMousePoints[i] = new Point(mMousePoints[i].X + dx, mMousePoints[i].Y + dy);
			}
		}

		/// <summary>
		/// Draws the shape over the scene in its colour.
		/// </summary>
		public virtual void Draw(Vector4 windowmod)
		{
			Render.Impl.PushScreenSpace(true);
			bool lighting = Render.Impl.IsLightingEnabled();
			Render.Impl.SetLightingEnabled(false);
			Render.Impl.SetLineWidth(LineWidth);
			Render.Impl.SetColor(Colour);
			DrawOutline(windowmod);
			Render.Impl.SetLineWidth(1.0f);
			Render.Impl.SetLightingEnabled(lighting);
			Render.Impl.PopScreenSpace();
		}

		/// <summary>
		/// Draws the shape into a pick whose projection is already in window pixels.
		/// </summary>
		public virtual void DrawPickShape(Vector4 windowmod)
		{
			DrawOutline(windowmod);
		}

		/// <summary>
		/// Emits the shape's lines in window pixels.
		/// </summary>
		protected abstract void DrawOutline(Vector4 windowmod);

		protected void DrawPolyline(List<Point> points, Vector4 windowmod, bool closed)
		{
			if (points.Count < 2)
			{
				return;
			}
			Render.Impl.BeginPrimitive(closed ? RenderConst.PrimitiveType.LineLoop : RenderConst.PrimitiveType.LineStrip);
			foreach (Point stored in points)
			{
				Point p = ModifyPoint(stored, windowmod.Z, windowmod.X, windowmod.Y);
				Render.Impl.Vertex2((double)p.X, (double)p.Y);
			}
			Render.Impl.EndPrimitive();
		}

		public virtual void Serialize(BinaryWriter writer)
		{
			writer.Write(Colour.ToArgb());
			writer.Write(LineWidth);
			writer.Write(mMousePoints.Count);
			foreach (Point p in mMousePoints)
			{
				writer.Write(p.X);
				writer.Write(p.Y);
			}
		}

		public virtual void Deserialize(BinaryReader reader)
		{
			Colour = Color.FromArgb(reader.ReadInt32());
			LineWidth = reader.ReadSingle();
			int count = reader.ReadInt32();
			mMousePoints.Clear();
			for (int i = 0; i < count; i++)
			{
				int x = reader.ReadInt32();
				mMousePoints.Add(new Point(x, reader.ReadInt32()));
			}
		}
	}
}
