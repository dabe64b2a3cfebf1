using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Text;
using TALLENEX.Shared.StruCad.ModelManagerContainers;
using TALLENEX.Shared.Utility;
using EventLog = TALLENEX.Shared.Utility.EventLog;


namespace TALLENEX.Shared.StruCad
{
    /// <summary>
    /// Reads and writes cad table files, made of fixed length records of
    /// sizeRecord bytes. The first record starts with an int holding the
    /// number of records in the file, each subsequent record holds one string.
    /// </summary>
    public class CadTableFile
    {
        /// <summary>
        /// Folder that table file names are resolved against.
        /// </summary>
        private string mCad3dFolder;

        /// <summary>
        /// Constructor
        /// </summary>
        public CadTableFile(string cad3dFolder)
        {
            mCad3dFolder = cad3dFolder;
        }



        /// <summary>
        /// 
        /// </summary>
        public IList<TableString> ReadTableFile(string sName, int sizeRecord)
        {
            // The table is one-based, so slot zero is left null.
            var path = Path.Combine(mCad3dFolder, sName);
            var stringTable = new List<TableString>();
            // zero'th is null string as table index is one based
            stringTable.Add(null);

            FileStream fileStream = null;
            try
            {
                // ReadWrite sharing lets the file be opened while another handle still has it open
                // for writing.
                fileStream = new FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                if (fileStream.CanRead)
                {
                    var bytes = new byte[sizeRecord];

                    // The byte array holds sizeRecord bytes, so this read fits only while
                    // SizeOfChar is one.
                    fileStream.Read(bytes, 0, sizeRecord * Constants.MiscWorkspace.SizeOfChar);

                    // file starts with the number of records
                    var iTable = new int[1];
                    Buffer.BlockCopy(bytes, 0, iTable, 0, Constants.MiscWorkspace.SizeOfInt);

                    // the first record is the header
                    var stringCount = iTable[0] - 1;

                    for (var i = 0; i < stringCount; i++)
                    {
                        fileStream.Read(bytes, 0, sizeRecord * Constants.MiscWorkspace.SizeOfChar);
                        // Decoded with the system default ANSI code page, the same one
                        // WriteTableFile encodes with; trailing padding spaces are trimmed.
                        var s = System.Text.Encoding.Default.GetString(bytes, 0, sizeRecord);
                        stringTable.Add(new TableString(s.Trim()));
                    }
                }
            }
            catch (Exception e)
            {
                EventLog.LogError(this, "Failed reading cad table file. " + e.Message);
                // The error is logged and rethrown, as in WriteTableFile.
                throw;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }

            return stringTable;
        }

        /// <summary>
        /// 
        /// </summary>
        public void WriteTableFile(IList<TableString> stringTable, string sName, int sizeRecord)
        {
            var path = Path.Combine(mCad3dFolder, sName);
            FileStream fileStream = null;
            try
            {
                // Create truncates an existing file, so no bytes of a longer old table remain.
                fileStream = new FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write, FileShare.Write);
                if (fileStream.CanWrite)
                {
                    var bytes = new byte[sizeRecord];
                    // first record holds the number of records
                    var tableSizeValue = new int[1] { stringTable.Count};
                    Buffer.BlockCopy(tableSizeValue, 0, bytes, 0, Constants.MiscWorkspace.SizeOfInt);
                    fileStream.Write(bytes, 0, sizeRecord * Constants.MiscWorkspace.SizeOfChar);

                    // Starts at one to skip the null slot.
                    for (int i = 1; i < stringTable.Count; i++)
                    {
                        var s = stringTable[i].ToString();

                        var byteCount = System.Text.Encoding.Default.GetByteCount(s);
                        // A value too long for the record is logged and written as a record of
                        // spaces only.
                        if (byteCount <= sizeRecord)
                        {
                            System.Text.Encoding.Default.GetBytes(s, 0, s.Length, bytes, 0);
                        }
                        else
                        {
                            var msg = string.Format("Unable to write value {0} to table file {1}", s, path);
                            EventLog.LogError(this, msg);
                            byteCount = 0;
                        }

                        // Fill out remaining size of sizeRecord bytes with padding
                        for (int j = byteCount; j < sizeRecord; j++)
                        {
                            bytes[j] = (byte)Constants.MiscWorkspace.SpaceCharacter;
                        }

                        fileStream.Write(bytes, 0, sizeRecord * Constants.MiscWorkspace.SizeOfChar);
                    }
                }
            }
            catch (Exception e)
            {
                // Write failures are logged and rethrown, so callers are told the file may
                // be incomplete.
                EventLog.LogError(this, "Failed writing cad table file." + e.Message);
                throw;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
        }
    }
}
