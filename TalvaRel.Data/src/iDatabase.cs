/*
 * Defines the abstract contract that each database provider implements, plus the object model that
 * schema reads produce and that XmlSerializer stores. GetSchemaInfo builds a DatabaseSchema by
 * first calling the abstract list getters (GetTables, GetViews, GetFunctions, GetProcedures) and
 * then calling the per-object getters once for each item it finds. The model types share private
 * static helpers, so their equality, hashing, ordering and bracket quoting all ignore case and
 * treat a null name as empty. HelpText carries definition source as lines. GetComparableString and
 * ToAlterCommandText read that text to compare definitions or turn a CREATE into an ALTER.
 * Providers raise events only through the protected On* methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using TalvaRel.Data.Database.Schema;

namespace TalvaRel.Data
{
	/// <summary>
	/// Base of every database provider (SQL Server, SQLite, CSV, OLE DB). Providers override the
	/// connection, the schema reads and the Execute* members; the base forwards the short Execute*
	/// forms with CommandType.Text and CommandTimeout, raises the events and reads a whole schema
	/// for providers that do not override GetSchemaInfo.
	/// The nested model types carry public setters and parameterless constructors so that a
	/// DatabaseSchema serializes with XmlSerializer.
	/// </summary>
	public abstract class iDatabase : ICloneable, IDisposable
	{
		/// <summary>
		/// Set only by the second constructor; the parameterless one leaves it null. It is
		/// protected so that subclasses can read or set it directly.
		/// </summary>
		protected string connectionString;
		private int commandTimeout = 30;

		#region constructors
		protected iDatabase()
		{
		}

		protected iDatabase(string connectionString)
		{
			this.connectionString = connectionString;
		}
		#endregion

		#region properties
		/// <summary>
		/// Timeout in seconds used by the Execute* forms that take none; 30 as in ADO.NET.
		/// </summary>
		public int CommandTimeout
		{
			get { return this.commandTimeout; }
			// Stored without a range check. The short Execute* overloads read it on every call, so
			// a change applies to every later call that takes no timeout.
			set { this.commandTimeout = value; }
		}

		public abstract DbConnection Connection { get; }
		#endregion

		#region schema
		public abstract Database GetDatabaseInfo();
		public abstract SchemaCollection GetSchemas();
		public abstract Schema GetSchema(string schemaName);
		public abstract Schema.HelpText GetSchemaHelpText(string schemaName);
		public abstract TableCollection GetTables();
		public abstract ViewCollection GetViews();
		public abstract FunctionCollection GetFunctions();
		public abstract ProcedureCollection GetProcedures();
		public abstract Table.ColumnCollection GetTableColumns(string tableSchema, string tableName);
		public abstract Table.Column GetTableIdentityColumn(string tableSchema, string tableName);
		public abstract Table.PrimaryKeyCollection GetTablePrimaryKeys(string tableSchema, string tableName);
		public abstract Table.ForeignKeyCollection GetTableForeignKeys(string tableSchema, string tableName);
		public abstract Table.IndexCollection GetTableIndexes(string tableSchema, string tableName);
		public abstract Table.HelpText GetTableHelpText(string tableSchema, string tableName);
		public abstract Table.ColumnCollection GetViewColumns(string viewSchema, string viewName);
		public abstract View.HelpText GetViewHelpText(string viewSchema, string viewName);
		public abstract Function.ParameterCollection GetFunctionParameters(string functionSchema, string functionName);
		public abstract Function.HelpText GetFunctionHelpText(string functionSchema, string functionName);
		public abstract Procedure.ParameterCollection GetProcedureParameters(string procedureSchema, string procedureName);
		public abstract Procedure.HelpText GetProcedureHelpText(string procedureSchema, string procedureName);

		/// <summary>
		/// These overloads take the schema and name from the object and call the abstract string
		/// overload. A null argument throws NullReferenceException before the provider is reached.
		/// </summary>
		public Table.PrimaryKeyCollection GetTablePrimaryKeys(Table table)
		{
			return this.GetTablePrimaryKeys(table.Schema, table.Name);
		}

		public Table.HelpText GetTableHelpText(Table table)
		{
			return this.GetTableHelpText(table.Schema, table.Name);
		}

		public View.HelpText GetViewHelpText(View view)
		{
			return this.GetViewHelpText(view.Schema, view.Name);
		}

		public Function.HelpText GetFunctionHelpText(Function function)
		{
			return this.GetFunctionHelpText(function.Schema, function.Name);
		}

		public Procedure.HelpText GetProcedureHelpText(Procedure procedure)
		{
			return this.GetProcedureHelpText(procedure.Schema, procedure.Name);
		}

		/// <summary>
		/// Reads the requested parts of the schema through the Get* members, one object at a time.
		/// Collections that were not requested stay empty. Help text is kept only where the provider
		/// returns one.
		/// </summary>
		public virtual DatabaseSchema GetSchemaInfo(SchemaObjectTypes schemaObjectTypes = SchemaObjectTypes.All)
		{
			// The database record is read whatever flags are passed; only the collections depend
			// on schemaObjectTypes.
			DatabaseSchema databaseSchema = new DatabaseSchema();
			databaseSchema.Database = this.GetDatabaseInfo();

			//add schemas
			if ((schemaObjectTypes & SchemaObjectTypes.Schemas) != 0)
			{
				// A null from the provider becomes an empty collection. The table, view, function
				// and procedure loops below iterate the provider's list directly, so those getters
				// must not return null when their flag is set.
				databaseSchema.Schemas = this.GetSchemas() ?? new SchemaCollection();
			}

			//add tables
			if ((schemaObjectTypes & SchemaObjectTypes.Tables) != 0)
			{
				// Per-table detail is gathered by TableSchema.GetSchema, which receives this
				// provider so it can call back into the per-table getters.
				foreach (Table table in this.GetTables())
				{
					databaseSchema.Tables.Add(TableSchema.GetSchema(this, table));
				}
			}

			//add views
			if ((schemaObjectTypes & SchemaObjectTypes.Views) != 0)
			{
				foreach (View view in this.GetViews())
				{
					ViewSchema viewSchema = new ViewSchema(view);
					// A null column list becomes empty, so Columns is never null for a view read
					// here.
					viewSchema.Columns = this.GetViewColumns(view.Schema, view.Name) ?? new Table.ColumnCollection();
					View.HelpText helpText = this.GetViewHelpText(view.Schema, view.Name);
					// Without help text, HelpText keeps whatever the ViewSchema constructor gave
					// it; it is not set to null here.
					if (helpText != null)
					{
						viewSchema.HelpText = new ViewSchemaHelpText(helpText);
					}
					databaseSchema.Views.Add(viewSchema);
				}
			}

			//add functions
			if ((schemaObjectTypes & SchemaObjectTypes.Functions) != 0)
			{
				foreach (Function function in this.GetFunctions())
				{
					FunctionSchema functionSchema = new FunctionSchema(function);
					// A fresh collection is created before the provider's parameters are copied
					// in, so a null result leaves an empty collection rather than null.
					functionSchema.Parameters = new FunctionSchemaParameterCollection();
					var parameters = this.GetFunctionParameters(function.Schema, function.Name);
					if (parameters != null)
					{
						functionSchema.Parameters.AddRange(parameters);
					}
					Function.HelpText helpText = this.GetFunctionHelpText(function.Schema, function.Name);
					if (helpText != null)
					{
						functionSchema.HelpText = new FunctionSchemaHelpText(helpText);
					}
					databaseSchema.Functions.Add(functionSchema);
				}
			}

			//add procedures
			if ((schemaObjectTypes & SchemaObjectTypes.Procedures) != 0)
			{
				// Procedures follow the same steps as functions: a fresh parameter collection, a
				// copy of whatever the provider returns, and help text only when it is non-null.
				foreach (Procedure procedure in this.GetProcedures())
				{
					ProcedureSchema procedureSchema = new ProcedureSchema(procedure);
					procedureSchema.Parameters = new ProcedureSchemaParameterCollection();
					var parameters = this.GetProcedureParameters(procedure.Schema, procedure.Name);
					if (parameters != null)
					{
						procedureSchema.Parameters.AddRange(parameters);
					}
					Procedure.HelpText helpText = this.GetProcedureHelpText(procedure.Schema, procedure.Name);
					if (helpText != null)
					{
						procedureSchema.HelpText = new ProcedureSchemaHelpText(helpText);
					}
					databaseSchema.Procedures.Add(procedureSchema);
				}
			}

			// User defined table types exist only on SQL Server, whose provider overrides this.
			return databaseSchema;
		}

		/// <summary>
		/// Definition text reduced for comparison: comments removed, runs of white space made one
		/// space, lower case, each as asked. Text inside quotes is kept as it is, apart from case.
		/// </summary>
		public static string GetComparableString(IHelpText helpText, bool ignoreComments, bool ignoreWhitespace, bool ignoreCase)
		{
			// Null help text and null Lines both give an empty string, so two objects with no
			// definition compare as equal.
			if (helpText == null || helpText.Lines == null)
			{
				return string.Empty;
			}

			// Lines are joined with a bare "\n" so that the line-comment scan below has a single
			// character to stop at.
			string text = string.Join("\n", helpText.Lines);
			StringBuilder sb = new StringBuilder(text.Length);
			// Set by skipped white space or a removed comment, and written as a single space
			// before the next kept character. The sb.Length check keeps a leading space out. With
			// ignoreWhitespace, "a \n\t b" becomes "a b".
			bool pendingSpace = false;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				// '\0' past the end makes the two-character comment tests fail on the last
				// character instead of reading out of range.
				char next = i + 1 < text.Length ? text[i + 1] : '\0';
				// The scan stops on the '\n', and the loop's i++ steps past it. The line break is
				// therefore dropped even when white space is kept, and the comment leaves one
				// pending space in its place.
				if (ignoreComments && c == '-' && next == '-')
				{
					while (i < text.Length && text[i] != '\n')
					{
						i++;
					}
					pendingSpace = true;
					continue;
				}
				if (ignoreComments && c == '/' && next == '*')
				{
					int end = text.IndexOf("*/", i + 2, StringComparison.Ordinal);
					// i is left on the closing '/', and the loop's i++ moves past it.
					i = end < 0 ? text.Length : end + 1;
					pendingSpace = true;
					continue;
				}
				// When white space is kept, it is copied character by character, so differences in
				// indentation or line breaks make the results differ.
				if (ignoreWhitespace && char.IsWhiteSpace(c))
				{
					pendingSpace = true;
					continue;
				}
				// A pending space is also written before quoted text, so "a   'x'" becomes "a
				// 'x'".
				if (pendingSpace)
				{
					if (sb.Length > 0)
					{
						sb.Append(' ');
					}
					pendingSpace = false;
				}
				// Quoted text is scanned as a unit, so comment markers and white space inside
				// quotes are neither removed nor collapsed. A doubled closing character counts as
				// an escape, not an end: 'it''s' and [a]]b] are each kept as one token.
				if (c == '\'' || c == '"' || c == '[')
				{
					// quoted text and names are copied whole
					char close = c == '[' ? ']' : c;
					int start = i;
					i++;
					while (i < text.Length)
					{
						if (text[i] == close)
						{
							if (i + 1 < text.Length && text[i + 1] == close)
							{
								i += 2;
								continue;
							}
							break;
						}
						i++;
					}
					// When the quote is closed, i sits on the closing character and the copied
					// length includes it. When it is unclosed, i reaches text.Length and Math.Min
					// clamps the copy to the end of the text. The loop's i++ then moves past
					// either position.
					sb.Append(text, start, Math.Min(i, text.Length - 1) - start + 1);
					continue;
				}
				sb.Append(c);
			}

			// Trim runs only when white space is ignored. With white space kept, the original
			// leading and trailing white space is kept as well.
			string remarks = ignoreWhitespace ? sb.ToString().Trim() : sb.ToString();
			// Lower-casing is invariant, so the result does not depend on the current culture. It
			// also applies to text inside quotes.
			return ignoreCase ? remarks.ToLowerInvariant() : remarks;
		}
		#endregion

		#region import
		/// <summary>
		/// importOptions defaults to null. Each provider's implementation decides how null and
		/// recordCount are handled.
		/// </summary>
		public abstract void ImportTable(DbDataReader dbDataReader, long recordCount, string destinationTableSchema, string destinationTableName, ImportOptions importOptions = null);
		#endregion

		#region execute
		/// <summary>
		/// These abstract forms take an explicit type and timeout; the short overloads below
		/// forward to them. ExecuteDataSet has no short form, and ExecuteScript takes only a
		/// timeout.
		/// </summary>
		public abstract DataSet ExecuteDataSet(string command, CommandType type, int timeout, params DbParameter[] parameters);
		public abstract DataTable ExecuteDataTable(string command, CommandType type, int timeout, params DbParameter[] parameters);
		public abstract DbDataReader ExecuteReader(string command, CommandType type, int timeout, params DbParameter[] parameters);
		public abstract int ExecuteNonQuery(string command, CommandType type, int timeout, params DbParameter[] parameters);
		public abstract object ExecuteScalar(string command, CommandType type, int timeout, params DbParameter[] parameters);
		public abstract void ExecuteScript(string scriptText, int timeout);

		/// <summary>
		/// The short forms fill in CommandType.Text when no type is given and read CommandTimeout
		/// at call time. The params array is passed on unchanged.
		/// </summary>
		public DataTable ExecuteDataTable(string command, params DbParameter[] parameters)
		{
			return this.ExecuteDataTable(command, CommandType.Text, this.CommandTimeout, parameters);
		}

		public DataTable ExecuteDataTable(string command, CommandType type, params DbParameter[] parameters)
		{
			return this.ExecuteDataTable(command, type, this.CommandTimeout, parameters);
		}

		public DbDataReader ExecuteReader(string command, params DbParameter[] parameters)
		{
			return this.ExecuteReader(command, CommandType.Text, this.CommandTimeout, parameters);
		}

		public int ExecuteNonQuery(string command, params DbParameter[] parameters)
		{
			return this.ExecuteNonQuery(command, CommandType.Text, this.CommandTimeout, parameters);
		}

		public int ExecuteNonQuery(string command, CommandType type, params DbParameter[] parameters)
		{
			return this.ExecuteNonQuery(command, type, this.CommandTimeout, parameters);
		}

		public object ExecuteScalar(string command, params DbParameter[] parameters)
		{
			return this.ExecuteScalar(command, CommandType.Text, this.CommandTimeout, parameters);
		}
		#endregion

		#region ICloneable, IDisposable
		/// <summary>
		/// Both are left to each provider. OnDisposed is the protected way for a provider's Dispose
		/// to raise Disposed.
		/// </summary>
		public abstract object Clone();
		public abstract void Dispose();
		#endregion

		#region events
		/// <summary>
		/// Subscribers are held per instance; the protected On* methods are the only way these
		/// events are raised.
		/// </summary>
		public event EventHandler Disposed;
		public event StateChangeEventHandler StateChange;
		public event EventHandler<InfoMessageEventArgs> InfoMessage;
		public event EventHandler<RecordImportedEventArgs> RecordImported;
		public event RecordReplicatedEventHandler RecordReplicated;

		protected void OnDisposed()
		{
			// The null-conditional reads the delegate once, so a handler removed during the call
			// cannot cause a NullReferenceException. With no subscribers, nothing happens.
			this.Disposed?.Invoke(this, EventArgs.Empty);
		}

		protected void OnStateChange(StateChangeEventArgs e)
		{
			this.StateChange?.Invoke(this, e);
		}

		protected void OnInfoMessage(InfoMessageEventArgs e)
		{
			this.InfoMessage?.Invoke(this, e);
		}

		protected void OnRecordImported(RecordImportedEventArgs e)
		{
			this.RecordImported?.Invoke(this, e);
		}

		protected void OnRecordReplicated(RecordReplicatedEventArgs e)
		{
			this.RecordReplicated?.Invoke(this, e);
		}
		#endregion

		#region shared helpers
		private static bool NameEquals(string a, string b)
		{
			// Null and empty count as the same name, and the comparison is ordinal, so "Orders"
			// equals "ORDERS" under any culture.
			return string.Equals(a ?? string.Empty, b ?? string.Empty, StringComparison.OrdinalIgnoreCase);
		}

		private static int NameHash(string a, string b)
		{
			// Uses the same comparer and the same null-to-empty rule as NameEquals, so names that
			// are equal there hash alike. The multiply-and-add wraps on overflow in the default
			// unchecked context.
			return StringComparer.OrdinalIgnoreCase.GetHashCode(a ?? string.Empty) * 31 + StringComparer.OrdinalIgnoreCase.GetHashCode(b ?? string.Empty);
		}

		private static int NameCompare(string schemaA, string nameA, string schemaB, string nameB)
		{
			// Orders by schema first, then by name. For example, ("dbo", "Z") sorts before
			// ("sales", "A").
			int remarks = string.Compare(schemaA ?? string.Empty, schemaB ?? string.Empty, StringComparison.OrdinalIgnoreCase);
			return remarks != 0 ? remarks : string.Compare(nameA ?? string.Empty, nameB ?? string.Empty, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// "[schema].[name]", or "[name]" when there is no schema (SQLite, CSV).
		/// </summary>
		private static string QuoteName(string schema, string name)
		{
			// Both parts go through GetQuotedName, so schema "dbo" with name "a]b" gives
			// "[dbo].[a]]b]".
			string quotedName = Table.Column.GetQuotedName(name);
			return string.IsNullOrEmpty(schema) ? quotedName : Table.Column.GetQuotedName(schema) + "." + quotedName;
		}

		private static string DisplayName(string schema, string name)
		{
			// Unquoted, for display only. An empty schema shows just the name.
			return string.IsNullOrEmpty(schema) ? name : schema + "." + name;
		}
		#endregion

		#region IHelpText, IDatabaseObject, DatabaseObjectType
		public interface IHelpText
		{
			/// <summary>
			/// This is all GetComparableString needs, so any type exposing Lines can be compared.
			/// </summary>
			string[] Lines { get; }
		}

		/// <summary>
		/// Implemented by Table, View (through Table), Function and Procedure.
		/// </summary>
		public interface IDatabaseObject
		{
			DatabaseObjectType ObjectType { get; }
			string Schema { get; }
			string Name { get; }
		}

		public enum DatabaseObjectType
		{
			Table,
			View,
			Procedure,
			Function
		}

		public delegate void RecordReplicatedEventHandler(object sender, RecordReplicatedEventArgs e);
		#endregion

		#region HelpText
		/// <summary>
		/// The source of a database object, one line per entry, without line breaks.
		/// </summary>
		public class HelpText : IHelpText
		{
			private static readonly Regex createPattern = new Regex(@"^((?:\s+|--[^\n]*|/\*.*?\*/)*)CREATE\b", RegexOptions.IgnoreCase | RegexOptions.Singleline);

			public HelpText()
			{
			}

			public HelpText(string[] lines)
			{
				this.Lines = lines;
			}

			public string[] Lines { get; set; }

			[XmlIgnore]
			public string Text
			{
				// Joined with "\r\n" for display and execution. XmlIgnore keeps Text out of the
				// XML because it is derived from Lines.
				get { return this.Lines == null ? string.Empty : string.Join("\r\n", this.Lines); }
			}

			/// <summary>
			/// The text with its leading CREATE (after any comments) turned into ALTER.
			/// </summary>
			public string ToAlterCommandText()
			{
				return ToAlterCommandText(this.Text);
			}

			internal static string ToAlterCommandText(string text)
			{
				// "$1" puts the captured prefix back, and the count of 1 limits the change to the
				// leading keyword. For example, "-- note\r\ncreate PROCEDURE p" becomes "--
				// note\r\nALTER PROCEDURE p". Text that does not start with CREATE after comments
				// is returned unchanged.
				return createPattern.Replace(text, "$1ALTER", 1);
			}

			public override string ToString()
			{
				return this.Text;
			}
		}
		#endregion

		#region Database
		public class Database
		{
			public Database()
			{
				// Name starts empty rather than null, so ToString and ToDisplayName return a
				// string even for an instance XmlSerializer has just created.
				this.Name = string.Empty;
			}

			public Database(int id, string name, DateTime createDate)
			{
				this.ID = id;
				this.Name = name;
				this.CreateDate = createDate;
			}

			public int ID { get; set; }
			public string Name { get; set; }
			public DateTime CreateDate { get; set; }

			public string ToDisplayName()
			{
				return this.Name;
			}

			public override string ToString()
			{
				return this.Name;
			}
		}

		public class DatabaseCollection : List<Database>
		{
			public void Add(int id, string name, DateTime createDate)
			{
				this.Add(new Database(id, name, createDate));
			}
		}
		#endregion

		#region Schema
		public class Schema
		{
			public Schema()
			{
			}

			public Schema(string name)
			{
				this.Name = name;
			}

			public string Name { get; set; }

			public override string ToString()
			{
				return this.Name;
			}

			public override bool Equals(object obj)
			{
				Schema other = obj as Schema;
				// Only the name is compared, ignoring case. GetHashCode uses the same comparer, so
				// equal schemas hash alike in sets and dictionaries.
				return other != null && NameEquals(this.Name, other.Name);
			}

			public override int GetHashCode()
			{
				return StringComparer.OrdinalIgnoreCase.GetHashCode(this.Name ?? string.Empty);
			}

			/// <summary>
			/// Each object kind has its own HelpText subclass so getters can return distinct types.
			/// All of them behave exactly as the base.
			/// </summary>
			public class HelpText : iDatabase.HelpText
			{
				public HelpText() { }
				public HelpText(string[] lines) : base(lines) { }
			}
		}

		public class SchemaCollection : List<Schema>
		{
			public void Add(string name)
			{
				this.Add(new Schema(name));
			}
		}
		#endregion

		#region Table
		public class Table : IDatabaseObject, IComparable<Table>
		{
			public Table()
			{
			}

			public Table(string schema, string name)
			{
				this.Schema = schema;
				this.Name = name;
			}

			[XmlIgnore]
			public virtual DatabaseObjectType ObjectType
			{
				get { return DatabaseObjectType.Table; }
			}

			public string Schema { get; set; }
			public string Name { get; set; }
			public string Description { get; set; }

			public string ToDisplayName()
			{
				return DisplayName(this.Schema, this.Name);
			}

			public int CompareTo(Table other)
			{
				// A null other sorts first. Only schema and name take part, so a table and a view
				// with the same name compare as 0.
				return other == null ? 1 : NameCompare(this.Schema, this.Name, other.Schema, other.Name);
			}

			/// <summary>
			/// The quoted name, ready to follow "select * from ".
			/// </summary>
			public override string ToString()
			{
				return QuoteName(this.Schema, this.Name);
			}

			public override bool Equals(object obj)
			{
				Table other = obj as Table;
				// ObjectType must match, so a Table and a View with the same name are not equal.
				// The hash ignores the kind, which is allowed, because equal objects still hash
				// alike.
				return other != null && other.ObjectType == this.ObjectType && NameEquals(this.Schema, other.Schema) && NameEquals(this.Name, other.Name);
			}

			public override int GetHashCode()
			{
				return NameHash(this.Schema, this.Name);
			}

			#region Column
			public class Column : IComparable<Column>
			{
				public Column()
				{
				}

				/// <summary>
				/// Sizes are kept as strings exactly as the provider gives them; GetTypeText
				/// interprets "0", "-1" and empty.
				/// </summary>
				public Column(string tableSchema, string tableName, int ordinal, string name, string description, string dataType, DbType dbType, string maxCharLength, string numericPrecision, string numericScale, string dateTimePrecision, bool isNullable, bool hasDefaultValue, string defaultValue, string collation)
				{
					this.TableSchema = tableSchema;
					this.TableName = tableName;
					this.Ordinal = ordinal;
					this.Name = name;
					this.Description = description;
					this.DataType = dataType;
					this.DbType = dbType;
					this.MaxCharLength = maxCharLength;
					this.NumericPrecision = numericPrecision;
					this.NumericScale = numericScale;
					this.DateTimePrecision = dateTimePrecision;
					this.IsNullable = isNullable;
					this.HasDefaultValue = hasDefaultValue;
					this.DefaultValue = defaultValue;
					this.Collation = collation;
				}

				public string TableSchema { get; set; }
				public string TableName { get; set; }
				public int Ordinal { get; set; }
				public string Name { get; set; }
				public string Description { get; set; }
				public string DataType { get; set; }
				public DbType DbType { get; set; }
				public string MaxCharLength { get; set; }
				public string NumericPrecision { get; set; }
				public string NumericScale { get; set; }
				public string DateTimePrecision { get; set; }
				public bool IsNullable { get; set; }
				public bool HasDefaultValue { get; set; }
				public string DefaultValue { get; set; }
				public string Collation { get; set; }

				public static string GetQuotedName(string name)
				{
					// Doubling ']' keeps the name intact inside brackets: "a]b" becomes "[a]]b]".
					// Null gives "[]".
					return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
				}

				/// <summary>
				/// The type with its size, e.g. "VarChar(50)", "Decimal(18, 2)", "NVarChar(max)".
				/// </summary>
				private string GetTypeText()
				{
					string maxCharLength = this.MaxCharLength;
					// A character length takes priority over precision. "0" and empty mean no
					// length, and "-1" is shown as max. For example, DataType "nvarchar" with "-1"
					// gives "nvarchar(max)".
					if (!string.IsNullOrEmpty(maxCharLength) && maxCharLength != "0")
					{
						return this.DataType + "(" + (maxCharLength == "-1" ? "max" : maxCharLength) + ")";
					}
					// Precision is shown only for Decimal and VarNumeric. Scale is added only when
					// present, so precision "18" with an empty scale gives "Decimal(18)".
					if ((this.DbType == DbType.Decimal || this.DbType == DbType.VarNumeric) && !string.IsNullOrEmpty(this.NumericPrecision))
					{
						return this.DataType + "(" + this.NumericPrecision + (string.IsNullOrEmpty(this.NumericScale) ? "" : ", " + this.NumericScale) + ")";
					}
					return this.DataType;
				}

				public string ToDisplayName(bool isPrimaryKey = false)
				{
					// For example, Name "Id", DataType "int", not nullable, primary key gives "Id
					// (PK, int, not null)".
					return this.Name + " (" + (isPrimaryKey ? "PK, " : "") + GetTypeText() + ", " + (this.IsNullable ? "null" : "not null") + ")";
				}

				public int CompareTo(Column other)
				{
					// Ordering by ordinal, so sorting restores the table's column order. A null
					// other sorts first.
					return other == null ? 1 : this.Ordinal.CompareTo(other.Ordinal);
				}

				/// <summary>
				/// The column as written in a table definition: "[name] type null|not null".
				/// </summary>
				public override string ToString()
				{
					return GetQuotedName(this.Name) + " " + GetTypeText() + (this.IsNullable ? " null" : " not null");
				}

				public override bool Equals(object obj)
				{
					Column other = obj as Column;
					// Equality uses schema, table and column name. The hash uses only table and
					// column name, which stays consistent because equal columns share both.
					return other != null && NameEquals(this.TableSchema, other.TableSchema) && NameEquals(this.TableName, other.TableName) && NameEquals(this.Name, other.Name);
				}

				public override int GetHashCode()
				{
					return NameHash(this.TableName, this.Name);
				}
			}

			/// <summary>
			/// Name lookups ignore case.
			/// </summary>
			public class ColumnCollection : List<Column>
			{
				public ColumnCollection()
				{
				}

				public ColumnCollection(IEnumerable<Column> columns)
					: base(columns)
				{
				}

				public void Add(string tableSchema, string tableName, int ordinal, string name, string description, string dataType, DbType dbType, string maxCharLength, string numericPrecision, string numericScale, string dateTimePrecision, bool isNullable, bool hasDefaultValue, string defaultValue, string collation)
				{
					this.Add(new Column(tableSchema, tableName, ordinal, name, description, dataType, dbType, maxCharLength, numericPrecision, numericScale, dateTimePrecision, isNullable, hasDefaultValue, defaultValue, collation));
				}

				public bool Contains(string name)
				{
					return this.IndexOf(name) >= 0;
				}

				public Column Find(string name)
				{
					int index = this.IndexOf(name);
					return index < 0 ? null : this[index];
				}

				public int IndexOf(string name)
				{
					// Returns the first match ignoring case, or -1 when there is none. A null name
					// matches a column whose name is null or empty.
					return this.FindIndex(c => NameEquals(c.Name, name));
				}
			}
			#endregion

			#region IndexedColumn(s)
			public class IndexedColumn
			{
				public IndexedColumn()
				{
				}

				public IndexedColumn(string columnName, bool ascending)
				{
					this.ColumnName = columnName;
					this.Ascending = ascending;
				}

				public string ColumnName { get; set; }
				public bool Ascending { get; set; }
			}

			public class IndexedColumns : List<IndexedColumn>
			{
			}

			/// <summary>
			/// "[a], [b] DESC", as pasted into PRIMARY KEY (...) or an index definition; null when
			/// there are no columns.
			/// </summary>
			private static string GetColumnNames(IndexedColumns columns)
			{
				// Null rather than empty when there are no columns.
				if (columns == null || columns.Count == 0)
				{
					return null;
				}
				// For example, Id ascending and Date descending give "[Id], [Date] DESC".
				// Ascending columns get no keyword.
				return string.Join(", ", columns.Select(c => Column.GetQuotedName(c.ColumnName) + (c.Ascending ? "" : " DESC")));
			}
			#endregion

			#region PrimaryKey
			public class PrimaryKey : IComparable<PrimaryKey>
			{
				public PrimaryKey()
				{
				}

				public PrimaryKey(string tableSchema, string tableName, IndexedColumns columns, int ordinal, string name, string fileGroup, bool isSystemNamed)
				{
					this.TableSchema = tableSchema;
					this.TableName = tableName;
					// The full constructor never leaves Columns null. The parameterless one, used
					// by XmlSerializer, does, which is why GetColumnNames and Contains check for
					// null.
					this.Columns = columns ?? new IndexedColumns();
					this.Ordinal = ordinal;
					this.Name = name;
					this.FileGroup = fileGroup;
					this.IsSystemNamed = isSystemNamed;
				}

				public string TableSchema { get; set; }
				public string TableName { get; set; }
				public IndexedColumns Columns { get; set; }
				public int Ordinal { get; set; }
				public string Name { get; set; }
				public string FileGroup { get; set; }
				public bool IsSystemNamed { get; set; }

				[XmlIgnore]
				public string ColumnNames
				{
					get { return GetColumnNames(this.Columns); }
				}

				public string ToDisplayName()
				{
					return this.Name;
				}

				public int CompareTo(PrimaryKey other)
				{
					return other == null ? 1 : this.Ordinal.CompareTo(other.Ordinal);
				}

				public override string ToString()
				{
					return this.Name;
				}
			}

			public class PrimaryKeyCollection : List<PrimaryKey>
			{
				public void Add(string tableSchema, string tableName, IndexedColumns columns, int ordinal, string name, string fileGroup, bool isSystemNamed)
				{
					this.Add(new PrimaryKey(tableSchema, tableName, columns, ordinal, name, fileGroup, isSystemNamed));
				}

				/// <summary>
				/// True when a key holds the column (name compared ignoring case).
				/// </summary>
				public bool Contains(string columnName)
				{
					// True when any key lists the column, compared ignoring case. Keys with null
					// Columns are skipped.
					return this.Any(k => k.Columns != null && k.Columns.Any(c => NameEquals(c.ColumnName, columnName)));
				}

				public bool Contains(Column column)
				{
					// A null column gives false instead of an exception.
					return column != null && this.Contains(column.Name);
				}
			}
			#endregion

			#region ForeignKey
			public class ForeignKey
			{
				public ForeignKey()
				{
				}

				/// <summary>
				/// Each instance holds one foreign-key column and one referenced column. A key over
				/// several columns therefore needs several entries, which share FkName and differ
				/// in their column names.
				/// </summary>
				public ForeignKey(int ordinal, string fkName, string fkTableSchema, string fkTableName, string fkColumnName, string pkName, string pkTableSchema, string pkTableName, string pkColumnName, string matchOption, string updateRule, string deleteRule, bool isChecked)
				{
					this.Ordinal = ordinal;
					this.FkName = fkName;
					this.FkTableSchema = fkTableSchema;
					this.FkTableName = fkTableName;
					this.FkColumnName = fkColumnName;
					this.PkName = pkName;
					this.PkTableSchema = pkTableSchema;
					this.PkTableName = pkTableName;
					this.PkColumnName = pkColumnName;
					this.MatchOption = matchOption;
					this.UpdateRule = updateRule;
					this.DeleteRule = deleteRule;
					this.IsChecked = isChecked;
				}

				public int Ordinal { get; set; }
				public string FkName { get; set; }
				public string FkTableSchema { get; set; }
				public string FkTableName { get; set; }
				public string FkColumnName { get; set; }
				public string PkName { get; set; }
				public string PkTableSchema { get; set; }
				public string PkTableName { get; set; }
				public string PkColumnName { get; set; }
				public string MatchOption { get; set; }
				public string UpdateRule { get; set; }
				public string DeleteRule { get; set; }
				public bool IsChecked { get; set; }

				public string ToDisplayName()
				{
					return this.FkName;
				}

				/// <summary>
				/// "[fkSchema].[fkTable].[fkColumn] = [pkSchema].[pkTable].[pkColumn]".
				/// </summary>
				public string ToRelationExpression()
				{
					// For example, dbo.Order.CustomerId referencing dbo.Customer.Id gives
					// "[dbo].[Order].[CustomerId] = [dbo].[Customer].[Id]". An empty schema drops
					// that prefix and its dot.
					return QuoteName(this.FkTableSchema, this.FkTableName) + "." + Column.GetQuotedName(this.FkColumnName)
						+ " = " + QuoteName(this.PkTableSchema, this.PkTableName) + "." + Column.GetQuotedName(this.PkColumnName);
				}

				/// <summary>
				/// "inner join [pkSchema].[pkTable] on " followed by the relation.
				/// </summary>
				public string ToJoinExpression()
				{
					// This yields a join on the referenced table only. A key with several columns
					// yields one such expression per entry.
					return "inner join " + QuoteName(this.PkTableSchema, this.PkTableName) + " on " + this.ToRelationExpression();
				}

				public override string ToString()
				{
					return this.FkName;
				}
			}

			public class ForeignKeyCollection : List<ForeignKey>
			{
				/// <summary>
				/// Only the ordinal, names, tables and columns are required. The rules default to
				/// null and isChecked to true.
				/// </summary>
				public void Add(int ordinal, string fkName, string fkTableSchema, string fkTableName, string fkColumnName, string pkName, string pkTableSchema, string pkTableName, string pkColumnName, string matchOption = null, string updateRule = null, string deleteRule = null, bool isChecked = true)
				{
					this.Add(new ForeignKey(ordinal, fkName, fkTableSchema, fkTableName, fkColumnName, pkName, pkTableSchema, pkTableName, pkColumnName, matchOption, updateRule, deleteRule, isChecked));
				}
			}
			#endregion

			#region Index
			public class Index : IComparable<Index>
			{
				public Index()
				{
				}

				public Index(string tableSchema, string tableName, IndexedColumns columns, int ordinal, string name, bool isPrimary, bool isUnique, bool isClustered, string fileGroup, bool isSystemNamed, bool isUniqueConstraint)
				{
					this.TableSchema = tableSchema;
					this.TableName = tableName;
					this.Columns = columns ?? new IndexedColumns();
					this.Ordinal = ordinal;
					this.Name = name;
					// These three properties are named in lower camel case, unlike their
					// neighbours. Both XML element names and callers use those exact names.
					this.isPrimary = isPrimary;
					this.isUnique = isUnique;
					this.isClustered = isClustered;
					this.FileGroup = fileGroup;
					this.IsSystemNamed = isSystemNamed;
					this.IsUniqueConstraint = isUniqueConstraint;
				}

				public string TableSchema { get; set; }
				public string TableName { get; set; }
				public IndexedColumns Columns { get; set; }
				public int Ordinal { get; set; }
				public string Name { get; set; }
				public bool isPrimary { get; set; }
				public bool isUnique { get; set; }
				public bool isClustered { get; set; }
				public string FileGroup { get; set; }
				public bool IsSystemNamed { get; set; }
				public bool IsUniqueConstraint { get; set; }
				/// <summary>
				/// Null until a column is included.
				/// </summary>
				public List<string> IncludedColumns { get; set; }

				[XmlIgnore]
				public string ColumnNames
				{
					get { return GetColumnNames(this.Columns); }
				}

				public void AddColumn(string columnName, bool ascending)
				{
					// The list is created on first use, so AddColumn also works on an instance
					// made by the parameterless constructor.
					if (this.Columns == null)
					{
						this.Columns = new IndexedColumns();
					}
					this.Columns.Add(new IndexedColumn(columnName, ascending));
				}

				public void AddIncludedColumn(string columnName)
				{
					if (this.IncludedColumns == null)
					{
						this.IncludedColumns = new List<string>();
					}
					this.IncludedColumns.Add(columnName);
				}

				public string ToDisplayName()
				{
					return this.Name + " (" + (this.isPrimary ? "Primary, " : "") + (this.isUnique ? "Unique, " : "") + (this.isClustered ? "Clustered" : "Non-Clustered") + ")";
				}

				public int CompareTo(Index other)
				{
					return other == null ? 1 : this.Ordinal.CompareTo(other.Ordinal);
				}

				/// <summary>
				/// The index as a CREATE INDEX statement.
				/// </summary>
				public override string ToString()
				{
					// For example, a unique clustered index IX on dbo.T over Id gives "CREATE
					// UNIQUE CLUSTERED INDEX [IX] ON [dbo].[T] ([Id])". isPrimary,
					// IsUniqueConstraint and FileGroup do not appear in the statement. INCLUDE is
					// added only when IncludedColumns is non-null.
					return "CREATE " + (this.isUnique ? "UNIQUE " : "") + (this.isClustered ? "CLUSTERED " : "NONCLUSTERED ") + "INDEX " + Column.GetQuotedName(this.Name)
						+ " ON " + QuoteName(this.TableSchema, this.TableName) + " (" + this.ColumnNames + ")"
						+ (this.IncludedColumns == null ? "" : " INCLUDE (" + string.Join(", ", this.IncludedColumns.Select(Column.GetQuotedName)) + ")");
				}

				/// <summary>
				/// Kind flags and ordered key columns (lower case); two indexes with the same
				/// signature index the same way, whatever their names.
				/// </summary>
				public string TypeSignature()
				{
					StringBuilder sb = new StringBuilder();
					// Four flag characters come first, in the fixed order primary, unique,
					// clustered, unique constraint, with '-' for each one that is off. A primary,
					// unique, clustered index over Id ascending and Date descending gives
					// "PUC-|id|date desc".
					sb.Append(this.isPrimary ? "P" : "-");
					sb.Append(this.isUnique ? "U" : "-");
					sb.Append(this.isClustered ? "C" : "-");
					sb.Append(this.IsUniqueConstraint ? "K" : "-");
					if (this.Columns != null)
					{
						foreach (IndexedColumn column in this.Columns)
						{
							// Column order and direction count, so (a, b) and (b, a) differ. Name,
							// FileGroup, Ordinal and IsSystemNamed are left out.
							sb.Append('|').Append((column.ColumnName ?? string.Empty).ToLowerInvariant()).Append(column.Ascending ? "" : " desc");
						}
					}
					if (this.IncludedColumns != null)
					{
						// The marker keeps an included column distinct from a key column of the
						// same name. An empty but non-null list still adds the marker, so it
						// differs from null.
						sb.Append("|include");
						foreach (string column in this.IncludedColumns)
						{
							sb.Append('|').Append((column ?? string.Empty).ToLowerInvariant());
						}
					}
					return sb.ToString();
				}

				/// <summary>
				/// The name given by the user; null when the server generated it.
				/// </summary>
				public string IndexName()
				{
					// Lets callers treat a server-generated name as absent.
					return this.IsSystemNamed ? null : this.Name;
				}

				public bool IsPrimaryOrClustered()
				{
					return this.isPrimary || this.isClustered;
				}
			}

			public class IndexCollection : List<Index>
			{
				/// <summary>
				/// Adds the index and returns its position.
				/// </summary>
				public int Add(string tableSchema, string tableName, IndexedColumns columns, int ordinal, string name, bool isPrimary, bool isUnique, bool isClustered, string fileGroup, bool isSystemNamed, bool isUniqueConstraint)
				{
					// The position comes from the hiding Add(Index) below.
					return this.Add(new Index(tableSchema, tableName, columns, ordinal, name, isPrimary, isUnique, isClustered, fileGroup, isSystemNamed, isUniqueConstraint));
				}

				/// <summary>
				/// The new keyword hides List.Add, which returns void. Through a List&lt;Index&gt;
				/// reference, the base Add runs and no position is returned.
				/// </summary>
				public new int Add(Index index)
				{
					base.Add(index);
					return this.Count - 1;
				}

				public Index Find(string name)
				{
					// Returns the first index whose name matches ignoring case, or null when there
					// is none.
					return this.Find(i => NameEquals(i.Name, name));
				}
			}
			#endregion

			#region IdentitySpecification, ColumnDefaultConstraint
			public class IdentitySpecification
			{
				public IdentitySpecification()
				{
				}

				public IdentitySpecification(string columnName, int seed, int increment)
				{
					this.ColumnName = columnName;
					this.Seed = seed;
					this.Increment = increment;
				}

				public string ColumnName { get; set; }
				public int Seed { get; set; }
				public int Increment { get; set; }
			}

			public class ColumnDefaultConstraint
			{
				public ColumnDefaultConstraint()
				{
				}

				public ColumnDefaultConstraint(string columnName, string constraintName)
				{
					this.ColumnName = columnName;
					this.ConstraintName = constraintName;
				}

				public string ColumnName { get; set; }
				public string ConstraintName { get; set; }
			}
			#endregion

			public class HelpText : iDatabase.HelpText
			{
				public HelpText() { }
				public HelpText(string[] lines) : base(lines) { }
			}
		}

		public class TableCollection : List<Table>
		{
			public void Add(string schema, string name, string description)
			{
				// Description is set by the object initializer after the two-argument constructor
				// runs.
				this.Add(new Table(schema, name) { Description = description });
			}

			/// <summary>
			/// An empty schema matches any schema (providers without schemas).
			/// </summary>
			public bool Contains(string schema, string name)
			{
				// A blank schema on either side matches any schema, so Contains("", "Orders") also
				// finds sales.Orders. Names are always compared ignoring case.
				return this.Any(t => (string.IsNullOrEmpty(schema) || string.IsNullOrEmpty(t.Schema) || NameEquals(t.Schema, schema)) && NameEquals(t.Name, name));
			}
		}
		#endregion

		#region View
		/// <summary>
		/// A view reuses Table's naming, ordering and equality. Only ObjectType differs, and that
		/// is enough for Equals to tell a view from a table of the same name.
		/// </summary>
		public class View : Table
		{
			public View()
			{
			}

			public View(string schema, string name)
				: base(schema, name)
			{
			}

			[XmlIgnore]
			public override DatabaseObjectType ObjectType
			{
				get { return DatabaseObjectType.View; }
			}

			/// <summary>
			/// The new keyword hides Table.HelpText, which View inherits, so View.HelpText names
			/// the view's own type.
			/// </summary>
			public new class HelpText : iDatabase.HelpText
			{
				public HelpText() { }
				public HelpText(string[] lines) : base(lines) { }
			}
		}

		public class ViewCollection : List<View>
		{
			public void Add(string schema, string name, string description)
			{
				this.Add(new View(schema, name) { Description = description });
			}
		}
		#endregion

		#region Function
		public class Function : IDatabaseObject, IComparable<Function>
		{
			public Function()
			{
			}

			public Function(string schema, string name, Types type)
			{
				this.Schema = schema;
				this.Name = name;
				this.Type = type;
			}

			[XmlIgnore]
			public DatabaseObjectType ObjectType
			{
				get { return DatabaseObjectType.Function; }
			}

			public string Schema { get; set; }
			public string Name { get; set; }
			public Types Type { get; set; }

			public string ToDisplayName()
			{
				return DisplayName(this.Schema, this.Name);
			}

			public int CompareTo(Function other)
			{
				return other == null ? 1 : NameCompare(this.Schema, this.Name, other.Schema, other.Name);
			}

			public override string ToString()
			{
				return QuoteName(this.Schema, this.Name);
			}

			public override bool Equals(object obj)
			{
				Function other = obj as Function;
				// Unlike Table.Equals, there is no ObjectType check; the type is always Function.
				return other != null && NameEquals(this.Schema, other.Schema) && NameEquals(this.Name, other.Name);
			}

			public override int GetHashCode()
			{
				return NameHash(this.Schema, this.Name);
			}

			/// <summary>
			/// XmlSerializer needs distinct XML type names. Function and Procedure both nest types
			/// called Parameter and Modes, and these attributes keep them apart.
			/// </summary>
			[XmlType("FunctionTypes")]
			public enum Types
			{
				Scalar,
				Table,
				Inline
			}

			[XmlType("FunctionParameter")]
			public class Parameter
			{
				public Parameter()
				{
				}

				public Parameter(int ordinal, string name, Modes mode, string dataType, DbType dbType, string userDefinedType, bool isResult, bool asLocator, string maxCharLength, string numericPrecision, string numericScale)
				{
					this.Ordinal = ordinal;
					this.Name = name;
					this.Mode = mode;
					this.DataType = dataType;
					this.DbType = dbType;
					this.UserDefinedType = userDefinedType;
					this.IsResult = isResult;
					this.AsLocator = asLocator;
					this.MaxCharLength = maxCharLength;
					this.NumericPrecision = numericPrecision;
					this.NumericScale = numericScale;
				}

				public int Ordinal { get; set; }
				public string Name { get; set; }
				public Modes Mode { get; set; }
				public string DataType { get; set; }
				public DbType DbType { get; set; }
				public string UserDefinedType { get; set; }
				public bool IsResult { get; set; }
				public bool AsLocator { get; set; }
				public string MaxCharLength { get; set; }
				public string NumericPrecision { get; set; }
				public string NumericScale { get; set; }

				public string ToDisplayName()
				{
					// Input mode passes null, so input parameters show no mode; any other mode is
					// shown by its enum name.
					return ParameterDisplayName(this.Name, this.DataType, this.MaxCharLength, this.Mode == Modes.Input ? null : this.Mode.ToString());
				}

				public override string ToString()
				{
					return this.Name;
				}

				[XmlType("FunctionParameterModes")]
				public enum Modes
				{
					Input,
					Output,
					InputOutput,
					/// <summary>
					/// Only function parameters have a return-value mode; Procedure.Parameter.Modes
					/// lacks it.
					/// </summary>
					ReturnValue
				}
			}

			public class ParameterCollection : List<Parameter>
			{
				public void Add(int ordinal, string name, Parameter.Modes mode, string dataType, DbType dbType, string userDefinedType, bool isResult, bool asLocator, string maxCharLength, string numericPrecision, string numericScale)
				{
					this.Add(new Parameter(ordinal, name, mode, dataType, dbType, userDefinedType, isResult, asLocator, maxCharLength, numericPrecision, numericScale));
				}
			}

			public class HelpText : iDatabase.HelpText
			{
				public HelpText() { }
				public HelpText(string[] lines) : base(lines) { }
			}
		}

		public class FunctionCollection : List<Function>
		{
			public void Add(string schema, string name, Function.Types type)
			{
				this.Add(new Function(schema, name, type));
			}
		}

		/// <summary>
		/// "@name (type(size), mode)"; the mode is left out for input parameters.
		/// </summary>
		private static string ParameterDisplayName(string name, string dataType, string maxCharLength, string mode)
		{
			// For example, name "@n", type "nvarchar", length "-1" and mode "Output" give "@n
			// (nvarchar(max), Output)". Precision and scale are not shown here, unlike in Column's
			// type text.
			string type = dataType + (string.IsNullOrEmpty(maxCharLength) || maxCharLength == "0" ? "" : "(" + (maxCharLength == "-1" ? "max" : maxCharLength) + ")");
			return name + " (" + type + (mode == null ? "" : ", " + mode) + ")";
		}
		#endregion

		#region Procedure
		public class Procedure : IDatabaseObject, IComparable<Procedure>
		{
			public Procedure()
			{
			}

			public Procedure(string schema, string name)
			{
				this.Schema = schema;
				this.Name = name;
			}

			[XmlIgnore]
			public DatabaseObjectType ObjectType
			{
				get { return DatabaseObjectType.Procedure; }
			}

			public string Schema { get; set; }
			public string Name { get; set; }

			public string ToDisplayName()
			{
				return DisplayName(this.Schema, this.Name);
			}

			public int CompareTo(Procedure other)
			{
				return other == null ? 1 : NameCompare(this.Schema, this.Name, other.Schema, other.Name);
			}

			public override string ToString()
			{
				return QuoteName(this.Schema, this.Name);
			}

			public override bool Equals(object obj)
			{
				Procedure other = obj as Procedure;
				return other != null && NameEquals(this.Schema, other.Schema) && NameEquals(this.Name, other.Name);
			}

			public override int GetHashCode()
			{
				return NameHash(this.Schema, this.Name);
			}

			[XmlType("ProcedureParameter")]
			public class Parameter
			{
				public Parameter()
				{
				}

				public Parameter(int ordinal, string name, Modes mode, string dataType, DbType dbType, string userDefinedType, bool isResult, bool asLocator, string maxCharLength, string numericPrecision, string numericScale)
				{
					this.Ordinal = ordinal;
					this.Name = name;
					this.Mode = mode;
					this.DataType = dataType;
					this.DbType = dbType;
					this.UserDefinedType = userDefinedType;
					this.IsResult = isResult;
					this.AsLocator = asLocator;
					this.MaxCharLength = maxCharLength;
					this.NumericPrecision = numericPrecision;
					this.NumericScale = numericScale;
				}

				public int Ordinal { get; set; }
				public string Name { get; set; }
				public Modes Mode { get; set; }
				public string DataType { get; set; }
				public DbType DbType { get; set; }
				public string UserDefinedType { get; set; }
				public bool IsResult { get; set; }
				public bool AsLocator { get; set; }
				public string MaxCharLength { get; set; }
				public string NumericPrecision { get; set; }
				public string NumericScale { get; set; }

				public string ToDisplayName()
				{
					return ParameterDisplayName(this.Name, this.DataType, this.MaxCharLength, this.Mode == Modes.Input ? null : this.Mode.ToString());
				}

				public override string ToString()
				{
					return this.Name;
				}

				/// <summary>
				/// This is a separate enum from Function's modes, with no ReturnValue member.
				/// </summary>
				[XmlType("ProcedureParameterModes")]
				public enum Modes
				{
					Input,
					Output,
					InputOutput
				}
			}

			public class ParameterCollection : List<Parameter>
			{
				public void Add(int ordinal, string name, Parameter.Modes mode, string dataType, DbType dbType, string userDefinedType, bool isResult, bool asLocator, string maxCharLength, string numericPrecision, string numericScale)
				{
					this.Add(new Parameter(ordinal, name, mode, dataType, dbType, userDefinedType, isResult, asLocator, maxCharLength, numericPrecision, numericScale));
				}
			}

			public class HelpText : iDatabase.HelpText
			{
				public HelpText() { }
				public HelpText(string[] lines) : base(lines) { }
			}
		}

		public class ProcedureCollection : List<Procedure>
		{
			public void Add(string schema, string name)
			{
				this.Add(new Procedure(schema, name));
			}
		}
		#endregion

		#region ImportOptions
		public class ImportOptions
		{
			/// <summary>
			/// All three options default to false. What each one does is up to the provider's
			/// ImportTable.
			/// </summary>
			public bool TrimTextFields { get; set; }
			public bool ConvertNullTextFieldToEmpty { get; set; }
			public bool DeleteExistingData { get; set; }
		}
		#endregion

		#region event args
		/// <summary>
		/// Progress of ImportTable; a handler sets Abort to stop the import.
		/// </summary>
		public class RecordImportedEventArgs : BulkTransferRowsWrittenEventArgs
		{
			public RecordImportedEventArgs(string tableSchema, string tableName, long currentRecord, long totalRecords, DateTime startedAt)
				: base(tableSchema, tableName, currentRecord, totalRecords, startedAt)
			{
			}

			public long CurrentRecord
			{
				// Another name for the base class's RecordsTransferred.
				get { return this.RecordsTransferred; }
			}
		}

		/// <summary>
		/// Progress of a replication. The replication engine reads Abort; a handler of the
		/// database's RecordReplicated event sets Cancel, which is passed on as Abort.
		/// </summary>
		public class RecordReplicatedEventArgs : EventArgs
		{
			public RecordReplicatedEventArgs(string tableSchema, string tableName, long currentRecord, long totalRecords, DateTime startedAt, DateTime recordModifiedDate)
			{
				this.TableSchema = tableSchema;
				this.TableName = tableName;
				this.CurrentRecord = currentRecord;
				this.TotalRecords = totalRecords;
				this.StartedAt = startedAt;
				this.RecordModifiedDate = recordModifiedDate;
			}

			public string TableSchema { get; private set; }
			public string TableName { get; private set; }
			public long CurrentRecord { get; private set; }
			public long TotalRecords { get; private set; }
			public DateTime StartedAt { get; private set; }
			public DateTime RecordModifiedDate { get; private set; }
			/// <summary>
			/// Both start false. The engine reads Abort, and handlers set Cancel.
			/// </summary>
			public bool Abort { get; set; }
			public bool Cancel { get; set; }

			/// <summary>
			/// Only the position and modification date change, so one instance can be raised again
			/// for each record of the same table.
			/// </summary>
			public void Update(long currentRecord, DateTime recordModifiedDate)
			{
				this.CurrentRecord = currentRecord;
				this.RecordModifiedDate = recordModifiedDate;
			}
		}

		public class ErrorMessage
		{
			/// <summary>
			/// Error is typed as object, so it can hold whatever error value a provider passes.
			/// </summary>
			public ErrorMessage(string source, string message, object error)
			{
				this.Source = source;
				this.Message = message;
				this.Error = error;
			}

			public string Source { get; private set; }
			public string Message { get; private set; }
			public object Error { get; private set; }

			public override string ToString()
			{
				// ToString returns only the message; Source and Error must be read separately.
				return this.Message;
			}
		}

		public class ErrorMessageCollection : List<ErrorMessage>
		{
			public void Add(string source, string message, object error)
			{
				this.Add(new ErrorMessage(source, message, error));
			}
		}

		public class InfoMessageEventArgs : EventArgs
		{
			public InfoMessageEventArgs(string source, string message, ErrorMessageCollection errors)
			{
				this.Source = source;
				this.Message = message;
				this.Errors = errors;
			}

			public string Source { get; private set; }
			public string Message { get; private set; }
			public ErrorMessageCollection Errors { get; private set; }
		}
		#endregion
	}
}
