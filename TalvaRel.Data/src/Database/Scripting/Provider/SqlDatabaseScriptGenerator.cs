/*
 * Produces SQL Server scripts from schema descriptions. GenerateChangeScript compares a source and
 * a destination schema and emits one script. It creates what exists only in the source and alters
 * functions, views and procedures whose normalized definition text differs. Objects found only in
 * the destination are dropped when the options allow it. The body is wrapped in an optional
 * header, USE statement, data-loss guard and transaction. The other methods script a single
 * object: table work goes through a new TableChangeScriptBuilder per call, while schemas, types,
 * routines and inserts are built with ScriptBuilder using the current options' batch separator.
 * GenerateChangeScript replaces the stored options and helper generators, so single-object calls
 * made after it use the options of the last run.
 */
using System;
using System.Collections.Generic;
using static TalvaRel.Data.iDatabase;
using System.Data;
using System.Text;
using TalvaRel.Data.Database.Schema;

namespace TalvaRel.Data.Database.Scripting.Provider
{
	public class SqlDatabaseScriptGenerator : ScriptGeneratorBase
	{
		/// <summary>
		/// Line break used in the header and USE statement text of the change script.
		/// </summary>
		protected const string NL = "\r\n";

		/// <summary>
		/// Resolved options. Every single-object method reads its batch separator from here, and
		/// GenerateChangeScript overwrites this value.
		/// </summary>
		private ChangeScriptOptions changeScriptOptions;
		private SqlDatabaseScriptServerVersions serverVersion;
        /// <summary>
        /// The constructor creates this with true. Each GenerateChangeScript run replaces it with
        /// one built from PreventDataLoss. The same instance is handed to every
        /// TableChangeScriptBuilder, and its CanCauseDataLoss is later checked when the script
        /// header and footer are written.
        /// </summary>
        private DataLossPreventionScriptGenerator dataLossPreventionScriptGenerator;
        /// <summary>
        /// This field and the next are assigned only in GenerateChangeScript. They collect altered
        /// views and procedures so a refresh script can follow the main body.
        /// </summary>
        private ViewChangeManagementScriptGenerator viewChangeManagementGenerator;
        private ProcedureChangeManagementScriptGenerator procedureChangeManagementGenerator;

        /// <summary>
        /// Hashes a normalized comparable form of a routine definition. Equal hashes for source and
        /// destination mean the routine is treated as unchanged and no alter is scripted.
        /// </summary>
        private static int GetHashCode(IHelpText helpText)
        {
            return iDatabase.GetComparableString(helpText, true, true, true).GetHashCode();
        }

        /// <summary>
        /// Defaults to SQL2008R2. The base class gets an expression builder for the same version,
        /// so column definitions follow the version given here.
        /// </summary>
        public SqlDatabaseScriptGenerator(SqlDatabaseScriptServerVersions serverVersion = SqlDatabaseScriptServerVersions.SQL2008R2, ChangeScriptOptions changeScriptOptions = null)
            : base(new SqlDatabaseScriptExpressionBuilder(serverVersion))
		{
			this.serverVersion = serverVersion;
		    this.dataLossPreventionScriptGenerator = new DataLossPreventionScriptGenerator(true);
		    this.changeScriptOptions = changeScriptOptions ?? new ChangeScriptOptions();
		}

        public override bool IsSchemaQualified
        {
            get { return true; }
        }

	    public override string GenerateChangeScript(DatabaseSchema sourceDatabaseSchema, DatabaseSchema destinationDatabaseSchema,
	                                                ChangeScriptOptions changeScriptOptions)
	    {
            // Options are resolved in this order: the argument, then the stored options, then new
            // defaults. The parameter is reassigned so the rest of the method uses the resolved
            // object.
            this.changeScriptOptions = changeScriptOptions ?? this.changeScriptOptions ?? new ChangeScriptOptions();
            changeScriptOptions = this.changeScriptOptions;
	        
            // Helpers are rebuilt on each run, so data-loss state and refresh registrations from
            // an earlier run do not carry into this script.
            this.dataLossPreventionScriptGenerator = new DataLossPreventionScriptGenerator(this.changeScriptOptions.PreventDataLoss);
            this.viewChangeManagementGenerator = new ViewChangeManagementScriptGenerator(this.changeScriptOptions.BatchSeparator);
            this.procedureChangeManagementGenerator = new ProcedureChangeManagementScriptGenerator(this.changeScriptOptions.BatchSeparator);

            ChangeScriptBuilder scriptBuilder = new ChangeScriptBuilder(changeScriptOptions);

            //Create Schema
            for (int i = 0; i < sourceDatabaseSchema.Schemas.Count; i++)
            {
                iDatabase.Schema schema = sourceDatabaseSchema.Schemas[i];
                // Source schemas missing from the destination are created without an existence
                // check. dbo is never created.
                if (!destinationDatabaseSchema.Schemas.Contains(schema) && !schema.Name.Equals("dbo", StringComparison.OrdinalIgnoreCase))
                {
                    scriptBuilder.Append(this.GetCreateSchemaScript(schema, false));
                }
            }

	        //Create User-Defined Table Types
	        for (int i = 0; i < sourceDatabaseSchema.TableTypes.Count; i++)
	        {
	            TableSchema tableType = sourceDatabaseSchema.TableTypes[i];
	            // Table types are only created when missing. A type that exists on both sides is
	            // neither compared nor altered here.
	            if (destinationDatabaseSchema.TableTypes.IndexOf(tableType) < 0)
	            {
	                scriptBuilder.Append(this.GetCreateUserDefinedTableTypeScript(tableType));
	            }
	        }

            // Both schemas and the options go into the helper, and the table builder reads all
            // table and referential differences from it.
            var sqlDatabaseChangeScriptHelper = new SqlDatabaseChangeScriptHelper(sourceDatabaseSchema, destinationDatabaseSchema, changeScriptOptions);

            //Create/Modify Tables and referential constraints
            var tableScriptBuilder = new TableChangeScriptBuilder(this, this.ExpressionBuilder, changeScriptOptions, this.dataLossPreventionScriptGenerator, this.serverVersion);
            tableScriptBuilder.Append(sqlDatabaseChangeScriptHelper);
            // The table builder's dependency drop output goes ahead of its main table changes. Its
            // deferred drops and creates are held back until after the routines.
            scriptBuilder.Append(tableScriptBuilder.DependencyDrop);
            scriptBuilder.Append(tableScriptBuilder);
            
            //Functions
            for (int i = 0; i < sourceDatabaseSchema.Functions.Count; i++)
            {
                FunctionSchema function = sourceDatabaseSchema.Functions[i];
                int index = destinationDatabaseSchema.Functions.IndexOf(function);
                // A missing function is created. An existing one is altered only when its hashed
                // definition differs. Both paths first add the header options.
                if (index < 0)
                {
                    scriptBuilder.AppendHeaderOptions();
                    scriptBuilder.Append(GetCreateFunctionScript(function, false));
                }
                else
                {
                    FunctionSchema destFunction = destinationDatabaseSchema.Functions[index];
                    if (GetHashCode(function.HelpText) != GetHashCode(destFunction.HelpText))
                    {
                        scriptBuilder.AppendHeaderOptions();
                        scriptBuilder.Append(GetAlterFunctionScript(function, false));
                    }
                }
            }
            // Drops run only for functions in the destination that Contains does not find in the
            // source list. No existence check is emitted.
            if (changeScriptOptions.DropFunctionsWhenOnlyInTargetSchema)
            {
                for (int i = 0; i < destinationDatabaseSchema.Functions.Count; i++)
                {
                    FunctionSchema function = destinationDatabaseSchema.Functions[i];
                    if (!sourceDatabaseSchema.Functions.Contains(function))
                    {
                        scriptBuilder.Append(GetDropFunctionScript(function, false));
                    }
                }
            }

            //views
            for (int i = 0; i < sourceDatabaseSchema.Views.Count; i++)
            {
                ViewSchema view = sourceDatabaseSchema.Views[i];
                int index = destinationDatabaseSchema.Views.IndexOf(view);
                if (index < 0)
                {
                    scriptBuilder.AppendHeaderOptions();
                    scriptBuilder.Append(GetCreateViewScript(view, false));
                }
                else
                {
                    ViewSchema destView = destinationDatabaseSchema.Views[index];
                    if (GetHashCode(view.HelpText) != GetHashCode(destView.HelpText))
                    {
                        scriptBuilder.AppendHeaderOptions();
                        scriptBuilder.Append(GetAlterViewScript(view, false));
                        // The altered view is recorded so its refresh is scripted after the
                        // transaction ends.
                        this.viewChangeManagementGenerator.Register(view.Schema, view.Name);
                    }
                }
            }
            if (changeScriptOptions.DropViewsWhenOnlyInTargetSchema)
            {
                for (int i = 0; i < destinationDatabaseSchema.Views.Count; i++)
                {
                    ViewSchema view = destinationDatabaseSchema.Views[i];
                    if (!sourceDatabaseSchema.Views.Contains(view))
                    {
                        scriptBuilder.Append(GetDropViewScript(view, false));
                    }
                }
            }

            //procedures
            for (int i = 0; i < sourceDatabaseSchema.Procedures.Count; i++)
            {
                ProcedureSchema procedure = sourceDatabaseSchema.Procedures[i];
                int index = destinationDatabaseSchema.Procedures.IndexOf(procedure);
                if (index < 0)
                {
                    scriptBuilder.AppendHeaderOptions();
                    scriptBuilder.Append(GetCreateProcedureScript(procedure, false));
                }
                else
                {
                    ProcedureSchema destProcedure = destinationDatabaseSchema.Procedures[index];
                    if (GetHashCode(procedure.HelpText) != GetHashCode(destProcedure.HelpText))
                    {
                        scriptBuilder.AppendHeaderOptions();
                        scriptBuilder.Append(GetAlterProcedureScript(procedure, false));
                        // The altered procedure is recorded so its refresh is scripted after the
                        // transaction ends.
                        this.procedureChangeManagementGenerator.Register(procedure.Schema, procedure.Name);
                    }
                }
            }
            if (changeScriptOptions.DropProceduresWhenOnlyInTargetSchema)
            {
                for (int i = 0; i < destinationDatabaseSchema.Procedures.Count; i++)
                {
                    ProcedureSchema procedure = destinationDatabaseSchema.Procedures[i];
                    if (!sourceDatabaseSchema.Procedures.Contains(procedure))
                    {
                        scriptBuilder.Append(GetDropProcedureScript(procedure, false));
                    }
                }
            }

            //referential cleanup & rebuild
            scriptBuilder.Append(tableScriptBuilder.DeferredDrop);
            // The deferred creates come after the deferred drops and after all routines have been
            // scripted, so they are emitted late in the body, just before any schema drops.
            scriptBuilder.Append(tableScriptBuilder.DeferredCreate);

            //Drop Schema
            if (changeScriptOptions.DropSchemaWhenOnlyInTargetSchema)
            {
                // These schema names are never dropped, compared without regard to case.
                string[] skip = new string[] { "dbo", "guest", "INFORMATION_SCHEMA", "sys" };
                for (int i = 0; i < destinationDatabaseSchema.Schemas.Count; i++)
                {
                    iDatabase.Schema schema = destinationDatabaseSchema.Schemas[i];
                    bool found = false;
                    for (int j = 0; j < skip.Length; j++)
                    {
                        if (skip[j].Equals(schema.Name, StringComparison.OrdinalIgnoreCase))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found && !sourceDatabaseSchema.Schemas.Contains(schema))
                    {
                        scriptBuilder.Append(this.GetDropSchemaScript(schema.Name, false));
                    }
                }
            }

	        // When nothing differs, null is returned rather than an empty string, and no header or
	        // transaction is written.
	        if (scriptBuilder.Length > 0)
	        {
	            DateTime generatedOn = DateTime.Now;
	            StringBuilder sb2 = new StringBuilder();
                if (changeScriptOptions.IncludeDescriptiveHeaders)
                {
                    // The timestamp uses the "d MMMM yyyy, HH:mm:ss" pattern with the local clock.
                    sb2.AppendFormat("/* Script Generated on {0:d MMMM yyyy, HH:mm:ss} */{1}{1}", generatedOn, NL);
                    sb2.AppendFormat("/* To prevent any potential data loss issues, you should review this script in detail before executing it.*/{0}{0}", NL);
                }

                if (changeScriptOptions.PreventDataLoss)
                {
                    // With PreventDataLoss, SET NOEXEC OFF is written both before the body and
                    // after the commit.
                    sb2.AppendLine("SET NOEXEC OFF;");
                }

                if (changeScriptOptions.UseDatabaseStatement)
                {
                    // USE is followed by the batch separator, so the rest runs in a new batch
                    // against the destination database.
                    sb2.AppendFormat("USE [{0}]{1}{2}{1}{1}", destinationDatabaseSchema.Database.Name, NL, changeScriptOptions.BatchSeparator);
                }

                // The protection script is included only when the table changes marked a possible
                // data loss.
                if (this.dataLossPreventionScriptGenerator.CanCauseDataLoss)
	            {
                    sb2.AppendLine(this.dataLossPreventionScriptGenerator.GenerateDataLossProtectionScript());
	            }
                
                // The transaction name comes from the generation time down to the minute, using
                // the yyyyMMdd_HHmm pattern.
                string transactionName = "ChangeScript_" + String.Format("{0:yyyyMMdd_HHmm}", generatedOn);

                if (changeScriptOptions.UseTransaction)
                {
                    // XACT_ABORT ON makes SQL Server roll back the whole transaction on a runtime
                    // error. WITH MARK names the transaction in the log. The time is written as
                    // "h:mmt" in lower case, for example "2:05p".
                    sb2.AppendLine("SET XACT_ABORT ON;");
                    sb2.AppendLine("BEGIN TRANSACTION " + transactionName);
                    sb2.AppendLine(String.Format("\tWITH MARK N'Change script Transaction for [{0}] generated on {1:d MMMM yyyy} at {2}';", destinationDatabaseSchema.Database.Name, generatedOn, generatedOn.ToString("h:mmt").ToLower()));
                }
                else
                {
                    // Without a transaction, a batch separator starts the body instead.
                    sb2.Append(changeScriptOptions.BatchSeparator);
                }

                sb2.Append(scriptBuilder.ToString());
                
                if (changeScriptOptions.PreventDataLoss && this.dataLossPreventionScriptGenerator.CanCauseDataLoss)
                {
                    // Severity 1 makes this an informational message. It is only written when data
                    // loss was both possible and guarded against.
                    sb2.AppendLine("raiserror('Notice: Due to data loss that could have occured, however validated and deemed safe, the transaction will be committed.', 1, 1);");
                }

                if (changeScriptOptions.UseTransaction)
                {
                    sb2.AppendLine("COMMIT TRANSACTION " + transactionName + ";");
                }

                if (changeScriptOptions.PreventDataLoss)
                {
                    sb2.AppendLine("SET NOEXEC OFF;");
                }

                // View and procedure refresh scripts come after the commit and after NOEXEC is
                // reset, outside the transaction.
                if (this.viewChangeManagementGenerator.RefreshRequired)
                {
                    sb2.AppendLine(this.viewChangeManagementGenerator.GenerateRefreshScript());
                }

                if (this.procedureChangeManagementGenerator.RefreshRequired)
                {
                    sb2.AppendLine(this.procedureChangeManagementGenerator.GenerateRefreshScript());
                }

                return sb2.ToString();
	        }

	        return null;
	    }

        public override string GetCreateSchemaScript(iDatabase.Schema schema, bool checkExists)
        {
            ScriptBuilder sb = new ScriptBuilder(this.changeScriptOptions.BatchSeparator);
            if (checkExists)
            {
                // With checkExists, CREATE SCHEMA runs through sp_executesql under a sys.schemas
                // check, because SQL Server needs CREATE SCHEMA to start its batch. Otherwise a
                // batch separator is written before it for the same reason.
                sb.AppendFormat("IF NOT EXISTS (SELECT * FROM sys.schemas WHERE name = N'{0}')\r\n", schema);
                sb.AppendFormat("\tEXEC sys.sp_executesql N'CREATE SCHEMA [{0}] AUTHORIZATION [dbo]'\r\n", schema);
            }
            else
            {
                sb.AppendBatchSeparator(true);
                sb.AppendFormat("CREATE SCHEMA [{0}] AUTHORIZATION [dbo]", schema);
            }
            sb.AppendBatchSeparator(true);

            return sb.ToString();
        }

        public override string GetDropSchemaScript(string schema, bool checkExists)
        {
            ScriptBuilder sb = new ScriptBuilder(this.changeScriptOptions.BatchSeparator);
            if (checkExists)
            {
                sb.AppendFormat("IF EXISTS (SELECT * FROM sys.schemas WHERE name = N'{0}')\r\n", schema);
            }
            // Tab(checkExists) indents the DROP under the IF line when the existence check is
            // written.
            sb.AppendFormat("{1}DROP SCHEMA [{0}]", schema, Tab(checkExists));
            sb.AppendBatchSeparator(false);

            return sb.ToString();
        }

		public override string GetCreateTableScript(TableSchema table, bool checkExists)
		{
            // A new builder is made per call, but it gets the shared options, expression builder,
            // data-loss generator and server version.
            var sqlScriptGenerator = new TableChangeScriptBuilder(this, this.ExpressionBuilder, this.changeScriptOptions, this.dataLossPreventionScriptGenerator, this.serverVersion);

            sqlScriptGenerator.AppendCreateTableScript(table, checkExists);
            // The table's indexes are scripted in the same output, straight after the table.
            sqlScriptGenerator.AppendCreateTableIndexesScript(table, checkExists);

            return sqlScriptGenerator.ToString();
		}

		public override string GetDropTableScript(string schema, string tableName, bool checkExists)
		{
            var sqlScriptGenerator = new TableChangeScriptBuilder(this, this.ExpressionBuilder, this.changeScriptOptions, this.dataLossPreventionScriptGenerator, this.serverVersion);
            sqlScriptGenerator.AppendDropTableScript(schema, tableName, checkExists);
				
			return sqlScriptGenerator.ToString();
		}

		public override string GetDropTableColumnScript(string schema, string tableName, string columnName, bool checkExists)
		{
            var sqlScriptGenerator = new TableChangeScriptBuilder(this, this.ExpressionBuilder, this.changeScriptOptions, this.dataLossPreventionScriptGenerator, this.serverVersion);
            sqlScriptGenerator.AppendDropTableColumnScript(schema, tableName, columnName, checkExists);

            return sqlScriptGenerator.ToString();
		}

		public override string GetCreateTableForeignKeysScript(TableSchema table, bool checkExists)
		{
            var sqlScriptGenerator = new TableChangeScriptBuilder(this, this.ExpressionBuilder, this.changeScriptOptions, this.dataLossPreventionScriptGenerator, this.serverVersion);
            sqlScriptGenerator.AppendCreateTableForeignKeysScript(table, checkExists);

            return sqlScriptGenerator.ToString();
		}

		public override string GetCreateTableForeignKeyScript(Table.ForeignKey foreignKey, bool checkExists)
		{
            var sqlScriptGenerator = new TableChangeScriptBuilder(this, this.ExpressionBuilder, this.changeScriptOptions, this.dataLossPreventionScriptGenerator, this.serverVersion);
            sqlScriptGenerator.AppendCreateTableForeignKeyScript(foreignKey, checkExists);

            return sqlScriptGenerator.ToString();
		}

		public override string GetDropTableForeignKeyScript(Table.ForeignKey foreignKey, bool checkExists)
		{
            // A null foreign key passes nulls for schema, table and key name on to the string
            // overload.
            return this.GetDropTableForeignKeyScript(foreignKey?.FkTableSchema, foreignKey?.FkTableName, foreignKey?.FkName, checkExists);
		}

		public override string GetDropTableForeignKeyScript(string schema, string tableName, string keyName, bool checkExists)
		{
            var sqlScriptGenerator = new TableChangeScriptBuilder(this, this.ExpressionBuilder, this.changeScriptOptions, this.dataLossPreventionScriptGenerator, this.serverVersion);
            sqlScriptGenerator.AppendDropTableForeignKeyScript(schema, tableName, keyName, checkExists);

            return sqlScriptGenerator.ToString();
		}

		public override string GetCreateTableIndexesScript(TableSchema table, bool checkExists)
		{
            var sqlScriptGenerator = new TableChangeScriptBuilder(this, this.ExpressionBuilder, this.changeScriptOptions, this.dataLossPreventionScriptGenerator, this.serverVersion);
            sqlScriptGenerator.AppendCreateTableIndexesScript(table, checkExists);

            return sqlScriptGenerator.ToString();
		}

		public override string GetDropTableIndexesScript(TableSchema table, bool checkExists)
		{
            var sqlScriptGenerator = new TableChangeScriptBuilder(this, this.ExpressionBuilder, this.changeScriptOptions, this.dataLossPreventionScriptGenerator, this.serverVersion);
            sqlScriptGenerator.AppendDropTableIndexesScript(table, checkExists);

            return sqlScriptGenerator.ToString();
		}

		public override string GetCreateTableIndexScript(Table.Index index, bool checkExists)
		{
            var sqlScriptGenerator = new TableChangeScriptBuilder(this, this.ExpressionBuilder, this.changeScriptOptions, this.dataLossPreventionScriptGenerator, this.serverVersion);
            sqlScriptGenerator.AppendCreateTableIndexScript(index, checkExists);

            return sqlScriptGenerator.ToString();
		}

		public override string GetDropTableIndexScript(Table.Index index, bool checkExists)
		{
            var sqlScriptGenerator = new TableChangeScriptBuilder(this, this.ExpressionBuilder, this.changeScriptOptions, this.dataLossPreventionScriptGenerator, this.serverVersion);
            sqlScriptGenerator.AppendDropTableIndexScript(index, checkExists);

            return sqlScriptGenerator.ToString();
		}

        public override string GetCreateUserDefinedTableTypeScript(TableSchema tableType)
        {
            ScriptBuilder scriptBuilder = new ScriptBuilder(this.changeScriptOptions.BatchSeparator);

            // Columns here use the lowered raw type name in brackets plus MaxCharLength in
            // parentheses, not the expression builder. A nullable nvarchar column Code of length
            // 10 becomes "[Code] [nvarchar] (10) NULL,".
            scriptBuilder.Append("CREATE TYPE [" + tableType.Schema + "].[" + tableType.Name + "] AS TABLE(");

            string columns = string.Empty;
            
            foreach (Table.Column column in tableType.Columns)
            {
                columns +=
                    "\t[" + column.Name + "]" +
                    " [" + column.DataType.ToLower() + "]" + (string.IsNullOrEmpty(column.MaxCharLength) ? "" : " (" + column.MaxCharLength + ")") +
                    (column.IsNullable ? "" : " NOT") + " NULL,";
            }

            // When there are primary keys, the comma after the last column is kept to separate it
            // from the PRIMARY KEY clause. Columns from every primary key entry are joined into
            // that one clause, and only the keys' trailing comma is trimmed. Without keys, the
            // columns' trailing comma is trimmed instead.
            if (tableType.PrimaryKeys != null && tableType.PrimaryKeys.Count > 0)
            {
                scriptBuilder.Append(columns);
                scriptBuilder.Append("\tPRIMARY KEY CLUSTERED (");

                string keys = string.Empty;

                foreach (Table.PrimaryKey primaryKey in tableType.PrimaryKeys)
                {
                    foreach (Table.IndexedColumn keyColumn in primaryKey.Columns)
                    {
                        keys += "\t[" + keyColumn.ColumnName + "] " + (keyColumn.Ascending ? "ASC" : "DESC") + ",";
                    }
                }

                keys = keys.TrimEnd(new[] { ',' });
                scriptBuilder.Append(keys);
                scriptBuilder.Append(") WITH (IGNORE_DUP_KEY = OFF)");
            }
            else
            {
                columns = columns.TrimEnd(new[] { ',' });
                scriptBuilder.Append(columns);
            }
            scriptBuilder.Append(")");
            scriptBuilder.AppendBatchSeparator(false);

            return scriptBuilder.ToString();
        }

		public override string GetCreateViewScript(ViewSchema view, bool checkExists)
		{
            var scriptBuilder = new ScriptBuilder(this.changeScriptOptions.BatchSeparator);
			
            scriptBuilder.AppendBatchSeparator(true);
            scriptBuilder.Append(view.HelpText.Text);
		    if (checkExists)
		    {
		        // The existence wrapper is applied only after the definition text has been
		        // appended. The closing separator is added after wrapping.
		        scriptBuilder.WrapInIfExist(view, true);
		    }
            scriptBuilder.AppendBatchSeparator(true);

			return scriptBuilder.ToString();
		}

		public override string GetAlterViewScript(ViewSchema view, bool checkExists)
		{
            var scriptBuilder = new ScriptBuilder(this.changeScriptOptions.BatchSeparator);
			
            scriptBuilder.AppendBatchSeparator(true);
			// The stored definition is emitted in its alter form, so an object already in the
			// destination is changed in place.
			scriptBuilder.Append(view.HelpText.ToAlterCommandText());
            if (checkExists)
            {
                scriptBuilder.WrapInIfExist(view, false);
            }
            scriptBuilder.AppendBatchSeparator(true);

			return scriptBuilder.ToString();
		}

		public override string GetDropViewScript(string schema, string viewName, bool checkExists)
		{
            var scriptBuilder = new ScriptBuilder(this.changeScriptOptions.BatchSeparator);
			
            // The DROP text is appended first and wrapped afterwards when checkExists is set. It
            // is followed by a separator call with false, unlike the create and alter scripts.
            scriptBuilder.AppendFormat("{2}DROP VIEW [{0}].[{1}]", schema, viewName, Tab(checkExists));
            if (checkExists)
            {
                scriptBuilder.WrapInIfExist(DatabaseObjectType.View, schema, viewName, false);
            }
            
            scriptBuilder.AppendBatchSeparator(false);

			return scriptBuilder.ToString();
		}
        
        public override string GetCreateFunctionScript(FunctionSchema function, bool checkExists)
        {
            var scriptBuilder = new ScriptBuilder(this.changeScriptOptions.BatchSeparator);
			
            scriptBuilder.AppendBatchSeparator(true);
            scriptBuilder.Append(function.HelpText.Text);
            if (checkExists)
            {
                scriptBuilder.WrapInIfExist(function, true);
            }
            scriptBuilder.AppendBatchSeparator(true);

            return scriptBuilder.ToString();
        }

        public override string GetAlterFunctionScript(FunctionSchema function, bool checkExists)
        {
            var scriptBuilder = new ScriptBuilder(this.changeScriptOptions.BatchSeparator);
			
            scriptBuilder.AppendBatchSeparator(true);
            scriptBuilder.Append(function.HelpText.ToAlterCommandText());
            if (checkExists)
            {
                scriptBuilder.WrapInIfExist(function, false);
            }
            scriptBuilder.AppendBatchSeparator(true);

			return scriptBuilder.ToString();
        }

        public override string GetDropFunctionScript(string schema, string functionName, bool checkExists)
        {
            var scriptBuilder = new ScriptBuilder(this.changeScriptOptions.BatchSeparator);
			
            // Same layout as the view drop: an indented DROP when checkExists, then the existence
            // wrapper, then the separator.
            scriptBuilder.AppendFormat("{2}DROP FUNCTION [{0}].[{1}]", schema, functionName, Tab(checkExists));
            if (checkExists)
            {
                scriptBuilder.WrapInIfExist(DatabaseObjectType.Function, schema, functionName, false);
            }
            
            scriptBuilder.AppendBatchSeparator(false);

			return scriptBuilder.ToString();
        }
        
        public override string GetCreateProcedureScript(ProcedureSchema procedure, bool checkExists)
        {
            var scriptBuilder = new ScriptBuilder(this.changeScriptOptions.BatchSeparator);
			
            scriptBuilder.AppendBatchSeparator(true);
            scriptBuilder.Append(procedure.HelpText.Text);
            if (checkExists)
            {
                scriptBuilder.WrapInIfExist(procedure, true);
            }
            scriptBuilder.AppendBatchSeparator(true);

			return scriptBuilder.ToString();
        }

        public override string GetAlterProcedureScript(ProcedureSchema procedure, bool checkExists)
        {
            var scriptBuilder = new ScriptBuilder(this.changeScriptOptions.BatchSeparator);
			
            scriptBuilder.AppendBatchSeparator(true);
            scriptBuilder.Append(procedure.HelpText.ToAlterCommandText());
            if (checkExists)
            {
                scriptBuilder.WrapInIfExist(procedure, false);
            }
            scriptBuilder.AppendBatchSeparator(true);

			return scriptBuilder.ToString();
        }

        public override string GetDropProcedureScript(string schema, string procedureName, bool checkExists)
        {
            var scriptBuilder = new ScriptBuilder(this.changeScriptOptions.BatchSeparator);
			
            // Same layout as the view and function drops, for procedures.
            scriptBuilder.AppendFormat("{2}DROP PROCEDURE [{0}].[{1}]", schema, procedureName, Tab(checkExists));
            if (checkExists)
            {
                scriptBuilder.WrapInIfExist(DatabaseObjectType.Procedure, schema, procedureName, false);
            }
            scriptBuilder.AppendBatchSeparator(false);

			return scriptBuilder.ToString();
        }

        public override string GetInsertTableDataScript(DataTable dataTable, string schema, string tableName, bool identityInsert)
        {
            // The column list is built once, from the first row. Each row's values come from
            // ExpressionBuilder.ToValueExpression. IDENTITY_INSERT is switched on before the first
            // insert and off after the last. With zero rows, only the batch separator is produced.
            DataRow row = null;
            var scriptBuilder = new ScriptBuilder(this.changeScriptOptions.BatchSeparator);
            ScriptBuilder columns = new ScriptBuilder(this.changeScriptOptions.BatchSeparator);
            ScriptBuilder values = new ScriptBuilder(this.changeScriptOptions.BatchSeparator);
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                row = dataTable.Rows[i];

                if (i == 0)
                {
                    if (identityInsert)
                    {
                        scriptBuilder.AppendFormat("SET IDENTITY_INSERT [{0}].[{1}] ON\r\n", schema, tableName);
                    }
                    columns.Remove(0, columns.Length);
                    for (int j = 0; j < dataTable.Columns.Count; j++)
                    {
                        // Column names are joined with commas as they stand, with no brackets and
                        // no trailing comma after the last.
                        columns.AppendFormat("{0}{1}", dataTable.Columns[j].ColumnName, (j == dataTable.Columns.Count-1) ? "" : ",");
                    }
                }

                values.Remove(0, values.Length);
                for (int j = 0; j < row.ItemArray.Length; j++)
                {
                    values.AppendFormat("{0}{1}", this.ExpressionBuilder.ToValueExpression(row, j), (j == row.ItemArray.Length-1) ? "" : ",");
                }

                // For columns Id and Name in table dbo.T, each row becomes "insert into [dbo].[T]
                // (Id,Name) values (...)" followed by CRLF.
                scriptBuilder.AppendFormat("insert into [{0}].[{1}] ({2}) values ({3})\r\n", schema, tableName, columns, values);

                if (i == dataTable.Rows.Count - 1)
                {
                    if (identityInsert)
                    {
                        scriptBuilder.AppendFormat("SET IDENTITY_INSERT [{0}].[{1}] OFF\r\n", schema, tableName);
                    }
                }
            }

            scriptBuilder.AppendBatchSeparator(false);

            return scriptBuilder.ToString();
        }

		/// <summary>
		/// There is nothing to release; the method does nothing.
		/// </summary>
		public override void Dispose()
		{
		}
	}
}
