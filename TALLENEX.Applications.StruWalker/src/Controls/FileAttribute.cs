using System;
using System.Collections.Generic;
using System.Linq;  // required for Enumerable.SequenceEqual in FileAttribute.Equals
using System.IO;

namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// File encapsulator, includes file data as a byte array and the file name - allows generic referencing to a file without knowing any of its specific details, this class can be used for any file-based attribute using the FileListAttribute data holder
	/// </summary>
	[Serializable]
	public class FileAttribute : IFormattable
	{
		/// <summary>
		/// Constructor that loads in a given filename from the file system into a FileAttribute
		/// </summary>
		/// <param name="fileName"> file path </param>
		public FileAttribute (string fileName)
		{
			// Only the bare name is kept, so files with the same name from different folders get
			// the same FileName. The whole file is read into memory, and any IO error from
			// File.ReadAllBytes reaches the caller.
			this.FileName = Path.GetFileName (fileName);
			this.Data = File.ReadAllBytes (fileName);
		}


		/// <summary>
		/// Constructs from a file name and the file's byte[] data
		/// </summary>
		/// <param name="fileName">file name</param>
		/// <param name="data">file data</param>
		public FileAttribute(string fileName, byte[] data)
        {
			this.FileName = fileName;
			this.Data = data;
        }

		/// <summary>
		/// Defines the text to be displayed (not including file data)
		/// </summary>
		/// <param name="format">not used</param>
		/// <param name="fp">not used</param>
		/// <returns>FileName</returns>
		public string ToString (string format, IFormatProvider fp)
		{
			return FileName;
		}

		/// <summary>
		/// The name of the file to saved without a path
		/// </summary>
		public string FileName;

		/// <summary>
		/// Raw data of the file to be saved
		/// </summary>
		public byte[] Data;

		/// <summary>
		/// To be displayed from a datagrid
		/// </summary>
		/// <returns>FileName</returns>
		public override string ToString ()
		{
			return ToString (null, null);
		}

		/// <summary>
		/// Equality determined by comparing FileName to FileName as well as the corresponding byte data of each FileAttribute object
		/// </summary>
		public override bool Equals (object other)
		{
			// Two attributes are equal only when the name and every byte match.
			FileAttribute fa = (FileAttribute)other;

			return FileName == fa.FileName &&
				Data.SequenceEqual (fa.Data);
		}

		/// <summary>
		/// Hash created from the FileName and the data byte array length
		/// </summary>
		public override int GetHashCode ()
		{
			// Equal objects share a name and a data length, so this hash agrees with Equals. For
			// "a.txt" holding 3 bytes, the hashed string is "a.txt3".
			return (FileName+Data.Length.ToString ()).GetHashCode ();
		}
	}


	/// <summary>
	/// Equality comparer for FileListAttribute objects
	/// </summary>
	public class FileListAttributeComparer : IEqualityComparer<object>
	{
		/// <summary>
		/// Compares the file collections of two FileListAttribute objects
		/// </summary>
		public bool Equals (object x, object y)
		{
			FileListAttribute fla1 = (FileListAttribute)x;
			FileListAttribute fla2 = (FileListAttribute)y;

			return fla1.Files.Cast<FileAttribute> ().SequenceEqual (fla2.Files.Cast<FileAttribute> ());
		}

		/// <summary>
		/// Hash created from FileName of all the file collection as well as each files data byte array length
		/// </summary>
		public int GetHashCode (object obj)
		{
			string hashableString = string.Empty;

			// Names and lengths are joined in list order. For files "a" (3 bytes) then "b" (10
			// bytes) the string is "a3b10", so reordering the list changes the hash.
			foreach (FileAttribute fa in ((FileListAttribute)obj).Files)
			{
				hashableString += fa.FileName;
				hashableString += fa.Data.Length.ToString ();

			}

			return hashableString.GetHashCode ();
		}
	}
}
