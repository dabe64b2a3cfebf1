/*
 * Describes one shared file on disk and the items it holds. File_Checksum pairs an item's
 * identifier with a date taken from whichever kind of item it is built from; the merge code for
 * clash jobs matches on the identifier only. BIMShare_File keeps the path, its state, the last
 * recorded length and MD5 hash, and the identifiers last seen in the file. It also holds counts of
 * added, changed and deleted records, which an item set fills in.
 */
using System;
using System.IO;
using System.Collections.Generic;
using TALLENEX.Applications.StruWalker.Controls.MarkUps;
using TALLENEX.Applications.StruWalker.Controls.Measurements;
using TALLENEX.Applications.StruWalker.Controls.Clash;
using TALLENEX.Applications.StruWalker.Controls.ViewPoints;
using System.Security.Cryptography;


namespace TALLENEX.Applications.StruWalker.Controls.BIMShare
{
    [Serializable]
    public class File_Checksum
    {
        string id = string.Empty;
        DateTime date;
        public File_Checksum(MarkUp markup)
        {
            this.id = markup.Identifier;
            this.date = markup.MarkUpDateTime;
        }
        public File_Checksum(Measurement_Group measurement)
        {
            this.id = measurement.IDAsString;
            this.date = measurement.CreationDate;
        }
        public File_Checksum(Annotation annotation)
        {
            this.id = annotation.UniqueID;
            this.date = annotation.LastModified;
        }
        public File_Checksum(ClashJob clash)
        {
            this.id = clash.Identifier;
            this.date = clash.CompletedDataTime;
        }
        public File_Checksum(ViewPoint viewpoint)
        {
            this.id = viewpoint.Identifier;
            this.date = viewpoint.ModifiedDateTime;
        }
        public File_Checksum(string id, DateTime date)
        {
            this.id = id;
            this.date = date;
        }

        public string ID { get { return id; } }
        public DateTime Date { get { return date; } }

    }

    public class BIMShare_File
    {
        protected string filepath;
        protected BIMShare_FileState filestate;
        protected bool loaded;
        protected int changeditems, newitems, deleteditems, totalitems;
        protected List<File_Checksum> filedetails;
        protected bool changed;
        protected long filelength;
        protected byte[] filechecksum;

        /// <summary>
        /// Reads the file's length and hashes its contents at once, so the file must exist and be
        /// readable; this hash is the baseline that the change check compares against.
        /// </summary>
        public BIMShare_File(string filepath)
        {
            this.filepath = filepath;
            filestate = BIMShare_FileState.NoChange;
            filedetails = new List<File_Checksum>();
            filelength = new FileInfo(this.filepath).Length;
            FileStream md5stream = File.Open(Filename, FileMode.Open, FileAccess.Read, FileShare.Read);
            filechecksum = MD5.Create().ComputeHash(md5stream);
            md5stream.Close();
        }

        /// <summary>
        /// Touches no file: the length stays 0 and the hash stays null, and the base item class's
        /// change check treats a null hash as a difference and marks the file Changed.
        /// </summary>
        public BIMShare_File(string filepath, BIMShare_FileState state)
        {
            this.filepath = filepath;
            filestate = state;
            filedetails = new List<File_Checksum>();
        }

        public BIMShare_FileState FileState
        {
            get { return filestate; }
            set { filestate = value; }
        }

        public bool Loaded
        {
            get { return loaded; }
            set { loaded = value; }
        }

        public string Filename { get { return filepath; } }
        public List<File_Checksum> FileDetails { get { return filedetails; } set { filedetails = value; } }
        /// <summary>
        /// These four counters are reset and recomputed by an item set's recount, not accumulated
        /// across calls.
        /// </summary>
        public int RecordsChanged { get { return changeditems; } set { changeditems = value; } }
        public int RecordsDeleted { get { return deleteditems; } set { deleteditems = value; } }
        public int RecordsAdded { get { return newitems; } set { newitems = value; } }
        public int TotalRecords { get { return totalitems; } set { totalitems = value; } }
        public string FileTitle { get { return Path.GetFileNameWithoutExtension(Filename); } }
        public bool Changed { get { return changed; } }
        /// <summary>
        /// Both are updated after the program writes or reloads the file, so its own writes are not
        /// later seen as changes.
        /// </summary>
        public long FileLength { get { return filelength; } set { filelength = value; } }
        public byte[] ChecksumHash { get { return filechecksum; } set { filechecksum = value; } }
    }
}
