/*
 * Copies rows from a DbDataReader into one table of an OLE DB database by running a single
 * parameterized INSERT once per row. The constructor clones the destination database, takes the
 * clone's connection and loads the table's column metadata. Write then matches reader fields to
 * those columns by name, builds the statement, and reuses one parameter array and one command for
 * every row, coercing text and Boolean values on the way. Progress goes out through OnRowsCopied,
 * whose event arguments can stop the loop, and Dispose releases the transaction, connection and
 * cloned database held by the instance.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Text;
using System.Data.Common;

using TalvaRel.Runtime;


namespace TalvaRel.Data.Provider
{
    /// <summary>
    /// Parameters and transaction live in fields rather than locals, so Write calls on one instance
    /// share them; Write nulls the parameters when it ends so the next call rebuilds them for its
    /// own columns.
    /// </summary>
    internal class OleBulkTransfer : BulkTransfer
    {
        /// <summary>
        /// When set, non-null String and AnsiString values are converted to text and trimmed before
        /// insert.
        /// </summary>
        private bool trimTextFields;
        /// <summary>
        /// When set, DBNull in a String or AnsiString column is sent as an empty string instead.
        /// </summary>
        private bool convertNullTextFieldToEmpty;

        /// <summary>
        /// Rows per commit when Write runs inside a transaction; each multiple of this count
        /// commits and opens a new transaction.
        /// </summary>
        private int batchSize = 25000;
        /// <summary>
        /// Progress interval: an event is raised every time the row count is a multiple of this
        /// value.
        /// </summary>
        private int notifyAfter = 1000;

        /// <summary>
        /// Expected row count; reaching it also raises a progress event, and it is passed into the
        /// event arguments.
        /// </summary>
        private long recordsTotal;
        private string destinationTableSchema;
        private string destinationTableName;
        private DateTime startedAt;

        private OleDatabase destinationDatabase;
        private iDatabase.Table.ColumnCollection destinationTableColumns;
        private OleDbConnection connection;
        private OleDbTransaction transaction;
        private OleDbParameter[] parameters;

        public OleBulkTransfer(long recordsTotal, OleDatabase destinationDatabase, string destinationTableSchema, string destinationTableName, bool convertNullTextFieldToEmpty = false, bool trimTextFields = false) {
            this.recordsTotal = recordsTotal;
            // Works on a clone, so the connection and database released in Dispose are this
            // instance's own rather than the caller's object.
            this.destinationDatabase = (OleDatabase)destinationDatabase.Clone();
            this.destinationTableSchema = destinationTableSchema;
            this.destinationTableName = destinationTableName;
            // The cast throws InvalidCastException if the clone's connection is not an
            // OleDbConnection.
            this.connection = (OleDbConnection)this.destinationDatabase.Connection;
            this.destinationTableColumns = this.destinationDatabase.GetTableColumns(destinationTableSchema, destinationTableName);
            this.trimTextFields = trimTextFields;
            this.convertNullTextFieldToEmpty = convertNullTextFieldToEmpty;
        }
        public override void Write(DbDataReader dataReader) {
            bool useTransaction = false;
            startedAt = DateTime.Now;

            long recordCount = 0;
            StringBuilder commandText = null;
            iDatabase.Table.ColumnCollection columns = null;

            try {
                // Only reader fields whose names are found among the destination columns are
                // copied, in the reader's field order; other reader fields are skipped, and
                // destination columns the reader lacks are left out of the INSERT.
                columns = new iDatabase.Table.ColumnCollection();
                for (int i = 0; i < dataReader.FieldCount; i++) {
                    var columnName = dataReader.GetName(i);
                    var index = this.destinationTableColumns.IndexOf(columnName);
                    if (index >= 0) {
                        columns.Add(this.destinationTableColumns[index]);
                    }
                }

                // Zero pad as wide as the column count's digits, e.g. 12 columns give "00" and
                // names @p01 to @p12; 0 columns still give "0".
                string paddingFormat = "".PadRight(columns.Count.ToString().Length, '0');
                if (commandText == null) {
                    commandText = new StringBuilder();
                }
                // Builds INSERT INTO [schema].[table] ([a], [b]) VALUES (?, ?); with the schema
                // prefix omitted when empty.
                commandText.Append("INSERT INTO ");
                if (!string.IsNullOrEmpty(this.destinationTableSchema)) {
                    // Closing brackets are doubled so a name like a]b becomes [a]]b] and cannot
                    // end the quoted identifier early.
                    commandText.Append("[" + this.destinationTableSchema.Replace("]", "]]") + "].");
                }
                commandText.Append("[" + this.destinationTableName.Replace("]", "]]") + "] (");
                for (int i = 0; i < columns.Count; i++) {
                    commandText.Append("[" + columns[i].Name.Replace("]", "]]") + "]");
                    if (i < columns.Count - 1) {
                        commandText.Append(", ");
                    }
                }
                commandText.Append(") VALUES (");
                for (int i = 0; i < columns.Count; i++) {
                    // OLE DB binds ? placeholders by position, so the parameter array must follow
                    // this column order; the @p names only label the parameters.
                    commandText.Append("?");
                    if (i < columns.Count - 1) {
                        commandText.Append(", ");
                    }
                }
                commandText.Append(");\n");

                // A transaction is opened only when useTransaction is set; otherwise each INSERT
                // runs without one.
                if (useTransaction && transaction == null) {
                    transaction = connection.BeginTransaction();
                }

                if (this.parameters == null) {
                    // One slot per matched column, filled lazily on the first row.
                    this.parameters = new OleDbParameter[columns.Count];
                }

                // Coercion is needed only if a text option is set; Boolean columns are coerced
                // regardless, see below.
                bool doDataCoercion = this.trimTextFields || this.convertNullTextFieldToEmpty;

                OleDbCommand cmd = null;
                BulkTransferRowsWrittenEventArgs e = null;
                while (dataReader.Read()) {
                    for (int p = 0; p < columns.Count; p++) {
                        // Each parameter is created once and takes its DbType from the destination
                        // column, not from the reader's value.
                        if (this.parameters[p] == null) {
                            this.parameters[p] = new OleDbParameter();
                            this.parameters[p].ParameterName = $"@p{(p + 1).ToString(paddingFormat)}";
                            this.parameters[p].DbType = columns[p].DbType;
                        }

                        // Fast path: the reader's value, including DBNull, is passed through
                        // unchanged.
                        if (!doDataCoercion && this.parameters[p].DbType != System.Data.DbType.Boolean) {
                            // We dont have any reason to change this behavior (defined values or input of nulls)
                            this.parameters[p].Value = dataReader[columns[p].Name];
                        } else {
                            switch (this.parameters[p].DbType) {
                                case System.Data.DbType.String:
                                case System.Data.DbType.AnsiString: {
                                        // With trimming, DBNull stays DBNull unless the
                                        // empty-string option is also set.
                                        if (this.trimTextFields) {
                                            if (dataReader[columns[p].Name] == DBNull.Value) {
                                                if (this.convertNullTextFieldToEmpty) {
                                                    this.parameters[p].Value = string.Empty;
                                                } else {
                                                    // we keep it as is
                                                    this.parameters[p].Value = DBNull.Value;
                                                }
                                            } else {
                                                // Convert.ToString lets non-string values in a text
                                                // column be trimmed as text, e.g. "  abc " becomes
                                                // "abc".
                                                this.parameters[p].Value = Convert.ToString(dataReader[columns[p].Name]).Trim();
                                            }
                                        } else {
                                            if (this.convertNullTextFieldToEmpty) {
                                                switch (this.parameters[p].DbType) {
                                                    case System.Data.DbType.String:
                                                    case System.Data.DbType.AnsiString: {
                                                            if (dataReader[columns[p].Name] == DBNull.Value) {
                                                                this.parameters[p].Value = string.Empty;
                                                            } else {
                                                                this.parameters[p].Value = dataReader[columns[p].Name];
                                                            }
                                                            break;
                                                        }
                                                    default: {
                                                            this.parameters[p].Value = dataReader[columns[p].Name];
                                                            break;
                                                        }
                                                }
                                            } else {
                                                this.parameters[p].Value = dataReader[columns[p].Name];
                                            }
                                        }
                                        

                                        break;
                                    }
                                case System.Data.DbType.Boolean: {
                                        // Boolean columns keep DBNull but map other values to bool
                                        // so the provider gets a real true or false.
                                        if (dataReader[columns[p].Name] == DBNull.Value) {
                                            // we keep it as is
                                            this.parameters[p].Value = DBNull.Value;
                                        } else {
                                            var keyValue = dataReader[columns[p].Name];
                                            // Integers map 0 to false and anything else to true,
                                            // e.g. 2 gives true; strings are trimmed and
                                            // lowercased, so " Yes " gives true and "no" gives
                                            // false; other types such as long or decimal pass
                                            // through unchanged.
                                            if (keyValue is bool) {
                                                keyValue = (bool)keyValue;
                                            } else if (keyValue is byte || keyValue is short || keyValue is int) {
                                                if (Convert.ToInt32(keyValue) == 0) {
                                                    keyValue = false;
                                                } else {
                                                    keyValue = true;
                                                }
                                            } else if (keyValue is string) {
                                                string keyTextValue = ((string)keyValue).Trim().ToLower();
                                                if (keyTextValue == "1" || keyTextValue == "-1" || keyTextValue == "true" || keyTextValue == "yes" || keyTextValue == "y") {
                                                    keyValue = true;
                                                } else {
                                                    keyValue = false;
                                                }
                                            }
                                            this.parameters[p].Value = keyValue;
                                        }                                        

                                        break;
                                    }
                                default: {

                                        this.parameters[p].Value = dataReader[columns[p].Name];

                                        break;
                                    }
                            }
                        }
                    }
                    recordCount++;

                    // The command is created once, after the first row's values are set; AddRange
                    // adds the same parameter objects, so changing their Value on later rows
                    // changes what the next ExecuteNonQuery sends.
                    if (cmd == null) {
                        cmd = connection.CreateCommand();
                        cmd.Transaction = transaction;
                        cmd.CommandText = commandText.ToString().AsUntainted();
                        cmd.Parameters.AddRange(this.parameters);
                    }

                    // A row reported as not inserted ends the transfer; the catch below rolls back
                    // and wraps the error.
                    if (cmd.ExecuteNonQuery() <= 0) {
                        throw new Exception("One or more records could not be imported into [" + this.destinationTableName + "], please try again!");
                    }

                    if (useTransaction) {
                        // Every batchSize rows, e.g. at 25000 and 50000, the open transaction is
                        // committed and replaced.
                        if (recordCount % this.batchSize == 0) {
                            if (transaction != null) {
                                transaction.Commit();
                                transaction.Dispose();
                                transaction = null;
                            }

                            if (transaction == null) {
                                transaction = connection.BeginTransaction();
                            }

                            // The command must point at the new transaction, since the old one has
                            // been disposed.
                            cmd.Transaction = transaction;
                        }
                    }

                    // With recordsTotal 2500, events fire at 1000, 2000 and 2500; if recordsTotal
                    // is 0 or less, every row fires one.
                    if (recordCount >= recordsTotal || recordCount % this.notifyAfter == 0) {
                        if (e == null) {
                            // One event object is created and then updated in place for each later
                            // notification.
                            e = new BulkTransferRowsWrittenEventArgs(this.destinationTableSchema, this.destinationTableName, recordCount, recordsTotal, startedAt);
                        } else {
                            e.Update(recordCount);
                        }
                        OnRowsCopied(e);
                        // An abort stops reading; rows already inserted are committed by the step
                        // after the loop.
                        if (e.Abort) {
                            break;
                        }
                    }
                }

                // Commits the rows since the last batch commit.
                if (transaction != null) {
                    transaction.Commit();
                }
            } catch (OperationAbortedException ex) {
                // Abort exceptions are rolled back and rethrown without wrapping.
                if (transaction != null) {
                    transaction.Rollback();
                }

                throw ex;
            } catch (Exception ex) {
                if (transaction != null) {
                    transaction.Rollback();
                }

                // Any other failure is rolled back and wrapped, keeping the original as the inner
                // exception.
                throw new Exception(string.Format("Bulk transfer exception. {0}", ex.Message), ex);
            } finally {
                commandText = null;

                // Clearing the parameters makes the next Write rebuild them for its own column
                // set.
                this.parameters = null;
                if (columns != null) {
                    columns.Clear();
                    columns = null;
                }
                // The transaction is disposed here after its commit or rollback, so Dispose finds
                // it already cleared after a normal Write.
                if (transaction != null) {
                    transaction.Dispose();
                    transaction = null;
                }
            }
        }

        /// <summary>
        /// Releases the transaction before the connection it runs on, then the cloned database that
        /// supplied that connection.
        /// </summary>
        public override void Dispose() {
            if (transaction != null) {
                transaction.Dispose();
                transaction = null;
            }

            if (connection != null) {
                connection.Dispose();
                connection = null;
            }

            if (this.parameters != null) {
                for (int i = 0; i < this.parameters.Length; i++) {
                    this.parameters[i] = null;
                }
                this.parameters = null;
            }

            if (this.destinationDatabase != null) {
                this.destinationDatabase.Dispose();
                this.destinationDatabase = null;
            }
        }
    }
}
