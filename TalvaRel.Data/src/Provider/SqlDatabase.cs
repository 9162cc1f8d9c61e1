/*
 * Implements the SQL Server provider behind iDatabase. Each instance owns one lazily opened
 * SqlConnection, runs commands through it, and reads catalog metadata into the iDatabase model
 * types: databases, schemas, tables, views, columns, keys, indexes, routines and table types.
 * Nearly every public member first calls InitializeConnection, which opens the connection, records
 * the server version and settles the stored database name. PrepareCommand then binds each command
 * to that connection and to any open transaction. Single-object getters issue one query each,
 * while GetSchemaInfo batches many queries into one reader and feeds the result sets to reader
 * actions in the order the queries were appended.
 */
#region Using directives
using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Linq;
using TalvaRel.Data;
using TalvaRel.Data.Database.Schema;
using TalvaRel.Data.Database.Scripting.Provider;
using TalvaRel.Runtime;


#endregion
namespace TalvaRel.Data.Provider
{
	/// <summary>
	/// One instance wraps one connection and at most one transaction. Clone builds a new instance
	/// from the connection string, so the clone gets its own connection and does not share the
	/// original's open transaction.
	/// </summary>
	public class SqlDatabase : iDatabase
	{
		/// <summary>
		/// Copied onto the connection's StatisticsEnabled at the end of every InitializeConnection
		/// call. A change made through StatisticsEnabled therefore reaches the connection only when
		/// the next initializing member runs.
		/// </summary>
		private bool statisticsOn;
		/// <summary>
		/// Pushed onto the connection in the same way as statisticsOn, at the end of each
		/// InitializeConnection call.
		/// </summary>
		private bool fireInfoMessageEventOnUserErrors;
		/// <summary>
		/// Catalog name returned by Name. The two server/catalog constructors set it directly. The
		/// connection-string constructor leaves it empty until UpdateConnectionString copies the
		/// open connection's Database into it.
		/// </summary>
		private string database;
		/// <summary>
		/// Created and opened by the first InitializeConnection call, and set back to null by
		/// Dispose so a later call builds a fresh connection.
		/// </summary>
		private SqlConnection ocn;
		/// <summary>
		/// Parsed from the connection's ServerVersion string when the connection is first created;
		/// ServerVersion switches on its Major and Minor parts.
		/// </summary>
		private Version ver;
		/// <summary>
		/// Open transaction, set by BeginTransaction or by ImportTable. PrepareCommand attaches it
		/// to every command, so all commands between begin and commit or rollback run inside it.
		/// </summary>
		internal SqlTransaction transaction;

		/// <summary>
		/// Keeps the caller's connection string unchanged and leaves the database name empty; the
		/// name is filled in once the connection opens.
		/// </summary>
		public SqlDatabase(string connectionString): base(connectionString)
		{
			this.database = "";
			this.connectionString = connectionString;
		}

		/// <summary>
		/// Builds a SQL-login connection string by plain concatenation, so each value is inserted
		/// verbatim between the keywords and separators.
		/// </summary>
		public SqlDatabase(string server, string catalog, string userid, string password)
		{
			this.database = catalog;
			// The trailing semicolon after the catalog value lets UpdateConnectionString's pattern
			// find and rewrite the initial catalog entry later.
			this.connectionString = "server=" + server + "; initial catalog=" + catalog + "; user id=" + userid + "; pwd=" + password + ";";
		}

		/// <summary>
		/// Same as the login overload but with Windows integrated security (SSPI) instead of a user
		/// id and password.
		/// </summary>
		public SqlDatabase(string server, string catalog)
		{
			this.database = catalog;
			this.connectionString = "server=" + server + "; initial catalog=" + catalog + "; integrated security=SSPI;";
		}

		/// <summary>
		/// Matches a GO line in three forms, case-insensitive and per line: GO followed by one
		/// whitespace character at a line end; a GO line together with its trailing line break; or
		/// a line break followed by a GO that ends a line. The whole match is cut out of the
		/// script, so the separator itself never reaches SQL Server.
		/// </summary>
		static System.Text.RegularExpressions.Regex scriptSeparatorRegex = new System.Text.RegularExpressions.Regex(@"(?:(?:^\s*GO\s$)|(?:^\s*GO\s*\r?\n)|(?:\r?\n\s*GO\s*$))", RegexOptions.Multiline | RegexOptions.IgnoreCase | RegexOptions.Compiled);

		/// <summary>
		/// Parses a script that contains GO statements into individual statements for sequential executions
		/// </summary>
		/// <param name="scriptText"></param>
		/// <returns></returns>
		public static string[] ParseScript(string scriptText)
		{

			List<string> scripts = new List<string>();
			MatchCollection m;
			int j = 0;
			int i = 0;
			string t;
			// Walks the separator matches in order, taking the text between the end of the
			// previous match (i) and the start of the current one. For "select 1\nGO\nselect 2"
			// the only match is "\nGO" at index 8 with length 3. That yields "select 1", then i
			// becomes 11, and the tail after the loop yields "select 2".
			for (m = scriptSeparatorRegex.Matches(scriptText); j < m.Count; j++)
			{
				// Each piece is trimmed before use. Math.Min keeps the length within the remaining
				// text.
				t = scriptText.Substring(i, Math.Min(m[j].Index - i, scriptText.Length - i)).Trim();
				// Pieces that are empty or only whitespace are dropped, so consecutive GO lines or
				// a leading GO do not produce blank commands.
				if (!string.IsNullOrWhiteSpace(t)) { scripts.Add(t); }
				// Moves the start of the next piece past the separator just matched.
				i = m[j].Index + m[j].Length;
			}

			// Text after the last separator, or the whole script when there is no GO at all,
			// becomes the final command.
			if (i < scriptText.Length)
			{
				t = scriptText.Substring(i, scriptText.Length - i).Trim();
				if (!string.IsNullOrWhiteSpace(t)) { scripts.Add(t); }
			}

			return scripts.ToArray();
		}

		/// <summary>
		/// Creates and opens the connection on first access. Later reads return the same instance
		/// without reopening it.
		/// </summary>
		public override System.Data.Common.DbConnection Connection
		{
			get
			{
				if (this.ocn == null)
				{
					this.InitializeConnection();
				}
				return this.ocn;
			}
		}

		/// <summary>
		/// Gets the name of the database.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// A <see cref="T:System.String"></see> value that identifies the database used by the <see cref="T:System.Data.IDbConnection"></see> object when connected.
		/// </returns>
		public string Name
		{
			get
			{
				return this.database;
			}
		}

		/// <summary>
		/// Opens the connection if needed, because ver is only set once the connection exists. It
		/// then maps the major/minor server version onto the SqlServerVersion values. Other members
		/// compare the result with &gt;= SQL2005, so those checks depend on the enum's numeric
		/// order.
		/// </summary>
		public SqlServerVersion ServerVersion
		{
			get
			{
				this.InitializeConnection();
				SqlServerVersion function_result = SqlServerVersion.SQL2000;
				switch (this.ver.Major)
				{
					case 8:
						function_result = SqlServerVersion.SQL2000;
						break;
					case 9:
						function_result = SqlServerVersion.SQL2005;
						break;
					case 10:
						if (this.ver.Minor < 5)
						{
							function_result = SqlServerVersion.SQL2008;
						}
						else
						{
							function_result = SqlServerVersion.SQL2008R2;
						}
						break;
					case 11:
						function_result = SqlServerVersion.SQL2012;
						break;
					default:
						function_result = SqlServerVersion.OtherOrNewer;
						break;
				}
				return function_result;
			}
		}

		public bool FireInfoMessageEventOnUserErrors
		{
			get
			{
				return this.fireInfoMessageEventOnUserErrors;
			}
			set
			{
				this.fireInfoMessageEventOnUserErrors = value;
			}
		}

		public bool StatisticsEnabled
		{
			get
			{
				return this.statisticsOn;
			}
			set
			{
				this.statisticsOn = value;
			}
		}

		/// <summary>
		/// Reads a schema collection straight from the ocn field, so InitializeConnection must have
		/// run first; every caller here does that. Passing no restrictions asks for the unfiltered
		/// collection.
		/// </summary>
		private DataTable GetSchemaTable(string collectionName, string[] restrictionValues = null)
		{
			return StaticAnalysisObfuscator.Eval<DataTable>(() => this.ocn.GetSchema(collectionName, restrictionValues));
		}

		/// <summary>
		/// Runs a text query with the given parameters and returns the rows as a DataTable. It is
		/// the path most of the metadata getters below use for their hand-written catalog queries.
		/// </summary>
		public DataTable ExecuteSchemaQuery(string command, params DbParameter[] parameters)
		{
			return StaticAnalysisObfuscator.Eval<DataTable>(() => this.ExecuteDataTable(command, CommandType.Text, parameters));
		}

		/// <summary>
		/// Updates connection string with database name provided by the internal connection
		/// </summary>
		/// <remarks></remarks>
		private void UpdateConnectionString()
		{
			// With no connection string there is nothing to rewrite.
			if (string.IsNullOrEmpty(connectionString))
			{
				return;
			}

			string chkDatabaseName = null;
			// For each keyword this builds three named groups: P1 is the keyword with its '=',
			// DatabaseName is the value up to the first ';', and P2 is that ';' plus any following
			// whitespace. A catalog entry that is the last item and has no trailing ';' is not
			// matched.
			string rowPattern = @"(?'P1'(?:{0})(?:\s*)=)(?'DatabaseName'.*?)(?'P2'(?:;)(?:\s*))";
			string[] supportedDatabaseKeywords = new string[] { "initial catalog", "database" };

			Regex rowsearch = null;
			Match match = null;

			// "initial catalog" is tried before "database", and the first keyword that matches
			// wins. rowsearch keeps that keyword's regex for the replacement below.
			for (int i = 0; i < supportedDatabaseKeywords.Length; i++)
			{
				rowsearch = new System.Text.RegularExpressions.Regex(string.Format(rowPattern, supportedDatabaseKeywords[i]), RegexOptions.IgnoreCase);
				match = rowsearch.Match(connectionString);

				if (match.Success)
				{
					chkDatabaseName = match.Groups["DatabaseName"].Value;
					break;
				}
			}

			// Rewrites only when the connection string names a catalog and the stored name differs
			// from the catalog the open connection reports. Precondition: ocn is not null, which
			// InitializeConnection and Clone ensure before calling.
			if (!string.IsNullOrEmpty(chkDatabaseName) && this.database != this.ocn.Database)
			{
				this.database = this.ocn.Database;
				// With only named groups in the pattern, P1 is group 1 and P2 is group 3, so
				// "$1{name}$3" swaps just the value. Example: "server=s; initial catalog=A; ..."
				// with ocn.Database "B" becomes "server=s; initial catalog=B; ...".
				this.connectionString = rowsearch.Replace(connectionString, string.Format("$1{0}$3", this.database));
			}
		}

		/// <summary>
		/// Maps a binary length to the text form used for column metadata. Null stays null, -1 or
		/// anything above 8000 becomes "-1", and other values are printed as they are. For example,
		/// 16 gives "16" and 10000 gives "-1".
		/// </summary>
		private string GetMaxBinaryLength(int? maxCharLength)
		{
			if (!maxCharLength.HasValue)
				return null;

			if (maxCharLength == -1 || maxCharLength.Value > 8000)
				return "-1";

			return maxCharLength.HasValue ? maxCharLength.GetValueOrDefault().ToString() : null;
		}

		/// <summary>
		/// Central entry point for the other members. It builds, wires and opens the connection the
		/// first time, reopens it if it was closed later, and re-applies the two option flags on
		/// every call.
		/// </summary>
		internal void InitializeConnection()
		{
			if (this.ocn == null)
			{
				if (string.IsNullOrEmpty(this.connectionString))
				{
					// The connection-string constructor accepts any string, so an empty one is
					// only detected here, when the first operation needs the connection.
					throw (new Exception("Connection string was empty."));
				}
				this.ocn = new SqlConnection(this.connectionString);
				// Each handler is removed before it is added, so running this setup again on the
				// same connection cannot subscribe a handler twice.
				this.ocn.Disposed -= ocn_Disposed;
				this.ocn.Disposed += ocn_Disposed;
				this.ocn.InfoMessage -= ocn_InfoMessage;
				this.ocn.InfoMessage += ocn_InfoMessage;
				this.ocn.StateChange -= ocn_StateChange;
				this.ocn.StateChange += ocn_StateChange;
				if (this.ocn.State != ConnectionState.Open)
				{
					this.ocn.Open();
				}

				// Parses the server's dotted version. For example, "11.00.2100" becomes Version
				// 11.0.2100, which ServerVersion reports as SQL2012. An empty version string falls
				// back to 0.0.0.0.
				this.ver = new Version((ocn != null && !string.IsNullOrEmpty(ocn.ServerVersion) ? ocn.ServerVersion : "0.0.0.0"));
				// Runs after Open because the connection's Database property is what
				// UpdateConnectionString copies into the stored name and the connection string.
				this.UpdateConnectionString();
			}
			else if (this.ocn.State != ConnectionState.Open)
			{
				// An existing connection that was closed, for example by the caller through
				// Connection, is reopened rather than replaced, so its handlers and version stay
				// in place.
				this.ocn.Open();
			}

			// Settings are compared first and assigned only when they differ, so changes to
			// StatisticsEnabled and FireInfoMessageEventOnUserErrors take effect on the next
			// initializing call.
			if (this.statisticsOn != this.ocn.StatisticsEnabled)
			{
				this.ocn.StatisticsEnabled = this.statisticsOn;
			}

			if (this.fireInfoMessageEventOnUserErrors != this.ocn.FireInfoMessageEventOnUserErrors)
			{
				this.ocn.FireInfoMessageEventOnUserErrors = this.fireInfoMessageEventOnUserErrors;
			}
		}

		/// <summary>
		/// Builds a command on the shared connection with the given text, type and timeout. It
		/// enlists the command in the open transaction, if there is one, and copies the parameters
		/// in order.
		/// </summary>
		internal SqlCommand PrepareCommand(string commandText, CommandType type, int timeout, params DbParameter[] parameters)
		{
			// PrepareCommand does not open the connection itself. Callers must run
			// InitializeConnection first, or this throws.
			if (this.ocn == null)
			{
				throw (new ArgumentNullException("connection", "The connection was not defined."));
			}

			SqlCommand cmd = null;
			cmd = new SqlCommand(commandText, this.ocn);
			cmd.CommandTimeout = timeout;
			cmd.CommandType = type;
			// Without this, a command issued while a transaction is open on the connection would
			// be rejected by SqlClient, so every command must carry the current transaction.
			if (this.transaction != null)
			{
				cmd.Transaction = this.transaction;
			}

			if (parameters != null)
			{
				// The foreach casts each DbParameter to SqlParameter, so any other provider's
				// parameter type fails with an InvalidCastException. A null array simply adds
				// nothing.
				foreach (SqlParameter p in parameters)
				{
					cmd.Parameters.Add(p);
				}
			}

			return cmd;
		}

		/// <summary>
		/// Converts a SqlDbType to the provider-neutral DbType. The raw type name is used only for
		/// the "unsigned" check and to tell numeric apart from decimal.
		/// </summary>
		internal static DbType GetDbType(SqlDbType sqlDbType, string dataType)
		{
			// Case-insensitive substring check: a type name containing "unsigned" makes the small,
			// int and big integer cases return the unsigned DbType variants.
			bool unsigned = dataType.ToLower().IndexOf("unsigned") >= 0;
			switch (sqlDbType)
			{
				case SqlDbType.UniqueIdentifier:
					return DbType.Guid;
				case SqlDbType.Bit:
					return DbType.Boolean;
				case SqlDbType.TinyInt:
					// SQL Server's tinyint holds 0 to 255, and SqlClient has no signed byte.
					return DbType.Byte;
				case SqlDbType.SmallInt:
					return (unsigned ? DbType.UInt16 : DbType.Int16);
				case SqlDbType.Int:
					return (unsigned ? DbType.UInt32 : DbType.Int32);
				case SqlDbType.BigInt:
					return (unsigned ? DbType.UInt64 : DbType.Int64);
				case SqlDbType.Float:
					return DbType.Double;
				case SqlDbType.Real:
					return DbType.Single;
				case SqlDbType.Decimal:
					// Both "decimal" and "numeric" reach here as SqlDbType.Decimal. The original
					// name decides the result: "numeric" gives VarNumeric, anything else gives
					// Decimal.
					return (dataType.Equals("Numeric", StringComparison.OrdinalIgnoreCase) ? DbType.VarNumeric : DbType.Decimal);
				case SqlDbType.SmallMoney:
				case SqlDbType.Money:
					return DbType.Currency;
				case SqlDbType.Date:
					return DbType.Date;
				case SqlDbType.DateTime:
				// Timestamp shares the DateTime mapping with datetime.
				case SqlDbType.Timestamp:
					return DbType.DateTime;
				case SqlDbType.DateTime2:
					return DbType.DateTime2;
				case SqlDbType.DateTimeOffset:
					return DbType.DateTimeOffset;
				case SqlDbType.SmallDateTime:
					// smalldatetime is reported as Date here, not DateTime.
					return DbType.Date;
				case SqlDbType.Time:
					return DbType.Time;
				case SqlDbType.Text:
				case SqlDbType.NText:
				case SqlDbType.NVarChar:
				case SqlDbType.VarChar:
					return DbType.String;
				case SqlDbType.Char:
				case SqlDbType.NChar:
					return DbType.StringFixedLength;
				case SqlDbType.Variant:
				case SqlDbType.Image:
				case SqlDbType.VarBinary:
				case SqlDbType.Binary:
					return DbType.Binary;
				case SqlDbType.Xml:
					return DbType.Xml;
				case SqlDbType.Udt:
				case SqlDbType.Structured:
					return DbType.Object;
				// Any SqlDbType not listed, such as SmallDateTime's neighbours that are not
				// handled, ends in a generic Exception naming the enum value.
				default:
					throw (new Exception(string.Format("Unable to convert Data Type to DbType, unknown Data Type '{0}'.", sqlDbType)));
			}
		}

		/// <summary>
		/// Maps a catalog type name (INFORMATION_SCHEMA DATA_TYPE, parameter data_type, or
		/// sys.types name) to SqlDbType. The match ignores case, and a few names that are not SQL
		/// Server types are folded into close equivalents.
		/// </summary>
		internal static SqlDbType GetSqlDbType(string sqlSchemaType)
		{
			string dt = sqlSchemaType.ToLower();
			switch (dt)
			{
				case "uniqueidentifier":
					return SqlDbType.UniqueIdentifier;
				case "bit":
					return SqlDbType.Bit;
				case "tinyint":
					return SqlDbType.TinyInt;
				case "smallint":
					return SqlDbType.SmallInt;
				case "int":
				// "mediumint" shares Int, "double" shares Decimal and "blob" shares Binary. These
				// names are accepted alongside the SQL Server type names.
				case "mediumint":
					return SqlDbType.Int;
				case "bigint":
					return SqlDbType.BigInt;
				case "float":
					return SqlDbType.Float;
				case "real":
					return SqlDbType.Real;
				case "double":
				case "decimal":
					return SqlDbType.Decimal;
				case "numeric":
					return SqlDbType.Decimal;
				case "money":
					return SqlDbType.Money;
				case "smallmoney":
					return SqlDbType.SmallMoney;
				case "date":
					return SqlDbType.Date;
				case "datetime":
					return SqlDbType.DateTime;
				case "datetime2":
					return SqlDbType.DateTime2;
				case "datetimeoffset":
					return SqlDbType.DateTimeOffset;
				case "smalldatetime":
					return SqlDbType.SmallDateTime;
				case "time":
					return SqlDbType.Time;
				case "timestamp":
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
					return SqlDbType.NVarChar;
				case "xml":
					return SqlDbType.Xml;
				case "image":
					// "image" is mapped to VarBinary, not SqlDbType.Image, so it then goes through
					// the VarBinary length rules in GetMaxCharLength.
					return SqlDbType.VarBinary;
				case "blob":
				case "binary":
					return SqlDbType.Binary;
				case "varbinary":
					return SqlDbType.VarBinary;
				case "sql_variant":
					return SqlDbType.Variant;
				case "table type":
					// The name "table type" yields Udt, which GetDbType then reports as Object.
					return SqlDbType.Udt;
				default:
					{
						SqlDbType ret;

						try
						{
							// Fallback for names not listed: a case-insensitive enum parse.
							// "structured", for example, becomes SqlDbType.Structured. A name with
							// no matching member is rethrown as a plain Exception carrying the
							// lowered name.
							ret = (SqlDbType)System.Enum.Parse(typeof(SqlDbType), dt, true);
						}
						catch
						{
							throw (new Exception("Unable to convert sql schema type '" + dt + "' to SqlDbType, unknown data type."));
						}
						return ret;
					}
			}
		}

		/// <summary>
		/// Returns the length text stored on a column. VarBinary (including "image", which maps to
		/// it) goes through GetMaxBinaryLength's -1 rule; every other type prints the number as is,
		/// and null stays null.
		/// </summary>
		internal string GetMaxCharLength(SqlDbType sqlDataType, int? maxCharLength)
		{
			if (sqlDataType == SqlDbType.VarBinary)
			{
				return GetMaxBinaryLength(maxCharLength);
			}

			if (!maxCharLength.HasValue) { return null; }

			return maxCharLength.GetValueOrDefault().ToString();

		}

		/// <summary>
		/// Lists every database the connection can see from the Databases schema collection, sorted
		/// by database_name. The dbid, name and create_date values are converted through their
		/// string forms.
		/// </summary>
		public iDatabase.DatabaseCollection GetDatabases()
		{
			this.InitializeConnection();
			iDatabase.DatabaseCollection databases = new iDatabase.DatabaseCollection();

			// Select with an empty filter keeps all rows, and the second argument sorts them by
			// name.
			foreach (DataRow row in this.GetSchemaTable(System.Data.SqlClient.SqlClientMetaDataCollectionNames.Databases).Select("", "database_name"))
			{
				databases.Add(Convert.ToInt32(row["dbid"].ToString()), row["database_name"].ToString(), Convert.ToDateTime(row["create_date"].ToString()));
			}

			return databases;
		}

		/// <summary>
		/// Looks up the connected catalog only. If no row comes back, the default-constructed
		/// Database is returned unchanged.
		/// </summary>
		public override iDatabase.Database GetDatabaseInfo()
		{
			this.InitializeConnection();
			iDatabase.Database database = new iDatabase.Database();
			// The first restriction of the Databases collection filters by name, so the result is
			// limited to the catalog the open connection is using.
			string[] restrictionValues = new string[] { this.Connection.Database };

			// Each row replaces the previous value, so if several rows came back, the last one
			// would be returned.
			foreach (DataRow row in this.GetSchemaTable(System.Data.SqlClient.SqlClientMetaDataCollectionNames.Databases, restrictionValues).Rows)
			{
				database = new iDatabase.Database(Convert.ToInt32(row["dbid"].ToString()), row["database_name"].ToString(), Convert.ToDateTime(row["create_date"].ToString()));
			}

			return database;
		}

		/// <summary>
		/// Finds one schema by exact name and returns null when no row matches. Servers reported as
		/// SQL2005 or newer are queried through sys.schemas with the system ids excluded; older
		/// ones go through INFORMATION_SCHEMA.SCHEMATA.
		/// </summary>
		public override iDatabase.Schema GetSchema(string schemaName)
		{
			this.InitializeConnection();
			iDatabase.Schema schema = null;
			string cmdText = null;
			DataTable tbl = null;
			if (this.ServerVersion >= SqlServerVersion.SQL2005)
			{
				// The name is passed as @name rather than spliced into the text, so any characters
				// in schemaName are matched literally.
				cmdText = @"
select name as schema_name
from sys.schemas   
where schema_id < 16000 -- no fixed database roles 
    and schema_id not in (1,2,3,4)  -- no fixed database users 
    -- and name not in (select name from sys.database_principals) -- no CREATE USER users
    and name=@name
";
				tbl = this.ExecuteSchemaQuery(cmdText, new SqlParameter("@name", schemaName));
			}
			else
			{
				cmdText = "select distinct schema_name from INFORMATION_SCHEMA.SCHEMATA where schema_name=@name;";
				tbl = this.ExecuteSchemaQuery(cmdText, new SqlParameter("@name", schemaName));
			}
			// Only the first row is used; an empty result leaves schema null.
			if (tbl.Rows.Count > 0)
			{
				schema = new iDatabase.Schema(tbl.Rows[0]["schema_name"].ToString());
			}

			return schema;

		}

		/// <summary>
		/// Same version split as GetSchema, without the name filter, with results sorted by name.
		/// Each name is added in query order.
		/// </summary>
		public override iDatabase.SchemaCollection GetSchemas()
		{
			this.InitializeConnection();
			iDatabase.SchemaCollection schemaCollection = new iDatabase.SchemaCollection();
			string cmdText = null;
			DataTable tbl = null;
			if (this.ServerVersion >= SqlServerVersion.SQL2005)
			{
				cmdText = @"
select name as schema_name
from sys.schemas   
where schema_id < 16000 -- no fixed database roles 
    and schema_id not in (1,2,3,4)  -- no fixed database users 
    -- and name not in (select name from sys.database_principals) -- no CREATE USER users 
order by name
";
				tbl = this.ExecuteSchemaQuery(cmdText);
			}
			else
			{
				cmdText = "select distinct schema_name from INFORMATION_SCHEMA.SCHEMATA order by schema_name";
				tbl = this.ExecuteSchemaQuery(cmdText);
			}
			foreach (DataRow row in tbl.Rows)
				schemaCollection.Add(row["schema_name"].ToString());

			return schemaCollection;
		}

		/// <summary>
		/// Produces the CREATE SCHEMA script for one schema as trimmed lines. The scripting always
		/// targets SQL2008R2 syntax, whatever server is connected. GetSchema's null for an unknown
		/// name is passed to the generator as is.
		/// </summary>
		public override iDatabase.Schema.HelpText GetSchemaHelpText(string schemaName)
		{
			this.InitializeConnection();
			iDatabase.Schema schema = this.GetSchema(schemaName);

			StringBuilder helptext = new StringBuilder();
			using (var generator = new SqlDatabaseScriptGenerator(SqlDatabaseScriptServerVersions.SQL2008R2))
			{
				// schema
				string scriptText = generator.GetCreateSchemaScript(schema, false);
				// A null script adds nothing, which leaves the help text with a single empty line
				// after the split below.
				if (scriptText != null)
				{
					helptext.Append(scriptText);
				}
			}

			//expand the help text in to individual lines
			var lines = new List<string>();
			// Line endings are normalised to '\n' before splitting, and each line loses its
			// trailing whitespace. For example, "A  \r\nB" becomes ["A", "B"].
			foreach (var line in helptext.ToString().Replace("\r\n", "\n").Split('\n'))
			{
				lines.Add(line.TrimEnd());
			}

			//return help text
			return new iDatabase.Schema.HelpText(lines.ToArray());
		}

		/// <summary>
		/// Lists base tables only, sorted by schema and then name; views are excluded by the
		/// restriction below.
		/// </summary>
		public override iDatabase.TableCollection GetTables()
		{
			this.InitializeConnection();
			iDatabase.TableCollection tables = new iDatabase.TableCollection();

			// The Tables collection restrictions are catalog, owner, table and type; only the
			// fourth is set, to "BASE TABLE".
			foreach (DataRow row in this.GetSchemaTable(System.Data.SqlClient.SqlClientMetaDataCollectionNames.Tables, new string[] { null, null, null, "BASE TABLE" }).Select("", "TABLE_SCHEMA, TABLE_NAME"))
			{
				tables.Add(row["TABLE_SCHEMA"].ToString(), row["TABLE_NAME"].ToString(), string.Empty);
			}

			return tables;
		}

		/// <summary>
		/// Reads one table's columns from the Columns schema collection in ordinal order and
		/// converts each catalog type through GetSqlDbType and GetDbType. An unknown type name
		/// therefore throws out of this method.
		/// </summary>
		public override iDatabase.Table.ColumnCollection GetTableColumns(string tableSchema, string tableName)
		{
			this.InitializeConnection();
			iDatabase.Table.ColumnCollection columns = new iDatabase.Table.ColumnCollection();
			// An empty or null schema becomes a null restriction, which matches the table name in
			// any schema. In that case same-named tables from several schemas would all be
			// returned together.
			DataTable tbl = this.GetSchemaTable(System.Data.SqlClient.SqlClientMetaDataCollectionNames.Columns, new string[] { null, (string.IsNullOrEmpty(tableSchema) ? null : tableSchema), tableName, null });

			foreach (DataRow row in tbl.Select("", "ORDINAL_POSITION"))
			{
				int ordinal = Convert.ToInt32(row["ORDINAL_POSITION"].ToString());
				string columnName = row["COLUMN_NAME"].ToString();
				string dataTypeDefined = string.Empty;
				string dataTypeReadFromSql = row["DATA_TYPE"].ToString();
				SqlDbType sqlDataType = GetSqlDbType(dataTypeReadFromSql);
				DbType dbDataType = GetDbType(sqlDataType, dataTypeReadFromSql);
				string maxCharLength = row["CHARACTER_MAXIMUM_LENGTH"].ToString();
				string numericPrecision = row["NUMERIC_PRECISION"].ToString();
				string numericScale = row["NUMERIC_SCALE"].ToString();
				string dateTimePrecision = row["DATETIME_PRECISION"].ToString();
				// IS_NULLABLE holds "YES"/"NO"; the comparison is trimmed and case-insensitive.
				bool isnullable = row["IS_NULLABLE"].ToString().Trim().Equals("Yes", StringComparison.InvariantCultureIgnoreCase);
				// A default is recorded whenever COLUMN_DEFAULT is not DBNull. An empty default
				// text still counts here, unlike GetTableIdentityColumn and GetViewColumns, which
				// also require non-empty text.
				bool isdefault = row["COLUMN_DEFAULT"] != DBNull.Value && row["COLUMN_DEFAULT"] != null;
				string defaultValue = row["COLUMN_DEFAULT"].ToString();
				// COLLATION_NAME is read only if the collection returned that column; otherwise an
				// empty string is stored.
				string collationName = tbl.Columns.Contains("COLLATION_NAME") ? row["COLLATION_NAME"].ToString() : "";
				columns.Add(tableSchema, tableName, ordinal, columnName, dataTypeDefined, sqlDataType.ToString(), dbDataType, maxCharLength, numericPrecision, numericScale, dateTimePrecision, isnullable, isdefault, defaultValue, collationName);
			}

			return columns;
		}

		/// <summary>
		/// Returns the table's identity column, or null when it has none. Unlike GetTableColumns,
		/// it reports a null collation when the column uses the database default collation.
		/// </summary>
		public override iDatabase.Table.Column GetTableIdentityColumn(string tableSchema, string tableName)
		{
			this.InitializeConnection();
			iDatabase.Table.Column identity = null;

			StringBuilder cmdText = new StringBuilder();
			//filter by IsIdentity
			cmdText.Append(@"
                select ORDINAL_POSITION,COLUMN_NAME,DATA_TYPE,CHARACTER_MAXIMUM_LENGTH,NUMERIC_PRECISION
                    , NUMERIC_SCALE,DATETIME_PRECISION,NUMERIC_SCALE,DATETIME_PRECISION,IS_NULLABLE,COLUMN_DEFAULT
                    , case convert(nvarchar(max), COLLATION_NAME) when convert(nvarchar(max), DATABASEPROPERTYEX(db_name(), 'Collation')) then null else COLLATION_NAME end as COLLATION_NAME
                from INFORMATION_SCHEMA.COLUMNS
                where TABLE_SCHEMA=@tableSchema and TABLE_NAME=@tableName
                and COLUMNPROPERTY(OBJECT_ID(QUOTENAME(table_schema)+'.'+QUOTENAME(table_name)),column_name,'isIdentity')=1
            ");
			DataTable tbl = this.ExecuteSchemaQuery(cmdText.ToString(), new SqlParameter("@tableSchema", tableSchema), new SqlParameter("@tableName", tableName));


			// Each row overwrites identity, so the last row read is the one returned.
			foreach (DataRow row in tbl.Rows)
			{
				int ordinal = Convert.ToInt32(row["ORDINAL_POSITION"].ToString());
				string columnName = row["COLUMN_NAME"].ToString();
				string dataTypeDefined = null;
				string dataTypeReadFromSql = row["DATA_TYPE"].ToString();
				SqlDbType sqlDataType = GetSqlDbType(dataTypeReadFromSql);
				DbType dbDataType = GetDbType(sqlDataType, dataTypeReadFromSql);
				string maxCharLength = row["CHARACTER_MAXIMUM_LENGTH"].ToString();
				string numericPrecision = row["NUMERIC_PRECISION"].ToString();
				string numericScale = row["NUMERIC_SCALE"].ToString();
				string dateTimePrecision = row["DATETIME_PRECISION"].ToString();
				bool isnullable = row["IS_NULLABLE"].ToString().Trim().Equals("Yes", StringComparison.InvariantCultureIgnoreCase);
				bool isdefault = row["COLUMN_DEFAULT"] != DBNull.Value && !string.IsNullOrEmpty(row["COLUMN_DEFAULT"].ToString());
				string defaultValue = row["COLUMN_DEFAULT"].ToString();
				string collationName = tbl.Columns.Contains("COLLATION_NAME") ? row["COLLATION_NAME"].ToString() : null;
				identity = new iDatabase.Table.Column(tableSchema, tableName, ordinal, columnName, dataTypeDefined, sqlDataType.ToString(), dbDataType, maxCharLength, numericPrecision, numericScale, dateTimePrecision, isnullable, isdefault, defaultValue, collationName);
			}

			return identity;
		}

		/// <summary>
		/// Reads the single primary key of one table from the catalog views. Its columns are listed
		/// in key order, and descending keys are marked as not ascending. An empty collection is
		/// returned when the table has no primary key.
		/// </summary>
		public override iDatabase.Table.PrimaryKeyCollection GetTablePrimaryKeys(string tableSchema, string tableName)
		{
			this.InitializeConnection();
			StringBuilder cmdText = new StringBuilder();
			// IsSystemNamed comes from sys.key_constraints when a row exists. Otherwise a name
			// containing two consecutive underscores (matched with '\' as the LIKE escape) is
			// treated as system-named. Rows are ordered by key ordinal so column order follows the
			// key definition.
			cmdText.Append(@"
                select 
					s.schema_id as TableSchemaID,
					s.principal_id as TableSchemaPrincipalID,
					s.name as TableSchemaName,
					o.name as TableName,
					f.name as FileGroupName,
					convert(int, ic.key_ordinal) as IndexOrdinal,
					i.name as PrimaryKeyName,
					c.name as ColumnName,
					cast(case i.type_desc when 'CLUSTERED' then 1 else 0 end as bit) as IsClustered,
					i.is_unique as IsUnique,
					ic.index_column_id as Ordinal,
                    ic.is_descending_key as IsDescKey,
					case when kc.is_system_named is null and i.name like '%\_\_%' escape '\' then cast(1 as bit) else isnull(kc.is_system_named, 0) end as IsSystemNamed
                from sys.schemas as s
                inner join sys.objects as o on o.schema_id=s.schema_id
                inner join sys.indexes as i on i.object_id=o.object_id
                inner join sys.filegroups as f on i.data_space_id=f.data_space_id
                inner join dbo.sysindexkeys as k on k.indid=i.index_id and k.id=o.object_id
                inner join sys.columns as c on c.object_id=o.object_id and c.column_id=k.colid
                inner join sys.index_columns ic on ic.object_id=o.object_id and ic.index_id = i.index_id and ic.column_id = c.column_id
                left join sys.key_constraints as kc on kc.parent_object_id = i.object_id and kc.unique_index_id = i.index_id
                where i.index_id between 1 and 250
					 and s.name != 'sys'
                     and i.is_primary_key = 1
					 and s.name = @tableSchema
					 and o.name = @tableName
                order by s.name, o.name, IndexOrdinal, ic.index_column_id;
            ");
			iDatabase.Table.PrimaryKeyCollection primaryKeys = new iDatabase.Table.PrimaryKeyCollection();
			DataTable tbl = this.ExecuteSchemaQuery(cmdText.ToString(), new SqlParameter("@tableSchema", tableSchema), new SqlParameter("@tableName", tableName));

			// No rows means no primary key, and the empty collection is returned before any row is
			// indexed.
			if (tbl.Rows == null || tbl.Rows.Count == 0)
			{
				return primaryKeys;
			}

			DataRow firstRow = tbl.Rows[0];
			iDatabase.Table.IndexedColumns columns = new iDatabase.Table.IndexedColumns();

			// Each row contributes one column. IndexedColumn gets ascending = not IsDescKey,
			// parsed from the bit's "True"/"False" text.
			foreach (DataRow row in tbl.Rows)
				columns.Add(new iDatabase.Table.IndexedColumn(row["ColumnName"].ToString(), !bool.Parse(row["IsDescKey"].ToString())));

			// Name, filegroup, system-named flag and the Ordinal value all come from the first
			// row. Ordinal is that row's index_column_id, not a count of keys.
			primaryKeys.Add(tableSchema, tableName, columns, Convert.ToInt32(firstRow["Ordinal"].ToString()), firstRow["PrimaryKeyName"].ToString(), firstRow["FileGroupName"].ToString(), bool.Parse(firstRow["IsSystemNamed"].ToString()));
			return primaryKeys;
		}

		/// <summary>
		/// Returns one entry per foreign-key column pair where the given table is the referencing
		/// side, numbered 1, 2, 3 in result order.
		/// </summary>
		public override iDatabase.Table.ForeignKeyCollection GetTableForeignKeys(string tableSchema, string tableName)
		{
			this.InitializeConnection();

			StringBuilder cmdText = new StringBuilder();
			// The referenced side comes from the unique constraint the foreign key points at. When
			// that join finds nothing, it falls back to the referenced table's KEY_COLUMN_USAGE
			// rows, and the foreign-key column name is reused as the referenced column. CHECK is
			// 'NOCHECK' when sys.foreign_keys marks the key disabled.
			cmdText.Append(@"
    select distinct Cs.CONSTRAINT_NAME,	Fk.TABLE_SCHEMA as FK_TABLE_SCHEMA,	Fk.TABLE_NAME as FK_TABLE_NAME,	FkClm.COLUMN_NAME as FK_COLUMN_NAME
    , isnull(Pk.CONSTRAINT_NAME, FkPks.CONSTRAINT_NAME) as PK_NAME, isnull(Pk.TABLE_SCHEMA, FkPks.TABLE_SCHEMA) as PK_TABLE_SCHEMA, isnull(Pk.TABLE_NAME, FkPks.TABLE_NAME) as PK_TABLE_NAME, isnull(PkClm.COLUMN_NAME, FkClm.COLUMN_NAME) as PK_COLUMN_NAME
    , Cs.MATCH_OPTION, Cs.UPDATE_RULE, Cs.DELETE_RULE
    , case when sfk.is_disabled = 0 then 'CHECK' else 'NOCHECK' end as 'CHECK'
    from INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS as cs
    inner join sys.schemas as ssch on Cs.CONSTRAINT_SCHEMA = ssch.name
    inner join sys.foreign_keys as sfk on Cs.CONSTRAINT_NAME = sfk.name and sfk.schema_id = ssch.schema_id
    inner join INFORMATION_SCHEMA.CONSTRAINT_TABLE_USAGE as Fk on (Cs.CONSTRAINT_CATALOG = Fk.CONSTRAINT_CATALOG and Cs.CONSTRAINT_SCHEMA = Fk.CONSTRAINT_SCHEMA and Cs.CONSTRAINT_NAME = Fk.CONSTRAINT_NAME)
    inner join INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE as FkClm on (Cs.CONSTRAINT_CATALOG = FkClm.CONSTRAINT_CATALOG and Cs.CONSTRAINT_SCHEMA = FkClm.CONSTRAINT_SCHEMA and Cs.CONSTRAINT_NAME = FkClm.CONSTRAINT_NAME)
    left join INFORMATION_SCHEMA.CONSTRAINT_TABLE_USAGE as Pk on (Cs.UNIQUE_CONSTRAINT_CATALOG = Pk.CONSTRAINT_CATALOG and Cs.UNIQUE_CONSTRAINT_SCHEMA = Pk.CONSTRAINT_SCHEMA and Cs.UNIQUE_CONSTRAINT_NAME = Pk.CONSTRAINT_NAME)
    left join INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE as PkClm on (Cs.UNIQUE_CONSTRAINT_CATALOG = PkClm.CONSTRAINT_CATALOG and Cs.UNIQUE_CONSTRAINT_SCHEMA = PkClm.CONSTRAINT_SCHEMA and Cs.UNIQUE_CONSTRAINT_NAME = PkClm.CONSTRAINT_NAME)
    left join INFORMATION_SCHEMA.KEY_COLUMN_USAGE as FkPks on (FkPks.TABLE_SCHEMA = object_schema_name(sfk.referenced_object_id) and FkPks.TABLE_NAME = object_name(sfk.referenced_object_id))
    
    where Fk.TABLE_SCHEMA=@tableSchema and Fk.TABLE_NAME=@tableName
");
			iDatabase.Table.ForeignKeyCollection fks = new iDatabase.Table.ForeignKeyCollection();
			DataTable tbl = this.ExecuteSchemaQuery(cmdText.ToString(), new SqlParameter("@tableSchema", tableSchema), new SqlParameter("@tableName", tableName));
			DataRow row = null;

			for (int i = 0; i < tbl.Rows.Count; i++)
			{
				row = tbl.Rows[i];
				// The final argument is true only for the exact text "CHECK", meaning the
				// constraint is enabled.
				fks.Add(i + 1, row["CONSTRAINT_NAME"].ToString(), row["FK_TABLE_SCHEMA"].ToString(), row["FK_TABLE_NAME"].ToString(), row["FK_COLUMN_NAME"].ToString(), row["PK_NAME"].ToString(), row["PK_TABLE_SCHEMA"].ToString(), row["PK_TABLE_NAME"].ToString(), row["PK_COLUMN_NAME"].ToString(), row["MATCH_OPTION"].ToString(), row["UPDATE_RULE"].ToString(), row["DELETE_RULE"].ToString(), row["CHECK"].ToString() == "CHECK");
			}

			return fks;
		}

		/// <summary>
		/// Builds the table's indexes from a key-column query unioned with an included-column
		/// query. Rows are ordered by key ordinal, with primary keys and then unique constraints
		/// first within each ordinal. Consecutive rows are folded into one index entry per run of
		/// the same index name.
		/// </summary>
		public override iDatabase.Table.IndexCollection GetTableIndexes(string tableSchema, string tableName)
		{
			this.InitializeConnection();
			iDatabase.Table.IndexCollection indexes = new iDatabase.Table.IndexCollection();
			StringBuilder cmdText = new StringBuilder();

			if (this.ServerVersion >= SqlServerVersion.SQL2005)
			{
				// The first half returns each key column. The second half returns included
				// columns, whose key ordinal is 0, so in the ordering they come before key
				// columns. IsUniqueConstraint is true when the owning key constraint has type
				// 'UQ'.
				cmdText.Append(@"
select 
	s.schema_id as TableSchemaID,
	s.principal_id as TableSchemaPrincipalID,
	s.name as TableSchemaName,
	o.name as TableName,
	f.name as FileGroupName,
	convert(int, ic.key_ordinal) as IndexOrdinal,
	i.name as IndexName,
	i.is_primary_key as IsPrimaryKey,
	c.name as ColumnName,
	cast(case i.type_desc when 'CLUSTERED' then 1 else 0 end as bit) as IsClustered,
	i.is_unique as IsUnique,
	ic.index_column_id as IndexColumnID,
	ic.is_included_column as IsIncludedColumn,
	ic.is_descending_key as IsDescKey,
	case when kc.is_system_named is null and i.name like '%\_\_%' escape '\' then cast(1 as bit) else isnull(kc.is_system_named, 0) end as IsSystemNamed,
	cast(case when kc.type = 'UQ' then 1 else 0 end as bit) as IsUniqueConstraint
from sys.schemas as s
inner join sys.objects as o on o.schema_id=s.schema_id
inner join sys.indexes as i on i.object_id=o.object_id
inner join sys.filegroups as f on i.data_space_id=f.data_space_id
inner join dbo.sysindexkeys as k on k.indid=i.index_id and k.id=o.object_id
inner join sys.columns as c on c.object_id=o.object_id and c.column_id=k.colid
inner join sys.index_columns ic on ic.object_id=o.object_id and ic.index_id = i.index_id and ic.column_id = c.column_id
left join sys.key_constraints as kc on kc.parent_object_id = i.object_id and kc.unique_index_id = i.index_id
where i.index_id between 1 and 250
	 and k.keyno > 0
	 and s.name = @tableSchema
	 and o.name = @tableName

union

-- select included columns
select
	s.schema_id as TableSchemaID,
	s.principal_id as TableSchemaPrincipalID,
	s.name as TableSchemaName,
	o.name as TableName,
	f.name as FileGroupName,
	convert(int, ic.key_ordinal) as IndexOrdinal,
	i.name as IndexName,
	i.is_primary_key as IsPrimaryKey,
	c2.name as ColumnName,
	cast(case i.type_desc when 'CLUSTERED' then 1 else 0 end as bit) as IsClustered,
	i.is_unique as IsUnique,
	ic.index_column_id as IndexColumnID,
	ic.is_included_column as IsIncludedColumn,
	ic.is_descending_key as IsDescKey,
	case when kc.is_system_named is null and i.name like '%\_\_%' escape '\' then cast(1 as bit) else isnull(kc.is_system_named, 0) end as IsSystemNamed,
	cast(case when kc.type = 'UQ' then 1 else 0 end as bit) as IsUniqueConstraint
from sys.schemas as s
inner join sys.objects as o on o.schema_id=s.schema_id
inner join sys.indexes as i on i.object_id=o.object_id
inner join sys.filegroups as f on i.data_space_id=f.data_space_id
inner join dbo.sysindexkeys as k on k.indid=i.index_id and k.id=o.object_id
inner join sys.columns as c on c.object_id=o.object_id and c.column_id=k.colid
inner join sys.index_columns ic on ic.object_id = i.object_id and ic.index_id = i.index_id
inner join sys.columns c2 on c2.object_id = ic.object_id and c2.column_id = ic.column_id
left join sys.key_constraints as kc on kc.parent_object_id = i.object_id and kc.unique_index_id = i.index_id
where i.index_id between 1 and 250
	 and k.keyno > 0	 
	 and s.name = @tableSchema
	 and o.name = @tableName
	 and ic.is_included_column = 1
order by s.name, o.name, IndexOrdinal, IsPrimaryKey desc, IsUniqueConstraint desc, ic.index_column_id;
");
			}
			else
			{

				// Catalog query for servers older than SQL2005, built from the legacy dbo.sys*
				// tables. Statistics, auto-statistics and hypothetical indexes, and objects
				// shipped with the server, are filtered out.
				cmdText.Append("select i.name as index_name");
				cmdText.Append(",cast(case when t.constraint_name is not null then 1 else 0 end as bit) as IsPrimaryKey");
				cmdText.Append(",cast(indexproperty(i.id,i.name,'IsClustered') as bit) as IsClustered");
				cmdText.Append(",cast(indexproperty(i.id,i.name,'IsUnique') as bit) as IsUnique");
				cmdText.Append(",c.name AS column_name");
				cmdText.Append(",f.groupname as group_name ");
				cmdText.Append("from dbo.syscolumns as c ");
				cmdText.Append("right outer join dbo.sysindexkeys as k ");
				cmdText.Append("inner join dbo.sysobjects as o on k.id=o.id ");
				cmdText.Append("inner join dbo.sysindexes as i on k.indid=i.indid and o.id=i.id on c.id=o.id and c.colid=k.colid ");
				cmdText.Append("inner join dbo.sysfilegroups as f on i.groupid=f.groupid ");
				cmdText.Append("left outer join information_schema.table_constraints t on (t.constraint_name=i.name and t.table_name=object_name(i.id) and t.constraint_type='PRIMARY KEY') ");
				cmdText.Append("where user_name(objectproperty(i.id,'OwnerID'))=@tableSchema and o.name=@tableName");
				cmdText.Append(" and objectproperty(i.id,'IsMSShipped')=0");
				cmdText.Append(" and 1 not in (indexproperty(i.id,i.name,'IsStatistics'), indexproperty(i.id,i.name,'IsAutoStatistics'), indexproperty(i.id,i.name,'IsHypothetical'))");
				cmdText.Append(" and i.indid between 1 and 250 ");
				cmdText.Append("order by i.indid, k.keyno");
			}

			string indexName = null;
			string indexColumns = string.Empty;
			string indexFilegroup = string.Empty;
			DataTable tbl = this.ExecuteSchemaQuery(cmdText.ToString(), new SqlParameter("@tableSchema", tableSchema), new SqlParameter("@tableName", tableName));

			// For each row, the current index name is taken and its full key-column list is
			// rebuilt by scanning all rows. The entry is emitted when this row ends a run of that
			// name.
			for (int i = 0; i < tbl.Rows.Count; i++)
			{
				DataRow row = tbl.Rows[i];
				indexName = row["IndexName"].ToString();
				indexColumns = indexColumns + (string.IsNullOrEmpty(indexColumns) ? "" : ", ") + tbl.Rows[i]["ColumnName"].ToString();

				iDatabase.Table.IndexedColumns columns = new iDatabase.Table.IndexedColumns();
				// Collects, in row order, every non-included column of the table that carries the
				// same index name. Included columns are not recorded by this method at all.
				foreach (DataRow r in tbl.Rows)
					if (r["IndexName"].ToString() == indexName && !Convert.ToBoolean(r["IsIncludedColumn"]))
						columns.Add(new iDatabase.Table.IndexedColumn(r["ColumnName"].ToString(), !Convert.ToBoolean(r["IsDescKey"])));

				indexFilegroup = row["FileGroupName"].ToString();

				// An index entry is added when this is the last row, or when the next row has a
				// different IndexName. Its ordinal is the running count plus one, and its flags
				// and filegroup come from the current row.
				if (i == tbl.Rows.Count - 1 || (i < tbl.Rows.Count - 1 && indexName != tbl.Rows[i + 1]["IndexName"].ToString()))
				{
					indexes.Add(tableSchema, tableName, columns, indexes.Count + 1, indexName, Convert.ToBoolean(row["IsPrimaryKey"]), Convert.ToBoolean(row["IsUnique"]), Convert.ToBoolean(row["IsClustered"]), indexFilegroup, Convert.ToBoolean(row["IsSystemNamed"]), Convert.ToBoolean(row["IsUniqueConstraint"]));
					indexColumns = string.Empty;
				}
			}

			return indexes;
		}

		/// <summary>
		/// Scripts CREATE TABLE for one table as trimmed lines. The full TableSchema is first
		/// assembled through TableSchema.GetSchema with this instance, and the script is then
		/// generated with SQL2008R2 syntax.
		/// </summary>
		public override iDatabase.Table.HelpText GetTableHelpText(string schemaName, string tableName)
		{
			this.InitializeConnection();

			//list all get various table objects
			StringBuilder helptext = new StringBuilder();
			TalvaRel.Data.Database.Schema.TableSchema tableSchema = TalvaRel.Data.Database.Schema.TableSchema.GetSchema(this, new iDatabase.Table(schemaName, tableName));

			using (var generator = new SqlDatabaseScriptGenerator(SqlDatabaseScriptServerVersions.SQL2008R2))
			{
				var scriptText = generator.GetCreateTableScript(tableSchema, false);
				if (scriptText != null)
				{
					helptext.Append(scriptText);
				}
			}


			//expand the help text in to individual lines
			var lines = new List<string>();
			foreach (var line in helptext.ToString().Replace("\r\n", "\n").Split('\n'))
			{
				lines.Add(line.TrimEnd());
			}

			//return help text
			return new iDatabase.Table.HelpText(lines.ToArray());
		}

		/// <summary>
		/// Lists views from the Views schema collection, sorted by schema and then name.
		/// </summary>
		public override iDatabase.ViewCollection GetViews()
		{
			this.InitializeConnection();
			iDatabase.ViewCollection views = new iDatabase.ViewCollection();

			foreach (DataRow row in this.GetSchemaTable(System.Data.SqlClient.SqlClientMetaDataCollectionNames.Views).Select("", "TABLE_SCHEMA, TABLE_NAME"))
			{
				views.Add(row["TABLE_SCHEMA"].ToString(), row["TABLE_NAME"].ToString(), string.Empty);
            }

			return views;
		}

		/// <summary>
		/// Same column reading as GetTableColumns, pointed at a view. An empty schema again matches
		/// the name in any schema.
		/// </summary>
		public override iDatabase.Table.ColumnCollection GetViewColumns(string viewSchema, string viewName)
		{
			this.InitializeConnection();
			iDatabase.Table.ColumnCollection columns = new iDatabase.Table.ColumnCollection();
			DataTable tbl = this.GetSchemaTable(System.Data.SqlClient.SqlClientMetaDataCollectionNames.Columns, new string[] { null, (string.IsNullOrEmpty(viewSchema) ? null : viewSchema), viewName, null });

			foreach (DataRow row in tbl.Select("", "ORDINAL_POSITION"))
			{
				int ordinal = Convert.ToInt32(row["ORDINAL_POSITION"].ToString());
				string columnName = row["COLUMN_NAME"].ToString();
				string dataTypeDefined = string.Empty;
				string dataTypeReadFromSql = row["DATA_TYPE"].ToString();
				SqlDbType sqlDataType = GetSqlDbType(dataTypeReadFromSql);
				DbType dbDataType = GetDbType(sqlDataType, dataTypeReadFromSql);
				string maxCharLength = row["CHARACTER_MAXIMUM_LENGTH"].ToString();
				string numericPrecision = row["NUMERIC_PRECISION"].ToString();
				string numericScale = row["NUMERIC_SCALE"].ToString();
				string dateTimePrecision = row["DATETIME_PRECISION"].ToString();
				bool isnullable = row["IS_NULLABLE"].ToString().Trim().Equals("Yes", StringComparison.InvariantCultureIgnoreCase);
				// A default counts only when COLUMN_DEFAULT is neither DBNull nor empty text.
				bool isdefault = row["COLUMN_DEFAULT"] != DBNull.Value && !string.IsNullOrEmpty(row["COLUMN_DEFAULT"].ToString());
				string defaultValue = row["COLUMN_DEFAULT"].ToString();
				string collationName = tbl.Columns.Contains("COLLATION_NAME") ? row["COLLATION_NAME"].ToString() : "";
				columns.Add(viewSchema, viewName, ordinal, columnName, dataTypeDefined, sqlDataType.ToString(), dbDataType, maxCharLength, numericPrecision, numericScale, dateTimePrecision, isnullable, isdefault, defaultValue, collationName);
			}

			return columns;
		}

		/// <summary>
		/// Returns a view's definition text as reported by sp_helptext, split into trimmed lines.
		/// </summary>
		public override iDatabase.View.HelpText GetViewHelpText(string viewSchema, string viewName)
		{
			this.InitializeConnection();
			StringBuilder helpText = new StringBuilder();

			// The object name is sent as an unquoted "schema.name" parameter value, so names
			// containing dots or brackets are passed exactly as typed.
			using (SqlDataReader reader = (SqlDataReader)this.ExecuteReader("exec sp_helptext @objectName", new SqlParameter("@objectName", viewSchema + "." + viewName)))
			{

				if ((reader.HasRows))
				{
					while ((reader.Read()))
					{
						// sp_helptext returns the definition in row-sized pieces that already
						// contain their own line breaks, so the pieces are concatenated with
						// nothing between them.
						helpText.Append(reader[0].ToString());
					}
				}

				reader.Close();
				reader.Dispose();
			}

			//expand the help text in to individual lines
			var lines = new List<string>();
			// Normalises "\r\n" to "\n", splits, and right-trims each line. An object with no rows
			// gives a single empty line.
			foreach (var line in helpText.ToString().Replace("\r\n", "\n").Split('\n'))
			{
				lines.Add(line.TrimEnd());
			}

			//return help text
			return new iDatabase.View.HelpText(lines.ToArray());
		}

		/// <summary>
		/// Lists user functions with their kind. The legacy sysobjects table is joined to
		/// INFORMATION_SCHEMA.ROUTINES on the routine name.
		/// </summary>
		public override iDatabase.FunctionCollection GetFunctions()
		{
			this.InitializeConnection();
			StringBuilder cmdText = new StringBuilder();
			cmdText.Append("select distinct s.specific_schema as [schema],o.name,o.xtype ");
			cmdText.Append("from dbo.sysobjects as o ");
			cmdText.Append("inner join information_schema.routines as s on (s.specific_name=o.name) ");
			// FN, TF and IF select scalar, multi-statement table and inline table functions.
			// Category 2 objects and the name 'dtProperties' are excluded.
			cmdText.Append("where o.xtype in ('FN','TF','IF') and o.category<>2 and o.name<>'dtProperties' ");
			cmdText.Append("order by s.specific_schema,o.name,o.xtype");
			iDatabase.FunctionCollection functions = new iDatabase.FunctionCollection();
			DataTable tbl = this.ExecuteSchemaQuery(cmdText.ToString());

			foreach (DataRow row in tbl.Rows)
			{
				iDatabase.Function.Types functionType = iDatabase.Function.Types.Scalar;

				// Any other xtype keeps the Scalar default set above.
				switch (row["XTYPE"].ToString().ToUpper())
				{
					case "FN":
						functionType = iDatabase.Function.Types.Scalar;
						break;
					case "TF":
						functionType = iDatabase.Function.Types.Table;
						break;
					case "IF":
						functionType = iDatabase.Function.Types.Inline;
						break;
				}

				functions.Add(row["schema"].ToString(), row["name"].ToString(), functionType);
			}

			return functions;
		}

		/// <summary>
		/// Reads a function's parameters from INFORMATION_SCHEMA.PARAMETERS in ordinal order. Type
		/// names go through GetSqlDbType and GetDbType, so an unmapped type throws out of this
		/// method.
		/// </summary>
		public override iDatabase.Function.ParameterCollection GetFunctionParameters(string functionSchema, string functionName)
		{
			this.InitializeConnection();
			StringBuilder cmdText = new StringBuilder();
			// user_defined_type joins schema and name with '.'. Under default settings a NULL part
			// makes the whole value NULL, which ToString on DBNull turns into an empty string.
			cmdText.Append("select p.specific_schema,p.specific_name,p.ordinal_position,p.parameter_mode,p.is_result,p.as_locator,p.parameter_name,p.data_type,p.character_maximum_length,p.numeric_precision,p.numeric_scale,p.datetime_precision,p.user_defined_type_schema + '.' + p.user_defined_type_name as user_defined_type ");
			cmdText.Append("from information_schema.parameters as p ");
			cmdText.Append("where p.specific_schema=@functionSchema and p.specific_name=@functionName ");
			cmdText.Append("order by p.ordinal_position");
			iDatabase.Function.ParameterCollection parameters = new iDatabase.Function.ParameterCollection();
			DataTable tbl = this.ExecuteSchemaQuery(cmdText.ToString(), new SqlParameter("@functionSchema", functionSchema), new SqlParameter("@functionName", functionName));

			int parmOrdinal = 0;
			iDatabase.Function.Parameter.Modes parmType = iDatabase.Function.Parameter.Modes.Input;
			string parmName = string.Empty;
			bool parmIsLocator = false;
			bool parmIsResult = false;
			SqlDbType parmDataType = SqlDbType.VarChar;
			DbType parmDbDataType = DbType.String;
			string parmUserDefinedType = string.Empty;
			string parmMaxCharLength = string.Empty;
			string parmNumericPrecision = string.Empty;
			string parmNumericScale = string.Empty;

			foreach (DataRow row in tbl.Rows)
			{
				parmOrdinal = Convert.ToInt32(row["ordinal_position"].ToString());
				parmName = row["parameter_name"].ToString();
				// as_locator and is_result hold "YES"/"NO" text and are compared in upper case.
				parmIsLocator = row["as_locator"].ToString().ToUpper() == "YES";
				parmIsResult = row["is_result"].ToString().ToUpper() == "YES";
				parmDataType = GetSqlDbType(row["data_type"].ToString());
				parmDbDataType = GetDbType(parmDataType, row["data_type"].ToString());
				parmUserDefinedType = row["user_defined_type"].ToString();
				parmMaxCharLength = row["character_maximum_length"].ToString();
				parmNumericPrecision = row["numeric_precision"].ToString();
				parmNumericScale = row["numeric_scale"].ToString();

				// Maps the catalog's IN, OUT and INOUT text onto the parameter Modes.
				switch (row["parameter_mode"].ToString())
				{
					case "IN":
						parmType = iDatabase.Function.Parameter.Modes.Input;
						break;
					case "OUT":
						parmType = iDatabase.Function.Parameter.Modes.Output;
						break;
					case "INOUT":
						parmType = iDatabase.Function.Parameter.Modes.InputOutput;
						break;
				}

				parameters.Add(parmOrdinal, parmName, parmType, parmDataType.ToString(), parmDbDataType, parmUserDefinedType, parmIsResult, parmIsLocator, parmMaxCharLength, parmNumericPrecision, parmNumericScale);
			}

			return parameters;
		}

		/// <summary>
		/// Same sp_helptext read and line split as GetViewHelpText, for a function.
		/// </summary>
		public override iDatabase.Function.HelpText GetFunctionHelpText(string functionSchema, string functionName)
		{
			this.InitializeConnection();
			StringBuilder helpText = new StringBuilder();

			using (SqlDataReader reader = (SqlDataReader)this.ExecuteReader("exec sp_helptext @objectName", new SqlParameter("@objectName", functionSchema + "." + functionName)))
			{

				if ((reader.HasRows))
				{
					while ((reader.Read()))
					{
						helpText.Append(reader[0].ToString());
					}
				}

				reader.Close();
				reader.Dispose();
			}

			// expand the help text in to individual lines
			var lines = new List<string>();
			foreach (var line in helpText.ToString().Replace("\r\n", "\n").Split('\n'))
			{
				lines.Add(line.TrimEnd());
			}

			// return help text
			return new iDatabase.Function.HelpText(lines.ToArray());
		}

		/// <summary>
		/// Same sysobjects/ROUTINES join as GetFunctions, limited to xtype 'P' (procedures).
		/// </summary>
		public override iDatabase.ProcedureCollection GetProcedures()
		{
			this.InitializeConnection();
			StringBuilder cmdText = new StringBuilder();
			cmdText.Append("select distinct s.specific_schema as [schema],o.name,o.xtype ");
			cmdText.Append("from dbo.sysobjects as o ");
			cmdText.Append("inner join information_schema.routines as s on (s.specific_name=o.name) ");
			cmdText.Append("where o.xtype='P' and o.category<>2 and o.name<>'dtProperties' ");
			cmdText.Append("order by s.specific_schema,o.name,o.xtype");
			iDatabase.ProcedureCollection procedures = new iDatabase.ProcedureCollection();
			DataTable tbl = this.ExecuteSchemaQuery(cmdText.ToString());

			foreach (DataRow row in tbl.Rows)
				procedures.Add(row["schema"].ToString(), row["name"].ToString());

			return procedures;
		}

		/// <summary>
		/// Mirror of GetFunctionParameters that produces Procedure parameter types.
		/// </summary>
		public override iDatabase.Procedure.ParameterCollection GetProcedureParameters(string procedureSchema, string procedureName)
		{
			this.InitializeConnection();
			StringBuilder cmdText = new StringBuilder();
			cmdText.Append("select p.specific_schema,p.specific_name,p.ordinal_position,p.parameter_mode,p.is_result,p.as_locator,p.parameter_name,p.data_type,p.character_maximum_length,p.numeric_precision,p.numeric_scale,p.datetime_precision,p.user_defined_type_schema + '.' + p.user_defined_type_name as user_defined_type ");
			cmdText.Append("from information_schema.parameters as p ");
			cmdText.Append("where p.specific_schema=@procedureSchema and p.specific_name=@procedureName ");
			cmdText.Append("order by p.ordinal_position");
			iDatabase.Procedure.ParameterCollection parameters = new iDatabase.Procedure.ParameterCollection();
			DataTable tbl = this.ExecuteSchemaQuery(cmdText.ToString(), new SqlParameter("@procedureSchema", procedureSchema), new SqlParameter("@procedureName", procedureName));

			int parmOrdinal = 0;
			iDatabase.Procedure.Parameter.Modes parmType = iDatabase.Procedure.Parameter.Modes.Input;
			string parmName = string.Empty;
			bool parmIsLocator = false;
			bool parmIsResult = false;
			SqlDbType parmDataType = SqlDbType.VarChar;
			DbType parmDbDataType = DbType.String;
			string parmUserDefinedType = string.Empty;
			string parmMaxCharLength = string.Empty;
			string parmNumericPrecision = string.Empty;
			string parmNumericScale = string.Empty;

			foreach (DataRow row in tbl.Rows)
			{
				parmOrdinal = Convert.ToInt32(row["ordinal_position"].ToString());
				parmName = row["parameter_name"].ToString();
				parmIsLocator = row["as_locator"].ToString().ToUpper() == "YES";
				parmIsResult = row["is_result"].ToString().ToUpper() == "YES";
				parmDataType = GetSqlDbType(row["data_type"].ToString());
				parmDbDataType = GetDbType(parmDataType, row["data_type"].ToString());
				parmUserDefinedType = row["user_defined_type"].ToString();
				parmMaxCharLength = row["character_maximum_length"].ToString();
				parmNumericPrecision = row["numeric_precision"].ToString();
				parmNumericScale = row["numeric_scale"].ToString();

				switch (row["parameter_mode"].ToString())
				{
					case "IN":
						parmType = iDatabase.Procedure.Parameter.Modes.Input;
						break;
					case "OUT":
						parmType = iDatabase.Procedure.Parameter.Modes.Output;
						break;
					case "INOUT":
						parmType = iDatabase.Procedure.Parameter.Modes.InputOutput;
						break;
				}

				parameters.Add(parmOrdinal, parmName, parmType, parmDataType.ToString(), parmDbDataType, parmUserDefinedType, parmIsResult, parmIsLocator, parmMaxCharLength, parmNumericPrecision, parmNumericScale);
			}

			return parameters;
		}

		/// <summary>
		/// Same sp_helptext read and line split as GetViewHelpText, for a procedure.
		/// </summary>
		public override iDatabase.Procedure.HelpText GetProcedureHelpText(string procedureSchema, string procedureName)
		{
			this.InitializeConnection();
			StringBuilder helpText = new StringBuilder();

			using (SqlDataReader reader = (SqlDataReader)this.ExecuteReader("exec sp_helptext @objectName", new SqlParameter("@objectName", procedureSchema + "." + procedureName)))
			{

				if ((reader.HasRows))
				{
					while ((reader.Read()))
					{
						helpText.Append(reader[0].ToString());
					}
				}

				reader.Close();
				reader.Dispose();
			}

			// expand the help text in to individual lines
			var lines = new List<string>();
			foreach (var line in helpText.ToString().Replace("\r\n", "\n").Split('\n'))
			{
				lines.Add(line.TrimEnd());
			}

			// return help text
			return new iDatabase.Procedure.HelpText(lines.ToArray());
		}

		#region "get schema info packed"

		/// <summary>
		/// Row shape for the schema-name query used by GetSchemaInfo. Each record class here pairs
		/// its query text with a positional reader, so the query's column order and the Read
		/// indexes must be changed together.
		/// </summary>
		private class SchemaRecord
		{
			public string schema_name = null;
			public const string QueryText = @"
select name as schema_name
from sys.schemas   
where schema_id < 16000 -- no fixed database roles 
    and schema_id not in (1,2,3,4)  -- no fixed database users 
    -- and name not in (select name from sys.database_principals) -- no CREATE USER users
order by name;
";
			public const string QueryText2000 = @"select distinct schema_name from INFORMATION_SCHEMA.SCHEMATA order by schema_name;";

			/// <summary>
			/// Lazy iterator. It yields one record per row of the current result set, and only
			/// after the last row moves the reader to the next result set. A caller must enumerate
			/// to the end, as the GroupBy calls in GetSchemaInfo do, or the following action would
			/// read the wrong result set.
			/// </summary>
			public static IEnumerable<SchemaRecord> Enumerate(DbDataReader r)
			{
				while (r.Read())
				{
					yield return new SchemaRecord().Read(r);
				}

				r.NextResult();
			}

			public SchemaRecord Read(System.Data.Common.DbDataReader r)
			{
				// Null values leave the field at its default instead of throwing from the typed
				// getter.
				if (!r.IsDBNull(0)) { this.schema_name = r.GetString(0); }
				return this;
			}
		}

		/// <summary>
		/// Row shape for the column query that serves both tables and views. It adds table type,
		/// default-constraint name, a collation that is null when it matches the database default,
		/// and identity seed and increment.
		/// </summary>
		private class ColumnRecord
		{
			/// <summary>
			/// The cc CTE pulls constraint, collation and identity details from sys tables and is
			/// joined back to INFORMATION_SCHEMA.COLUMNS by schema, table and column name. Results
			/// are ordered by schema, table and ordinal.
			/// </summary>
			public const string QueryText = @"
with 
db as 
(
	select convert(nvarchar(max),DATABASEPROPERTYEX(db_name(), 'Collation')) as db_collation
),
cc as 
(
	select
		schema_name(t.schema_id) as TABLE_SCHEMA,
		t.[name] as TABLE_NAME,
		c.[name] as COLUMN_NAME,
		d.[name] as COLUMN_DEFAULT_CONSTRAINT_NAME,
		case c.collation_name when db_collation then NULL else c.collation_name end as COLLATION_NAME,
		i.is_identity as isIdentity,
		cast(i.seed_value as int) as identity_seed_value,
		cast(i.increment_value as int) as identity_increment_value
	from db, sys.all_columns c
	inner join sys.objects t on c.object_id = t.object_id
	left join sys.default_constraints d on c.column_id = d.parent_column_id and c.object_id = d.parent_object_id
	left join sys.identity_columns i on c.column_id = i.column_id and c.object_id = i.object_id
)
select 
	t.TABLE_TYPE,c.TABLE_SCHEMA,c.TABLE_NAME,ORDINAL_POSITION,c.COLUMN_NAME,DATA_TYPE,CHARACTER_MAXIMUM_LENGTH,NUMERIC_PRECISION,NUMERIC_SCALE,DATETIME_PRECISION
	,IS_NULLABLE,COLUMN_DEFAULT,cc.COLUMN_DEFAULT_CONSTRAINT_NAME    
    ,cc.COLLATION_NAME
	,isIdentity, identity_seed_value, identity_increment_value
from INFORMATION_SCHEMA.COLUMNS c 
join cc on c.TABLE_SCHEMA = cc.TABLE_SCHEMA and c.TABLE_NAME = cc.TABLE_NAME and c.COLUMN_NAME = cc.COLUMN_NAME
join INFORMATION_SCHEMA.TABLES t on c.TABLE_SCHEMA = t.TABLE_SCHEMA and c.TABLE_NAME = t.TABLE_NAME
order by c.TABLE_SCHEMA,c.TABLE_NAME,ORDINAL_POSITION;
";
			public string TABLE_TYPE = null;
			public string TABLE_SCHEMA = null;
			public string TABLE_NAME = null;
			public int? ORDINAL_POSITION = null;
			public string COLUMN_NAME = null;
			public string DATA_TYPE = null;
			public int? CHARACTER_MAXIMUM_LENGTH = null;

			public byte? NUMERIC_PRECISION = null;

			public int? NUMERIC_SCALE = null;
			public short? DATETIME_PRECISION = null;
			public string IS_NULLABLE = null;
			public string COLUMN_DEFAULT = null;
			public string COLUMN_DEFAULT_CONSTRAINT_NAME = null;
			public string COLLATION = null;
			public bool? isIdentity = null;
			public int? identity_seed_value = null;
			public int? identity_increment_value = null;

			public static IEnumerable<ColumnRecord> Enumerate(DbDataReader r)
			{
				while (r.Read())
				{
					yield return new ColumnRecord().Read(r);
				}

				r.NextResult();
			}

			/// <summary>
			/// Reads positions 0 to 16 in the query's select order. Each getter has to match the
			/// column's SQL type: ordinal and length as int, NUMERIC_PRECISION as a byte,
			/// DATETIME_PRECISION as a short, and isIdentity as a bit.
			/// </summary>
			public ColumnRecord Read(System.Data.Common.DbDataReader r)
			{
				if (!r.IsDBNull(0)) { this.TABLE_TYPE = r.GetString(0); }
				if (!r.IsDBNull(1)) { this.TABLE_SCHEMA = r.GetString(1); }
				if (!r.IsDBNull(2)) { this.TABLE_NAME = r.GetString(2); }
				if (!r.IsDBNull(3)) { this.ORDINAL_POSITION = r.GetInt32(3); }
				if (!r.IsDBNull(4)) { this.COLUMN_NAME = r.GetString(4); }
				if (!r.IsDBNull(5)) { this.DATA_TYPE = r.GetString(5); }
				if (!r.IsDBNull(6)) { this.CHARACTER_MAXIMUM_LENGTH = r.GetInt32(6); }
				if (!r.IsDBNull(7)) { this.NUMERIC_PRECISION = r.GetByte(7); }
				if (!r.IsDBNull(8)) { this.NUMERIC_SCALE = r.GetInt32(8); }
				if (!r.IsDBNull(9)) { this.DATETIME_PRECISION = r.GetInt16(9); }
				if (!r.IsDBNull(10)) { this.IS_NULLABLE = r.GetString(10); }
				if (!r.IsDBNull(11)) { this.COLUMN_DEFAULT = r.GetString(11); }
				if (!r.IsDBNull(12)) { this.COLUMN_DEFAULT_CONSTRAINT_NAME = r.GetString(12); }
				if (!r.IsDBNull(13)) { this.COLLATION = r.GetString(13); }
				if (!r.IsDBNull(14)) { this.isIdentity = r.GetBoolean(14); }
				if (!r.IsDBNull(15)) { this.identity_seed_value = r.GetInt32(15); }
				if (!r.IsDBNull(16)) { this.identity_increment_value = r.GetInt32(16); }
				return this;
			}
		}

		/// <summary>
		/// Row shape for the all-tables primary-key query. It is the same query GetTablePrimaryKeys
		/// runs, without the table filter and with the 'sys' schema excluded.
		/// </summary>
		private class PrimaryKeyRecord
		{
			public const string QueryText = @"
select 
	s.schema_id as TableSchemaID,
	s.principal_id as TableSchemaPrincipalID,
	s.name as TableSchemaName,
	o.name as TableName,
	f.name as FileGroupName,
	convert(int, ic.key_ordinal) as IndexOrdinal,
	i.name as IndexName,
	c.name as ColumnName,
	cast(case i.type_desc when 'CLUSTERED' then 1 else 0 end as bit) as IsClustered,
	i.is_unique as IsUnique,
	ic.index_column_id as IndexColumnID,
    ic.is_descending_key as IsDescKey,
	case when kc.is_system_named is null and i.name like '%\_\_%' escape '\' then cast(1 as bit) else isnull(kc.is_system_named, 0) end as IsSystemNamed
from sys.schemas as s
inner join sys.objects as o on o.schema_id=s.schema_id
inner join sys.indexes as i on i.object_id=o.object_id
inner join sys.filegroups as f on i.data_space_id=f.data_space_id
inner join dbo.sysindexkeys as k on k.indid=i.index_id and k.id=o.object_id
inner join sys.columns as c on c.object_id=o.object_id and c.column_id=k.colid
inner join sys.index_columns ic on ic.object_id=o.object_id and ic.index_id = i.index_id and ic.column_id = c.column_id
left join sys.key_constraints as kc on kc.parent_object_id = i.object_id and kc.unique_index_id = i.index_id
where i.index_id between 1 and 250
	 and s.name != 'sys'
     and i.is_primary_key = 1
order by s.name, o.name, IndexOrdinal, ic.index_column_id;
";

			public int? TableSchemaID = null;
			public int? TableSchemaPrincipalID = null;
			public string TABLE_SCHEMA = null;
			public string TABLE_NAME = null;
			public string FileGroupName = null;
			public int? IndexOrdinal = null;

			public string IndexName = null;
			public string ColumnName = null;
			public int? Ordinal = null;
			public bool IsClustered = false;
			public bool IsUnique = false;
			public bool IsDescendingColumn = false;
			public bool IsSystemDefinedColumn = false;

			public static IEnumerable<PrimaryKeyRecord> Enumerate(DbDataReader r)
			{
				while (r.Read())
				{
					yield return new PrimaryKeyRecord().Read(r);
				}

				r.NextResult();
			}


			/// <summary>
			/// Position 10 is the index_column_id column, stored as Ordinal. Null bits leave the
			/// boolean fields false.
			/// </summary>
			public PrimaryKeyRecord Read(System.Data.Common.DbDataReader r)
			{
				if (!r.IsDBNull(0)) { this.TableSchemaID = r.GetInt32(0); }
				if (!r.IsDBNull(1)) { this.TableSchemaPrincipalID = r.GetInt32(1); }
				if (!r.IsDBNull(2)) { this.TABLE_SCHEMA = r.GetString(2); }
				if (!r.IsDBNull(3)) { this.TABLE_NAME = r.GetString(3); }
				if (!r.IsDBNull(4)) { this.FileGroupName = r.GetString(4); }
				if (!r.IsDBNull(5)) { this.IndexOrdinal = r.GetInt32(5); }
				if (!r.IsDBNull(6)) { this.IndexName = r.GetString(6); }
				if (!r.IsDBNull(7)) { this.ColumnName = r.GetString(7); }
				if (!r.IsDBNull(8)) { this.IsClustered = r.GetBoolean(8); }
				if (!r.IsDBNull(9)) { this.IsUnique = r.GetBoolean(9); }
				if (!r.IsDBNull(10)) { this.Ordinal = r.GetInt32(10); }
				if (!r.IsDBNull(11)) { this.IsDescendingColumn = r.GetBoolean(11); }
				if (!r.IsDBNull(12)) { this.IsSystemDefinedColumn = r.GetBoolean(12); }

				return this;
			}
		}

		/// <summary>
		/// Row shape for the all-tables foreign-key query. It is the same logic as
		/// GetTableForeignKeys, without the table filter and ordered by constraint name.
		/// </summary>
		private class ForeignKeyRecord
		{
			public const string QueryText = @"
select distinct
	Cs.CONSTRAINT_NAME,
	
	Fk.TABLE_SCHEMA as FK_TABLE_SCHEMA,
	Fk.TABLE_NAME as FK_TABLE_NAME,
	FkClm.COLUMN_NAME as FK_COLUMN_NAME, 
	
	isnull(Pk.CONSTRAINT_NAME, FkPks.CONSTRAINT_NAME) as PK_NAME,
	isnull(Pk.TABLE_SCHEMA, FkPks.TABLE_SCHEMA) as PK_TABLE_SCHEMA,
	isnull(Pk.TABLE_NAME, FkPks.TABLE_NAME) as PK_TABLE_NAME,
	isnull(PkClm.COLUMN_NAME, FkClm.COLUMN_NAME) as PK_COLUMN_NAME,

	Cs.MATCH_OPTION, Cs.UPDATE_RULE, Cs.DELETE_RULE, 
	case when sfk.is_disabled = 0 then 'CHECK' else 'NOCHECK' end as 'CHECK'
from INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS as cs
inner join sys.schemas as ssch on Cs.CONSTRAINT_SCHEMA = ssch.name
inner join sys.foreign_keys as sfk on Cs.CONSTRAINT_NAME = sfk.name and sfk.schema_id = ssch.schema_id
inner join INFORMATION_SCHEMA.CONSTRAINT_TABLE_USAGE as Fk
	on (
		Cs.CONSTRAINT_CATALOG = Fk.CONSTRAINT_CATALOG and
		Cs.CONSTRAINT_SCHEMA = Fk.CONSTRAINT_SCHEMA and
		Cs.CONSTRAINT_NAME = Fk.CONSTRAINT_NAME
	)
inner join INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE as FkClm
	on (
		Cs.CONSTRAINT_CATALOG = FkClm.CONSTRAINT_CATALOG and
		Cs.CONSTRAINT_SCHEMA = FkClm.CONSTRAINT_SCHEMA and
		Cs.CONSTRAINT_NAME = FkClm.CONSTRAINT_NAME
	)
left join INFORMATION_SCHEMA.CONSTRAINT_TABLE_USAGE as Pk
	on (
		Cs.UNIQUE_CONSTRAINT_CATALOG = Pk.CONSTRAINT_CATALOG and
		Cs.UNIQUE_CONSTRAINT_SCHEMA = Pk.CONSTRAINT_SCHEMA and
		Cs.UNIQUE_CONSTRAINT_NAME = Pk.CONSTRAINT_NAME
	)
left join INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE as PkClm
	on (
		Cs.UNIQUE_CONSTRAINT_CATALOG = PkClm.CONSTRAINT_CATALOG and
		Cs.UNIQUE_CONSTRAINT_SCHEMA = PkClm.CONSTRAINT_SCHEMA and
		Cs.UNIQUE_CONSTRAINT_NAME = PkClm.CONSTRAINT_NAME
	)
left join INFORMATION_SCHEMA.KEY_COLUMN_USAGE as FkPks
	on (
		FkPks.TABLE_SCHEMA = object_schema_name(sfk.referenced_object_id) and
		FkPks.TABLE_NAME = object_name(sfk.referenced_object_id)
	)
order by Cs.CONSTRAINT_NAME;
";

			public string CONSTRAINT_NAME = null;
			public string FK_TABLE_SCHEMA = null;
			public string FK_TABLE_NAME = null;
			public string FK_COLUMN_NAME = null;
			public string PK_NAME = null;
			public string PK_TABLE_SCHEMA = null;
			public string PK_TABLE_NAME = null;
			public string PK_COLUMN_NAME = null;
			public string MATCH_OPTION = null;
			public string UPDATE_RULE = null;
			public string DELETE_RULE = null;
			public string CHECK = null;


			public static IEnumerable<ForeignKeyRecord> Enumerate(DbDataReader r)
			{
				while (r.Read())
				{
					yield return new ForeignKeyRecord().Read(r);
				}

				r.NextResult();
			}

			/// <summary>
			/// Reads the twelve string columns in select order. CHECK holds the text 'CHECK' or
			/// 'NOCHECK'.
			/// </summary>
			public ForeignKeyRecord Read(System.Data.Common.DbDataReader r)
			{
				if (!r.IsDBNull(0)) { this.CONSTRAINT_NAME = r.GetString(0); }
				if (!r.IsDBNull(1)) { this.FK_TABLE_SCHEMA = r.GetString(1); }
				if (!r.IsDBNull(2)) { this.FK_TABLE_NAME = r.GetString(2); }
				if (!r.IsDBNull(3)) { this.FK_COLUMN_NAME = r.GetString(3); }
				if (!r.IsDBNull(4)) { this.PK_NAME = r.GetString(4); }
				if (!r.IsDBNull(5)) { this.PK_TABLE_SCHEMA = r.GetString(5); }
				if (!r.IsDBNull(6)) { this.PK_TABLE_NAME = r.GetString(6); }
				if (!r.IsDBNull(7)) { this.PK_COLUMN_NAME = r.GetString(7); }
				if (!r.IsDBNull(8)) { this.MATCH_OPTION = r.GetString(8); }
				if (!r.IsDBNull(9)) { this.UPDATE_RULE = r.GetString(9); }
				if (!r.IsDBNull(10)) { this.DELETE_RULE = r.GetString(10); }
				if (!r.IsDBNull(11)) { this.CHECK = r.GetString(11); }

				return this;
			}
		}

		/// <summary>
		/// Row shape for the all-tables index query: key columns unioned with included columns, for
		/// every schema except 'sys'.
		/// </summary>
		private class IndexRecord
		{
			public const string QueryText = @"
select 
	s.schema_id as TableSchemaID,
	s.principal_id as TableSchemaPrincipalID,
	s.name as TableSchemaName,
	o.name as TableName,
	f.name as FileGroupName,
	convert(int, ic.key_ordinal) as IndexOrdinal,
	i.name as IndexName,
	i.is_primary_key as IsPrimaryKey,
	c.name as ColumnName,
	cast(case i.type_desc when 'CLUSTERED' then 1 else 0 end as bit) as IsClustered,
	i.is_unique as IsUnique,
	ic.index_column_id as IndexColumnID,
	ic.is_included_column as IsIncludedColumn,
	ic.is_descending_key as IsDescKey,
	case when kc.is_system_named is null and i.name like '%\_\_%' escape '\' then cast(1 as bit) else isnull(kc.is_system_named, 0) end as IsSystemNamed,
	cast(case when kc.type = 'UQ' then 1 else 0 end as bit) as IsUniqueConstraint
from sys.schemas as s
inner join sys.objects as o on o.schema_id=s.schema_id
inner join sys.indexes as i on i.object_id=o.object_id
inner join sys.filegroups as f on i.data_space_id=f.data_space_id
inner join dbo.sysindexkeys as k on k.indid=i.index_id and k.id=o.object_id
inner join sys.columns as c on c.object_id=o.object_id and c.column_id=k.colid
inner join sys.index_columns ic on ic.object_id=o.object_id and ic.index_id = i.index_id and ic.column_id = c.column_id
left join sys.key_constraints as kc on kc.parent_object_id = i.object_id and kc.unique_index_id = i.index_id
where i.index_id between 1 and 250
	 and s.name != 'sys'

union

-- select included columns
select
	s.schema_id as TableSchemaID,
	s.principal_id as TableSchemaPrincipalID,
	s.name as TableSchemaName,
	o.name as TableName,
	f.name as FileGroupName,
	convert(int, ic.key_ordinal) as IndexOrdinal,
	i.name as IndexName,
	i.is_primary_key as IsPrimaryKey,
	c2.name as ColumnName,
	cast(case i.type_desc when 'CLUSTERED' then 1 else 0 end as bit) as IsClustered,
	i.is_unique as IsUnique,
	ic.index_column_id as IndexColumnID,
	ic.is_included_column as IsIncludedColumn,
	ic.is_descending_key as IsDescKey,
	case when kc.is_system_named is null and i.name like '%\_\_%' escape '\' then cast(1 as bit) else isnull(kc.is_system_named, 0) end as IsSystemNamed,
	cast(case when kc.type = 'UQ' then 1 else 0 end as bit) as IsUniqueConstraint
from sys.schemas as s
inner join sys.objects as o on o.schema_id=s.schema_id
inner join sys.indexes as i on i.object_id=o.object_id
inner join sys.filegroups as f on i.data_space_id=f.data_space_id
inner join dbo.sysindexkeys as k on k.indid=i.index_id and k.id=o.object_id
inner join sys.columns as c on c.object_id=o.object_id and c.column_id=k.colid
inner join sys.index_columns ic on ic.object_id = i.object_id and ic.index_id = i.index_id
inner join sys.columns c2 on c2.object_id = ic.object_id and c2.column_id = ic.column_id
left join sys.key_constraints as kc on kc.parent_object_id = i.object_id and kc.unique_index_id = i.index_id
where i.index_id between 1 and 250
	 and k.keyno > 0
	 and s.name != 'sys'
	 and ic.is_included_column = 1
order by s.name, o.name, IndexOrdinal, IsPrimaryKey desc, IsUniqueConstraint desc, ic.index_column_id;
";

			/// <summary>
			/// Legacy-catalog index query chosen by GetSchemaInfo for servers older than SQL2005.
			/// Its column list differs from QueryText, while Read below uses QueryText's positions.
			/// </summary>
			public const string QueryText2000 = @"
select user_name(objectproperty(i.id,'OwnerID')) as TABLE_SCHEMA, o.name as TABLE_NAME, i.name as index_name,
    cast(case when t.constraint_name is not null then 1 else 0 end as bit) as IsPrimaryKey,
    cast(indexproperty(i.id,i.name,'IsClustered') as bit) as IsClustered,
    cast(indexproperty(i.id,i.name,'IsUnique') as bit) as IsUnique,
    c.name AS column_name,
    f.groupname as group_name
from dbo.syscolumns as c
right outer join dbo.sysindexkeys as k
inner join dbo.sysobjects as o on k.id=o.id
inner join dbo.sysindexes as i on k.indid=i.indid and o.id=i.id on c.id=o.id and c.colid=k.colid
inner join dbo.sysfilegroups as f on i.groupid=f.groupid
left outer join information_schema.table_constraints t on (t.constraint_name=i.name and t.table_name=object_name(i.id) and t.constraint_type='PRIMARY KEY')
where objectproperty(i.id,'IsMSShipped')=0
 and 1 not in (indexproperty(i.id,i.name,'IsStatistics'), indexproperty(i.id,i.name,'IsAutoStatistics'), indexproperty(i.id,i.name,'IsHypothetical'))
 and i.indid between 1 and 250
order by TABLE_SCHEMA, TABLE_NAME
";

			public int? TableSchemaID = null;
			public int? TableSchemaPrincipalID = null;
			public string TABLE_SCHEMA = null;
			public string TABLE_NAME = null;
			public string FileGroupName = null;
			public int? IndexOrdinal = null;

			public string IndexName = null;
			public string ColumnName = null;
			public bool? IsPrimaryKey = false;
			public bool? IsClustered = false;
			public bool? IsUnique = false;
			public bool IsIncludedColumn = false;
			public bool IsDescendingColumn = false;
			public bool IsSystemDefinedColumn = false;
			public bool IsUniqueConstraint = false;

			public static IEnumerable<IndexRecord> Enumerate(DbDataReader r)
			{
				while (r.Read())
				{
					yield return new IndexRecord().Read(r);
				}

				r.NextResult();
			}

			/// <summary>
			/// Position 11 (IndexColumnID) is not read, and 8 is read before 7. Every other field
			/// maps one-to-one to QueryText's select order.
			/// </summary>
			public IndexRecord Read(System.Data.Common.DbDataReader r)
			{
				if (!r.IsDBNull(0)) { this.TableSchemaID = r.GetInt32(0); }
				if (!r.IsDBNull(1)) { this.TableSchemaPrincipalID = r.GetInt32(1); }
				if (!r.IsDBNull(2)) { this.TABLE_SCHEMA = r.GetString(2); }
				if (!r.IsDBNull(3)) { this.TABLE_NAME = r.GetString(3); }
				if (!r.IsDBNull(4)) { this.FileGroupName = r.GetString(4); }
				if (!r.IsDBNull(5)) { this.IndexOrdinal = r.GetInt32(5); }
				if (!r.IsDBNull(6)) { this.IndexName = r.GetString(6); }

				if (!r.IsDBNull(8)) { this.ColumnName = r.GetString(8); }
				if (!r.IsDBNull(7)) { this.IsPrimaryKey = r.GetBoolean(7); }
				if (!r.IsDBNull(9)) { this.IsClustered = r.GetBoolean(9); }
				if (!r.IsDBNull(10)) { this.IsUnique = r.GetBoolean(10); }
				if (!r.IsDBNull(12)) { this.IsIncludedColumn = r.GetBoolean(12); }
				if (!r.IsDBNull(13)) { this.IsDescendingColumn = r.GetBoolean(13); }
				if (!r.IsDBNull(14)) { this.IsSystemDefinedColumn = r.GetBoolean(14); }
				if (!r.IsDBNull(15)) { this.IsUniqueConstraint = r.GetBoolean(15); }

				return this;
			}

			/// <summary>
			/// Returns the index name, so a record shows as its index when printed.
			/// </summary>
			public override string ToString()
			{
				return this.IndexName;
			}
		}

		/// <summary>
		/// Row shape for a query that returns routines and their parameters together. A routine
		/// with no parameters still yields one row, through the left join, with null parameter
		/// columns.
		/// </summary>
		private class RoutineRecord
		{
			/// <summary>
			/// Covers FN, TF, IF and P objects. The type column is sys.objects.type and is returned
			/// as xtype so both query variants share one reader.
			/// </summary>
			public const string QueryText = @"
select distinct o.type as xtype, s.name as specific_schema, o.name as specific_name, p.ordinal_position, p.parameter_mode, p.is_result, p.as_locator, p.parameter_name, 
	p.data_type, 
	p.user_defined_type_schema + '.' + p.user_defined_type_name as user_defined_type, 
	p.character_maximum_length, p.numeric_precision,p.numeric_scale, p.datetime_precision
from sys.objects as o
inner join sys.schemas as s on s.schema_id = o.schema_id
inner join information_schema.routines as r on r.specific_name = o.name and r.specific_schema = s.name
left join information_schema.parameters as p on p.specific_name = o.name and p.specific_schema = s.name
where o.type in ('FN', 'TF', 'IF', 'P') and o.name <> 'dtProperties'
order by o.type, s.name, o.name, p.ordinal_position;
";

			/// <summary>
			/// Older-server variant built from dbo.sysobjects. Here the schema is matched through
			/// user_name of the owner id, and no object-type filter is applied.
			/// </summary>
			public const string QueryText2000 = @"
select distinct o.xtype, s.specific_schema, s.specific_name, p.ordinal_position, p.parameter_mode, p.is_result, p.as_locator, p.parameter_name, 
	p.data_type, 
	p.user_defined_type_schema + '.' + p.user_defined_type_name as user_defined_type, 
	p.character_maximum_length, p.numeric_precision,p.numeric_scale, p.datetime_precision
from dbo.sysobjects as o
inner join information_schema.routines as s on s.specific_name = o.name and s.specific_schema = user_name(o.uid)
left join information_schema.parameters as p on p.specific_name = o.name and p.specific_schema = s.specific_schema
where o.category <> 2 and o.name <> 'dtProperties'
order by o.xtype, s.specific_schema, s.specific_name, p.ordinal_position;
";

			public string xtype = null;
			public string specific_schema = null;
			public string specific_name = null;
			public int? ordinal_position = null;
			public string parameter_mode = null;
			public string is_result = null;
			public string as_locator = null;
			public string parameter_name = null;
			public string data_type = null;
			public string user_defined_type = null;
			public int? character_maximum_length = null;
			public byte? numeric_precision = null;
			public int? numeric_scale = null;
			public short? datetime_precision = null;

			public static IEnumerable<RoutineRecord> Enumerate(DbDataReader r)
			{
				while (r.Read())
				{
					yield return new RoutineRecord().Read(r);
				}

				r.NextResult();
			}

			/// <summary>
			/// Reads the fourteen columns in select order, advancing the position p after each one,
			/// so inserting a column in the query means inserting a line here at the same place.
			/// </summary>
			public RoutineRecord Read(DbDataReader r)
			{
				var p = 0;
				if (!r.IsDBNull(p)) { this.xtype = r.GetString(p); } p++;
				if (!r.IsDBNull(p)) { this.specific_schema = r.GetString(p); } p++;
				if (!r.IsDBNull(p)) { this.specific_name = r.GetString(p); } p++;
				if (!r.IsDBNull(p)) { this.ordinal_position = r.GetInt32(p); } p++;
				if (!r.IsDBNull(p)) { this.parameter_mode = r.GetString(p); } p++;
				if (!r.IsDBNull(p)) { this.is_result = r.GetString(p); } p++;
				if (!r.IsDBNull(p)) { this.as_locator = r.GetString(p); } p++;
				if (!r.IsDBNull(p)) { this.parameter_name = r.GetString(p); } p++;
				if (!r.IsDBNull(p)) { this.data_type = r.GetString(p); } p++;
				if (!r.IsDBNull(p)) { this.user_defined_type = r.GetString(p); } p++;
				if (!r.IsDBNull(p)) { this.character_maximum_length = r.GetInt32(p); } p++;
				if (!r.IsDBNull(p)) { this.numeric_precision = r.GetByte(p); } p++;
				if (!r.IsDBNull(p)) { this.numeric_scale = r.GetInt32(p); } p++;
				if (!r.IsDBNull(p)) { this.datetime_precision = r.GetInt16(p); } p++;

				return this;
			}
		}

		/// <summary>
		/// Primary keys of user-defined table types. It has the same columns as PrimaryKeyRecord,
		/// but the joins go through sys.table_types and its type_table_object_id.
		/// </summary>
		private class TableTypePrimaryKeyRecord
		{
			public int? TableSchemaID = null;
			public int? TableSchemaPrincipalID = null;
			public string TABLE_SCHEMA = null;
			public string TABLE_NAME = null;
			public string FileGroupName = null;
			public int? IndexOrdinal = null;

			public string IndexName = null;
			public string ColumnName = null;
			public int? Ordinal = null;
			public bool IsClustered = false;
			public bool IsUnique = false;
			public bool IsDescendingColumn = false;
			public bool IsSystemDefinedColumn = false;

			/// <summary>
			/// Index, column and key rows are joined on type_table_object_id, the hidden table
			/// object behind each table type, rather than on a sys.objects row.
			/// </summary>
			public const string QueryText = @"
select 
	s.schema_id as TableSchemaID,
	s.principal_id as TableSchemaPrincipalID,
	s.name as TableSchemaName,
	o.name as TableName,
	f.name as FileGroupName,
	convert(int, ic.key_ordinal) as IndexOrdinal,
	i.name as IndexName,
	c.name as ColumnName,
	cast(case i.type_desc when 'CLUSTERED' then 1 else 0 end as bit) as IsClustered,
	i.is_unique as IsUnique,
	ic.index_column_id as IndexColumnID,
    ic.is_descending_key as IsDescKey,
	case when kc.is_system_named is null and i.name like '%\_\_%' escape '\' then cast(1 as bit) else isnull(kc.is_system_named, 0) end as IsSystemNamed
from sys.schemas as s
inner join sys.table_types as o on o.schema_id=s.schema_id
inner join sys.indexes as i on i.object_id=o.type_table_object_id
inner join sys.filegroups as f on i.data_space_id=f.data_space_id
inner join dbo.sysindexkeys as k on k.indid=i.index_id and k.id=o.type_table_object_id
inner join sys.columns as c on c.object_id=o.type_table_object_id and c.column_id=k.colid
inner join sys.index_columns ic on ic.object_id=o.type_table_object_id and ic.index_id = i.index_id and ic.column_id = c.column_id
left join sys.key_constraints as kc on kc.parent_object_id = i.object_id and kc.unique_index_id = i.index_id
where i.index_id between 1 and 250
	 and s.name != 'sys'
     and i.is_primary_key = 1
order by s.name, o.name, IndexOrdinal, ic.index_column_id;
";


			public static IEnumerable<TableTypePrimaryKeyRecord> Enumerate(DbDataReader r)
			{
				while (r.Read())
				{
					yield return new TableTypePrimaryKeyRecord().Read(r);
				}

				r.NextResult();
			}


			/// <summary>
			/// Same position layout as PrimaryKeyRecord.Read.
			/// </summary>
			public TableTypePrimaryKeyRecord Read(System.Data.Common.DbDataReader r)
			{
				if (!r.IsDBNull(0)) { this.TableSchemaID = r.GetInt32(0); }
				if (!r.IsDBNull(1)) { this.TableSchemaPrincipalID = r.GetInt32(1); }
				if (!r.IsDBNull(2)) { this.TABLE_SCHEMA = r.GetString(2); }
				if (!r.IsDBNull(3)) { this.TABLE_NAME = r.GetString(3); }
				if (!r.IsDBNull(4)) { this.FileGroupName = r.GetString(4); }
				if (!r.IsDBNull(5)) { this.IndexOrdinal = r.GetInt32(5); }
				if (!r.IsDBNull(6)) { this.IndexName = r.GetString(6); }
				if (!r.IsDBNull(7)) { this.ColumnName = r.GetString(7); }
				if (!r.IsDBNull(8)) { this.IsClustered = r.GetBoolean(8); }
				if (!r.IsDBNull(9)) { this.IsUnique = r.GetBoolean(9); }
				if (!r.IsDBNull(10)) { this.Ordinal = r.GetInt32(10); }
				if (!r.IsDBNull(11)) { this.IsDescendingColumn = r.GetBoolean(11); }
				if (!r.IsDBNull(12)) { this.IsSystemDefinedColumn = r.GetBoolean(12); }

				return this;
			}
		}

		/// <summary>
		/// Columns of user-defined table types read straight from sys.columns and sys.types, so
		/// DATA_TYPE is the sys.types name and IS_NULLABLE is a bit rather than "YES"/"NO" text.
		/// </summary>
		private class TableTypeColumnRecord
		{
			public const string QueryText = @"
select
	schema_name(tt.schema_id) as TABLE_SCHEMA,
	tt.name as TABLE_NAME,
    c.column_id as ORDINAL_POSITION,
	c.name as COLUMN_NAME,
	t.name as DATA_TYPE,
	c.max_length as CHARACTER_MAXIMUM_LENGTH,
	c.precision as NUMERIC_PRECISION,
	cast(c.scale as int) as NUMERIC_SCALE,
	c.is_nullable as IS_NULLABLE,
    object_definition(c.default_object_id) as COLUMN_DEFAULT,
	c.is_identity as isIdentity,
	case convert(nvarchar(max), c.collation_name) when convert(nvarchar(max), DATABASEPROPERTYEX(db_name(), 'Collation')) then null else c.collation_name end as COLLATION_NAME
from sys.table_types as tt
inner join sys.columns as c on c.object_id = tt.type_table_object_id
inner join sys.types as t on t.user_type_id = c.user_type_id;
";

			public string TABLE_SCHEMA = null;
			public string TABLE_NAME = null;
			public int? ORDINAL_POSITION = null;
			public string COLUMN_NAME = null;
			public string DATA_TYPE = null;
			public int? CHARACTER_MAXIMUM_LENGTH = null;
			public byte? NUMERIC_PRECISION = null;
			public int? NUMERIC_SCALE = null;
			public bool? IS_NULLABLE = null;
			public string COLUMN_DEFAULT = null;
			public bool? isIdentity = null;
			public string COLLATION = null;

			public static IEnumerable<TableTypeColumnRecord> Enumerate(DbDataReader r)
			{
				while (r.Read())
				{
					yield return new TableTypeColumnRecord().Read(r);
				}

				r.NextResult();
			}

			public TableTypeColumnRecord Read(System.Data.Common.DbDataReader r)
			{
				if (!r.IsDBNull(0)) { this.TABLE_SCHEMA = r.GetString(0); }
				if (!r.IsDBNull(1)) { this.TABLE_NAME = r.GetString(1); }
				if (!r.IsDBNull(2)) { this.ORDINAL_POSITION = r.GetInt32(2); }
				if (!r.IsDBNull(3)) { this.COLUMN_NAME = r.GetString(3); }
				if (!r.IsDBNull(4)) { this.DATA_TYPE = r.GetString(4); }
				// max_length is a smallint in sys.columns, hence GetInt16. The value is stored
				// without GetMaxCharLength's conversion.
				if (!r.IsDBNull(5)) { this.CHARACTER_MAXIMUM_LENGTH = r.GetInt16(5); }
				if (!r.IsDBNull(6)) { this.NUMERIC_PRECISION = r.GetByte(6); }
				if (!r.IsDBNull(7)) { this.NUMERIC_SCALE = r.GetInt32(7); }
				if (!r.IsDBNull(8)) { this.IS_NULLABLE = r.GetBoolean(8); }
				if (!r.IsDBNull(9)) { this.COLUMN_DEFAULT = r.GetString(9); }
				if (!r.IsDBNull(10)) { this.isIdentity = r.GetBoolean(10); }
				if (!r.IsDBNull(11)) { this.COLLATION = r.GetString(11); }
				return this;
			}
		}

		#endregion

		/// <summary>
		/// Loads the whole database catalog in two round trips. First, one batch of queries is
		/// chosen by the requested object types and read by matching actions in the same order.
		/// Second, a batch of sp_helptext calls gathered while reading views, functions and
		/// procedures fills in their source text.
		/// </summary>
		public override DatabaseSchema GetSchemaInfo(SchemaObjectTypes schemaObjectTypes = SchemaObjectTypes.All)
		{
			this.InitializeConnection();

			//declare
			DatabaseSchema databaseSchema = new DatabaseSchema();
			// Runs its own query before the batch reader is opened, so the connection is free for
			// it.
			databaseSchema.Database = this.GetDatabaseInfo();

			StringBuilder cmdText = new StringBuilder();
			// One action per appended query group. Each action consumes exactly the result sets
			// its queries produce, so the list order must match the order of the AppendLine calls.
			List<Action<DbDataReader>> readActions = new List<Action<DbDataReader>>();

			//prepare help text acquisition
			var helpTextQuery = new StringBuilder();
			var helpTextActions = new List<Action<string[]>>();
			// Queues one sp_helptext call and the callback that receives its lines. Brackets in
			// names are doubled and the whole name is single-quote escaped. For example, schema
			// "dbo" and name "a]b" give exec sp_helptext '[dbo].[a]]b]'.
			Action<string, string, Action<string[]>> addHelpTextQuery = (objectSchema, objectName, action) =>
			{
				string objectFullName = "[" + (objectSchema ?? "").Replace("]", "]]") + "].[" + (objectName ?? "").Replace("]", "]]") + "]";
				helpTextQuery.AppendLine("exec sp_helptext '" + objectFullName.Replace("'", "''") + "'");
				helpTextActions.Add(action);
			};

			//add schemas 
			if ((schemaObjectTypes & SchemaObjectTypes.Schemas) != 0)
			{
				var schemas = databaseSchema.Schemas = new iDatabase.SchemaCollection();
				// The schema query is picked by server version, matching GetSchemas.
				cmdText.AppendLine(this.ServerVersion >= SqlServerVersion.SQL2005 ? SchemaRecord.QueryText : SchemaRecord.QueryText2000);
				readActions.Add(reader =>
				{
					foreach (var rec in SchemaRecord.Enumerate(reader))
					{
						schemas.Add(rec.schema_name);
					}
				});
			}

			//add tables & views
			if ((schemaObjectTypes & (SchemaObjectTypes.Tables | SchemaObjectTypes.Views)) != 0)
			{
				// All four queries are appended whenever tables or views are requested. The action
				// below reads all four result sets even if only views were asked for, so the
				// reader stays aligned with the batch.
				cmdText.AppendLine(ColumnRecord.QueryText);
				cmdText.AppendLine(PrimaryKeyRecord.QueryText);
				cmdText.AppendLine(ForeignKeyRecord.QueryText);
				cmdText.AppendLine(this.ServerVersion >= SqlServerVersion.SQL2005 ? IndexRecord.QueryText : IndexRecord.QueryText2000);

				readActions.Add(
					reader =>
					{
						//read columns
						var columnGroups = ColumnRecord.Enumerate(reader).GroupBy(e => new { e.TABLE_SCHEMA, e.TABLE_NAME }).Select(t =>
						  {
							  // identity is assigned inside the column projection, so its value in
							  // the object returned below depends on the column sequence having
							  // already been enumerated while the collection was built.
							  iDatabase.Table.IdentitySpecification identity = null;
							  var columns = new iDatabase.Table.ColumnCollection(t.OrderBy(c => c.ORDINAL_POSITION).Select(r =>
							  {
								  var dataTypeReadFromSql = r.DATA_TYPE;
								  SqlDbType sqlDataType = GetSqlDbType(dataTypeReadFromSql);
								  DbType dbDataType = GetDbType(sqlDataType, dataTypeReadFromSql);
								  // Length text goes through GetMaxCharLength, so varbinary(max)
								  // or any binary length above 8000 is stored as "-1".
								  string maxCharLength = this.GetMaxCharLength(sqlDataType, r.CHARACTER_MAXIMUM_LENGTH);
								  var col = new iDatabase.Table.Column(r.TABLE_SCHEMA, r.TABLE_NAME, r.ORDINAL_POSITION.GetValueOrDefault(), r.COLUMN_NAME, null, sqlDataType.ToString(), dbDataType, maxCharLength, r.NUMERIC_PRECISION?.ToString(), r.NUMERIC_SCALE?.ToString(), r.DATETIME_PRECISION?.ToString(), r.IS_NULLABLE.Trim().Equals("Yes", StringComparison.InvariantCultureIgnoreCase), r.COLUMN_DEFAULT != null, r.COLUMN_DEFAULT, r.COLLATION);
								  if (r.isIdentity == true)
								  {
									  // A null seed or increment falls back to 1.
									  identity = new iDatabase.Table.IdentitySpecification(r.COLUMN_NAME, r.identity_seed_value ?? 1, r.identity_increment_value ?? 1);
								  }

								  return col;
							  }));

							  // Only columns whose default is backed by a named
							  // sys.default_constraints row are kept, paired with that constraint
							  // name.
							  var defaultConstraints = t.Where(r => r.COLUMN_DEFAULT_CONSTRAINT_NAME != null).Select(r => new iDatabase.Table.ColumnDefaultConstraint(r.COLUMN_NAME, r.COLUMN_DEFAULT_CONSTRAINT_NAME)).ToList();

							  return new { t.First().TABLE_TYPE, t.Key, columns, identity, defaultConstraints };
						  }).ToArray();

						// Primary-key rows are grouped by table and then by index name. Each index
						// becomes one key entry, numbered from 1 per table, with its columns in
						// query order and ascending = not descending.
						var primaryKeyGroups = PrimaryKeyRecord.Enumerate(reader)
							.GroupBy(e => new { e.TABLE_SCHEMA, e.TABLE_NAME })
							.ToDictionary(e => e.Key, e =>
							  {
								  var primaryKeys = new iDatabase.Table.PrimaryKeyCollection();
								  foreach (var t in e.GroupBy(r => new { r.IndexName }))
								  {
									  var first = t.FirstOrDefault();
									  if (first != null)
									  {
										  var columns = new iDatabase.Table.IndexedColumns();
										  foreach (var pkr in t)
										  {
											  columns.Add(new iDatabase.Table.IndexedColumn(pkr.ColumnName, !pkr.IsDescendingColumn));
										  }
										  primaryKeys.Add(first.TABLE_SCHEMA, first.TABLE_NAME, columns, primaryKeys.Count + 1, first.IndexName, first.FileGroupName, first.IsSystemDefinedColumn);
									  }
								  }
								  return primaryKeys;
							  });

						//read foreign key
						var foreignKeyGroups = ForeignKeyRecord.Enumerate(reader).GroupBy(e => new { TABLE_SCHEMA = e.FK_TABLE_SCHEMA, TABLE_NAME = e.FK_TABLE_NAME }).ToDictionary(e => e.Key, e =>
						  {
							  // The group key uses the property names TABLE_SCHEMA and TABLE_NAME
							  // with the same types as the column groups' key. That makes it the
							  // same anonymous type, so TryGetValue with a column group's key
							  // finds the table's foreign keys by value.
							  var fks = new iDatabase.Table.ForeignKeyCollection();
							  foreach (var r in e)
							  {
								  fks.Add(fks.Count + 1, r.CONSTRAINT_NAME, r.FK_TABLE_SCHEMA, r.FK_TABLE_NAME, r.FK_COLUMN_NAME, r.PK_NAME, r.PK_TABLE_SCHEMA, r.PK_TABLE_NAME, r.PK_COLUMN_NAME, r.MATCH_OPTION, r.UPDATE_RULE, r.DELETE_RULE, r.CHECK == "CHECK");
							  }
							  return fks;
						  });

						//read indexes
						var indexGroups = IndexRecord.Enumerate(reader).GroupBy(e => new { e.TABLE_SCHEMA, e.TABLE_NAME }).ToDictionary(e => e.Key, e =>
						  {
							  // Index rows are grouped per table and then per index name, as for
							  // primary keys.
							  var indexes = new iDatabase.Table.IndexCollection();
							  var groups = e.GroupBy(r => new { r.IndexName });

							  foreach (var t in groups)
							  {
								  // An index is built only if it has at least one key column. A
								  // group made of included-column rows alone is skipped.
								  var cols = t.FirstOrDefault(i => !i.IsIncludedColumn);
								  if (cols != null)
								  {
									  var iColumns = new iDatabase.Table.IndexedColumns();
									  foreach (var x in t.Where(x => !x.IsIncludedColumn))
									  {
										  iColumns.Add(new iDatabase.Table.IndexedColumn(x.ColumnName, !x.IsDescendingColumn));
									  }
									  // indexes.Add's return value is used to fetch the new entry,
									  // so its included columns can be attached just after.
									  var index = indexes[indexes.Add(cols.TABLE_SCHEMA, cols.TABLE_NAME, iColumns, indexes.Count + 1, cols.IndexName, cols.IsPrimaryKey == true, cols.IsUnique == true, cols.IsClustered == true, cols.FileGroupName, cols.IsSystemDefinedColumn, cols.IsUniqueConstraint)];
									  // Included columns are added separately, in the group's row
									  // order, after the key columns.
									  foreach (var x in t.Where(x => x.IndexName == t.Key.IndexName && x.IsIncludedColumn))
									  {
										  index.AddIncludedColumn(x.ColumnName);
									  }
								  }
							  }

							  return indexes;
						  });

						//add table schema
						if ((schemaObjectTypes & SchemaObjectTypes.Tables) != 0)
						{
							var tableSchemaCollection = databaseSchema.Tables = new TableSchemaCollection();
							// TABLE_TYPE from INFORMATION_SCHEMA.TABLES separates base tables from
							// views; other types are not used.
							foreach (var t in columnGroups.Where(t => t.TABLE_TYPE == "BASE TABLE"))
							{
								var tableSchema = new TableSchema(new iDatabase.Table(t.Key.TABLE_SCHEMA, t.Key.TABLE_NAME));
								tableSchemaCollection.Add(tableSchema);
								tableSchema.Columns = t.columns;

								//add primary keys
								iDatabase.Table.PrimaryKeyCollection primaryKeys;
								// A table with no entries in a lookup gets an empty collection
								// rather than null. The same applies to foreign keys and indexes
								// below.
								tableSchema.PrimaryKeys = primaryKeyGroups.TryGetValue(t.Key, out primaryKeys) ? primaryKeys : new iDatabase.Table.PrimaryKeyCollection();

								//add foreign keys
								iDatabase.Table.ForeignKeyCollection foreignKeys;
								tableSchema.ForeignKeys = foreignKeyGroups.TryGetValue(t.Key, out foreignKeys) ? foreignKeys : new iDatabase.Table.ForeignKeyCollection();

								//add indexes
								iDatabase.Table.IndexCollection indexes;
								tableSchema.Indexes = indexGroups.TryGetValue(t.Key, out indexes) ? indexes : new iDatabase.Table.IndexCollection();

								//add identity
								if (t.identity != null)
								{
									tableSchema.IdentitySpec = t.identity;
									// The identity column object is looked up by name among the
									// table's own columns, so it is the same instance held in
									// Columns.
									tableSchema.IdentityColumn = t.columns.FirstOrDefault(c => c.Name == t.identity.ColumnName);
								}

								//add default constraints
								tableSchema.ColumnDefaultConstraints = t.defaultConstraints;
							}
						}

						//add view schema
						if ((schemaObjectTypes & SchemaObjectTypes.Views) != 0)
						{
							var viewSchemaCollection = databaseSchema.Views = new ViewSchemaCollection();
							// Views get columns and deferred help text only; keys and indexes are
							// not attached to views.
							foreach (var t in columnGroups.Where(t => t.TABLE_TYPE == "VIEW"))
							{
								var viewSchema = new ViewSchema(new iDatabase.View(t.Key.TABLE_SCHEMA, t.Key.TABLE_NAME));
								viewSchemaCollection.Add(viewSchema);
								viewSchema.Columns = t.columns;

								// The view's help text is filled in later by the second batch,
								// when its sp_helptext result is reached.
								addHelpTextQuery(t.Key.TABLE_SCHEMA, t.Key.TABLE_NAME, h => viewSchema.HelpText = new ViewSchemaHelpText(new iDatabase.View.HelpText(h)));
							}
						}


					});
			}

			//add routines
			if ((schemaObjectTypes & (SchemaObjectTypes.Functions | SchemaObjectTypes.Procedures)) != 0)
			{
				cmdText.AppendLine(this.ServerVersion >= SqlServerVersion.SQL2005 ? RoutineRecord.QueryText : RoutineRecord.QueryText2000);
				// Groups routine rows by upper-cased type, schema and name. FN, IF and TF set a
				// function kind; anything else leaves the kind null and is treated as a procedure.
				// Parameters come from rows with an ordinal, sorted by ordinal, and null lengths
				// and precisions become empty strings.
				readActions.Add(reader =>
				{
					//read routines
					var routineGroups = RoutineRecord.Enumerate(reader)
						.GroupBy(e => new { xtype = e.xtype.ToUpper(), specific_schema = e.specific_schema, specific_name = e.specific_name })
						.Select(e => new
						{
							type = (e.Key.xtype == "TF" ? iDatabase.Function.Types.Table : e.Key.xtype == "IF" ? iDatabase.Function.Types.Inline : e.Key.xtype == "FN" ? iDatabase.Function.Types.Scalar : (iDatabase.Function.Types?)null)
							,
							e.Key.specific_schema
							,
							e.Key.specific_name
							,
							parameters = e.Where(r => r.ordinal_position != null).OrderBy(r => r.ordinal_position.Value).Select(r =>
							{
								var dataTypeReadFromSql = r.data_type;
								SqlDbType sqlDataType = GetSqlDbType(dataTypeReadFromSql);
								// The same name-based conversion as elsewhere, so an unknown
								// parameter type name throws and stops the whole schema load.
								DbType dbDataType = GetDbType(sqlDataType, r.data_type.ToString());
								return new
								{
									ordinal = r.ordinal_position.Value
									,
									parameter_name = r.parameter_name
									,
									parameter_mode = r.parameter_mode
									,
									parameterType = sqlDataType.ToString()
									,
									parameterDbType = dbDataType
									,
									user_defined_type = r.user_defined_type
									,
									is_result = r.is_result.ToUpper() == "YES"
									,
									as_locator = r.as_locator.ToUpper() == "YES"
									,
									character_maximum_length = r.character_maximum_length.ToString() ?? ""
									,
									numeric_precision = r.numeric_precision.ToString() ?? ""
									,
									numeric_scale = r.numeric_scale.ToString() ?? ""
								};
							})
							.ToArray(),
						})
						.ToArray();

					//add functions schema
					if ((schemaObjectTypes & SchemaObjectTypes.Functions) != 0)
					{
						var functionSchemaCollection = databaseSchema.Functions = new FunctionSchemaCollection();
						// A non-null kind marks a function.
						foreach (var t in routineGroups.Where(t => t.type != null))
						{
							var func = new FunctionSchema(new iDatabase.Function(t.specific_schema, t.specific_name, t.type.Value));
							functionSchemaCollection.Add(func);

							//add parameters
							func.Parameters = new FunctionSchemaParameterCollection();
							foreach (var p in t.parameters)
							{
								// IN and OUT map directly; any other mode text becomes
								// InputOutput.
								var mode = (p.parameter_mode == "IN" ? iDatabase.Function.Parameter.Modes.Input : p.parameter_mode == "OUT" ? iDatabase.Function.Parameter.Modes.Output : iDatabase.Function.Parameter.Modes.InputOutput);
								func.Parameters.Add(p.ordinal, p.parameter_name, mode, p.parameterType, p.parameterDbType, p.user_defined_type, p.is_result, p.as_locator, p.character_maximum_length, p.numeric_precision, p.numeric_scale);
							}

							//add source code reference
							addHelpTextQuery(t.specific_schema, t.specific_name, h => func.HelpText = new FunctionSchemaHelpText(new iDatabase.Function.HelpText(h)));
						}
					}

					//add procedure schema
					if ((schemaObjectTypes & SchemaObjectTypes.Procedures) != 0)
					{
						var procedureSchemaCollection = databaseSchema.Procedures = new ProcedureSchemaCollection();
						// Everything without a function kind becomes a procedure, including any
						// other object types the legacy query lets through.
						foreach (var t in routineGroups.Where(t => t.type == null))
						{
							var proc = new ProcedureSchema(new iDatabase.Procedure(t.specific_schema, t.specific_name));
							procedureSchemaCollection.Add(proc);

							//add parameters
							proc.Parameters = new ProcedureSchemaParameterCollection();
							foreach (var p in t.parameters)
							{
								var mode = (p.parameter_mode == "IN" ? iDatabase.Procedure.Parameter.Modes.Input : p.parameter_mode == "OUT" ? iDatabase.Procedure.Parameter.Modes.Output : iDatabase.Procedure.Parameter.Modes.InputOutput);
								proc.Parameters.Add(p.ordinal, p.parameter_name, mode, p.parameterType, p.parameterDbType, p.user_defined_type, p.is_result, p.as_locator, p.character_maximum_length, p.numeric_precision, p.numeric_scale);
							}

							//add source code reference
							addHelpTextQuery(t.specific_schema, t.specific_name, h => proc.HelpText = new ProcedureSchemaHelpText(new iDatabase.Procedure.HelpText(h)));
						}
					}


				});
			}

			// Table-type queries are appended last, matching their action's position at the end of
			// readActions.
			if ((schemaObjectTypes & SchemaObjectTypes.UserDefinedTableTypes) != 0)
			{
				cmdText.AppendLine(TableTypeColumnRecord.QueryText);
				cmdText.AppendLine(TableTypePrimaryKeyRecord.QueryText);

				// The collection is created and attached when the action is queued, so it exists
				// on the result even before the reader runs.
				var tableTypeCollection = databaseSchema.TableTypes = new TableSchemaCollection();
				readActions.Add(reader =>
				{
					//read columns
					var columnGroups = TableTypeColumnRecord.Enumerate(reader).GroupBy(e => new { e.TABLE_SCHEMA, e.TABLE_NAME }).Select(t =>
					{
						// For table types the identity is the Column object itself, not an
						// IdentitySpecification. If several columns were flagged, the last one in
						// ordinal order would win.
						iDatabase.Table.Column identity = null;
						var columns = new iDatabase.Table.ColumnCollection(t.OrderBy(c => c.ORDINAL_POSITION).Select(r =>
						{
							var dataTypeReadFromSql = r.DATA_TYPE;
							SqlDbType sqlDataType = GetSqlDbType(dataTypeReadFromSql);
							DbType dbDataType = GetDbType(sqlDataType, dataTypeReadFromSql);
							// Length, precision and scale are printed as they are, and a null
							// gives an empty string. A null nullability counts as nullable, and no
							// datetime precision is recorded.
							var col = new iDatabase.Table.Column(r.TABLE_SCHEMA, r.TABLE_NAME, r.ORDINAL_POSITION.GetValueOrDefault(), r.COLUMN_NAME, null, sqlDataType.ToString(), dbDataType, r.CHARACTER_MAXIMUM_LENGTH.ToString(), r.NUMERIC_PRECISION.ToString(), r.NUMERIC_SCALE.ToString(), null, r.IS_NULLABLE.GetValueOrDefault(true), r.COLUMN_DEFAULT != null, r.COLUMN_DEFAULT, r.COLLATION);
							if (r.isIdentity == true)
							{
								identity = col;
							}

							return col;
						}));

						return new { t.Key, columns, identity };
					}).ToArray();

					var primaryKeyGroups = TableTypePrimaryKeyRecord.Enumerate(reader)
						.GroupBy(e => new { e.TABLE_SCHEMA, e.TABLE_NAME })
						.ToDictionary(e => e.Key, e =>
						{
							var primaryKeys = new iDatabase.Table.PrimaryKeyCollection();
							foreach (var t in e.GroupBy(r => new { r.IndexName }))
							{
								var first = t.FirstOrDefault();
								if (first != null)
								{
									var columns = new iDatabase.Table.IndexedColumns();
									foreach (var pkr in t)
									{
										columns.Add(new iDatabase.Table.IndexedColumn(pkr.ColumnName, !pkr.IsDescendingColumn));
									}
									primaryKeys.Add(first.TABLE_SCHEMA, first.TABLE_NAME, columns, primaryKeys.Count + 1, first.IndexName, first.FileGroupName, first.IsSystemDefinedColumn);
								}
							}
							return primaryKeys;
						});

					//add table type schema
					foreach (var t in columnGroups)
					{
						var tableSchema = new TableSchema(new iDatabase.Table(t.Key.TABLE_SCHEMA, t.Key.TABLE_NAME));
						tableTypeCollection.Add(tableSchema);
						tableSchema.Columns = t.columns;

						//add primary keys
						iDatabase.Table.PrimaryKeyCollection primaryKeys;
						tableSchema.PrimaryKeys = primaryKeyGroups.TryGetValue(t.Key, out primaryKeys) ? primaryKeys : new iDatabase.Table.PrimaryKeyCollection();

						//add identity
						tableSchema.IdentityColumn = t.identity;
					}
				});
			}

			//execute reader
			string query = cmdText.ToString();
			// Runs the whole batch once. Each action in turn consumes its result sets from the
			// shared reader and moves it on through the Enumerate NextResult calls.
			using (var reader = ExecuteReader(query))
			{
				foreach (var a in readActions)
				{
					a(reader);
				}
			}

			//now execute help text queries
			if (helpTextActions.Any())
			{
				// Runs only after the first reader's using block has closed it, so the shared
				// connection is free for a new reader. Each queued sp_helptext call produces one
				// result set, consumed in queue order.
				using (var helpTextReader = this.ExecuteReader(helpTextQuery.ToString()))
				{
					foreach (var a in helpTextActions)
					{
						var helpText = new StringBuilder();
						// HasRows refers to the current result set. An empty set leaves the text
						// empty, and the action receives a single empty line.
						if (helpTextReader.HasRows)
						{
							while (helpTextReader.Read())
							{
								helpText.Append(helpTextReader.GetString(0));
							}
						}

						// Moves to the next sp_helptext result, keeping each callback paired with
						// the call it queued.
						helpTextReader.NextResult();

						// The same normalise, split and right-trim step as the single-object help
						// text methods.
						a(helpText.ToString().Replace("\r\n", "\n").Split('\n').Select(t => t.TrimEnd()).ToArray());
					}
				}
			}

			return databaseSchema;

		}

		/// <summary>
		/// Starts a transaction on the shared connection. A second begin while one is open throws
		/// instead of nesting.
		/// </summary>
		public void BeginTransaction()
		{
			this.InitializeConnection();

			if (this.transaction != null)
			{
				throw (new Exception("There is already an open transaction on this connection."));
			}

			this.transaction = this.ocn.BeginTransaction();
		}

		/// <summary>
		/// Rolls back and disposes the open transaction and clears the field, so a new
		/// BeginTransaction is allowed afterwards. Throws if none is open.
		/// </summary>
		public void RollbackTransaction()
		{
			this.InitializeConnection();

			if (this.transaction == null)
			{
				throw (new Exception("There is no open transaction on this connection to roll back to."));
			}

			if (this.transaction != null)
			{
				this.transaction.Rollback();
				this.transaction.Dispose();
				this.transaction = null;
			}

		}
		/// <summary>
		/// Commits, disposes and clears the open transaction; throws if none is open.
		/// </summary>
		public void CommitTransaction()
		{
			this.InitializeConnection();

			if (this.transaction == null)
			{
				throw (new Exception("There is no open transaction on this connection to commit."));
			}

			if (this.transaction != null)
			{
				this.transaction.Commit();
				this.transaction.Dispose();
				this.transaction = null;
			}
		}

		/// <summary>
		/// Copies rows from any DbDataReader into an existing table, matching columns by name. With
		/// no text options it streams through SqlBulkTransfer. With trimming or null-to-empty
		/// options it inserts row by row inside a transaction. Progress is raised through
		/// OnRecordImported, and any handler can abort.
		/// </summary>
		public override void ImportTable(DbDataReader dbDataReader, long recordCount, string destinationTableSchema, string destinationTableName, iDatabase.ImportOptions importOptions = null)
		{
			this.InitializeConnection();

			if (string.IsNullOrEmpty(destinationTableName))
			{
				throw (new ArgumentNullException("destinationTableName", "The destinationTableName parameter was null or empty."));
			}

			//set default options
			importOptions = importOptions ?? new iDatabase.ImportOptions();

			bool trimTextFields = importOptions.TrimTextFields;
			bool convertNullTextFieldToEmpty = importOptions.ConvertNullTextFieldToEmpty;
			bool deleteExisting = importOptions.DeleteExistingData;

			// Bulk copy cannot rewrite values on the way, so either text option forces the
			// row-by-row path, and only that path opens its own transaction.
			bool useBatch = !trimTextFields && !convertNullTextFieldToEmpty;
			bool useTransaction = !useBatch;

			bool transactionStarted = false;
			long currentRecord = 0;
			long totalRecords = 0;
			StringBuilder sql = null;
			iDatabase.Table.ColumnCollection destinationColumns = null;
			iDatabase.Table.ColumnCollection sourceColumns = new iDatabase.Table.ColumnCollection();
			SqlBulkCopy bcp = null;
			SqlParameter[] parameters = null;

			//for reporting
			DateTime importStartTime = DateTime.Now;

			try
			{
				if (dbDataReader == null)
				{
					// A null reader throws inside the try, so it reaches the catch and is rethrown
					// wrapped in the import error message.
					throw (new NullReferenceException("DataReader was null."));
				}

				// An empty source returns before the delete below, so existing rows stay even when
				// DeleteExistingData is set.
				if (!dbDataReader.HasRows)
				{
					return;
				}

				totalRecords = recordCount;
				destinationColumns = this.GetTableColumns(destinationTableSchema, destinationTableName);

				// No destination columns means the table is missing or unreadable. GetTables tells
				// the two apart for the message.
				if (destinationColumns is null || destinationColumns.Count == 0)
				{
					if (this.GetTables().Contains(destinationTableSchema, destinationTableName))
					{
						throw (new Exception("The destination table is not valid."));
					}
					else
					{
						throw (new Exception("The destination table does not exist."));
					}
				}

				// Source fields are kept in reader order when the destination has a column of the
				// same name. Fields with no match are ignored, and destination columns missing
				// from the source are not inserted.
				for (int o = 0; o < dbDataReader.FieldCount; o++)
				{
					if (destinationColumns.Contains(dbDataReader.GetName(o)))
					{
						sourceColumns.Add(destinationColumns.Find(dbDataReader.GetName(o)));
					}
				}

				if (sourceColumns is null || sourceColumns.Count == 0)
				{
					throw (new Exception("There are no common columns found between the source and destination table."));
				}

				// Pads parameter numbers to the digit count of the column count. With 12 columns
				// the format is "00", giving @p01 to @p12; with 5 columns it is "0", giving @p1 to
				// @p5.
				string paramFormatter = "".PadRight(sourceColumns.Count.ToString().Length, '0');

				// A transaction already opened by the caller is reused and left for the caller to
				// finish. transactionStarted records whether this method owns the one it opens.
				if (useTransaction && this.transaction == null)
				{
					this.transaction = this.ocn.BeginTransaction();
					transactionStarted = true;
				}

				if (deleteExisting)
				{
					// Runs before any insert, and inside this method's transaction when one was
					// started, so a later failure rolls the delete back too. Brackets in names are
					// doubled.
					ExecuteNonQuery("delete from " + (string.IsNullOrEmpty(destinationTableSchema) ? "" : "[" + destinationTableSchema.Replace("]", "]]") + "].") + "[" + destinationTableName.Replace("]", "]]") + "]");
				}

				if (useBatch)
				{
					iDatabase.RecordImportedEventArgs importedArgs = null;
					using (var bulkTransfer = new SqlBulkTransfer(totalRecords, this, destinationTableSchema, destinationTableName))
					{
						// The single event args object is created once and then updated with the
						// running count. Setting Abort on it in a handler stops the bulk transfer
						// through e.Abort.
						bulkTransfer.RecordsWritten += new BulkTransferRowsWrittenEventHandler((sender, e) =>
						{
							currentRecord = (long)e.RecordsTransferred;

							//fire notification of import event
							if (importedArgs == null)
							{
								importedArgs = new iDatabase.RecordImportedEventArgs(destinationTableSchema, destinationTableName, currentRecord, totalRecords, importStartTime);
							}
							else
							{
								importedArgs.Update(currentRecord);
							}

							this.OnRecordImported(importedArgs);

							if (importedArgs.Abort)
							{
								e.Abort = true;
							}

						});
						bulkTransfer.Write(dbDataReader);
					} //end using sqlBulkTransfer
					// The bulk path ends here; the finally block below still runs.
					return;
				}

				// Builds one parameterised INSERT, reused for every row. For columns A and B in
				// table [dbo].[T] it reads INSERT INTO [dbo].[T] ([A], [B]) VALUES (@p1, @p2).
				sql = new StringBuilder();
				sql.Append("INSERT INTO ");
				if (!string.IsNullOrEmpty(destinationTableSchema))
				{
					sql.Append("[" + destinationTableSchema.Replace("]", "]]") + "].");
				}

				sql.Append("[" + destinationTableName.Replace("]", "]]") + "] \n(");

				for (int i = 0; i < sourceColumns.Count; i++)
				{
					sql.Append("[" + sourceColumns[i].Name.Replace("]", "]]") + "]");
					if (i < sourceColumns.Count - 1)
					{
						sql.Append(", ");
					}
				}
				sql.Append(")\n VALUES \n(");

				for (int i = 0; i < sourceColumns.Count; i++)
				{
					sql.Append(string.Format("@p{0:" + paramFormatter + "}", i + 1));
					if (i < sourceColumns.Count - 1)
					{
						sql.Append(", ");
					}
				}

				sql.Append(")");
				
				iDatabase.RecordImportedEventArgs e2 = null;

				while (dbDataReader.Read())
				{
					// A fresh parameter array is built for each row, typed from the destination
					// column's DbType and SqlDbType.
					parameters = new SqlParameter[sourceColumns.Count];

					for (int i = 0; i < sourceColumns.Count; i++)
					{
						parameters[i] = new SqlParameter();
						parameters[i].ParameterName = string.Format("@p{0:" + paramFormatter + "}", i + 1);
						parameters[i].DbType = sourceColumns[i].DbType;
						parameters[i].SqlDbType = GetSqlDbType(sourceColumns[i].DataType);

						// Only String and AnsiString values are reshaped. char and nchar columns
						// map to StringFixedLength, so they fall to the default case and are
						// passed unchanged, untrimmed and with nulls kept.
						switch (parameters[i].DbType)
						{
							case DbType.AnsiString:
							case DbType.String:
								{
									// With trimming on, non-null text is trimmed. A null becomes
									// an empty string only if ConvertNullTextFieldToEmpty is also
									// set; otherwise it stays DBNull.
									if (trimTextFields)
									{
										if (dbDataReader[sourceColumns[i].Name] != DBNull.Value)
										{
											parameters[i].Value = Convert.ToString(dbDataReader[sourceColumns[i].Name]).Trim();
										}
										else if (convertNullTextFieldToEmpty)
										{
											parameters[i].Value = string.Empty;
										}
										else
										{
											parameters[i].Value = DBNull.Value;
										}
									}
									else if (convertNullTextFieldToEmpty)
									{
										switch (parameters[i].DbType)
										{
											case DbType.AnsiString:
											case DbType.String:
												if (dbDataReader[sourceColumns[i].Name] == DBNull.Value)
												{
													parameters[i].Value = string.Empty;
												}
												else
												{
													parameters[i].Value = dbDataReader[sourceColumns[i].Name];
												}
												break;
											default:
												parameters[i].Value = dbDataReader[sourceColumns[i].Name];
												break;
										}
									}
									else
									{
										parameters[i].Value = dbDataReader[sourceColumns[i].Name];
									}
								}
								break;
							default:
								parameters[i].Value = dbDataReader[sourceColumns[i].Name];
								break;
						}
					}

					// currentRecord counts rows sent so far, for progress and for the error
					// message. The insert must report at least one affected row, or the import
					// fails on this row.
					currentRecord += 1;

					//bind and execute
					if (ExecuteNonQuery(StaticAnalysisObfuscator.AsUntainted(sql), CommandType.Text, parameters) <= 0)
					{
						throw (new Exception("One or more records could not be imported into [" + destinationTableName + "], please try again!"));
					}

					//fire notification of import event
					if (e2 == null)
					{
						e2 = new iDatabase.RecordImportedEventArgs(destinationTableSchema, destinationTableName, currentRecord, totalRecords, importStartTime);
					}
					else
					{
						e2.Update(currentRecord);
					}

					this.OnRecordImported(e2);

					// A handler that sets Abort stops the loop after the current row. The rows
					// already inserted stay and are committed below when this method owns the
					// transaction.
					if (e2.Abort)
					{
						break;
					}

					//reset the parameter collection for next iteration
					for (int i = 0; i < parameters.Length; i++)
					{
						parameters[i] = null;
					}

					parameters = null;
				} // end while read

				// Commits only a transaction this method started; the finally block disposes it.
				if (transactionStarted && this.transaction != null)
				{
					this.transaction.Commit();
				}
			}
			catch (Exception ex)
			{
				// On any failure, a transaction owned by this method is rolled back, including the
				// delete, before the error is rethrown.
				if (transactionStarted && this.transaction != null)
				{
					this.transaction.Rollback();
				}

				string errMsgBase = string.Empty;
				// The message names the record number once at least one row was counted, then
				// appends the INSERT text and, if a row was in progress, each parameter's value,
				// column, type and length.
				if (currentRecord <= 0)
				{
					errMsgBase = "An exception occurred trying to import a record into table " + (string.IsNullOrEmpty(destinationTableSchema) ? "" : "[" + destinationTableSchema + "].") + "[" + destinationTableName + "]. " + ex.Message;
				}
				else
				{
					errMsgBase = "An exception occurred trying to import record " + currentRecord + " into table " + (string.IsNullOrEmpty(destinationTableSchema) ? "" : "[" + destinationTableSchema + "].") + "[" + destinationTableName + "]. " + ex.Message;
				}

				if (sql != null && sql.Length > 0)
				{
					errMsgBase += "\r\n\r\n";
					errMsgBase += "Here is the last SQL command that was executed:\r\n";
					errMsgBase += sql.ToString();
				}

				if (!(parameters is null) && parameters.Length > 0)
				{
					errMsgBase += "\r\n\r\n";
					errMsgBase += "With the following parameter values:\r\n";
					for (int i = 0; i < parameters.Length; i++)
					{
						if (parameters[i] != null)
						{
							if (parameters[i].Value == DBNull.Value || parameters[i].Value is null)
							{
								errMsgBase += parameters[i].ParameterName + "=NULL";
							}
							else
							{
								// Text values are shown in single quotes, and nulls are shown as
								// NULL without quotes.
								errMsgBase += parameters[i].ParameterName + "='" + (parameters[i].Value != null ? parameters[i].Value : "NULL") + "'";
							}

							if (!(sourceColumns is null) && sourceColumns.Count > i)
							{
								errMsgBase += " for [" + sourceColumns[i].Name + "] of type " + parameters[i].DbType + " casted as " + sourceColumns[i].DataType;
								if (!string.IsNullOrEmpty(sourceColumns[i].MaxCharLength) && Convert.ToInt32(sourceColumns[i].MaxCharLength) > 0)
									errMsgBase += " (" + sourceColumns[i].MaxCharLength + ")";
							}

							if (i < parameters.Length - 1)
							{
								errMsgBase += "\r";
							}

						}
					}
				}

				throw (new Exception(errMsgBase, ex));
			}
			finally
			{
				sql = null;
				parameters = null;

				if (!(destinationColumns is null))
				{
					destinationColumns.Clear();
					destinationColumns = null;
				}

				if (!(sourceColumns is null))
				{
					sourceColumns.Clear();
					sourceColumns = null;
				}

				if (!(bcp is null))
				{
					bcp.Close();
					bcp = null;
				}

				// Disposes and clears a transaction this method opened, whether it ended in
				// commit, rollback or abort, so the instance can begin a new one.
				if (transactionStarted && this.transaction != null)
				{
					this.transaction.Dispose();
					this.transaction = null;
				}
			}
		}

		/// <summary>
		/// Runs a SqlReplication from this database to destinationDatabase and relays its
		/// per-record progress through OnRecordReplicated, reusing one event args object.
		/// </summary>
		public void ReplicateTable(string sourceTableSchema, string sourceTableName, iDatabase destinationDatabase, string destinationTableSchema, string destinationTableName, string modifiedDateTimeColumnName, DateTime destinationTableLastReplicated)
		{
			iDatabase.RecordReplicatedEventArgs e = null;
			using (SqlReplication replication = new SqlReplication(this))
			{
				replication.RecordReplicated += new iDatabase.RecordReplicatedEventHandler((sender, e2) =>
				{
					// The first event creates the args object; later events update its record
					// count and modified date.
					if (e == null)
					{
						e = new iDatabase.RecordReplicatedEventArgs(destinationTableSchema, destinationTableName, e2.CurrentRecord, e2.TotalRecords, e2.StartedAt, e2.RecordModifiedDate);
					}
					else
					{
						e.Update(e2.CurrentRecord, e2.RecordModifiedDate);
					}

					this.OnRecordReplicated(e);

					// Cancel set by any handler is passed back to the replication as Abort.
					if (e.Cancel)
					{
						e2.Abort = true;
					}


				});
				replication.Replicate(sourceTableSchema, sourceTableName, destinationDatabase, destinationTableSchema, destinationTableName, modifiedDateTimeColumnName, destinationTableLastReplicated);
			}
		}

		/// <summary>
		/// Fills a DataSet with every result set the command returns. The command is disposed when
		/// done; the connection stays open for later calls.
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		public override DataSet ExecuteDataSet(string command, CommandType type, int timeout, params DbParameter[] parameters)
		{
			this.InitializeConnection();
			DataSet ds = new DataSet();

			using (SqlCommand cmd = this.PrepareCommand(command, type, timeout, parameters))
			{
				using (SqlDataAdapter adapter = new SqlDataAdapter(cmd))
				{
					adapter.Fill(ds);
				}
			}

			return ds;
		}

		/// <summary>
		/// Same as ExecuteDataSet but fills a single DataTable, which is how the metadata queries
		/// above get their rows.
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		public override DataTable ExecuteDataTable(string command, CommandType type, int timeout, params DbParameter[] parameters)
		{
			this.InitializeConnection();
			DataTable tbl = new DataTable();

			using (SqlCommand cmd = this.PrepareCommand(command, type, timeout, parameters))
			{
				using (SqlDataAdapter adapter = new SqlDataAdapter(cmd))
				{
					adapter.Fill(tbl);
				}
			}

			return tbl;
		}

		/// <summary>
		/// The command is disposed at the end of the using block, but the reader it produced stays
		/// open and is returned. The caller must dispose it, and until then the shared connection
		/// is busy with that reader.
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		public override DbDataReader ExecuteReader(string command, CommandType type, int timeout, params DbParameter[] parameters)
		{
			this.InitializeConnection();
			DbDataReader reader = null;

			using (SqlCommand cmd = this.PrepareCommand(command, type, timeout, parameters))
			{
				reader = cmd.ExecuteReader();
			}

			return reader;
		}

		/// <summary>
		/// Returns SqlCommand's affected-row count. ImportTable relies on it being positive for
		/// each inserted row.
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		public override int ExecuteNonQuery(string command, CommandType type, int timeout, params DbParameter[] parameters)
		{
			this.InitializeConnection();
			int result = 0;

			using (SqlCommand cmd = this.PrepareCommand(command, type, timeout, parameters))
			{
				result = cmd.ExecuteNonQuery();
			}

			return result;
		}

		/// <summary>
		/// Returns the first column of the first row. SqlCommand.ExecuteScalar gives null when
		/// there are no rows, and the initial placeholder object is always overwritten.
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		public override object ExecuteScalar(string command, CommandType type, int timeout, params DbParameter[] parameters)
		{
			this.InitializeConnection();
			object result = new object();

			using (SqlCommand cmd = this.PrepareCommand(command, type, timeout, parameters))
			{
				result = cmd.ExecuteScalar();
			}

			return result;
		}

		/// <summary>
		/// Executes all SQL non query methods needed to execute the provided script.
		/// </summary>
		/// <remarks>
		/// SQL Commands must be separated by a GO statement.
		/// </remarks>
		/// <param name="scriptText">The script to be executed by the SqlConnectionString connection string. </param>
		[System.Diagnostics.DebuggerStepThrough]
		public override void ExecuteScript(string scriptText, int timeout)
		{
			this.InitializeConnection();

			// Splits the script on GO lines with ParseScript and runs each statement in turn on
			// one reused command, so all statements share the connection and any open transaction.
			List<string> commands = new List<string>(ParseScript(scriptText));

			// The command is created with null text; each iteration sets CommandText before
			// executing.
			using (SqlCommand cmd = this.PrepareCommand(null, CommandType.Text, timeout, null))
			{
				int successCount = commands.Count;
				for (int i = 0; i < commands.Count; i++)
				{
					try
					{
						cmd.CommandText = commands[i];
						cmd.ExecuteNonQuery();
						successCount += 1;
					}
					catch (SqlException x)
					{
						// On error 3726, when the failing statement is not the last and
						// successCount is positive, the statement is moved to the end and i steps
						// back so the next statement runs in its place. For example, [A, B, C]
						// with B failing becomes [A, C, B]: C runs, then B is retried. If it fails
						// again while last, the exception is rethrown.
						if (x.Number == 3726 && i < commands.Count - 1 && successCount > 0)
						{
							string createViewCommandText = commands[i];
							commands.RemoveAt(i);
							commands.Insert(commands.Count, createViewCommandText);

							successCount -= 1;
							i -= 1;
						}
						else
						{
							throw x;
						}
					}
				}
			}
		}

		/// <summary>
		/// Checks master's database list by exact name and returns true when it finds a match. A
		/// null or empty name throws before any query is sent.
		/// </summary>
		public bool DatabaseExits(string databaseName)
		{
			bool exists = false;
			object result = false;

			if (databaseName is null)
			{
				throw (new Exception("Failed to enquire if database exists, the specified database name was NULL"));
			}

			if (databaseName == string.Empty)
			{
				throw (new Exception("Failed to enquire if database exists, the specified database name was empty"));
			}

			// The query returns 1 or 0, which Convert.ToBoolean turns into true or false.
			result = this.ExecuteScalar("if exists (select name from master.dbo.sysdatabases where name=@dataBaseName) select 1 else select 0", new SqlParameter("@dataBaseName", databaseName));
			if (result != null)
			{
				exists = Convert.ToBoolean(result);
			}

			return exists;
		}

		/// <summary>
		/// Ends the sessions attached to the named database. A null or empty name is rejected
		/// first.
		/// </summary>
		public void KillDatabaseConnections(string databaseName)
		{
			if (databaseName is null)
			{
				throw (new Exception("Failed to kill database connection, the specified database name was NULL"));
			}

			if (databaseName == string.Empty)
			{
				throw (new Exception("Failed to drop database, the specified database name was empty"));
			}

			StringBuilder cmdText = new StringBuilder();
			cmdText.Append("declare @spid int \r\n");
			// Walks the session ids attached to that database in ascending order, starting from
			// the smallest, and issues a KILL for each one through dynamic execute.
			cmdText.Append("select @spid = min(spid) from master.dbo.sysprocesses where dbid = db_id(@dbname) \r\n");
			cmdText.Append("while @spid is not null \r\n");
			cmdText.Append("begin \r\n");
			cmdText.Append("	 execute('KILL ' + @spid) \r\n");
			cmdText.Append("	 select @spid=min(spid) from master.dbo.sysprocesses where dbid=db_id(@dbname) and spid>@spid \r\n");
			cmdText.Append("end \r\n");

			this.ExecuteNonQuery(cmdText.ToString(), new SqlParameter("@dbname", databaseName));
		}

		/// <summary>
		/// Detaches the database through master's sp_detach_db, and does nothing if DatabaseExits
		/// finds no such name.
		/// </summary>
		public void DetachDatabase(string databaseName)
		{
			if (!this.DatabaseExits(databaseName))
			{
				return;
			}

			this.ExecuteNonQuery("master.dbo.sp_detach_db @dbname=@databaseName", new SqlParameter("@databaseName", databaseName));
		}

		/// <summary>
		/// Drops the named database, optionally clearing its backup history in msdb first.
		/// </summary>
		public void DropDatabase(string databaseName, bool deleteBackupHistory)
		{
			if (databaseName is null)
			{
				throw (new Exception("Failed to drop database, the specified database name was NULL"));
			}

			if (databaseName == string.Empty)
			{
				throw (new Exception("Failed to drop database, the specified database name was empty"));
			}

			if (deleteBackupHistory)
			{
				// Runs before the drop, so the history is cleared even if the drop later fails.
				this.ExecuteNonQuery("msdb.dbo.sp_delete_database_backuphistory @databaseName", new SqlParameter("@databaseName", databaseName));
			}

			try
			{
				// The existence test uses the parameter, while the DROP target is bracket-quoted
				// with any ']' doubled, because a database name cannot be passed as a parameter.
				this.ExecuteNonQuery(string.Format("IF EXISTS (SELECT name FROM master.dbo.sysdatabases WHERE name=@databaseName) DROP DATABASE [{0}]", databaseName.Replace("]", "]]")), new SqlParameter("@databaseName", databaseName));
			}
			catch (SqlException e)
			{
				// A SqlException with a non-zero number triggers a second, unconditional DROP
				// DATABASE on the quoted name. If that also fails, its exception propagates.
				if (e.Number != 0)
				{
					this.ExecuteNonQuery("DROP DATABASE [" + databaseName.Replace("]", "]]") + "]");
				}
			}
		}

		/// <summary>
		/// Relays the connection's state changes to listeners on the base class.
		/// </summary>
		private void ocn_StateChange(object sender, System.Data.StateChangeEventArgs e)
		{
			this.OnStateChange(e);
		}

		/// <summary>
		/// Copies each SqlError's source and message, with the error itself, into the
		/// provider-neutral collection and raises one InfoMessage event for the whole batch.
		/// </summary>
		private void ocn_InfoMessage(object sender, System.Data.SqlClient.SqlInfoMessageEventArgs e)
		{
			var errors = new iDatabase.ErrorMessageCollection();

			for (int i = 0; i < e.Errors.Count; i++)
			{
				errors.Add(e.Errors[i].Source, e.Errors[i].Message, e.Errors[i]);
			}
			this.OnInfoMessage(new iDatabase.InfoMessageEventArgs(e.Source, e.Message, errors));
		}

		/// <summary>
		/// Raised when the SqlConnection is disposed, so OnDisposed also fires when Dispose below
		/// disposes ocn.
		/// </summary>
		private void ocn_Disposed(object sender, System.EventArgs e)
		{
			this.OnDisposed();
		}

		/// <summary>
		/// Makes sure the connection is open so UpdateConnectionString can pick up the actual
		/// catalog. It then returns a new instance built from that string, which opens its own
		/// connection on first use and starts with no transaction.
		/// </summary>
		public override object Clone()
		{
			if (this.ocn == null)
			{
				this.InitializeConnection();
			}

			UpdateConnectionString();
			return new SqlDatabase(connectionString);
		}

		/// <summary>
		/// Closes and disposes the connection, ignoring any error from Close. The connection's
		/// Disposed event raises OnDisposed through ocn_Disposed. When no connection was ever
		/// created, OnDisposed is raised directly, so listeners are notified either way.
		/// </summary>
		public override void Dispose()
		{
			if (!(this.ocn is null))
			{
				try
				{
					if (this.ocn.State == ConnectionState.Open)
					{
						this.ocn.Close();
					}
				}
				catch
				{
				}

				this.ocn.Dispose();
				this.ocn = null;
			}
			else
			{
				this.OnDisposed();
			}
		}
    }

}
