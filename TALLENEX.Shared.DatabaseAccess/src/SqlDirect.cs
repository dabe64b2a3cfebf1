using System;
using System.Data;

using TALLENEX.Shared.Utility;

namespace TALLENEX.Shared.DatabaseAccess
{
    /// <summary>
    /// Database Access Utility
    /// </summary>
    public class SqlDirect : IDisposable
    {

        /// <summary>
        /// Private, so every instance is built with a command and a connection string.
        /// </summary>
        private SqlDirect() : this( string.Empty, string.Empty )
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="commandString"></param>
        /// <param name="connectionString"></param>
        public SqlDirect( String commandString, String connectionString ) : this( commandString, connectionString, CommandType.StoredProcedure, Connection.DefaultCommandTimeout )
        {
        }

        /// <summary>
        /// The command type defaults to StoredProcedure, so commandString is a procedure name
        /// unless the four-argument constructor is used.
        /// </summary>
        public SqlDirect( String commandString, String connectionString, Int32 commandTimeout ) : this( commandString, connectionString, CommandType.StoredProcedure, commandTimeout )
        {
        }

        /// <summary>
        /// Private storage of connection
        /// </summary>
        private Connection mConnection = null;

        /// <summary>
        /// Private storage of command builder
        /// </summary>
        private SQL mCommand = null;

        /// <summary>
        /// Each instance owns its own Connection, created here and disposed by the first Execute. A
        /// second Execute finds no connection and fails, so an instance is single-use.
        /// </summary>
        public SqlDirect( String commandString, String connectionString, CommandType type, Int32 commandTimeout )
        {
            mConnection = new Connection( connectionString );
            mCommand = new SQL( mConnection, type, commandString, commandTimeout );
        }

        /// <summary>
        /// Ability to add parameter
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void Add( String name, Boolean value )
        {
            // The null checks make every Add a silent no-op instead of an exception.
            if ( mCommand != null )
            {
                mCommand.Add( name, value );
            }
        }

        /// <summary>
        /// Ability to add parameter
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void Add( String name, DateTime value )
        {
            if ( mCommand != null )
            {
                mCommand.Add( name, value );
            }
        }

        /// <summary>
        /// Ability to add parameter
        /// </summary>
        /// <param name="name"></param>
        /// <param name="guid"></param>
        public void Add( String name, Guid guid )
        {
            if ( mCommand != null )
            {
                mCommand.Add( name, guid );
            }
        }

        /// <summary>
        /// Ability to add parameter
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void Add( String name, Int32 value )
        {
            if ( mCommand != null )
            {
                mCommand.Add( name, value );
            }
        }

        /// <summary>
        /// Ability to add parameter
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void Add( String name, Double value )
        {
            if ( mCommand != null )
            {
                mCommand.Add( name, value );
            }
        }

        public void Add( String name, String value )
        {
            if ( mCommand != null )
            {
                mCommand.Add( name, value );
            }
        }

        public void AddVarchar( String name, String value )
        {
            if ( mCommand != null )
            {
                mCommand.AddVarchar( name, value );
            }
        }

        /// <summary>
        /// Ability to add a stream as a parameter
        /// </summary>
        /// <param name="name"></param>
        /// <param name="stream"></param>
        public void Add( String name, System.IO.Stream stream )
        {
            if ( mCommand != null )
            {
                mCommand.Add( name, stream );
            }
        }

        /// <summary>
        /// Ability to add a buffer as a parameter
        /// </summary>
        /// <param name="name"></param>
        /// <param name="buffer"></param>
        public void Add( String name, Byte[] buffer )
        {
            if ( mCommand != null )
            {
                mCommand.Add( name, buffer );
            }
        }

        /// <summary>
        /// Execute the command
        /// </summary>
        public Object Execute( SQL.ResultType resultType, ref Object errorObject )
        {
            try
            {
                try
                {
                    // The connection is opened here, not in the constructor, and the finally
                    // disposes it whatever the outcome.
                    if ( ( mCommand != null ) && ( mConnection != null ) )
                    {
                        mConnection.SqlConnection.Open();
                        return mCommand.Execute( resultType );
                    }
                    else
                    {
                        // This overload reports failure as a text message, and the catch below
                        // keeps only exc.Message. The stream and byte overloads store the
                        // exception itself.
                        errorObject = "Unable to execute as no command or connection are setup";
                    }
                }
                catch ( Exception exc )
                {
                    EventLog.LogError( this, "Unable to execute command with " + exc.Message );
                    errorObject = exc.Message;
                }
            }
            finally
            {
                if ( mConnection != null )
                {
                    mConnection.Dispose();
                    mConnection = null;
                }
            }
            return null;
        }

        /// <summary>
        /// Ability to populate a stream with data when in XML 
        /// </summary>
        /// <param name="outputStream"></param>
        /// <param name="errorObject"></param>
        /// <returns></returns>
        public Boolean Execute( ref System.IO.Stream outputStream, ref Object errorObject )
        {
            try
            {
                try
                {
                    if ( ( mCommand != null ) && ( mConnection != null ) )
                    {
                        mConnection.SqlConnection.Open();
                        return mCommand.Execute( ref outputStream );
                    }
                    else
                    {
                        errorObject = "Unable to execute as no command or connection are setup";
                    }
                }
                catch( Exception exc )
                {
                    EventLog.LogError( this, "Unable to execute command with " + exc.Message );
                    errorObject = exc;
                }
            }
            finally
            {
                if ( mConnection != null )
                {
                    mConnection.Dispose();
                    mConnection = null;
                }
            }
            return false;
        }

        /// <summary>
        /// Ability to populate a binary array with the result of the sql rather than a datatable or a stream!
        /// </summary>
        /// <param name="errorObject"></param>
        /// <returns></returns>
        public Byte[] Execute( ref Object errorObject )
        {
            try
            {
                try
                {
                    // Unlike the other overloads, a missing command or connection leaves
                    // errorObject unchanged. A null return with no error can mean an earlier
                    // Execute already used the instance.
                    if ( ( mCommand != null ) && ( mConnection != null ) )
                    {
                        mConnection.SqlConnection.Open();
                        return mCommand.Execute();
                    }
                }
                catch ( Exception exc )
                {
                    EventLog.LogError( this, "Unable to execute command with " + exc.Message );
                    errorObject = exc;
                }
            }
            finally
            {
                if ( mConnection != null )
                {
                    mConnection.Dispose();
                    mConnection = null;
                }
            }
            return null;
        }

        /// <summary>
        /// Dispose the execute buit db connection
        /// </summary>
        public void Dispose()
        {
            // Calling this after an Execute, or more than once, does nothing because the field is
            // already null.
            if ( mConnection != null )
            {
                mConnection.Dispose();
                mConnection = null;
            }
        }
    }
}
