using System.Collections.Generic;
using System.Drawing;
using System.IO;
using TALLENEX.Shared.Controls;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;

namespace TALLENEX.Applications.StruWalker.Controls.MarkUps
{
	/// <summary>
	/// One mark of a markup: a shape drawn over the view, kept in the pixels of the view as it was
	/// when the mark was made, and fitted to the view as it is when drawn.
	/// </summary>
	public class RedLine
	{
		private Shapes mRedLineShape;
		private Markup_Shape mShape;
		private Rectangle mClientRectangle;
		private List<Point> mMousePoints = new List<Point>();

		public RedLine(Shapes shape, Rectangle clientRectangle)
		{
			mRedLineShape = shape;
			mShape = Markup_Shape.Create(shape);
			mClientRectangle = clientRectangle;
		}

		/// <summary>
		/// A text mark in the font of the text control.
		/// </summary>
		public RedLine(Shapes shape, MarkUpTextControl textControl, Rectangle clientRectangle)
			: this(shape, clientRectangle)
		{
			Markup_TextShape textShape = mShape as Markup_TextShape;
			if (textShape != null && textControl != null)
			{
				textShape.Font = textControl.MarkUpFont;
				textShape.Text = textControl.MarkUpText;
			}
		}

		internal RedLine()
		{
		}

		public Shapes RedLineShape => mRedLineShape;

		public Markup_Shape Shape => mShape;

		/// <summary>
		/// The points the mouse was pressed at while the mark was made; the shape builds its own
		/// points from them.
		/// </summary>
		public List<Point> MousePoints => mMousePoints;

		/// <summary>
		/// The points the mark is drawn through.
		/// </summary>
		public List<Point> RedLinePoints => mShape.MousePoints;

		/// <summary>
		/// The text of a text mark; empty for other marks.
		/// </summary>
		public string DisplayText
		{
			get
			{
				Markup_TextShape textShape = mShape as Markup_TextShape;
				return textShape != null && textShape.Text != null ? textShape.Text : string.Empty;
			}
		}

		/// <summary>
		/// True while the mark's grips are shown for editing.
		/// </summary>
		public bool Editing { get; set; }

		/// <summary>
		/// True while the mark is still being drawn.
		/// </summary>
		public bool Creating { get; set; }

		/// <summary>
		/// How the stored pixels map to the view now: X and Y offsets and, in Z, the scale that
		/// fits the view the mark was made in to the present one, keeping its proportions and
		/// centring it.
		/// </summary>
		public Vector4 GetWindowModifier(View3DControl view3DControl)
		{
			Rectangle now = view3DControl.ClientRectangle;
			if (mClientRectangle.Width <= 0 || mClientRectangle.Height <= 0 || now.Width <= 0 || now.Height <= 0)
			{
				return new Vector4(0.0, 0.0, 1.0, 0.0);
			}
			double scale = System.Math.Min((double)now.Width / mClientRectangle.Width, (double)now.Height / mClientRectangle.Height);
			double x = (now.Width - mClientRectangle.Width * scale) / 2.0;
			double y = (now.Height - mClientRectangle.Height * scale) / 2.0;
			return new Vector4(x, y, scale, 0.0);
		}

		public void Draw(View3DControl view3DControl)
		{
			mShape.Draw(GetWindowModifier(view3DControl));
		}

		/// <summary>
		/// Draws the mark and, while it is edited and no longer being drawn, its grips.
		/// </summary>
		public void Draw(View3DControl view3DControl, bool editing, bool creating)
		{
			Vector4 windowModifier = GetWindowModifier(view3DControl);
			mShape.Draw(windowModifier);
			if (editing && !creating)
			{
				mShape.EditTool.Draw(view3DControl.ClientRectangle, view3DControl, windowModifier);
			}
		}

		internal void Serialize(BinaryWriter writer)
		{
			writer.Write((int)mRedLineShape);
			writer.Write(mClientRectangle.X);
			writer.Write(mClientRectangle.Y);
			writer.Write(mClientRectangle.Width);
			writer.Write(mClientRectangle.Height);
			mShape.Serialize(writer);
			writer.Write(mMousePoints.Count);
			foreach (Point point in mMousePoints)
			{
				writer.Write(point.X);
				writer.Write(point.Y);
			}
		}

		internal void Deserialize(BinaryReader reader)
		{
			mRedLineShape = (Shapes)reader.ReadInt32();
			mClientRectangle = new Rectangle(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
			mShape = Markup_Shape.Create(mRedLineShape);
			mShape.Deserialize(reader);
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				int x = reader.ReadInt32();
				mMousePoints.Add(new Point(x, reader.ReadInt32()));
			}
		}
	}
}
