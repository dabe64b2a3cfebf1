/*
 * Concrete redline shapes, each giving its ShapeType and DrawOutline; Markup_Shape.Draw sets
 * colour and line width around DrawOutline, and pick drawing calls DrawOutline directly. Stored
 * points go to the window through windowmod (Z scale, X and Y offsets), so any size fixed in
 * pixels here stays the same at every zoom. The circle and the note keep their geometry in their
 * own properties rather than MousePoints, so they override Center, GetBoundingBox and Offset, and
 * they write their extra fields after the base fields. Each Deserialize must read fields in the
 * order its Serialize writes them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;

namespace TALLENEX.Applications.StruWalker.Controls.MarkUps
{
	/// <summary>
	/// A line following the mouse, point by point.
	/// </summary>
	public class Markup_FreeHandShape : Markup_Shape
	{
		public override Shapes ShapeType => Shapes.FREEHAND;

		protected override void DrawOutline(Vector4 windowmod)
		{
			// Draws an open polyline through every point; with fewer than two points DrawPolyline
			// draws nothing.
			DrawPolyline(MousePoints, windowmod, false);
		}
	}

	/// <summary>
	/// A straight line from the press point (MousePoints[0]) to the release point (MousePoints[1]).
	/// </summary>
	public class Markup_LineShape : Markup_Shape
	{
		public override Shapes ShapeType => Shapes.LINE;

		protected override void DrawOutline(Vector4 windowmod)
		{
			// Draws every stored point, like the freehand shape, so only the two end points are
			// expected here.
			DrawPolyline(MousePoints, windowmod, false);
		}
	}

	/// <summary>
	/// A straight line with an arrow head at its end point (MousePoints[1]).
	/// </summary>
	public class Markup_ArrowedLineShape : Markup_Shape
	{
		/// <summary>
		/// Head size is in window pixels, added after ModifyPoint, so it does not scale with
		/// windowmod.Z; each barb sits PI/7 (about 25.7 degrees) off the line.
		/// </summary>
		private const double ArrowLength = 15.0;
		private const double ArrowAngle = Math.PI / 7.0;

		public override Shapes ShapeType => Shapes.LINEWITHARROW;

		protected override void DrawOutline(Vector4 windowmod)
		{
			// The head uses only points 0 and 1, so at least two are needed.
			if (MousePoints.Count < 2)
			{
				return;
			}
			DrawPolyline(MousePoints, windowmod, false);
			Point start = ModifyPoint(MousePoints[0], windowmod.Z, windowmod.X, windowmod.Y);
			Point end = ModifyPoint(MousePoints[1], windowmod.Z, windowmod.X, windowmod.Y);
			Vector2 back = new Vector2(start.X - end.X, start.Y - end.Y);
			// When Normalize returns false, the line is drawn without a head.
			if (!back.Normalize())
			{
				return;
			}
			// Example: a line from (0,0) to (100,0) gives back = (-1,0) and angle = PI, so the
			// barb tips land near (86.5, -6.5) and (86.5, 6.5), 15 pixels from the tip at (100,0).
			double angle = Math.Atan2(back.Y, back.X);
			Render.Impl.BeginPrimitive(RenderConst.PrimitiveType.LineStrip);
			Render.Impl.Vertex2(end.X + ArrowLength * Math.Cos(angle + ArrowAngle), end.Y + ArrowLength * Math.Sin(angle + ArrowAngle));
			Render.Impl.Vertex2((double)end.X, (double)end.Y);
			Render.Impl.Vertex2(end.X + ArrowLength * Math.Cos(angle - ArrowAngle), end.Y + ArrowLength * Math.Sin(angle - ArrowAngle));
			Render.Impl.EndPrimitive();
		}
	}

	/// <summary>
	/// A circle about Centre with the dragged Radius.
	/// </summary>
	public class Markup_Circle : Markup_Shape
	{
		public override Shapes ShapeType => Shapes.CIRCLE;

		/// <summary>
		/// Centre and Radius are in stored units and hold the circle's geometry; MousePoints is not
		/// used for drawing or bounds.
		/// </summary>
		public Vector2 Centre { get; set; }

		public double Radius { get; set; }

		public override void Validate()
		{
			// A drag can leave the radius negative; it is made positive before use.
			Radius = Math.Abs(Radius);
		}

		public override Point Center => new Point((int)Math.Round(Centre.X), (int)Math.Round(Centre.Y));

		public override Rectangle GetBoundingBox(Vector4 windowmod)
		{
			Point centre = ModifyPoint(Center, windowmod.Z, windowmod.X, windowmod.Y);
			// The radius is rounded to whole pixels, so a very small circle can get an empty box.
			int radius = (int)Math.Round(Radius * windowmod.Z);
			return new Rectangle(centre.X - radius, centre.Y - radius, 2 * radius, 2 * radius);
		}

		public override void Offset(int dx, int dy)
		{
			Centre = new Vector2(Centre.X + dx, Centre.Y + dy);
		}

		protected override void DrawOutline(Vector4 windowmod)
		{
			double x = Centre.X * windowmod.Z + windowmod.X;
			double y = Centre.Y * windowmod.Z + windowmod.Y;
			double radius = Radius * windowmod.Z;
			// At least 24 segments; above a radius of about 75 pixels, each segment is about 2 *
			// PI * PI, or near 20 pixels, long. Example: radius 300 gives 95 segments.
			int segments = Math.Max(24, (int)(radius / Math.PI));
			Render.Impl.BeginPrimitive(RenderConst.PrimitiveType.LineLoop);
			for (int i = 0; i < segments; i++)
			{
				double theta = 2.0 * Math.PI * i / segments;
				Render.Impl.Vertex2(x + radius * Math.Cos(theta), y + radius * Math.Sin(theta));
			}
			Render.Impl.EndPrimitive();
		}

		public override void Serialize(BinaryWriter writer)
		{
			base.Serialize(writer);
			// Written after the base fields; Deserialize reads X, then Y, then Radius in the same
			// order.
			writer.Write(Centre.X);
			writer.Write(Centre.Y);
			writer.Write(Radius);
		}

		public override void Deserialize(BinaryReader reader)
		{
			base.Deserialize(reader);
			double x = reader.ReadDouble();
			Centre = new Vector2(x, reader.ReadDouble());
			Radius = reader.ReadDouble();
		}
	}

	/// <summary>
	/// A rectangle through four corners. After Validate they run: 0 upper left, 1 lower left,
	/// 2 lower right, 3 upper right (Y counts up), the order that its editor resizes in.
	/// </summary>
	public class Markup_RectangleShape : Markup_Shape
	{
		public override Shapes ShapeType => Shapes.RECTANGLE;

		protected override IMarkupEditing_Tool CreateEditTool()
		{
			return new Markup_EditRectangle(this);
		}

		public override void Validate()
		{
			// With fewer than four points the corners are left as drawn.
			if (MousePoints.Count < 4)
			{
				return;
			}
			// With an identity windowmod, Top is the smallest Y and Bottom the largest. Example:
			// bounds Left 10, Top 20, Right 40, Bottom 50 give 0 (10,50), 1 (10,20), 2 (40,20), 3
			// (40,50).
			Rectangle bounds = GetBoundingBox(new Vector4(0.0, 0.0, 1.0, 0.0));
			MousePoints[0] = new Point(bounds.Left, bounds.Bottom);
			MousePoints[1] = new Point(bounds.Left, bounds.Top);
			MousePoints[2] = new Point(bounds.Right, bounds.Top);
			MousePoints[3] = new Point(bounds.Right, bounds.Bottom);
		}

		protected override void DrawOutline(Vector4 windowmod)
		{
			DrawPolyline(MousePoints, windowmod, true);
		}
	}

	/// <summary>
	/// A triangle: MousePoints[0] the apex, 1 and 2 the ends of a level base.
	/// </summary>
	public class Markup_TriangleShape : Markup_Shape
	{
		public override Shapes ShapeType => Shapes.TRIANGLE;

		protected override IMarkupEditing_Tool CreateEditTool()
		{
			return new Markup_EditTriangle(this);
		}

		public override void Validate()
		{
			if (MousePoints.Count < 3)
			{
				return;
			}
			// Point 2 takes point 1's Y so the base is level, then the apex moves to the base's
			// middle X, rounded toward zero. Example: 0 (30,80), 1 (0,10), 2 (50,14) become 0
			// (25,80), 1 (0,10), 2 (50,10).
			MousePoints[2] = new Point(MousePoints[2].X, MousePoints[1].Y);
			MousePoints[0] = new Point((MousePoints[1].X + MousePoints[2].X) / 2, MousePoints[0].Y);
		}

		protected override void DrawOutline(Vector4 windowmod)
		{
			DrawPolyline(MousePoints, windowmod, true);
		}
	}

	/// <summary>
	/// A revision cloud: scallops along the clicked points, left open while it is drawn and closed
	/// once FinishedDrawing is set.
	/// </summary>
	public class Markup_CloudShape : Markup_Shape
	{
		private const double ScallopLength = 20.0;

		public override Shapes ShapeType => Shapes.CLOUD;

		/// <summary>
		/// Defaults to true, so a cloud is shown closed unless the drawing code sets this to false.
		/// </summary>
		public bool FinishedDrawing { get; set; } = true;

		/// <summary>
		/// Drops repeated clicks on the same point, and a last point that closes on the first.
		/// </summary>
		public override void Validate()
		{
			// The walk goes backwards so a RemoveAt does not shift the next point still to be
			// compared; a run of equal points shrinks to one.
			for (int i = MousePoints.Count - 1; i > 0; i--)
			{
				if (MousePoints[i] == MousePoints[i - 1])
				{
					MousePoints.RemoveAt(i);
				}
			}
			// The count check keeps a two-point cloud whose ends match.
			if (MousePoints.Count > 2 && MousePoints[MousePoints.Count - 1] == MousePoints[0])
			{
				MousePoints.RemoveAt(MousePoints.Count - 1);
			}
		}

		protected override void DrawOutline(Vector4 windowmod)
		{
			if (MousePoints.Count < 2)
			{
				return;
			}
			List<Vector2> points = new List<Vector2>();
			foreach (Point stored in MousePoints)
			{
				Point p = ModifyPoint(stored, windowmod.Z, windowmod.X, windowmod.Y);
				points.Add(new Vector2(p.X, p.Y));
			}
			// A closed cloud has one more edge, which wraps from the last point back to the first
			// through the modulo below.
			int edges = FinishedDrawing ? points.Count : points.Count - 1;
			// All edges share one LineStrip, so each scallop ends where the next begins.
			Render.Impl.BeginPrimitive(RenderConst.PrimitiveType.LineStrip);
			for (int i = 0; i < edges; i++)
			{
				Vector2 from = points[i];
				Vector2 to = points[(i + 1) % points.Count];
				double length = (to - from).Length();
				// Scallops are about 20 pixels long, at least one per edge. Example: an edge 100
				// pixels long gives 5 scallops, each of radius 10.
				int scallops = Math.Max(1, (int)Math.Round(length / ScallopLength));
				for (int s = 0; s < scallops; s++)
				{
					// Each scallop is a half circle over its part of the edge, bulging to the
					// edge's right.
					Vector2 a = from + (to - from) * ((double)s / scallops);
					Vector2 b = from + (to - from) * ((double)(s + 1) / scallops);
					Vector2 mid = (a + b) * 0.5;
					double radius = (b - a).Length() * 0.5;
					double start = Math.Atan2(a.Y - mid.Y, a.X - mid.X);
					// Nine vertices sweep PI from a to b, so each scallop is a half circle.
					for (int k = 0; k <= 8; k++)
					{
						double theta = start - Math.PI * k / 8.0;
						Render.Impl.Vertex2(mid.X + radius * Math.Cos(theta), mid.Y + radius * Math.Sin(theta));
					}
				}
			}
			Render.Impl.EndPrimitive();
		}

		public override void Serialize(BinaryWriter writer)
		{
			base.Serialize(writer);
			writer.Write(FinishedDrawing);
		}

		public override void Deserialize(BinaryReader reader)
		{
			base.Deserialize(reader);
			FinishedDrawing = reader.ReadBoolean();
		}
	}

	/// <summary>
	/// A note: Text in Font, hanging down from TextPoints (its upper left corner, Y counting up).
	/// </summary>
	public class Markup_TextShape : Markup_Shape
	{
		/// <summary>
		/// Keeps the note's box at least 60 pixels wide, however short the text.
		/// </summary>
		private const int MinimumWidth = 60;

		public Markup_TextShape()
		{
			Text = string.Empty;
			Font = new Font("Segoe UI", 8.25f);
		}

		public override Shapes ShapeType => Shapes.TEXT;

		public Vector2 TextPoints { get; set; }

		public string Text { get; set; }

		public Font Font { get; set; }

		protected override IMarkupEditing_Tool CreateEditTool()
		{
			return new Markup_EditText(this);
		}

		private Size MeasureText()
		{
			// Empty text is measured as a space so the box still has the font's line height; the 1
			// by 1 bitmap exists only to supply a Graphics to measure with.
			string text = string.IsNullOrEmpty(Text) ? " " : Text;
			using (Bitmap bitmap = new Bitmap(1, 1))
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				SizeF size = graphics.MeasureString(text, Font);
				return new Size(Math.Max(MinimumWidth, (int)Math.Ceiling(size.Width)), (int)Math.Ceiling(size.Height));
			}
		}

		public override Point Center
		{
			get
			{
				Size size = MeasureText();
				// The text size is measured in pixels and not scaled, so this centre is right only
				// where stored and window scale match.
				return new Point((int)TextPoints.X + size.Width / 2, (int)TextPoints.Y - size.Height / 2);
			}
		}

		public override Rectangle GetBoundingBox(Vector4 windowmod)
		{
			Size size = MeasureText();
			double left = TextPoints.X * windowmod.Z + windowmod.X;
			double top = TextPoints.Y * windowmod.Z + windowmod.Y;
			// Y counts up, so the box's Top is the text's upper edge minus its height. Example:
			// TextPoints (100,200), windowmod X 10, Y 20, Z 1 and a 60 by 15 text give
			// Rectangle(110, 205, 60, 15).
			return new Rectangle((int)Math.Round(left), (int)Math.Round(top) - size.Height, size.Width, size.Height);
		}

		public override void Offset(int dx, int dy)
		{
			TextPoints = new Vector2(TextPoints.X + dx, TextPoints.Y + dy);
		}

		public override void Draw(Vector4 windowmod)
		{
			// An empty note draws no text, but it keeps a box and can still be picked.
			if (string.IsNullOrEmpty(Text))
			{
				return;
			}
			// The view's font is swapped for the note's only when they differ, and put back after.
			string family = Render.Impl.CurrentFontFamily;
			float size = Render.Impl.CurrentFontSize;
			bool ownFont = family != Font.FontFamily.Name || size != Font.SizeInPoints;
			if (ownFont)
			{
				Render.Impl.SetFontAndSize(Font.FontFamily.Name, Font.SizeInPoints);
			}
			Render.Impl.PushScreenSpace(true);
			Render.Impl.SetColor(Colour);
			Vector2 position = new Vector2(TextPoints.X * windowmod.Z + windowmod.X, TextPoints.Y * windowmod.Z + windowmod.Y);
			Render.Impl.DrawText(position, Text, Render.TextType.Regular, FontManager.HorizontalAlignment.Left, FontManager.VerticalAlignment.Top);
			Render.Impl.PopScreenSpace();
			// The earlier font is restored only when there was a family name to restore.
			if (ownFont && !string.IsNullOrEmpty(family))
			{
				Render.Impl.SetFontAndSize(family, size);
			}
		}

		/// <summary>
		/// A note is picked anywhere in its box.
		/// </summary>
		protected override void DrawOutline(Vector4 windowmod)
		{
			Rectangle bounds = GetBoundingBox(windowmod);
			// Four vertices in strip order fill the whole box as two triangles.
			Render.Impl.BeginPrimitive(RenderConst.PrimitiveType.TriangleStrip);
			Render.Impl.Vertex2((double)bounds.Left, (double)bounds.Top);
			Render.Impl.Vertex2((double)bounds.Right, (double)bounds.Top);
			Render.Impl.Vertex2((double)bounds.Left, (double)bounds.Bottom);
			Render.Impl.Vertex2((double)bounds.Right, (double)bounds.Bottom);
			Render.Impl.EndPrimitive();
		}

		public override void Serialize(BinaryWriter writer)
		{
			base.Serialize(writer);
			writer.Write(TextPoints.X);
			writer.Write(TextPoints.Y);
			writer.Write(Text ?? string.Empty);
			// The font is stored as family name, size in points and style flags as an int;
			// Deserialize rebuilds a Font from these three values.
			writer.Write(Font.FontFamily.Name);
			writer.Write(Font.SizeInPoints);
			writer.Write((int)Font.Style);
		}

		public override void Deserialize(BinaryReader reader)
		{
			base.Deserialize(reader);
			double x = reader.ReadDouble();
			TextPoints = new Vector2(x, reader.ReadDouble());
			Text = reader.ReadString();
			string family = reader.ReadString();
			float size = reader.ReadSingle();
			Font = new Font(family, size, (FontStyle)reader.ReadInt32());
		}
	}
}
