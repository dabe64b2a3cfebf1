using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Utility;

namespace TALLENEX.Applications.StruWalker.Controls.Measurements
{
	/// <summary>
	/// A named, saved set of measurements, kept with the models.
	/// </summary>
	public class Measurement_Group
	{
		private List<Measurement_Base> mMeasurements;
		private Guid mID = Guid.NewGuid();

		public Measurement_Group()
		{
			mMeasurements = new List<Measurement_Base>();
		}

		/// <summary>
		/// A group holding a copy of the list of measurements.
		/// </summary>
		public Measurement_Group(List<Measurement_Base> measurements)
		{
			mMeasurements = new List<Measurement_Base>(measurements);
		}

		public List<Measurement_Base> Measurements => mMeasurements;

		public int MeasurementCount => mMeasurements.Count;

		public string GroupName { get; set; } = string.Empty;

		public DateTime CreationDate { get; private set; } = DateTime.Now;

		public string IDAsString => mID.ToString();

		/// <summary>
		/// The box round all the measurements.
		/// </summary>
		public Box GetBoundingBox
		{
			get
			{
				Box box = new Box();
				foreach (Measurement_Base measurement in mMeasurements)
				{
					box.Expand(measurement.GetBoundingBox);
				}
				return box;
			}
		}

		/// <summary>
		/// Draws the visible measurements, the selected ones thicker, in the given units.
		/// </summary>
		public void Draw(IUnitsProvider unitsProvider)
		{
			foreach (Measurement_Base measurement in mMeasurements.Where(measurement => measurement.Visible))
			{
				measurement.Draw(measurement.Selected ? 2 : 1, unitsProvider);
			}
		}

		public void SetMeasurementSelectedState(bool selected)
		{
			foreach (Measurement_Base measurement in mMeasurements)
			{
				measurement.Selected = selected;
			}
		}

		/// <summary>
		/// Selects or deselects the measurement at the index alone.
		/// </summary>
		public void SetMeasurementSelectedState(bool selected, int index)
		{
			mMeasurements[index].Selected = selected;
		}

		public void SetMeasurementVisibleState(bool visible)
		{
			foreach (Measurement_Base measurement in mMeasurements)
			{
				measurement.Visible = visible;
			}
		}

		/// <summary>
		/// Shows the group's measurements with the entities they were made on; other entities are
		/// made see-through.
		/// </summary>
		public void IsolateMeasurement(StruWalkerDocument document)
		{
			IsolateEntities(document, mMeasurements.SelectMany(measurement => measurement.EntityIDs));
			SetMeasurementVisibleState(true);
		}

		/// <summary>
		/// Shows the measurement at the index with the entities it was made on.
		/// </summary>
		public void IsolateMeasurement(int index, StruWalkerDocument document)
		{
			mMeasurements[index].IsolateMeasurement(document);
		}

		private static void IsolateEntities(StruWalkerDocument document, IEnumerable<string> entityIDs)
		{
			HashSet<string> ids = new HashSet<string>(entityIDs);
			foreach (Entity entity in document.Models.SelectMany(model => model.Entities))
			{
				if (ids.Contains(entity.InstanceID))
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
			writer.Write(mID.ToString());
			writer.Write(GroupName ?? string.Empty);
			writer.Write(CreationDate.Ticks);
			writer.Write(mMeasurements.Count);
			foreach (Measurement_Base measurement in mMeasurements)
			{
				measurement.Serialize(writer);
			}
		}

		internal void Deserialize(BinaryReader reader)
		{
			mID = new Guid(reader.ReadString());
			GroupName = reader.ReadString();
			CreationDate = new DateTime(reader.ReadInt64());
			mMeasurements.Clear();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				Measurement_Base measurement = new Measurement_Base();
				measurement.Deserialize(reader);
				mMeasurements.Add(measurement);
			}
		}
	}
}
