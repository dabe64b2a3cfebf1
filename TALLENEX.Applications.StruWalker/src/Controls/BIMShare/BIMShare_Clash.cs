/*
 * Keeps the document's clash jobs in step with a shared clash.asf file in a watched folder. The
 * base class notices when the file changes on disk. CreateChecksumListCount then counts the jobs
 * added, changed and deleted relative to the document, and ImplementChangesToFile merges the
 * file's jobs into the document while keeping jobs added locally. Save writes the document's jobs
 * back and records the new length and MD5, so that write is not later taken for an outside change.
 * FileDetails holds the job identifiers last seen in the file, which is how locally added jobs are
 * told apart.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

using TALLENEX.Applications.StruWalker.Controls.Clash;
using TALLENEX.Shared.Utility;


namespace TALLENEX.Applications.StruWalker.Controls.BIMShare
{
    public class BIMShare_Clash : BIMShare_ItemBase
    {
        /// <summary>
        /// The base constructor has already scanned the folder for files with the clash header, so
        /// clash.asf is added only if that scan missed it. It must already exist, because
        /// BIMShare_File reads its length and hashes it on creation.
        /// </summary>
        public BIMShare_Clash(String folder, StruWalkerDocument document)
            : base(folder, document, BIMShareFileHeaders.Clash)
        {
            AddFileToSharedList(folder + @"\clash.asf");
            InitialiseClash(folder + @"\clash.asf", document);
        }

        /// <summary>
        /// Acts only when the file is in the Changed state, which the base class sets after a hash
        /// mismatch; any other state falls through the switch untouched.
        /// </summary>
        public override void ImplementChangesToFile()
        {
            string filename = folder + @"\clash.asf";
            BIMShare_File file = sharefiles.Where(f => f.Filename == filename).FirstOrDefault();
            if (file != null)
            {
                switch (file.FileState)
                {
                    case BIMShare_FileState.Changed:
                        List<ClashJob> newfile = LoadClashFile(filename, document);
                        if (newfile != null)
                        {
                            BIMShare_File originalfile = sharefiles.Where(x => x.Filename == file.Filename).FirstOrDefault();
                            // A document job whose identifier is absent from FileDetails was not
                            // in the file at the last InitialiseClash, so it is taken as added
                            // locally and kept across the reload.
                            List<ClashJob> localcopyofchanges = new List<ClashJob>();
                            if (originalfile != null)
                            {
                                foreach (ClashJob job in document.ClashJobs)
                                {
                                    File_Checksum foundfile = originalfile.FileDetails.Where(fi => fi.ID == job.Identifier).FirstOrDefault();
                                    if (foundfile == null)
                                    {
                                        localcopyofchanges.Add(job);
                                    }
                                }
                                // Length and hash are refreshed to the current contents, so the
                                // next hash check compares against what was just loaded.
                                file.FileLength = new FileInfo(file.Filename).Length;
                                FileStream filestream = File.Open(originalfile.Filename, FileMode.Open, FileAccess.Read, FileShare.Read);
                                originalfile.ChecksumHash = MD5.Create().ComputeHash(filestream);
                                filestream.Close();
                            }
                            // The document's list is replaced by the file's jobs and the
                            // local-only jobs are appended; a job that is both in the file and
                            // edited locally takes the file's version.
                            document.ClashJobs = newfile;
                            foreach (ClashJob job in localcopyofchanges)
                            {
                                document.ClashJobs.Add(job);
                            }
                            file.FileState = BIMShare_FileState.NoChange;
                            // Rebuilds FileDetails from the file and recounts; the appended local
                            // jobs are then in the document but not in the file, so they are
                            // counted as deleted.
                            InitialiseClash(filename, document);
                            failed = false;
                        }
                        else
                            failed = true;
                        // Subscribers are notified whether or not the load succeeded; FailedUpdate
                        // reports which.
                        RaiseUpdateEvent();

                        break;
                }
            }
        }

        /// <summary>
        /// FileDetails is replaced only when the file loads; otherwise the old identifiers stay and
        /// CreateChecksumListCount schedules a retry.
        /// </summary>
        public void InitialiseClash(string filename, StruWalkerDocument document)
        {
            BIMShare_File file = sharefiles.Where(c => c.Filename == filename).FirstOrDefault();
            if (file != null)
            {
                List<ClashJob> job = LoadClashFile(filename, document);
                if (job != null)
                {
                    file.FileDetails.Clear();
                    foreach (ClashJob clash in job)
                    {
                        file.FileDetails.Add(new File_Checksum(clash));
                    }
                }
            }
            CreateChecksumListCount(filename, document);
        }
        /// <summary>
        /// Counts against the document: a file job with no document job of the same identifier is
        /// added, a matching one that HasChanged reports is changed, a document job missing from
        /// the file is deleted, and TotalRecords is the number of file jobs. For example, file jobs
        /// A, B, C and document jobs B, D with B edited give 2 added, 1 changed, 1 deleted and 3 in
        /// total. If the file cannot be loaded, the counts stay as they were and a 5-second wait
        /// timer starts, whose tick calls this again for files not marked NoChange.
        /// </summary>
        protected override void CreateChecksumListCount(string filename, StruWalkerDocument document)
        {
            List<ClashJob> fileclashes = LoadClashFile(filename, document);
            if (fileclashes != null)
            {
                // The filename must already be in sharefiles; the counters are reset first, so
                // each call recomputes them rather than adding to them.
                BIMShare_File soureshare = sharefiles.Where(c => c.Filename == filename).FirstOrDefault();
                soureshare.RecordsAdded = 0;
                soureshare.RecordsChanged = 0;
                soureshare.RecordsDeleted = 0;
                soureshare.TotalRecords = 0;
                foreach (ClashJob job in fileclashes)
                {
                    ClashJob src = document.ClashJobs.Where(cj => cj.Identifier == job.Identifier).FirstOrDefault();
                    if (src == null)
                    {
                        soureshare.RecordsAdded++;
                    }
                    else if (HasChanged(src, job))
                    {
                        soureshare.RecordsChanged++;
                    }
                    soureshare.TotalRecords++;
                }
                foreach (ClashJob job in document.ClashJobs)
                {
                    ClashJob found = fileclashes.Where(x => x.Identifier == job.Identifier).FirstOrDefault();
                    if (found == null)
                    {
                        soureshare.RecordsDeleted++;
                    }
                }
            }
            else
                SetupUpdateTimer(5000);
        }

        /// <summary>
        /// Cheap whole-job checks come first; results are matched by identifier and compared on
        /// notes, assignee and status, while filters are compared only by count.
        /// </summary>
        private bool HasChanged(ClashJob original, ClashJob newclash)
        {
            if (original.CompletedDataTime != newclash.CompletedDataTime)
                return true;
            if (original.Results.Count != newclash.Results.Count)
                return true;
            if (original.Status != newclash.Status)
                return true;

            // With the result counts already equal, a result present only in the new job leaves
            // some original result unmatched, so walking the original results is enough when
            // identifiers are unique.
            foreach (ClashResult result in original.Results)
            {
                ClashResult foundresult = newclash.Results.Where(fr => fr.Identifier == result.Identifier).FirstOrDefault();
                if (foundresult != null)
                {
                    if ((foundresult.Notes != result.Notes) ||
                        (foundresult.AssignedTo != result.AssignedTo) || (foundresult.Status != result.Status))
                        return true;
                    else
                        continue;
                }
                else
                    return true;
            }
            if (original.Filters.Count != newclash.Filters.Count)
            {
                return true;
            }
            if (original.Name != newclash.Name)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null when the file cannot be opened (missing or locked) or is empty, an empty
        /// list when its version is not 3, and otherwise the jobs deserialized against the
        /// document's models. Errors raised while reading are not caught here; they reach the
        /// caller after the finally block disposes both the reader and the stream.
        /// </summary>
        public List<ClashJob> LoadClashFile(string filename, StruWalkerDocument document)
        {
            FileStream file = null;
            try
            {
                file = new FileStream(filename, FileMode.Open);
                if (file.Length == 0)
                {
                    file.Close();
                    return null;
                }
            }
            catch { return null; }
            BinaryReader breader = new BinaryReader(file);
            List<ClashJob> clashjobs = new List<ClashJob>();
            try
            {
                // Only the version and the job list are read; Save also writes the selection sets
                // after the jobs, and this reader leaves them unread.
                int version = breader.ReadInt32();

                if (version == 3)
                {
                    int noOfClashes = breader.ReadInt32();
                    for (int i = 0; i < noOfClashes; i++)
                    {
                        ClashJob job = new ClashJob(UnitsOfMeasurement.Metric);
                        job.Deserialize(breader, document.Models, document.DocumentFileVersion);
                        clashjobs.Add(job);
                    }
                }
            }
            finally
            {
                breader.Dispose();
                file.Dispose();
            }
            file.Close();
            breader = null;
            file = null;
            return clashjobs;
        }

        /// <summary>
        /// The base tick stops the one-shot wait timer; each file not marked NoChange is then
        /// recounted and listeners are told.
        /// </summary>
        protected override void WaitTimerTick(object sender, System.Timers.ElapsedEventArgs e)
        {
            base.WaitTimerTick(sender, e);
            for (int i = 0; i < sharefiles.Count; i++)
            {
                if (sharefiles[i].FileState != BIMShare_FileState.NoChange)
                    CreateChecksumListCount(sharefiles[i].Filename, document);
            }
            RaiseUpdateEvent();
        }
        /// <summary>
        /// Each share file is overwritten with the document's current jobs, whatever it held
        /// before.
        /// </summary>
        public override void Save()
        {
            base.Save();
            foreach (BIMShare_File sharefile in sharefiles)
            {
                Stream infile = new FileStream(sharefile.Filename, FileMode.Create);
                BinaryWriter cwriter = new BinaryWriter(infile);

                // Layout is version 3, job count, jobs, selection set count, selection sets;
                // LoadClashFile reads the first three parts.
                cwriter.Write((Int32)3);
                cwriter.Write((Int32)document.ClashJobs.Count);
                document.ClashJobs.ForEach(job => { job.Serialize(cwriter, document.DocumentFileVersion); });
                cwriter.Write((Int32)document.ClashSelectionSets.Count);
                document.ClashSelectionSets.ForEach(selectionSet => { selectionSet.Serialize(cwriter); });

                cwriter.Flush();
                cwriter.Close();
                cwriter = null;

                // Recording the new length and MD5 here means the base class's change check, which
                // compares hashes after the watcher reports this write, finds them equal and does
                // not mark the file Changed.
                sharefile.FileLength = new FileInfo(sharefile.Filename).Length;
                FileStream filestream = File.Open(sharefile.Filename, FileMode.Open, FileAccess.Read, FileShare.Read);
                sharefile.ChecksumHash = MD5.Create().ComputeHash(filestream);
                filestream.Close();

                // Rebuilds FileDetails so the jobs just written count as being in the file rather
                // than as added locally.
                InitialiseClash(sharefile.Filename, document);
            }
        }
    }
}
