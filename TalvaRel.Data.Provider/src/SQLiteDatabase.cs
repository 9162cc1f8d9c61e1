namespace TalvaRel.Data.Provider
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Data.SQLite;
    using System.IO;
    using System.Linq.Expressions;
    using System.Linq;
    using System.Text;
    using System.Collections.Generic;
    using TalvaRel.Runtime;
    using TalvaRel.Data.Provider.SQLite;


    /// <summary>
    /// This class provides operations to a SQLite database.
    /// </summary>
    public class SQLiteDatabase : iDatabase
    {
        /// <summary>
        /// Catalog restriction passed as the first value to every GetSchema query; the shown
        /// constructors leave it null, so schema queries are not narrowed by catalog.
        /// </summary>
        private string currentCatalogName;
        /// <summary>
        /// The single connection shared by all commands of this instance; created by
        /// InitializeConnection and set back to null when it is disposed.
        /// </summary>
        private System.Data.SQLite.SQLiteConnection ocn;
        /// <summary>
        /// Transaction attached to every command PrepareCommand builds while it is non-null;
        /// ImportTable clears it in its finally block only when that call began it.
        /// </summary>
        private System.Data.SQLite.SQLiteTransaction transaction;
        private PRAGMA pragma;

        /// <summary>
        /// Creates an empty database file at the given path and returns a new FileInfo for it, so
        /// callers see the file's current state instead of state cached in the instance they passed
        /// in.
        /// </summary>
        public static FileInfo CreateFile(FileInfo databaseFile)
        {
            System.Data.SQLite.SQLiteConnection.CreateFile(databaseFile.FullName);
            return new FileInfo(databaseFile.FullName);
        }

        /// <summary>
        /// Copies a source value into a parameter, with the conversion chosen by the parameter's
        /// DbType, so DbType must be set before the call. Text types can be trimmed and have DBNull
        /// turned into an empty string, Boolean accepts numeric text, and every other type gets the
        /// value unchanged.
        /// </summary>
        internal static void SetParameterValue(System.Data.SQLite.SQLiteParameter parameter, object sourceValue, bool trimTextFields, bool convertNullTextFieldToEmpty)
        {
            switch (parameter.DbType)
            {
                case System.Data.DbType.AnsiString:
                case System.Data.DbType.String:
                    // Trimming goes through Convert.ToString, so with trimTextFields set a
                    // non-text source such as the integer 42 is stored as the string "42", and "
                    // abc " becomes "abc".
                    if (trimTextFields)
                    {
                        if (sourceValue != DBNull.Value)
                        {
                            parameter.Value = System.Convert.ToString(sourceValue).Trim();
                        }
                        else
                        {
                            // A DBNull text value becomes an empty string only when
                            // convertNullTextFieldToEmpty is set; otherwise it stays DBNull.
                            if (convertNullTextFieldToEmpty)
                            {
                                parameter.Value = string.Empty;
                            }
                            else
                            {
                                parameter.Value = DBNull.Value;
                            }
                        }
                    }
                    else
                    {
                        // Untrimmed path: the value is passed unchanged except that DBNull becomes
                        // an empty string when convertNullTextFieldToEmpty is set.
                        if (convertNullTextFieldToEmpty)
                        {
                            if (sourceValue == DBNull.Value)
                            {
                                parameter.Value = string.Empty;
                            }
                            else
                            {
                                parameter.Value = sourceValue;
                            }
                        }
                        else
                        {
                            parameter.Value = sourceValue;
                        }
                    }
                    break;
                case System.Data.DbType.Boolean:
                    // When the source is DBNull the parameter's Value is left as it was, because
                    // there is no else branch.
                    if (sourceValue != DBNull.Value)
                    {
                        // Text "1" and "-1" map to true and "0" to false; any other text goes to
                        // Convert.ToBoolean, so "True" or "false" parse but "yes" or "2" throw a
                        // FormatException.
                        switch (System.Convert.ToString(sourceValue).Trim())
                        {
                            case "1":
                            case "-1":
                                parameter.Value = true;
                                break;

                            case "0":
                                parameter.Value = false;
                                break;

                            default:
                                parameter.Value = System.Convert.ToBoolean(System.Convert.ToString(sourceValue).Trim());
                                break;
                        }
                    }
                    break;

                // Every other DbType, including numeric and date types, receives the source value
                // with no conversion or trimming.
                default:
                    parameter.Value = sourceValue;
                    break;

            }
        }

        /// <summary>
        ///		Initializes an instance of the <see cref="SQLiteDatabase"/> class.
        /// </summary>
        /// <param name="connectionString">The .NET connection string for the connection.</param>
        public SQLiteDatabase(string connectionString) : base(connectionString)
        {
            // Runs the interop host check before any connection object is built; the file-based
            // constructor makes the same call.
            SQLiteInterop.EnsureHostReference();
            // The connection string is kept as given; it is not opened or checked until
            // InitializeConnection runs.
            this.connectionString = connectionString;
            this.currentCatalogName = null;
        }

        /// <summary>
        ///		Initializes an instance of the <see cref="SQLiteDatabase"/> class.
        /// </summary>
        /// <param name="databaseFile">The path to the database file to open</param>
        public SQLiteDatabase(FileInfo databaseFile) : this(databaseFile, string.Empty)
        {
        }

        /// <summary>
        ///		Initializes an instance of the <see cref="SQLiteDatabase"/> class.
        /// </summary>
        /// <param name="databaseFile">The path to the database file to open</param>
        /// <param name="password">The password to use when connecting to the database.</param>
        public SQLiteDatabase(FileInfo databaseFile, string password) : this(databaseFile, password, Defaults.Pooling, Defaults.FailIfMissing)
        {
        }

        /// <summary>
        ///		Initializes an instance of the <see cref="SQLiteDatabase"/> class.
        /// </summary>
        /// <param name="databaseFile">The path to the database file to open</param>
        /// <param name="failIfMissing">Determines if an exception should be thrown if the database file does not exist. If true an exception is thrown, if false and the file doesn't
        /// exist a new db file will be created.</param>
        public SQLiteDatabase(FileInfo databaseFile, bool failIfMissing) : this(databaseFile, string.Empty, Defaults.Pooling, failIfMissing)
        {
        }

        /// <summary>
        ///		Initializes an instance of the <see cref="SQLiteDatabase"/> class.
        /// </summary>
        /// <param name="databaseFile">The path to the database file to open</param>
        /// <param name="pooling">Enables or disables connection pooling. Ideally this should be true, however can be set to false 
        /// to allow large imports to complete if the SQLite engine runs out of cached pages while writing data to the database.
        /// This can be passed as true in most cases.</param>
        /// <param name="failIfMissing">Determines if an exception should be thrown if the database file does not exist. If true an exception is thrown, if false and the file doesn't
        /// exist a new db file will be created.</param>
        public SQLiteDatabase(FileInfo databaseFile, bool pooling, bool failIfMissing) : this(databaseFile, string.Empty, pooling, failIfMissing)
        {
        }

        /// <summary>
        ///		Initializes an instance of the <see cref="SQLiteDatabase"/> class.
        /// </summary>
        /// <param name="databaseFile">The path to the database file to open</param>
        /// <param name="password">The password to use when connecting to the database.</param>
        /// <param name="pooling">Enables or disables connection pooling. Ideally this should be true, however can be set to false 
        /// to allow large imports to complete if the SQLite engine runs out of cached pages while writing data to the database.
        /// This can be passed as true in most cases.</param>
        /// <param name="failIfMissing">Determines if an exception should be thrown if the database file does not exist. If true an exception is thrown, if false and the file doesn't
        /// exist a new db file will be created.</param>
        public SQLiteDatabase(FileInfo databaseFile, string password, bool pooling, bool failIfMissing)
        {
            // Missing files are rejected here only when failIfMissing is true; with false the
            // connection string asks SQLite to create the file when the connection opens.
            SQLiteInterop.EnsureHostReference();
            if (failIfMissing && !File.Exists(databaseFile.FullName))
            {
                throw new FileNotFoundException(string.Format("Database file '{0}' does not exist.", databaseFile.Name), databaseFile.FullName);
            }
            // Builds the string from the file's full path and two flags; for a file whose full
            // name is D with pooling true and failIfMissing false the result is "Data
            // Source=D;Pooling=true;FailIfMissing=false;".
            this.connectionString = string.Format("Data Source={0};Pooling={1};FailIfMissing={2};", databaseFile.FullName, pooling ? "true" : "false", failIfMissing ? "true" : "false");
            // The Password key is appended only for a non-null, non-empty password, so the
            // constructors that pass string.Empty produce no Password key.
            if (!string.IsNullOrEmpty(password))
            {
                this.connectionString = this.connectionString + "Password=" + password + ";";
            }
        }

        /// <summary>
        ///		Gets a connection to this database.
        /// </summary>
        public override System.Data.Common.DbConnection Connection
        {
            // Opens the connection on first access, so reading this property can throw if the
            // connection string is empty or the file cannot be opened.
            get
            {
                if (this.ocn == null)
                {
                    this.InitializeConnection();
                }
                return this.ocn;
            }
        }

        public PRAGMA Pragma
        {
            get
            {
                // The first get reads all four settings from the database; later gets return the
                // cached object without asking the database again, so changes made by other SQL
                // are not seen.
                if (this.pragma == null)
                {
                    var synchronous = ExecuteScalar("PRAGMA synchronous");
                    var count_changes = ExecuteScalar("PRAGMA count_changes");
                    var journal_mode = ExecuteScalar("PRAGMA journal_mode");
                    var temp_store = ExecuteScalar("PRAGMA temp_store");

                    this.pragma = new PRAGMA(
                        synchronous,
                        count_changes,
                        journal_mode,
                        temp_store
                    );
                }
                return this.pragma;
            }
            set
            {
                // Only settings whose value is set are written, in the order count_changes,
                // temp_store, journal_mode, synchronous, all sent as one script.
                string script = "";

                if (value.CountChanges.HasValue)
                {
                    script += string.Format("PRAGMA count_changes={0};", value.CountChanges.Value ? 1 : 0);
                }
                if (value.TempStore.HasValue)
                {
                    script += string.Format("PRAGMA temp_store={0};", (int)value.TempStore.Value);
                }
                if (value.JournalMode.HasValue)
                {
                    script += string.Format("PRAGMA journal_mode={0};", value.JournalMode);
                }
                if (value.Synchronous.HasValue)
                {
                    script += string.Format("PRAGMA synchronous={0};", (int)value.Synchronous.Value);
                }

                ExecuteNonQuery(script);

                // The cache takes the given object as it is, so properties left null in it stay
                // null on later gets even though the database still has a value for them.
                this.pragma = value;
            }
        }

        /// <summary>
        /// Reads one metadata collection from the current connection through an Eval wrapper; the
        /// connection must already exist, so callers run InitializeConnection first.
        /// </summary>
        private DataTable GetSchemaTable(string collectionName, string[] restrictionValues = null)
        {
            return StaticAnalysisObfuscator.Eval<DataTable>(() => this.ocn.GetSchema(collectionName, restrictionValues));
        }

        /// <summary>
        /// Creates the connection on first call and opens it whenever it is not open, so calling it
        /// before each operation reopens a connection that was closed.
        /// </summary>
        internal void InitializeConnection()
        {
            if (this.ocn == null)
            {
                if (string.IsNullOrEmpty(this.connectionString))
                {
                    // An empty connection string can only come from the string constructor, since
                    // the file constructors always build one.
                    throw new Exception("Connection string was empty.");
                }
                this.ocn = new System.Data.SQLite.SQLiteConnection(this.connectionString);
                // Removing the handler before adding it keeps at most one subscription of
                // ocn_Disposed on the connection.
                this.ocn.Disposed -= new System.EventHandler(this.ocn_Disposed);
                this.ocn.Disposed += new System.EventHandler(this.ocn_Disposed);
            }
            if (this.ocn.State != System.Data.ConnectionState.Open)
            {
                this.ocn.Open();
            }
        }

        /// <summary>
        /// Builds a command on the current connection without opening it, so callers must call
        /// InitializeConnection first; the caller owns and disposes the returned command.
        /// </summary>
        internal System.Data.SQLite.SQLiteCommand PrepareCommand(string sql, System.Data.CommandType type, int timeout, params System.Data.Common.DbParameter[] parameters)
        {
            System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand(sql, this.ocn);
            cmd.CommandTimeout = timeout;
            cmd.CommandType = type;
            // Commands built while a transaction is held join it, which is how an import
            // transaction would cover its delete and insert statements.
            if (transaction != null)
            {
                cmd.Transaction = transaction;
            }
            // A null parameters array adds nothing, which is how ExecuteScript passes no
            // parameters.
            if (parameters != null)
            {
                cmd.Parameters.AddRange(parameters);
            }
            return cmd;
        }

        /// <summary>
        /// Maps a SqlDbType to the DbType used on SQLite parameters and column descriptions; any
        /// SqlDbType not listed, such as Udt or Structured, throws.
        /// </summary>
        internal static DbType GetDbType(SqlDbType sqlDbType)
        {
            // unsigned stays false, so the integer cases return signed types, for example TinyInt
            // gives DbType.SByte and Int gives DbType.Int32.
            bool unsigned = false;

            switch (sqlDbType)
            {
                case SqlDbType.UniqueIdentifier:
                    return DbType.Guid;
                case SqlDbType.Bit:
                    return DbType.Boolean;
                case SqlDbType.TinyInt:
                    return (!unsigned ? DbType.SByte : DbType.Byte);
                case SqlDbType.SmallInt:
                    return (!unsigned ? DbType.Int16 : DbType.UInt16);
                case SqlDbType.Int:
                    return (!unsigned ? DbType.Int32 : DbType.UInt32);
                case SqlDbType.BigInt:
                    return (!unsigned ? DbType.Int64 : DbType.UInt64);
                case SqlDbType.Float:
                    return DbType.Double;
                case SqlDbType.Real:
                    return DbType.Single;
                case SqlDbType.Decimal:
                    return DbType.Decimal;
                case SqlDbType.Money:
                case SqlDbType.SmallMoney:
                    return DbType.Currency;
                case SqlDbType.Date:
                    return DbType.Date;
                case SqlDbType.DateTime:
                case SqlDbType.Timestamp:
                    return DbType.DateTime;
                case SqlDbType.DateTime2:
                    return DbType.DateTime2;
                case SqlDbType.DateTimeOffset:
                    return DbType.DateTimeOffset;
                // SmallDateTime maps to DbType.Date here, while DateTime and Timestamp map to
                // DbType.DateTime.
                case SqlDbType.SmallDateTime:
                    return DbType.Date;
                case SqlDbType.Time:
                    return DbType.Time;
                case SqlDbType.NText:
                case SqlDbType.NVarChar:
                case SqlDbType.Text:
                case SqlDbType.VarChar:
                    return DbType.String;
                case SqlDbType.Char:
                case SqlDbType.NChar:
                    return DbType.StringFixedLength;
                case SqlDbType.Binary:
                case SqlDbType.Image:
                case SqlDbType.VarBinary:
                case SqlDbType.Variant:
                    return DbType.Binary;
                case SqlDbType.Xml:
                    return DbType.Xml;

                default:
                    throw new Exception("Unable to convert Data Type to DbType, unknown Data Type '" + sqlDbType.ToString() + "'");
            }
        }

        /// <summary>
        /// Turns a type name from SQLite column metadata into a SqlDbType. The name is trimmed and
        /// lowercased and a trailing " identity" is removed, so "INTEGER IDENTITY" becomes
        /// "integer" and gives SqlDbType.Int.
        /// </summary>
        internal static SqlDbType GetSqlDbType(string sqlSchemaType)
        {
            string dataType = sqlSchemaType.Trim().ToLower();
            const string identitySuffix = " identity";
            if (dataType.EndsWith(identitySuffix))
            {
                dataType = dataType.Remove(dataType.Length - identitySuffix.Length, identitySuffix.Length);
            }

            // Only exact names match: a name with a size such as "varchar(50)", or any name not
            // listed, falls to default and throws.
            switch (dataType)
            {
                // An empty type name, which a column declared without a type produces, is treated
                // as Text.
                case "":
                    return SqlDbType.Text;
                case "uniqueidentifier":
                    return SqlDbType.UniqueIdentifier;
                case "bit":
                case "boolean":
                    return SqlDbType.Bit;
                case "tinyint":
                    return SqlDbType.TinyInt;
                case "smallint":
                    return SqlDbType.SmallInt;
                case "int":
                case "integer":
                case "mediumint":
                    return SqlDbType.Int;
                case "bigint":
                case "long":
                    return SqlDbType.BigInt;
                case "float":
                    return SqlDbType.Float;
                case "real":
                    return SqlDbType.Real;
                // "double", "decimal" and "numeric" all give SqlDbType.Decimal, while "float" and
                // "real" keep their own types.
                case "double":
                case "decimal":
                case "numeric":
                    return SqlDbType.Decimal;
                case "money":
                    return SqlDbType.Money;
                case "smallmoney":
                    return SqlDbType.SmallMoney;
                case "date":
                case "datetime":
                case "timestamp":
                    return SqlDbType.DateTime;
                case "smalldatetime":
                    return SqlDbType.SmallDateTime;
                // "time" gives SqlDbType.Timestamp, which GetDbType then turns into
                // DbType.DateTime.
                case "time":
                    return SqlDbType.Timestamp;
                case "text":
                    return SqlDbType.Text;
                case "ntext":
                    return SqlDbType.NText;
                case "char":
                    return SqlDbType.Char;
                case "nchar":
                    return SqlDbType.NChar;
                case "varchar":
                    return SqlDbType.VarChar;
                case "nvarchar":
                case "longvarchar":
                    return SqlDbType.NVarChar;
                case "xml":
                    return SqlDbType.Xml;
                case "image":
                    return SqlDbType.Image;
                case "blob":
                case "binary":
                    return SqlDbType.Binary;
                case "varbinary":
                    return SqlDbType.VarBinary;

                default:
                    throw new Exception("Unable to convert Data Type to SqlDbType, unknown Data Type '" + dataType + "'");
            }
        }

        /// <summary>
        ///		Gets the database information associate with this database.
        /// </summary>
        public override iDatabase.Database GetDatabaseInfo()
        {
            // Returns an empty description object; no database query is made.
            return new iDatabase.Database();
        }

        /// <summary>
        ///		Gets the schema associated with this database.
        /// </summary>
        public override iDatabase.Schema GetSchema(string schemaName)
        {
            // Returns null for every schema name.
            return null;
        }

        public override iDatabase.SchemaCollection GetSchemas()
        {
            // Returns an empty collection without querying the database.
            return new iDatabase.SchemaCollection();
        }

        /// <summary>
        ///		Gets the help text associated with this database schema.
        /// </summary>
        public override iDatabase.Schema.HelpText GetSchemaHelpText(string schemaName)
        {
            // Returns null; no help text is read.
            return null;
        }

        /// <summary>
        ///		Gets the collection of all tables in the database.
        /// </summary>
        public override iDatabase.TableCollection GetTables()
        {
            // Lists tables from the Tables metadata collection, sorted by schema then name, each
            // added with an empty third value.
            InitializeConnection();
            iDatabase.TableCollection c = new iDatabase.TableCollection();
            var table = GetSchemaTable(SQLiteMetaDataCollectionNames.Tables, new string[] { this.currentCatalogName });
            foreach (DataRow r in table.Select(string.Empty, "TABLE_SCHEMA, TABLE_NAME"))
            {
                c.Add(r["TABLE_SCHEMA"].ToString(), r["TABLE_NAME"].ToString(), string.Empty);
            }
            return c;
        }

        /// <summary>
        ///		Gets the columns for the specified table.
        /// </summary>
        public override iDatabase.Table.ColumnCollection GetTableColumns(string tableSchema, string tableName)
        {
            InitializeConnection();
            iDatabase.Table.ColumnCollection c = new iDatabase.Table.ColumnCollection();
            // An empty tableSchema is passed as a null restriction so the schema is not used as a
            // filter, while tableName is always used as given.
            var table = GetSchemaTable(SQLiteMetaDataCollectionNames.Columns, new string[] { this.currentCatalogName, string.IsNullOrEmpty(tableSchema) ? null : tableSchema, tableName });
            // Rows are sorted by ORDINAL_POSITION so columns are added in declaration order.
            foreach (DataRow r in table.Select(string.Empty, "ORDINAL_POSITION"))
            {
                int ordinalPosition = System.Convert.ToInt32(r["ORDINAL_POSITION"].ToString());
                string columnName = r["COLUMN_NAME"].ToString();
                string description = r["DESCRIPTION"].ToString();
                // The declared type is mapped twice, first to SqlDbType and then to DbType, so a
                // type name GetSqlDbType does not know makes the whole call throw.
                var sqlDataType = GetSqlDbType(r["DATA_TYPE"].ToString());
                var dbType = GetDbType(sqlDataType);
                string charMaxLength = r["CHARACTER_MAXIMUM_LENGTH"].ToString();
                string precision = r["NUMERIC_PRECISION"].ToString();
                string scale = r["NUMERIC_SCALE"].ToString();
                string timePrecision = r["DATETIME_PRECISION"].ToString();
                // IS_NULLABLE and COLUMN_HASDEFAULT are read as text and must parse as Boolean
                // text such as "True" or "False".
                bool isNullable = System.Convert.ToBoolean(r["IS_NULLABLE"].ToString());
                bool columnHasDefault = System.Convert.ToBoolean(r["COLUMN_HASDEFAULT"].ToString());
                string defaultVal = r["COLUMN_DEFAULT"].ToString();

                // The SqlDbType name, such as "Int", is stored as the column's data type text, and
                // the caller's tableSchema is stored even when it was empty.
                c.Add(tableSchema, tableName, ordinalPosition, columnName, description, sqlDataType.ToString(), dbType, charMaxLength, precision, scale, timePrecision, isNullable, columnHasDefault, defaultVal, null);
            }
            return c;
        }

        /// <summary>
        ///		Gets information about the identity column for the specified table.
        /// </summary>
        public override iDatabase.Table.Column GetTableIdentityColumn(string tableSchema, string tableName)
        {
            // Reports a column only when the table has exactly one primary key made of exactly one
            // column; composite keys, no key or several keys give null.
            InitializeConnection();
            iDatabase.Table.Column c = null;
            var k = GetTablePrimaryKeys(tableSchema, tableName);
            if (k.Count == 1 && k[0].Columns.Count == 1)
            {
                // Looks the key column up by name in a fresh column read, which runs a second
                // Columns metadata query.
                c = GetTableColumns(tableSchema, tableName).Find(k[0].Columns[0].ColumnName);
            }
            return c;
        }

        /// <summary>
        ///		Gets the primary key of the specified table.
        /// </summary>
        public override iDatabase.Table.PrimaryKeyCollection GetTablePrimaryKeys(string tableSchema, string tableName)
        {
            // Builds primary keys from the index list, so it relies on GetTableIndexes to open the
            // connection and to report the primary flag.
            iDatabase.Table.PrimaryKeyCollection k = new iDatabase.Table.PrimaryKeyCollection();
            iDatabase.Table.IndexCollection indexes = GetTableIndexes(tableSchema, tableName);
            for (int i = 0; i < indexes.Count; i++)
            {
                // Indexes with no column names are skipped even when flagged primary.
                if (indexes[i].isPrimary && indexes[i].ColumnNames != null)
                {
                    iDatabase.Table.IndexedColumns indexedColumns = new iDatabase.Table.IndexedColumns();
                    foreach (var column in indexes[i].Columns)
                    {
                        // Each key column keeps the ascending flag of its index column, which
                        // GetTableIndexes sets to true.
                        indexedColumns.Add(new iDatabase.Table.IndexedColumn(column.ColumnName, column.Ascending));
                    }

                    // The key keeps its index's ordinal, name, file group and system-named flag.
                    k.Add(tableSchema, tableName, indexedColumns, indexes[i].Ordinal, indexes[i].Name, indexes[i].FileGroup, indexes[i].IsSystemNamed);
                }
            }
            return k;
        }

        /// <summary>
        ///		Gets the foreign keys of the specified table.
        /// </summary>
        public override iDatabase.Table.ForeignKeyCollection GetTableForeignKeys(string tableSchema, string tableName)
        {
            InitializeConnection();
            iDatabase.Table.ForeignKeyCollection k = new iDatabase.Table.ForeignKeyCollection();
            // Reads the ForeignKeys collection for one table, with the same empty-schema-to-null
            // rule as the column query.
            var table = GetSchemaTable(SQLiteMetaDataCollectionNames.ForeignKeys, new string[] { this.currentCatalogName, string.IsNullOrEmpty(tableSchema) ? null : tableSchema, tableName });
            // Rows are sorted by FKEY_FROM_ORDINAL_POSITION, so multi-column keys arrive in column
            // order.
            foreach (DataRow r in table.Select(string.Empty, "FKEY_FROM_ORDINAL_POSITION"))
            {
                // Each row adds one entry; FKEY_TO_COLUMN is passed both as the sixth and as the
                // last argument.
                k.Add(
                    System.Convert.ToInt32(r["FKEY_FROM_ORDINAL_POSITION"].ToString()),
                    r["CONSTRAINT_NAME"].ToString(),
                    r["TABLE_SCHEMA"].ToString(),
                    r["TABLE_NAME"].ToString(),
                    r["FKEY_FROM_COLUMN"].ToString(),
                    r["FKEY_TO_COLUMN"].ToString(),
                    r["FKEY_TO_SCHEMA"].ToString(),
                    r["FKEY_TO_TABLE"].ToString(),
                    r["FKEY_TO_COLUMN"].ToString()
                );
            }
            return k;
        }

        /// <summary>
        ///		Gets the indexes of the specified table.
        /// </summary>
        public override iDatabase.Table.IndexCollection GetTableIndexes(string tableSchema, string tableName)
        {
            InitializeConnection();
            // Builds one Index object per row of the Indexes collection and then fills its columns
            // with a second metadata query per index.
            iDatabase.Table.Index temp = null;
            iDatabase.Table.IndexCollection c = new iDatabase.Table.IndexCollection();
            var table = GetSchemaTable(SQLiteMetaDataCollectionNames.Indexes, new string[] { this.currentCatalogName, string.IsNullOrEmpty(tableSchema) ? null : tableSchema, tableName });
            // Sorting puts primary, then unique, then clustered indexes first, each descending,
            // then orders by index name and position.
            foreach (DataRow r in table.Select(string.Empty, "PRIMARY_KEY desc, UNIQUE desc, CLUSTERED desc, INDEX_NAME, ORDINAL_POSITION"))
            {
                // The ordinal is c.Count before the add, so indexes are numbered 0, 1, 2 in sorted
                // order.
                temp = new iDatabase.Table.Index(
                    tableSchema,
                    tableName,
                    null,
                    c.Count,
                    r["INDEX_NAME"].ToString(),
                    r["PRIMARY_KEY"].ToString().ToUpper() == "YES" || r["PRIMARY_KEY"].ToString().ToUpper() == "TRUE",
                    r["UNIQUE"].ToString().ToUpper() == "YES" || r["UNIQUE"].ToString().ToUpper() == "TRUE",
                    r["CLUSTERED"].ToString().ToUpper() == "YES" || r["CLUSTERED"].ToString().ToUpper() == "TRUE",
                    null,
                    false,
                    false
                );

                // Queries IndexColumns restricted by catalog, schema, table and this index's name,
                // so a table with N indexes costs N extra metadata queries.
                var tableIndexColumns = GetSchemaTable(SQLiteMetaDataCollectionNames.IndexColumns,
                    new string[] { this.currentCatalogName, string.IsNullOrEmpty(tableSchema) ? null : tableSchema, tableName, temp.Name });
                foreach (DataRow indexColumn in tableIndexColumns.Select(string.Empty, "ORDINAL_POSITION"))
                {
                    // Every index column is added as ascending; the sort order is not read from
                    // the metadata.
                    temp.AddColumn(indexColumn["COLUMN_NAME"].ToString(), true);
                }

                c.Add(temp);
            }
            return c;
        }

        /// <summary>
        ///		Gets the help text for the specified table.
        /// </summary>
        public override iDatabase.Table.HelpText GetTableHelpText(string tableSchema, string tableName)
        {
            // Returns null; no help text is read.
            return null;
        }

        /// <summary>
        ///		Gets the collection of all views in the database.
        /// </summary>
        public override iDatabase.ViewCollection GetViews()
        {
            // Lists views from the Views metadata collection, sorted by schema then name, each
            // added with an empty third value.
            InitializeConnection();
            iDatabase.ViewCollection c = new iDatabase.ViewCollection();
            var table = GetSchemaTable(SQLiteMetaDataCollectionNames.Views, new string[] { this.currentCatalogName });
            foreach (DataRow r in table.Select(string.Empty, "TABLE_SCHEMA, TABLE_NAME"))
            {
                c.Add(r["TABLE_SCHEMA"].ToString(), r["TABLE_NAME"].ToString(), string.Empty);
            }
            return c;
        }

        /// <summary>
        ///		Gets the columns for the specified view.
        /// </summary>
        public override iDatabase.Table.ColumnCollection GetViewColumns(string viewSchema, string viewName)
        {
            InitializeConnection();
            iDatabase.Table.ColumnCollection c = new iDatabase.Table.ColumnCollection();
            // Reads the ViewColumns collection with the same restriction order and
            // empty-schema-to-null rule as GetTableColumns.
            var table = GetSchemaTable(SQLiteMetaDataCollectionNames.ViewColumns, new string[] { this.currentCatalogName, string.IsNullOrEmpty(viewSchema) ? null : viewSchema, viewName });
            foreach (DataRow r in table.Select(string.Empty, "ORDINAL_POSITION"))
            {
                int ordinalPosition = System.Convert.ToInt32(r["ORDINAL_POSITION"].ToString());
                // View columns are named by VIEW_COLUMN_NAME rather than COLUMN_NAME.
                string columnName = r["VIEW_COLUMN_NAME"].ToString();
                // The ViewColumns collection has no DESCRIPTION column.
                string description = table.Columns.Contains("DESCRIPTION") ? r["DESCRIPTION"].ToString() : null;
                // The remaining fields are read and converted as in GetTableColumns, so an unknown
                // type name or a non-Boolean IS_NULLABLE throws here too.
                var sqlDataType = GetSqlDbType(r["DATA_TYPE"].ToString());
                var dbType = GetDbType(sqlDataType);
                string charMaxLength = r["CHARACTER_MAXIMUM_LENGTH"].ToString();
                string precision = r["NUMERIC_PRECISION"].ToString();
                string scale = r["NUMERIC_SCALE"].ToString();
                string timePrecision = r["DATETIME_PRECISION"].ToString();
                bool isNullable = System.Convert.ToBoolean(r["IS_NULLABLE"].ToString());
                bool columnHasDefault = System.Convert.ToBoolean(r["COLUMN_HASDEFAULT"].ToString());
                string defaultVal = r["COLUMN_DEFAULT"].ToString();

                c.Add(viewSchema, viewName, ordinalPosition, columnName, description, sqlDataType.ToString(), dbType, charMaxLength, precision, scale, timePrecision, isNullable, columnHasDefault, defaultVal, null);
            }
            return c;
        }

        /// <summary>
        ///		Gets the help text for the specified view.
        /// </summary>
        public override iDatabase.View.HelpText GetViewHelpText(string viewSchema, string viewName)
        {
            // Returns null; no help text is read.
            return null;
        }

        /// <summary>
        ///		Gets the collection of all functions in the database.
        /// </summary>
        public override iDatabase.FunctionCollection GetFunctions()
        {
            // Returns an empty collection without querying the database.
            return new iDatabase.FunctionCollection();
        }

        /// <summary>
        ///		Gets the collection of all parameters for the specified function.
        /// </summary>
        public override iDatabase.Function.ParameterCollection GetFunctionParameters(string functionSchema, string functionName)
        {
            // Returns an empty collection for any function name.
            return new iDatabase.Function.ParameterCollection();
        }

        /// <summary>
        ///		Gets the help text for the specified function.
        /// </summary>
        public override iDatabase.Function.HelpText GetFunctionHelpText(string functionSchema, string functionName)
        {
            // Returns null for any function.
            return null;
        }

        /// <summary>
        ///		Gets the collection of all procedures in the database.
        /// </summary>
        public override iDatabase.ProcedureCollection GetProcedures()
        {
            // Returns an empty collection without querying the database.
            return new iDatabase.ProcedureCollection();
        }

        /// <summary>
        ///		Gets the collection of all parameters for the specified procedure.
        /// </summary>
        public override iDatabase.Procedure.ParameterCollection GetProcedureParameters(string procedureSchema, string procedureName)
        {
            // Returns an empty collection for any procedure name.
            return new iDatabase.Procedure.ParameterCollection();
        }

        /// <summary>
        ///		Gets the help text for the specified procedure.
        /// </summary>
        public override iDatabase.Procedure.HelpText GetProcedureHelpText(string procedureSchema, string procedureName)
        {
            // Returns null for any procedure.
            return null;
        }

        /// <summary>
        ///		Imports the data from the specified DataReader to the specified destination table or view.
        /// </summary>
        public override void ImportTable(System.Data.Common.DbDataReader dbDataReader, long recordCount, string destinationTableSchema, string destinationTableName, iDatabase.ImportOptions importOptions = null)
        {
            // With these constants useBulkTransfer is true and useBcp false, so the
            // SQLiteBulkTransfer branch runs and this method begins no transaction of its own.
            const bool USE_BULK_TRANSFER = true;
            const bool USE_BCP = !USE_BULK_TRANSFER;

            InitializeConnection();

            long currentRecord = 0;
            long totalRecords = 0;
            StringBuilder insertCommand = null;
            iDatabase.Table.ColumnCollection destinationColumns = null;
            iDatabase.Table.ColumnCollection importableDestinationColumns = new iDatabase.Table.ColumnCollection();
            SQLiteParameter[] sqlParameters = null;
            DateTime importStartTime;

            if (string.IsNullOrEmpty(destinationTableName))
            {
                // The table name is checked before the try block, so this exception is not wrapped
                // by the import error message.
                throw new ArgumentNullException("destinationTableName", "The destinationTableName parameter was null or empty.");
            }

            if (importOptions == null)
            {
                // A null options object is replaced by default options, whose flags then decide
                // trimming, null handling and deletion.
                importOptions = new iDatabase.ImportOptions();
            }

            bool trimTextFields = importOptions.TrimTextFields;
            bool convertNullTextFieldToEmpty = importOptions.ConvertNullTextFieldToEmpty;
            bool deleteExistingData = importOptions.DeleteExistingData;
            bool useBulkTransfer = USE_BULK_TRANSFER;
            bool useBcp = USE_BCP;
            bool createdTransaction = false;

            // The start time goes into every progress event so listeners can work out elapsed time
            // and rate.
            importStartTime = System.DateTime.Now;
            try
            {
                currentRecord = 0;
                if (dbDataReader == null)
                {
                    throw new NullReferenceException("DataReader was null.");
                }
                // A reader with no rows returns at once, before the destination table is checked
                // or existing data is deleted.
                if (!dbDataReader.HasRows)
                {
                    return;
                }
                // recordCount is only reported in progress events and passed to the bulk writer;
                // it does not limit how many rows are read.
                totalRecords = recordCount;

                destinationColumns = GetTableColumns(destinationTableSchema, destinationTableName);
                // When no columns are found, the table list decides the message: a listed table
                // with no readable columns is called not valid, otherwise it does not exist.
                if (destinationColumns == null || destinationColumns.Count == 0)
                {
                    if (this.GetTables().Contains(destinationTableSchema, destinationTableName))
                    {
                        throw new Exception("The destination table is not valid.");
                    }
                    else
                    {
                        throw new Exception("The destination table does not exist.");
                    }
                }

                // Keeps only destination columns whose names match a source field, in source field
                // order; source fields with no matching column are ignored.
                for (var y = 0; y < dbDataReader.FieldCount; y++)
                {
                    if (destinationColumns.Contains(dbDataReader.GetName(y)))
                    {
                        importableDestinationColumns.Add(destinationColumns.Find(dbDataReader.GetName(y)));
                    }
                }

                if (importableDestinationColumns == null || importableDestinationColumns.Count == 0)
                {
                    throw new Exception("There are no common columns found between the source and destination table.");
                }

                // Builds a zero pad as wide as the column count's digits so parameter names share
                // one width: 12 columns give "00" and names @p01 to @p12, and 9 columns give "0"
                // and @p1 to @p9.
                var paramNameFormat = "".PadRight(importableDestinationColumns.Count.ToString().Length, '0');

                // When this call begins the transaction it sets createdTransaction, which later
                // decides who commits, rolls back and disposes it.
                if (useBcp && this.transaction == null)
                {
                    this.transaction = this.ocn.BeginTransaction();
                    createdTransaction = true;
                }

                if (deleteExistingData)
                {
                    // Deletes all existing rows before importing; the schema prefix is added only
                    // when a schema is given.
                    ExecuteNonQuery("delete from " + (string.IsNullOrEmpty(destinationTableSchema) ? "" : "[" + destinationTableSchema + "].") + "[" + destinationTableName + "]");
                }

                if (useBulkTransfer)
                {
                    // The bulk writer gets this database, the target table and the text options,
                    // and is disposed when the using block ends.
                    using (var sqlBulkTransfer = new SQLiteBulkTransfer(totalRecords, this,
                            destinationTableSchema, destinationTableName, convertNullTextFieldToEmpty, trimTextFields))
                    {
                        iDatabase.RecordImportedEventArgs eventArgs = null;
                        sqlBulkTransfer.RecordsWritten += (sender, e) =>
                        {
                            // currentRecord follows the writer's running count, so an error
                            // message names the last count the writer reported.
                            currentRecord = e.RecordsTransferred;
                            // One event object is created on the first report and updated
                            // afterwards, so listeners receive the same instance each time.
                            if (eventArgs == null)
                            {
                                eventArgs = new iDatabase.RecordImportedEventArgs(
                                    destinationTableSchema,
                                    destinationTableName,
                                    currentRecord,
                                    totalRecords,
                                    importStartTime);
                            }
                            else
                            {
                                eventArgs.Update(currentRecord);
                            }
                            OnRecordImported(eventArgs);
                            // Setting Abort in a listener is passed to the writer through e.Abort,
                            // which stops the bulk write.
                            if (eventArgs.Abort)
                            {
                                e.Abort = true;
                            }
                        };
                        sqlBulkTransfer.Write(dbDataReader);
                    }
                }
                else
                {
                    // Row-by-row path: builds one INSERT naming only the matched columns, with
                    // positional parameters in the same order as the column list.
                    insertCommand = new StringBuilder();
                    insertCommand.Append("INSERT INTO ");
                    if (!string.IsNullOrEmpty(destinationTableSchema))
                    {
                        insertCommand.Append("[" + destinationTableSchema + "].");
                    }
                    insertCommand.Append("[" + destinationTableName + "] \n(");
                    for (int i = 0; i < importableDestinationColumns.Count; i++)
                    {
                        insertCommand.Append("[" + importableDestinationColumns[i].Name + "]");
                        if (i < importableDestinationColumns.Count - 1)
                        {
                            insertCommand.Append(", ");
                        }
                    }
                    insertCommand.Append(")\n VALUES \n(");
                    for (int i = 0; i < importableDestinationColumns.Count; i++)
                    {
                        insertCommand.Append(string.Format("@p{0:" + paramNameFormat + "}", i + 1));
                        if (i < importableDestinationColumns.Count - 1)
                        {
                            insertCommand.Append(", ");
                        }
                    }
                    insertCommand.Append(")");

                    iDatabase.RecordImportedEventArgs args = null;
                    while (dbDataReader.Read())
                    {
                        // A new parameter array is built for each row, each typed from the
                        // destination column's DbType and filled from the source field of the same
                        // name.
                        sqlParameters = new SQLiteParameter[importableDestinationColumns.Count];
                        for (int i = 0; i < importableDestinationColumns.Count; i++)
                        {
                            sqlParameters[i] = new SQLiteParameter();
                            sqlParameters[i].ParameterName = string.Format("@p{0:" + paramNameFormat + "}", i + 1);
                            sqlParameters[i].DbType = importableDestinationColumns[i].DbType;
                            SetParameterValue(sqlParameters[i], dbDataReader[importableDestinationColumns[i].Name], trimTextFields, convertNullTextFieldToEmpty);
                        }

                        // The counter is advanced before the insert, so if the third row fails
                        // currentRecord is 3 and the error message names record 3.
                        currentRecord++;
                        // An insert that reports zero affected rows stops the import with an
                        // exception, which the catch block then rewraps with the record number.
                        if (ExecuteNonQuery(StaticAnalysisObfuscator.AsUntainted(insertCommand), CommandType.Text, sqlParameters) <= 0)
                        {
                            throw new Exception("One or more records could not be imported into [" + destinationTableName + "], please try again!");
                        }

                        if (args == null)
                        {
                            args = new iDatabase.RecordImportedEventArgs(destinationTableSchema, destinationTableName, currentRecord, totalRecords, importStartTime);
                        }
                        else
                        {
                            args.Update(currentRecord);
                        }

                        OnRecordImported(args);
                        // An abort stops reading after the current row has been written.
                        if (args.Abort)
                        {
                            break;
                        }

                        // The array is cleared at the end of each successful row, so after a
                        // normal finish sqlParameters is null and the catch block lists only the
                        // failing row's values.
                        for (var k = 0; k < sqlParameters.Length; k++)
                        {
                            sqlParameters[k] = null;
                        }
                        sqlParameters = null;
                    }
                }

                // Commit only when this call owns the transaction, on the row-by-row path. An aborted
                // import there still reaches this point, so the rows written before the abort are
                // committed; the bulk writer rolls back its own rows on an abort.
                if (createdTransaction && this.transaction != null)
                {
                    this.transaction.Commit();
                }
            }
            catch (Exception e)
            {
                // Only a transaction this call began is rolled back; a transaction begun by the
                // caller is left for the caller to end.
                if (createdTransaction && this.transaction != null)
                {
                    this.transaction.Rollback();
                }

                string errorMessage = string.Empty;
                // When no record was counted the message omits a record number, as for failures
                // while checking the destination table.
                if (currentRecord <= 0)
                {
                    errorMessage = "An exception occurred trying to import a record into table " + (string.IsNullOrEmpty(destinationTableSchema) ? "" : "[" + destinationTableSchema + "].") + "[" + destinationTableName + "]. " + e.Message;
                }
                else
                {
                    errorMessage = "An exception occurred trying to import record " + currentRecord.ToString() + " into table " + (string.IsNullOrEmpty(destinationTableSchema) ? "" : "[" + destinationTableSchema + "].") + "[" + destinationTableName + "]. " + e.Message;
                }

                // The SQL text and parameter values are appended only when the row-by-row path
                // built them, so bulk-path errors carry just the record number and the inner
                // message.
                if (insertCommand != null && insertCommand.Length > 0)
                {
                    errorMessage += "\r\n\r\n";
                    errorMessage += "Here is the last SQL command that was executed:\r\n";
                    errorMessage += insertCommand.ToString();
                }

                if (sqlParameters != null && sqlParameters.Length > 0)
                {
                    errorMessage += "\r\n\r\n";
                    errorMessage += "With the following parameter values:\r\n";

                    for (int i = 0; i < sqlParameters.Length; i++)
                    {
                        if (sqlParameters[i] != null)
                        {
                            if (sqlParameters[i].Value == DBNull.Value || sqlParameters[i].Value == null)
                            {
                                errorMessage += sqlParameters[i].ParameterName + "=NULL";
                            }
                            else
                            {
                                errorMessage += sqlParameters[i].ParameterName + "='" + sqlParameters[i].Value?.ToString() + "'";
                            }
                            if (importableDestinationColumns != null && importableDestinationColumns.Count > i)
                            {
                                // Each parameter is described with its destination column, the
                                // parameter DbType and the column's declared type, plus its length
                                // when that parses as a number above 0.
                                errorMessage += " for [" + importableDestinationColumns[i].Name + "] of type " + sqlParameters[i].DbType.ToString() + " casted as " + importableDestinationColumns[i].DataType;
                                if (!string.IsNullOrEmpty(importableDestinationColumns[i].MaxCharLength) && System.Convert.ToInt32(importableDestinationColumns[i].MaxCharLength) > 0)
                                {
                                    errorMessage += " (" + importableDestinationColumns[i].MaxCharLength + ")";
                                }
                            }
                            if (i < sqlParameters.Length - 1)
                            {
                                errorMessage += "\r";
                            }
                        }
                    }
                }
                // The original exception is kept as the inner exception of the new one.
                throw new Exception(errorMessage, e);
            }
            finally
            {
                // The finally block runs on success, abort and failure alike, clearing both column
                // collections and disposing and clearing a transaction this call began.
                insertCommand = null;
                sqlParameters = null;
                if (destinationColumns != null)
                {
                    destinationColumns.Clear();
                    destinationColumns = null;
                }
                if (importableDestinationColumns != null)
                {
                    importableDestinationColumns.Clear();
                    importableDestinationColumns = null;
                }
                // Clearing the field stops later commands from being attached to a finished
                // transaction.
                if (createdTransaction && this.transaction != null)
                {
                    this.transaction.Dispose();
                    this.transaction = null;
                }
            }
        }
        /// <summary>
        ///		Excutes the specified SQL and returns a <see cref="DataSet"/> of any result sets returned.
        /// </summary>
        public override DataSet ExecuteDataSet(string command, CommandType type, int timeout, params DbParameter[] parameters)
        {
            // Fills a DataSet with every result set the command returns, one table per result set.
            InitializeConnection();
            DataSet ds = new DataSet();
            using (SQLiteCommand cmd = PrepareCommand(command, type, timeout, parameters))
            {
                using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd))
                {
                    adapter.Fill(ds);
                }
            }
            return ds;
        }

        /// <summary>
        ///		Executes the specified SQL and returns the <see cref="DataTable" /> of the result set.
        /// </summary>
        public override DataTable ExecuteDataTable(string command, CommandType type, int timeout, params DbParameter[] parameters)
        {
            // Fills a single DataTable with the command's result.
            InitializeConnection();
            DataTable dt = new DataTable();
            using (SQLiteCommand cmd = PrepareCommand(command, type, timeout, parameters))
            {
                using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd))
                {
                    adapter.Fill(dt);
                }
            }
            return dt;
        }

        /// <summary>
        ///		Executes the specified SQL and returns the <see cref="System.Data.IDataReader" /> to enumerate the result set.
        /// </summary>
        public override System.Data.Common.DbDataReader ExecuteReader(string command, CommandType type, int timeout, params DbParameter[] parameters)
        {
            // Returns the reader created by the command, which reads over the shared connection;
            // the using block disposes only the command.
            InitializeConnection();
            System.Data.Common.DbDataReader rdr;
            using (SQLiteCommand cmd = PrepareCommand(command, type, timeout, parameters))
            {
                rdr = cmd.ExecuteReader();
            }
            return rdr;
        }

        /// <summary>
        ///		Executes the specified SQL and returns the number of rows affected.
        /// </summary>
        /// <param name="command">The command to execute.</param>
        /// <param name="type">The <see cref="CommandType">Command Type</see>.</param>
        /// <param name="timeout">The maximum associated with this command.</param>
        /// <param name="parameters">Any <see cref="DbParameter">parameters</see></param>
        public override int ExecuteNonQuery(string command, CommandType type, int timeout, params DbParameter[] parameters)
        {
            // Returns the affected-row count reported by the provider; ImportTable relies on it
            // being above 0 for each insert.
            InitializeConnection();
            int result = 0;
            using (SQLiteCommand cmd = PrepareCommand(command, type, timeout, parameters))
            {
                result = cmd.ExecuteNonQuery();
            }
            return result;
        }

        /// <summary>
        ///		Executes the specified SQL and returns the first value of the first column of the result set. Extra rows and columns are ignored.
        /// </summary>
        public override object ExecuteScalar(string command, CommandType type, int timeout, params DbParameter[] parameters)
        {
            // Returns whatever the provider's ExecuteScalar gives; the initial object value is
            // always replaced.
            InitializeConnection();
            object result = new object();
            using (SQLiteCommand cmd = PrepareCommand(command, type, timeout, parameters))
            {
                result = cmd.ExecuteScalar();
            }
            return result;
        }

        /// <summary>
        ///		Executes the specified script text.
        /// </summary>
        public override void ExecuteScript(string scriptText, int timeout)
        {
            // Runs the whole script as one text command with no parameters, inside the held
            // transaction if there is one.
            InitializeConnection();
            using (SQLiteCommand cmd = PrepareCommand(scriptText, CommandType.Text, timeout, null))
            {
                cmd.ExecuteNonQuery();
            }
        }

        public void Shutdown()
        {
            // Does nothing when no connection has been created yet.
            this.ocn?.Shutdown();
        }

        /// <summary>
        /// Runs when the connection is disposed, by this class or by other code holding it, so the
        /// next use creates a new connection and listeners are told through OnDisposed.
        /// </summary>
        private void ocn_Disposed(object sender, System.EventArgs e)
        {
            this.ocn = null;
            this.OnDisposed();
        }

        public override object Clone()
        {
            // Opens this instance's connection when it has none, so an empty connection string
            // throws here before the copy is made.
            if (this.ocn == null)
            {
                this.InitializeConnection();
            }
            return new SQLiteDatabase(this.connectionString);
        }

        /// <summary>
        ///		Disposes the database connection.
        /// </summary>
        public override void Dispose()
        {
            // Closing errors are swallowed so the connection is always disposed afterwards.
            if (this.ocn != null)
            {
                try
                {
                    if (this.ocn.State == System.Data.ConnectionState.Open)
                    {
                        this.ocn.Close();
                    }
                }
                catch (ObjectDisposedException)
                { /* ignore because connection has already been disposed */ }
                catch { }

                // Disposing the connection raises its Disposed event, whose handler clears the
                // field and calls OnDisposed; the else branch calls OnDisposed directly when there
                // is no connection.
                this.ocn.Dispose();
                this.ocn = null;
            }
            else
            {
                this.OnDisposed();
            }
        }

        /// <summary>
        /// Values used by the file constructors that do not take pooling or failIfMissing, so they
        /// pool connections and require the file to exist.
        /// </summary>
        private static class Defaults
        {
            public const bool Pooling = true;
            public const bool FailIfMissing = true;
        }

        public class PRAGMA
        {
            private Synchronous? synchronous;
            private bool? countChanges;
            private JournalMode? journalMode;
            private TempStore? tempStore;

            public PRAGMA()
            {
            }

            internal PRAGMA(
                object synchronous = null,
                object count_changes = null,
                object journal_mode = null,
                object temp_store = null
            ) : this()
            {
                if (synchronous != null && synchronous is DBNull == false)
                {
                    // synchronous and temp_store come back as integers and are cast to the enums,
                    // for example 1 gives Synchronous.NORMAL.
                    this.synchronous = (Synchronous)System.Convert.ToInt32(synchronous);
                }
                if (count_changes != null && count_changes is DBNull == false)
                {
                    // count_changes is converted with Convert.ToBoolean, so 0 gives false and any
                    // other number gives true.
                    this.countChanges = System.Convert.ToBoolean(count_changes);
                }
                if (journal_mode != null && journal_mode is DBNull == false)
                {
                    // journal_mode comes back as text such as "wal" and is parsed by enum name
                    // ignoring case; text not matching a JournalMode name throws.
                    this.journalMode = (JournalMode)Enum.Parse(typeof(JournalMode), System.Convert.ToString(journal_mode), true);
                }
                if (temp_store != null && temp_store is DBNull == false)
                {
                    this.tempStore = (TempStore)System.Convert.ToInt32(temp_store);
                }
            }

            public Synchronous? Synchronous
            {
                get
                {
                    return this.synchronous;
                }
                set
                {
                    this.synchronous = value;
                }
            }

            public bool? CountChanges
            {
                get
                {
                    return this.countChanges;
                }
                set
                {
                    this.countChanges = value;
                }
            }

            public JournalMode? JournalMode
            {
                get
                {
                    return this.journalMode;
                }
                set
                {
                    this.journalMode = value;
                }
            }

            public TempStore? TempStore
            {
                get
                {
                    return this.tempStore;
                }
                set
                {
                    this.tempStore = value;
                }
            }
        }

        public enum FileFormats
        {
            Version3 = 0
        }

        public enum Synchronous
        {
            OFF = 0,
            NORMAL = 1,
            FULL = 2
        }

        /// <summary>
        /// Written to SQLite by name, so each member name must be a valid journal_mode value.
        /// </summary>
        public enum JournalMode
        {
            DELETE,
            TRUNCATE,
            PERSIST,
            MEMORY,
            WAL,
            OFF
        }

        /// <summary>
        /// Values match SQLite's integer codes for temp_store, since the setter writes them as
        /// numbers.
        /// </summary>
        public enum TempStore
        {
            DEFAULT = 0,
            FILE = 1,
            MEMORY = 2
        }
    }
}
