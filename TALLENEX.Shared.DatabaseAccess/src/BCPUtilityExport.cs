using System;
using System.Diagnostics;
using System.IO;
using System.Data.SqlClient;
using System.Windows.Forms;
using TALLENEX.Shared.StruCad;

namespace TALLENEX.Shared.DatabaseAccess
{
    /// <summary>
    /// Builds a bcp command line that writes either a query result or a whole table to a file, then
    /// runs it hidden and waits for it.
    /// </summary>
    public class BCPUtilityExport
    {
        #region Constructor

        public BCPUtilityExport(ConnectionContext pConnectionContext)
        {
            mConnectionContext = pConnectionContext;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The connection context used to reach the database
        /// </summary>
        public ConnectionContext DatabaseConnectionContext
        {
            get { return mConnectionContext; }
            set { mConnectionContext = value; }
        }
        /// <summary>
        /// uses an input string containing the Transact-SQL query to supply the data.
        /// </summary>
        public string SQLQuery
        {
            get { return mSQLQuery; }
            set { mSQLQuery = value; }
        }
        /// <summary>
        /// the name of the exported file
        /// </summary>
        public string FileName
        {
            get { return mExportFileName; }
            set { mExportFileName = value; }
        }
        /// <summary>
        /// one or more characters used to separate and terminate file fields
        /// </summary>
        public string Delimeter
        {
            get { return mDelimeter; }
            set { mDelimeter = value; }
        }
        /// <summary>
        /// the name of the table or view to export
        /// </summary>
        public string TableName
        {
            get { return mTableName; }
            set { mTableName = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Export data to a data file.
        /// </summary>
        public bool Export()
        {
            bool bSuccess = true;
            string arguments = string.Empty;

            try
            {
                // A query takes precedence over a table name. If both are set, only the query is
                // exported.
                if (mSQLQuery != null)
                {
                    // Any double quotes inside the query are not escaped, so a query containing
                    // them breaks the argument string.
                    arguments = arguments + "\"" + SQLQuery + "\" queryout ";
                }
                else if (mTableName != null)
                {
                    // This path has no brackets around the database name, unlike the import path.
                    arguments = arguments + mConnectionContext.GetDatabaseName() + ".." + mTableName + " out ";
                }
                else
                {
                    bSuccess = false;
                }

                if (FileName != null)
                {
                    arguments = arguments + "\"" + FileName + "\"";
                }
                else
                {
                    bSuccess = false;
                }

                if (mDelimeter != null)
                {
                    arguments = arguments + " -t " +
                                "\"" + mDelimeter + "\"";
                }

                // -w writes Unicode text, which makes the file readable by BCPUtilityImport.
                arguments = arguments + " -w ";

                //set login
                if (mConnectionContext.GetDatabaseUser() == String.Empty || mConnectionContext.GetDatabaseUser() == null)
                {
                    arguments = arguments + " -T";   // Trusted connection
                }
                else
                {
                    arguments = arguments + " -U" + mConnectionContext.GetDatabaseUser() + " -P" + mConnectionContext.GetDatabasePassword();    // SQL User login/Password
                }
                //set server
                arguments = arguments + " -S" + mConnectionContext.GetInstanceName();
                // char type
                arguments = arguments + " -q";

                string sExePath = Path.Combine(DatabaseUtils.FindSQLToolsFolder(), "bcp.exe");
                Process proc = new Process();
                proc.StartInfo = new ProcessStartInfo(sExePath, arguments);
                proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                proc.Start();
                //Wait for job to Finish!
                proc.WaitForExit();
                if (proc.ExitCode != 0) { return false; }

                // need to double check that the file actually exists even though the process did not fail
                if (File.Exists(FileName) != true) { return false; }

            }
            catch (Exception ex)
            {
                bSuccess = false;
                StruCad.ErrorHandler.Instance.ReportErrorMessageBoxNoLog(null, ex, StruCad.ErrorHandler.ErrorLevel.Warning);
            }

            return bSuccess;
        }
        #endregion

        #region Private, Protected
        /// <summary>
        /// the name of the exported file to produce.  Fully qualified
        /// </summary>
        private string mExportFileName;
        /// <summary>
        /// the name of the table or view to export
        /// </summary>
        private string mTableName;
        /// <summary>
       /// uses an input string containing the Transact-SQL query to supply the data.
        /// </summary>
        private string mSQLQuery;
        /// <summary>
        /// one or more characters used to separate and terminate file fields
        /// </summary>
        private string mDelimeter;

        private ConnectionContext mConnectionContext = null;
        #endregion
    }
}
