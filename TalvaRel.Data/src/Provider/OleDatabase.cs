/*
 * Reads a database's schema and runs commands over OLE DB, all through one OleDbConnection that is
 * created on first use and kept in the instance. The schema readers open the connection first,
 * then query a schema rowset through GetSchemaTable with a restriction array in the rowset's own
 * order, and map the rows into iDatabase objects with the static helpers. Connection events are
 * passed on to the base class's OnStateChange, OnInfoMessage and OnDisposed. ImportTable checks
 * the destination table, then hands the rows to OleBulkTransfer and reports progress through
 * OnRecordImported. Clone builds a new instance from the stored file and password or from the
 * connection string, and Dispose releases the connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.IO;
using System.Linq;

namespace TalvaRel.Data.Provider
{
	/// <summary>
	/// OLE DB provider interface (Access/Jet, ACE and any other OLE DB provider). The schema is
	/// read from the OLE DB schema rowsets, so it works with every provider that supplies them.
	/// </summary>
	public class OleDatabase : iDatabase
	{
		#region Data Members

			// protected - member variables
			//
			protected FileInfo sourceFile;
			/// <summary>
			/// Kept with sourceFile so that Clone can rebuild a file-based instance with the same
			/// password.
			/// </summary>
			protected string password;

			// private - member variables
			//
			private OleDbConnection ocn;

			// OLE DB PROCEDURE_TYPE and PARAMETER_TYPE values
			private const int DB_PT_FUNCTION = 3;
			/// <summary>
			/// These are compared against the PARAMETER_TYPE column. A null PARAMETER_TYPE is read
			/// as 1, which matches none of them and so becomes an Input parameter.
			/// </summary>
			private const int DBPARAMTYPE_INPUTOUTPUT = 2;
			private const int DBPARAMTYPE_OUTPUT = 3;
			private const int DBPARAMTYPE_RETURNVALUE = 4;
			// OLE DB COLLATION value of a descending index column
			private const int DB_COLLATION_DESC = 2;

		#endregion Data Members

		#region Constructors

			/// <summary>
			/// Sets nothing itself, so InitializeConnection throws at first use if connectionString
			/// is still empty then.
			/// </summary>
			protected OleDatabase()
			{
			}

			/// <summary>
			/// Initializes a new instance of the TalvaRel.Data.Provider.OleDatabase class.
			/// </summary>
			/// <param name="connectionString">A complete OLE DB connection string, provider included.</param>
			public OleDatabase(string connectionString)
				: base(connectionString)
			{
				// Stored as well as passed to the base constructor. Clone reads it back when no
				// file was given.
				this.connectionString = connectionString;
			}

			/// <summary>
			/// Initializes a new instance of the TalvaRel.Data.Provider.OleDatabase class on a database file.
			/// </summary>
			/// <param name="sourceFile">The database file (.mdb, .accdb, ...)</param>
			/// <param name="password">The database password; empty or null for none</param>
			public OleDatabase(FileInfo sourceFile, string password)
				: base(GetConnectionString(sourceFile, password))
			{
				this.sourceFile = sourceFile;
				this.password = password;
				// Because sourceFile is now set, Clone takes the file branch and passes the file
				// and password rather than this string.
				this.connectionString = GetConnectionString(sourceFile, password);
			}

		#endregion Constructors

		#region Properties

			public override DbConnection Connection
			{
				get
				{
					if (ocn == null)
					{
						// Only reached while ocn is null, so a connection that exists but was
						// closed is returned closed from this getter.
						InitializeConnection();
					}
					return ocn;
				}
			}

		#endregion Properties

		#region Static - Methods

			/// <summary>
			/// Builds the connection string of a database file. An .accdb file needs the ACE
			/// provider; every other file is opened with Jet 4.0. The password is only written when
			/// one is given.
			/// </summary>
			public static string GetConnectionString(FileInfo sourceFile, string password)
			{
				DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
				// The extension is compared ignoring case, so ".ACCDB" also selects ACE; ".mdb",
				// any other extension or none at all gets Jet 4.0.
				builder["Provider"] = sourceFile.Extension.Equals(".accdb", StringComparison.OrdinalIgnoreCase) ? "Microsoft.ACE.OLEDB.12.0" : "Microsoft.Jet.OLEDB.4.0";
				builder["Data Source"] = sourceFile.FullName;
				// A null or empty password leaves the password key out of the string entirely.
				if (!string.IsNullOrEmpty(password))
				{
					builder["Jet OLEDB:Database Password"] = password;
				}
				// The builder quotes any value that needs it, so a file path containing a
				// semicolon stays one value.
				return builder.ConnectionString;
			}

			/// <summary>
			/// Turns a row of the OLE DB COLUMNS schema rowset into a column. DataType holds the
			/// OleDbType name of DATA_TYPE (e.g. "WChar", "Integer"), as AccessDatabase expects.
			/// </summary>
			public static iDatabase.Table.Column ConstructColumn(string schema, string table, DataRow oleDbSchemaRow)
			{
				// DATA_TYPE holds the numeric OLE DB type code; the cast gives both the enum name
				// stored as DataType and the input for GetDbType.
				OleDbType oleDbType = (OleDbType)Convert.ToInt32(oleDbSchemaRow["DATA_TYPE"]);

				// Optional columns go through GetString and GetBoolean, so a provider that lacks
				// one yields null or false; ORDINAL_POSITION and COLUMN_NAME are read directly and
				// must be present.
				return new iDatabase.Table.Column(schema,
					table,
					Convert.ToInt32(oleDbSchemaRow["ORDINAL_POSITION"]),
					oleDbSchemaRow["COLUMN_NAME"].ToString(),
					GetString(oleDbSchemaRow, "DESCRIPTION"),
					oleDbType.ToString(),
					GetDbType(oleDbType),
					GetString(oleDbSchemaRow, "CHARACTER_MAXIMUM_LENGTH"),
					GetString(oleDbSchemaRow, "NUMERIC_PRECISION"),
					GetString(oleDbSchemaRow, "NUMERIC_SCALE"),
					GetString(oleDbSchemaRow, "DATETIME_PRECISION"),
					GetBoolean(oleDbSchemaRow, "IS_NULLABLE"),
					GetBoolean(oleDbSchemaRow, "COLUMN_HASDEFAULT"),
					GetString(oleDbSchemaRow, "COLUMN_DEFAULT"),
					GetString(oleDbSchemaRow, "COLLATION_NAME"));
			}

			/// <summary>
			/// The DbType an OleDbParameter takes for a column of the given OLE DB type.
			/// </summary>
			internal static DbType GetDbType(OleDbType oleDbType)
			{
				// For example WChar maps to String and VarChar to AnsiString; any type not listed,
				// such as Variant or IDispatch, falls through to Object.
				switch (oleDbType)
				{
					case OleDbType.BigInt:				return DbType.Int64;
					case OleDbType.UnsignedBigInt:		return DbType.UInt64;
					case OleDbType.Integer:				return DbType.Int32;
					case OleDbType.UnsignedInt:			return DbType.UInt32;
					case OleDbType.SmallInt:			return DbType.Int16;
					case OleDbType.UnsignedSmallInt:	return DbType.UInt16;
					case OleDbType.TinyInt:				return DbType.SByte;
					case OleDbType.UnsignedTinyInt:		return DbType.Byte;
					case OleDbType.Boolean:				return DbType.Boolean;
					case OleDbType.Currency:			return DbType.Currency;
					case OleDbType.Decimal:				return DbType.Decimal;
					case OleDbType.Numeric:
					case OleDbType.VarNumeric:			return DbType.VarNumeric;
					case OleDbType.Double:				return DbType.Double;
					case OleDbType.Single:				return DbType.Single;
					case OleDbType.Date:
					case OleDbType.DBTimeStamp:
					case OleDbType.Filetime:			return DbType.DateTime;
					case OleDbType.DBDate:				return DbType.Date;
					case OleDbType.DBTime:				return DbType.Time;
					case OleDbType.Guid:				return DbType.Guid;
					case OleDbType.Char:
					case OleDbType.VarChar:
					case OleDbType.LongVarChar:			return DbType.AnsiString;
					case OleDbType.WChar:
					case OleDbType.VarWChar:
					case OleDbType.LongVarWChar:
					case OleDbType.BSTR:				return DbType.String;
					case OleDbType.Binary:
					case OleDbType.VarBinary:
					case OleDbType.LongVarBinary:		return DbType.Binary;
					default:							return DbType.Object;
				}
			}

			private static string GetString(DataRow dataRow, string columnName)
			{
				// Null comes back both when the rowset has no such column and when the value is
				// DBNull. A number comes back as its text, so a length of 255 gives "255".
				if (!dataRow.Table.Columns.Contains(columnName) || dataRow.IsNull(columnName))
				{
					return null;
				}
				return dataRow[columnName].ToString();
			}

			private static bool GetBoolean(DataRow dataRow, string columnName)
			{
				// A missing column or DBNull counts as false; otherwise Convert.ToBoolean takes a
				// bool, a number (non-zero is true) or "True"/"False" text.
				if (!dataRow.Table.Columns.Contains(columnName) || dataRow.IsNull(columnName))
				{
					return false;
				}
				return Convert.ToBoolean(dataRow[columnName]);
			}

			/// <summary>
			/// "[schema].[name]", or "[name]" when the provider has no schemas (Jet).
			/// </summary>
			private static string GetQuotedName(string schema, string name)
			{
				// Closing brackets are doubled so the name stays inside its brackets: schema "dbo"
				// and name "a]b" give "[dbo].[a]]b]", and a null schema gives just "[a]]b]".
				return (string.IsNullOrEmpty(schema) ? "" : "[" + schema.Replace("]", "]]") + "].") + "[" + name.Replace("]", "]]") + "]";
			}

			/// <summary>
			/// Splits definition text into help text lines. A definition that is only the body
			/// (Jet gives the SELECT of a query) gets the CREATE header in front.
			/// </summary>
			private static string[] GetHelpTextLines(string createHeader, string definition)
			{
				// Null, empty or whitespace definitions give null, and every caller then returns a
				// null HelpText.
				if (string.IsNullOrWhiteSpace(definition))
				{
					return null;
				}

				var lines = new List<string>();
				// The check ignores leading whitespace and case. For example "SELECT * FROM T"
				// with header "CREATE VIEW [V] AS" gives two lines, the header first.
				if (!definition.TrimStart().StartsWith("CREATE", StringComparison.OrdinalIgnoreCase))
				{
					lines.Add(createHeader);
				}
				// CRLF is folded to LF before splitting, and TrimEnd removes any stray trailing CR
				// and spaces; blank lines are kept.
				foreach (var line in definition.Replace("\r\n", "\n").Split('\n'))
				{
					lines.Add(line.TrimEnd());
				}
				return lines.ToArray();
			}

		#endregion Static - Methods

		#region Internal - Methods

			/// <summary>
			/// Uses ocn directly, so the caller must have run InitializeConnection first or ocn may
			/// still be null.
			/// </summary>
			private DataTable GetSchemaTable(Guid schema, object[] restrictions)
			{
				// The provider's schema rowset for the given Guid. Restrictions left null match
				// everything.
				return ocn.GetOleDbSchemaTable(schema, restrictions);
			}

			/// <summary>
			/// Creates the connection once and opens it whenever it is closed.
			/// </summary>
			internal void InitializeConnection()
			{
				// The connection object is built only once per instance; later calls only reopen
				// it.
				if (ocn == null)
				{
					if (string.IsNullOrEmpty(connectionString))
					{
						throw new Exception("Connection string was empty.");
					}

					ocn = new OleDbConnection(connectionString);
					// Each handler is removed before it is added, so it stays attached exactly
					// once.
					ocn.Disposed -= new EventHandler(ocn_Disposed);
					ocn.Disposed += new EventHandler(ocn_Disposed);

					ocn.StateChange -= new StateChangeEventHandler(ocn_StateChange);
					ocn.StateChange += new StateChangeEventHandler(ocn_StateChange);

					ocn.InfoMessage -= new OleDbInfoMessageEventHandler(ocn_InfoMessage);
					ocn.InfoMessage += new OleDbInfoMessageEventHandler(ocn_InfoMessage);
				}

				// An open connection is left alone, so callers can run this before every
				// operation; a closed one is reopened on the same object.
				if (ocn.State != ConnectionState.Open)
				{
					ocn.Open();
				}
			}

			internal OleDbCommand PrepareCommand(string sql, CommandType type, int timeout, params DbParameter[] parameters)
			{
				// The command is bound to ocn, so InitializeConnection must already have run.
				OleDbCommand command = new OleDbCommand(sql, ocn);
				command.CommandTimeout = timeout;
				command.CommandType = type;

				// A null array adds nothing. The loop casts every element to OleDbParameter, so
				// any other DbParameter type throws InvalidCastException.
				if (parameters != null)
				{
					// OLE DB parameters are positional; they are added in the order given.
					foreach (OleDbParameter parameter in parameters)
					{
						command.Parameters.Add(parameter);
					}
				}
				return command;
			}

			/// <summary>
			/// Rows of the PROCEDURES rowset; functions are the rows with PROCEDURE_TYPE
			/// DB_PT_FUNCTION, procedures all others.
			/// </summary>
			private IEnumerable<DataRow> GetProcedureRows(bool functions)
			{
				// This is an iterator, so the connection is opened only when enumeration starts,
				// not when the method is called.
				this.InitializeConnection();

				DataTable dataSchema = this.GetSchemaTable(OleDbSchemaGuid.Procedures, null);
				// An empty filter selects every row; the sort string orders them by schema and
				// then name.
				foreach (DataRow dataRow in dataSchema.Select("", "PROCEDURE_SCHEMA, PROCEDURE_NAME"))
				{
					// A row with a null PROCEDURE_TYPE counts as not a function and is listed as a
					// procedure.
					bool isFunction = !dataRow.IsNull("PROCEDURE_TYPE") && Convert.ToInt32(dataRow["PROCEDURE_TYPE"]) == DB_PT_FUNCTION;
					if (isFunction == functions)
					{
						yield return dataRow;
					}
				}
			}

			private DataRow[] GetProcedureParameterRows(string procedureSchema, string procedureName)
			{
				this.InitializeConnection();

				// The restrictions are catalog, schema, procedure name and parameter name. An
				// empty schema becomes null so it matches any schema, as it must for Jet, which
				// has none.
				DataTable dataSchema = this.GetSchemaTable(OleDbSchemaGuid.Procedure_Parameters,
					new object[] { null, string.IsNullOrEmpty(procedureSchema) ? null : procedureSchema, procedureName, null });
				// Sorting by ORDINAL_POSITION returns the parameters in their declared order.
				return dataSchema.Select("", "ORDINAL_POSITION");
			}

			private DataRow GetProcedureRow(string procedureSchema, string procedureName)
			{
				this.InitializeConnection();

				DataTable dataSchema = this.GetSchemaTable(OleDbSchemaGuid.Procedures,
					new object[] { null, string.IsNullOrEmpty(procedureSchema) ? null : procedureSchema, procedureName, null });
				// With no schema given, the name may match in more than one schema, and then the
				// first row is used. No match gives null.
				return dataSchema.Rows.Count == 0 ? null : dataSchema.Rows[0];
			}

		#endregion Internal - Methods

		#region Public - Methods

			public override iDatabase.Database GetDatabaseInfo()
			{
				this.InitializeConnection();

				// A file database is named after its file; other providers report the current
				// catalog.
				if (this.sourceFile != null)
				{
					// A file database reports the file name without extension and the file
					// system's creation time, with an id of 0.
					return new iDatabase.Database(0, Path.GetFileNameWithoutExtension(this.sourceFile.Name), this.sourceFile.CreationTime);
				}
				// No creation time is available from the connection, so MinValue is used.
				return new iDatabase.Database(0, ocn.Database, DateTime.MinValue);
			}

			/// <summary>
			/// The schemas that own tables or views. Not every provider supports the SCHEMATA
			/// rowset (Jet does not), the TABLES rowset they all have.
			/// </summary>
			public override iDatabase.SchemaCollection GetSchemas()
			{
				this.InitializeConnection();

				iDatabase.SchemaCollection remarks = new iDatabase.SchemaCollection();
				DataTable dataSchema = this.GetSchemaTable(OleDbSchemaGuid.Tables, null);
				// The filter drops rows with a null schema, and the sort makes names come out
				// alphabetically. Jet reports null schemas, so the result there is empty.
				foreach (DataRow dataRow in dataSchema.Select("TABLE_SCHEMA IS NOT NULL", "TABLE_SCHEMA"))
				{
					string schemaName = dataRow["TABLE_SCHEMA"].ToString();
					// The TABLES rowset has one row per table, so the Exists check keeps each
					// schema once; empty names are skipped as well.
					if (schemaName.Length > 0 && !remarks.Exists(s => s.Name == schemaName))
					{
						remarks.Add(schemaName);
					}
				}
				return remarks;
			}

			public override iDatabase.Schema GetSchema(string schemaName)
			{
				// Rebuilds the whole schema list on each call and compares names case-sensitively.
				return this.GetSchemas().Find(s => s.Name == schemaName);
			}

			/// <summary>
			/// OLE DB gives no schema definition text.
			/// </summary>
			public override iDatabase.Schema.HelpText GetSchemaHelpText(string schemaName)
			{
				return null;
			}

			#region Tables

			public override iDatabase.TableCollection GetTables()
			{
				this.InitializeConnection();

				iDatabase.TableCollection remarks = new iDatabase.TableCollection();
				// The fourth restriction is TABLE_TYPE; "TABLE" excludes views and rows typed
				// "SYSTEM TABLE".
				DataTable dataSchema = this.GetSchemaTable(OleDbSchemaGuid.Tables,
					new object[] { null, null, null, "TABLE" });

				foreach (DataRow dataRow in dataSchema.Select("", "TABLE_SCHEMA, TABLE_NAME"))
				{
					remarks.Add(GetString(dataRow, "TABLE_SCHEMA"),
								dataRow["TABLE_NAME"].ToString(),
								GetString(dataRow, "DESCRIPTION"));
				}
				return remarks;
			}

			public override iDatabase.Table.ColumnCollection GetTableColumns(string tableSchema, string tableName)
			{
				this.InitializeConnection();

				iDatabase.Table.ColumnCollection remarks = new iDatabase.Table.ColumnCollection();
				DataTable dataSchema = this.GetSchemaTable(OleDbSchemaGuid.Columns,
					new object[] { null, string.IsNullOrEmpty(tableSchema) ? null : tableSchema, tableName, null });

				foreach (DataRow dataRow in dataSchema.Select("", "ORDINAL_POSITION"))
				{
					// The columns carry the caller's tableSchema, not the row's TABLE_SCHEMA, so a
					// null schema argument gives columns with a null schema.
					remarks.Add(OleDatabase.ConstructColumn(tableSchema, tableName, dataRow));
				}
				return remarks;
			}

			/// <summary>
			/// The COLUMNS rowset has no auto-increment flag, so the key information of an empty
			/// result of the table is read instead.
			/// </summary>
			public override iDatabase.Table.Column GetTableIdentityColumn(string tableSchema, string tableName)
			{
				this.InitializeConnection();

				string identityColumnName = null;
				// "WHERE 1 = 0" returns no data rows; only the column metadata is wanted.
				using (OleDbCommand command = this.PrepareCommand("SELECT * FROM " + GetQuotedName(tableSchema, tableName) + " WHERE 1 = 0", CommandType.Text, 30, null))
				{
					// KeyInfo asks the provider for key and auto-increment information along with
					// the schema.
					using (OleDbDataReader reader = command.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
					{
						DataTable schemaTable = reader.GetSchemaTable();
						// A provider whose schema table has no IsAutoIncrement column leaves the
						// result null.
						if (schemaTable != null && schemaTable.Columns.Contains("IsAutoIncrement"))
						{
							foreach (DataRow dataRow in schemaTable.Rows)
							{
								if (GetBoolean(dataRow, "IsAutoIncrement"))
								{
									identityColumnName = dataRow["ColumnName"].ToString();
									// The first auto-increment column found is taken and the
									// search stops there.
									break;
								}
							}
						}
					}
				}

				// The COLUMNS rowset is read again so that the full column description is
				// returned, found by its name.
				return identityColumnName == null ? null : this.GetTableColumns(tableSchema, tableName).Find(identityColumnName);
			}

			/// <summary>
			/// One primary key per PK_NAME, holding its columns in ORDINAL order.
			/// </summary>
			public override iDatabase.Table.PrimaryKeyCollection GetTablePrimaryKeys(string tableSchema, string tableName)
			{
				this.InitializeConnection();

				iDatabase.Table.PrimaryKeyCollection remarks = new iDatabase.Table.PrimaryKeyCollection();
				// The restrictions are catalog, schema and table name.
				DataTable dataSchema = this.GetSchemaTable(OleDbSchemaGuid.Primary_Keys,
					new object[] { null, string.IsNullOrEmpty(tableSchema) ? null : tableSchema, tableName });

				// Rows are sorted by ORDINAL before grouping, so each key's columns keep their
				// position order. A null PK_NAME turns into an empty string through ToString.
				foreach (var primaryKey in dataSchema.Select("", "PK_NAME, ORDINAL").GroupBy(r => r["PK_NAME"].ToString()))
				{
					iDatabase.Table.IndexedColumns indexedColumns = new iDatabase.Table.IndexedColumns();
					foreach (DataRow dataRow in primaryKey)
					{
						indexedColumns.Add(new iDatabase.Table.IndexedColumn(dataRow["COLUMN_NAME"].ToString(), true));
					}

					// The sequence number is the running count plus one, so the first key gets 1
					// and the second gets 2.
					remarks.Add(tableSchema,
								tableName,
								indexedColumns,
								remarks.Count + 1,
								primaryKey.Key,
								null,
								false);
				}
				return remarks;
			}

			/// <summary>
			/// The foreign keys owned by the table (the table is the FK side), one entry per
			/// column.
			/// </summary>
			public override iDatabase.Table.ForeignKeyCollection GetTableForeignKeys(string tableSchema, string tableName)
			{
				this.InitializeConnection();

				iDatabase.Table.ForeignKeyCollection remarks = new iDatabase.Table.ForeignKeyCollection();
				// The first three restrictions select the primary-key side and the last three the
				// foreign-key side, so the table is matched as the owner of the key.
				DataTable dataSchema = this.GetSchemaTable(OleDbSchemaGuid.Foreign_Keys,
					new object[] { null, null, null, null, string.IsNullOrEmpty(tableSchema) ? null : tableSchema, tableName });

				foreach (DataRow dataRow in dataSchema.Select("", "FK_NAME, ORDINAL"))
				{
					// A key over two columns gives two entries with the same FK_NAME and ORDINAL 1
					// and 2.
					remarks.Add(Convert.ToInt32(dataRow["ORDINAL"]),
								GetString(dataRow, "FK_NAME"),
								GetString(dataRow, "FK_TABLE_SCHEMA"),
								GetString(dataRow, "FK_TABLE_NAME"),
								GetString(dataRow, "FK_COLUMN_NAME"),
								GetString(dataRow, "PK_NAME"),
								GetString(dataRow, "PK_TABLE_SCHEMA"),
								GetString(dataRow, "PK_TABLE_NAME"),
								GetString(dataRow, "PK_COLUMN_NAME"),
								null,
								GetString(dataRow, "UPDATE_RULE"),
								GetString(dataRow, "DELETE_RULE"));
				}
				return remarks;
			}

			public override iDatabase.Table.IndexCollection GetTableIndexes(string tableSchema, string tableName)
			{
				this.InitializeConnection();

				iDatabase.Table.Index index = null;
				iDatabase.Table.IndexCollection remarks = new iDatabase.Table.IndexCollection();
				// The restrictions are catalog, schema, index name, type and table name; the table
				// name is the fifth.
				DataTable dataSchema = this.GetSchemaTable(OleDbSchemaGuid.Indexes,
					new object[] { null, string.IsNullOrEmpty(tableSchema) ? null : tableSchema, null, null, tableName });

				// After the first row of an index, the rows that follow add its remaining columns
				// in order.
				foreach (DataRow dataRow in dataSchema.Select("", "PRIMARY_KEY desc, UNIQUE desc, CLUSTERED desc, INDEX_NAME, ORDINAL_POSITION"))
				{
					// A missing or null COLLATION counts as ascending; only the descending
					// collation value marks a column descending.
					bool ascending = dataRow.Table.Columns.Contains("COLLATION") && !dataRow.IsNull("COLLATION") ? Convert.ToInt32(dataRow["COLLATION"]) != DB_COLLATION_DESC : true;
					// The sort keeps the rows of one index together, so the first row creates the
					// index and each later row with the same name finds it here.
					index = remarks.Find(dataRow["INDEX_NAME"].ToString());
					if (index == null)
					{
						iDatabase.Table.IndexedColumns indexedColumns = new iDatabase.Table.IndexedColumns();
						indexedColumns.Add(new iDatabase.Table.IndexedColumn(dataRow["COLUMN_NAME"].ToString(), ascending));

						// Because of the sort order, primary, unique and clustered indexes are
						// added first and so receive the lowest sequence numbers.
						remarks.Add(tableSchema,
							tableName,
							indexedColumns,
							remarks.Count + 1,
							dataRow["INDEX_NAME"].ToString(),
							GetBoolean(dataRow, "PRIMARY_KEY"),
							GetBoolean(dataRow, "UNIQUE"),
							GetBoolean(dataRow, "CLUSTERED"),
							null,
							false,
							false);
					}
					else
					{
						index.AddColumn(dataRow["COLUMN_NAME"].ToString(), ascending);
					}
				}
				return remarks;
			}

			/// <summary>
			/// OLE DB gives no table definition text.
			/// </summary>
			public override iDatabase.Table.HelpText GetTableHelpText(string tableSchema, string tableName)
			{
				return null;
			}

			#endregion Tables

			#region Views

			public override iDatabase.ViewCollection GetViews()
			{
				this.InitializeConnection();

				iDatabase.ViewCollection remarks = new iDatabase.ViewCollection();
				// The fourth restriction keeps only rows whose TABLE_TYPE is "VIEW".
				DataTable dataSchema = this.GetSchemaTable(OleDbSchemaGuid.Tables,
					new object[] { null, null, null, "VIEW" });

				foreach (DataRow dataRow in dataSchema.Select("", "TABLE_SCHEMA, TABLE_NAME"))
				{
					remarks.Add(GetString(dataRow, "TABLE_SCHEMA"),
								dataRow["TABLE_NAME"].ToString(),
								GetString(dataRow, "DESCRIPTION"));
				}
				return remarks;
			}

			/// <summary>
			/// The COLUMNS rowset lists view columns like table columns.
			/// </summary>
			public override iDatabase.Table.ColumnCollection GetViewColumns(string viewSchema, string viewName)
			{
				// The returned columns carry the view's schema and name in place of a table's.
				return this.GetTableColumns(viewSchema, viewName);
			}

			/// <summary>
			/// VIEW_DEFINITION of the VIEWS rowset; null when the provider gives none.
			/// </summary>
			public override iDatabase.View.HelpText GetViewHelpText(string viewSchema, string viewName)
			{
				this.InitializeConnection();

				// The restrictions are catalog, schema and view name; only the first matching row
				// is read.
				DataTable dataSchema = this.GetSchemaTable(OleDbSchemaGuid.Views,
					new object[] { null, string.IsNullOrEmpty(viewSchema) ? null : viewSchema, viewName });
				if (dataSchema.Rows.Count == 0)
				{
					return null;
				}

				// When the definition lacks CREATE, a header such as "CREATE VIEW [Q1] AS" is put
				// in front.
				string[] lines = GetHelpTextLines("CREATE VIEW " + GetQuotedName(viewSchema, viewName) + " AS", GetString(dataSchema.Rows[0], "VIEW_DEFINITION"));
				return lines == null ? null : new iDatabase.View.HelpText(lines);
			}

			#endregion Views

			#region Functions

			public override iDatabase.FunctionCollection GetFunctions()
			{
				iDatabase.FunctionCollection remarks = new iDatabase.FunctionCollection();
				foreach (DataRow dataRow in this.GetProcedureRows(true))
				{
					// Every function is recorded as Scalar, whatever it returns.
					remarks.Add(GetString(dataRow, "PROCEDURE_SCHEMA"), dataRow["PROCEDURE_NAME"].ToString(), iDatabase.Function.Types.Scalar);
				}
				return remarks;
			}

			public override iDatabase.Function.ParameterCollection GetFunctionParameters(string functionSchema, string functionName)
			{
				iDatabase.Function.ParameterCollection remarks = new iDatabase.Function.ParameterCollection();
				foreach (DataRow dataRow in this.GetProcedureParameterRows(functionSchema, functionName))
				{
					// A null PARAMETER_TYPE is read as 1, and 1 matches no constant below, so the
					// mode is Input.
					int parameterType = dataRow.IsNull("PARAMETER_TYPE") ? 1 : Convert.ToInt32(dataRow["PARAMETER_TYPE"]);
					OleDbType oleDbType = (OleDbType)Convert.ToInt32(dataRow["DATA_TYPE"]);
					iDatabase.Function.Parameter.Modes mode =
						parameterType == DBPARAMTYPE_RETURNVALUE ? iDatabase.Function.Parameter.Modes.ReturnValue :
						parameterType == DBPARAMTYPE_OUTPUT ? iDatabase.Function.Parameter.Modes.Output :
						parameterType == DBPARAMTYPE_INPUTOUTPUT ? iDatabase.Function.Parameter.Modes.InputOutput :
						iDatabase.Function.Parameter.Modes.Input;

					// Unlike the procedure version, the return value row is kept and flagged by
					// the seventh argument.
					remarks.Add(Convert.ToInt32(dataRow["ORDINAL_POSITION"]),
								dataRow["PARAMETER_NAME"].ToString(),
								mode,
								oleDbType.ToString(),
								GetDbType(oleDbType),
								GetString(dataRow, "TYPE_NAME"),
								parameterType == DBPARAMTYPE_RETURNVALUE,
								false,
								GetString(dataRow, "CHARACTER_MAXIMUM_LENGTH"),
								GetString(dataRow, "NUMERIC_PRECISION"),
								GetString(dataRow, "NUMERIC_SCALE"));
				}
				return remarks;
			}

			public override iDatabase.Function.HelpText GetFunctionHelpText(string functionSchema, string functionName)
			{
				DataRow dataRow = this.GetProcedureRow(functionSchema, functionName);
				// An unknown function and an empty PROCEDURE_DEFINITION both end in null.
				string[] lines = dataRow == null ? null : GetHelpTextLines("CREATE FUNCTION " + GetQuotedName(functionSchema, functionName) + " AS", GetString(dataRow, "PROCEDURE_DEFINITION"));
				return lines == null ? null : new iDatabase.Function.HelpText(lines);
			}

			#endregion Functions

			#region Stored Procedures

			public override iDatabase.ProcedureCollection GetProcedures()
			{
				iDatabase.ProcedureCollection remarks = new iDatabase.ProcedureCollection();
				// These are the rows whose PROCEDURE_TYPE is null or differs from the function
				// type.
				foreach (DataRow dataRow in this.GetProcedureRows(false))
				{
					remarks.Add(GetString(dataRow, "PROCEDURE_SCHEMA"), dataRow["PROCEDURE_NAME"].ToString());
				}
				return remarks;
			}

			/// <summary>
			/// The return value is not a parameter a caller passes, so it is left out.
			/// </summary>
			public override iDatabase.Procedure.ParameterCollection GetProcedureParameters(string procedureSchema, string procedureName)
			{
				iDatabase.Procedure.ParameterCollection remarks = new iDatabase.Procedure.ParameterCollection();
				foreach (DataRow dataRow in this.GetProcedureParameterRows(procedureSchema, procedureName))
				{
					int parameterType = dataRow.IsNull("PARAMETER_TYPE") ? 1 : Convert.ToInt32(dataRow["PARAMETER_TYPE"]);
					// Only these rows are skipped; every other parameter row is listed.
					if (parameterType == DBPARAMTYPE_RETURNVALUE)
					{
						continue;
					}

					OleDbType oleDbType = (OleDbType)Convert.ToInt32(dataRow["DATA_TYPE"]);
					iDatabase.Procedure.Parameter.Modes mode =
						parameterType == DBPARAMTYPE_OUTPUT ? iDatabase.Procedure.Parameter.Modes.Output :
						parameterType == DBPARAMTYPE_INPUTOUTPUT ? iDatabase.Procedure.Parameter.Modes.InputOutput :
						iDatabase.Procedure.Parameter.Modes.Input;

					remarks.Add(Convert.ToInt32(dataRow["ORDINAL_POSITION"]),
								dataRow["PARAMETER_NAME"].ToString(),
								mode,
								oleDbType.ToString(),
								GetDbType(oleDbType),
								GetString(dataRow, "TYPE_NAME"),
								false,
								false,
								GetString(dataRow, "CHARACTER_MAXIMUM_LENGTH"),
								GetString(dataRow, "NUMERIC_PRECISION"),
								GetString(dataRow, "NUMERIC_SCALE"));
				}
				return remarks;
			}

			public override iDatabase.Procedure.HelpText GetProcedureHelpText(string procedureSchema, string procedureName)
			{
				DataRow dataRow = this.GetProcedureRow(procedureSchema, procedureName);
				string[] lines = dataRow == null ? null : GetHelpTextLines("CREATE PROCEDURE " + GetQuotedName(procedureSchema, procedureName) + " AS", GetString(dataRow, "PROCEDURE_DEFINITION"));
				return lines == null ? null : new iDatabase.Procedure.HelpText(lines);
			}

			#endregion Stored Procedures

			#region Methods

			/// <summary>
			/// Imports the reader's rows through OleBulkTransfer, which inserts them row by row on
			/// its own connection. Only source fields named like a destination column are copied.
			/// </summary>
			public override void ImportTable(DbDataReader dbDataReader, long recordCount, string destinationTableSchema, string destinationTableName, iDatabase.ImportOptions importOptions = null)
			{
				// The connection is opened before the arguments are checked.
				this.InitializeConnection();

				// This check sits outside the try block, so its ArgumentNullException reaches the
				// caller unwrapped.
				if (string.IsNullOrEmpty(destinationTableName))
				{
					throw new ArgumentNullException("destinationTableName", "The destinationTableName parameter was null or empty.");
				}

				importOptions = importOptions ?? new iDatabase.ImportOptions();

				long currentRecord = 0;
				DateTime importStartTime = DateTime.Now;

				try
				{
					// This sits inside the try, so the caller receives it wrapped in the generic
					// import Exception.
					if (dbDataReader == null)
					{
						throw new NullReferenceException("DataReader was null.");
					}

					// An empty reader returns at once: the table is not checked and no data is
					// deleted.
					if (!dbDataReader.HasRows)
					{
						return;
					}

					iDatabase.Table.ColumnCollection destinationColumns = this.GetTableColumns(destinationTableSchema, destinationTableName);
					// An existing table with no readable columns is told apart from a missing one
					// by looking it up in GetTables.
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

					bool hasCommonColumns = false;
					// The loop stops at the first source field whose name is also a destination
					// column.
					for (int i = 0; i < dbDataReader.FieldCount && !hasCommonColumns; i++)
					{
						hasCommonColumns = destinationColumns.Contains(dbDataReader.GetName(i));
					}
					if (!hasCommonColumns)
					{
						throw new Exception("There are no common columns found between the source and destination table.");
					}

					if (importOptions.DeleteExistingData)
					{
						// This runs only after the checks above pass, so a missing table or no
						// common columns leaves the existing data untouched.
						this.ExecuteNonQuery("delete from " + GetQuotedName(destinationTableSchema, destinationTableName));
					}

					using (var bulkTransfer = new OleBulkTransfer(recordCount, this, destinationTableSchema, destinationTableName, importOptions.ConvertNullTextFieldToEmpty, importOptions.TrimTextFields))
					{
						iDatabase.RecordImportedEventArgs importedArgs = null;
						// One event args object is created on the first batch and then updated, so
						// OnRecordImported handlers keep seeing the same instance.
						bulkTransfer.RecordsWritten += (sender, e) =>
						{
							currentRecord = e.RecordsTransferred;
							if (importedArgs == null)
							{
								importedArgs = new iDatabase.RecordImportedEventArgs(destinationTableSchema, destinationTableName, currentRecord, recordCount, importStartTime);
							}
							else
							{
								importedArgs.Update(currentRecord);
							}

							this.OnRecordImported(importedArgs);

							// Abort on the import args stops the transfer.
							if (importedArgs.Abort)
							{
								e.Abort = true;
							}
						};
						bulkTransfer.Write(dbDataReader);
					}
				}
				catch (Exception doh)
				{
					// currentRecord holds the number already written, so after 40 records the
					// message names "record 41"; before any it says "a record".
					throw new Exception("An exception occurred trying to import " + (currentRecord <= 0 ? "a record" : "record " + (currentRecord + 1).ToString()) +
						" into table " + GetQuotedName(destinationTableSchema, destinationTableName) + ". " + doh.Message, doh);
				}
			}

			public override DataSet ExecuteDataSet(string command, CommandType type, int timeout, params DbParameter[] parameters)
			{
				this.InitializeConnection();

				DataSet remarks = new DataSet();
				using (OleDbCommand cloned = this.PrepareCommand(command, type, timeout, parameters))
				{
					using (OleDbDataAdapter dataAdapter = new OleDbDataAdapter(cloned))
					{
						// Fill adds one table to the DataSet for each result set the command
						// returns.
						dataAdapter.Fill(remarks);
					}
				}
				return remarks;
			}

			public override DataTable ExecuteDataTable(string command, CommandType type, int timeout, params DbParameter[] parameters)
			{
				this.InitializeConnection();

				DataTable remarks = new DataTable();
				using (OleDbCommand cloned = this.PrepareCommand(command, type, timeout, parameters))
				{
					using (OleDbDataAdapter dataAdapter = new OleDbDataAdapter(cloned))
					{
						dataAdapter.Fill(remarks);
					}
				}
				return remarks;
			}

			/// <summary>
			/// The caller owns the reader and must close it.
			/// </summary>
			public override DbDataReader ExecuteReader(string command, CommandType type, int timeout, params DbParameter[] parameters)
			{
				this.InitializeConnection();

				using (OleDbCommand cloned = this.PrepareCommand(command, type, timeout, parameters))
				{
					// The connection stays open after the command is disposed, so the reader can
					// still be read by the caller.
					return cloned.ExecuteReader();
				}
			}

			public override int ExecuteNonQuery(string command, CommandType type, int timeout, params DbParameter[] parameters)
			{
				this.InitializeConnection();

				using (OleDbCommand cloned = this.PrepareCommand(command, type, timeout, parameters))
				{
					// Returns the provider's count of affected rows.
					return cloned.ExecuteNonQuery();
				}
			}

			public override object ExecuteScalar(string command, CommandType type, int timeout, params DbParameter[] parameters)
			{
				this.InitializeConnection();

				using (OleDbCommand cloned = this.PrepareCommand(command, type, timeout, parameters))
				{
					// Gives the first column of the first row, or null when there are no rows.
					return cloned.ExecuteScalar();
				}
			}

			/// <summary>
			/// Most OLE DB providers run one statement per command, so the script is split on its
			/// GO lines and each part runs in turn.
			/// </summary>
			public override void ExecuteScript(string scriptText, int timeout)
			{
				this.InitializeConnection();

				// Each statement runs on its own command with no transaction here, so statements
				// that ran before a failing one stay applied.
				foreach (string statement in SqlDatabase.ParseScript(scriptText))
				{
					using (OleDbCommand cloned = this.PrepareCommand(statement, CommandType.Text, timeout, null))
					{
						cloned.ExecuteNonQuery();
					}
				}
			}

			#region Events

			private void ocn_StateChange(object sender, StateChangeEventArgs e)
			{
				this.OnStateChange(e);
			}

			private void ocn_InfoMessage(object sender, OleDbInfoMessageEventArgs e)
			{
				// Each OleDbError is copied with its source and message, and the original error
				// object is kept with it.
				iDatabase.ErrorMessageCollection errorMessages = new iDatabase.ErrorMessageCollection();
				for (int index = 0; index < e.Errors.Count; index++)
				{
					errorMessages.Add(e.Errors[index].Source, e.Errors[index].Message, e.Errors[index]);
				}

				this.OnInfoMessage(new iDatabase.InfoMessageEventArgs(e.Source, e.Message, errorMessages));
			}

			private void ocn_Disposed(object sender, EventArgs e)
			{
				this.OnDisposed();
			}

			#endregion Events

			#region Additional Methods

			/// <summary>
			/// A new instance of the same type (AccessDatabase stays AccessDatabase) on the same
			/// file or connection string, with a connection of its own.
			/// </summary>
			public override object Clone()
			{
				// With a file, the (FileInfo, string) constructor is chosen; otherwise the
				// (string) one. The runtime type needs a public constructor of that shape, or
				// Activator throws MissingMethodException.
				object[] arguments = this.sourceFile != null
					? new object[] { this.sourceFile, this.password }
					: new object[] { this.connectionString };
				return Activator.CreateInstance(this.GetType(), arguments);
			}

			/// <summary>
			/// Closes and releases the connection. Its Disposed event raises OnDisposed; without a
			/// connection the event is raised directly.
			/// </summary>
			public override void Dispose()
			{
				if (ocn != null)
				{
					try
					{
						// Errors while closing are swallowed, so Dispose always goes on to release
						// the connection.
						if (ocn.State == ConnectionState.Open)
						{
							ocn.Close();
						}
					}
					catch
					{
					}

					ocn.Dispose();
					// Clearing the field makes the Connection getter or InitializeConnection build
					// a new connection if this instance is used again.
					ocn = null;
				}
				else
				{
					// With no connection there is no Disposed event to relay, so OnDisposed is
					// raised here instead.
					this.OnDisposed();
				}
			}

			#endregion Additional Methods

			#endregion Methods

		#endregion Public - Methods
	}
}
