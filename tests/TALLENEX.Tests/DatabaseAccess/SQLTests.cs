/*
 * Checks the SQL command wrapper and DatabaseUtils against ConnectionContext objects built from
 * fixed SQL-authenticated connection strings. The first two tests read back what the SQL
 * constructor and its Add overloads put on the underlying SqlCommand: text, type, timeout,
 * connection, and one typed parameter per value. The third test points DatabaseUtils at port 1 on
 * the local host and expects a failure to be reported. Context() gives each test a fresh context,
 * so the tests share no state.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using TALLENEX.Shared.DatabaseAccess;
using Xunit;

namespace TALLENEX.Tests.DatabaseAccess
{
    public class SQLTests
    {
        /// <summary>
        /// The 45 given here is read back below as the command timeout; the connection string
        /// itself names no Connect Timeout.
        /// </summary>
        private static ConnectionContext Context()
        {
            return new ConnectionContext(ConnectionContext.ConnectType.SQLAuthenticatedConnection,
                "Server=dbhost;Database=model1;User ID=u;Password=p", 45);
        }

        [Fact]
        public void CommandTakesTextTypeTimeoutAndConnectionFromContext()
        {
            using (SQL sql = new SQL(Context(), CommandType.StoredProcedure, "p_Support_FileList"))
            {
                Assert.Equal("p_Support_FileList", sql.mCommand.CommandText);
                Assert.Equal(CommandType.StoredProcedure, sql.mCommand.CommandType);
                // The command timeout comes from the context's third argument, not from anything
                // in the connection string.
                Assert.Equal(45, sql.mCommand.CommandTimeout);
                // The connection string is parsed back so the test compares its parts rather than
                // the exact text; Server is read back as DataSource and Database as
                // InitialCatalog.
                SqlConnectionStringBuilder built = new SqlConnectionStringBuilder(sql.mCommand.Connection.ConnectionString);
                Assert.Equal("dbhost", built.DataSource);
                Assert.Equal("model1", built.InitialCatalog);
                // The string passed in names no Connect Timeout, so this 30 is added by the
                // context or the wrapper, not by the caller.
                Assert.Equal(30, built.ConnectTimeout);
            }
        }

        [Fact]
        public void ParametersCarryTheirTypesAndValues()
        {
            Guid guid = Guid.NewGuid();
            DateTime when = new DateTime(2014, 3, 1, 12, 0, 0);
            byte[] buffer = { 1, 2, 3 };
            Stream stream = new MemoryStream(buffer);
            SqlParameter output = new SqlParameter("@directoryExists", SqlDbType.Bit) { Direction = ParameterDirection.Output };
            using (SQL sql = new SQL(Context(), CommandType.Text, "select 1"))
            {
                sql.Add("@flag", true);
                sql.Add("@when", when);
                sql.Add("@id", guid);
                sql.Add("@count", 7);
                sql.Add("@length", 2.5);
                sql.Add("@name", "Beam ÄB");
                // The cast picks the string overload for a null; the test expects DBNull.Value to
                // be stored, since SqlClient needs DBNull rather than null to send SQL NULL.
                sql.Add("@none", (string)null);
                // A plain string Add is expected to give NVarChar, so AddVarchar is the way to get
                // VarChar.
                sql.AddVarchar("@code", "B1");
                sql.Add("@data", buffer);
                // A Stream is expected as VarBinary with the stream object itself as the value,
                // which Assert.Same checks below.
                sql.Add("@stream", stream);
                // A ready-made SqlParameter is expected to be added as that very object, so its
                // Output direction stays as set.
                sql.Add(output);

                SqlParameterCollection p = sql.mCommand.Parameters;
                // Eleven is one parameter per Add call above, the prebuilt output parameter
                // included.
                Assert.Equal(11, p.Count);
                Assert.Equal(SqlDbType.Bit, p["@flag"].SqlDbType); Assert.Equal(true, p["@flag"].Value);
                Assert.Equal(SqlDbType.DateTime, p["@when"].SqlDbType); Assert.Equal(when, p["@when"].Value);
                Assert.Equal(SqlDbType.UniqueIdentifier, p["@id"].SqlDbType); Assert.Equal(guid, p["@id"].Value);
                Assert.Equal(SqlDbType.Int, p["@count"].SqlDbType); Assert.Equal(7, p["@count"].Value);
                Assert.Equal(SqlDbType.Float, p["@length"].SqlDbType); Assert.Equal(2.5, p["@length"].Value);
                Assert.Equal(SqlDbType.NVarChar, p["@name"].SqlDbType); Assert.Equal("Beam ÄB", p["@name"].Value);
                // Only the value is checked for the null string; the test sets no expectation for
                // its type.
                Assert.Equal(DBNull.Value, p["@none"].Value);
                Assert.Equal(SqlDbType.VarChar, p["@code"].SqlDbType); Assert.Equal("B1", p["@code"].Value);
                // Same rather than Equal: the value must be the caller's array instance, not an
                // equal copy.
                Assert.Equal(SqlDbType.VarBinary, p["@data"].SqlDbType); Assert.Same(buffer, p["@data"].Value);
                Assert.Equal(SqlDbType.VarBinary, p["@stream"].SqlDbType); Assert.Same(stream, p["@stream"].Value);
                Assert.Same(output, p["@directoryExists"]);
            }
        }

        [Fact]
        public void SetupStatementsThatFailAreReported()
        {
            ConnectionContext closed = new ConnectionContext(ConnectionContext.ConnectType.SQLAuthenticatedConnection,
                "Server=127.0.0.1,1;Initial Catalog=model1;User ID=u;Password=p;Connect Timeout=1", 45);
            object error = null;
            // The test takes any non-empty return as the failure report; the error argument is
            // passed by ref but its value is not checked.
            Assert.NotEqual(string.Empty, new DatabaseUtils(closed).CreateStruMISUSers(ref error));
        }
    }
}
