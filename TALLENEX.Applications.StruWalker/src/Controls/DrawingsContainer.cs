using System;
using System.Collections.Generic;
using System.IO;
using TALLENEX.Shared.StruCad;

namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// The drawing files stored with a model, keyed by file name. Entities, bodies and assemblies
	/// refer to a drawing through their "Drawing" attribute holding that key.
	/// </summary>
	public class DrawingsContainer
	{
		private Dictionary<string, DrawingFile> mDrawingFiles = new Dictionary<string, DrawingFile>();

		public DrawingsContainer()
		{
		}

		/// <summary>
		/// Copies the key table; the drawing files themselves are shared with the source.
		/// </summary>
		public DrawingsContainer(DrawingsContainer source)
		{
			mDrawingFiles = new Dictionary<string, DrawingFile>(source.mDrawingFiles);
		}

		public Dictionary<string, DrawingFile> DrawingFiles => mDrawingFiles;

		public bool IsEmpty => mDrawingFiles.Count == 0;

		/// <summary>
		/// Reads the file into the container under its file name, unless a drawing of that name is
		/// already held, and returns the stored drawing.
		/// </summary>
		public DrawingFile GetOrAddDrawingFile(string filePath, DrawingFile.DrawingType type)
		{
			string key = Path.GetFileName(filePath);
			DrawingFile drawingFile;
			if (!mDrawingFiles.TryGetValue(key, out drawingFile))
			{
				drawingFile = new DrawingFile();
				drawingFile.RelativePath = key;
				drawingFile.Type = type;
				drawingFile.Data = File.ReadAllBytes(filePath);
				mDrawingFiles.Add(key, drawingFile);
			}
			return drawingFile;
		}

		public void EmptyContainer()
		{
			mDrawingFiles.Clear();
		}

		/// <summary>
		/// Writes the named drawings, with the files they depend on, to a folder of their own under
		/// the temporary folder, and gives the path of each named drawing that is held.
		/// </summary>
		public IEnumerable<string> ExtractDrawings(List<string> drawings)
		{
			string folder = Path.Combine(ApplicationFolders.GetTemporaryFolder(), "Drawings", Guid.NewGuid().ToString("N"));
			List<string> paths = new List<string>();
			foreach (string name in drawings)
			{
				DrawingFile drawingFile;
				if (name != null && mDrawingFiles.TryGetValue(name, out drawingFile))
				{
					paths.Add(WriteFile(folder, drawingFile));
					foreach (DrawingFile dependency in drawingFile.GetRecursiveDependencies())
					{
						WriteFile(folder, dependency);
					}
				}
			}
			return paths;
		}

		private static string WriteFile(string folder, DrawingFile drawingFile)
		{
			string path = Path.Combine(folder, Path.GetFileName(drawingFile.RelativePath));
			Directory.CreateDirectory(folder);
			File.WriteAllBytes(path, drawingFile.Data);
			return path;
		}

		internal void Serialize(BinaryWriter writer)
		{
			writer.Write(mDrawingFiles.Count);
			foreach (KeyValuePair<string, DrawingFile> pair in mDrawingFiles)
			{
				writer.Write(pair.Key);
				pair.Value.Serialize(writer);
			}
		}

		internal void Deserialize(BinaryReader reader)
		{
			mDrawingFiles.Clear();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				string key = reader.ReadString();
				DrawingFile drawingFile = new DrawingFile();
				drawingFile.Deserialize(reader);
				mDrawingFiles[key] = drawingFile;
			}
		}
	}
}
