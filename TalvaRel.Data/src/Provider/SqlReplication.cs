/*
 * Copies source rows changed since the last sync into a replica table on another database, one
 * update-or-insert per row. Replicate works only on columns that both tables share. It reads the
 * rows whose modified-time column lies between the last sync and now into a DataTable. On the
 * first row it builds a single "if exists then update else insert" statement keyed on the source
 * primary keys. It runs that statement for every row inside a replica transaction and raises
 * RecordReplicated before each write.
 */
using System;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using System.Data.Sql;
using System.Data.Common;

namespace TalvaRel.Data.Provider
{
    class SqlReplication : IDisposable
    {
        #region Private Fields
        private iDatabase sourceDatabase;
        #endregion

        #region Constructors
        public SqlReplication(iDatabase sourceDatabase)
        {
            this.sourceDatabase = sourceDatabase;
        }
        #endregion

        #region Private void OnRecordReplicated(iDatabase.RecordReplicatedEventArgs e)
        private void OnRecordReplicated(iDatabase.RecordReplicatedEventArgs e)
        {
            if (RecordReplicated != null)
                RecordReplicated(this, e);
        }
        #endregion

        #region public void Replicate(....)
        /// <summary>
        /// Both tables are checked before any transaction starts; a missing table throws at once.
        /// </summary>
        public void Replicate(string sourceTableSchema, string sourceTableName, iDatabase replicaDatabase, string replicaTableSchema, string replicaTableName, string modifiedDateTimeColumnName, DateTime replicaLastSynced)
        {
            if (!this.sourceDatabase.GetTables().Contains(sourceTableSchema, sourceTableName))
                throw new Exception(string.Format("Table [{0}].[{1}] does not exist in the source database.", sourceTableSchema, sourceTableName));
            if (!replicaDatabase.GetTables().Contains(replicaTableSchema, replicaTableName))
                throw new Exception(string.Format("Table [{0}].[{1}] does not exist in the replica database.", replicaTableSchema, replicaTableName));

            StringBuilder sourceTableCommonColumns = null;
            StringBuilder sourceOrderBy = null;
            StringBuilder replicaInsertColumns = null;
            StringBuilder replicaInsertValues = null;
            StringBuilder replicaUpdateColumns = null;
            StringBuilder replicaUpdateWhere = null;
            string replicaWriteSql = null;

            string sourceSelectSql = "select {0} from [{1}].[{2}] where [{3}]>@lastSyncedWindowStart and [{3}]<=@lastSyncedWindowEnd order by {4}";
            string replicaWriteSqlTemplate = "if exists(select * from [{0}].[{1}] where {2})\r\n{3}\r\nelse\r\n{4}";
            string replicaUpdateSql = null;
            string replicaUpdateSqlTemplate = "update [{0}].[{1}] set {2} where {3}";
            string replicaInsertSql = null;
            string replicaInsertSqlTemplate = "insert into [{0}].[{1}] ({2}) values ({3})";
            // Each ] is doubled so that the column name stays inside its bracket quotes in the
            // select's WHERE and ORDER BY.
            string modifiedDateTimeColumnSql = (modifiedDateTimeColumnName ?? "").Replace("]", "]]");
            iDatabase.Table.PrimaryKeyCollection sourceTablePrimaryKeys = null;
            iDatabase.Table.ColumnCollection sourceTableColumns = null;
            iDatabase.Table.ColumnCollection replicaTableColumns = null;
            iDatabase.Table.ColumnCollection commonColumns = null;
            SqlParameter[] parameters = null;
            DataTable dataTable = null;
            // The window end is taken once, before the query runs, so rows modified after this
            // moment are left for the next sync.
            DateTime sourceLastSyncedWindowEnd = DateTime.Now;
            // The start is raised to the smallest value a SQL datetime accepts, so a default
            // DateTime still binds as a valid parameter.
            DateTime sourceLastSyncedWindowStart = (replicaLastSynced > System.Data.SqlTypes.SqlDateTime.MinValue.Value ? replicaLastSynced : System.Data.SqlTypes.SqlDateTime.MinValue.Value);

            sourceTableColumns = this.sourceDatabase.GetTableColumns(sourceTableSchema, sourceTableName);
            replicaTableColumns = replicaDatabase.GetTableColumns(replicaTableSchema, replicaTableName);
            // Common columns keep the source table's column order, and that order fixes every @pNN
            // number used below.
            commonColumns = new iDatabase.Table.ColumnCollection();

            // derive commonColumns
            for (int i = 0; i < sourceTableColumns.Count; i++)
                if (replicaTableColumns.Contains(sourceTableColumns[i].Name))
                    commonColumns.Add(sourceTableColumns[i]);

            #region sourceTableCommonColumns
            sourceTableCommonColumns = new StringBuilder();
            for (int i = 0; i < commonColumns.Count; i++)
                sourceTableCommonColumns.Append(string.Format("{0}[{1}]", (i > 0 ? "," : ""), commonColumns[i].Name));
            #endregion

            #region sourceOrderBy
            sourceOrderBy = new StringBuilder(string.Format("[{0}]", modifiedDateTimeColumnSql));
            #endregion

            #region sourceTablePrimaryKeys
            sourceTablePrimaryKeys = sourceDatabase.GetTablePrimaryKeys(sourceTableSchema, sourceTableName);
            #endregion

            #region replicaUpdateWhere
            replicaUpdateWhere = new StringBuilder();
            for (int i = 0; i < commonColumns.Count; i++)
                if (sourceTablePrimaryKeys.Contains(commonColumns[i].Name))
                {
                    #region Update Where Clause for Existing Record (Determine)
                    // The parameter number is the column's position among the common columns, not
                    // a count of keys. For example, with common columns Id, Name and Modified and
                    // the key Id, this gives "[Id]=@p01".
                    replicaUpdateWhere.Append(string.Format("{0}[{1}]=@p{2:00}", (replicaUpdateWhere.Length > 0 ? " and " : ""), commonColumns[i].Name, i + 1));
                    #endregion
                }
            #endregion

            #region try
            try
            {
                ((SqlDatabase) replicaDatabase).BeginTransaction();
                // Rows come back ordered by the modified column, so the value reported in each
                // event never decreases.
                sourceSelectSql = string.Format(sourceSelectSql, sourceTableCommonColumns, sourceTableSchema, sourceTableName, modifiedDateTimeColumnSql, sourceOrderBy);
                dataTable = this.sourceDatabase
                    .ExecuteDataTable(sourceSelectSql, new System.Data.SqlClient.SqlParameter("@lastSyncedWindowStart", sourceLastSyncedWindowStart), new System.Data.SqlClient.SqlParameter("@lastSyncedWindowEnd", sourceLastSyncedWindowEnd));
                // One args object is reused for every row, with the row count as the total and the
                // previous sync time carried along.
                iDatabase.RecordReplicatedEventArgs recordWrittenEventArgs = new iDatabase.RecordReplicatedEventArgs(replicaTableSchema, replicaTableName, 0, dataTable.Rows.Count, DateTime.Now, replicaLastSynced);
                for (int i = 0; dataTable != null && i < dataTable.Rows.Count; i++)
                {
                    // The modified column must hold a non-null DateTime in every row, or this cast
                    // throws and the transaction rolls back.
                    recordWrittenEventArgs.Update(i + 1, (DateTime) dataTable.Rows[i][modifiedDateTimeColumnName]);
                    OnRecordReplicated(recordWrittenEventArgs);
                    // Abort leaves the loop before this row is written, and the rows already
                    // written are still committed after the loop.
                    if (recordWrittenEventArgs.Abort)
                        break;

                    #region replicaInsertColumns, replicaInsertValues, replicaUpdataColumns
                    // The builders are created only while the SQL text is unbuilt, that is, on the
                    // first row. Every later row reuses the same statement and changes only the
                    // parameters.
                    if (replicaInsertSql == null)
                    {
                        replicaInsertColumns = new StringBuilder();
                        replicaInsertValues = new StringBuilder();
                    }
                    if (replicaWriteSql == null)
                        replicaUpdateColumns = new StringBuilder();

                    // A new array is filled for each row in common-column order, so @pNN always
                    // lines up with the cached SQL.
                    parameters = new SqlParameter[commonColumns.Count];
                    for (int j = 0; j < commonColumns.Count; j++)
                    {
                        #region Insert Columns and Values (Determine First)
                        if (replicaInsertSql == null)
                        {
                            replicaInsertColumns.Append(string.Format("{0}[{1}]", (replicaInsertColumns.Length > 0 ? "," : ""), commonColumns[j].Name));
                            replicaInsertValues.Append(string.Format("{0}@p{1:00}", (replicaInsertValues.Length > 0 ? "," : ""), j + 1));
                        }
                        #endregion

                        #region Parameters
                        parameters[j] = new SqlParameter(string.Format("@p{0:00}", j + 1), dataTable.Rows[i][commonColumns[j].Name]);
                        #endregion

                        #region Update Columns (Determine)
                        // Key columns are left out of the SET list; when every common column is
                        // a key they are set to their own values below.
                        if (!sourceTablePrimaryKeys.Contains(commonColumns[j].Name) && replicaWriteSql == null)
                        {
                            // Continuing the example, this produces "[Name]=@p02,[Modified]=@p03",
                            // and the insert lists all three columns with @p01 to @p03.
                            replicaUpdateColumns.Append(string.Format("{0}[{1}]=@p{2:00}", (replicaUpdateColumns.Length > 0 ? "," : ""), commonColumns[j].Name, j + 1));
                        }
                        #endregion
                    }
                    #endregion

                    #region replicaInsertSql
                    if (replicaInsertSql == null)
                        replicaInsertSql = string.Format(replicaInsertSqlTemplate, replicaTableSchema, replicaTableName, replicaInsertColumns, replicaInsertValues);
                    #endregion

                    #region replicaUpdateSql
                    // Setting the keys to their own values keeps the SET list non-empty.
                    if (replicaWriteSql == null && replicaUpdateColumns.Length == 0)
                        for (int j = 0; j < commonColumns.Count; j++)
                            replicaUpdateColumns.Append(string.Format("{0}[{1}]=@p{2:00}", (replicaUpdateColumns.Length > 0 ? "," : ""), commonColumns[j].Name, j + 1));
                    if (replicaWriteSql == null)
                        replicaUpdateSql = string.Format(replicaUpdateSqlTemplate, replicaTableSchema, replicaTableName, replicaUpdateColumns, replicaUpdateWhere);
                    #endregion

                    #region replicaWriteSql
                    if (replicaWriteSql == null)
                        replicaWriteSql = string.Format(replicaWriteSqlTemplate, replicaTableSchema, replicaTableName, replicaUpdateWhere, replicaUpdateSql, replicaInsertSql);
                    #endregion

                    #region Write to Replica Database 
                    // A result of zero affected rows means nothing was updated or inserted. That
                    // is treated as a failure, which rolls back the whole batch.
                    if (replicaDatabase.ExecuteNonQuery(replicaWriteSql, parameters) <= 0)
                        throw new Exception(string.Format("Failed to replicate record to [{0}].[{1}]", replicaTableSchema, replicaTableName));
                    #endregion
                }
                ((SqlDatabase) replicaDatabase).CommitTransaction();
            }
            catch (Exception ex)
            {
                ((SqlDatabase) replicaDatabase).RollbackTransaction();
                // After any failure the replica transaction is rolled back before the exception is
                // rethrown, so a partial batch is never committed.
                throw ex;
            }
            #endregion
        }
        #endregion

        #region Diagnostics Methods
        #region public void Dispose()
        /// <summary>
        /// Nothing is released here; the source database passed to the constructor is not disposed.
        /// </summary>
        public void Dispose()
        {
        }
        #endregion
        #endregion

        #region etc.
        #region public event iDatabase.RecordReplicatedEventHandler RecordReplicated;
        /// <summary>
        /// Raised before each row is written, with rows done, total and the row's modified time; a
        /// handler can set Abort to stop.
        /// </summary>
        public event iDatabase.RecordReplicatedEventHandler RecordReplicated;
        #endregion
        #endregion
    }
}
