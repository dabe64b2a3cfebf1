/*
 * Keeps a model's measurement groups in step with a shared Measurements.asf file, which uses a
 * version-5 header and identifies groups by IDAsString. For each shared file entry, FileDetails
 * holds a snapshot of ID and date checksums, and CreateChecksumListCount compares the file on disk
 * with it to count added, changed and deleted groups. ImplementChangesToFile loads a Changed file
 * into the model and keeps groups the snapshot never contained. Save writes the groups, stores the
 * file's length and MD5 hash, and takes a new snapshot from the model.
 */
using TALLENEX.Applications.StruWalker.Controls.Measurements;
using TALLENEX.Shared.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace TALLENEX.Applications.StruWalker.Controls.BIMShare.Models
{
    public class BIMShare_ModelMeasurements : BIMShare_ItemBase
    {
        StruWalkerModel model;

        /// <summary>
        /// The model field stays null here until it is set through Model, and
        /// InitialiseMeasurements reads this.model.MeasurementGroups whenever the file is already
        /// listed.
        /// </summary>
        public BIMShare_ModelMeasurements(string folder, StruWalkerDocument document)
            : base(folder, document, BIMShareFileHeaders.Measurements)
        {
            InitialiseMeasurements(folder + "\\Measurements.asf", document);
            AddFileToSharedList(folder + "\\Measurements.asf");
        }

        public BIMShare_ModelMeasurements(string folder, StruWalkerDocument document, StruWalkerModel model)
            : base(folder, document, BIMShareFileHeaders.Measurements)
        {
            this.model = model;
            InitialiseMeasurements(folder + "\\Measurements.asf", document);
            AddFileToSharedList(folder + "\\Measurements.asf");
        }

        public StruWalkerModel Model
        {
            get { return model; }
            set { model = value; }
        }

        /// <summary>
        /// Acts only when the file entry is in the Changed state.
        /// </summary>
        public override void ImplementChangesToFile()
        {
            string filename = folder + "\\Measurements.asf";
            BIMShare_File shareFile = sharefiles.Where(f => f.Filename == filename).FirstOrDefault();
            if (shareFile != null)
            {
                switch (shareFile.FileState)
                {
                    case BIMShare_FileState.Changed:
                        // A null result means the file could not be opened or was empty, and that
                        // case sets failed; a version other than 5 yields an empty list.
                        List<Measurement_Group> newMeasurements = LoadMeasurementFile(filename, document) as List<Measurement_Group>;
                        if (newMeasurements == null)
                        {
                            this.failed = true;
                        }
                        else
                        {
                            var cachedFe = sharefiles.Where(x => x.Filename == shareFile.Filename).FirstOrDefault();

                            List<Measurement_Group> unsyncedMeasurements = new List<Measurement_Group>();

                            if(cachedFe != null)
                            {
                                // A group whose IDAsString is missing from the snapshot was added
                                // locally, so it is appended after the file's groups; for example,
                                // snapshot {G1}, model {G1,G2} and file {G3} give {G3,G2}.
                                foreach(var ms in model.MeasurementGroups)
                                {
                                    var sfc = cachedFe.FileDetails.Where(fi => fi.ID == ms.IDAsString).FirstOrDefault();
                                    if (sfc == null)
                                        unsyncedMeasurements.Add(ms);
                                }
                            }

                            model.MeasurementGroups.Clear();
                            foreach (Measurement_Group mg in newMeasurements)
                                model.MeasurementGroups.Add(mg);

                            foreach (var ms in unsyncedMeasurements)
                                model.MeasurementGroups.Add(ms);

                            // Resetting to NoChange before re-snapshotting lets a later tick
                            // detect new edits to the file.
                            shareFile.FileState = BIMShare_FileState.NoChange;
                            this.InitialiseMeasurements(filename, document);
                            this.failed = false;
                        }
                        RaiseUpdateEvent();
                        break;
                }

            }
        }

        /// <summary>
        /// The snapshot is built from the model's current groups rather than from disk, and the
        /// method then counts how the file differs; for example, model {G1,G2} against file {G1,G3}
        /// gives Added 1 and Deleted 1. The snapshot is cleared and rebuilt even if the file is
        /// unreadable.
        /// </summary>
        public void InitialiseMeasurements(string filename, StruWalkerDocument document)
        {
            BIMShare_File bf = sharefiles.Where(c => c.Filename.ToLower() == filename.ToLower()).FirstOrDefault();
            if (bf != null)
            {
                bf.FileDetails.Clear();
                foreach (Measurement_Group mg in this.model.MeasurementGroups)
                {
                    bf.FileDetails.Add(new File_Checksum(mg));
                }
            }
            CreateChecksumListCount(filename, document);
        }

        /// <summary>
        /// A missing or empty file arms a 5000 ms retry timer and leaves the counts as they were.
        /// </summary>
        protected override void CreateChecksumListCount(string filename, StruWalkerDocument document)
        {
            var x = LoadMeasurementFile(filename, document);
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
                    foreach (Measurement_Group mg in x)
                    {
                        if (bf != null)
                        {
                            // A group with no snapshot entry counts as added, and one whose
                            // CreationDate differs from the stored Date counts as changed.
                            File_Checksum cm = bf.FileDetails.Where(rv => rv.ID == mg.IDAsString).FirstOrDefault();
                            bf.TotalRecords++;
                            if (cm == null)
                                bf.RecordsAdded++;
                            else
                                if (cm.Date != mg.CreationDate)
                                    bf.RecordsChanged++;
                        }
                    }

                    //Now check for things that were deleted

                    foreach (File_Checksum fc in bf.FileDetails)
                    {
                        Measurement_Group mg = x.Where(m => m.IDAsString == fc.ID).FirstOrDefault();
                        if (mg == null)
                            bf.RecordsDeleted++;
                    }
                }
            }

        }

        /// <summary>
        /// The file layout is an int32 version and then, for version 5 only, an int32 count and
        /// that many serialized groups. Unlike annotations, groups are deserialized without the
        /// model's entity list.
        /// </summary>
        public List<Measurement_Group> LoadMeasurementFile(string filename, StruWalkerDocument document)
        {
            FileStream stream;
            try
            {
                // Any open failure returns null instead of throwing.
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

            List<Measurement_Group> l1 = new List<Measurement_Group>();
            int version = binaryReader.ReadInt32();
            if (version == 5)
            {
                int j;
                int numAnns = binaryReader.ReadInt32();
                for (j = 0; j < numAnns; j++)
                {
                    Measurement_Group a2 = new Measurement_Group();
                    a2.Deserialize(binaryReader);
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
        /// State changes are left to the base handler; this override only recounts entries that are
        /// not NoChange and then notifies listeners.
        /// </summary>
        protected override void WaitTimerTick(object sender, System.Timers.ElapsedEventArgs e)
        {
            base.WaitTimerTick(sender, e);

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
        /// Writes version 5, the group count and each group to every shared file. An exception from
        /// creating the FileStream propagates out of Save.
        /// </summary>
        public override void Save()
        {
            base.Save();

            foreach (BIMShare_File bf in sharefiles)
            {

                BinaryWriter ostr = new BinaryWriter(new FileStream(bf.Filename, System.IO.FileMode.Create));
                ostr.Write(5);

                ostr.Write(this.model.MeasurementGroups.Count);
                foreach (TALLENEX.Applications.StruWalker.Controls.Measurements.Measurement_Group mg in this.model.MeasurementGroups)
                    mg.Serialize(ostr);

                ostr.Flush();
                ostr.Close();
                ostr = null;

                // The length and MD5 hash are read after the writer is closed, so they cover the
                // whole written file.
                bf.FileLength = new FileInfo(bf.Filename).Length;

                FileStream f = File.Open(bf.Filename, FileMode.Open, FileAccess.Read, FileShare.Read);

                bf.ChecksumHash = MD5.Create().ComputeHash(f);

                f.Close();

                // Taking a new snapshot from the model makes the saved groups count as synced.
                InitialiseMeasurements(bf.Filename, document);
            }
        }
    }
}
