using System;
using System.Collections.Generic;
using System.IO;
using TALLENEX.Shared.StruCad;

namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// A CAM (NC) file stored with a model: its path relative to the folder it was read from, and
	/// its contents.
	/// </summary>
	public class CamFile
	{
		public string RelativePath;

		public byte[] Data;
	}

	/// <summary>
	/// The CAM files stored with a model, keyed by their relative path. Bodies and assemblies refer
	/// to a CAM file through their "CamFile" attribute holding that key.
	/// </summary>
	public class CamFileContainer
	{
		private Dictionary<string, CamFile> mCamFiles = new Dictionary<string, CamFile>();

		public CamFileContainer()
		{
		}

		/// <summary>
		/// Copies the key table; the CAM files themselves are shared with the source.
		/// </summary>
		public CamFileContainer(CamFileContainer source)
		{
			mCamFiles = new Dictionary<string, CamFile>(source.mCamFiles);
		}

		public Dictionary<string, CamFile> CamFiles => mCamFiles;

		public bool IsEmpty => mCamFiles.Count == 0;

		/// <summary>
		/// Reads directory\relativePath into the container under relativePath. A path already held
		/// is kept as it is.
		/// </summary>
		public void AddCamFile(string directory, string relativePath)
		{
			if (!mCamFiles.ContainsKey(relativePath))
			{
				CamFile camFile = new CamFile();
				camFile.RelativePath = relativePath;
				camFile.Data = File.ReadAllBytes(Path.Combine(directory, relativePath));
				mCamFiles.Add(relativePath, camFile);
			}
		}

		public void EmptyContainer()
		{
			mCamFiles.Clear();
		}

		/// <summary>
		/// Writes the named CAM files to a folder of their own under the temporary folder and gives
		/// the path of each one that is held.
		/// </summary>
		public IEnumerable<string> ExtractCamFiles(List<string> camFiles)
		{
			string folder = Path.Combine(ApplicationFolders.GetTemporaryFolder(), "CamFiles", Guid.NewGuid().ToString("N"));
			List<string> paths = new List<string>();
			foreach (string name in camFiles)
			{
				string path = ExtractSingleCamFile2(name, folder);
				if (!string.IsNullOrEmpty(path))
				{
					paths.Add(path);
				}
			}
			return paths;
		}

		/// <summary>
		/// Writes one CAM file into the folder under its own file name and gives its path; an empty
		/// string when the container does not hold it.
		/// </summary>
		public string ExtractSingleCamFile2(string camFileName, string folder)
		{
			CamFile camFile;
			if (camFileName == null || !mCamFiles.TryGetValue(camFileName, out camFile))
			{
				return string.Empty;
			}
			Directory.CreateDirectory(folder);
			string path = Path.Combine(folder, Path.GetFileName(camFile.RelativePath));
			File.WriteAllBytes(path, camFile.Data);
			return path;
		}

		internal void Serialize(BinaryWriter writer)
		{
			writer.Write(mCamFiles.Count);
			foreach (CamFile camFile in mCamFiles.Values)
			{
				writer.Write(camFile.RelativePath);
				writer.Write(camFile.Data.Length);
				writer.Write(camFile.Data);
			}
		}

		internal void Deserialize(BinaryReader reader)
		{
			mCamFiles.Clear();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				CamFile camFile = new CamFile();
				camFile.RelativePath = reader.ReadString();
				camFile.Data = reader.ReadBytes(reader.ReadInt32());
				mCamFiles[camFile.RelativePath] = camFile;
			}
		}
	}
}
