/*
 * Merges two stock-size catalogues and produces an updated catalogue for either side. One
 * catalogue is held as a compressed model file on the server; the other is read from the usercat
 * file in the model folder. The constructor parses both into lists of Stocksize entries.
 * MergeLocalToServer or MergeServerToLocal then adds missing entries, renames clashing ones with a
 * fresh number suffix, records each rename and sets change flags. Both merges change the shared
 * lists and the rename list, so a second merge on the same instance sees the first one's additions
 * and renames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

using TALLENEX.Shared.Utility;
using TALLENEX.Shared.StruCad.ModelManagerContainers;

namespace TALLENEX.Shared.StruCad
{
	/// <summary>
	/// Holds the two parsed lists for the life of the instance. The server list comes from the
	/// server model file, but the local list is read from disk in the constructor; mLocalFile
	/// serves only for null checks and as a metadata template.
	/// </summary>
	public class UserCatFile
	{
		//
		// File merging routines
		//
		private IReadOnlyModelFile mServerFile;
		private IReadOnlyModelFile mLocalFile;
		/// <summary>
		/// Collects old-to-new name pairs from every merge called on this instance and is never
		/// cleared.
		/// </summary>
		private List<Rename> mRenameList = new List<Rename>();
		private List<Stocksize> mServerStocksizeList;
		private List<Stocksize> mLocalStocksizeList;
		private bool mServerChanges; // should be added to LocalFile
		private bool mLocalChanges; // should be added to ServerFile
		/// <summary>
		/// Set while parsing either list when any line begins with an asterisk. The merges then
		/// force their change flag so the rewritten text, which omits those lines, replaces the
		/// commented file.
		/// </summary>
		private bool mContainsComments = false;
		/// <summary>
		/// A null serverFile gives an empty server list. The local list ignores localFile and comes
		/// from the usercat file under modelPath; a missing file gives an empty list, and a read
		/// failure is logged rather than thrown.
		/// </summary>
		public UserCatFile(IReadOnlyModelFile serverFile, IReadOnlyModelFile localFile, string modelPath)
		{
			mServerFile = serverFile;
			mLocalFile = localFile;

			// Create the big, default, Strucad stocksize list

			if (serverFile == null)
			{
				mServerStocksizeList = new List<Stocksize>();
			}
			else
			{
				mServerStocksizeList = CreateStocksizeList(serverFile.GetUncompressedData());
			}

			byte[] localUserCatData = null;
			string filename = Path.Combine(modelPath, Constants.Files.UserCatFile);
			if (File.Exists(filename))
			{
				FileStream file = null;
				try
				{
					// ReadWrite sharing lets the file open even while another process has it open
					// for writing.
					file = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
					if (file != null)
					{
						localUserCatData = new byte[file.Length];
						// The whole file is read in one call into a buffer sized to its length.
						file.Read(localUserCatData, 0, (int) file.Length);
					}
				}
				catch (Exception exception)
				{
					EventLog.LogError(this, exception.Message);
				}
				finally
				{
					if (file != null)
					{
						file.Close();
					}
				}
			}

			if (localUserCatData == null)
			{
				mLocalStocksizeList = new List<Stocksize>();
			}
			else
			{
				mLocalStocksizeList = CreateStocksizeList(localUserCatData);
			}
		}
		public List<Rename> RenameList {get {return mRenameList;}}
		public bool ServerChanges {get {return mServerChanges;}}
		public bool LocalChanges {get {return mLocalChanges;}}
		/// <summary>
		/// Splits on line feeds and trims each line, so the carriage return of CRLF text is
		/// dropped. Empty lines are skipped, and so are lines with fewer than four space-separated
		/// tokens, since those leave Name empty.
		/// </summary>
		private List<Stocksize> CreateStocksizeList(byte[] data) // returns a modified usercat file without comments !
		{
			List<Stocksize> outList = new List<Stocksize>();

			string[] lines = Encoding.Default.GetString(data).Split('\n');

			foreach (string line in lines)
			{
				if (line.Length > 0)
				{
					if (line[0] == Constants.MiscWorkspace.AsteriskCharacter)
					{
						mContainsComments = true; // we will replace the new usercat file...
					}
					else
					{
						Stocksize stocksize = new Stocksize(line.Trim());
						if (stocksize.Name != string.Empty)
						{
							outList.Add(stocksize);
						}
					}
				}
			}
			return outList;
		}
		/// <summary>
		/// Starts from zero, so an empty list or one with no numbered entries yields 0, and
		/// negative suffixes never count.
		/// </summary>
		private int GetMaxPPlateNumber(List<Stocksize> stocksizeList)
		{
			int pplateNumber = 0;
			foreach (Stocksize stocksize in stocksizeList)
			{
				if (stocksize.PPlateNumber > pplateNumber)
				{
					pplateNumber = stocksize.PPlateNumber;
				}
			}
			return pplateNumber;
		}
		/// <summary>
		/// Returns the server file unchanged when there is no local file. Each local entry is
		/// matched by name against the server list. Entries absent from the server are copied
		/// across as they are, unless their suffix falls within 1..server maximum, where it could
		/// collide with server numbering. Those entries, and same-named entries that differ, are
		/// renamed and appended. The result uses mLocalFile as its metadata template, which the
		/// early return guarantees is non-null.
		/// </summary>
		public ModelFile MergeLocalToServer()
		{
			if (mLocalFile == null)
			{
				return mServerFile as ModelFile;
			}

			if (mServerFile == null)
			{
				mServerChanges = true;
			}

			int maxPPlateNumber = GetMaxPPlateNumber(mServerStocksizeList);

			List<Stocksize> addToLocalUserCat = new List<Stocksize>();
			List<Stocksize> addToServerUserCat = new List<Stocksize>();

			foreach (Stocksize localStocksize in mLocalStocksizeList)
			{
				Stocksize serverStocksize = null;
				// When several server entries share a name, the last one wins.
				foreach (Stocksize sStocksize in mServerStocksizeList)
				{
					if (sStocksize.Name == localStocksize.Name)
					{
						serverStocksize = sStocksize;
					}
				}

				if (serverStocksize == null)
				{
					if ((localStocksize.PPlateNumber > 0) && (localStocksize.PPlateNumber <= maxPPlateNumber))
					{
						addToServerUserCat.Add(localStocksize);
					}
					else
					{
						addToLocalUserCat.Add(localStocksize);
					}
				}
				else
				{
					if (!localStocksize.IsEqual(serverStocksize))
					{
						addToServerUserCat.Add(localStocksize);
					}
				}

			}

			foreach (Stocksize add in addToLocalUserCat)
			{
				// add stocksize to server usercat
				mServerStocksizeList.Add(add);
				mServerChanges = true;
			}

			// Recomputed because entries copied across unchanged may carry suffixes above the old
			// server maximum, and renumbering must start past them. Example: server max 12 and
			// local PL_20 copied across, so the next renamed plate gets 21.
			maxPPlateNumber = Math.Max(maxPPlateNumber, GetMaxPPlateNumber(mServerStocksizeList));

			foreach (Stocksize add in addToServerUserCat)
			{
				string origName = add.Name;
				if (add.PPlateNumber > 0)
				{
					// Numbered entries keep their root and take the next number: PL10_5 with max
					// 12 becomes PL10_13 with PPlateNumber 13. Unnumbered ones get an underscore
					// and the number appended. The same object stays in mLocalStocksizeList, so
					// the rename shows there too.
					add.Name = add.RootName + Convert.ToString(++maxPPlateNumber);
					add.PPlateNumber = maxPPlateNumber;
				}
				else
				{
					add.Name += "_" + Convert.ToString(++maxPPlateNumber);
				}

				mServerStocksizeList.Add(add);
				mServerChanges = true;
				mLocalChanges = true;

				// add stocksize to local usercat
				// add this to the rename file

				Rename rename = new Rename(origName, add.Name);
				mRenameList.Add(rename);
			}

			if (mContainsComments)
			{
				mServerChanges = true; // force an update serverfile for comments...
			}


			// create server file.
			return CreateModelFile(mServerStocksizeList, mLocalFile);
		}
		/// <summary>
		/// Returns the local file unchanged when there is no server file. Server entries missing
		/// locally are appended. Where a local entry has the same name but differs, the server
		/// entry is appended and the local one stays in the list under a new name, numbered past
		/// the highest suffix in either list. Example: with max 7, a differing local UB_3 becomes
		/// UB_8 alongside the server UB_3. mServerFile serves as the metadata template.
		/// </summary>
		public ModelFile MergeServerToLocal()
		{
			if (mServerFile == null)
			{
				return mLocalFile as ModelFile;
			}

			if (mLocalFile == null)
			{
				mLocalChanges = true;
			}

			int maxPPlateNumber = Math.Max(GetMaxPPlateNumber(mServerStocksizeList),
				GetMaxPPlateNumber(mLocalStocksizeList));

			List<Stocksize> addToLocalUserCat = new List<Stocksize>();
			List<Stocksize> rejectLocalUserCat = new List<Stocksize>();

			foreach (Stocksize serverStocksize in mServerStocksizeList)
			{
				Stocksize localStocksize = null;
				foreach (Stocksize lStocksize in mLocalStocksizeList)
				{
					if (lStocksize.Name == serverStocksize.Name)
					{
						localStocksize = lStocksize;
					}
				}

				if (localStocksize == null)
				{
					addToLocalUserCat.Add(serverStocksize);
				}
				else
				{
					if (!serverStocksize.IsEqual(localStocksize))
					{
						// The name matches but the properties don't
						// replace the local with the server
						rejectLocalUserCat.Add(localStocksize);
						addToLocalUserCat.Add(serverStocksize);
					}
				}

			}

			foreach (Stocksize add in addToLocalUserCat)
			{
				mLocalStocksizeList.Add(add);
				mLocalChanges = true;
			}

			// Renaming happens after the append. The rejected objects are still elements of
			// mLocalStocksizeList, so they are renamed in place rather than removed.
			foreach (Stocksize reject in rejectLocalUserCat)
			{
				string origName = reject.Name;
				if (reject.PPlateNumber > 0)
				{
					reject.Name = reject.RootName + Convert.ToString(++maxPPlateNumber);
					reject.PPlateNumber = maxPPlateNumber;
				}
				else
				{
					reject.Name = reject.Name + "_" + Convert.ToString(++maxPPlateNumber);
				}

				// add this to the rename list

				Rename rename = new Rename(origName, reject.Name);
				mRenameList.Add(rename);

				mLocalChanges = true;
			}

			if (mContainsComments)
			{
				mLocalChanges = true; // force an update to local userfile for comments...
			}

			return CreateModelFile(mLocalStocksizeList, mServerFile);
		}

		/// <summary>
		/// Increments the integer after the last underscore until the name is free in both lists;
		/// PL_4 with PL_5 already present gives PL_6. A name without an underscore-number suffix
		/// gets a fixed fallback string.
		/// </summary>
		private string GetNewName(string oldName)
		{
			string newName = string.Empty;

			bool foundLast = false;

			int lastPosition = oldName.LastIndexOf('_');
			if ((lastPosition > 0) && (lastPosition < oldName.Length))
			{
				string endString = oldName.Substring(lastPosition + 1);
				int endValue = 0;
				if (int.TryParse(endString,
					System.Globalization.NumberStyles.Any,
					System.Globalization.CultureInfo.InvariantCulture,
					out endValue))
				{
					string startString = oldName.Substring(0, lastPosition + 1);

					bool matchesName = true;
					do
					{
						endValue++;
						newName = startString + Convert.ToString(endValue);

						// Does this new name match any current name in the server or local usercat file?
						matchesName = false;
						foreach (Stocksize stocksize in mServerStocksizeList)
						{
							if (stocksize.Name == newName)
							{
								matchesName = true;
							}
						}
						foreach (Stocksize stocksize in mLocalStocksizeList)
						{
							if (stocksize.Name == newName)
							{
								matchesName = true;
							}
						}

					}
					while (matchesName);

					foundLast = true;
				}

			}

			if (!foundLast)
			{
				newName = "rubbish";
			}

			return newName;
		}

		/// <summary>
		/// Copies the identifying metadata from the template, marks the file uncontrolled, and
		/// concatenates the fixed-width text of every entry before compressing it. UncompressedSize
		/// records the character count of that text.
		/// </summary>
		private ModelFile CreateModelFile(List<Stocksize> stocksizeList, IReadOnlyModelFile fileTemplate)
		{
			ModelFile modelFile = new ModelFile();

			modelFile.DatabaseID = fileTemplate.DatabaseID;
			modelFile.Filename = fileTemplate.Filename;
			modelFile.Hash = fileTemplate.Hash;
			modelFile.UniqueRecordID = fileTemplate.UniqueRecordID;
			modelFile.Version = fileTemplate.Version;
			modelFile.Uncontrolled = true;

			modelFile.Descriptor = fileTemplate.Descriptor;

			string output = string.Empty;
			foreach (Stocksize stocksize in stocksizeList)
			{
				output += stocksize.ToString();
			}

			modelFile.UncompressedSize = output.Length;
			modelFile.CompressedData = CompressText(output);

			return modelFile;
		}

		/// <summary>
		/// The value is the highest suffix across both lists at call time, so calling this after a
		/// merge includes any numbers that merge assigned.
		/// </summary>
		public void WriteLocalPPlateNumFile(string modelPath)
		{
			int maxPPlateNumber = Math.Max(GetMaxPPlateNumber(mServerStocksizeList),
				GetMaxPPlateNumber(mLocalStocksizeList));

			string pplateNumFile = Path.Combine(modelPath, Constants.Files.PPLateNumFile);
			StreamWriter stringFile = null;
			try
			{
				stringFile = new StreamWriter(pplateNumFile);
				stringFile.WriteLine(maxPPlateNumber);
			}
			catch (Exception)
			{
				// leave blank for set.usr
				// the Program class will trap the usrpplatenumber.txt being blank
			}
			finally
			{
				if (stringFile != null)
				{
					stringFile.Close();
				}
			}
		}

		/// <summary>
		/// Writing is delegated to the model file itself, at the usercat path in modelPath.
		/// </summary>
		public void WriteLocalUserCat(string modelPath, IReadOnlyModelFile file)
		{
			string localFile = Path.Combine(modelPath, Constants.Files.UserCatFile);

			file.WriteLocalFile(localFile);
		}

		//
		// Compression routine
		//
		private static byte[] CompressText(string text)
		{
			// Encodes with the system default code page, matching how CreateStocksizeList decodes,
			// and produces raw deflate data. The MemoryStream is left open so it can still be read
			// after the DeflateStream is disposed, which flushes the final block; the bytes are
			// taken in finally. Failures are logged and rethrown.
			MemoryStream msCompress = null;
			DeflateStream compressStream = null;
			byte[] result = null;

			try
			{
				byte[] data = Encoding.Default.GetBytes(text);
				msCompress = new MemoryStream();
				using (compressStream = new DeflateStream(msCompress, CompressionMode.Compress, true))
				{
					compressStream.Write(data, 0, data.Length);
				}
			}
			catch (Exception exception)
			{
				EventLog.LogError(null, "Unable to compress text with " + exception.Message);
				throw;
			}
			finally
			{
				if (msCompress != null)
				{
					result = msCompress.ToArray();
					msCompress.Dispose();
				}
			}

			return result;
		}

		//
		// Helper classes
		//
		private class Stocksize
		{
			/// <summary>
			/// Parses one catalogue line of name, shape, weight and parameters. An entry whose name
			/// ends in an underscore and an integer carries that integer as its plate number.
			/// </summary>
			private string mName = string.Empty;
			private string mShape = string.Empty;
			private double mWeight;
			private double[] mParameters;
			private int mPPlateNumber;

			public string Name
			{
				get { return mName; }
				set { mName = value; }
			}

			/// <summary>
			/// For a numbered entry, returns the name up to and including the last underscore, so
			/// PL10_12 gives PL10_. With plate number zero the full name is returned, so PL_0 keeps
			/// its suffix.
			/// </summary>
			public string RootName
			{
				get
				{
					if (mPPlateNumber == 0)
					{
						return mName;
					}
					int pplateSeperatorIndex = mName.LastIndexOf('_');
					return mName.Substring(0, pplateSeperatorIndex + 1);
				}
			}

			public int PPlateNumber
			{
				get { return mPPlateNumber; }
				set { mPPlateNumber = value; }
			}

			public Stocksize(string text)
			{
				char[] delimiters = { ' ' };
				// Runs of spaces count as one separator. Fewer than four tokens leave the name
				// empty and the parameters null, which is how CreateStocksizeList filters such
				// lines out.
				string[] tokens = text.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);

				if (tokens.Length > 3)
				{
					mName = tokens[0];
					mShape = tokens[1];
					mWeight = Convert.ToDouble(tokens[2], System.Globalization.NumberFormatInfo.InvariantInfo);

					mParameters = new double[tokens.Length - 3];
					for (int i = 3; i < tokens.Length; i++)
					{
						mParameters[i - 3] = Convert.ToDouble(tokens[i], System.Globalization.NumberFormatInfo.InvariantInfo);
					}

					// Check if the stocksize ends with _####
					int lastPosition = mName.LastIndexOf('_');
					if ((lastPosition > 0) && (lastPosition < mName.Length))
					{
						string endString = mName.Substring(lastPosition + 1);
						int endValue = 0;
						// The suffix is parsed with NumberStyles.Any and invariant culture; a
						// suffix that is not a number leaves the plate number at 0.
						if (int.TryParse(endString,
							System.Globalization.NumberStyles.Any,
							System.Globalization.CultureInfo.InvariantCulture,
							out endValue))
						{
							mPPlateNumber = endValue;
						}
					}
				}
			}

			/// <summary>
			/// Name, shape, weight and each parameter must match, with the numbers compared within
			/// LinearTolerance. The plate number is not compared separately, since it follows from
			/// the name.
			/// </summary>
			public bool IsEqual(Stocksize other)
			{
				if (mName != other.mName)
				{
					return false;
				}

				if (mShape != other.mShape)
				{
					return false;
				}

				if (Math.Abs(mWeight - other.mWeight) > Constants.ModelManager.LinearTolerance)
				{
					return false;
				}

				if (mParameters.Length != other.mParameters.Length)
				{
					return false;
				}

				for (int i = 0; i < mParameters.Length; i++)
				{
					if (Math.Abs(mParameters[i] - other.mParameters[i]) > Constants.ModelManager.LinearTolerance)
					{
						return false;
					}
				}

				return true;
			}

			/// <summary>
			/// Pads the name to 22 columns, the shape to 16 and the weight to 12 with two decimals.
			/// Each parameter is then appended with two decimals and five spaces, and the line ends
			/// in CRLF, so every value is rounded to two decimals in the output.
			/// </summary>
			public override string ToString()
			{
				string output =
					string.Format(System.Globalization.NumberFormatInfo.InvariantInfo,
						"{0,-22}{1,-16}{2,-12:F2}", mName, mShape, mWeight);

				foreach (double value in mParameters)
				{
					output += string.Format(System.Globalization.NumberFormatInfo.InvariantInfo,
						"{0:F2}     ", value);
				}

				output += "\r\n";

				return output;
			}
		}

		/// <summary>
		/// An immutable pair recording an entry's name before and after a merge renamed it.
		/// </summary>
		public class Rename
		{
			private string mOldName = string.Empty;
			private string mNewName = string.Empty;

			public string OldName
			{
				get { return mOldName; }
			}
			public string NewName
			{
				get { return mNewName; }
			}

			public Rename(string oldName, string newName)
			{
				mOldName = oldName;
				mNewName = newName;
			}
		}
	}
}
