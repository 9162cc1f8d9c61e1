/*
 * Turns schema objects and comparison states into T-SQL text. Append walks a
 * SqlDatabaseChangeScriptHelper's TableState list in three passes. The first drops foreign keys,
 * and the second drops indexes and default constraints of tables that stay, both into
 * DependencyDrop. The third decides, table by table, between a deferred DROP TABLE, a full CREATE,
 * or an in-place alter written to this builder. Each statement is built in a temporary
 * ScriptBuilder, optionally wrapped in an IF guard, ended with the batch separator and then
 * appended to its target, so each output stays a run of complete batches. Names are bracket-quoted
 * and string literals have their quotes doubled through the helpers at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalvaRel.Data.Database.Schema;
using static TalvaRel.Data.Database.Scripting.ChangeScriptHelperBase;

namespace TalvaRel.Data.Database.Scripting.Provider
{
    /// <summary>
    /// Writes the table part of a SQL Server script: CREATE/DROP TABLE, columns, default
    /// constraints, indexes and foreign keys, and the table changes between two schemas. Anything
    /// that must go before the table changes is written to DependencyDrop; table drops and the
    /// foreign keys that reference other tables are held back in DeferredDrop and DeferredCreate.
    /// </summary>
    class TableChangeScriptBuilder : ChangeScriptBuilder
    {
        /// <summary>
        /// Read only by QuoteName, to decide whether names carry their schema; a null generator
        /// means unqualified names.
        /// </summary>
        private SqlDatabaseScriptGenerator generator;
        private IScriptExpressionBuilder expressionBuilder;
        /// <summary>
        /// Given each dropped table and each dropped column before its DROP statement is queued.
        /// </summary>
        private DataLossPreventionScriptGenerator dataLossPreventionScriptGenerator;
        /// <summary>
        /// Compared with SQL2005 to decide whether INCLUDE columns are written for an index.
        /// </summary>
        private SqlDatabaseScriptServerVersions serverVersion;

        public TableChangeScriptBuilder(SqlDatabaseScriptGenerator generator, IScriptExpressionBuilder expressionBuilder, ChangeScriptOptions changeScriptOptions,
                                        DataLossPreventionScriptGenerator dataLossPreventionScriptGenerator, SqlDatabaseScriptServerVersions serverVersion)
            : base(changeScriptOptions)
        {
            this.generator = generator;
            this.expressionBuilder = expressionBuilder;
            this.dataLossPreventionScriptGenerator = dataLossPreventionScriptGenerator;
            this.serverVersion = serverVersion;

            // The side builders share this builder's batch separator, so their text can be spliced
            // in with the main script unchanged.
            DependencyDrop = new ScriptBuilder(this.BatchSeparator);
            DeferredDrop = new ScriptBuilder(this.BatchSeparator);
            DeferredCreate = new ScriptBuilder(this.BatchSeparator);
        }

        /// <summary>
        /// Foreign keys, indexes and default constraints that must be gone before columns are
        /// altered or dropped.
        /// </summary>
        public ScriptBuilder DependencyDrop { get; }
        /// <summary>
        /// Tables only in the target, dropped after views and procedures that may use them.
        /// </summary>
        public ScriptBuilder DeferredDrop { get; }
        /// <summary>
        /// Foreign keys, created once every table they reference exists.
        /// </summary>
        public ScriptBuilder DeferredCreate { get; }

        #region Change script

        /// <summary>
        /// Walks the table states of the helper. Drops always use the target object (the one
        /// that exists in the database), creates use the source object.
        /// </summary>
        public void Append(SqlDatabaseChangeScriptHelper changeScriptHelper)
        {
            // Computed once so the later passes treat the same tables as dropped: their indexes
            // and defaults are not dropped one by one, and they get a DROP TABLE instead of an
            // alter.
            var droppedTables = changeScriptHelper.Tables.WhereDrop().ToList();

            // Foreign keys first, across all tables, because they hold on to the indexes of other
            // tables. A foreign key is always dropped from its own table.
            foreach (TableState table in changeScriptHelper.Tables)
            {
                // Only drops with a Target count, since that is the key in the database. A
                // multi-column key arrives as several entries sharing FkName, so names are made
                // distinct case-insensitively to write one DROP CONSTRAINT per key. For example,
                // FK_A for col1 and fk_a for col2 give a single drop of FK_A.
                var dropped = table.ForeignKeys.WhereDrop().Where(e => e.Target != null).ToList();
                foreach (string keyName in dropped.Select(e => e.Target.FkName).Distinct(StringComparer.InvariantCultureIgnoreCase))
                {
                    // The first entry with that name supplies the schema and name of the table
                    // that owns the key.
                    var foreignKey = dropped.First(e => MatchName(e.Target.FkName, keyName)).Target;
                    AppendDropTableForeignKeyScript(DependencyDrop, foreignKey.FkTableSchema, foreignKey.FkTableName, keyName, false);
                }
            }

            // Indexes and default constraints of tables that stay; a dropped table takes its own
            // with it.
            foreach (TableState table in changeScriptHelper.Tables.Where(e => !droppedTables.Contains(e)))
            {
                // OrderBy on a bool puts false first, so plain indexes are dropped before the
                // primary key or clustered index. Dropping the clustered index first would make
                // SQL Server rebuild the nonclustered indexes that are about to go anyway.
                foreach (IndexState index in table.Indexes.WhereDrop().Where(e => e.Target != null).OrderBy(e => e.Target.IsPrimaryOrClustered()))
                {
                    AppendDropTableIndexScript(DependencyDrop, index.Target, false);
                }
                foreach (DefaultConstraintState defaultConstraint in table.DefaultConstraints.WhereDrop().Where(e => e.Target != null))
                {
                    // A default with no recorded name gets no DROP statement here.
                    if (defaultConstraint.Target.ConstraintName != null)
                    {
                        AppendDropConstraintScript(DependencyDrop, table.Target.Schema, table.Target.Name, defaultConstraint.Target.ConstraintName, false);
                    }
                }
            }

            // Dropped tables are matched by reference against the list taken before the passes.
            foreach (TableState table in changeScriptHelper.Tables)
            {
                if (droppedTables.Contains(table))
                {
                    this.dataLossPreventionScriptGenerator.Register(table.Target);
                    // Sent to DeferredDrop rather than this builder. The table's foreign keys were
                    // already written to DependencyDrop in the first pass.
                    AppendDropTableScript(DeferredDrop, table.Target.Schema, table.Target.Name, false);
                    continue;
                }

                if (table.ChangeAction.Create)
                {
                    // A new table is written whole from Source. Its foreign keys are deferred
                    // because the tables they reference may come later in the list.
                    AppendCreateTableScript(table.Source, false);
                    AppendCreateTableIndexesScript(table.Source, false);
                    AppendCreateTableForeignKeysScript(DeferredCreate, table.Source, false);
                    continue;
                }

                // A table only in the target that is not dropped is left alone.
                if (table.TargetOnly)
                {
                    continue;
                }

                // Only tables present on both sides reach this point.
                AppendAlterTableScript(table);
            }
        }

        /// <summary>
        /// Renames, column changes, then default constraints and indexes of a table that exists
        /// on both sides; its new foreign keys go to DeferredCreate.
        /// </summary>
        private void AppendAlterTableScript(TableState table)
        {
            // Statements address the table by its current target name. After a rename, tableName
            // switches to the source name for every statement that follows.
            string schema = table.Target.Schema;
            string tableName = table.Target.Name;

            if (table.ChangeAction.ChangeName)
            {
                // With a null objectType, sp_rename gets no type argument, which is how a table is
                // renamed.
                AppendRenameScript(this, QuoteName(schema, tableName), table.Source.Name, null);
                tableName = table.Source.Name;
            }

            foreach (ColumnState column in table.Columns.WhereChangeName())
            {
                // The old column is addressed under the table's possibly new name; the new name is
                // the bare column name.
                AppendRenameScript(this, QuoteName(schema, tableName) + "." + Quote(column.Target.Name), column.Source.Name, "COLUMN");
            }

            // The defaults and indexes on these columns were dropped earlier into DependencyDrop,
            // which has to run before these DROP COLUMN statements.
            foreach (ColumnState column in table.Columns.WhereDrop().Where(e => e.Target != null))
            {
                this.dataLossPreventionScriptGenerator.Register(schema, tableName, column.Target.Name);
                AppendDropTableColumnScript(schema, tableName, column.Target.Name, false);
            }

            foreach (ColumnState column in table.Columns.WhereAlter())
            {
                // ALTER COLUMN cannot add or remove IDENTITY, so the column is written without it.
                Append(string.Format("ALTER TABLE {0} ALTER COLUMN {1}", QuoteName(schema, tableName), this.expressionBuilder.ToColumnExpression(column.Source, false)));
                AppendBatchSeparator();
            }

            // A new column gets its default inline, so a NOT NULL column can be added to a table
            // that already holds rows.
            var inlineDefaults = new List<DefaultConstraintState>();
            foreach (ColumnState column in table.Columns.WhereCreate())
            {
                // Takes the first created default of this column that has a Source. It is inlined
                // only if the column also HasDefaultValue, and it is recorded so that the later
                // default-creation loop does not add it a second time.
                var defaultConstraint = column.DefaultConstraintDependants.FirstOrDefault(e => e.ChangeAction.Create && e.Source != null);
                // Unlike ALTER COLUMN, a new column may carry IDENTITY when the source table marks
                // it as the identity column.
                string columnExpression = this.expressionBuilder.ToColumnExpression(column.Source, IsIdentity(table.Source, column.Source));
                if (defaultConstraint != null && column.Source.HasDefaultValue)
                {
                    inlineDefaults.Add(defaultConstraint);
                    // For example, column [c] with default 0 and constraint DF_T_c becomes "[c]
                    // int NOT NULL CONSTRAINT [DF_T_c] DEFAULT (0)", assuming that is how the
                    // expression builder writes the column.
                    columnExpression += GetDefaultConstraintExpression(column.Source, defaultConstraint.Source.ConstraintName);
                }
                Append(string.Format("ALTER TABLE {0} ADD {1}", QuoteName(schema, tableName), columnExpression));
                AppendBatchSeparator();
            }

            foreach (DefaultConstraintState defaultConstraint in table.DefaultConstraints.WhereChangeName())
            {
                // sp_rename for a constraint takes its schema-qualified old name and the OBJECT
                // type.
                AppendRenameScript(this, QuoteName(schema, defaultConstraint.Target.ConstraintName), defaultConstraint.Source.ConstraintName, "OBJECT");
            }
            foreach (DefaultConstraintState defaultConstraint in table.DefaultConstraints.WhereCreate().Where(e => !inlineDefaults.Contains(e)))
            {
                // The default's column is looked up in the source table. If the column is missing
                // there or has no default value, nothing is written.
                var column = table.Source.Columns.Find(defaultConstraint.Source.ColumnName);
                if (column == null || !column.HasDefaultValue)
                {
                    continue;
                }
                // For example: ALTER TABLE [dbo].[T] ADD CONSTRAINT [DF_T_c] DEFAULT (0) FOR [c],
                // when the generator is schema qualified.
                Append(string.Format("ALTER TABLE {0} ADD{1} FOR {2}", QuoteName(schema, tableName), GetDefaultConstraintExpression(column, defaultConstraint.Source.ConstraintName), Quote(column.Name)));
                AppendBatchSeparator();
            }

            foreach (IndexState index in table.Indexes.WhereChangeName())
            {
                // An index is addressed as table.index, with the INDEX type.
                AppendRenameScript(this, QuoteName(schema, tableName) + "." + Quote(index.Target.Name), index.Source.Name, "INDEX");
            }
            // The primary key and the clustered index go first, so the other indexes are built
            // only once.
            foreach (IndexState index in table.Indexes.WhereCreate().Where(e => e.Source != null).OrderByDescending(e => e.Source.isPrimary).ThenByDescending(e => e.Source.isClustered))
            {
                AppendCreateTableIndexScript(this, index.Source, false);
            }

            // Entries of a multi-column key share one name, so each key is renamed once.
            foreach (string keyName in table.ForeignKeys.WhereChangeName().Select(e => e.Target.FkName).Distinct(StringComparer.InvariantCultureIgnoreCase))
            {
                var foreignKey = table.ForeignKeys.WhereChangeName().First(e => MatchName(e.Target.FkName, keyName));
                AppendRenameScript(this, QuoteName(schema, keyName), foreignKey.Source.FkName, "OBJECT");
            }
            foreach (string keyName in table.ForeignKeys.WhereCreate().Where(e => e.Source != null).Select(e => e.Source.FkName).Distinct(StringComparer.InvariantCultureIgnoreCase))
            {
                // New keys are rebuilt from table.Source.ForeignKeys by name rather than from the
                // state entries. This picks up every column of the key, even if only some entries
                // are marked as created.
                AppendCreateTableForeignKeyScript(DeferredCreate, table.Source.ForeignKeys.Where(e => MatchName(e.FkName, keyName)).ToList(), false);
            }
        }

        private void AppendRenameScript(ScriptBuilder script, string objectName, string newName, string objectType)
        {
            // For example, ("[dbo].[T].[a]", "b", "COLUMN") gives EXEC sp_rename N'[dbo].[T].[a]',
            // N'b', N'COLUMN'. Literal doubles any single quote in either name.
            script.AppendFormat("EXEC sp_rename N'{0}', N'{1}'{2}", Literal(objectName), Literal(newName), objectType == null ? "" : ", N'" + objectType + "'");
            script.AppendBatchSeparator();
        }

        #endregion

        #region Tables and columns

        /// <summary>
        /// CREATE TABLE with the columns, identity and default constraints. The primary key is
        /// left to AppendCreateTableIndexesScript, unless the table has no primary index, in which
        /// case the PrimaryKeys are written in the table.
        /// </summary>
        public void AppendCreateTableScript(TableSchema table, bool checkExists)
        {
            // The SET statement is written as its own batch, ahead of the CREATE TABLE.
            if (this.ChangeScriptOptions.ANSIPadding)
            {
                Append("SET ANSI_PADDING ON");
                AppendBatchSeparator();
            }

            var script = new ScriptBuilder(this.BatchSeparator);
            string indent = Tab(checkExists);
            var lines = new List<string>();
            foreach (iDatabase.Table.Column column in table.Columns)
            {
                string columnExpression = this.expressionBuilder.ToColumnExpression(column, IsIdentity(table, column));
                // A default is written only when the column has one and its value is non-empty.
                // Its name comes from ColumnDefaultConstraints; if none is found, the default is
                // written without a name.
                if (column.HasDefaultValue && !string.IsNullOrEmpty(column.DefaultValue))
                {
                    var defaultConstraint = table.ColumnDefaultConstraints?.FirstOrDefault(e => MatchName(e.ColumnName, column.Name));
                    columnExpression += GetDefaultConstraintExpression(column, defaultConstraint?.ConstraintName);
                }
                lines.Add(indent + Tab() + columnExpression);
            }

            // With a primary index, the key is added later by AppendCreateTableIndexesScript.
            // Otherwise the columns of all PrimaryKeys entries are flattened into one constraint
            // named after the first entry; for example, entries for Id and Code give PRIMARY KEY
            // ([Id] ASC, [Code] ASC).
            bool hasPrimaryIndex = table.Indexes != null && table.Indexes.Any(e => e.isPrimary);
            if (!hasPrimaryIndex && table.PrimaryKeys != null && table.PrimaryKeys.Count > 0)
            {
                var primaryKey = table.PrimaryKeys[0];
                var columns = table.PrimaryKeys.SelectMany(e => e.Columns);
                lines.Add(indent + Tab() + (string.IsNullOrEmpty(primaryKey.Name) ? "" : "CONSTRAINT " + Quote(primaryKey.Name) + " ") + "PRIMARY KEY (" + GetIndexedColumnList(columns) + ")");
            }

            script.Append(indent + "CREATE TABLE " + QuoteName(table.Schema, table.Name) + "(" + NL);
            // Column and key lines are joined by a comma and a newline, so no trailing comma is
            // left before the closing parenthesis.
            script.Append(string.Join("," + NL, lines) + NL);
            script.Append(indent + ")" + NL);
            if (checkExists)
            {
                script.WrapInIfExist(iDatabase.DatabaseObjectType.Table, table.Schema, table.Name, true);
            }
            script.AppendBatchSeparator();
            Append(script);
        }

        public void AppendDropTableScript(string schema, string tableName, bool checkExists)
        {
            AppendDropTableScript(this, schema, tableName, checkExists);
        }

        /// <summary>
        /// The target parameter lets Append send table drops to DeferredDrop, while the public
        /// overload writes to this builder.
        /// </summary>
        private void AppendDropTableScript(ScriptBuilder target, string schema, string tableName, bool checkExists)
        {
            var script = new ScriptBuilder(this.BatchSeparator);
            script.Append(Tab(checkExists) + "DROP TABLE " + QuoteName(schema, tableName) + NL);
            if (checkExists)
            {
                script.WrapInIfExist(iDatabase.DatabaseObjectType.Table, schema, tableName, false);
            }
            script.AppendBatchSeparator();
            target.Append(script);
        }

        public void AppendDropTableColumnScript(string schema, string tableName, string columnName, bool checkExists)
        {
            var script = new ScriptBuilder(this.BatchSeparator);
            script.Append(Tab(checkExists) + "ALTER TABLE " + QuoteName(schema, tableName) + " DROP COLUMN " + Quote(columnName) + NL);
            if (checkExists)
            {
                // The guard checks sys.columns by the quoted table name. Literal doubles any
                // single quotes, so a name like O'Neil stays inside the N'...' literal.
                WrapInIf(script, string.Format("EXISTS (SELECT * FROM sys.columns WHERE object_id = object_id(N'{0}') AND name = N'{1}')", Literal(QuoteName(schema, tableName)), Literal(columnName)));
            }
            script.AppendBatchSeparator();
            Append(script);
        }

        private void AppendDropConstraintScript(ScriptBuilder target, string schema, string tableName, string constraintName, bool checkExists)
        {
            var script = new ScriptBuilder(this.BatchSeparator);
            script.Append(Tab(checkExists) + "ALTER TABLE " + QuoteName(schema, tableName) + " DROP CONSTRAINT " + Quote(constraintName) + NL);
            if (checkExists)
            {
                // The constraint is looked up by its schema-qualified name together with its
                // parent table, so a same-named object on another table does not match.
                WrapInIf(script, string.Format("EXISTS (SELECT * FROM sys.objects WHERE object_id = object_id(N'{0}') AND parent_object_id = object_id(N'{1}'))", Literal(QuoteName(schema, constraintName)), Literal(QuoteName(schema, tableName))));
            }
            script.AppendBatchSeparator();
            target.Append(script);
        }

        /// <summary>
        /// " CONSTRAINT [name] DEFAULT (value)", or " DEFAULT (value)" for a system-named
        /// default. The value is put back in parentheses when the comparison peeled them off.
        /// </summary>
        private string GetDefaultConstraintExpression(iDatabase.Table.Column column, string constraintName)
        {
            // The value gets parentheses unless Strings.IsWrapped reports that it already has
            // them. For example, 0 becomes (0), and with name DF_x the result is " CONSTRAINT
            // [DF_x] DEFAULT (0)".
            string defaultValue = this.expressionBuilder.GetColumnDefaultValueExpression(column);
            if (!Strings.IsWrapped(defaultValue, "(", ")"))
            {
                defaultValue = "(" + defaultValue + ")";
            }
            return (string.IsNullOrEmpty(constraintName) ? "" : " CONSTRAINT " + Quote(constraintName)) + " DEFAULT " + defaultValue;
        }

        private static bool IsIdentity(TableSchema table, iDatabase.Table.Column column)
        {
            // IdentitySpec is preferred and IdentityColumn is the fallback. A null table or no
            // identity gives false; column itself must not be null.
            string identityColumnName = table?.IdentitySpec?.ColumnName ?? table?.IdentityColumn?.Name;
            return identityColumnName != null && MatchName(identityColumnName, column.Name);
        }

        #endregion

        #region Indexes

        public void AppendCreateTableIndexesScript(TableSchema table, bool checkExists)
        {
            if (table.Indexes == null)
                return;
            // OrderByDescending on the bools puts the primary key first, then the clustered index,
            // then the rest.
            foreach (iDatabase.Table.Index index in table.Indexes.OrderByDescending(e => e.isPrimary).ThenByDescending(e => e.isClustered))
            {
                AppendCreateTableIndexScript(this, index, checkExists);
            }
        }

        public void AppendCreateTableIndexScript(iDatabase.Table.Index index, bool checkExists)
        {
            AppendCreateTableIndexScript(this, index, checkExists);
        }

        /// <summary>
        /// A primary key or unique constraint is added with ALTER TABLE (without a name when the
        /// server named it); any other index with CREATE INDEX.
        /// </summary>
        private void AppendCreateTableIndexScript(ScriptBuilder target, iDatabase.Table.Index index, bool checkExists)
        {
            var script = new ScriptBuilder(this.BatchSeparator);
            string tableName = QuoteName(index.TableSchema, index.TableName);
            string clustered = index.isClustered ? "CLUSTERED" : "NONCLUSTERED";
            string columns = GetIndexedColumnList(index.Columns);
            // The ON clause is dropped when the options ignore filegroups or the index has none.
            string fileGroup = this.ChangeScriptOptions.IgnoreIndexFilegroup || string.IsNullOrEmpty(index.FileGroup) ? "" : " ON " + Quote(index.FileGroup);

            script.Append(Tab(checkExists));
            if (index.isPrimary || index.IsUniqueConstraint)
            {
                // For example: ALTER TABLE [dbo].[T] ADD CONSTRAINT [PK_T] PRIMARY KEY CLUSTERED
                // ([Id] ASC).
                script.AppendFormat("ALTER TABLE {0} ADD {1}{2} {3} ({4}){5}",
                    tableName,
                    index.IsSystemNamed || string.IsNullOrEmpty(index.Name) ? "" : "CONSTRAINT " + Quote(index.Name) + " ",
                    index.isPrimary ? "PRIMARY KEY" : "UNIQUE",
                    clustered, columns, fileGroup);
            }
            else
            {
                // INCLUDE exists from SQL Server 2005 on.
                string included = index.IncludedColumns == null || index.IncludedColumns.Count == 0 || this.serverVersion < SqlDatabaseScriptServerVersions.SQL2005
                    ? ""
                    : " INCLUDE (" + string.Join(", ", index.IncludedColumns.Select(Quote)) + ")";
                // For example: CREATE UNIQUE NONCLUSTERED INDEX [IX_T_a] ON [dbo].[T] ([a] ASC)
                // INCLUDE ([b]).
                script.AppendFormat("CREATE {0}{1} INDEX {2} ON {3} ({4}){5}{6}",
                    index.isUnique ? "UNIQUE " : "", clustered, Quote(index.Name), tableName, columns, included, fileGroup);
            }
            script.Append(NL);
            // An unnamed index cannot be looked up in sys.indexes, so it gets no guard.
            if (checkExists && !string.IsNullOrEmpty(index.Name))
            {
                WrapInIf(script, string.Format("NOT EXISTS (SELECT * FROM sys.indexes WHERE object_id = object_id(N'{0}') AND name = N'{1}')", Literal(tableName), Literal(index.Name)));
            }
            script.AppendBatchSeparator();
            target.Append(script);
        }

        /// <summary>
        /// Plain indexes first, then the clustered index and primary key.
        /// </summary>
        public void AppendDropTableIndexesScript(TableSchema table, bool checkExists)
        {
            if (table.Indexes == null)
                return;
            foreach (iDatabase.Table.Index index in table.Indexes.OrderBy(e => e.IsPrimaryOrClustered()))
            {
                AppendDropTableIndexScript(this, index, checkExists);
            }
        }

        public void AppendDropTableIndexScript(iDatabase.Table.Index index, bool checkExists)
        {
            AppendDropTableIndexScript(this, index, checkExists);
        }

        private void AppendDropTableIndexScript(ScriptBuilder target, iDatabase.Table.Index index, bool checkExists)
        {
            // A primary key or unique constraint is removed with DROP CONSTRAINT under its index
            // name; any other index uses DROP INDEX ... ON.
            if (index.isPrimary || index.IsUniqueConstraint)
            {
                AppendDropConstraintScript(target, index.TableSchema, index.TableName, index.Name, checkExists);
                return;
            }

            var script = new ScriptBuilder(this.BatchSeparator);
            string tableName = QuoteName(index.TableSchema, index.TableName);
            script.Append(Tab(checkExists) + "DROP INDEX " + Quote(index.Name) + " ON " + tableName + NL);
            if (checkExists)
            {
                WrapInIf(script, string.Format("EXISTS (SELECT * FROM sys.indexes WHERE object_id = object_id(N'{0}') AND name = N'{1}')", Literal(tableName), Literal(index.Name)));
            }
            script.AppendBatchSeparator();
            target.Append(script);
        }

        private static string GetIndexedColumnList(IEnumerable<iDatabase.Table.IndexedColumn> columns)
        {
            // For example, a ascending and b descending give "[a] ASC, [b] DESC".
            return string.Join(", ", columns.Select(c => Quote(c.ColumnName) + (c.Ascending ? " ASC" : " DESC")));
        }

        #endregion

        #region Foreign keys

        public void AppendCreateTableForeignKeysScript(TableSchema table, bool checkExists)
        {
            AppendCreateTableForeignKeysScript(this, table, checkExists);
        }

        /// <summary>
        /// A foreign key over several columns comes as one entry per column; the entries are
        /// joined by key name into one constraint.
        /// </summary>
        private void AppendCreateTableForeignKeysScript(ScriptBuilder target, TableSchema table, bool checkExists)
        {
            if (table.ForeignKeys == null)
                return;
            // Grouping is case-insensitive, so FK_A and fk_a entries become one constraint.
            foreach (var foreignKey in table.ForeignKeys.GroupBy(e => e.FkName, StringComparer.InvariantCultureIgnoreCase))
            {
                AppendCreateTableForeignKeyScript(target, foreignKey.ToList(), checkExists);
            }
        }

        public void AppendCreateTableForeignKeyScript(iDatabase.Table.ForeignKey foreignKey, bool checkExists)
        {
            // A single entry produces a single-column foreign key.
            AppendCreateTableForeignKeyScript(this, new[] { foreignKey }, checkExists);
        }

        private void AppendCreateTableForeignKeyScript(ScriptBuilder target, IList<iDatabase.Table.ForeignKey> foreignKeyColumns, bool checkExists)
        {
            // Sorting by Ordinal keeps each foreign-key column paired with its referenced column.
            // The first entry supplies the table names, the check flag and the rules for the whole
            // key.
            var columns = foreignKeyColumns.OrderBy(e => e.Ordinal).ToList();
            var foreignKey = columns[0];
            string tableName = QuoteName(foreignKey.FkTableSchema, foreignKey.FkTableName);

            var script = new ScriptBuilder(this.BatchSeparator);
            // For example: ALTER TABLE [dbo].[C] WITH CHECK ADD CONSTRAINT [FK_C_P] FOREIGN KEY
            // ([PId]) REFERENCES [dbo].[P] ([Id]) ON DELETE CASCADE.
            script.AppendFormat("{0}ALTER TABLE {1} WITH {2} ADD CONSTRAINT {3} FOREIGN KEY ({4}) REFERENCES {5} ({6}){7}{8}{9}",
                Tab(checkExists),
                tableName,
                foreignKey.IsChecked ? "CHECK" : "NOCHECK",
                Quote(foreignKey.FkName),
                string.Join(", ", columns.Select(e => Quote(e.FkColumnName))),
                QuoteName(foreignKey.PkTableSchema, foreignKey.PkTableName),
                string.Join(", ", columns.Select(e => Quote(e.PkColumnName))),
                GetReferentialAction("DELETE", foreignKey.DeleteRule),
                GetReferentialAction("UPDATE", foreignKey.UpdateRule),
                NL);
            if (checkExists)
            {
                // The guard looks in sys.foreign_keys by the schema-qualified key name and the
                // parent table.
                WrapInIf(script, string.Format("NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE object_id = object_id(N'{0}') AND parent_object_id = object_id(N'{1}'))", Literal(QuoteName(foreignKey.FkTableSchema, foreignKey.FkName)), Literal(tableName)));
            }
            script.AppendBatchSeparator();
            target.Append(script);
        }

        /// <summary>
        /// NO ACTION is the server default and is not written.
        /// </summary>
        private static string GetReferentialAction(string action, string rule)
        {
            // For example, a rule of "cascade " gives " ON DELETE CASCADE"; a null, blank or NO
            // ACTION rule gives an empty string.
            if (string.IsNullOrWhiteSpace(rule) || rule.Trim().Equals("NO ACTION", StringComparison.OrdinalIgnoreCase))
                return "";
            return " ON " + action + " " + rule.Trim().ToUpperInvariant();
        }

        public void AppendDropTableForeignKeyScript(string schema, string tableName, string keyName, bool checkExists)
        {
            AppendDropTableForeignKeyScript(this, schema, tableName, keyName, checkExists);
        }

        private void AppendDropTableForeignKeyScript(ScriptBuilder target, string schema, string tableName, string keyName, bool checkExists)
        {
            var script = new ScriptBuilder(this.BatchSeparator);
            script.Append(Tab(checkExists) + "ALTER TABLE " + QuoteName(schema, tableName) + " DROP CONSTRAINT " + Quote(keyName) + NL);
            if (checkExists)
            {
                // Same statement as a constraint drop, but the guard looks only in
                // sys.foreign_keys.
                WrapInIf(script, string.Format("EXISTS (SELECT * FROM sys.foreign_keys WHERE object_id = object_id(N'{0}') AND parent_object_id = object_id(N'{1}'))", Literal(QuoteName(schema, keyName)), Literal(QuoteName(schema, tableName))));
            }
            script.AppendBatchSeparator();
            target.Append(script);
        }

        #endregion

        #region Names

        /// <summary>
        /// "[schema].[name]" while the generator is schema qualified and a schema is given,
        /// otherwise "[name]".
        /// </summary>
        private string QuoteName(string schema, string name)
        {
            // For example, ("dbo", "T") gives "[dbo].[T]" when qualified, and "[T]" when
            // unqualified or when the schema is empty.
            if (this.generator != null && this.generator.IsSchemaQualified && !string.IsNullOrEmpty(schema))
                return Quote(schema) + "." + Quote(name);
            return Quote(name);
        }

        private static string Quote(string name)
        {
            // A closing bracket is doubled, so a]b becomes [a]]b]; null becomes [].
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }

        private static string Literal(string value)
        {
            // Only doubles single quotes, so O'Brien becomes O''Brien; the enclosing quotes are
            // written by the caller.
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Comparison ignores case under the invariant culture, matching the Distinct and GroupBy
        /// comparers used elsewhere.
        /// </summary>
        private static bool MatchName(string l, string r) => String.Equals(l, r, StringComparison.InvariantCultureIgnoreCase);

        /// <summary>
        /// Like WrapInIfExist, for checks that are not about a whole object.
        /// </summary>
        private static void WrapInIf(ScriptBuilder script, string condition)
        {
            // The whole current content becomes the body of IF ... BEGIN ... END. Every caller
            // wraps before adding the batch separator, which keeps the separator outside the
            // block.
            string body = script.ToString();
            script.Remove(0, script.Length);
            script.Append("IF " + condition + NL);
            script.Append("BEGIN" + NL);
            script.Append(body);
            script.Append("END" + NL);
        }

        #endregion
    }
}
