/*
 * Copies rows from a data reader into one SQL Server table through SqlBulkCopy and reports
 * progress while it runs. The constructor clones the destination database, opens the bulk copy on
 * the clone's connection and loads the destination column list. Write maps each source column that
 * the destination also has, then streams the reader to the server. Every 1,000 rows the progress
 * handler refreshes one shared args object, raises OnRowsCopied and stops the copy when a listener
 * sets Abort. Dispose closes the bulk copy and the cloned database.
 */
using System;
using System.Data;
using System.Data.Sql;
using System.Data.Common;
using System.Data.SqlClient;

namespace TalvaRel.Data.Provider
{
    class SqlBulkTransfer : BulkTransfer
    {
        #region Private Fields
        /// <summary>
        /// Expected row count, passed only into the progress args so listeners can compare it with
        /// the rows copied so far.
        /// </summary>
        private long recordsTotal;
        private string destinationTableSchema;
        private string destinationTableName;
        /// <summary>
        /// Set when Write starts and given to the progress args when they are first built.
        /// </summary>
        private DateTime startedAt;
        private SqlDatabase destinationDatabase;
        private iDatabase.Table.ColumnCollection destinationTableColumns;
        private SqlBulkCopy sqlBulkCopy;
        /// <summary>
        /// Built on the first progress event and reused after that, so every event hands listeners
        /// the same object.
        /// </summary>
        private BulkTransferRowsWrittenEventArgs bulkTransferRowsCopiedEventArgs;
        #endregion

        #region Constructors
        public SqlBulkTransfer(long recordsTotal, SqlDatabase destinationDatabase, string destinationTableSchema, string destinationTableName)
        {
            this.recordsTotal = recordsTotal;
            // The bulk copy runs on a clone, so the connection belongs to this object and Dispose
            // releases the clone rather than the caller's database.
            this.destinationDatabase = (SqlDatabase) destinationDatabase.Clone();
            this.destinationTableSchema = destinationTableSchema;
            this.destinationTableName = destinationTableName;

            #region Establish SqlBulkCopy
            sqlBulkCopy = new SqlBulkCopy((SqlConnection) this.destinationDatabase.Connection);
            sqlBulkCopy.SqlRowsCopied += new SqlRowsCopiedEventHandler(sqlBulkCopy_SqlRowsCopied);
            sqlBulkCopy.BulkCopyTimeout = 36000;        // timeout in seconds    (36,000 seconds = 10 hours)
            sqlBulkCopy.BatchSize = 50000;              // rows               (50,000 rows    = a must for the sort of numbers we're dealing with)
            sqlBulkCopy.NotifyAfter = 1000;              // rows               (notify every 1,000 rows)
            sqlBulkCopy.DestinationTableName = "[" + destinationTableSchema + "].[" + destinationTableName + "]";
            #endregion

            // Loaded once here, and Write matches the reader's column names against this list.
            destinationTableColumns = this.destinationDatabase.GetTableColumns(destinationTableSchema, destinationTableName);
        }
        #endregion

        #region public void Write(DbDataReader dataReader)
        public override void Write(DbDataReader dataReader)
        {
            try
            {
                startedAt = DateTime.Now;
                for (int i = 0; i < dataReader.FieldCount; i++)
                {
                    string sourceColumnName = dataReader.GetName(i);
                    // A source column with no match in the destination gets no mapping and is not
                    // copied; the mapping target uses the destination collection's own Name.
                    int columnIndex = destinationTableColumns.IndexOf(sourceColumnName);
                    if (columnIndex >= 0)
                        sqlBulkCopy.ColumnMappings.Add(sourceColumnName, destinationTableColumns[columnIndex].Name);
                }
                sqlBulkCopy.WriteToServer(dataReader);
            }
            catch (OperationAbortedException ex)
            {
                // OperationAbortedException, which WriteToServer throws after a listener aborts,
                // is passed on unwrapped.
                throw ex;
            }
            catch (Exception ex)
            {
                // Any other failure is wrapped, with its message kept in the new text and the
                // exception kept as the inner exception.
                throw new Exception(string.Format("Bulk transfer exception. {0}", ex.Message), ex);
            }
        }
        #endregion

        #region public void Dispose()
        /// <summary>
        /// Each field is set to null after it is released, so a second call does nothing.
        /// </summary>
        public override void Dispose()
        {
            if (sqlBulkCopy != null)
            {
                sqlBulkCopy.Close();
                sqlBulkCopy = null;
            }
            if (destinationDatabase != null)
            {
                destinationDatabase.Dispose();
                destinationDatabase = null;
            }
        }
        #endregion

        #region private void sqlBulkCopy_SqlRowsCopied(object sender, SqlRowsCopiedEventArgs e)
        private void sqlBulkCopy_SqlRowsCopied(object sender, SqlRowsCopiedEventArgs e)
        {
            if (bulkTransferRowsCopiedEventArgs == null)
            {
                bulkTransferRowsCopiedEventArgs = new BulkTransferRowsWrittenEventArgs(
                    destinationTableSchema, destinationTableName, e.RowsCopied, recordsTotal, startedAt);
            }
            else
            {
                bulkTransferRowsCopiedEventArgs.Update(e.RowsCopied);
            }
            OnRowsCopied(bulkTransferRowsCopiedEventArgs);
            // Setting Abort on the SqlBulkCopy event makes WriteToServer stop and throw
            // OperationAbortedException.
            if (bulkTransferRowsCopiedEventArgs.Abort)
                e.Abort = true;
        }
        #endregion
    }
}
