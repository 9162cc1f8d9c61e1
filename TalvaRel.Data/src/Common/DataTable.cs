using TalvaRel.Data.Provider;
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.IO;

namespace TalvaRel.Data.Common
{
    /// <summary>
    /// Extends the ADO.NET table with a comparison by value, distinct-row selection and CSV export
    /// that reports progress through events.
    /// </summary>
    public class DataTable : System.Data.DataTable
    {
        #region Events

        public event EventHandler ExportStarted;

        public event EventHandler ExportCompleted;

        public event ProgressChangedEventHandler ExportProgressChanged;

        #endregion

        #region Properties
        /// <summary>
        /// Compares two tables by shape and cell values: same row and column counts, same column
        /// names and types in the same order, and equal cells by position. Two null tables count as
        /// equal; one null table does not.
        /// </summary>
        public static bool isDataTablesEqual(System.Data.DataTable tableA, System.Data.DataTable tableB)
        {
            bool isDifferent = false;

            if (tableA == null && tableB == null)
            {
                return true;
            }

            if (tableA == null || tableB == null)
            {
                return false;
            }

            // Counts are checked before the loops so that the index lookups on tableB below can
            // never run past its rows or columns.
            if (tableA.Rows.Count != tableB.Rows.Count)
            {
                return false;
            }

            if (tableA.Columns.Count != tableB.Columns.Count)
            {
                return false;
            }

            for (int rowCount = 0; rowCount < tableA.Rows.Count; rowCount++)
            {
                for (int columnCount = 0; columnCount < tableA.Columns.Count; columnCount++)
                {
                    // Column name and type are compared again for every row, so a schema mismatch
                    // is found on the first row, even if every value matches.
                    if (tableA.Columns[columnCount].ColumnName.Equals(tableB.Columns[columnCount].ColumnName) &&
                        tableA.Columns[columnCount].DataType.Equals(tableB.Columns[columnCount].DataType))
                    {
                        // Cells are compared with object.Equals. DBNull equals DBNull, but a boxed
                        // int 1 is not equal to a boxed long 1, so column types must match for
                        // values to compare equal.
                        DataRowVersion versionA = tableA.Rows[rowCount].RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current;
                        DataRowVersion versionB = tableB.Rows[rowCount].RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current;
                        // A deleted row is read through its original version, and never equals a row
                        // that is not deleted.
                        if (versionA != versionB || !tableA.Rows[rowCount][columnCount, versionA].Equals(tableB.Rows[rowCount][columnCount, versionB]))
                        {
                            isDifferent = true;
                            // This break leaves only the column loop. The row loop keeps running,
                            // but isDifferent never goes back to false, so the result is still
                            // correct.
                            break;
                        }
                    }
                    else
                    {
                            isDifferent = true;
                            break;
                    }
                }
            }
            return !(isDifferent);
        }


        #endregion

        #region Constructors
        public DataTable()
        {
        }

        public DataTable(String tableName) : base(tableName)
        {
        }

        /// <summary>
        /// Copies the column definitions and the live rows of another table. Constraints, keys and
        /// relations are not copied.
        /// </summary>
        public DataTable(System.Data.DataTable dataTable)
        {
            this.Reset();
            this.Clear();
            this.Rows.Clear();
            this.Columns.Clear();

            foreach (System.Data.DataColumn dataColumn in dataTable.Columns)
            {
                // The expression is passed to the constructor so that computed columns stay
                // computed rather than becoming plain value columns.
                DataColumn col = new DataColumn(dataColumn.ColumnName, dataColumn.DataType, dataColumn.Expression);
                col.Caption = dataColumn.Caption;
                col.AllowDBNull = dataColumn.AllowDBNull;
                col.AutoIncrement = dataColumn.AutoIncrement;
                col.AutoIncrementSeed = dataColumn.AutoIncrementSeed;
                col.AutoIncrementStep = dataColumn.AutoIncrementStep;
                col.ColumnMapping = dataColumn.ColumnMapping;
                col.DateTimeMode = dataColumn.DateTimeMode;
                col.DefaultValue = dataColumn.DefaultValue;
                col.MaxLength = dataColumn.MaxLength;
                col.Namespace = dataColumn.Namespace;
                col.Prefix = dataColumn.Prefix;
                col.ReadOnly = dataColumn.ReadOnly;
                col.Site = dataColumn.Site;
                col.Unique = dataColumn.Unique;
                this.Columns.Add(col);
            }

            foreach (System.Data.DataRow dataRow in dataTable.Rows)
            {
                // Deleted rows are skipped because reading ItemArray on a deleted row throws.
                // Detached rows are skipped because they are not part of the table's content.
                if (dataRow.RowState != DataRowState.Detached && dataRow.RowState != DataRowState.Deleted)
                {
                    DataRow row = this.NewRow();
                    // Every copied row is added in the Added state, because it comes from NewRow
                    // and Rows.Add. The source row's original and proposed versions are lost.
                    row.ItemArray = dataRow.ItemArray;
                    this.Rows.Add(row);
                }
            }

            // The name is kept only when it is non-empty, so a source with no name leaves this
            // table with the base default.
            if (!String.IsNullOrEmpty(dataTable.TableName))
                this.TableName = dataTable.TableName;
        }

        #endregion

        /// <summary>
        /// Treats two DBNull values as equal, and DBNull as unequal to any other value. Any other
        /// pair falls through to object.Equals, so A must not be a CLR null.
        /// </summary>
        private bool ValueEqual(object A, object B)
        {
            if (A == DBNull.Value && B == DBNull.Value) //  both A and B are DBNull.Value 
                return true;
            if (A == DBNull.Value || B == DBNull.Value) //  only one is DBNull.Value 
                return false;
            return (A.Equals(B));  // value type standard comparison
        }

        #region Events Raising

        /// <summary>
        /// Raises the event to each subscriber one at a time. A subscriber whose target is an
        /// ISynchronizeInvoke, such as a WinForms control, is marshalled onto its own thread.
        /// </summary>
        void OnExportStarted(EventArgs e)
        {
            EventHandler handler = ExportStarted;
            if (handler != null)
            {
                foreach (EventHandler hand in handler.GetInvocationList())
                {
                    // Each delegate is checked on its own, because subscribers may live on
                    // different threads.
                    ISynchronizeInvoke syncInvoke = hand.Target as ISynchronizeInvoke;
                    try
                    {
                        if (syncInvoke != null && syncInvoke.InvokeRequired)
                        {
                            syncInvoke.Invoke(hand, new object[] { this, e });
                        }
                        else
                        {
                            hand(this, e);
                        }
                    }
                    catch (Exception)
                    {
                        // An exception in one subscriber is swallowed, so the other subscribers
                        // are still called and the export is not stopped.
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same per-subscriber marshalling and exception-swallowing rules as
        /// OnExportStarted.
        /// </summary>
        void OnExportProgressChanged(ProgressChangedEventArgs e)
        {
            ProgressChangedEventHandler handler = ExportProgressChanged;
            if (handler != null)
            {
                foreach (ProgressChangedEventHandler hand in handler.GetInvocationList())
                {
                    ISynchronizeInvoke syncInvoke = hand.Target as ISynchronizeInvoke;
                    try
                    {
                        if (syncInvoke != null && syncInvoke.InvokeRequired)
                        {
                            syncInvoke.Invoke(hand, new object[] { this, e });
                        }
                        else
                        {
                            hand(this, e);
                        }
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same per-subscriber marshalling and exception-swallowing rules as
        /// OnExportStarted.
        /// </summary>
        void OnExportCompleted(EventArgs e)
        {
            EventHandler handler = ExportCompleted;
            if (handler != null)
            {
                foreach (EventHandler hand in handler.GetInvocationList())
                {
                    ISynchronizeInvoke syncInvoke = hand.Target as ISynchronizeInvoke;
                    try
                    {
                        if (syncInvoke != null && syncInvoke.InvokeRequired)
                        {
                            syncInvoke.Invoke(hand, new object[] { this, e });
                        }
                        else
                        {
                            hand(this, e);
                        }
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Allows the selection of distinct rows in this DataTable using the specified column names
        /// </summary>
        /// <param name="selectExpression">An expression that contains name of the columns to be distinctly selected. The syntax is the same as that used for the Expression property of the DataColumn. The column names should be separated by Commas.Example of Valid Expression - column1, column2, column3.</param>
        /// <returns>An array of DataRows.</returns>
        public DataRow[] SelectDistinct(string selectExpression)
        {
            return this.SelectDistinct(selectExpression, String.Empty);
        }

        /// <summary>
        /// Allows the selection of distinct rows in this DataTable using the specified column names
        /// </summary>
        /// <param name="selectExpression">An expression that contains name of the columns to be distinctly selected. The syntax is the same as that used for the Expression property of the DataColumn. The column names should be separated by Commas.Example of Valid Expression - column1, column2, column3.</param>
        /// <param name="comparisonType">One of the StringComparison values that specifies the rules for the comparison.</param>
        /// <returns>An array of DataRows.</returns>
        public DataRow[] SelectDistinct(string selectExpression, StringComparison comparisonType)
        {
            return this.SelectDistinct(selectExpression, String.Empty, comparisonType);
        }

        /// <summary>
        /// Allows the selection of distinct rows in this DataTable using the specified column names and filters
        /// </summary>
        /// <param name="selectExpression">An expression that contains name of the columns to be distinctly selected. The syntax is the same as that used for the Expression property of the DataColumn. The column names should be separated by Commas.Example of Valid Expression - column1, column2, column3.</param>
        /// <param name="filterExpression">An expression used to filter the rows. The syntax is the same as that used for the Expression property of the DataColumn.</param>
        /// <returns>An array of DataRows.</returns>
        public DataRow[] SelectDistinct(string selectExpression, string filterExpression)
        {
            // The select list also serves as the sort order, so the distinct rows come back
            // ordered by the selected columns.
            return this.SelectDistinct(selectExpression, filterExpression, selectExpression);
        }

        /// <summary>
        /// Allows the selection of distinct rows in this DataTable using the specified column names and filters
        /// </summary>
        /// <param name="selectExpression">An expression that contains name of the columns to be distinctly selected. The syntax is the same as that used for the Expression property of the DataColumn. The column names should be separated by Commas.Example of Valid Expression - column1, column2, column3.</param>
        /// <param name="filterExpression">An expression used to filter the rows. The syntax is the same as that used for the Expression property of the DataColumn.</param>
        /// <param name="comparisonType">One of the StringComparison values that specifies the rules for the comparison.</param>
        /// <returns>An array of DataRows.</returns>
        public DataRow[] SelectDistinct(string selectExpression, string filterExpression, StringComparison comparisonType)
        {
            return this.SelectDistinct(selectExpression, filterExpression, selectExpression, comparisonType);
        }

        /// <summary>
        /// Allows the selection of distinct rows in this DataTable using the specified column names, filters and Sort Order.
        /// </summary>
        /// <param name="selectExpression">An expression that contains name of the columns to be distinctly selected. The syntax is the same as that used for the Expression property of the DataColumn. The column names should be separated by Commas.Example of Valid Expression - column1, column2, column3.</param>
        /// <param name="filterExpression">An expression used to filter the rows.  The syntax is the same as that used for the Expression property of the DataColumn.</param>
        /// <param name="sortExpression">An expression used to sort the rows.</param>
        /// <returns>An array of DataRows.</returns>
        public DataRow[] SelectDistinct(string selectExpression, string filterExpression, string sortExpression)
        {
            // By default, text matching ignores case, so "abc" and "ABC" count as the same value.
            return this.SelectDistinct(selectExpression, filterExpression, sortExpression, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Allows the selection of distinct rows in this DataTable using the specified column names, filters and Sort Order.
        /// </summary>
        /// <param name="selectExpression">An expression that contains name of the columns to be distinctly selected. The syntax is the same as that used for the Expression property of the DataColumn. The column names should be separated by Commas.Example of Valid Expression - column1, column2, column3.</param>
        /// <param name="filterExpression">An expression used to filter the rows.  The syntax is the same as that used for the Expression property of the DataColumn.</param>
        /// <param name="sortExpression">An expression used to sort the rows.</param>
        /// <param name="comparisonType">One of the StringComparison values that specifies the rules for the comparison.</param>
        /// <returns>An array of DataRows.</returns>
        public DataRow[] SelectDistinct(string selectExpression, string filterExpression, string sortExpression, StringComparison comparisonType)
        {
            // The result rows belong to this scratch table, which holds only the selected columns.
            var table = new DataTable();
            try
            {
                int identicalColumn = 0;
                var columnNames = selectExpression.Split(',');
                for (int counter = 0; counter < columnNames.Length; counter++)
                {
                    // Remove leading and trailing white spaces.
                    columnNames[counter] = columnNames[counter].Trim();

                    // Remove starting bracket if any
                    if (columnNames[counter].StartsWith("["))
                        columnNames[counter] = columnNames[counter].Remove(0, 1);

                    // Remove ending bracket if any
                    if (columnNames[counter].EndsWith("]"))
                        columnNames[counter] = columnNames[counter].Remove(columnNames[counter].Length - 1, 1);

                    // A name that is not found raises an error here, before any row is read.
                    if (this.Columns.Contains(columnNames[counter]))
                    {
                        table.Columns.Add(columnNames[counter], this.Columns[columnNames[counter]].DataType);
                    }
                    else
                    {
                        throw new Exception(String.Format("Column '{0}' does not exist.", columnNames[counter]));
                    }
                }

                DataRow dataRow = null;
                // Each candidate is compared against every distinct row found so far, so the cost
                // grows with candidates times distinct rows.
                DataRow[] rows = this.Select(filterExpression, sortExpression);
                for (int rowCounter = 0; rowCounter < rows.Length; rowCounter++)
                {
                    bool newRow = true;
                    for (int tableCounter = 0; tableCounter < table.Rows.Count; tableCounter++)
                    {
                        identicalColumn = 0;
                        for (int colCounter = 0; colCounter < columnNames.Length; colCounter++)
                        {
                            // A column matches when both cells are DBNull. If only one is DBNull,
                            // the ToString check below compares the empty string, so DBNull and ""
                            // are treated as equal.
                            if (table.Rows[tableCounter][columnNames[colCounter]].Equals(DBNull.Value)
                                 && rows[rowCounter][columnNames[colCounter]].Equals(DBNull.Value)
                               )
                            {
                                identicalColumn++;
                                continue;
                            }
                            else if (table.Rows[tableCounter][columnNames[colCounter]].ToString().Equals(rows[rowCounter][columnNames[colCounter]].ToString(), comparisonType))
                            {
                                identicalColumn++;
                            }
                        }

                        // A row is a duplicate only when every selected column matched the same
                        // earlier row.
                        if (identicalColumn == columnNames.Length)
                        {
                            newRow = false;
                            break;
                        }
                    }

                    // Keeps the first row seen in sort order for each distinct key.
                    if (newRow)
                    {
                        dataRow = table.NewRow();
                        for (int count = 0; count < columnNames.Length; count++)
                        {
                            dataRow[columnNames[count]] = rows[rowCounter][columnNames[count]];
                        }
                        table.Rows.Add(dataRow);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing column, is wrapped in a new Exception whose
                // message has the inner message added to it.
                throw new Exception("Unable select distinct values from DataTable. " + ex.Message, ex);
            }
            var array = new DataRow[table.Rows.Count];
            table.Rows.CopyTo(array, 0);
            // The returned rows still refer to the scratch table as their Table, which is disposed
            // here.
            table.Dispose();
            return array;
        }

        /// <summary>
        /// Assumes that equal values sit next to each other after sorting by the column. Each value
        /// is compared only with the previous distinct value.
        /// </summary>
        public DataRow[] SelectDistinct(DataColumn dataColumn, string filterExpression)
        {
            System.Data.DataTable distinctDataTable = new System.Data.DataTable(TableName);
            distinctDataTable.Columns.Add(dataColumn.ColumnName, dataColumn.DataType);
            object currentValue = null;
            var rows = this.Select(filterExpression, dataColumn.ColumnName);
            for (int counter = 0; counter < rows.Length; counter++)
            {
                // A null currentValue marks the first row. DBNull is not null, so a DBNull value
                // is tracked like any other value.
                if (currentValue == null ||
                !ValueEqual(currentValue, rows[counter][dataColumn.ColumnName]))
                {
                    currentValue = rows[counter][dataColumn.ColumnName];
                    distinctDataTable.Rows.Add(new object[] { currentValue });
                }
            }

            DataRow[] array = new DataRow[distinctDataTable.Rows.Count];
            distinctDataTable.Rows.CopyTo(array, 0);
            distinctDataTable.Dispose();
            return array;
        }

        public void WriteCsv(string fileName)
        {
            this.WriteCsv(fileName, true);
        }

        /// <summary>
        /// Writes every row through CsvWriter with Windows-1252 encoding, a comma separator and a
        /// double-quote text qualifier.
        /// </summary>
        public void WriteCsv(string fileName, bool includeHeader)
        {
            try
            {
                this.OnExportStarted(EventArgs.Empty);
                // Code page 1252 cannot represent every character. Characters outside it are
                // replaced by the encoder.
                using (CsvWriter writer = new CsvWriter(fileName, System.Text.Encoding.GetEncoding(1252), includeHeader, ",", "\""))
                {
                    writer.RecordWritten += (sender, e) =>
                    {
                        // Progress is computed as a whole percentage. For example, 37 of 200
                        // records gives 0.185 × 100, which truncates to 18. Decimal is used so the
                        // division is not integer division.
                        var percents = (int)(Decimal.Divide(e.RecordsTransferred, e.RecordTotal) * 100);
                        this.OnExportProgressChanged(new ProgressChangedEventArgs(percents, null));
                    };
                    // The row count is passed to the writer as the total used for progress. Rows
                    // removed from the reader's view would make the progress fall short of 100.
                    writer.Write(this.CreateDataReader(), this.Rows.Count);
                }
            }
            catch (Exception ex)
            {
                // This wraps the failure. ExportStarted has already been raised by this point.
                throw new Exception("DataTable Export failed. " + ex.Message, ex);
            }
            finally
            {
                // ExportCompleted is raised in every case, even after a failure, so subscribers
                // must not read it as success.
                this.OnExportCompleted(EventArgs.Empty);
            }
        }

        public void WriteCsv(Stream stream)
        {
            this.WriteCsv(stream, true);
        }

        public void WriteCsv(Stream stream, bool includeHeader)
        {
            try
            {
                this.OnExportStarted(EventArgs.Empty);
                using (CsvWriter writer = new CsvWriter(stream, System.Text.Encoding.GetEncoding(1252), includeHeader, ",", "\""))
                {
                    writer.RecordWritten += (sender, e) =>
                    {
                        var percents = (int)(Decimal.Divide(e.RecordsTransferred, e.RecordTotal) * 100);
                        this.OnExportProgressChanged(new ProgressChangedEventArgs(percents, null));
                    };
                    writer.Write(this.CreateDataReader(), this.Rows.Count);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("DataTable Export failed. " + ex.Message, ex);
            }
            finally
            {
                this.OnExportCompleted(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Compares by value only when obj is exactly this type or exactly System.Data.DataTable.
        /// Any other subclass falls back to reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if(obj.GetType() == typeof(DataTable))
            {
                return isDataTablesEqual(this, (DataTable)(obj));
            } else if(obj.GetType() == typeof(System.Data.DataTable))
            {
                return isDataTablesEqual(this, (System.Data.DataTable)(obj));
            }
            else
            {
                return base.Equals(obj);
            }
        }

        /// <summary>
        /// The hash code stays reference-based, so two tables that are equal by value can have
        /// different hash codes. Do not use these tables as keys in a hash collection.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion

    }
}
