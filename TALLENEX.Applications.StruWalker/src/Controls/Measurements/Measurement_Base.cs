using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.Utility;

namespace TALLENEX.Applications.StruWalker.Controls.Measurements
{
	/// <summary>
	/// One measurement between picked points: a line, a polyline, separate lines (point pairs), an
	/// angle at the middle of three points, or the distance between two points. The dimension is
	/// drawn offset from the measured points by the display range, along the offset direction.
	/// </summary>
	public class Measurement_Base
	{
		public enum MeasurementType
		{
			MEASURE_NONE,
			MEASURE_LINE,
			MEASURE_POLYLINE,
			MEASURE_MULTILINE,
			MEASURE_ANGLE,
			MEASURE_MULTIPOINT
		}

		private List<Vector3> mPoints = new List<Vector3>();
		private List<string> mEntityIDs = new List<string>();
		private Vector3 mOffsetDirection = Vector3.ZAxis;

		public Measurement_Base(MeasurementType type, CameraSetup cameraSettings)
		{
			MeasureType = type;
			CameraSettings = cameraSettings;
			mOffsetDirection = cameraSettings.Rotation * Vector3.YAxis;
		}

		/// <summary>
		/// A measurement whose dimension is offset along the given direction.
		/// </summary>
		public Measurement_Base(MeasurementType type, Vector3 offsetDirection)
		{
			MeasureType = type;
			if (offsetDirection.Length() > 0.0)
			{
				mOffsetDirection = offsetDirection;
				mOffsetDirection.Normalize();
			}
		}

		internal Measurement_Base()
		{
		}

		public MeasurementType MeasureType { get; set; }

		public List<Vector3> Points => mPoints;

		/// <summary>
		/// The instance ids of the entities the points were picked on.
		/// </summary>
		public List<string> EntityIDs => mEntityIDs;

		/// <summary>
		/// The camera the measurement was made from, to look at it again.
		/// </summary>
		public CameraSetup CameraSettings { get; set; }

		/// <summary>
		/// How far the dimension is drawn from the measured points.
		/// </summary>
		public double DisplayRange { get; set; }

		public Color Colour { get; set; } = Color.Red;

		public bool Selected { get; set; }

		public bool Visible { get; set; } = true;

		/// <summary>
		/// The measured length in millimetres (for an angle, the angle in degrees), as found by the
		/// last Calculate.
		/// </summary>
		public double Length { get; private set; }

		public Box GetBoundingBox
		{
			get
			{
				Box box = new Box();
				foreach (Vector3 point in mPoints)
				{
					box.Expand(point);
					box.Expand(point + mOffsetDirection * DisplayRange);
				}
				return box;
			}
		}

		public void AddPoint(Vector3 point)
		{
			mPoints.Add(point);
		}

		public void DeletePoint(int index)
		{
			if (index >= 0 && index < mPoints.Count)
			{
				mPoints.RemoveAt(index);
			}
		}

		public void AddEntityIDToList(string entityID)
		{
			if (!string.IsNullOrEmpty(entityID) && !mEntityIDs.Contains(entityID))
			{
				mEntityIDs.Add(entityID);
			}
		}

		/// <summary>
		/// The display range becomes the distance of the point from the measured line, on the side
		/// the point lies.
		/// </summary>
		public void SetDisplayRange(Vector3 position, View3DControl view3DControl)
		{
			if (mPoints.Count == 0)
			{
				return;
			}
			Vector3 start = mPoints[0];
			Vector3 end = mPoints.Count > 1 ? mPoints[1] : start;
			Vector3 along = end - start;
			Vector3 toPoint = position - start;
			if (along.Length() > 0.0)
			{
				along.Normalize();
				toPoint = toPoint - along * (toPoint % along);
			}
			double distance = toPoint.Length();
			if (distance > 0.0)
			{
				mOffsetDirection = toPoint / distance;
			}
			DisplayRange = distance;
		}

		/// <summary>
		/// Works out the length: one segment, the polyline, the sum of the point pairs, the angle at
		/// the middle point, or the distance between the two points.
		/// </summary>
		public void Calculate()
		{
			double length = 0.0;
			switch (MeasureType)
			{
				case MeasurementType.MEASURE_LINE:
				case MeasurementType.MEASURE_MULTIPOINT:
					if (mPoints.Count > 1)
					{
						length = (mPoints[1] - mPoints[0]).Length();
					}
					break;
				case MeasurementType.MEASURE_POLYLINE:
					for (int i = 1; i < mPoints.Count; i++)
					{
						length += (mPoints[i] - mPoints[i - 1]).Length();
					}
					break;
				case MeasurementType.MEASURE_MULTILINE:
					for (int i = 1; i < mPoints.Count; i += 2)
					{
						length += (mPoints[i] - mPoints[i - 1]).Length();
					}
					break;
				case MeasurementType.MEASURE_ANGLE:
					if (mPoints.Count > 2)
					{
						Vector3 first = mPoints[0] - mPoints[1];
						Vector3 second = mPoints[2] - mPoints[1];
						double lengths = first.Length() * second.Length();
						if (lengths > 0.0)
						{
							length = Math.Acos(Math.Max(-1.0, Math.Min(1.0, (first % second) / lengths))) * 180.0 / Math.PI;
						}
					}
					break;
			}
			Length = length;
		}

		public void Draw(int lineWidth, IUnitsProvider unitsProvider)
		{
			Draw(lineWidth, Colour, unitsProvider);
		}

		/// <summary>
		/// Draws the measured segments, the offset dimension lines and the value as text in the
		/// control's units.
		/// </summary>
		public void Draw(int lineWidth, Color colour, IUnitsProvider unitsProvider)
		{
			if (mPoints.Count == 0)
			{
				return;
			}
			Render.Impl.SetLightingEnabled(false);
			Render.Impl.SetLineWidth(lineWidth);
			Vector3 offset = mOffsetDirection * DisplayRange;

			foreach (Vector3 point in mPoints)
			{
				Render.Impl.DrawPoint(point, colour);
			}

			List<Pair<Vector3, Vector3>> segments = GetSegments();
			foreach (Pair<Vector3, Vector3> segment in segments)
			{
				if (MeasureType == MeasurementType.MEASURE_ANGLE)
				{
					Render.Impl.DrawLine3d(segment.First, segment.Second, colour);
				}
				else
				{
					Render.Impl.DrawLine3d(segment.First, segment.First + offset, colour);
					Render.Impl.DrawLine3d(segment.Second, segment.Second + offset, colour);
					Render.Impl.DrawLineWithArrowHead(segment.First + offset, segment.Second + offset, Render.ArrowHeadStyle.Arrow, Render.ArrowHeadStyle.Arrow, colour, lineWidth);
				}
			}

			if (segments.Count > 0)
			{
				Vector3 textPosition = MeasureType == MeasurementType.MEASURE_ANGLE ? mPoints[1] : (segments[0].First + segments[0].Second) * 0.5 + offset;
				Render.Impl.DrawTextWithBox(textPosition, GetValueText(unitsProvider), FontManager.HorizontalAlignment.Centre, FontManager.VerticalAlignment.Centre, Color.White, Color.FromArgb(200, Color.Black), colour, false);
			}
			Render.Impl.SetLineWidth(1f);
			Render.Impl.SetLightingEnabled(true);
		}

		/// <summary>
		/// The value to show: an angle in degrees, otherwise the length in the given units.
		/// </summary>
		internal string GetValueText(IUnitsProvider unitsProvider)
		{
			if (MeasureType == MeasurementType.MEASURE_ANGLE)
			{
				return string.Format("{0:0.##}°", Length);
			}
			return ((TALLENEX.Shared.Utility.Length)Length).ToString(unitsProvider);
		}

		private List<Pair<Vector3, Vector3>> GetSegments()
		{
			List<Pair<Vector3, Vector3>> segments = new List<Pair<Vector3, Vector3>>();
			int step = MeasureType == MeasurementType.MEASURE_MULTILINE ? 2 : 1;
			int last = MeasureType == MeasurementType.MEASURE_LINE || MeasureType == MeasurementType.MEASURE_MULTIPOINT ? Math.Min(mPoints.Count, 2) : mPoints.Count;
			for (int i = 1; i < last; i += step)
			{
				segments.Add(new Pair<Vector3, Vector3>(mPoints[i - 1], mPoints[i]));
			}
			return segments;
		}

		/// <summary>
		/// Shows this measurement alone: the entities it was made on stay as they are, the others
		/// are made see-through.
		/// </summary>
		public void IsolateMeasurement(StruWalkerDocument document)
		{
			IsolateMeasurement(document, true);
		}

		/// <summary>
		/// With <paramref name="isolate"/> false the entities all show as they were made again.
		/// </summary>
		public void IsolateMeasurement(StruWalkerDocument document, bool isolate)
		{
			if (!isolate)
			{
				foreach (Entity entity in document.Models.SelectMany(model => model.Entities))
				{
					entity.ResetDisplayToDefault(false);
				}
				return;
			}

			Visible = true;
			foreach (Entity entity in document.Models.SelectMany(model => model.Entities))
			{
				if (mEntityIDs.Contains(entity.InstanceID))
				{
					entity.ResetDisplayToDefault(false);
				}
				else
				{
					entity.Transparency = 40;
					entity.EdgeTransparency = 40;
				}
			}
		}

		internal void Serialize(BinaryWriter writer)
		{
			writer.Write((int)MeasureType);
			writer.Write(mPoints.Count);
			foreach (Vector3 point in mPoints)
			{
				Vector3SerialisationHelper.WriteDouble(writer, point);
			}
			writer.Write(mEntityIDs.Count);
			foreach (string entityID in mEntityIDs)
			{
				writer.Write(entityID);
			}
			CameraSettings.Serialize(writer);
			Vector3SerialisationHelper.WriteDouble(writer, mOffsetDirection);
			writer.Write(DisplayRange);
			writer.Write(Colour.ToArgb());
			writer.Write(Length);
		}

		internal void Deserialize(BinaryReader reader)
		{
			MeasureType = (MeasurementType)reader.ReadInt32();
			mPoints.Clear();
			int pointCount = reader.ReadInt32();
			for (int i = 0; i < pointCount; i++)
			{
				mPoints.Add(Vector3SerialisationHelper.ReadVector3Double(reader));
			}
			mEntityIDs.Clear();
			int entityCount = reader.ReadInt32();
			for (int i = 0; i < entityCount; i++)
			{
				mEntityIDs.Add(reader.ReadString());
			}
			CameraSetup cameraSettings = new CameraSetup();
			cameraSettings.Deserialize(reader);
			CameraSettings = cameraSettings;
			mOffsetDirection = Vector3SerialisationHelper.ReadVector3Double(reader);
			DisplayRange = reader.ReadDouble();
			Colour = Color.FromArgb(reader.ReadInt32());
			Length = reader.ReadDouble();
		}
	}
}
