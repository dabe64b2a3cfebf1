/*
 * Wraps one SqlConnection and at most one SqlCommand bound to it. The constructor builds the
 * connection from a string and appends a Connection Timeout clause when the string has no
 * "timeout" text. OpenCommand opens the connection and creates the command on its first call;
 * later calls return that same command. Dispose, which Close calls, releases the command and then
 * the connection and nulls both, so OpenCommand needs a fresh instance afterwards. BulkInsert
 * reaches the raw connection and command through the internal properties.
 */
using System;
using System.Data.SqlClient;
using TALLENEX.Shared.Utility;

namespace TALLENEX.Shared.DatabaseAccess
{
    public class Connection : IDisposable
    {
        #region Static Known Constants

        private static readonly string DefaultConnectionString =
            @"Server=(local)\ACECADMODELSVR;Database=SystemTemplate;Trusted_Connection=True;";

        private static readonly string DefaultConnectionTimeoutString =
            @"Connection Timeout ={0};";
        private static readonly string DefaultTimeoutSearchString = "timeout";
        /// <summary>
        /// Both defaults are in seconds, the unit that SqlCommand.CommandTimeout and the Connection
        /// Timeout keyword take.
        /// </summary>
        public static readonly int DefaultCommandTimeout = 30;
        public static readonly int DefaultConnectionTimeout = 30;

        #endregion

        #region Constructors
        public Connection()
            : this( DefaultConnectionString )
        {
        
        }

        public Connection(string connectString)
            : this(connectString,DefaultConnectionTimeout)
        {    
        }

        public Connection(string connectionString, int connectionTimeout)
        {
            // On a null or empty string no SqlConnection is created, so mSqlConnection stays null
            // and OpenCommand's call to Open cannot succeed.
            if (!string.IsNullOrEmpty(connectionString))
            {
                // If no default timeout string, then create one and stick it on the end.
                if (!connectionString.ToLowerInvariant().Contains(DefaultTimeoutSearchString))
                {
                    // The search is case-insensitive and matches "timeout" anywhere, so a string
                    // that already holds e.g. "Connect Timeout" is left alone. The separator keeps
                    // the appended clause from merging into the last key/value pair.
                    if (!connectionString.EndsWith(";"))
                    {
                        connectionString += ";";
                    }
                    // Example: "Server=x;Database=y" with timeout 30 becomes
                    // "Server=x;Database=y;Connection Timeout =30;".
                    connectionString += string.Format(DefaultConnectionTimeoutString,
                                                      connectionTimeout);
                }
                mSqlConnection = new SqlConnection(connectionString);
                // ConnectionString returns this amended string, not the caller's original.
                mConnectionString = connectionString;
            }
            else
            {
                System.Diagnostics.Debug.Assert( false, "Connection string provided is empty." );
                EventLog.LogError(this, "Connection string provided is empty.");
            }
           
        }
        #endregion

        #region Properties

        public SqlConnection SqlConnectionObject
        {
            get { return mSqlConnection; }
        }

        internal SqlConnection SqlConnection
        {
            get
            {
                return mSqlConnection;
            }
        }

        internal string ConnectionString
        {
            get
            {
                return mConnectionString;
            }
        }

        internal SqlCommand SqlCommand
        {
            get
            {
                return mSqlCommand;
            }
            set
            {
                mSqlCommand = value;
            }
        } 
        #endregion

        #region Methods
        public SqlCommand OpenCommand()
        {
            return OpenCommand( DefaultCommandTimeout );
        }

        public SqlCommand OpenCommand(int commandTimeout)
        {
            // A second call asserts in debug builds and returns the existing command with its
            // first timeout; the new commandTimeout is ignored.
            if (mSqlCommand == null)
            {
                mSqlConnection.Open();
                mSqlCommand = new SqlCommand();
                mSqlCommand.CommandTimeout = commandTimeout;
                mSqlCommand.Connection = mSqlConnection;
            }
            else
            {
                System.Diagnostics.Debug.Assert( false, "Connection already has a command so should already be open" );
            }

            return mSqlCommand;
        }

        public void Close()
        {
            Dispose();
        }
        #endregion

        #region Private, Protected
        private SqlConnection mSqlConnection = null;
        private SqlCommand mSqlCommand = null;
        private string mConnectionString = string.Empty;
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // The command goes before the connection it uses, and nulling both makes a repeated
            // Dispose do nothing.
            if (mSqlCommand != null)
            {
                mSqlCommand.Dispose();
                mSqlCommand = null;
            }
            if (mSqlConnection != null)
            {
                mSqlConnection.Dispose();
                mSqlConnection = null;
            }
        }

        #endregion
    }
}
