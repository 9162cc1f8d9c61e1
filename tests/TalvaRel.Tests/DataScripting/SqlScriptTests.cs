/*
 * Builds SQL Server schema objects by hand and checks the text SqlDatabaseScriptGenerator writes
 * for them. The helpers create tables in the dbo schema with empty collections, then add columns,
 * identity, indexes, default constraints and foreign keys in the order the generator reads them.
 * Single-table tests check create, insert and drop scripts by substring. Change-script tests
 * compare a source schema with a target schema. There, Before checks statement order, because
 * dependent constraints must be dropped and re-added around the statements that need them.
 */
using System;
using System.Data;
using TalvaRel.Data;
using TalvaRel.Data.Database.Schema;
using TalvaRel.Data.Database.Scripting;
using TalvaRel.Data.Database.Scripting.Provider;
using Xunit;

namespace TalvaRel.Tests.DataScripting
{
    /// <summary>
    /// SQL Server scripts from hand-built schemas: pure text, no server.
    /// </summary>
    public class SqlScriptTests
    {
        #region schema builders

        /// <summary>
        /// Every collection starts empty, so the other helpers can Add to it directly.
        /// </summary>
        static TableSchema NewTable(string name)
        {
            var t = new TableSchema(new iDatabase.Table("dbo", name));
            t.Columns = new iDatabase.Table.ColumnCollection();
            t.PrimaryKeys = new iDatabase.Table.PrimaryKeyCollection();
            t.ForeignKeys = new iDatabase.Table.ForeignKeyCollection();
            t.Indexes = new iDatabase.Table.IndexCollection();
            return t;
        }

        static void Col(TableSchema t, string name, string type, string length, bool nullable, string defaultValue = null)
        {
            // The ordinal is Count + 1, so the first column is 1. Each column gets DbType.String
            // whatever its type name, and the has-default flag is true exactly when a default text
            // is passed.
            t.Columns.Add("dbo", t.Name, t.Columns.Count + 1, name, null, type, DbType.String, length, null, null, null, nullable, defaultValue != null, defaultValue, null);
        }

        static void Identity(TableSchema t, string name)
        {
            Col(t, name, "Int", null, false);
            // Seed 1 and increment 1 are what appear as IDENTITY(1,1) in the scripts.
            t.IdentitySpec = new iDatabase.Table.IdentitySpecification(name, 1, 1);
            // Find only succeeds because Col has already added the column.
            t.IdentityColumn = t.Columns.Find(name);
        }

        static void Idx(TableSchema t, string name, bool primary, params string[] columns)
        {
            // Each column is marked with true, which the scripts show as ASC.
            var indexed = new iDatabase.Table.IndexedColumns();
            foreach (var c in columns)
                indexed.Add(new iDatabase.Table.IndexedColumn(c, true));
            // The ordinal is Count + 1. The primary flag fills three arguments at once, so a
            // primary index is passed true for all three and a secondary one false for all three.
            t.Indexes.Add("dbo", t.Name, indexed, t.Indexes.Count + 1, name, primary, primary, primary, "PRIMARY", false, false);
        }

        static void Fk(TableSchema t, string name, string column, string pkTable)
        {
            // Always references column Id of pkTable through a key named PK_ plus that table. The
            // last two rules are NO ACTION and CASCADE, and the expected scripts show the CASCADE
            // as ON DELETE CASCADE.
            t.ForeignKeys.Add(1, name, "dbo", t.Name, column, "PK_" + pkTable, "dbo", pkTable, "Id", null, "NO ACTION", "CASCADE");
        }

        /// <summary>
        /// Customer(Id identity PK, Name nvarchar(nameLength) default 'x') plus what the caller adds.
        /// </summary>
        static TableSchema Customer(string nameLength)
        {
            var t = NewTable("Customer");
            Identity(t, "Id");
            Col(t, "Name", "NVarChar", nameLength, false, "(N'x')");
            // Naming the default constraint is what lets scripts write CONSTRAINT
            // [DF_Customer_Name] and drop or re-add it by that name.
            t.ColumnDefaultConstraints.Add(new iDatabase.Table.ColumnDefaultConstraint("Name", "DF_Customer_Name"));
            Idx(t, "PK_Customer", true, "Id");
            return t;
        }

        static DatabaseSchema Db(params TableSchema[] tables)
        {
            var db = new DatabaseSchema();
            // The creation date is DateTime.Now, and no test asserts on it.
            db.Database = new iDatabase.Database(1, "Shop", DateTime.Now);
            db.Tables.AddRange(tables);
            return db;
        }

        static void Before(string script, string first, string second)
        {
            // Only first occurrences are compared, by ordinal search. For example, in "AB" with
            // first "A" and second "B", a is 0 and b is 1, so it passes. A missing text gives -1
            // and fails.
            int a = script.IndexOf(first, StringComparison.Ordinal), b = script.IndexOf(second, StringComparison.Ordinal);
            Assert.True(a >= 0 && b > a, $"expected '{first}' before '{second}' in:\n{script}");
        }

        #endregion

        [Fact]
        public void CreateTableScript_WritesColumnsDefaultsKeyAndIndexes()
        {
            var t = Customer("50");
            Idx(t, "IX_Customer_Name", false, "Name");
            // Index 1 is IX_Customer_Name, since Customer already added PK_Customer at index 0.
            t.Indexes[1].AddIncludedColumn("Id");

            using (var generator = new SqlDatabaseScriptGenerator())
            {
                // Passing false leaves out the existence check that the CheckExists test asks for
                // with true.
                string script = generator.GetCreateTableScript(t, false);

                Assert.Contains("CREATE TABLE [dbo].[Customer](", script);
                Assert.Contains("\t[Id] int IDENTITY(1,1) NOT NULL,", script);
                Assert.Contains("\t[Name] nvarchar(50) NOT NULL CONSTRAINT [DF_Customer_Name] DEFAULT (N'x')", script);
                Assert.Contains("ALTER TABLE [dbo].[Customer] ADD CONSTRAINT [PK_Customer] PRIMARY KEY CLUSTERED ([Id] ASC)", script);
                Assert.Contains("CREATE NONCLUSTERED INDEX [IX_Customer_Name] ON [dbo].[Customer] ([Name] ASC) INCLUDE ([Id])", script);
                Before(script, "CREATE TABLE", "PRIMARY KEY");
            }
        }

        [Fact]
        public void CreateTableScript_BinaryLengthAndSmallMoney()
        {
            var t = NewTable("Blob");
            Col(t, "Data", "Binary", "16", true);
            // A length of -1 is expected to come out as varbinary(max), while 16 stays a fixed
            // binary(16).
            Col(t, "Big", "Binary", "-1", true);
            Col(t, "Price", "SmallMoney", null, false);

            using (var generator = new SqlDatabaseScriptGenerator())
            {
                string script = generator.GetCreateTableScript(t, false);

                Assert.Contains("[Data] binary(16) NULL", script);
                Assert.Contains("[Big] varbinary(max) NULL", script);
                Assert.Contains("[Price] smallmoney NOT NULL", script);
            }
        }

        [Fact]
        public void InsertDataScript_WritesDoublesWithADotUnderAnyCulture()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // In de-DE the decimal separator is a comma, so a culture-dependent format would write
            // 1,5 here.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var table = new DataTable("T");
                table.Columns.Add("Rate", typeof(double));
                table.Rows.Add(1.5);
                using (var generator = new SqlDatabaseScriptGenerator())
                {
                    Assert.Contains("insert into [dbo].[T] (Rate) values (1.5)", generator.GetInsertTableDataScript(table, "dbo", "T", false));
                }
            }
            finally
            {
                // Restored in finally so later code on this thread keeps its own culture even if
                // the assertion fails.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void CreateTableScript_CheckExistsAndServerVersion()
        {
            var t = Customer("max");
            Idx(t, "IX_Customer_Name", false, "Name");
            t.Indexes[1].AddIncludedColumn("Id");

            using (var generator = new SqlDatabaseScriptGenerator(SqlDatabaseScriptServerVersions.SQL2000))
            {
                // True wraps the CREATE TABLE in IF NOT EXISTS ... BEGIN, with CRLF line ends and
                // a tab indent.
                string script = generator.GetCreateTableScript(t, true);

                Assert.StartsWith("SET ANSI_PADDING ON", script);
                Assert.Contains("IF NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = object_id(N'[dbo].[Customer]') and type in (N'U'))\r\nBEGIN\r\n\tCREATE TABLE", script);
                // before SQL Server 2005: no (max), no INCLUDE
                Assert.Contains("[Name] nvarchar(4000) NOT NULL", script);
                Assert.DoesNotContain("INCLUDE", script);
            }
            // The same Customer("max") keeps nvarchar(max) for SQL2008R2, so the 4000 replacement
            // depends on the chosen server version.
            using (var generator = new SqlDatabaseScriptGenerator(SqlDatabaseScriptServerVersions.SQL2008R2))
            {
                Assert.Contains("[Name] nvarchar(max) NOT NULL", generator.GetCreateTableScript(Customer("max"), false));
            }
        }

        [Fact]
        public void DropForeignKeyScript_UsesTheForeignKeyTable()
        {
            var order = NewTable("Order");
            Fk(order, "FK_Order_Customer", "CustomerId", "Customer");

            using (var generator = new SqlDatabaseScriptGenerator())
            {
                // The key's referenced table is Customer, but the drop must go on Order, which
                // owns the constraint.
                string script = generator.GetDropTableForeignKeyScript(order.ForeignKeys[0], false);

                Assert.Contains("ALTER TABLE [dbo].[Order] DROP CONSTRAINT [FK_Order_Customer]", script);
                // No [Customer] at all proves the referenced table plays no part in the drop.
                Assert.DoesNotContain("[Customer]", script);
            }
        }

        /// <summary>
        /// Source: Customer with a longer Name and a new Email column, a new Order table with a
        /// foreign key. Target: the old Customer with a Legacy column and an OldTable.
        /// </summary>
        static (DatabaseSchema source, DatabaseSchema target) ShopSchemas()
        {
            // Source Name has length 100 against the target's 50, which is expected to become
            // ALTER COLUMN. The Email default is given as ('') but expected as (N'').
            var customer = Customer("100");
            Col(customer, "Email", "NVarChar", "200", false, "('')");
            var order = NewTable("Order");
            Identity(order, "Id");
            Col(order, "CustomerId", "Int", null, false);
            Idx(order, "PK_Order", true, "Id");
            Fk(order, "FK_Order_Customer", "CustomerId", "Customer");

            // Legacy and OldTable exist only in the target, so they are candidates for dropping
            // when the drop options are on.
            var oldCustomer = Customer("50");
            Col(oldCustomer, "Legacy", "VarChar", "10", true);
            var oldTable = NewTable("OldTable");
            // OldTable gets an identity but no primary key index, unlike Order.
            Identity(oldTable, "Id");
            Col(oldTable, "CustomerId", "Int", null, true);
            Fk(oldTable, "FK_OldTable_Customer", "CustomerId", "Customer");

            return (Db(customer, order), Db(oldCustomer, oldTable));
        }

        [Fact]
        public void ChangeScript_AltersAndCreatesButDropsNothingByDefault()
        {
            var (source, target) = ShopSchemas();
            using (var generator = new SqlDatabaseScriptGenerator())
            {
                // Default options drop nothing, yet changed columns, new columns and new tables
                // are still scripted.
                string script = generator.GenerateChangeScript(source, target, new ChangeScriptOptions());

                Assert.Contains("BEGIN TRANSACTION ChangeScript_", script);
                Assert.Contains("ALTER TABLE [dbo].[Customer] ALTER COLUMN [Name] nvarchar(100) NOT NULL", script);
                // a new NOT NULL column brings its default along
                Assert.Contains("ALTER TABLE [dbo].[Customer] ADD [Email] nvarchar(200) NOT NULL DEFAULT (N'')", script);
                Assert.Contains("CREATE TABLE [dbo].[Order](", script);
                Assert.Contains("ALTER TABLE [dbo].[Order] WITH CHECK ADD CONSTRAINT [FK_Order_Customer] FOREIGN KEY ([CustomerId]) REFERENCES [dbo].[Customer] ([Id]) ON DELETE CASCADE", script);
                Before(script, "CREATE TABLE [dbo].[Order](", "ADD CONSTRAINT [FK_Order_Customer]");
                Before(script, "ADD CONSTRAINT [FK_Order_Customer]", "COMMIT TRANSACTION");

                // the default constraint on the altered column is dropped before and added after
                Before(script, "ALTER TABLE [dbo].[Customer] DROP CONSTRAINT [DF_Customer_Name]", "ALTER COLUMN [Name]");
                Before(script, "ALTER COLUMN [Name]", "ALTER TABLE [dbo].[Customer] ADD CONSTRAINT [DF_Customer_Name] DEFAULT (N'x') FOR [Name]");

                Assert.DoesNotContain("DROP COLUMN", script);
                Assert.DoesNotContain("DROP TABLE", script);
                Assert.DoesNotContain("Data loss might occur", script);
            }
        }

        [Fact]
        public void ChangeScript_DropOptionsAddTheDataLossGuard()
        {
            var (source, target) = ShopSchemas();
            // PreventDataLoss keeps its default here, and that default brings the noexec guard
            // asserted below.
            var options = new ChangeScriptOptions { DropTablesWhenOnlyInTargetSchema = true, DropTableColumnsWhenOnlyInTargetSchema = true };
            using (var generator = new SqlDatabaseScriptGenerator())
            {
                string script = generator.GenerateChangeScript(source, target, options);

                Assert.Contains("ALTER TABLE [dbo].[Customer] DROP COLUMN [Legacy]", script);
                Assert.Contains("DROP TABLE [dbo].[OldTable]", script);
                // the guard stops execution before the transaction when data would be lost
                Assert.Contains("if exists (select * from [dbo].[OldTable])", script);
                Assert.Contains("if exists (select * from [dbo].[Customer] where [Legacy] is not null)", script);
                Assert.Contains("set noexec on;", script);
                Before(script, "Data loss might occur", "BEGIN TRANSACTION");
                // the foreign key of the dropped table is dropped from its own table first
                Before(script, "ALTER TABLE [dbo].[OldTable] DROP CONSTRAINT [FK_OldTable_Customer]", "DROP TABLE [dbo].[OldTable]");
            }

            (source, target) = ShopSchemas();
            // With the guard off, the warning text stays but nothing stops execution.
            options.PreventDataLoss = false;
            using (var generator = new SqlDatabaseScriptGenerator())
            {
                string script = generator.GenerateChangeScript(source, target, options);

                Assert.Contains("Data loss might occur", script);
                Assert.DoesNotContain("set noexec on;", script);
            }
        }

        [Fact]
        public void ChangeScript_NewPrimaryKeyReplacesTheOldOneAfterItsReferences()
        {
            DatabaseSchema Schema(string primaryKey, string column)
            {
                var customer = Customer("50");
                Col(customer, "Code", "VarChar", "10", false);
                // Clears PK_Customer so the primary key passed in is the table's only index.
                customer.Indexes.Clear();
                Idx(customer, primaryKey, true, column);
                var order = NewTable("Order");
                Col(order, "CustomerId", "Int", null, false);
                Fk(order, "FK_Order_Customer", "CustomerId", "Customer");
                return Db(customer, order);
            }

            using (var generator = new SqlDatabaseScriptGenerator())
            {
                // The source wants the key on Code while the target has it on Id. The Order
                // foreign key depends on the Customer key, so it must be dropped first and added
                // back last.
                string script = generator.GenerateChangeScript(Schema("PK_Customer_Code", "Code"), Schema("PK_Customer", "Id"), new ChangeScriptOptions());

                Before(script, "ALTER TABLE [dbo].[Order] DROP CONSTRAINT [FK_Order_Customer]", "ALTER TABLE [dbo].[Customer] DROP CONSTRAINT [PK_Customer]");
                Before(script, "DROP CONSTRAINT [PK_Customer]", "ALTER TABLE [dbo].[Customer] ADD CONSTRAINT [PK_Customer_Code] PRIMARY KEY CLUSTERED ([Code] ASC)");
                Before(script, "ADD CONSTRAINT [PK_Customer_Code]", "ADD CONSTRAINT [FK_Order_Customer] FOREIGN KEY ([CustomerId])");
            }
        }

        [Fact]
        public void ChangeScript_IndexRenameFollowsTheOption()
        {
            DatabaseSchema Schema(string indexName)
            {
                var t = Customer("50");
                Idx(t, indexName, false, "Name");
                return Db(t);
            }

            using (var generator = new SqlDatabaseScriptGenerator())
            {
                // Identical schemas give null: no change means no script.
                Assert.Null(generator.GenerateChangeScript(Schema("IX_New"), Schema("IX_New"), new ChangeScriptOptions()));
                // A difference only in the index name also gives null unless RenameIndexes is set.
                Assert.Null(generator.GenerateChangeScript(Schema("IX_New"), Schema("IX_Old"), new ChangeScriptOptions()));

                string script = generator.GenerateChangeScript(Schema("IX_New"), Schema("IX_Old"), new ChangeScriptOptions { RenameIndexes = true });
                // With the option set, the index is renamed with sp_rename instead of being
                // dropped and rebuilt.
                Assert.Contains("EXEC sp_rename N'[dbo].[Customer].[IX_Old]', N'IX_New', N'INDEX'", script);
                Assert.DoesNotContain("CREATE NONCLUSTERED INDEX", script);
            }
        }
    }
}
