/*
 * Keeps the document's markup list in step with a shared markups.asf file in a BIMShare folder.
 * The constructor registers the file and takes a baseline of per-markup checksums from it.
 * CreateChecksumListCount compares the file with the in-memory markups and that baseline to count
 * added, changed and deleted records. ImplementChangesToFile pulls a changed file into the
 * document. Save writes the document's markups out and rebuilds the baseline, and the timer tick
 * recounts any file not in the NoChange state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using TALLENEX.Applications.StruWalker.Controls.MarkUps;
using TALLENEX.Applications.StruWalker.Controls.ViewPoints;

namespace TALLENEX.Applications.StruWalker.Controls.BIMShare
{
	public class BIMShare_Markups : BIMShare_ItemBase
	{
		public BIMShare_Markups(string folder, StruWalkerDocument document) : base(folder, document, BIMShareFileHeaders.Markups)
		{
			// Registration must come first, because InitialiseMarkups finds the share record by
			// filename in sharefiles and skips the baseline when the record is absent.
			AddFileToSharedList(folder + "\\markups.asf");
			InitialiseMarkups(folder + "\\markups.asf", document.DocumentFileVersion);
		}

		public override void ImplementChangesToFile()
		{
			string filename = folder + "\\markups.asf";
			BIMShare_File bimShareFile = sharefiles.Where((BIMShare_File f) => f.Filename == filename)
				.FirstOrDefault();
			if (bimShareFile == null)
			{
				return;
			}
			if (bimShareFile.FileState == BIMShare_FileState.Changed)
			{
				// A null result means the file was empty or could not be opened; that sets failed
				// and leaves the document untouched.
				List<MarkUp> markups = LoadMarkupsFile(filename, document.DocumentFileVersion);
				if (markups != null)
				{
					BIMShare_File fileversion = sharefiles.Where((BIMShare_File x) => x.Filename == bimShareFile.Filename)
						.FirstOrDefault();
					List<MarkUp> originalMarkUps = new List<MarkUp>();
					if (fileversion != null)
					{
						using (List<MarkUp>.Enumerator enumerator = document.MarkUps.GetEnumerator())
						{
							while (enumerator.MoveNext())
							{
								MarkUp markup = enumerator.Current;
								// A document markup is kept only if its identifier is absent from
								// the baseline taken at the last load. For example, if the
								// baseline holds A and B and the document holds A, B and a local
								// X, then X survives the replacement below and A and B are taken
								// from the file.
								if (fileversion.FileDetails.Where((File_Checksum fi) => fi.ID == markup.Identifier).FirstOrDefault() == null)
								{
									originalMarkUps.Add(markup);
								}
							}
						}
					}
					document.MarkUps = markups;
					foreach (MarkUp markup2 in originalMarkUps)
					{
						document.MarkUps.Add(markup2);
					}
					bimShareFile.FileState = BIMShare_FileState.NoChange;
					// Rebuilds the baseline from the file just merged, so later counts are
					// measured against this version.
					InitialiseMarkups(filename, document.DocumentFileVersion);
					failed = false;
					// Length and MD5 hash are stored on the share record as the fingerprint of the
					// merged file.
					bimShareFile.FileLength = new FileInfo(filename).Length;
					FileStream fileStream = File.Open(bimShareFile.Filename, FileMode.Open, FileAccess.Read, FileShare.Read);
					bimShareFile.ChecksumHash = MD5.Create().ComputeHash(fileStream);
					fileStream.Close();
				}
				else
				{
					failed = true;
				}
				RaiseUpdateEvent();
			}
		}

		public void InitialiseMarkups(string filename, byte documentversion)
		{
			BIMShare_File bimShareFile = sharefiles.Where((BIMShare_File c) => c.Filename == filename)
				.FirstOrDefault();
			if (bimShareFile != null)
			{
				List<MarkUp> markups = LoadMarkupsFile(filename, documentversion);
				if (markups != null)
				{
					bimShareFile.FileDetails.Clear();
					foreach (MarkUp markup in markups)
					{
						bimShareFile.FileDetails.Add(new File_Checksum(markup));
					}
				}
			}
			// Runs even when the record is missing or the file is unreadable; in the unreadable
			// case it falls back to a retry timer.
			CreateChecksumListCount(filename, documentversion);
		}

		protected override void CreateChecksumListCount(string filename, byte documentversion)
		{
			List<MarkUp> markups = LoadMarkupsFile(filename, documentversion);
			if (markups == null)
			{
				// The file could not be read, for example while another process is writing it, so
				// SetupUpdateTimer(5000) schedules another attempt instead of counting.
				SetupUpdateTimer(5000);
				return;
			}
			BIMShare_File bimShareFile = sharefiles.Where((BIMShare_File c) => c.Filename == filename)
				.FirstOrDefault();
			bimShareFile.RecordsAdded = 0;
			bimShareFile.RecordsChanged = 0;
			bimShareFile.RecordsDeleted = 0;
			bimShareFile.TotalRecords = 0;
			
			// Added and changed counts are relative to the document. If the document holds A and B
			// and the file holds A (with a different date) and B and D, then TotalRecords is 3,
			// RecordsAdded is 1 and RecordsChanged is 1.
			foreach (MarkUp markup in markups)
			{
				if (bimShareFile != null)
				{
					MarkUp matchedmarkup = document.MarkUps.Where((MarkUp mark) => mark.Identifier == markup.Identifier)
						.FirstOrDefault();
					File_Checksum matchedchecksum = bimShareFile.FileDetails.Where((File_Checksum rv) => rv.ID == markup.Identifier)
						.FirstOrDefault();
					bimShareFile.TotalRecords++;
					if (matchedmarkup == null)
					{
						bimShareFile.RecordsAdded++;
					}
					else if (HasChanged(markup, matchedmarkup))
					{
						bimShareFile.RecordsChanged++;
					}
				}
			}
			// Deleted counts baseline entries missing from the file. If the baseline holds A, B
			// and C and the file holds A, B and D, RecordsDeleted is 1.
			foreach (File_Checksum record in bimShareFile.FileDetails)
			{
				if (markups.Where((MarkUp c) => c.Identifier == record.ID).FirstOrDefault() == null)
				{
					bimShareFile.RecordsDeleted++;
				}
			}
		}

		/// <summary>
		/// Compares the date, reply count, red-line count and, for each red line, its shape, its
		/// text, its RedLinePoints count and each MousePoints X and Y. Red lines are paired by
		/// position, so reordering them counts as a change.
		/// </summary>
		private bool HasChanged(MarkUp original, MarkUp fileversion)
		{
			if (fileversion.MarkUpDateTime != original.MarkUpDateTime || fileversion.MarUpReplies.Count != original.MarUpReplies.Count)
			{
				return true;
			}
			if (fileversion.RedLines.Count != original.RedLines.Count)
			{
				return true;
			}
			for (int redlineloop = 0; redlineloop < fileversion.RedLines.Count; redlineloop++)
			{
				if (fileversion.RedLines[redlineloop].RedLinePoints.Count != original.RedLines[redlineloop].RedLinePoints.Count)
				{
					return true;
				}
				if (fileversion.RedLines[redlineloop].RedLineShape != original.RedLines[redlineloop].RedLineShape)
				{
					return true;
				}
				if (fileversion.RedLines[redlineloop].DisplayText != original.RedLines[redlineloop].DisplayText)
				{
					return true;
				}
				if (fileversion.RedLines[redlineloop].MousePoints.Count != original.RedLines[redlineloop].MousePoints.Count)
				{
					return true;
				}
				for (int pl = 0; pl < fileversion.RedLines[redlineloop].MousePoints.Count; pl++)
				{
					if (fileversion.RedLines[redlineloop].MousePoints[pl].X != original.RedLines[redlineloop].MousePoints[pl].X)
					{
						return true;
					}
					if (fileversion.RedLines[redlineloop].MousePoints[pl].Y != original.RedLines[redlineloop].MousePoints[pl].Y)
					{
						return true;
					}
				}
			}
			return false;
		}

		public List<MarkUp> LoadMarkupsFile(string filename, byte documentversion)
		{
			FileStream filestream;
			try
			{
				filestream = new FileStream(filename, FileMode.Open);
				// A zero-length file is treated like a missing one and returns null.
				if (filestream.Length == 0L)
				{
					filestream.Dispose();
					return null;
				}
			}
			catch
			{
				return null;
			}
			BinaryReader reader = new BinaryReader(filestream);
			List<MarkUp> markups = new List<MarkUp>();
			try
			{
				// The leading Int32 must be 2, the value Save writes. Any other value yields an
				// empty list, not null.
				if (reader.ReadInt32() == 2)
				{
					int recordcount = reader.ReadInt32();
					for (int counter = 0; counter < recordcount; counter++)
					{
						MarkUp markup = new MarkUp();
						// Each record is read with the document's file version, so the layout must
						// match the version Save used.
						markup.Deserialize(reader, documentversion);
						markups.Add(markup);
					}
				}
			}
			finally
			{
				reader.Dispose();
				filestream.Dispose();
			}
			filestream.Close();
			reader = null;
			filestream = null;
			return markups;
		}

		protected override void WaitTimerTick(object sender, System.Timers.ElapsedEventArgs e)
		{
			base.WaitTimerTick(sender, e);
			// The tick runs base.WaitTimerTick first, then recounts every file not marked
			// NoChange, so the update event carries fresh counts.
			for (int checkfileloop = 0; checkfileloop < sharefiles.Count; checkfileloop++)
			{
				if (sharefiles[checkfileloop].FileState != BIMShare_FileState.NoChange)
				{
					CreateChecksumListCount(sharefiles[checkfileloop].Filename, document.DocumentFileVersion);
				}
			}
			RaiseUpdateEvent();
		}

		public override void Save()
		{
            base.Save();
			foreach (BIMShare_File bimsharefile in sharefiles)
			{
                // FileMode.Create truncates the file, and every shared file receives the full
                // document markup list.
                Stream filestream = new FileStream(bimsharefile.Filename, FileMode.Create);
                BinaryWriter viewportswriter = new BinaryWriter(filestream);

				// The format marker is written first and must stay in step with the check in
				// LoadMarkupsFile, followed by the record count.
				viewportswriter.Write(2);
				viewportswriter.Write(document.MarkUps.Count);
				document.MarkUps.ForEach((MarkUp markup) =>
				{
					markup.Serialize(viewportswriter, document.DocumentFileVersion);
				});
				viewportswriter.Flush();
				viewportswriter.Close();
				viewportswriter = null;
				bimsharefile.FileLength = new FileInfo(bimsharefile.Filename).Length;
				FileStream fileStream = File.Open(bimsharefile.Filename, FileMode.Open, FileAccess.Read, FileShare.Read);
				bimsharefile.ChecksumHash = MD5.Create()
					.ComputeHash(fileStream);
				fileStream.Close();
				// The baseline is rebuilt from the file just written, so the next comparison
				// starts from that state.
				InitialiseMarkups(bimsharefile.Filename, document.DocumentFileVersion);
			}
		}
	}
}
