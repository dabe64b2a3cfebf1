using System;
using System.Diagnostics;
using System.IO;
using System.Data.SqlClient;
using TALLENEX.Shared.StruCad;

namespace TALLENEX.Shared.DatabaseAccess
{
    /// <summary>
    /// Builds a bcp command line from the set properties and runs it. Every property is optional
    /// except the target and the file, and a value left null or zero adds no switch.
    /// </summary>
    public class BCPUtilityImport
    {
        #region Constructor
        public BCPUtilityImport(ConnectionContext pConnectionContext)
        {
            mConnectionContext = pConnectionContext;
        }
        #endregion

        #region Properties
        /// <summary>
        /// converts the int value to a string containing the number of identical rows to transfer between copies of the data source and the instance of SQL Server.
        /// </summary>
        public int BatchSize
        {
            get { return mBatchSize; }
            set { mBatchSize = value; }
        }
        /// <summary>
        /// sets the ImportIdentities property when the import file has identity columns so that initial values are preserved
        /// </summary>
        public bool ImportIdentities
        {
            get { return mImportIdentities; }
            set { mImportIdentities = value; }
        }
        /// <summary>
        /// converts the string value to a fully qualified import source file name.
        /// </summary>
        public string ImportFileName
        {
            get { return mImportFileName; }
            set { mImportFileName = value; }
        }
        /// <summary>
        /// converts the string value to a field delimiter.
        /// </summary>
        public string Delimeter
        {
            get { return mDelimeter; }
            set { mDelimeter = value; }
        }
        /// <summary>
        /// converts the string value to the name of an existing table or view that the imported data will populate.
        /// </summary>
        public string TargetTableOrViewName
        {
            get { return mTargetTableOrViewName; }
            set { mTargetTableOrViewName = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Imports data from a data file into a table or view in a user-specified format.
        /// </summary>
        public bool Import()
        {
            bool bSuccess = true;
            string arguments = string.Empty;

            try
            {
                // A missing target only clears the success flag. The command is still built and
                // bcp still runs, so Import() returns false even though the process may have run.
                if (mTargetTableOrViewName != null)
                {
                    // The database name is bracketed but the table name is not, and the empty
                    // schema part ("..") makes bcp resolve the table under the login's default
                    // schema.
                    arguments = arguments + "["+mConnectionContext.GetDatabaseName()+"].." + mTargetTableOrViewName + " in ";
                }
                else
                {
                    bSuccess = false;
                }

                // The file must already exist on disk. If it is null or missing, the path is left
                // out of the arguments and the result is false.
                if (mImportFileName != null && File.Exists(mImportFileName))
                {
                    arguments = arguments + "\"" +
                             ImportFileName + "\"";
                }
                else
                {
                    bSuccess = false;
                }  

                if (mDelimeter != null)
                {
                    // Any quotes inside the delimiter are not escaped. For example, a tab
                    // delimiter gives -t "\t" followed by the tab character itself.
                    arguments = arguments + " -t " +
                                "\"" + mDelimeter + "\"";
                }
                // -E keeps the identity values from the file instead of letting the server
                // generate new ones.
                if (mImportIdentities == true)
                {
                    arguments = arguments + " -E";
                }
                // Zero means the batch switch is omitted, so bcp loads all rows in one batch. For
                // example, 1000 gives "-b1000" with no space.
                if (mBatchSize != 0)
                {
                    arguments = arguments + " -b" +
                             mBatchSize.ToString();
                }

                // -w treats the file as Unicode characters, so the file must have been written in
                // the same mode, as BCPUtilityExport does.
                arguments = arguments + " -w ";

                //set login
                if (mConnectionContext.GetDatabaseUser() == String.Empty || mConnectionContext.GetDatabaseUser() == null)
                {
                    // A null or empty user name switches to Windows authentication. The password
                    // is then not passed at all.
                    arguments = arguments +" -T";   // Trusted connection
                }
                else
                {
                    arguments = arguments + " -U" + mConnectionContext.GetDatabaseUser() + " -P" + mConnectionContext.GetDatabasePassword();    // SQL User login/Password
                }
                //set server
                arguments = arguments + " -S" + mConnectionContext.GetInstanceName();

                // The tool folder comes from DatabaseUtils.FindSQLToolsFolder(). If bcp.exe is not
                // there, Start throws and the catch reports a warning.
                string sExePath = Path.Combine(DatabaseUtils.FindSQLToolsFolder(), "bcp.exe");
                Process proc = new Process();
                proc.StartInfo = new ProcessStartInfo(sExePath, arguments);
                proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // bcp's output is never read. A non-zero exit code from bcp clears the success
                // flag.
                proc.Start();
                //Wait for job to Finish!
                proc.WaitForExit();
                if (proc.ExitCode != 0)
                {
                    bSuccess = false;
                }
            }
            catch (Exception ex)
            {
                bSuccess = false;
                // Exceptions are shown to the user as a warning message box and not logged. The
                // method then returns false rather than throwing.
                StruCad.ErrorHandler.Instance.ReportErrorMessageBoxNoLog(null, ex, StruCad.ErrorHandler.ErrorLevel.Warning);
            }

            return bSuccess;
        }
        #endregion

        #region Private, Protected

        /// <summary>
        /// converts the string value to a fully qualified import source file name.
        /// </summary>
        private string mImportFileName; 
        /// <summary>
        /// converts the string value to the name of an existing table or view that the imported data will populate.
        /// </summary>
        private string mTargetTableOrViewName;
        /// <summary>
        /// converts the string value to a field delimiter.
        /// </summary>
        private string mDelimeter;

        private ConnectionContext mConnectionContext = null;

        private bool mImportIdentities = false;

        private int mBatchSize = 0;

        #endregion
    }
}
