/*
 * Collects the tables and columns whose drop would discard data and turns them into a T-SQL
 * preamble that checks each one for data before the rest of the script runs. Callers register
 * objects through the Register overloads, then read CanCauseDataLoss and call
 * GenerateDataLossProtectionScript. Both lists start null and are created on the first
 * registration. The constructor flag decides whether a hit stops the script or only prints a
 * warning.
 */
using TalvaRel.Data.Database.Schema;
using System.Text;

namespace TalvaRel.Data.Database.Scripting
{
    public class DataLossPreventionScriptGenerator
    {
        /// <summary>
        /// Null until the first registration; CanCauseDataLoss treats null and empty alike.
        /// </summary>
        DataLossTables tables;
        DataLossTableColumns columns;
        private bool preventDataLoss = true;

        public DataLossPreventionScriptGenerator(bool preventDataLoss)
        {
            this.preventDataLoss = preventDataLoss;
        }

        public bool CanCauseDataLoss
        {
            get { return (tables != null && tables.Count > 0) || (columns != null && columns.Count > 0); }
        }

        public void Register(TableSchema tableSchema)
        {
            Register(tableSchema.Schema, tableSchema.Name);
        }

        /// <summary>
        /// Registrations with a null or empty table name are ignored. Duplicates are kept and
        /// produce repeated checks.
        /// </summary>
        public void Register(string schemaName, string tableName)
        {
            if (string.IsNullOrEmpty(tableName))
                return;
            if (tables == null)
                tables = new DataLossTables();
            tables.Add(new DataLossTable(schemaName, tableName));
        }

        /// <summary>
        /// A column check needs both a table name and a column name. The schema name is not checked
        /// and is written between the brackets as given.
        /// </summary>
        public void Register(string schemaName, string tableName, string columnName)
        {
            if (string.IsNullOrEmpty(tableName) || string.IsNullOrEmpty(columnName))
                return;
            if (columns == null)
                columns = new DataLossTableColumns();
            columns.Add(new DataLossTableColumn(schemaName, tableName, columnName));
        }

        /// <summary>
        /// Returns null when nothing was registered, so callers can leave the block out.
        /// </summary>
        public string GenerateDataLossProtectionScript()
        {
            if (!CanCauseDataLoss)
                return null;

            StringBuilder script = new StringBuilder();
            // With prevention on, severity 16 raises an error. "set noexec on" then makes SQL
            // Server compile but not run the statements that follow in the session, and "return"
            // leaves the current batch. With prevention off, severity 0 only prints the message
            // and the other two placeholders are empty.
            int severity = this.preventDataLoss ? 16 : 0;
            string noexec = this.preventDataLoss ? "set noexec on;" : "";
            string returnStatement = this.preventDataLoss ? "return;" : "";
            script.AppendLine("----------------------------------------------------------");
            script.AppendLine("--|                 WARNING                            |--");
            script.AppendLine("--|                                                    |--");
            script.AppendLine("--|           Data loss might occur.                   |--");
            script.AppendLine("--|                                                    |--");
            script.AppendLine("--|        You should review this script               |--");
            script.AppendLine("--|        in detail before executing it.              |--");
            script.AppendLine("----------------------------------------------------------");
            script.AppendLine("");
            // Severity 1 is informational, so this banner message alone does not stop execution.
            script.AppendLine("raiserror('Warning! Data loss might occur, You should review this script in detail before executing it.', 1, 1);");
            // For table t in schema dbo the check reads "if exists (select * from [dbo].[t])", so
            // any row triggers the raiserror.
            if (tables != null)
                foreach (DataLossTable table in tables)
                    script.Append(string.Format(@"
if exists (select * from [{0}].[{1}])
begin
    raiserror('Table [{2}].[{3}] contain records that will be lost when it''s dropped.', {4}, 1);
    {5}
    {6}
end
", table.SchemaName, table.TableName, table.SchemaName, table.TableName, severity, noexec, returnStatement));
            // A column counts as holding data only when at least one row has a non-null value in
            // it.
            if (columns != null)
                foreach (DataLossTableColumn column in columns)
                    script.Append(string.Format(@"
if exists (select * from [{0}].[{1}] where [{2}] is not null)
begin
    raiserror('Column [{3}].[{4}].[{5}] contain records that will be lost when it''s dropped.', {6}, 1);
    {7}
    {8}
end
", column.SchemaName, column.TableName, column.ColumnName, column.SchemaName, column.TableName, column.ColumnName, severity, noexec, returnStatement));
            script.Append(@"
");
            return script.ToString();
        }
    }

    public class DataLossTable
    {
        public DataLossTable(string schemaName, string tableName)
        {
            SchemaName = schemaName;
            TableName = tableName;
        }

        public string SchemaName { get; set; }
        public string TableName { get; set; }
    }
    public class DataLossTables : System.Collections.Generic.List<DataLossTable>
    {
    }

    public class DataLossTableColumn : DataLossTable
    {
        public DataLossTableColumn(string schemaName, string tableName, string columnName)
            : base(schemaName, tableName)
        {
            ColumnName = columnName;
        }

        public string ColumnName { get; set; }
    }
    public class DataLossTableColumns : System.Collections.Generic.List<DataLossTableColumn>
    {
    }
}
