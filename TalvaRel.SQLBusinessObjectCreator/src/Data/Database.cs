/*
 * Holds one connection's generation settings and the schema last read through its provider.
 * PopulateSchema asks the provider for a DatabaseSchema of the requested kinds, empties the
 * collections, then rebuilds schemas, tables, views, functions and procedures in that order. It
 * maps provider columns and parameters through ToColumn and ToParameter. Provider must be set
 * before PopulateSchema is called. XmlIgnore keeps the provider, the collections and the schema
 * out of serialized output, so only the settings round-trip.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using TalvaRel.Data;
using TalvaRel.Data.Database.Schema;

namespace TalvaRel.SQLBusinessObjectCreator.Data
{
    /// <summary>
    /// One connection's generation preferences (kept in Preferences.sdo under its Name) together
    /// with the schema read from the connected provider. Only the preference members are
    /// serialized; the provider and the schema are set again on every connect and Generate.
    /// </summary>
    public class Database
    {
        #region Data

        /// <summary>
        /// These collections are created once. PopulateSchema only clears and refills them, so
        /// references taken from the properties stay the same objects across reloads.
        /// </summary>
        private Tables tables = new Tables();
        private Tables views = new Tables();
        private Functions functions = new Functions();
        private Procedures procedures = new Procedures();
        private List<Schema> schemas = new List<Schema>();

        #endregion

        #region Constructors

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to rebuild a saved instance.
        /// </summary>
        public Database() { }

        public Database(string name)
        {
            this.Name = name;
        }

        #endregion

        #region Preferences

        /// <summary>
        /// The connection's display name, "DataSource\[Database]", which keys the preferences.
        /// </summary>
        public string Name { get; set; }
        public string NameSpace { get; set; }
        public string ConnectionStringName { get; set; }
        public bool GenTables { get; set; }
        public bool GenViews { get; set; }
        public bool GenFunctions { get; set; }
        public bool GenProcedures { get; set; }
        public bool GenScripts { get; set; }
        public bool UseNullableTypes { get; set; }
        public AccessModifier AccessModifier { get; set; }

        #endregion

        #region Connection and Schema

        [XmlIgnore]
        public iDatabase Provider { get; set; }

        /// <summary>
        /// The provider's class name, shown beside the namespace in the generated code pane.
        /// </summary>
        [XmlIgnore]
        public string ProviderType
        {
            // Gives an empty string, not an exception, when no provider has been set.
            get { return this.Provider == null ? string.Empty : this.Provider.GetType().Name; }
        }

        [XmlIgnore]
        public Tables Tables { get { return this.tables; } }

        [XmlIgnore]
        public Tables Views { get { return this.views; } }

        [XmlIgnore]
        public Functions Functions { get { return this.functions; } }

        [XmlIgnore]
        public Procedures Procedures { get { return this.procedures; } }

        [XmlIgnore]
        public List<Schema> Schemas { get { return this.schemas; } }

        /// <summary>
        /// The provider's schema as last read by PopulateSchema; written to Schema.sdo on compile.
        /// </summary>
        [XmlIgnore]
        public DatabaseSchema Schema { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the requested object kinds from the provider and maps them to this model. Every
        /// object gets a HelpText (empty when the provider has none), since the writers read its
        /// lines.
        /// </summary>
        public void PopulateSchema(SchemaObjectTypes objectTypes)
        {
            // This check runs before anything is cleared, so a call without a connection leaves
            // the previous schema untouched.
            if (this.Provider == null)
                throw new InvalidOperationException("No database connection to read the schema from.");

            // The provider is queried before the clears, so if this call throws, the old
            // collections remain as they were.
            DatabaseSchema databaseSchema = this.Provider.GetSchemaInfo(objectTypes);

            this.schemas.Clear();
            this.tables.Clear();
            this.views.Clear();
            this.functions.Clear();
            this.procedures.Clear();

            foreach (iDatabase.Schema schema in databaseSchema.Schemas)
            {
                // Schema help text needs one provider call per schema, as table help does. Views,
                // functions and procedures carry theirs inside the returned schema.
                var helpText = this.Provider.GetSchemaHelpText(schema.Name);
                this.schemas.Add(new Schema(schema.Name) { HelpText = new HelpText(helpText == null ? null : helpText.Lines) });
            }

            foreach (TableSchema tableSchema in databaseSchema.Tables)
            {
                var helpText = this.Provider.GetTableHelpText(tableSchema.Schema, tableSchema.Name);
                var table = new Table()
                {
                    Name = tableSchema.Name,
                    SchemaName = tableSchema.Schema,
                    Type = EntityType.Table,
                    HelpText = new HelpText(helpText == null ? null : helpText.Lines)
                };
                // The identity name comes from IdentityColumn first and falls back to
                // IdentitySpec. With neither it is null, and no named column matches it.
                string identityColumnName = tableSchema.IdentityColumn != null ? tableSchema.IdentityColumn.Name : tableSchema.IdentitySpec != null ? tableSchema.IdentitySpec.ColumnName : null;
                foreach (iDatabase.Table.Column column in tableSchema.Columns)
                {
                    // Count + 1 is read before the Add, so columns are numbered 1, 2, 3 in
                    // provider order.
                    Column item = ToColumn(column, table.Columns.Count + 1);
                    item.IsIdentity = column.Name == identityColumnName;
                    // A column is flagged if it belongs to any primary key index. Names are
                    // compared with ==, which is case-sensitive.
                    item.IsPrimaryKey = tableSchema.PrimaryKeys.Any(primaryKey => primaryKey.Columns.Any(indexedColumn => indexedColumn.ColumnName == column.Name));
                    // Only the FK column name is matched, so a column used by several foreign keys
                    // simply gets the flag once.
                    item.IsForeignKey = tableSchema.ForeignKeys.Any(foreignKey => foreignKey.FkColumnName == column.Name);
                    table.Columns.Add(item);
                }
                this.tables.Add(table);
            }

            foreach (ViewSchema viewSchema in databaseSchema.Views)
            {
                var view = new Table()
                {
                    Name = viewSchema.Name,
                    SchemaName = viewSchema.Schema,
                    Type = EntityType.View,
                    HelpText = new HelpText(viewSchema.HelpText == null ? null : viewSchema.HelpText.Lines)
                };
                // Views take only ToColumn's data; their identity and key flags keep their default
                // values.
                foreach (iDatabase.Table.Column column in viewSchema.Columns)
                {
                    view.Columns.Add(ToColumn(column, view.Columns.Count + 1));
                }
                this.views.Add(view);
            }

            foreach (FunctionSchema functionSchema in databaseSchema.Functions)
            {
                // Scalar and Inline map to their own types. Every other provider function type
                // becomes MultiStatementTable.
                var function = new Function()
                {
                    Name = functionSchema.Name,
                    Schema = functionSchema.Schema,
                    Type = functionSchema.Type == iDatabase.Function.Types.Scalar ? Function.Types.Scalar : functionSchema.Type == iDatabase.Function.Types.Inline ? Function.Types.InlineTable : Function.Types.MultiStatementTable,
                    HelpText = new HelpText(functionSchema.HelpText == null ? null : functionSchema.HelpText.Lines)
                };
                foreach (iDatabase.Function.Parameter parameter in functionSchema.Parameters)
                {
                    // Input maps to IN and InputOutput to INOUT; any other provider mode becomes
                    // OUT.
                    Parameter.Modes mode = parameter.Mode == iDatabase.Function.Parameter.Modes.Input ? Parameter.Modes.IN : parameter.Mode == iDatabase.Function.Parameter.Modes.InputOutput ? Parameter.Modes.INOUT : Parameter.Modes.OUT;
                    Parameter item = ToParameter(parameter.Ordinal, parameter.Name, mode, parameter.DataType, parameter.DbType, parameter.UserDefinedType, parameter.IsResult, parameter.MaxCharLength, parameter.NumericPrecision, parameter.NumericScale);
                    // The return value comes as the parameter at position 0.
                    if (item.OrdinalPosition == 0)
                        function.ReturnType = item.DbType;
                    // The position-0 return value stays in Parameters as well as setting
                    // ReturnType.
                    function.Parameters.Add(item);
                }
                this.functions.Add(function);
            }

            foreach (ProcedureSchema procedureSchema in databaseSchema.Procedures)
            {
                // Every procedure is typed StoredProcedure, whatever kind the provider reports.
                var procedure = new Procedure()
                {
                    Name = procedureSchema.Name,
                    Schema = procedureSchema.Schema,
                    Type = Procedure.Types.StoredProcedure,
                    HelpText = new HelpText(procedureSchema.HelpText == null ? null : procedureSchema.HelpText.Lines)
                };
                foreach (iDatabase.Procedure.Parameter parameter in procedureSchema.Parameters)
                {
                    // This is the same mode mapping as for function parameters: Input to IN,
                    // InputOutput to INOUT, and anything else to OUT.
                    Parameter.Modes mode = parameter.Mode == iDatabase.Procedure.Parameter.Modes.Input ? Parameter.Modes.IN : parameter.Mode == iDatabase.Procedure.Parameter.Modes.InputOutput ? Parameter.Modes.INOUT : Parameter.Modes.OUT;
                    procedure.Parameters.Add(ToParameter(parameter.Ordinal, parameter.Name, mode, parameter.DataType, parameter.DbType, parameter.UserDefinedType, parameter.IsResult, parameter.MaxCharLength, parameter.NumericPrecision, parameter.NumericScale));
                }
                this.procedures.Add(procedure);
            }

            // Schema is assigned only after all five collections have been rebuilt.
            this.Schema = databaseSchema;
        }

        /// <summary>
        /// Maps a provider column; the position is counted here, so it runs from 1 whatever base
        /// the provider uses.
        /// </summary>
        private static Column ToColumn(iDatabase.Table.Column column, int ordinalPosition)
        {
            // Copies the provider's values as they are. The provider's IsNullable goes to
            // IsNullAble.
            return new Column()
            {
                Name = column.Name,
                SqlType = column.DataType,
                DbType = column.DbType,
                MaxLength = column.MaxCharLength,
                NumericPrecision = column.NumericPrecision,
                NumericScale = column.NumericScale,
                DefaultValue = column.DefaultValue,
                IsNullAble = column.IsNullable,
                OrdinalPosition = ordinalPosition
            };
        }

        /// <summary>
        /// The SqlDbType is parsed from the provider's type name; a name SqlClient does not know
        /// gives Variant.
        /// </summary>
        private static Parameter ToParameter(int ordinal, string name, Parameter.Modes mode, string dataType, DbType dbType, string userDefinedType, bool isResult, string maxLength, string numericPrecision, string numericScale)
        {
            SqlDbType sqlDbType;
            // The parse ignores case, so "nvarchar" gives SqlDbType.NVarChar. A null name, or one
            // matching no member such as "sysname", gives Variant. A numeric string parses to that
            // number.
            if (!Enum.TryParse(dataType, true, out sqlDbType))
                sqlDbType = SqlDbType.Variant;

            // An empty user-defined type name is stored as null, so readers need only test for
            // null.
            return new Parameter()
            {
                OrdinalPosition = ordinal,
                ParameterName = name,
                ParameterMode = mode,
                SqlType = dataType,
                SqlDbType = sqlDbType,
                DbType = dbType,
                UserDefinedType = string.IsNullOrEmpty(userDefinedType) ? null : userDefinedType,
                IsResult = isResult,
                MaxLength = maxLength,
                NumericPrecision = numericPrecision,
                NumericScale = numericScale
            };
        }

        #endregion
    }
}
