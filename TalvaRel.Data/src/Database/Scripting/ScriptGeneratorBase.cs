/*
 * Defines the contract that provider script generators fill in. One call builds a whole change
 * script from two schemas, and the others return create, alter, drop and insert text for single
 * objects. The base keeps the expression builder passed to the constructor and offers space and
 * tab helpers. Drop overloads that take iDatabase objects unpack schema and name and forward to
 * the abstract string-based versions, so a derived class implements each of those drops once.
 */
using System.Data;
using TalvaRel.Data.Database.Schema;

namespace TalvaRel.Data.Database.Scripting
{
    public abstract class ScriptGeneratorBase : IScriptGenerator, System.IDisposable
    {
        /// <summary>
        /// Set once in the constructor and afterwards only read, through ExpressionBuilder.
        /// </summary>
        IScriptExpressionBuilder scriptExpressionBuilder;

        public ScriptGeneratorBase(IScriptExpressionBuilder scriptExpressionBuilder)
        {
            this.scriptExpressionBuilder = scriptExpressionBuilder;
        }

        /// <summary>
        /// One tab character, via Tab(true).
        /// </summary>
        protected string TAB { get { return Tab(true); } }
        protected IScriptExpressionBuilder ExpressionBuilder { get { return this.scriptExpressionBuilder; } }
        protected string Spc(bool spc = true)
        {
            return Spc(spc ? 1 : 0);
        }
        /// <summary>
        /// Uses the same padding rule as ScriptBuilder: Spc(2) gives two spaces, and zero or less
        /// gives null.
        /// </summary>
        protected string Spc(int spcs)
        {
            if (spcs <= 0)
                return null;
            return " ".PadRight(spcs, ' ');
        }
        /// <summary>
        /// Unlike ScriptBuilder.Tab, the flag has no default value here.
        /// </summary>
        protected string Tab(bool tab)
        {
            return Tab(tab ? 1 : 0);
        }

        protected string Tab(int tabs)
        {
            if (tabs <= 0)
                return null;
            return "\t".PadRight(tabs, '\t');
        }

        public abstract bool IsSchemaQualified { get; }
        public abstract string GenerateChangeScript(DatabaseSchema sourceDatabaseSchema, DatabaseSchema destinationDatabaseSchema, ChangeScriptOptions changeScriptOptions);
        public abstract string GetCreateSchemaScript(iDatabase.Schema schema, bool checkExists);
        public abstract string GetDropSchemaScript(string schema, bool checkExists);
        public abstract string GetCreateTableScript(TableSchema table, bool checkExists);
        public abstract string GetDropTableScript(string schema, string tableName, bool checkExists);
        /// <summary>
        /// Forwards the table's schema and name. The column, view, function and procedure drop
        /// overloads follow the same pattern.
        /// </summary>
        public string GetDropTableScript(iDatabase.Table table, bool checkExists) { return GetDropTableScript(table.Schema, table.Name, checkExists); }
        /// <summary>
        /// Returns null, meaning no script, unless a provider overrides it, so callers must allow
        /// for null.
        /// </summary>
        public virtual string GetCreateUserDefinedTableTypeScript(TableSchema tableType) { return null; }
        public abstract string GetCreateTableForeignKeysScript(TableSchema table, bool checkExists);
        public abstract string GetCreateTableForeignKeyScript(iDatabase.Table.ForeignKey foreignKey, bool checkExists);
        /// <summary>
        /// Both foreign-key drop overloads default to null, and the object overload does not
        /// forward to the string one. A provider must therefore override each overload it needs.
        /// </summary>
        public virtual string GetDropTableForeignKeyScript(iDatabase.Table.ForeignKey foreignKey, bool checkExists) { return null; }
        public virtual string GetDropTableForeignKeyScript(string schema, string tableName, string keyName, bool checkExists) { return null; }
        public abstract string GetDropTableColumnScript(string schema, string tableName, string columnName, bool checkExists);
        public string GetDropTableColumnScript(iDatabase.Table table, iDatabase.Table.Column column, bool checkExists) { return GetDropTableColumnScript(table.Schema, table.Name, column.Name, checkExists); }
        public abstract string GetCreateTableIndexesScript(TableSchema table, bool checkExists);
        public abstract string GetDropTableIndexesScript(TableSchema table, bool checkExists);
        public abstract string GetCreateTableIndexScript(iDatabase.Table.Index index, bool checkExists);
        public abstract string GetDropTableIndexScript(iDatabase.Table.Index index, bool checkExists);
        public abstract string GetCreateViewScript(ViewSchema view, bool checkExists);
        public abstract string GetAlterViewScript(ViewSchema view, bool checkExists);
        public abstract string GetDropViewScript(string schema, string viewName, bool checkExists);
        public string GetDropViewScript(iDatabase.View view, bool checkExists) { return GetDropViewScript(view.Schema, view.Name, checkExists); }
        public abstract string GetCreateFunctionScript(FunctionSchema function, bool checkExists);
        public abstract string GetAlterFunctionScript(FunctionSchema function, bool checkExists);
        public abstract string GetDropFunctionScript(string schema, string functionName, bool checkExists);
        public string GetDropFunctionScript(iDatabase.Function function, bool checkExists) { return GetDropFunctionScript(function.Schema, function.Name, checkExists); }
        public abstract string GetCreateProcedureScript(ProcedureSchema procedure, bool checkExists);
        public abstract string GetAlterProcedureScript(ProcedureSchema procedure, bool checkExists);
        public abstract string GetDropProcedureScript(string schema, string procedureName, bool checkExists);
        public string GetDropProcedureScript(iDatabase.Procedure procedure, bool checkExists) { return GetDropProcedureScript(procedure.Schema, procedure.Name, checkExists); }
        public abstract string GetInsertTableDataScript(DataTable dataTable, string schema, string tableName, bool identityInsert);

        /// <summary>
        /// Abstract, so each generator decides what it releases.
        /// </summary>
        public abstract void Dispose();
    }
}
