using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;

namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// A text label on an entity: a leader from a point on the entity to the label's end point,
	/// where the text is shown. Annotations belong to the model of their entity.
	/// </summary>
	public class Annotation
	{
		private Entity mEntity;

		public Annotation()
		{
		}

		public Annotation(Entity entity, Vector3 startPosition, Vector3 endPosition)
		{
			mEntity = entity;
			StartPosition = startPosition;
			EndPosition = endPosition;
		}

		public Entity Entity => mEntity;

		/// <summary>
		/// The point on the entity, in world coordinates.
		/// </summary>
		public Vector3 StartPosition { get; set; }

		/// <summary>
		/// Where the label is, in world coordinates.
		/// </summary>
		public Vector3 EndPosition { get; set; }

		/// <summary>
		/// The text as it was written.
		/// </summary>
		public string OriginalText { get; set; } = string.Empty;

		public string Category { get; set; } = string.Empty;

		public DateTime LastModified { get; set; } = DateTime.Now;

		/// <summary>
		/// While the text is being edited the label shows only its leader.
		/// </summary>
		public bool Editing { get; set; }

		public Color DrawColor { get; set; } = Color.White;

		public string UniqueID { get; private set; } = Guid.NewGuid().ToString();

		/// <summary>
		/// The leader's ends and the side the text runs to: to the right of an end that lies right
		/// of the start on screen, otherwise to the left.
		/// </summary>
		public void GetAnnotationPositions(View3DControl view3DControl, out Vector3 start, out Vector3 end, out FontManager.HorizontalAlignment alignment)
		{
			start = StartPosition;
			end = EndPosition;
			Point startPoint = view3DControl.GetClientPosition(start);
			Point endPoint = view3DControl.GetClientPosition(end);
			alignment = endPoint.X >= startPoint.X ? FontManager.HorizontalAlignment.Left : FontManager.HorizontalAlignment.Right;
		}

		/// <summary>
		/// Where the text is on the view, in client coordinates.
		/// </summary>
		public Rectangle GetTextRectangle(View3DControl view3DControl)
		{
			Vector3 start;
			Vector3 end;
			FontManager.HorizontalAlignment alignment;
			GetAnnotationPositions(view3DControl, out start, out end, out alignment);
			return Render.Impl.GetTextRectangle(end, OriginalText, alignment, FontManager.VerticalAlignment.Centre);
		}

		/// <summary>
		/// Draws the leader in the annotation's colour and the text in a box, dark text on a bright
		/// background and light text on a dark one.
		/// </summary>
		public void Draw(View3DControl view3DControl, double backgroundBrightness)
		{
			Vector3 start;
			Vector3 end;
			FontManager.HorizontalAlignment alignment;
			GetAnnotationPositions(view3DControl, out start, out end, out alignment);

			Render.Impl.SetLineWidth(1f);
			Render.Impl.DrawLine3d(start, end, DrawColor);
			Render.Impl.DrawPoint(start, DrawColor);

			if (!Editing && !string.IsNullOrEmpty(OriginalText))
			{
				Color textColor = backgroundBrightness > 0.5 ? Color.Black : Color.White;
				Color boxColor = backgroundBrightness > 0.5 ? Color.FromArgb(200, Color.White) : Color.FromArgb(200, Color.Black);
				Render.Impl.DrawTextWithBox(end, OriginalText, alignment, FontManager.VerticalAlignment.Centre, textColor, boxColor, DrawColor, false);
			}
		}

		/// <summary>
		/// The entity is written as its index in entitiesMap.
		/// </summary>
		internal void Serialize(BinaryWriter writer, Dictionary<Entity, int> entitiesMap, byte documentFileVersion)
		{
			int entityIndex;
			writer.Write(mEntity != null && entitiesMap.TryGetValue(mEntity, out entityIndex) ? entityIndex : -1);
			Vector3SerialisationHelper.WriteDouble(writer, StartPosition);
			Vector3SerialisationHelper.WriteDouble(writer, EndPosition);
			writer.Write(OriginalText ?? string.Empty);
			writer.Write(Category ?? string.Empty);
			writer.Write(LastModified.Ticks);
			writer.Write(DrawColor.ToArgb());
			writer.Write(UniqueID);
		}

		/// <summary>
		/// The entity index is looked up in entities, the same list in the same order as was
		/// written.
		/// </summary>
		internal void Deserialize(BinaryReader reader, IList<Entity> entities, byte documentFileVersion)
		{
			int entityIndex = reader.ReadInt32();
			mEntity = entityIndex >= 0 && entityIndex < entities.Count ? entities[entityIndex] : null;
			StartPosition = Vector3SerialisationHelper.ReadVector3Double(reader);
			EndPosition = Vector3SerialisationHelper.ReadVector3Double(reader);
			OriginalText = reader.ReadString();
			Category = reader.ReadString();
			LastModified = new DateTime(reader.ReadInt64());
			DrawColor = Color.FromArgb(reader.ReadInt32());
			UniqueID = reader.ReadString();
		}
	}
}
