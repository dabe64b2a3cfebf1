using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;

using Constants = TALLENEX.Shared.StruCad.Constants;

namespace TALLENEX.Shared.DatabaseAccess
{
	/// <summary>
	/// General definition of all Connection's states as well as the useful 
	/// static names of local server and instance.
	/// </summary>
	[Serializable]
	public class ConnectionContext : ICloneable
	{

		/// <summary>
		/// Existing Connection select start states
		/// </summary>
        public enum ConnectType
        {
            SQLAuthenticatedConnection,
            WindowsAuthenticatedConnection,
            WebConnection
        };

        //  Define the context members of this class
        private ConnectType mConnectionType				= ConnectType.WindowsAuthenticatedConnection;
        private string		mConnectionString			= string.Empty;
		private string		mRemoteConnectionString		= string.Empty;
		/// <summary>
		/// Every constructor overwrites these field defaults. The parameterless and two-argument
		/// forms pass Constants.Database.DefaultCommandTimeout and
		/// Connection.DefaultConnectionTimeout.
		/// </summary>
		private int			mCommandTimeout				= 0;
		private int			mConnectionTimeout			= Connection.DefaultConnectionTimeout; 
		private int			mServerID					= 0;
		private string		mWorkFolderPath				= string.Empty;
		private string		mModelName					= string.Empty;
		private string		mSessionToken				= string.Empty;
		private Version		mVersion					= new Version();
		/// <summary>
		/// The gateway is empty, so the default settings have UseProxy false.
		/// </summary>
		private Proxy		mProxySettings				= new Proxy(string.Empty, string.Empty, string.Empty, string.Empty);
		private bool		mbTestMode					= false;
		private bool		mDisconnected				= false;

		#region Static member intialisation
        //  Define static members (kind of global member variables) of this class  
        public static readonly string DefaultInstanceName = "STRUCADV16";
		public static readonly string	DefaultLocalServer          = "(local)";
		public static readonly string   HyperTextHeader             = "http://";
		public static readonly string   WebServiceName              = "/StruCadWebService.asmx";
		#endregion

		#region Constructors
		/// <summary>
		/// Default Constructor for non local machine connection contexts
		/// </summary>
		public ConnectionContext()
            : this(ConnectType.WindowsAuthenticatedConnection,
				string.Empty,
				string.Empty,
				Constants.Database.DefaultCommandTimeout,
				Connection.DefaultConnectionTimeout,
				string.Empty,
				string.Empty,
				0
			)
		{
		}

		/// <summary>
		/// Default constructor for local machine connection contexts
		/// </summary>
		/// <param name="type">ConnectType for the connection context</param>
		/// <param name="connectionString">Connection String for the required Local Machine</param>
		public ConnectionContext(ConnectType type, string connectionString)
			: this(type, connectionString,
				string.Empty,
				Constants.Database.DefaultCommandTimeout,
				Connection.DefaultConnectionTimeout,
				string.Empty,
				string.Empty,
                0
           )
		{
		}

		/// <summary>
		/// Alternative constructor for connection contexts
		/// </summary>
		/// <param name="type">ConnectType for the connection context</param>
		/// <param name="connectionString">Connection String for the required Local Machine</param>
		/// <param name="commandTimeout">Timeout in seconds before request is terminated</param>
		public ConnectionContext(ConnectType type, string connectionString, int commandTimeout)
			: this(type, connectionString,
				string.Empty,
				commandTimeout,
				Connection.DefaultConnectionTimeout,
				string.Empty,
				string.Empty,
				0
			 )
		{
		}

		/// <summary>
		/// Full constructor for connection contexts
		/// </summary>
		/// <param name="type">ConnectType for the connection context</param>
		/// <param name="connectionString">Connection String for the required Local Machine</param>
		/// <param name="remoteConnectionString">WebServerName</param>
		/// <param name="commandTimeout">Timeout in seconds for command before termination</param>
		/// <param name="connectionTimeout">Timeout in seconds for connection to server</param>
		/// <param name="workFolderPath">Full UNC path of Work folder</param>
		/// <param name="modelName">Model Name for Database Model</param>
		/// <param name="serverID">Logically generated serverid</param>
		public ConnectionContext(ConnectType type, string connectionString,
				string remoteConnectionString, int commandTimeout, int connectionTimeout,
				string workFolderPath, string modelName, int serverID)
		{
			// With no connection string, fall back to the local named instance with Windows
			// authentication. On Windows the separator is a backslash, so machine PC1 gives
			// "Server=PC1\STRUCADV16;Database=strucadsystem;Trusted_Connection=True;".
			if(string.IsNullOrEmpty(connectionString)) 
			{
				connectionString = @"Server="
                    + System.Environment.MachineName + Path.DirectorySeparatorChar
					+ DefaultInstanceName + @";Database=strucadsystem;Trusted_Connection=True;";
			}

			// initialise the object
			mConnectionType			= type;
			mConnectionString		= connectionString;
			mRemoteConnectionString	= remoteConnectionString;
			// Timeouts are stored as given, and no range is checked here.
			mCommandTimeout			= commandTimeout;
			mConnectionTimeout		= connectionTimeout;
			mWorkFolderPath			= workFolderPath;
			mModelName				= modelName;
			mServerID				= serverID;

			// A null or empty remote string is stored as given and skips the rewrite below.
			if(!string.IsNullOrEmpty(remoteConnectionString))
			{
				mRemoteConnectionString	= remoteConnectionString.Trim(new char[] {'/'});
				mRemoteConnectionString	= mRemoteConnectionString.Replace(HyperTextHeader, string.Empty);
				mRemoteConnectionString	= HyperTextHeader + mRemoteConnectionString + WebServiceName;
			}
		}
		#endregion

		#region Additional Private Constructors
		/// <summary>
		/// Private Copy Constructor required for implementation of the 
		/// ICloneable Interface 
		/// </summary>
		/// <param name="right">RHS object to be copied</param>
		private ConnectionContext(ConnectionContext right)
		{
			// Copy attributes
			mConnectionType			= right.ConnectionType;
			mConnectionString		= right.ConnectionString;
			mRemoteConnectionString	= right.RemoteConnectionString;
			mCommandTimeout			= right.CommandTimeout;
			mConnectionTimeout		= right.ConnectionTimeout;
			mServerID				= right.ServerID;
			mWorkFolderPath			= right.WorkFolder;
			mModelName				= right.ModelName;
			mSessionToken			= right.SessionToken;
			mVersion				= right.DatabaseVersion;
			mDisconnected			= right.Disconnected;

			// Copy Proxy information
			if(right.ProxySettings != null)
			{
				mProxySettings	= right.ProxySettings.Clone() as Proxy;
			}

			if (right.TestMode)
				this.mbTestMode                   = right.TestMode;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets/Sets the value for the CommandTimeout
		/// </summary>
		public int CommandTimeout
		{
			set { mCommandTimeout = value; }
			get { return mCommandTimeout; }
		}

		/// <summary>
		/// Gets/Sets the value for the Connection Timeout
		/// </summary>
        public int ConnectionTimeout
		{
			set { mConnectionTimeout = value; }
			get { return mConnectionTimeout; }
		}

		/// <summary>
		/// Gets/Sets the value for the Connection String
		/// </summary>
        public string ConnectionString
		{
			set { mConnectionString = value; }
			get { return mConnectionString; }
		}

		/// <summary>
		/// Gets/Sets the value for the Remote Server Connection 
		/// </summary>
        public string RemoteConnectionString
		{
			// The setter stores the value as given. Only the full constructor adds the http prefix
			// and the service name.
			set { mRemoteConnectionString = value; }
			get { return mRemoteConnectionString; }
		}

		/// <summary>
		/// Gets/Sets the value for the connection type
		/// </summary>
        public ConnectType ConnectionType
		{
			set { mConnectionType = value; }
			get { return mConnectionType; }
		}

		/// <summary>
		/// Gets/Sets the value for the WorkFolder for StruCad
		/// </summary>
        public string WorkFolder
		{
			set { mWorkFolderPath = value; }
			get { return mWorkFolderPath; }
		}

		/// <summary>
		/// Gets/Sets the value for the current database schema name
		/// </summary>
        public string ModelName
		{
			set { mModelName = value; }
			get { return mModelName; }
		}

		/// <summary>
		/// Gets/Sets the value for the server id
		/// </summary>
        public int ServerID
		{
			set { mServerID = value; }
			get { return mServerID; }
		}

		/// <summary>
		/// Gets the Database Major Version
		/// </summary>
        public string MajorVersion
		{
			// The default version is 0.0, so this returns "0" until DatabaseVersion is set.
			get { return mVersion.ToString(1);}
		}

		/// <summary>
		/// Gets the Database Minor Version
		/// </summary>
        public string MinorVersion
		{
			// This takes the second dot-separated field. The field count must be at least two and
			// no more than the fields the version defines, or ToString or GetValue throws. With a
			// count of two, 16.2.1 gives "16.2" and then "2".
			get { return mVersion.ToString(Constants.Version.MajorMinorFieldCount).Split('.').GetValue(1).ToString();}
		}

		/// <summary>
		/// Gets/Sets the Database's Version
		/// </summary>
        public Version DatabaseVersion
		{
			set { mVersion = value; }
			get { return mVersion; }
		}

		/// <summary>
		/// Gets/Sets the object containing the proxy settings of the PC running StruCad
		/// </summary>
        public Proxy ProxySettings
		{
			set { mProxySettings = value; }
			get { return mProxySettings;} 
		}

		/// <summary>
		/// Gets/Sets the session token
		/// </summary>
        public string SessionToken
		{
			set { mSessionToken = value; }
			get { return mSessionToken; }
		}

		/// <summary>
		/// Get/Set function that determines whether or not the application is operating
		/// in a test mode
		/// </summary>
        public bool TestMode
		{
			set { mbTestMode = value; }
			get { return mbTestMode; }
		}


		/// <summary>
		/// Get/Set function that determines whether or not the application is operating
		/// in a disconnected mode
		/// </summary>
        public bool Disconnected
		{
			set { mDisconnected = value; }
			get { return mDisconnected; }
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Gets the name of the database (Initial Catalog) from the database context object
		/// </summary>
		/// <returns>Name of the database</returns>
        public string GetDatabaseName()
		{
			// Each of these getters parses the current string again, so a later ConnectionString
			// change is picked up. A malformed string makes the builder throw ArgumentException,
			// and a missing keyword comes back as an empty string.
			SqlConnectionStringBuilder sqlConnectionString = new SqlConnectionStringBuilder(mConnectionString);
			return sqlConnectionString.InitialCatalog;
		}

		/// <summary>
		/// Gets the database user (User ID)
		/// </summary>
        public string GetDatabaseUser()
		{
            SqlConnectionStringBuilder sqlConnectionString = new SqlConnectionStringBuilder(mConnectionString);
			return sqlConnectionString.UserID;
		}

		/// <summary>
		/// Gets the database password (User Pwd)
		/// </summary>
        public string GetDatabasePassword()
		{
            SqlConnectionStringBuilder sqlConnectionString = new SqlConnectionStringBuilder(mConnectionString);
			return sqlConnectionString.Password;
		}

		/// <summary>
		/// Gets the database instance (data source)
		/// </summary>
		/// <returns>Instance Name</returns>
        public string GetInstanceName()
		{
            SqlConnectionStringBuilder sqlConnectionString = new SqlConnectionStringBuilder(mConnectionString);
			return sqlConnectionString.DataSource;
		}

		/// <summary>
		/// Gets the database instance (data source) to which we are currently conencted
		/// </summary>
		/// <returns>Connected Instance Name</returns>
        public string GetConnectedInstanceName()
		{
			// Find the instance that we are connected to
			if (mConnectionType == ConnectType.WebConnection)
			{
				// For web access the instance is the full service address built in the
				// constructor, not the SQL data source.
				return mRemoteConnectionString;
			}
			else
				return GetInstanceName();
		}
		#endregion

		#region ICloneable Implementation

		// Members of the ICloneable Interface
		/// <summary>
		/// Shallow Copies a ConnectionContext Object using the ConnectionContext()
		/// private constructor
		/// </summary>
        public object Clone()
		{
			// Strings are immutable and a Version cannot change after it is created, so the copy
			// and this object cannot alter each other through the values they share.
			return new ConnectionContext(this);
		}
		#endregion

	}
}
