/*
 * Produces CREATE TABLE text for the embedded engine. The constructor gives the chosen version to
 * a new SQLiteDatabaseScriptExpressionBuilder that goes to the base class. GetCreateTableScript
 * then asks the base class's ExpressionBuilder for one clause per column and closes the last
 * column line with AddPrimaryKeysIfExists. Whether the identity column is the whole key decides if
 * the key is written inline or as a table-level clause. Here checkExists only changes indentation;
 * no existence test is written.
 */
namespace TalvaRel.Data.Provider
{
    using System;
    using System.Text;

    using TalvaRel.Data.Database.Scripting;
    using TalvaRel.Data.Database.Schema;
    using TalvaRel.Data.Provider.SQLite;

    /// <summary>
    /// Builds CREATE TABLE scripts for the embedded engine; table names are written without a
    /// schema prefix.
    /// </summary>
    public class SQLiteDatabaseScriptGenerator : ScriptGeneratorBase
    {
        private SQLiteDatabaseScriptVersions sqliteDatabaseScriptVersion;

        /// <summary>
        /// Defaults to SQLite3, and the same version value reaches the expression builder that
        /// writes each column's type.
        /// </summary>
        public SQLiteDatabaseScriptGenerator(SQLiteDatabaseScriptVersions sqliteDatabaseScriptVersion = SQLiteDatabaseScriptVersions.SQLite3)
            : base(new SQLiteDatabaseScriptExpressionBuilder(sqliteDatabaseScriptVersion))
        {
            this.sqliteDatabaseScriptVersion = sqliteDatabaseScriptVersion;
        }
        public override bool IsSchemaQualified => false;

        public override string GetCreateTableScript(TableSchema table, bool checkExists)
        {
            StringBuilder sbCreateTableScript = new StringBuilder();

            // Any "]" in the name is doubled so the name stays one bracketed identifier; no schema
            // is written, in line with IsSchemaQualified being false.
            sbCreateTableScript.AppendFormat("CREATE TABLE [{0}] (\r\n", table.Name?.Replace("]", "]]"));

            var primaryKeys = table.PrimaryKeys;
            var identityColumn = table.IdentityColumn;
            // True only when there is exactly one key, that key lists exactly one column and
            // Contains finds the identity column. In that case the expression builder already
            // writes PRIMARY KEY inline, so null is passed below to suppress the table-level
            // clause.
            bool identityIsKey = identityColumn != null && primaryKeys != null && primaryKeys.Count == 1 && primaryKeys[0].Columns?.Count == 1 && primaryKeys.Contains(identityColumn);

            // With checkExists the body is indented one level deeper, matching a surrounding
            // existence-check block.
            int tabIndent = checkExists ? 2 : 1;

            string columnExpression = null;
            iDatabase.Table.Column column = null;

            // With no columns this loop never runs, so no primary key clause is written and the
            // text is just "CREATE TABLE [name] (" followed by a line break and ")".
            for (int i = 0; i < table.Columns.Count; i++)
            {
                column = table.Columns[i];
                // The identity flag is set only for the column equal to table.IdentityColumn; the
                // builder then writes INTEGER for integer types and adds PRIMARY KEY.
                columnExpression = this.ExpressionBuilder.ToColumnExpression(column, (identityColumn != null && column.Equals(identityColumn)));
                // The last column line carries the table-level primary key clause in place of the
                // trailing comma, unless the key is the identity column alone, which carries it
                // inline.
                sbCreateTableScript.AppendFormat("{2}{0}{1}\r\n", columnExpression, (i < table.Columns.Count - 1) ? "," : AddPrimaryKeysIfExists(identityIsKey ? null : primaryKeys), Tab(tabIndent));
            }

            // The closing parenthesis sits one level less indented than the column lines: one tab
            // with checkExists, none without.
            tabIndent = checkExists ? 1 : 0;

            // The script ends at ")", with no statement terminator or trailing line break.
            sbCreateTableScript.AppendFormat("{0})", Tab(tabIndent));

            return sbCreateTableScript.ToString();
        }

        private string AddPrimaryKeysIfExists(iDatabase.Table.PrimaryKeyCollection primaryKeys)
        {
            // No keys returns an empty string, so the last column line ends with no comma at all.
            if (primaryKeys == null || primaryKeys.Count == 0)
                return "";

            // Starts with a comma because it follows the last column line directly.
            StringBuilder sbPrimaryKeys = new StringBuilder(",\r\nPRIMARY KEY (");

            // Each key's ColumnNames is appended unchanged, joined by commas without spaces; keys
            // with "Id" and "Code" give "PRIMARY KEY (Id,Code)".
            for (int i = 0; i < primaryKeys.Count; i++)
                sbPrimaryKeys.AppendFormat("{0}{1}", primaryKeys[i].ColumnNames, (i < primaryKeys.Count - 1) ? "," : "");

            // This line break plus the one the column format adds leaves a blank line before the
            // closing parenthesis.
            sbPrimaryKeys.Append(")\r\n");

            return sbPrimaryKeys.ToString();
        }

        #region not supported
        // Only CREATE TABLE is scripted for SQLite; the other scripts are not written for it.
        public override string GenerateChangeScript(DatabaseSchema sourceDatabaseSchema, DatabaseSchema destinationDatabaseSchema, ChangeScriptOptions changeScriptOptions) => throw new NotSupportedException();
        public override string GetCreateSchemaScript(iDatabase.Schema schema, bool checkExists) => throw new NotSupportedException();
        public override string GetDropSchemaScript(string schema, bool checkExists) => throw new NotSupportedException();
        public override string GetDropTableScript(string schema, string tableName, bool checkExists) => throw new NotSupportedException();
        public override string GetCreateTableForeignKeysScript(TableSchema table, bool checkExists) => throw new NotSupportedException();
        public override string GetCreateTableForeignKeyScript(iDatabase.Table.ForeignKey foreignKey, bool checkExists) => throw new NotSupportedException();
        public override string GetDropTableColumnScript(string schema, string tableName, string columnName, bool checkExists) => throw new NotSupportedException();
        public override string GetCreateTableIndexesScript(TableSchema table, bool checkExists) => throw new NotSupportedException();
        public override string GetDropTableIndexesScript(TableSchema table, bool checkExists) => throw new NotSupportedException();
        public override string GetCreateTableIndexScript(iDatabase.Table.Index index, bool checkExists) => throw new NotSupportedException();
        public override string GetDropTableIndexScript(iDatabase.Table.Index index, bool checkExists) => throw new NotSupportedException();
        public override string GetCreateViewScript(ViewSchema view, bool checkExists) => throw new NotSupportedException();
        public override string GetAlterViewScript(ViewSchema view, bool checkExists) => throw new NotSupportedException();
        public override string GetDropViewScript(string schema, string viewName, bool checkExists) => throw new NotSupportedException();
        public override string GetCreateFunctionScript(FunctionSchema function, bool checkExists) => throw new NotSupportedException();
        public override string GetAlterFunctionScript(FunctionSchema function, bool checkExists) => throw new NotSupportedException();
        public override string GetDropFunctionScript(string schema, string functionName, bool checkExists) => throw new NotSupportedException();
        public override string GetCreateProcedureScript(ProcedureSchema procedure, bool checkExists) => throw new NotSupportedException();
        public override string GetAlterProcedureScript(ProcedureSchema procedure, bool checkExists) => throw new NotSupportedException();
        public override string GetDropProcedureScript(string schema, string procedureName, bool checkExists) => throw new NotSupportedException();
        public override string GetInsertTableDataScript(System.Data.DataTable dataTable, string schema, string tableName, bool identityInsert) => throw new NotSupportedException();
        #endregion

        /// <summary>
        /// Nothing to release; the only state is the version value.
        /// </summary>
        public override void Dispose()
        {
        }
    }
}
