/*
 * Keeps the document's viewpoints in step with a shared binary file, viewports.asf, following the
 * same pattern as the markups share. The constructor registers the file and builds a per-record
 * checksum list from its contents. ImplementChangesToFile reloads the file when its share entry is
 * Changed, keeps local viewpoints the checksum list never saw, and records a new baseline. Unlike
 * the markups share, a changed record is detected by comparing each file record's ModifiedDateTime
 * with the Date stored in its checksum entry, not by comparing with the document. Save writes the
 * viewpoints back and re-baselines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using TALLENEX.Applications.StruWalker.Controls.ViewPoints;

namespace TALLENEX.Applications.StruWalker.Controls.BIMShare
{
	public class BIMShare_ViewPorts : BIMShare_ItemBase
	{
		/// <summary>
		/// Registration must come first, because InitialiseViewports skips the checksum rebuild for
		/// unregistered paths.
		/// </summary>
		public BIMShare_ViewPorts(string folder, StruWalkerDocument document) : base(folder, document, BIMShareFileHeaders.ViewPorts)
		{
			AddFileToSharedList(folder + "\\viewports.asf");
			InitialiseViewports(folder + "\\viewports.asf", document);
		}

		public override void ImplementChangesToFile()
		{
			string filename = folder + "\\viewports.asf";
			BIMShare_File bimShareFile = sharefiles.Where((BIMShare_File f) => f.Filename == filename)
				.FirstOrDefault();
			if (bimShareFile == null)
			{
				return;
			}
			if (bimShareFile.FileState == BIMShare_FileState.Changed)
			{
				List<ViewPoint> viewpoints = LoadViewPointsFile(filename, document);
				if (viewpoints != null)
				{
					// The lookup uses the same filename, so it returns the same entry as
					// bimShareFile.
					BIMShare_File fileversion = sharefiles.Where((BIMShare_File x) => x.Filename == bimShareFile.Filename)
						.FirstOrDefault();
					List<ViewPoint> originalViewPoints = new List<ViewPoint>();
					if (fileversion != null)
					{
						// Viewpoints with no checksum entry were absent from the file at the last
						// read, so they are preserved. Example: document A,B,C, checksum list A,B,
						// file A,D gives A,D,C.
						using (List<ViewPoint>.Enumerator enumerator = document.ViewPoints.GetEnumerator())
						{
							while (enumerator.MoveNext())
							{
								ViewPoint viewpoint = enumerator.Current;
								if (fileversion.FileDetails.Where((File_Checksum fi) => fi.ID == viewpoint.Identifier).FirstOrDefault() == null)
								{
									originalViewPoints.Add(viewpoint);
								}
							}
						}
					}
					// Local copies of viewpoints held in the file are replaced by the file's
					// versions, and viewpoints removed from the file are dropped.
					document.ViewPoints = viewpoints;
					foreach (ViewPoint viewpoint2 in originalViewPoints)
					{
						document.ViewPoints.Add(viewpoint2);
					}
					// The state is reset before InitialiseViewports so the checksum list and
					// counts reflect the reloaded file.
					bimShareFile.FileState = BIMShare_FileState.NoChange;
					InitialiseViewports(filename, document);
					// The new length and MD5 hash become the entry's baseline.
					bimShareFile.FileLength = new FileInfo(bimShareFile.Filename).Length;
					FileStream fileStream = File.Open(bimShareFile.Filename, FileMode.Open, FileAccess.Read, FileShare.Read);
					bimShareFile.ChecksumHash = MD5.Create()
						.ComputeHash(fileStream);
					fileStream.Close();
					failed = false;
				}
				else
				{
					// A null load (file missing, locked or empty) keeps the current viewpoints.
					failed = true;
				}
				RaiseUpdateEvent();
			}
		}

		/// <summary>
		/// Replaces FileDetails with one File_Checksum per viewpoint in the file, then recounts. A
		/// failed load keeps the old list.
		/// </summary>
		public void InitialiseViewports(string filename, StruWalkerDocument document)
		{
			BIMShare_File bimShareFile = sharefiles.Where((BIMShare_File c) => c.Filename == filename)
				.FirstOrDefault();
			if (bimShareFile != null)
			{
				List<ViewPoint> viewpoints = LoadViewPointsFile(filename, document);
				if (viewpoints != null)
				{
					bimShareFile.FileDetails.Clear();
					foreach (ViewPoint viewpoint in viewpoints)
					{
						bimShareFile.FileDetails.Add(new File_Checksum(viewpoint));
					}
				}
			}
			CreateChecksumListCount(filename, document);
		}

		protected override void CreateChecksumListCount(string filename, StruWalkerDocument document)
		{
			List<ViewPoint> viewpoints = LoadViewPointsFile(filename, document);
			if (viewpoints == null)
			{
				// A file that cannot be read or is empty schedules a retry after 5000 and leaves
				// the counts as they were.
				SetupUpdateTimer(5000);
				return;
			}
			BIMShare_File bimShareFile = sharefiles.Where((BIMShare_File c) => c.Filename == filename)
				.FirstOrDefault();
			bimShareFile.RecordsAdded = 0;
			bimShareFile.RecordsChanged = 0;
			bimShareFile.RecordsDeleted = 0;
			bimShareFile.TotalRecords = 0;
			foreach (ViewPoint viewpoint in viewpoints)
			{
				if (bimShareFile != null)
				{
					// Matching is done against the checksum list from the last read. Example: an
					// entry for A dated t1 and a file record A modified at t2 counts as changed,
					// while a file record with no entry counts as added.
					File_Checksum matchedchecksum = bimShareFile.FileDetails.Where((File_Checksum rv) => rv.ID == viewpoint.Identifier)
						.FirstOrDefault();
					bimShareFile.TotalRecords++;
					if (matchedchecksum == null)
					{
						bimShareFile.RecordsAdded++;
					}
					else if (matchedchecksum.Date != viewpoint.ModifiedDateTime)
					{
						bimShareFile.RecordsChanged++;
					}
				}
			}
			// Checksum entries whose identifier is gone from the file count as deleted.
			foreach (File_Checksum record in bimShareFile.FileDetails)
			{
				if (viewpoints.Where((ViewPoint x) => x.Identifier == record.ID).FirstOrDefault() == null)
				{
					bimShareFile.RecordsDeleted++;
				}
			}
		}

		/// <summary>
		/// Format: an Int32 header of 1, an Int32 count, then that many viewpoints, each
		/// deserialised against the document. The result is null on an open failure or an empty
		/// file, and an empty list on any other header.
		/// </summary>
		public List<ViewPoint> LoadViewPointsFile(string filename, StruWalkerDocument document)
		{
			FileStream filestream;
			try
			{
				filestream = new FileStream(filename, FileMode.Open);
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
			List<ViewPoint> viewpoints = new List<ViewPoint>();
			// Read errors propagate after the finally block has disposed the reader and the
			// stream.
			try
			{
				if (reader.ReadInt32() == 1)
				{
					int recordcount = reader.ReadInt32();
					for (int counter = 0; counter < recordcount; counter++)
					{
						ViewPoint viewpoint = new ViewPoint();
						viewpoint.Deserialize(reader, document);
						viewpoints.Add(viewpoint);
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
			return viewpoints;
		}

		/// <summary>
		/// Each tick recounts share entries that are not in the NoChange state, then raises the
		/// update event.
		/// </summary>
		protected override void WaitTimerTick(object sender, System.Timers.ElapsedEventArgs e)
		{
			base.WaitTimerTick(sender, e);
			for (int checkfileloop = 0; checkfileloop < sharefiles.Count; checkfileloop++)
			{
				if (sharefiles[checkfileloop].FileState != BIMShare_FileState.NoChange)
				{
					CreateChecksumListCount(sharefiles[checkfileloop].Filename, document);
				}
			}
			RaiseUpdateEvent();
		}

		/// <summary>
		/// For every share entry, truncates and rewrites the file, stores its length and hash, and
		/// rebuilds the checksum list, so the counts afterwards compare against the saved content.
		/// </summary>
		public override void Save()
		{
			base.Save();
			foreach (BIMShare_File bimsharefile in sharefiles)
			{
                Stream filestream = new FileStream(bimsharefile.Filename, FileMode.Create);
                BinaryWriter viewportswriter = new BinaryWriter(filestream);
                viewportswriter.Write(1);
				viewportswriter.Write(document.ViewPoints.Count);
				document.ViewPoints.ForEach(delegate(ViewPoint viewpoint)
				{
					viewpoint.Serialize(viewportswriter, document.DocumentFileVersion);
				});
				viewportswriter.Flush();
				// The writer is closed so its output is flushed before the file is reopened for
				// the hash.
				viewportswriter.Close();
				viewportswriter = null;
				bimsharefile.FileLength = new FileInfo(bimsharefile.Filename).Length;
				FileStream fileStream = File.Open(bimsharefile.Filename, FileMode.Open, FileAccess.Read, FileShare.Read);
				bimsharefile.ChecksumHash = MD5.Create()
					.ComputeHash(fileStream);
				fileStream.Close();
				InitialiseViewports(bimsharefile.Filename, document);
			}
		}
	}
}
