using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Xml;

namespace TALLENEX.Shared.DatabaseAccess
{
    /// <summary>
    /// Command builder over System.Data.SqlClient: one command, its parameters, and the Execute
    /// forms that give a result of the kind asked for. Built from a ConnectionContext it owns its
    /// own Connection; built on an existing Connection it leaves that connection to its owner.
    /// </summary>
    public class SQL : IDisposable
    {
        /// <summary>
        /// Kinds of result that Execute can give
        /// </summary>
        public enum ResultType
        {
            DataTable,
            DataSet,
            Scalar,
            NonQuery
        }

        #region Constructors
        /// <summary>
        /// Constructor on the database of a connection context
        /// </summary>
        /// <param name="context">Connection string and timeouts to use</param>
        /// <param name="type">Text or stored procedure</param>
        /// <param name="commandText">SQL text or procedure name</param>
        public SQL( ConnectionContext context, CommandType type, String commandText )
            : this( new Connection( context.ConnectionString, context.ConnectionTimeout ), type, commandText, context.CommandTimeout )
        {
            mOwnsConnection = true;
        }

        /// <summary>
        /// Constructor on a connection that its caller opens and disposes
        /// </summary>
        internal SQL( Connection connection, CommandType type, String commandText, Int32 commandTimeout )
        {
            mConnection = connection;
            mCommand = new SqlCommand( commandText, connection.SqlConnection );
            mCommand.CommandType = type;
            mCommand.CommandTimeout = commandTimeout;
        }
        #endregion

        #region Parameters
        public void Add( SqlParameter parameter )
        {
            mCommand.Parameters.Add( parameter );
        }

        public void Add( String name, Boolean value )
        {
            Add( name, SqlDbType.Bit, value );
        }

        public void Add( String name, DateTime value )
        {
            Add( name, SqlDbType.DateTime, value );
        }

        public void Add( String name, Guid value )
        {
            Add( name, SqlDbType.UniqueIdentifier, value );
        }

        public void Add( String name, Int32 value )
        {
            Add( name, SqlDbType.Int, value );
        }

        public void Add( String name, Double value )
        {
            Add( name, SqlDbType.Float, value );
        }

        /// <summary>
        /// Adds a unicode string parameter; null is sent as DBNull
        /// </summary>
        public void Add( String name, String value )
        {
            Add( name, SqlDbType.NVarChar, value );
        }

        /// <summary>
        /// Adds a non-unicode string parameter; null is sent as DBNull
        /// </summary>
        public void AddVarchar( String name, String value )
        {
            Add( name, SqlDbType.VarChar, value );
        }

        /// <summary>
        /// Adds a binary parameter that is read from the stream as the command runs
        /// </summary>
        public void Add( String name, Stream stream )
        {
            Add( name, SqlDbType.VarBinary, stream ).Size = -1;
        }

        public void Add( String name, Byte[] buffer )
        {
            Add( name, SqlDbType.VarBinary, buffer ).Size = -1;
        }

        private SqlParameter Add( String name, SqlDbType type, Object value )
        {
            SqlParameter parameter = new SqlParameter( name, type );
            parameter.Value = ( value == null ) ? DBNull.Value : value;
            mCommand.Parameters.Add( parameter );
            return parameter;
        }
        #endregion

        #region Execute
        /// <summary>
        /// Runs the command. A failure throws; a run that completes gives a non-null result, so
        /// callers test the result against null to learn that it ran.
        /// </summary>
        /// <returns>DataTable, DataSet, the first value (DBNull when there is none) or the row count</returns>
        public Object Execute( ResultType resultType )
        {
            return Run( delegate
            {
                switch ( resultType )
                {
                    case ResultType.DataTable:
                        DataTable table = new DataTable();
                        new SqlDataAdapter( mCommand ).Fill( table );
                        return table;
                    case ResultType.DataSet:
                        DataSet dataSet = new DataSet();
                        new SqlDataAdapter( mCommand ).Fill( dataSet );
                        return dataSet;
                    case ResultType.Scalar:
                        // A procedure that only sets output parameters gives no value.
                        return mCommand.ExecuteScalar() ?? DBNull.Value;
                    default:
                        return mCommand.ExecuteNonQuery();
                }
            } );
        }

        /// <summary>
        /// Writes the XML that the command gives (FOR XML) into the stream, making a memory stream
        /// when none is given
        /// </summary>
        public Boolean Execute( ref Stream outputStream )
        {
            Stream output = outputStream ?? new MemoryStream();
            Run( delegate
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.ConformanceLevel = ConformanceLevel.Fragment;
                settings.CloseOutput = false;
                using ( XmlReader reader = mCommand.ExecuteXmlReader() )
                using ( XmlWriter writer = XmlWriter.Create( output, settings ) )
                {
                    writer.WriteNode( reader, true );
                }
                return null;
            } );
            outputStream = output;
            return true;
        }

        /// <summary>
        /// Gives the binary value of the first column of the first row
        /// </summary>
        public Byte[] Execute()
        {
            return Run( delegate { return mCommand.ExecuteScalar(); } ) as Byte[];
        }

        /// <summary>
        /// Opens the connection for the call when it is closed, and closes it again after
        /// </summary>
        private Object Run( Func<Object> action )
        {
            SqlConnection connection = mConnection.SqlConnection;
            bool open = ( connection.State == ConnectionState.Closed );
            if ( open )
            {
                connection.Open();
            }
            try
            {
                return action();
            }
            finally
            {
                if ( open )
                {
                    connection.Close();
                }
            }
        }
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            mCommand.Dispose();
            if ( mOwnsConnection )
            {
                mConnection.Dispose();
            }
        }
        #endregion

        #region Private, Protected
        /// <summary>
        /// The command being built; internal so that tests can read what was built
        /// </summary>
        internal readonly SqlCommand mCommand;
        private readonly Connection mConnection;
        private readonly bool mOwnsConnection = false;
        #endregion
    }
}
