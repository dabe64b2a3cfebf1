/*
 * Wraps an ordered list of file attributes as a single attribute value. Two lists are equal only
 * when they have the same count and pairwise-equal files in the same order. The hash combines each
 * file's name with its data length. Both the text form and ordering use the comma-separated file
 * names.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;

namespace TALLENEX.Applications.StruWalker.Controls
{
	[Serializable]
	public class FileListAttribute : IFormattable, IComparable
	{
		private List<FileAttribute> mFiles;

		public List<FileAttribute> Files => mFiles;

		public FileListAttribute()
		{
			mFiles = new List<FileAttribute>();
		}

		public override string ToString()
		{
			return ToString(null, null);
		}

		public override bool Equals(object other)
		{
			// A database null value is never equal to a file list.
			if (other is DBNull)
			{
				return false;
			}
			if (!(other is FileListAttribute fileListAttribute))
			{
				return false;
			}
			if (mFiles.Count != fileListAttribute.Files.Count)
			{
				return false;
			}
			bool result = true;
			for (int i = 0; i < mFiles.Count; i++)
			{
				result = mFiles[i].Equals(fileListAttribute.Files[i]);
				if (!result)
				{
					break;
				}
			}
			return result;
		}

		public override int GetHashCode()
		{
			string text = string.Empty;
			foreach (FileAttribute file in mFiles)
			{
				text += file.FileName;
				text += file.Data.Length.ToString();
			}
			return text.GetHashCode();
		}

		public string ToString(string format, IFormatProvider fp)
		{
			return string.Join(", ", mFiles.Select((FileAttribute x) => x.FileName).ToArray());
		}

		public int CompareTo(object obj)
		{
			if (obj is FileListAttribute fileListAttribute)
			{
				// Compares the joined file names with culture-aware string comparison; any other
				// object type throws.
				return ToString("", Thread.CurrentThread.CurrentUICulture).CompareTo(fileListAttribute.ToString("", Thread.CurrentThread.CurrentUICulture));
			}
			throw new Exception();
		}
	}
}
