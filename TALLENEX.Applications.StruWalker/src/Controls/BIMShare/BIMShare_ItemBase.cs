/*
 * Base for a set of shared files of one header type in a folder. On construction it lists every
 * file in the folder whose first four bytes hold that header, and it subscribes to a folder
 * watcher. A changed-file event restarts a 10-second timer; when that timer fires, each file is
 * rehashed, those whose MD5 differs are marked Changed, and a 5-second wait timer runs. New and
 * deleted events set the state and start the wait timer directly. Subclasses recount on the wait
 * tick, merge in ImplementChangesToFile and write in Save, and the totals here sum the per-file
 * counters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.IO;
using System.Security.Cryptography;

namespace TALLENEX.Applications.StruWalker.Controls.BIMShare
{
    public class BIMShare_ItemBase : BIMShare_ItemInterface
    {
        public delegate void UpdateDelegate(object o);
        public event UpdateDelegate UpdateEvent;

        private BIMShare_FolderMonitor foldermonitor;

        protected string folder;
        protected string basefolder;

        protected List<BIMShare_File> sharefiles;

        protected StruWalkerDocument document;
        protected BIMShareFileHeaders filetype;

        /// <summary>
        /// Both are System.Timers timers, so their handlers run on thread-pool threads, as the
        /// watcher's events do.
        /// </summary>
        protected Timer waittimer;
        protected Timer changetimer;
        protected long filesize;
        protected bool failed;

        public BIMShare_ItemBase(String folder, StruWalkerDocument document, BIMShareFileHeaders headertype)
        {
            sharefiles = new List<BIMShare_File>();
            this.folder = folder;
            this.document = document;
            waittimer = new Timer();
            waittimer.Elapsed += new ElapsedEventHandler(WaitTimerTick);
            // Starts stopped; FileChanged restarts it on each changed-file event, so a burst of
            // writes gives one check 10 seconds after the last.
            changetimer = new Timer(10000);
            changetimer.Stop();
            changetimer.Elapsed += new ElapsedEventHandler(changetimer_Elapsed);
            foldermonitor = new BIMShare_FolderMonitor(folder, "base");
            filetype      = headertype;
            foldermonitor.FileChanged += new BIMShare_FolderMonitor.FileChangeDelegate(FileChanged);
            // Runs before the subclass constructor body, so sharefiles is already filled when that
            // body adds its own file.
            InitialiseFolder();
        }

        void changetimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stopped first, since this timer would otherwise repeat every 10 seconds.
            changetimer.Stop();
            for (int i = 0; i < sharefiles.Count; i++)
            {
                // Only a content difference marks a file Changed; a write that leaves the bytes
                // equal to the recorded hash is ignored.
                FileStream md5stream = File.Open(sharefiles[i].Filename, FileMode.Open, FileAccess.Read, FileShare.Read);
                byte[] filecheck = MD5.Create().ComputeHash(md5stream);
                md5stream.Close();
                if (sharefiles[i].ChecksumHash == null || !sharefiles[i].ChecksumHash.SequenceEqual(filecheck))
                    sharefiles[i].FileState = BIMShare_FileState.Changed;
            }
            SetupUpdateTimer(5000);
        }

        public int NewItemsCount
        {
            get
            {
                int newcount = 0;
                foreach (BIMShare_File sf in sharefiles)
                    newcount += sf.RecordsAdded;
                return newcount;
            }
        }
        public int ChangedItemsCount
        {
            get
            {
                int changedcount = 0;
                foreach (BIMShare_File sf in sharefiles)
                    changedcount += sf.RecordsChanged;
                return changedcount;
            }
        }
        public int DeletedItemsCount
        {
            get
            {
                int deletedcount = 0;
                foreach (BIMShare_File sf in sharefiles)
                    deletedcount += sf.RecordsDeleted;
                return deletedcount;
            }
        }
        public int TotalItemsCount
        {
            get
            {
                int totalcount = 0;
                foreach (BIMShare_File sf in sharefiles)
                    totalcount += sf.TotalRecords;
                return totalcount;
            }
        }
        public bool FailedUpdate { get { return failed; } }
        /// <summary>
        /// True when any file has added, changed or deleted records; TotalRecords plays no part.
        /// </summary>
        public bool Changed
        {
            get
            {
                if ((ChangedItemsCount + NewItemsCount + DeletedItemsCount) > 0)
                    return true;
                return false;
            }
        }
        public void InitialiseFolder()
        {
            // called at the beginning to determine which files are of a valid format
            string[] files = Directory.GetFiles(folder);
            for (int i = 0; i < files.Length; i++)
            {
                // FileShare.ReadWrite lets the header be read while another process has the file
                // open for writing; files shorter than 4 bytes are skipped before any read.
                FileStream fs = new FileStream(files[i], FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                BinaryReader br = new BinaryReader(fs);
                // Named as the item sets name their files (folder + "\\" + name), so lookups by
                // name match on any platform.
                if (fs.Length >= 4 && ((BIMShareFileHeaders)br.ReadInt32()) == filetype)
                    sharefiles.Add(new BIMShare_File(folder + "\\" + Path.GetFileName(files[i])));
                br.Dispose();
                fs.Dispose();
            }
        }
        public void AddFileToSharedList(string filename)
        {
            BIMShare_File found = sharefiles.Where(f => f.Filename == filename).FirstOrDefault();
            if (found == null)
                sharefiles.Add(new BIMShare_File(filename));
        }

        protected virtual void CreateChecksumListCount(string filename, StruWalkerDocument document)
        {
        }

        protected virtual void CreateChecksumListCount(string filename, Byte documentversion)
        {
            
        }

        /// <summary>
        /// Paths not in sharefiles are ignored, so only tracked files trigger anything. New and
        /// deleted files are marked at once, while a changed file is left for the hash check, since
        /// the event alone does not show that the content differs.
        /// </summary>
        public virtual void FileChanged(object o, FileChangeEventType fileevent, string filename)
        {
            BIMShare_File file;
            switch (fileevent)
            {
                case FileChangeEventType.NEW_FILE:
                    file = sharefiles.Where(f => f.Filename == filename).FirstOrDefault();
                    if (file != null)
                    {
                        file.FileState = BIMShare_FileState.New;
                        SetupUpdateTimer(5000);
                    }
                    break;
                case FileChangeEventType.CHANGED_FILE:
                    file = sharefiles.Where(f => f.Filename == filename).FirstOrDefault();
                    if (file != null)
                    {
                        changetimer.Stop();
                        changetimer.Start();
                    }
                    break;
                case FileChangeEventType.DELETED_FILE:
                    file = sharefiles.Where(f => f.Filename == filename).FirstOrDefault();
                    if (file != null)
                    {
                        file.FileState = BIMShare_FileState.Deleted;
                        SetupUpdateTimer(5000);
                    }
                    break;

            }
        }

        public virtual void ImplementChangesToFile()
        {
        }
        protected void RaiseUpdateEvent()
        {
            if (UpdateEvent != null)
                UpdateEvent(this);
        }
        protected virtual void WaitTimerTick(Object sender, ElapsedEventArgs e)
        {
            waittimer.Enabled = false;
            waittimer.Stop();
        }
        /// <summary>
        /// The wait timer is one-shot because WaitTimerTick disables it, so each call gives one
        /// tick after timems milliseconds.
        /// </summary>
        public void SetupUpdateTimer(int timems)
        {
            waittimer.Interval = timems;
            waittimer.Enabled = true;
            waittimer.Start();
        }
        public virtual void Save()
        {
        }
    }
}
