/*
 * Writes and reads the side files of a shared project folder. WriteBIMShareFile creates the file's
 * folder and writes an int header before the body. ReadBIMShareFile runs its body only when the
 * file's first int matches the expected header. Bodies are count-prefixed record lists laid out by
 * mDocumentFileVersion, so the version must be set before reading. Annotations refer to entities
 * by their index in the model's Entities list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TALLENEX.Applications.StruWalker.Controls.BIMShare;
using TALLENEX.Applications.StruWalker.Controls.Clash;
using TALLENEX.Applications.StruWalker.Controls.MarkUps;
using TALLENEX.Applications.StruWalker.Controls.ViewPoints;

namespace TALLENEX.Applications.StruWalker.Controls
{
	public partial class StruWalkerDocument
	{
		/// <summary>
		/// The shared project the document was opened from, if any.
		/// </summary>
		public BIMShareProject BIMShareProject { get; set; }

		/// <summary>
		/// Writes the files that a shared project's item sets open, in the layouts of their Save
		/// methods: Markups\markups.asf, Viewports\viewports.asf, Clash\clash.asf, and for each
		/// model Annotations.asf and Measurements.asf in Models\&lt;identifier&gt;.
		/// </summary>
		private void WriteBIMShareItemFiles(string folder)
		{
			WriteBIMShareFile(Path.Combine(folder, "Markups", "markups.asf"), BIMShareFileHeaders.Markups, writer =>
			{
				writer.Write(mMarkUps.Count);
				mMarkUps.ForEach(markUp => markUp.Serialize(writer, mDocumentFileVersion));
			});
			WriteBIMShareFile(Path.Combine(folder, "Viewports", "viewports.asf"), BIMShareFileHeaders.ViewPorts, writer =>
			{
				writer.Write(mViewPoints.Count);
				mViewPoints.ForEach(viewPoint => viewPoint.Serialize(writer, mDocumentFileVersion));
			});
			WriteBIMShareFile(Path.Combine(folder, "Clash", "clash.asf"), BIMShareFileHeaders.Clash, writer =>
			{
				// The clash file holds two lists back to back, the jobs and then the selection
				// sets. ReadBIMShareItemFiles must read them in the same order.
				writer.Write(mClashJobs.Count);
				mClashJobs.ForEach(job => job.Serialize(writer, mDocumentFileVersion));
				writer.Write(mClashSelectionSets.Count);
				mClashSelectionSets.ForEach(selectionSet => selectionSet.Serialize(writer));
			});
			foreach (StruWalkerModel model in mModels)
			{
				string modelFolder = Path.Combine(folder, "Models", model.Identifier);
				// Maps each entity to its position, e.g. the third entity of Entities to 2.
				// ToDictionary throws if an entity appears twice.
				Dictionary<Entity, int> entitiesMap = model.Entities.Select((entity, index) => new { entity, index }).ToDictionary(pair => pair.entity, pair => pair.index);
				WriteBIMShareFile(Path.Combine(modelFolder, "Annotations.asf"), BIMShareFileHeaders.Annotations, writer =>
				{
					writer.Write(model.Annotations.Count);
					model.Annotations.ForEach(annotation => annotation.Serialize(writer, entitiesMap, mDocumentFileVersion));
				});
				WriteBIMShareFile(Path.Combine(modelFolder, "Measurements.asf"), BIMShareFileHeaders.Measurements, writer =>
				{
					writer.Write(model.MeasurementGroups.Count);
					model.MeasurementGroups.ForEach(group => group.Serialize(writer));
				});
			}
		}

		/// <summary>
		/// Reads back the markups, viewpoints and clashes that WriteBIMShareItemFiles and the item
		/// sets' Save methods write. The models' annotations and measurements come with the models.
		/// </summary>
		private void ReadBIMShareItemFiles(string folder)
		{
			// Each read replaces the whole list rather than adding to it. A file whose header does
			// not match leaves the current list in place, and a missing file throws from
			// FileStream.
			ReadBIMShareFile(Path.Combine(folder, "Markups", "markups.asf"), BIMShareFileHeaders.Markups, reader =>
			{
				mMarkUps = ReadRecords(reader, () => { MarkUp markUp = new MarkUp(); markUp.Deserialize(reader, mDocumentFileVersion); return markUp; });
			});
			ReadBIMShareFile(Path.Combine(folder, "Viewports", "viewports.asf"), BIMShareFileHeaders.ViewPorts, reader =>
			{
				mViewPoints = ReadRecords(reader, () => { ViewPoint viewPoint = new ViewPoint(); viewPoint.Deserialize(reader, this); return viewPoint; });
			});
			ReadBIMShareFile(Path.Combine(folder, "Clash", "clash.asf"), BIMShareFileHeaders.Clash, reader =>
			{
				// Jobs are read against Models, so the models must be loaded first;
				// DeserializeFromFolder reads the models before calling this. Each job is built
				// with the document's current Units.
				mClashJobs = ReadRecords(reader, () => { ClashJob job = new ClashJob(Units); job.Deserialize(reader, Models, mDocumentFileVersion); return job; });
				mClashSelectionSets = ReadRecords(reader, () => { ClashSelection selectionSet = new ClashSelection(); selectionSet.Deserialize(reader); return selectionSet; });
			});
		}

		private static void ReadBIMShareFile(string fileName, BIMShareFileHeaders header, Action<BinaryReader> read)
		{
			using (BinaryReader reader = new BinaryReader(new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read)))
			{
				// A mismatched header skips the file silently and throws no error.
				if (reader.ReadInt32() == (int)header)
				{
					read(reader);
				}
			}
		}

		private static List<T> ReadRecords<T>(BinaryReader reader, Func<T> read)
		{
			List<T> records = new List<T>();
			// The count is read once, and read is called until that many records exist. A count of
			// 3 calls it three times, and a count of zero or less gives an empty list.
			for (int count = reader.ReadInt32(); records.Count < count;)
			{
				records.Add(read());
			}
			return records;
		}

		private static void WriteBIMShareFile(string fileName, BIMShareFileHeaders header, Action<BinaryWriter> write)
		{
			// Creates any missing folders in the path. FileMode.Create truncates a file that is
			// already there.
			Directory.CreateDirectory(Path.GetDirectoryName(fileName));
			using (BinaryWriter writer = new BinaryWriter(new FileStream(fileName, FileMode.Create)))
			{
				// Written as an int so that ReadBIMShareFile's ReadInt32 can compare it.
				writer.Write((int)header);
				write(writer);
			}
		}
	}
}
