/*
 * Holds a drawing's relative path, raw bytes and type, together with a tree of dependent drawings,
 * and writes or reads that tree in a binary layout. Serialize writes the path, the type as Int32,
 * the byte length and the bytes, then a dependency count followed by each dependency in the same
 * layout, depth first. Deserialize reads the fields back in exactly that order, so the two methods
 * must change together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TALLENEX.Applications.StruWalker.Controls
{
	[Serializable]
	public class DrawingFile
	{
		public string RelativePath;

		public byte[] Data;

		/// <summary>
		/// NonSerialized only affects runtime serialization; the hand-written Serialize below still
		/// writes Type.
		/// </summary>
		[NonSerialized]
		public DrawingType Type;

		public List<DrawingFile> Dependencies = new List<DrawingFile>()
		;

		public enum DrawingType
		{
			Unknown,
			Part,
			Assembly,
			Multi,
			GeneralArrangement,
			Erection,
			Elevation,
			Plan
		}

		public void AddDependency(DrawingFile file)
		{
			if (file != null)
			{
				Dependencies.Add(file);
			}
		}

		/// <summary>
		/// Pre-order depth-first walk: each direct dependency is yielded and then all of its
		/// descendants before the next sibling, so a drawing reachable by two paths is yielded once
		/// per path.
		/// </summary>
		public IEnumerable<DrawingFile> GetRecursiveDependencies()
		{
			foreach (DrawingFile dependency in Dependencies)
			{
				yield return dependency;
				foreach (DrawingFile dependency2 in dependency.GetRecursiveDependencies())
				{
					yield return dependency2;
				}
			}
		}

		public void Serialize(BinaryWriter writer)
		{
			writer.Write(RelativePath);
			writer.Write((int)Type);
			writer.Write(Data.Length);
			writer.Write(Data);
			RecursivelySerializeDrawingFiles(writer, Dependencies);
		}

		public void RecursivelySerializeDrawingFiles(BinaryWriter writer, List<DrawingFile> files)
		{
			// The count comes first so that RecursivelyDeserializeDrawingFiles knows how many
			// nested records to read.
			writer.Write(files.Count);
			if (files.Any())
			{
				foreach (DrawingFile file in files)
				{
					file.Serialize(writer);
				}
			}
		}

		public void Deserialize(BinaryReader reader)
		{
			RelativePath = reader.ReadString();
			Type = (DrawingType)reader.ReadInt32();
			int count = reader.ReadInt32();
			Data = reader.ReadBytes(count);
			RecursivelyDeserializeDrawingFiles(reader);
		}

		public void RecursivelyDeserializeDrawingFiles(BinaryReader reader)
		{
			int dependencyCount = reader.ReadInt32();
			// When the count is zero, the existing Dependencies list is kept as it is rather than
			// replaced.
			if (dependencyCount > 0)
			{
				Dependencies = new List<DrawingFile>();
				for (int i = 0; i < dependencyCount; i++)
				{
					DrawingFile drawingFile = new DrawingFile();
					drawingFile.Deserialize(reader);
					Dependencies.Add(drawingFile);
				}
			}
		}
	}
}
