using System;

using TALLENEX.Shared.Utility;

namespace TALLENEX.Shared.DatabaseAccess
{
    /// <summary>
    /// Restore data for database restore calls
    /// </summary>
    public class RestoreDestination
    {
        /// <summary>
        /// Enumeration for restore types
        /// </summary>
        public enum RestoreFiletype
        {
            /// <summary>
            /// Database data file
            /// </summary>
            Data = 1,
            /// <summary>
            /// Database log file
            /// </summary>
            Log = 2,
            /// <summary>
            /// Database share file
            /// </summary>
            Share = 3
        }

        /// <summary>
        /// Private storage of destination path
        /// </summary>
        private String mDestinationPath = string.Empty;
        /// <summary>
        /// Private storage of logical name
        /// </summary>
        private String mLogicalName = string.Empty;
        /// <summary>
        /// Private storage of file type
        /// </summary>
        private RestoreFiletype mFiletype = RestoreFiletype.Data;

        /// <summary>
        /// Destination path
        /// </summary>
        public String DestinationPath
        {
            // Written into the MOVE ... TO clause; the restore command escapes quotes in it.
            get { return mDestinationPath; }
        }

        /// <summary>
        /// Logical path of database
        /// </summary>
        public String LogicalName
        {
            // The logical file name as listed in the backup, written into the MOVE clause.
            get { return mLogicalName; }
        }

        /// <summary>
        /// File type
        /// </summary>
        public RestoreFiletype RestoreType
        {
            // Stored, but not read when the restore command is built.
            get { return mFiletype; }
        }

        /// <summary>
        /// Restore Destination constructor
        /// </summary>
        /// <param name="logicalName"></param>
        /// <param name="fileType"></param>
        /// <param name="destinationPath"></param>
        public RestoreDestination( String logicalName, RestoreFiletype fileType, String destinationPath )
        {
            // Values are kept as given, including null. There are no setters, so an instance
            // cannot change after construction.
            mLogicalName = logicalName;
            mFiletype = fileType;
            mDestinationPath = destinationPath;
        }
    }
}
