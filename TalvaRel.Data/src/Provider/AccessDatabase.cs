/*
 * Builds and maintains Access (Jet) databases over OLE DB. GetSqlDataType turns a column
 * description into an Access DDL type name. Compact rewrites the database file through the JRO COM
 * engine, using the connectionString, password and sourceFile state set up by the constructors.
 * CreateTable either creates a table or brings an existing one in line with the requested columns,
 * primary key and indexes. It reads the current schema through the base-class GetTables,
 * GetTableColumns, GetTablePrimaryKeys and GetTableIndexes, then sends each DDL statement
 * separately through ExecuteNonQuery.
 */
namespace TalvaRel.Data.Provider
{
    using System;
    using System.Data.OleDb;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;

    public class AccessDatabase : OleDatabase
    {
        /// <summary>
        /// Parses column.DataType as an OleDbType member name and maps it to an Access type.
        /// Enum.Parse throws on a name it does not know, an enum value with no case hits the
        /// default throw, and cases that leave the result empty trigger the "Unmapped" throw below.
        /// For example, VarWChar with MaxCharLength "50" gives "VarChar (50)".
        /// </summary>
        private string GetSqlDataType(iDatabase.Table.Column column)
        {
            string tempString = "";

            OleDbType cDataType = (OleDbType)Enum.Parse(typeof(OleDbType), column.DataType);
            switch (cDataType)
            {
                case OleDbType.BigInt:
                case OleDbType.UnsignedBigInt:
                    tempString = "Long";
                    break;
                case OleDbType.Binary:
                    tempString = cDataType.ToString();
                    break;
                case OleDbType.Boolean:
                    tempString = "Bit";
                    break;
                // These types are recognised but have no Access equivalent. They leave tempString
                // empty, so the check after the switch reports them as unmapped rather than
                // unrecognised.
                case OleDbType.BSTR:
                case OleDbType.IDispatch:
                case OleDbType.Error:
                case OleDbType.IUnknown:
                case OleDbType.Filetime:
                case OleDbType.DBDate:
                case OleDbType.DBTime:
                    break;
                case OleDbType.Char:
                    tempString = (string.IsNullOrEmpty(column.MaxCharLength) ? "Char" : ("Char (" + column.MaxCharLength + ")"));
                    break;
                case OleDbType.Currency:
                    tempString = cDataType.ToString();
                    break;
                case OleDbType.Date:
                case OleDbType.DBTimeStamp:
                    // Precision "3" gives "DateTime(3)", while empty or "0" gives plain
                    // "DateTime". Non-numeric precision text makes Convert.ToInt32 throw a
                    // FormatException.
                    tempString = "DateTime" + ((string.IsNullOrEmpty(column.DateTimePrecision) || Convert.ToInt32(column.DateTimePrecision) <= 0) ? string.Empty : ("(" + column.DateTimePrecision + ")"));
                    break;
                case OleDbType.Decimal:
                    // Precision and scale are inserted as given, e.g. "18" and "4" give "Decimal
                    // (18,4)".
                    tempString = "Decimal (" + column.NumericPrecision + "," + column.NumericScale + ")";
                    break;
                case OleDbType.Double:
                    tempString = "Double";
                    break;
                case OleDbType.Single:
                    tempString = cDataType.ToString();
                    break;
                case OleDbType.Empty:
                    break;
                case OleDbType.Guid:
                    tempString = cDataType.ToString();
                    break;
                case OleDbType.Integer:
                case OleDbType.UnsignedInt:
                    tempString = "Int";
                    break;
                case OleDbType.LongVarBinary:
                    tempString = "LongBinary";
                    break;
                case OleDbType.Variant:
                case OleDbType.WChar:
                case OleDbType.VarChar:
                case OleDbType.LongVarChar:
                case OleDbType.VarWChar:
                case OleDbType.LongVarWChar:
                    // Only lengths from 1 to 255 fit a VarChar. An empty, zero, negative or larger
                    // length falls back to Memo, so "300" gives "Memo" and "100" gives "VarChar
                    // (100)".
                    tempString = string.IsNullOrEmpty(column.MaxCharLength) || Convert.ToInt32(column.MaxCharLength) < 1 || Convert.ToInt32(column.MaxCharLength) > 255 ? "Memo" : ("VarChar (" + column.MaxCharLength + ")");
                    break;
                case OleDbType.Numeric:
                case OleDbType.VarNumeric:
                    // Double is chosen only when both precision and scale are empty. If either is
                    // set, a Decimal is built from both values.
                    tempString = string.IsNullOrEmpty(column.NumericPrecision) && string.IsNullOrEmpty(column.NumericScale) ? "Double" : ("Decimal (" + column.NumericPrecision + "," + column.NumericScale + ")");
                    break;
                case OleDbType.SmallInt:
                case OleDbType.UnsignedSmallInt:
                    tempString = "Short";
                    break;
                case OleDbType.TinyInt:
                case OleDbType.UnsignedTinyInt:
                    tempString = "Byte";
                    break;
                case OleDbType.PropVariant:
                    break;
                case OleDbType.VarBinary:
                    // For VarBinary, the length is taken from NumericPrecision rather than
                    // MaxCharLength. Empty or non-positive gives plain "Binary".
                    tempString = string.IsNullOrEmpty(column.NumericPrecision) || Convert.ToInt32(column.NumericPrecision) <= 0 ? "Binary" : ("Binary (" + column.NumericPrecision + ")");
                    break;
                default:
                    throw new Exception("Unrecognized Column Data Type (" + column.DataType + ")");
            }

            // Catches every case that broke out of the switch without assigning a type name.
            if (tempString == "")
                throw new Exception("Unmapped Column Data Type (" + column.DataType + ")");
            return tempString;
        }

        /// <summary>
        /// Stores the raw connection string in the connectionString field. Compact later hands that
        /// field to JRO as the source of the compaction.
        /// </summary>
        public AccessDatabase(string connectionString) : base(connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>
        /// Opens the file with an empty password.
        /// </summary>
        public AccessDatabase(FileInfo sourceFile) : this(sourceFile, "")
        {
        }

        public AccessDatabase(FileInfo sourceFile, string password) : base(sourceFile, password)
        {
        }

        /// <summary>
        /// Compacts the file named by sourceFile into "&lt;full path&gt;.tmp", copies that result
        /// over the original, restores the original attributes and removes the temp file. For
        /// example, C:\data\app.mdb is compacted into C:\data\app.mdb.tmp first. Every failure is
        /// rethrown with a "Database compacting failed." prefix.
        /// </summary>
        public void Compact()
        {
            try
            {
                // A directory name starting with two backslashes is a UNC network path, and it is
                // refused here.
                if (sourceFile.DirectoryName.StartsWith(@"\\"))
                {
                    throw new Exception("Unable to compact database accross network path.");
                }
                else
                {
                    // Saved before the copy because overwriting with CopyTo leaves the file with
                    // the temp file's Hidden and Temporary attributes.
                    FileAttributes sourceFileAttributes = sourceFile.Attributes;
                    FileInfo tempFile = new FileInfo(sourceFile.FullName + ".tmp");
                    // A leftover temp file from an earlier run is removed first. Its attributes
                    // are reset to Normal because deleting a read-only file throws.
                    if (tempFile.Exists)
                    {
                        tempFile.Attributes = FileAttributes.Normal;
                        tempFile.Delete();
                    }
                    // Late-bound JRO engine created from its ProgID. If the ProgID is not
                    // registered, GetTypeFromProgID returns null and CreateInstance throws.
                    object JRO = Activator.CreateInstance(Type.GetTypeFromProgID("JRO.JetEngine"));
                    // CompactDatabase takes the source connection string and a destination
                    // connection string. The destination is built for the temp file with the same
                    // password.
                    object[] paArray = { this.connectionString, OleDatabase.GetConnectionString(tempFile, this.password) };
                    JRO.GetType().InvokeMember("CompactDatabase", System.Reflection.BindingFlags.InvokeMethod, null, JRO, paArray);
                    // The earlier FileInfo cached that the temp file did not exist, so a fresh
                    // instance is needed to see the file JRO wrote.
                    tempFile = new FileInfo(tempFile.FullName);
                    tempFile.Attributes = FileAttributes.Hidden | FileAttributes.Temporary;
                    sourceFile = tempFile.CopyTo(sourceFile.FullName, true);

                    // Normal outcome: both files exist after the copy, so the saved attributes go
                    // back on the original and the temp file is deleted. If only the temp file
                    // exists, it is moved into place instead.
                    if (sourceFile.Exists && tempFile.Exists)
                    {
                        sourceFile.Attributes = sourceFileAttributes;
                        tempFile.Attributes = FileAttributes.Normal;
                        tempFile.Delete();
                    }
                    else if (!sourceFile.Exists && tempFile.Exists)
                    {
                        tempFile.Attributes = FileAttributes.Normal;
                        tempFile.MoveTo(sourceFile.FullName);
                        sourceFile = new FileInfo(sourceFile.FullName);
                        sourceFile.Attributes = sourceFileAttributes;
                    }
                    Marshal.ReleaseComObject(JRO);
                    JRO = null;
                }
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                // Reflection wraps the COM error in a TargetInvocationException. Unwrapping it
                // puts the engine's own message into the rethrown exception.
                if (ex.Message == "Exception has been thrown by the target of an invocation." && ex.InnerException != null)
                {
                    throw new Exception("Database compacting failed. " + ex.InnerException.Message, ex.InnerException);
                }
                else
                {
                    throw new Exception("Database compacting failed. " + ex.Message, ex);
                }
            }
            catch (Exception ex)
            {
                // Also wraps the UNC-path refusal and any file-system errors, using the same
                // message prefix.
                throw new Exception("Database compacting failed. " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Creates the table if no table of the same name exists; otherwise it reconciles the
        /// existing table. Reconciling adds missing columns, replaces a primary key whose column
        /// list differs, drops indexes that match no requested index, and creates requested indexes
        /// missing by name. Failures are nested, so a message reads "Failed to verify ... Failed
        /// creating/altering ... &lt;cause&gt;".
        /// </summary>
        public void CreateTable(iDatabase.Table table, iDatabase.Table.ColumnCollection columns, iDatabase.Table.PrimaryKey primaryKey, iDatabase.Table.IndexCollection indexes)
        {
            try
            {
                // Existence is decided by an exact, case-sensitive Name comparison; the schema is
                // not compared.
                iDatabase.Table existingTable = GetTables().Find(delegate (iDatabase.Table currentTable) { return table.Name == currentTable.Name; });
                if (existingTable == null)
                {
                    try
                    {
                        StringBuilder commandSQLStatement = new StringBuilder();
                        // Backticks in the table name are doubled here, but column and index names
                        // below are inserted inside brackets unchanged.
                        commandSQLStatement.Append("CREATE TABLE [" + table.Name.Replace("`", "``") + "]\r\n");
                        commandSQLStatement.Append("(\r\n");
                        for (int a = 0; a < columns.Count; a++)
                        {
                            StringBuilder columnSQLStatement = new StringBuilder();
                            iDatabase.Table.Column column = columns[a];
                            bool identity = false;
                            columnSQLStatement.Append("    [" + column.Name + "] " + (identity ? "COUNTER" : GetSqlDataType(column)) + (column.IsNullable ? " null" : " not null"));
                            if (column.HasDefaultValue)
                            {
                                // DefaultValue is appended verbatim, so it must already be a valid
                                // Access SQL literal or expression.
                                columnSQLStatement.Append(" default " + column.DefaultValue);
                            }
                            commandSQLStatement.Append(columnSQLStatement);
                            // A comma goes after every column except the last. For columns A and B
                            // this gives "[A] ...,\r\n" and "[B] ...\r\n".
                            if (a < columns.Count - 1)
                            {
                                commandSQLStatement.Append(",\r\n");
                            }
                            else
                            {
                                commandSQLStatement.Append("\r\n");
                            }
                        }
                        commandSQLStatement.Append(")\r\n");
                        this.ExecuteNonQuery(commandSQLStatement.ToString());
                        if (primaryKey != null)
                        {
                            // ColumnNames is inserted as-is, so it must already be a
                            // comma-separated column list.
                            this.ExecuteNonQuery("ALTER TABLE [" + table.Name + "] ADD PRIMARY KEY (" + primaryKey.ColumnNames + ")");
                        }
                        for (int a = 0; a < indexes.Count; a++)
                        {
                            // The index whose name equals the primary key's was already created by
                            // ADD PRIMARY KEY and is skipped.
                            if (primaryKey == null || primaryKey.Name != indexes[a].Name)
                            {
                                this.ExecuteNonQuery("CREATE " + (indexes[a].isUnique ? "UNIQUE " : string.Empty) + "INDEX [" + indexes[a].Name + "] ON [" + table.Name + "] (" + indexes[a].ColumnNames + ")");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Failed creating table [" + table.Name + "]. " + ex.Message, ex);
                    }
                }
                else
                {
                    try
                    {
                        bool isModified = false;
                        StringBuilder commandSQLStatement = new StringBuilder();
                        commandSQLStatement.Append("ALTER TABLE [" + table.Name.Replace("`", "``") + "]\r\n");

                        iDatabase.Table.ColumnCollection currentColumns = this.GetTableColumns(table.Schema, table.Name);
                        for (int a = 0; a < columns.Count; a++)
                        {
                            StringBuilder columnSQLStatement = new StringBuilder();
                            // Only columns absent from the table are added. Existing columns keep
                            // their type, nullability and default, and columns that were not
                            // requested are never dropped.
                            if (currentColumns.Find(delegate (iDatabase.Table.Column currentColumn) { return columns[a].Name == currentColumn.Name; }) == null)
                            {
                                isModified = true;
                                iDatabase.Table.Column column = columns[a];
                                bool identity = false;
                                columnSQLStatement.Append("  ADD COLUMN  [" + column.Name + "] " + (identity ? "COUNTER" : GetSqlDataType(column)) + (column.IsNullable ? " null" : " not null"));
                                if (column.HasDefaultValue)
                                {
                                    columnSQLStatement.Append(" default " + column.DefaultValue);
                                }
                                commandSQLStatement.Append(columnSQLStatement);
                                // The separator follows the position in the requested list, not
                                // among added columns. For A, B and C with only B missing, this
                                // leaves "ADD COLUMN [B] ...,\r\n", and the trim at execution
                                // strips the trailing comma.
                                if (a < columns.Count - 1)
                                {
                                    commandSQLStatement.Append(",\r\n");
                                }
                                else
                                {
                                    commandSQLStatement.Append("\r\n");
                                }
                            }
                        }
                        if (isModified)
                        {
                            this.ExecuteNonQuery(commandSQLStatement.ToString().TrimEnd('\r', '\n', ','));
                        }

                        // Only the first reported primary key is compared, by its ColumnNames
                        // string.
                        iDatabase.Table.PrimaryKeyCollection currentPrimaryKeys = this.GetTablePrimaryKeys(table.Schema, table.Name);
                        // Drops the existing key when none is requested, or when its column list
                        // differs from the requested one.
                        if ((primaryKey == null && currentPrimaryKeys.Count > 0)
                            || (primaryKey != null && currentPrimaryKeys.Count > 0 && currentPrimaryKeys[0].ColumnNames != primaryKey.ColumnNames))
                        {
                            this.ExecuteNonQuery("ALTER TABLE [" + table.Name + "] DROP PRIMARY KEY (" + currentPrimaryKeys[0].ColumnNames + ")");
                        }
                        // Adds the requested key when the table has none or a different one. This
                        // uses the list read before the drop, which fits because the drop happened
                        // exactly when the lists differ.
                        if (primaryKey != null && (currentPrimaryKeys.Count == 0 || currentPrimaryKeys[0].ColumnNames != primaryKey.ColumnNames))
                        {
                            this.ExecuteNonQuery("ALTER TABLE [" + table.Name + "] ADD PRIMARY KEY (" + primaryKey.ColumnNames + ")");
                        }

                        iDatabase.Table.IndexCollection currentIndexes = this.GetTableIndexes(table.Schema, table.Name);
                        for (int a = 0; a < currentIndexes.Count; a++)
                        {
                            // An existing index survives only if some requested index matches on
                            // columns, uniqueness, primary, clustered and ordinal; names are not
                            // compared. Everything else is dropped.
                            if (indexes.Find(delegate (iDatabase.Table.Index index) { return index.ColumnNames == currentIndexes[a].ColumnNames && index.isUnique == currentIndexes[a].isUnique && index.isPrimary == currentIndexes[a].isPrimary && index.isClustered == currentIndexes[a].isClustered && index.Ordinal == currentIndexes[a].Ordinal; }) == null)
                            {
                                this.ExecuteNonQuery("DROP INDEX [" + currentIndexes[a].Name + "] ON [" + table.Name + "]");
                            }
                        }
                        // Re-read so the creation loop sees the indexes dropped above.
                        currentIndexes = this.GetTableIndexes(table.Schema, table.Name);

                        for (int a = 0; a < indexes.Count; a++)
                        {
                            // A requested index is created only when no current index has its
                            // name. An existing index with the same name but different definition
                            // was dropped above, so it is recreated.
                            if ((primaryKey == null || primaryKey.Name != indexes[a].Name) && currentIndexes.Find(delegate (iDatabase.Table.Index currentIndex) { return currentIndex.Name == indexes[a].Name; }) == null)
                            {
                                this.ExecuteNonQuery("CREATE " + (indexes[a].isUnique ? "UNIQUE " : string.Empty) + "INDEX [" + indexes[a].Name + "] ON [" + table.Name + "] (" + indexes[a].ColumnNames + ")");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Wrapped once more by the outer handler, which prepends the verification
                        // message.
                        throw new Exception("Failed altering table [" + table.Name + "]. " + ex.Message, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to verify the data structure of table [" + table.Name + "]. " + ex.Message, ex);
            }
        }
    }
}
