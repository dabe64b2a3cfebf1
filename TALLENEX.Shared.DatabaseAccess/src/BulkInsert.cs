using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;

namespace TALLENEX.Shared.DatabaseAccess
{
    /// <summary>
    /// Summary description for BulkInsert.
    /// </summary>
    public class BulkInsert
    {
        /// <summary>
        /// Shares the connection and command of the given Connection. OpenCommand must have been
        /// called on it first, or the command is null and the constructor throws.
        /// </summary>
        private SqlConnection mSqlConnection = null;
        private SqlCommand mSqlCommand = null;

        private BulkInsert()
        {
        }

        public BulkInsert(Connection connection)
        {
            mSqlConnection = connection.SqlConnection;
            mSqlCommand = connection.SqlCommand;
            // This changes the timeout on the shared command, so it also affects any other user of
            // the same Connection.
            mSqlCommand.CommandTimeout = 300; // seconds 
        }

        public void BulkCopyIntoTable(string tableName, System.Data.DataSet dataSet)
        {
            // Elapsed time is written only to debug output and plays no part in the copy.
            DateTime start = DateTime.Now;

            // TableLock holds a bulk update lock on the destination for the whole copy. No
            // transaction is passed, so rows from batches already committed stay if a later batch
            // fails.
            SqlBulkCopy insert = new SqlBulkCopy(mSqlConnection, SqlBulkCopyOptions.TableLock, null);
            insert.BulkCopyTimeout = 300; // seconds
            insert.DestinationTableName = tableName;
            // Only the first table of the DataSet is copied, and a DataSet with no tables throws
            // here.
            insert.WriteToServer(dataSet.Tables[0]);

            Debug.WriteLine(tableName + " bulk copy took: " + (DateTime.Now - start).ToString());
        }

        public void BulkCopyIntoTable(string tableName, System.Data.DataTable dataTable)
        {
            DateTime start = DateTime.Now;

            SqlBulkCopy insert = new SqlBulkCopy(mSqlConnection, SqlBulkCopyOptions.TableLock, null);
            insert.BulkCopyTimeout = 300; // seconds
            // Commits every 5000 rows. For example, 12000 rows go as 5000, 5000 and 2000.
            insert.BatchSize = 5000;
            insert.DestinationTableName = tableName;
            insert.WriteToServer(dataTable);

            Debug.WriteLine(tableName + " bulk copy took: " + (DateTime.Now - start).ToString());
        }

        // Method leverages the bulk copy mechanism to create a column mapping to support moving column(s) from a data table row to a specific column in a Sql table
        public void BulkCopyIntoTable(string tableName, System.Data.DataTable dataTable, SqlBulkCopyColumnMapping[] colMapping)
        {
            DateTime start = DateTime.Now;

            SqlBulkCopy insert = new SqlBulkCopy(mSqlConnection, SqlBulkCopyOptions.TableLock, null);
            // If a mapping is supplied, only the mapped columns are written, and unmapped
            // destination columns get their defaults or NULL.
            foreach (SqlBulkCopyColumnMapping colMap in colMapping)
            {
                insert.ColumnMappings.Add(colMap);
            }

            insert.BulkCopyTimeout = 300; // seconds
            insert.DestinationTableName = tableName;
            insert.WriteToServer(dataTable);

            Debug.WriteLine(tableName + " bulk copy took: " + (DateTime.Now - start).ToString());
        }

        public void BulkCopyViaTempTable(string tableName, System.Data.DataSet dataSet)
        {
            // A # prefix makes a session-local temp table, so every step must run on this same
            // open connection. A second call on the same session fails because the temp table
            // already exists.
            string tempTableName = "#" + tableName;

            // populate an empty temp table with the same structure as we want to insert into
            string sql = "select * into " + tempTableName + " from " + tableName + " where 1 = 2";
            mSqlCommand.CommandType = CommandType.Text;
            mSqlCommand.CommandText = sql;
            mSqlCommand.ExecuteNonQuery();

            // bulk copy into temp table
            SqlBulkCopy insert = new SqlBulkCopy(mSqlConnection, SqlBulkCopyOptions.TableLock, null);
            insert.BulkCopyTimeout = 300; // seconds
            insert.DestinationTableName = tempTableName;
            insert.WriteToServer(dataSet.Tables[0]);

            // insert temp contents into the actual table
            sql = "insert into " + tableName + " select * from " + tempTableName;
            mSqlCommand.CommandText = sql;
            mSqlCommand.ExecuteNonQuery();
        }

        public void BulkCopyViaTempTable(string tableName, System.Data.DataTable dataTable)
        {
            string tempTableName = "#" + tableName;

            // populate an empty temp table with the same structure as we want to insert into
            string sql = "select * into " + tempTableName + " from " + tableName + " where 1 = 2";
            mSqlCommand.CommandType = CommandType.Text;
            mSqlCommand.CommandText = sql;
            mSqlCommand.ExecuteNonQuery();

            // bulk copy into temp table
            SqlBulkCopy insert = new SqlBulkCopy(mSqlConnection, SqlBulkCopyOptions.TableLock, null);
            insert.BulkCopyTimeout = 300; // seconds
            insert.DestinationTableName = tempTableName;
            insert.WriteToServer(dataTable);

            // insert temp contents into the actual table
            sql = "insert into " + tableName + " select * from " + tempTableName;
            mSqlCommand.CommandText = sql;
            mSqlCommand.ExecuteNonQuery();
        }

        public void BulkCopyViaTempTableAndRunSQL(string strTemplateTableName, System.Data.DataSet dataSet, string strSQL)
        {
            string tempTableName = "#" + strTemplateTableName;

            // populate an empty temp table with the same structure as we want to insert into
            string sql = "select * into " + tempTableName + " from " + strTemplateTableName + " where 1 = 2";
            // "where 1 = 2" is never true, so only the column layout is copied and the temp table
            // starts empty.
            mSqlCommand.CommandType = CommandType.Text;
            mSqlCommand.CommandText = sql;
            mSqlCommand.ExecuteNonQuery();

            // bulk copy into temp table
            SqlBulkCopy insert = new SqlBulkCopy(mSqlConnection, SqlBulkCopyOptions.TableLock, null);
            insert.BulkCopyTimeout = 300; // seconds
            insert.DestinationTableName = tempTableName;
            insert.WriteToServer(dataSet.Tables[0]);

            // run the specified sql against the temp contents
            mSqlCommand.CommandText = strSQL;
            mSqlCommand.ExecuteNonQuery();
        }

        // Method copies the data table into a temporary table shaped like the template table,
        // executes the specified SQL and returns its result set to the caller.
        public DataTable BulkCopyViaTempTableRunSQLToReturnDataTable(string strTemplateTableName, System.Data.DataTable dataTable, string strSQL)
        {
            System.Data.DataTable sqlTable = new System.Data.DataTable();
            string tempTableName = "#" + strTemplateTableName;

            // populate an empty temp table with the same structure as we want to insert into
            string sql = "select * into " + tempTableName + " from " + strTemplateTableName + " where 1 = 2";
            mSqlCommand.CommandType = CommandType.Text;
            mSqlCommand.CommandText = sql;
            mSqlCommand.ExecuteNonQuery();

            // bulk copy into temp table
            SqlBulkCopy insert = new SqlBulkCopy(mSqlConnection, SqlBulkCopyOptions.TableLock, null);
            insert.BulkCopyTimeout = 300; // seconds
            insert.DestinationTableName = tempTableName;
            insert.WriteToServer(dataTable);

            // execute the specified sql
            mSqlCommand.CommandText = strSQL;
            // The adapter reuses the shared command, so its timeout and connection also apply to
            // this query.
            SqlDataAdapter da = new SqlDataAdapter();
            da.SelectCommand = mSqlCommand;

            // populate the data table with the result set
            da.Fill(sqlTable);

            return sqlTable;

        }
    }
}
