// Stand-in for the DWG library's database layer (Teigha.TD): system and host services, the
// database with its model and paper space, object ids and the iterators that OpenDWGImport,
// RealDWGImport and BIMReviewHostAppServices call. The database is filled by DxfReader from an
// ASCII DXF file; a binary DWG or binary DXF file is refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Teigha.Core;

namespace Teigha.TD
{
    public enum FileShareMode
    {
        kShareDenyReadWrite = 0,
        kShareDenyWrite = 1,
        kShareDenyRead = 2,
        kShareDenyNo = 3
    }

    public class ExSystemServices
    {
    }

    /// <summary>Host services: the program overrides the password prompt and the product name.</summary>
    public class ExHostAppServices
    {
        public virtual bool getPassword(string dwgName, bool isXref, ref string password)
        {
            return false;
        }

        public virtual string product()
        {
            return string.Empty;
        }

        /// <summary>
        /// Reads a drawing. Only ASCII DXF is understood: a file that starts with a DWG version
        /// stamp ("AC10..") or the binary DXF sentinel is refused with an OdError.
        /// </summary>
        public OdDbDatabase readFile(string fileName, bool allowCPConversion, bool partialLoad, FileShareMode shareMode, string password)
        {
            if (!TD_Db.sInitialized)
            {
                throw new OdError("The database layer is not initialized");
            }
            if (!File.Exists(fileName))
            {
                throw new OdError("File not found: " + fileName);
            }

            byte[] start = new byte[22];
            int read;
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                read = stream.Read(start, 0, start.Length);
            }
            string stamp = Encoding.ASCII.GetString(start, 0, read);
            if (stamp.StartsWith("AC10") || stamp.StartsWith("AC1."))
            {
                throw new OdError("Binary DWG files are not read by this drawing library stand-in: " + fileName);
            }
            if (stamp.StartsWith("AutoCAD Binary DXF"))
            {
                throw new OdError("Binary DXF files are not read by this drawing library stand-in: " + fileName);
            }

            using (StreamReader reader = new StreamReader(fileName, Encoding.Default, true))
            {
                return new DxfReader(reader).Read();
            }
        }
    }

    public static class TD_Db
    {
        internal static bool sInitialized;

        public static void odInitialize(ExSystemServices services)
        {
            sInitialized = true;
        }

        public static void odUninitialize()
        {
            sInitialized = false;
        }

        /// <summary>Fields are not read from DXF by this stand-in, so there is nothing to evaluate.</summary>
        public static OdResult oddbEvaluateFields(OdDbDatabase database, int context)
        {
            return OdResult.eOk;
        }
    }

    public class OdDbObject : OdRxObject
    {
        internal string mDxfName = string.Empty;

        public OdRxClass isA()
        {
            return new OdRxClass(mDxfName);
        }
    }

    public class OdDbObjectId
    {
        private readonly OdDbObject mObject;

        internal OdDbObjectId(OdDbObject target)
        {
            mObject = target;
        }

        /// <summary>Opens the object; throws when the id refers to nothing.</summary>
        public OdDbObject safeOpenObject()
        {
            if (mObject == null)
            {
                throw new OdError("Null object id");
            }
            return mObject;
        }

        public OdDbObject openObject()
        {
            return mObject;
        }
    }

    public class OdDbDatabase : OdDbObject
    {
        internal readonly OdDbBlockTableRecord mModelSpace = new OdDbBlockTableRecord("*Model_Space");
        internal readonly OdDbBlockTableRecord mPaperSpace = new OdDbBlockTableRecord("*Paper_Space");
        internal readonly Dictionary<string, OdDbBlockTableRecord> mBlocks = new Dictionary<string, OdDbBlockTableRecord>(StringComparer.OrdinalIgnoreCase);

        public OdDbObjectId getModelSpaceId()
        {
            return new OdDbObjectId(mModelSpace);
        }

        public OdDbObjectId getPaperSpaceId()
        {
            return new OdDbObjectId(mPaperSpace);
        }
    }

    public class OdDbBlockTableRecord : OdDbObject
    {
        internal readonly string mName;
        internal readonly List<OdDbEntity> mEntities = new List<OdDbEntity>();
        internal double[] mOrigin = new double[3];

        internal OdDbBlockTableRecord(string name)
        {
            mName = name;
            mDxfName = "BLOCK_RECORD";
        }

        public OdDbObjectIterator newIterator()
        {
            return new OdDbObjectIterator(mEntities);
        }

        public static OdDbBlockTableRecord cast(OdDbObject obj)
        {
            return obj as OdDbBlockTableRecord;
        }
    }

    /// <summary>Walks a list of entities; entity() is the one at the current position.</summary>
    public class OdDbObjectIterator
    {
        private readonly IList<OdDbEntity> mEntities;
        private int mIndex;

        internal OdDbObjectIterator(IList<OdDbEntity> entities)
        {
            mEntities = entities;
        }

        public void start()
        {
            mIndex = 0;
        }

        public bool done()
        {
            return mIndex >= mEntities.Count;
        }

        public void step()
        {
            mIndex++;
        }

        public OdDbEntity entity()
        {
            return done() ? null : mEntities[mIndex];
        }
    }

    public class OdDbDictionary : OdDbObject
    {
        internal readonly List<OdDbObjectId> mItems = new List<OdDbObjectId>();

        public OdDbDictionaryIterator newIterator()
        {
            return new OdDbDictionaryIterator(mItems);
        }
    }

    public class OdDbDictionaryIterator
    {
        private readonly List<OdDbObjectId> mItems;
        private int mIndex;

        internal OdDbDictionaryIterator(List<OdDbObjectId> items)
        {
            mItems = items;
        }

        public bool done()
        {
            return mIndex >= mItems.Count;
        }

        public OdDbObjectId objectId()
        {
            return mItems[mIndex];
        }

        public bool next()
        {
            mIndex++;
            return !done();
        }
    }
}
