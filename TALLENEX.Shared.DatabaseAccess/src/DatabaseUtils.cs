using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Data;
using System.Data.SqlClient;
using System.Security;
using System.Text.RegularExpressions;

using TALLENEX.Shared.StruCad.Constants;
using TALLENEX.Shared.Utility;

using EventLog = TALLENEX.Shared.Utility.EventLog;
using Version = TALLENEX.Shared.StruCad.Constants.Version;

namespace TALLENEX.Shared.DatabaseAccess
{
	#region DatabaseUtils Class

	/// <summary>
	/// Database Utility Class contains database utility methods used by various applications
	/// </summary>
	public class DatabaseUtils
	{
        private ConnectionContext mContext = null;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="context"></param>
		public DatabaseUtils( ConnectionContext context )
		{
            Debug.Assert(context != null, "Attempting to use utilities with no database connection");
            mContext = context;
		}

        /// <summary>
        /// Create the StruMIS User and append to database
        /// </summary>
        /// <returns></returns>
        public String CreateStruMISUSers(ref Object errorObject)
        {
            String strErrors = string.Empty;
            try
            {
                EventLog.LogInfo(this, System.DateTime.Now + " Adding new Login...");
                if (!ExecuteCommand("sp_addlogin 'strumis_user' , 'YOUR_PASSWORD_HERE' ", ref errorObject)) throw (Exception)errorObject;
            }
            catch (Exception exc)
            {
                EventLog.LogError(this, System.DateTime.Now + " Error when creating new login:" + exc.Message);
                strErrors += " Error when creating new login:" + exc.Message + "\r\n";
            }
            try
            {
                EventLog.LogInfo(this, System.DateTime.Now + " Adding new User to database...");
                if (!ExecuteCommand("sp_adduser 'strumis_user' , 'strumis_user' , 'db_owner'", ref errorObject)) throw (Exception)errorObject;
            }
            catch (SqlException e)
            {
                EventLog.LogError(this, System.DateTime.Now + " Error when creating new user:" + e.Message);
                EventLog.LogError(this, "<Errors>");
                foreach (SqlError sqlError in e.Errors)
                {
                    EventLog.LogError(this, sqlError.Message);
                }
                EventLog.LogError(this, "</Errors>");
                strErrors += " Error when creating new user:" + e.Message + "\r\n";
            }
            catch (Exception exc)
            {
                EventLog.LogError(this, System.DateTime.Now + " Error when creating new user:" + exc.Message);
                strErrors += " Error when creating new user:" + exc.Message + "\r\n";
            }
            try
            {
                EventLog.LogInfo(this, System.DateTime.Now + " Linking Strumis_user to database...");
                if (!ExecuteCommand("sp_change_users_login 'Update_One' , 'Strumis_user' , 'Strumis_user'", ref errorObject)) throw (Exception)errorObject;
            }
            catch (SqlException e)
            {
                EventLog.LogError(this, System.DateTime.Now + " Error when linking Strumis_user user:" + e.Message);
                EventLog.LogError(this, "<Errors>");
                foreach (SqlError sqlError in e.Errors)
                {
                    EventLog.LogError(this, sqlError.Message);
                }
                EventLog.LogError(this, "</Errors>");
            }
            catch (Exception exc)
            {
                EventLog.LogError(this, System.DateTime.Now + " Error when linking Strumis_user user:" + exc.Message);
            }
            try
            {
                EventLog.LogInfo(this, System.DateTime.Now + " Adding new User to master...");
                if (!ExecuteCommand("sp_adduser 'strumis_user' , 'strumis_user' , 'public'", "master", ref errorObject)) throw (Exception)errorObject;
            }
            catch (Exception exc)
            {
                EventLog.LogError(this, System.DateTime.Now + " Error when creating new user:" + exc.Message);
                strErrors += " Error when creating new user:" + exc.Message + "\r\n";
            }
            try
            {
                EventLog.LogInfo(this, System.DateTime.Now + " Adding new User to model...");
                if (!ExecuteCommand("sp_adduser 'strumis_user' , 'strumis_user' , 'public'", "model", ref errorObject)) throw (Exception)errorObject;
            }
            catch (Exception exc)
            {
                EventLog.LogError(this, System.DateTime.Now + " Error when creating new user:" + exc.Message);
                strErrors += " Error when creating new user:" + exc.Message + "\r\n";
            }
            try
            {
                EventLog.LogInfo(this, System.DateTime.Now + " Adding new User to tempdb...");
                if (!ExecuteCommand("sp_adduser 'strumis_user' , 'strumis_user' , 'dbo'", "tempdb", ref errorObject)) throw (Exception)errorObject;
            }
            catch (Exception exc)
            {
                EventLog.LogError(this, System.DateTime.Now + " Error when creating new user:" + exc.Message);
                strErrors += " Error when creating new user:" + exc.Message + "\r\n";
            }
            try
            {
                EventLog.LogInfo(this, System.DateTime.Now + " Granting User permissions to xp_dongle..");
                ExecuteCommand("grant execute on xp_dongle to strumis_user", "master", ref errorObject);
            }
            catch (Exception exc)
            {
                EventLog.LogError(this, System.DateTime.Now + " Error when granting permissions:" + exc.Message);
                strErrors += " Error when granting permissions:" + exc.Message + "\r\n";
            }
            try
            {
                EventLog.LogInfo(this, System.DateTime.Now + " Granting User permissions to xp_dongle..");
                ExecuteCommand("USE master grant select on dbo.reginfo to public", ref errorObject);
            }
            catch (Exception exc)
            {
                EventLog.LogError(this, System.DateTime.Now + " Error when granting permissions:" + exc.Message);
                strErrors += " Error when granting permissions:" + exc.Message + "\r\n";
            }
            try
            {
                //Grant permissions on the [tempdb] sessions table:
                if (!ExecuteCommand("USE [tempdb] GRANT SELECT , UPDATE , DELETE , INSERT ON tempdb.[dbo].[StruMIS_Sessions] to public", ref errorObject)) throw (Exception)errorObject;
            }
            catch (Exception exc)
            {
                EventLog.LogError(this, "Grant failed on [tempdb] session table with " + exc.Message);
                strErrors += "Grant failed on [tempdb] sessions table\r\n";
            }
            try
            {
                //Grant permissions on [model].[StruMIS_Sessions]:
                if (!ExecuteCommand("USE [model] GRANT SELECT , UPDATE , DELETE , INSERT ON model.[dbo].[StruMIS_Sessions] to public", ref errorObject)) throw (Exception)errorObject;
            }
            catch (Exception exc)
            {
                EventLog.LogError(this, "Grant failed on [model] sessions table with " + exc.Message);
                strErrors += "Grant failed on [model] sessions table\r\n";
            }
            return strErrors;
        }
        
        /// <summary>
        /// Simple method to backup a SQL Database
        /// </summary>
        /// <param name="databaseName"></param>
        /// <param name="backupPath"></param>
        /// <param name="errorObject"></param>
        /// <returns></returns>
        public Boolean BackupDB(String databaseName, String backupPath, ref Object errorObject)
        {
            try
            {
                if ( databaseName == String.Empty )
                {
                    SQL sqlGetDBName = new SQL( mContext, CommandType.Text, "select db_name()" );
				    DataTable resultTable = sqlGetDBName.Execute( SQL.ResultType.DataTable ) as DataTable;
				    if( (resultTable != null) && (resultTable.Rows.Count>0) )
				    {
					    databaseName = (String)(resultTable.Rows[0][0]);
				    }
                }
                if ( databaseName != String.Empty )
                {
                    String strSql = "BACKUP DATABASE [" + EscapeIdentifier( databaseName ) + "] TO DISK = '" + EscapeLiteral( backupPath ) + "' WITH INIT";
                    SQL sqlBackup = new SQL( mContext, CommandType.Text, strSql );
				    sqlBackup.Execute( SQL.ResultType.Scalar );
                    return true;
                }
            }
            catch (Exception e)
            {
                errorObject = e;
                return false;
            }
            return false;
        }

        /// <summary>
        /// ability to restore a db with backup
        /// </summary>
        /// <param name="database"></param>
        /// <param name="backupFile"></param>
        /// <param name="restoredirectory"></param>
        /// <param name="errorObject"></param>
        /// <returns></returns>
        public bool RestoreDatabase(String database, String backupFile, String restoredirectory, ref Object errorObject)
        {
            List<RestoreDestination> restorefiles = new List<RestoreDestination>();
            DataTable backupLocations = GetBackupInfo( backupFile, ref errorObject );
            if ( backupLocations.Rows.Count < 1 )
            {
                //Unable to work out any data
                return false;
            }
            if ( string.IsNullOrEmpty(restoredirectory) )
            {
                //Need to work out a directory to put this in:
                string strDataFilePath = string.Empty;
                foreach( DataRow row in backupLocations.Rows )
                {
                    if ( (string)row[TypeColumn] == DataTypeValue )
                    {
                        strDataFilePath = (string)row[PhysicalNameColumn];
                        //Found our data path:
                        int iSeperatorCount = strDataFilePath.LastIndexOf( System.IO.Path.DirectorySeparatorChar );
                        if ( iSeperatorCount <= 0 )
                        {
                            restoredirectory = DefaultDataPath;
                        }
                        else
                        {
                            restoredirectory = strDataFilePath.Substring( 0, ( iSeperatorCount + 1 ) );
                        }
                        break;
                    }
                }
            }
            //Check if our restore directory exists:
            Boolean exists = System.IO.Directory.Exists( restoredirectory );
            if ( !exists )
            {
                throw new Exception( "Unable to find restore directory" );
            }

            try
            {
                //Do we have a database name or should we use the one from the context
                if ( database == String.Empty )
                {
                    SQL sqlGetDBName = new SQL(mContext, CommandType.Text, "select db_name()");
                    DataTable resultTable = sqlGetDBName.Execute(SQL.ResultType.DataTable) as DataTable;
                    if (resultTable != null)
                    {
                        database = (String)(resultTable.Rows[0][0]);
                    }
                }

                if (database != String.Empty)
                {
                    foreach( DataRow row in backupLocations.Rows )
                    {
                        if ( (string)row[TypeColumn] == DataTypeValue )
                        {
                            //Datafile:
                            restorefiles.Add( new RestoreDestination( (string)row[LogicalNameColumn], RestoreDestination.RestoreFiletype.Data, Path.Combine( restoredirectory, database + DatabaseDataFile ) ) );
                        }
                        else if ( (string)row[TypeColumn] == LogTypeValue )
                        {
                            //Log file:
                            restorefiles.Add( new RestoreDestination( (string)row[LogicalNameColumn], RestoreDestination.RestoreFiletype.Log, Path.Combine( restoredirectory, database + DatabaseLogFile ) ) );
                        }
                        else if ( (string)row[TypeColumn] == ShareTypeValue )
                        {
                            //Share file:
                            restorefiles.Add( new RestoreDestination( (string)row[LogicalNameColumn], RestoreDestination.RestoreFiletype.Share, Path.Combine( restoredirectory, database + DatabaseShareFile ) ) );
                        }
                    }
                    return RestoreDatabase(database, backupFile, restorefiles, ref errorObject);
                }
            }
            catch (Exception exc)
            {
                errorObject = exc;
                return false;
            }
            return false;
        }

        /// <summary>
        /// Ability to restore a database from a backup file
        /// </summary>
        /// <param name="database"></param>
        /// <param name="backupFile"></param>
        /// <param name="restorefiles"></param>
        /// <param name="errorObject"></param>
        /// <returns></returns>
        public Boolean RestoreDatabase(String database, String backupFile, IList<RestoreDestination> restorefiles, ref Object errorObject)
        {
            if (mContext != null)
            {
                //Set up the query:
                backupFile = backupFile.Replace( @"'", @"''" );

                String sqlCommand = "USE MASTER RESTORE DATABASE [" + EscapeIdentifier( database ) + "] FROM DISK = '" + backupFile + "' WITH ";
                foreach (RestoreDestination restoreFiles in restorefiles)
                {
                    sqlCommand = sqlCommand + @" MOVE '" + EscapeLiteral( restoreFiles.LogicalName ) + "'";
                    sqlCommand = sqlCommand + @" TO '" + EscapeLiteral( restoreFiles.DestinationPath ) + "',\r";
                }
                sqlCommand = sqlCommand + " REPLACE";

                try
                {
                    SQL doRestore = new SQL( mContext, CommandType.Text, sqlCommand );
				    doRestore.Execute( SQL.ResultType.Scalar );
                    return true;
                }
                catch (Exception e)
                {
                    errorObject = e;
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Get a list of the database file types and logical files.
        /// </summary>
        /// <param name="backupfile"></param>
        /// <param name="errorObject"></param>
        /// <returns></returns>
        public DataTable GetBackupInfo(String backupfile, ref Object errorObject)
        {
            if (mContext != null)
            {
                try
                {
                    backupfile = backupfile.Replace(@"'", @"''");
                    String commandString = @"RESTORE FILELISTONLY FROM DISK = '" + backupfile + "'";
                    SQL getDBFiles = new SQL( mContext, CommandType.Text, commandString );
                    DataSet resultTable = getDBFiles.Execute( SQL.ResultType.DataSet ) as DataSet;
                    if ( resultTable != null )
                    {
                        if ( resultTable.Tables.Count > 0 )
                        {
                            return resultTable.Tables[0];
                        }
                    }
                }
                catch (Exception e)
                {
                    errorObject = e;
                }
            }
            return new DataTable();
        }

        /// <summary>
        /// Ability to get the files of a particular database
        /// </summary>
        /// <param name="database"></param>
        /// <param name="errorObject"></param>
        /// <returns></returns>
        public DataTable GetDBFiles(String database, ref Object errorObject)
        {
            if (mContext != null)
            {
                try
                {
                    SQL sqlGetDBFiles = new SQL(mContext, CommandType.Text, "use [" + EscapeIdentifier(database) + "] select * from sysfiles");
                    DataSet resultTable = sqlGetDBFiles.Execute(SQL.ResultType.DataSet) as DataSet;
                    if (resultTable != null)
                    {
                        if (resultTable.Tables.Count > 0)
                        {
                            return resultTable.Tables[0];
                        }
                    }
                }
                catch (Exception e)
                {
                    errorObject = e;
                    return new DataTable();
                }
            }
            return new DataTable();
        }

        /// <summary>
        /// synopsis: boolean Function checks if a database exists on the system
        /// param DatabaseName: String: name of the database to check
        /// return boolean: True if the database exists
        /// </summary>
        public bool DoesDatabaseExist(String DatabaseName)
        {
            //Wrap this call here as if the database doesn't exist teh query throws an exception which we need to catch to know that the database doesn't exist!
            //Having said that throwing the exception back up the chain causes issues in the activation wizard
            try
            {
                String strSql = "USE MASTER SELECT * FROM SYSDATABASES WHERE NAME = '" + EscapeLiteral(DatabaseName) + "'";
                using (SQL sqlDatabaseExist = new SQL(mContext, CommandType.Text, strSql))
                {
                    DataSet resultTable = sqlDatabaseExist.Execute(SQL.ResultType.DataSet) as DataSet;

                    if ((resultTable != null))
                    {
                        if (resultTable.Tables[0].Rows.Count == 1)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                EventLog.LogError(this, "Failed whilst checking for database " + DatabaseName + "\n with " + ex.Message);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Ability to drop a database from the DB server
        /// </summary>
        /// <param name="databaseName"></param>
        /// <returns></returns>
        public Boolean DropDatabase(String databaseName)
        {
            Object outMessage = null;
            EventLog.LogInfo(this, "Attempting to drop database " + databaseName);
            String sql = "USE MASTER DROP DATABASE [" + EscapeIdentifier(databaseName) + "]";
            if (ExecuteCommand(sql, ref outMessage))
            {
                return true;
            }
            else
            {
                EventLog.LogError(this, "Failed to drop database " + databaseName + "\n with " + outMessage.ToString());
                return false;
            }
        }

        /// <summary>
        /// Ability to set the collation of a database
        /// </summary>
        /// <param name="databaseName"></param>
        /// <returns></returns>
        public Boolean ChangeCollation(String databaseName, String collationCommand)
        {
            Object outMessage = null;
            EventLog.LogInfo(this, "Attempting to change collation on database " + databaseName);
            String sql = "USE [" + EscapeIdentifier(databaseName) + "]  exec sp_recompile '" + EscapeLiteral(collationCommand.Replace("EXEC ", "")) + "'";
            sql = sql + @" " + collationCommand;
            if (ExecuteCommand(sql, ref outMessage))
            {
                return true;
            }
            else
            {
                EventLog.LogError(this, "Failed to change collation on database " + databaseName + "\n with " + outMessage.ToString());
                return false;
            }
        }

        /// <summary>
        /// Ability to set a database into single user mode
        /// </summary>
        /// <param name="databaseName"></param>
        /// <returns></returns>
        public Boolean SetSingleUserMode(String databaseName, Boolean bSingleUser)
        {
            Object outMessage = null;
            if (bSingleUser)
            {
                EventLog.LogInfo(this, "Attempting to set single user mode on database " + databaseName);
                if (ExecuteCommand("USE master alter database [" + EscapeIdentifier(databaseName) + "] set SINGLE_USER WITH ROLLBACK IMMEDIATE", ref outMessage))
                {
                    return true;
                }
            }
            else
            {
                EventLog.LogInfo(this, "Attempting to set multi user mode on database " + databaseName);
                if (ExecuteCommand("USE master alter database [" + EscapeIdentifier(databaseName) + "] set MULTI_USER", ref outMessage))
                {
                    return true;
                }
            }
            EventLog.LogError(this, "Failed to set single/multi user mode on database " + databaseName + "\n with " + outMessage.ToString());
            return false;
        }

        /// <summary>
        /// Execute this snippet of SQL statement
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="errorObject"></param>
        /// <returns></returns>
        public Boolean ExecuteCommand(String sql, ref Object errorObject)
        {
            try
            {
                using( SQL command = new SQL( mContext, CommandType.Text, sql ) )
                {
                    if ( command.Execute( SQL.ResultType.NonQuery ) != null )
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                errorObject = e;
            }
            return false;
        }

        /// <summary>
        /// Execute this SQL Command, working out a connection string for the database specified
        /// </summary>
        /// <param name="strSql"></param>
        /// <param name="overrideDatabase"></param>
        /// <param name="errorObject"></param>
        /// <returns></returns>
        public Boolean ExecuteCommand(String strSql, String overrideDatabase, ref Object errorObject)
        {
            try
            {
                RegexOptions options = RegexOptions.IgnoreCase;
                Regex findDatabase = new Regex(@"(?<=Initial Catalog=)[^;]*(?=;?)", options);
                String strConnect = findDatabase.Replace(mContext.ConnectionString, overrideDatabase);
                ConnectionContext context = (ConnectionContext)mContext.Clone();
                context.ConnectionString = strConnect;

                using( SQL command = new SQL( context, CommandType.Text, strSql ) )
                {
                    if ( command.Execute( SQL.ResultType.NonQuery ) != null )
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                errorObject = e;
            }
            return false;
        }
        
        /// <summary>
        /// Ability to create the model database objects
        /// </summary>
        /// <returns></returns>
        public Boolean CreateModelDBObjects(ref Object errorObject)
        {
            Boolean isSuccess = false;
            //Create the model sessions table:
            String modelSql = "USE [model] CREATE TABLE [dbo].[StruMIS_Sessions]([SessionID] [nvarchar](200) NULL, [UserID] [int] NULL, [UserName] [nvarchar](100) NULL, [LID] [nvarchar](400) NULL, [DIB] [int] NULL, [Dte] [datetime] NULL, [CID] [nvarchar](100) NULL ) ";
            try
            {
                SQL getDBFiles = new SQL( mContext, CommandType.Text, modelSql );
                if ( getDBFiles.Execute( SQL.ResultType.NonQuery ) != null )
                {
                    //Create the tempdb sessions table:
                    modelSql = " CREATE TABLE tempdb.[dbo].[StruMIS_Sessions]([SessionID] [nvarchar](200) NULL, [UserID] [int] NULL, [UserName] [nvarchar](100) NULL, [LID] [nvarchar](400) NULL, [DIB] [int] NULL, [Dte] [datetime] NULL, [CID] [nvarchar](100) NULL ) ";
                    getDBFiles = new SQL( mContext, CommandType.Text, modelSql );
                    if ( getDBFiles.Execute( SQL.ResultType.NonQuery ) != null )
                    {
                        isSuccess = true;
                    }
                }
            }
            catch( Exception exc )
            {
                errorObject = exc;
            }
            String masterSql = "if not exists (select * from master.dbo.sysobjects where name = 'RegInfo' and Xtype = 'U') CREATE TABLE master.[dbo].[RegInfo](Value [nvarchar](50) NOT NULL,[Data] [nvarchar](500) NULL,CONSTRAINT [PK_RegInfo] PRIMARY KEY CLUSTERED ( Value) )";
            try
            {
                //Create the master dongle database object:
                SQL getDBFiles = new SQL( mContext, CommandType.Text, masterSql);
                if ( getDBFiles.Execute( SQL.ResultType.NonQuery ) != null )
                {
                    //Created the master object
                }
            }
            catch ( Exception exc )
            {
                isSuccess = false;
                errorObject = exc;
                throw new Exception("Could not create master database object:reginfo\r\n");
            }
            return isSuccess;
        }

        /// <summary>
        /// Turn on the CLR
        /// </summary>
        /// <returns></returns>
        public Boolean TurnOnCLR()
        {
            EventLog.LogInfo(this, "Attempting to turn on the CLR");
            try
            {
                Object Result = null;
                if (ExecuteCommand("EXEC sp_configure 'clr enabled' ,'1'", ref Result))
                {
                    if (ExecuteCommand("reconfigure", ref Result))
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Ability to find the SQL Tools folder path
        /// </summary>
        /// <returns></returns>
        public static String FindSQLToolsFolder()
        {
            String installDirectory = string.Empty;
            //Check for SQLToolsFolder existence because there can be a difference reg entry for this:
            String strSQLToolsDirKey = System.IO.Path.Combine( System.IO.Path.Combine( StruCadRegistry.SQLRootRegistryKey, Version.SQLInstallationRegistryVersion ), StruCadRegistry.SQLToolsRegistryKey );
            if ( RegistryAccess.LocalKeyExists( strSQLToolsDirKey ) )
            {
                if ( RegistryAccess.GetLocalMachineValueLog<String>( strSQLToolsDirKey, StruCadRegistryValueKey.SQLInstallPathValueKey, out installDirectory ) )
                {
                    if ( !string.IsNullOrEmpty( installDirectory ) )
                    {
                        return System.IO.Path.Combine( installDirectory, Directories.SQLBinnDirectory );
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Escape a name for use inside square brackets
        /// </summary>
        private static String EscapeIdentifier( String name )
        {
            return ( name == null ) ? null : name.Replace( "]", "]]" );
        }

        /// <summary>
        /// Escape a value for use inside single quotes
        /// </summary>
        private static String EscapeLiteral( String value )
        {
            return ( value == null ) ? null : value.Replace( "'", "''" );
        }

        private static readonly string TypeColumn = "Type";
        private static readonly string LogicalNameColumn = "LogicalName";
        private static readonly string PhysicalNameColumn = "PhysicalName";
        private static readonly string DataTypeValue = "D";
        private static readonly string LogTypeValue = "L";
        private static readonly string ShareTypeValue = "S";
        private static readonly string DefaultDataPath = "C:\\";
        private static readonly string DatabaseDataFile = "_data.mdf";
        private static readonly string DatabaseLogFile = "_log.ldf";
        private static readonly string DatabaseShareFile = "_share.share";
    }

	#endregion
}
