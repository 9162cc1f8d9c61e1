/*
 * Holds a database schema as plain, XML-serializable objects. DatabaseSchema groups tables, table
 * types, views, functions and procedures, each a subclass of the matching iDatabase type that adds
 * the parts read separately: columns, keys, indexes, parameters and source text. Each type's copy
 * constructor takes only the identifying fields of the base object and leaves the details to a
 * later step such as TableSchema.GetSchema. The help text subclasses share SchemaHelpText, which
 * stores the source as lines and builds the joined text or an ALTER command from them when asked.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TalvaRel.Data.Database.Schema
{
	/// <summary>
	/// A whole database schema read in one go (iDatabase.GetSchemaInfo). Every collection starts
	/// empty and non-null: GetSchemaInfo fills only those requested, the change script generator
	/// reads all of them. Serializable with XmlSerializer.
	/// </summary>
	public class DatabaseSchema
	{
		public DatabaseSchema()
		{
			// Database is a single object rather than a collection, and is created here too, so
			// its members can be set without a null check.
			this.Database = new iDatabase.Database();
			this.Schemas = new iDatabase.SchemaCollection();
			this.Tables = new TableSchemaCollection();
			this.TableTypes = new TableSchemaCollection();
			this.Views = new ViewSchemaCollection();
			this.Functions = new FunctionSchemaCollection();
			this.Procedures = new ProcedureSchemaCollection();
		}

		public iDatabase.Database Database { get; set; }
		public iDatabase.SchemaCollection Schemas { get; set; }
		public TableSchemaCollection Tables { get; set; }
		public TableSchemaCollection TableTypes { get; set; }
		public ViewSchemaCollection Views { get; set; }
		public FunctionSchemaCollection Functions { get; set; }
		public ProcedureSchemaCollection Procedures { get; set; }
	}

	#region TableSchema
	/// <summary>
	/// A table with its columns, keys, indexes, identity and default constraints.
	/// </summary>
	public class TableSchema : iDatabase.Table
	{
		public TableSchema()
		{
			this.Columns = new iDatabase.Table.ColumnCollection();
			this.PrimaryKeys = new iDatabase.Table.PrimaryKeyCollection();
			this.ForeignKeys = new iDatabase.Table.ForeignKeyCollection();
			this.Indexes = new iDatabase.Table.IndexCollection();
			this.ColumnDefaultConstraints = new List<iDatabase.Table.ColumnDefaultConstraint>();
		}

		/// <summary>
		/// Copies only Schema, Name and Description. Columns, keys and indexes stay empty until
		/// GetSchema or a caller fills them.
		/// </summary>
		public TableSchema(iDatabase.Table table)
			: this()
		{
			this.Schema = table.Schema;
			this.Name = table.Name;
			this.Description = table.Description;
		}

		/// <summary>
		/// Reads the table's columns, primary keys, foreign keys, indexes and identity column from
		/// the database. A provider returning null for a part leaves it empty.
		/// </summary>
		public static TableSchema GetSchema(iDatabase database, iDatabase.Table table)
		{
			TableSchema tableSchema = new TableSchema(table);
			// Each part is a separate provider call keyed by schema and table name. The ??
			// fallbacks keep these collections non-null, so code that reads them can enumerate
			// them directly.
			tableSchema.Columns = database.GetTableColumns(table.Schema, table.Name) ?? new iDatabase.Table.ColumnCollection();
			tableSchema.PrimaryKeys = database.GetTablePrimaryKeys(table.Schema, table.Name) ?? new iDatabase.Table.PrimaryKeyCollection();
			tableSchema.ForeignKeys = database.GetTableForeignKeys(table.Schema, table.Name) ?? new iDatabase.Table.ForeignKeyCollection();
			tableSchema.Indexes = database.GetTableIndexes(table.Schema, table.Name) ?? new iDatabase.Table.IndexCollection();

			// The identity column is taken from the table's own columns, so both refer to one object.
			iDatabase.Table.Column identityColumn = database.GetTableIdentityColumn(table.Schema, table.Name);
			if (identityColumn != null)
			{
				// If the provider's identity column is not among the table's columns (for example,
				// when the column list came back empty), the provider's own object is kept, so
				// IdentityColumn is still set.
				tableSchema.IdentityColumn = tableSchema.Columns.Find(identityColumn.Name) ?? identityColumn;
			}
			return tableSchema;
		}

		public iDatabase.Table.ColumnCollection Columns { get; set; }
		public iDatabase.Table.PrimaryKeyCollection PrimaryKeys { get; set; }
		public iDatabase.Table.ForeignKeyCollection ForeignKeys { get; set; }
		public iDatabase.Table.IndexCollection Indexes { get; set; }
		/// <summary>
		/// Not set by GetSchema. TableChangeScriptBuilder.IsIdentity reads IdentitySpec.ColumnName
		/// first and falls back to IdentityColumn.Name only when that is null.
		/// </summary>
		public iDatabase.Table.IdentitySpecification IdentitySpec { get; set; }
		public iDatabase.Table.Column IdentityColumn { get; set; }
		/// <summary>
		/// Not filled by GetSchema. AppendCreateTableScript looks up a default's constraint name
		/// here by column name; with no match, the default is written without a name.
		/// </summary>
		public List<iDatabase.Table.ColumnDefaultConstraint> ColumnDefaultConstraints { get; set; }
	}

	public class TableSchemaCollection : List<TableSchema>
	{
	}
	#endregion

	#region ViewSchema
	public class ViewSchema : iDatabase.View
	{
		public ViewSchema()
		{
			this.Columns = new iDatabase.Table.ColumnCollection();
		}

		/// <summary>
		/// Copies Schema, Name and Description only. HelpText and Columns are not taken from the
		/// base view.
		/// </summary>
		public ViewSchema(iDatabase.View view)
			: this()
		{
			this.Schema = view.Schema;
			this.Name = view.Name;
			this.Description = view.Description;
		}

		public iDatabase.Table.ColumnCollection Columns { get; set; }
		/// <summary>
		/// new hides the base HelpText with a serializable subclass. Code that holds this object
		/// through an iDatabase.View reference reads the base member, not this one.
		/// </summary>
		public new ViewSchemaHelpText HelpText { get; set; }
	}

	public class ViewSchemaCollection : List<ViewSchema>
	{
	}
	#endregion

	#region FunctionSchema
	public class FunctionSchema : iDatabase.Function
	{
		public FunctionSchema()
		{
			this.Parameters = new FunctionSchemaParameterCollection();
		}

		public FunctionSchema(iDatabase.Function function)
			: this()
		{
			// Unlike the table and view copies, this copies Type but not Description.
			this.Schema = function.Schema;
			this.Name = function.Name;
			this.Type = function.Type;
		}

		public FunctionSchemaParameterCollection Parameters { get; set; }
		public new FunctionSchemaHelpText HelpText { get; set; }
	}

	public class FunctionSchemaCollection : List<FunctionSchema>
	{
	}

	public class FunctionSchemaParameterCollection : iDatabase.Function.ParameterCollection
	{
	}
	#endregion

	#region ProcedureSchema
	public class ProcedureSchema : iDatabase.Procedure
	{
		public ProcedureSchema()
		{
			this.Parameters = new ProcedureSchemaParameterCollection();
		}

		public ProcedureSchema(iDatabase.Procedure procedure)
			: this()
		{
			// Only Schema and Name are copied; parameters and help text start unset or empty.
			this.Schema = procedure.Schema;
			this.Name = procedure.Name;
		}

		public ProcedureSchemaParameterCollection Parameters { get; set; }
		public new ProcedureSchemaHelpText HelpText { get; set; }
	}

	public class ProcedureSchemaCollection : List<ProcedureSchema>
	{
	}

	public class ProcedureSchemaParameterCollection : iDatabase.Procedure.ParameterCollection
	{
	}
	#endregion

	#region help text
	/// <summary>
	/// The source of a view, function or procedure as kept in a schema; only the lines are
	/// serialized.
	/// </summary>
	public abstract class SchemaHelpText : iDatabase.IHelpText
	{
		protected SchemaHelpText()
		{
		}

		/// <summary>
		/// helpText may be null; Lines then stays null and Text reports an empty string.
		/// </summary>
		protected SchemaHelpText(iDatabase.HelpText helpText)
		{
			this.Lines = helpText?.Lines;
		}

		public string[] Lines { get; set; }

		[XmlIgnore]
		public string Text
		{
			// Lines are joined with CRLF. For example, {"CREATE VIEW v", "AS SELECT 1"} gives
			// "CREATE VIEW v\r\nAS SELECT 1".
			get { return this.Lines == null ? string.Empty : string.Join("\r\n", this.Lines); }
		}

		/// <summary>
		/// A fresh iDatabase.HelpText is built from Lines on each call, and the conversion is left
		/// entirely to that class.
		/// </summary>
		public string ToAlterCommandText()
		{
			return new iDatabase.HelpText(this.Lines).ToAlterCommandText();
		}

		public override string ToString()
		{
			return this.Text;
		}
	}

	public class ViewSchemaHelpText : SchemaHelpText
	{
		/// <summary>
		/// XmlSerializer needs a public parameterless constructor to rebuild the object when
		/// reading.
		/// </summary>
		public ViewSchemaHelpText() { }
		public ViewSchemaHelpText(iDatabase.View.HelpText helpText) : base(helpText) { }
	}

	public class FunctionSchemaHelpText : SchemaHelpText
	{
		public FunctionSchemaHelpText() { }
		public FunctionSchemaHelpText(iDatabase.Function.HelpText helpText) : base(helpText) { }
	}

	public class ProcedureSchemaHelpText : SchemaHelpText
	{
		public ProcedureSchemaHelpText() { }
		public ProcedureSchemaHelpText(iDatabase.Procedure.HelpText helpText) : base(helpText) { }
	}
	#endregion
}
