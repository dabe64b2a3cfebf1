/*
 * Keeps a model's annotation list in step with a shared binary file named Annotations.asf in the
 * given folder. LoadAnnotationFile parses the file into annotations, and Save writes the model's
 * annotations back, recording the file's length and MD5 hash. Each share entry's FileDetails holds
 * a baseline of per-annotation checksums (ID and date), rebuilt after every load or save.
 * CreateChecksumListCount compares the file against that baseline to count added, changed and
 * deleted records. A timer tick flags matching files as Changed, and ImplementChangesToFile then
 * merges the file into the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using TALLENEX.Shared.Utility;
using System.Security.Cryptography;

namespace TALLENEX.Applications.StruWalker.Controls.BIMShare.Models
{
    public class BIMShare_ModelAnnotations : BIMShare_ItemBase
    {
        private StruWalkerModel model;
        public StruWalkerModel Model
        {
            get { return model; }
            set { model = value; }
        }

        /// <summary>
        /// Leaves the model unset; it can be supplied later through the Model property.
        /// </summary>
        public BIMShare_ModelAnnotations(string folder, StruWalkerDocument document)
            : base(folder, document, BIMShareFileHeaders.Annotations)
        {
            // This runs before the file is added to the shared list, so its lookups only find an
            // entry if the base constructor has already registered one for this filename.
            InitialiseAnnotations(folder + "\\Annotations.asf", document);
            AddFileToSharedList(folder + "\\Annotations.asf");
        }

        public BIMShare_ModelAnnotations(string folder, StruWalkerDocument document, StruWalkerModel model)
            : base(folder, document, BIMShareFileHeaders.Annotations)
        {
            this.model = model;
            InitialiseAnnotations(folder + "\\Annotations.asf", document);
            AddFileToSharedList(folder + "\\Annotations.asf");
        }

        /// <summary>
        /// Acts only on an entry in the Changed state; every other state is ignored.
        /// </summary>
        public override void ImplementChangesToFile()
        {
            string filename = folder + "\\Annotations.asf";
            BIMShare_File shareFile = sharefiles.Where(f => f.Filename == filename).FirstOrDefault();
            if (shareFile != null)
            {
                switch (shareFile.FileState)
                {
                    case BIMShare_FileState.Changed:
                        // Null means the file was missing, empty or could not be opened; failed is
                        // set and the update event is still raised.
                        List<Annotation> newAnnotations = LoadAnnotationFile(filename, document) as List<Annotation>;
                        if (newAnnotations == null)
                        {
                            this.failed = true;
                        }
                        else
                        {
                            // Looks up the same filename as shareFile, so it finds the same entry.
                            var cachedFe = sharefiles.Where(x => x.Filename == shareFile.Filename).FirstOrDefault();

                            List<Annotation> unsyncedAnns = new List<Annotation>();

                            if (cachedFe != null)
                            {
                                // Annotations whose UniqueID is absent from the baseline are
                                // treated as local additions the file has never held, and they are
                                // kept. For example, model A,B,C with baseline A,B and file A,D
                                // gives model A,D,C.
                                foreach (var ms in model.Annotations)
                                {
                                    var sfc = cachedFe.FileDetails.Where(fi => fi.ID == ms.UniqueID).FirstOrDefault();
                                    if (sfc == null)
                                        unsyncedAnns.Add(ms);
                                }
                            }

                            // Clears and refills the existing collection rather than replacing it,
                            // so the model keeps the same list instance.
                            model.Annotations.Clear();
                            foreach (Annotation a in newAnnotations)
                                model.Annotations.Add(a);

                            foreach (var ms in unsyncedAnns)
                                model.Annotations.Add(ms);

                            shareFile.FileState = BIMShare_FileState.NoChange;
                            // Rebuilds the baseline from the file just merged, so later counts
                            // compare against this content.
                            InitialiseAnnotations(filename, document);
                            this.failed = false;
                        }
                        RaiseUpdateEvent();
                        break;
                }

            }
        }

        public void InitialiseAnnotations(string filename, StruWalkerDocument document)
        {
            // Matches the filename ignoring case.
            BIMShare_File bf = sharefiles.Where(c => c.Filename.ToLower() == filename.ToLower()).FirstOrDefault();
            if (bf != null)
            {
                var x = LoadAnnotationFile(filename, document);
                if (x != null)
                {
                    // The baseline is replaced only when the file loads, so a failed read keeps
                    // the previous baseline.
                    bf.FileDetails.Clear();
                    foreach (Annotation a in x)
                    {
                        bf.FileDetails.Add(new File_Checksum(a));
                    }
                }
            }
            // Recounts straight after the baseline is rebuilt, so the counts reflect the newly
            // recorded checksums.
            CreateChecksumListCount(filename, document);
        }

        /// <summary>
        /// Fills the entry's record counters by comparing the file's annotations with the baseline.
        /// If the file cannot be read, it calls SetupUpdateTimer with 5000 and leaves the counters
        /// as they were.
        /// </summary>
        protected override void CreateChecksumListCount(string filename, StruWalkerDocument document)
        {
            var x = LoadAnnotationFile(filename, document);
            if (x == null)
            {
                SetupUpdateTimer(5000);
                return;
            }

            BIMShare_File bf = sharefiles.Where(c => c.Filename == filename).FirstOrDefault();
            if (bf != null)
            {

                bf.RecordsAdded = 0;
                bf.RecordsChanged = 0;
                bf.RecordsDeleted = 0;
                bf.TotalRecords = 0;

                if (bf != null)
                {
                    foreach (Annotation cs in x)
                    {
                        if (bf != null)
                        {
                            // A baseline ID missing from the file counts as added, and a different
                            // LastModified counts as changed. For example, baseline A(d1),B and
                            // file A(d2),C give total 2, added 1, changed 1.
                            File_Checksum mod = bf.FileDetails.Where(rv => rv.ID == cs.UniqueID).FirstOrDefault();
                            bf.TotalRecords++;
                            if (mod == null)
                                bf.RecordsAdded++;
                            else
                                if (mod.Date != cs.LastModified)
                                    bf.RecordsChanged++;
                        }
                    }

                    //Now check for things that were deleted

                    foreach (File_Checksum fc in bf.FileDetails)
                    {
                        // Baseline IDs no longer present in the file count as deleted, which is B
                        // in the example above.
                        Annotation cs = x.Where(a => a.UniqueID == fc.ID).FirstOrDefault();
                        if (cs == null)
                            bf.RecordsDeleted++;
                    }
                }
            }
        }

        /// <summary>
        /// The file layout is an int32 version, an int32 count and then each serialized annotation.
        /// Any version other than 4 yields an empty list, not null. Save writes entity references
        /// as indexes into model.Entities, so loading needs the same entity list in the same order.
        /// </summary>
        public List<Annotation> LoadAnnotationFile(string filename, StruWalkerDocument document)
        {
            FileStream stream;
            try
            {
                // Any failure to open the file, such as a missing file, returns null just like a
                // zero-length file.
                stream = new FileStream(filename, FileMode.Open);
                if (stream.Length == 0)
                {
                    stream.Dispose();
                    return null;
                }
            }
            catch (Exception e)
            {
                return null;
            }
            BinaryReader binaryReader = new BinaryReader(stream);

            List<Annotation> l1 = new List<Annotation>();
            int version = binaryReader.ReadInt32();
            if (version == 4)
            {
                int j;
                int numAnns = binaryReader.ReadInt32();
                for (j = 0; j < numAnns; j++)
                {
                    Annotation a2 = new Annotation();
                    a2.Deserialize(binaryReader, this.model.Entities.ToList(), this.document.DocumentFileVersion);
                    l1.Add(a2);
                }
            }
            binaryReader.Dispose();
            stream.Dispose();
            stream.Close();
            binaryReader = null;
            stream = null;

            return l1;
        }

        /// <summary>
        /// After the base tick, each NoChange entry is probed by reading its leading int32. A match
        /// with filetype marks it Changed, a mismatch drops it from the list, and a read failure
        /// marks it New.
        /// </summary>
        protected override void WaitTimerTick(object sender, System.Timers.ElapsedEventArgs e)
        {
            base.WaitTimerTick(sender, e);

            // Iterates backwards so that RemoveAt does not shift entries that have not been
            // visited yet.
            for (int i = this.sharefiles.Count - 1; i > -1; i--)
            {
                if (this.sharefiles[i].FileState == BIMShare_FileState.NoChange)
                {
                    try
                    {
                        //Check if it's a wanted object
                        int magicno;
                        // Opens with FileShare.ReadWrite so the probe can read while another
                        // process has the file open for writing.
                        using (BinaryReader istr = new BinaryReader(new FileStream(this.sharefiles[i].Filename, System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                            magicno = istr.ReadInt32();
                        if (magicno == (int)filetype)
                        {
                            this.sharefiles[i].FileState = BIMShare_FileState.Changed;
                        }
                        else
                        {
                            this.sharefiles.RemoveAt(i);
                        }
                    }
                    catch
                    {
                        this.sharefiles[i].FileState = BIMShare_FileState.New;
                    }
                }
            }

            // Recounts every entry that is not NoChange, so the counters shown after the update
            // event are current.
            for (int i = 0; i < this.sharefiles.Count; i++)
            {
                if (this.sharefiles[i].FileState != BIMShare_FileState.NoChange)
                {
                    this.CreateChecksumListCount(this.sharefiles[i].Filename, document);
                }
            }

            RaiseUpdateEvent();
        }

        /// <summary>
        /// Every shared entry is written with the whole model's annotations. If one file cannot be
        /// created, failed is set and the remaining entries are not written.
        /// </summary>
        public override void Save()
        {
            base.Save();

            foreach (BIMShare_File bf in sharefiles)
            {
                Stream fs;

                try
                {
                    fs = new FileStream(bf.Filename, System.IO.FileMode.Create);
                }
                catch
                {
                    this.failed = true;
                    return;
                }
                BinaryWriter ostr = new BinaryWriter(fs);
                // Writes version 4, the only version LoadAnnotationFile parses.
                ostr.Write(4);

                ostr.Write(this.model.Annotations.Count);
                // Maps each entity to its position in model.Entities so annotations serialize
                // their entity references as indexes.
                Dictionary<Entity, int> e = new Dictionary<Entity, int>();
                for (int i = 0; i < this.model.Entities.Count; i++)
                    e.Add(this.model.Entities[i], i);

                foreach (Annotation zoneCode in this.model.Annotations)
                    zoneCode.Serialize(ostr, e, this.document.DocumentFileVersion);

                e.Clear();
                ostr.Flush();
                ostr.Close();
                ostr = null;

                // Records the written file's length and its MD5 hash on the share entry.
                bf.FileLength = new FileInfo(bf.Filename).Length;

                FileStream f = File.Open(bf.Filename, FileMode.Open, FileAccess.Read, FileShare.Read);
                bf.ChecksumHash = MD5.Create().ComputeHash(f);
                f.Close();

                // Rebuilds the baseline from the file just written, so an immediate recount finds
                // nothing added, changed or deleted.
                InitialiseAnnotations(bf.Filename, document);
            }
        }

    }
}
