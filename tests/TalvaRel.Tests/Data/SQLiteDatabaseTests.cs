using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using TalvaRel.Data;
using TalvaRel.Data.Database.Schema;
using TalvaRel.Data.Provider;
using Xunit;

namespace TalvaRel.Tests.Data
{
    public class SQLiteDatabaseTests : IDisposable
    {
        private readonly DirectoryInfo folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dataa-" + Guid.NewGuid().ToString("N")));

        /// <summary>
        /// Customer has a single integer primary key, which the tests expect to be reported as the
        /// identity column, while Orders has a two-column key, a foreign key to Customer and no
        /// identity; the unique index spans two columns and the view renames one column and
        /// computes another.
        /// </summary>
        private const string Script =
            "create table Customer (Id integer not null primary key, Name varchar(50) not null, Note text null);\n" +
            "create table Orders (Id integer not null, Line integer not null, CustomerId integer not null references Customer(Id), primary key (Id, Line));\n" +
            "create unique index IX_Customer_Name on Customer (Name, Note);\n" +
            "create view CustomerNames as select Id, Name as CustomerName, Id * 2 as Twice from Customer;\n" +
            "insert into Customer values (1, 'Ann', null); insert into Customer values (2, 'Bob', 'x');";

        private SQLiteDatabase Create(string name, bool withScript = true)
        {
            FileInfo file = SQLiteDatabase.CreateFile(new FileInfo(Path.Combine(this.folder.FullName, name)));
            var db = new SQLiteDatabase(file, false, true);
            if (withScript)
                db.ExecuteScript(Script, 30);
            return db;
        }

        public void Dispose()
        {
            SQLiteConnection.ClearAllPools();
            try { this.folder.Delete(true); } catch (IOException) { }
        }

        [Fact]
        public void ConnectCloneDispose_RaisesDisposed()
        {
            var db = Create("a.db", false);
            // Create leaves the connection open, so it can be used at once.
            Assert.Equal(ConnectionState.Open, db.Connection.State);
            int disposed = 0;
            // The clone opens its own connection to the same file, and disposing it at the end of
            // the using block raises Disposed exactly once.
            using (var clone = (iDatabase)db.Clone())
            {
                clone.Disposed += (s, e) => disposed++;
                Assert.NotSame(db.Connection, clone.Connection);
                Assert.Equal(db.Connection.DataSource, clone.Connection.DataSource);
            }
            Assert.Equal(1, disposed);
            db.Dispose();
            // Opening a file that does not exist throws FileNotFoundException instead of creating
            // the file.
            Assert.Throws<FileNotFoundException>(() => new SQLiteDatabase(new FileInfo(Path.Combine(this.folder.FullName, "missing.db"))));
        }

        [Fact]
        public void ExecuteScriptAndQueries()
        {
            using (var db = Create("q.db"))
            {
                // Updating Ann's note affects one row, and the reader below reads the new value y
                // back.
                Assert.Equal(1, db.ExecuteNonQuery("update Customer set Note = @n where Id = @id", new SQLiteParameter("@n", "y"), new SQLiteParameter("@id", 1)));
                Assert.Equal(2L, Convert.ToInt64(db.ExecuteScalar("select count(*) from Customer")));
                DataTable table = db.ExecuteDataTable("select * from Customer order by Id");
                Assert.Equal(new object[] { "Ann", "Bob" }, table.Rows.Cast<DataRow>().Select(r => r["Name"]).ToArray());
                // Two statements in one command give two tables in the DataSet.
                DataSet set = db.ExecuteDataSet("select Name from Customer; select Id from Orders", CommandType.Text, 30);
                Assert.Equal(2, set.Tables.Count);
                using (var reader = db.ExecuteReader("select Note from Customer where Id = @id", new SQLiteParameter("@id", 1)))
                {
                    Assert.True(reader.Read());
                    Assert.Equal("y", reader.GetString(0));
                }
            }
        }

        [Fact]
        public void BrowseSchema_TablesViewsColumnsKeysIndexes()
        {
            using (var db = Create("s.db"))
            {
                var tables = db.GetTables();
                // The empty schema and lowercase name still find Customer.
                Assert.True(tables.Contains("", "customer"));
                Assert.Contains("CustomerNames", db.GetViews().Select(v => v.Name));

                var columns = db.GetTableColumns("", "Customer");
                Assert.Equal(new[] { "Id", "Name", "Note" }, columns.Select(c => c.Name).ToArray());
                // Column lookup by name ignores case: NAME and note both match.
                Assert.False(columns.Find("NAME").IsNullable);
                Assert.True(columns.Find("note").IsNullable);
                // View columns come back in select order, including the alias CustomerName and the
                // computed Twice.
                Assert.Equal(new[] { "Id", "CustomerName", "Twice" }, db.GetViewColumns("", "CustomerNames").Select(c => c.Name).ToArray());

                var keys = db.GetTablePrimaryKeys("", "Orders");
                Assert.Equal("[Id], [Line]", keys.Single().ColumnNames);
                Assert.True(keys.Contains("line"));
                // The composite key of Orders yields no identity column, while Customer's single
                // integer key is reported as the identity.
                Assert.Null(db.GetTableIdentityColumn("", "Orders"));
                Assert.Equal("Id", db.GetTableIdentityColumn("", "Customer").Name);

                var fk = db.GetTableForeignKeys("", "Orders").Single();
                Assert.Equal("CustomerId", fk.FkColumnName);
                Assert.Equal("Customer", fk.PkTableName);
                // The join expression goes from the foreign-key table to the key table, with every
                // name bracketed.
                Assert.Equal("inner join [Customer] on [Orders].[CustomerId] = [Customer].[Id]", fk.ToJoinExpression());

                var index = db.GetTableIndexes("", "Customer").Find("IX_Customer_Name");
                Assert.True(index.isUnique);
                Assert.Equal("[Name], [Note]", index.ColumnNames);
            }
        }

        [Fact]
        public void GetSchemaInfo_ReadsWholeSchemaAndSerializes()
        {
            using (var db = Create("x.db"))
            {
                // Only tables and views are requested, so Functions stays empty.
                DatabaseSchema schema = db.GetSchemaInfo(SchemaObjectTypes.Tables | SchemaObjectTypes.Views);
                Assert.Empty(schema.Functions);
                var orders = schema.Tables.Single(t => t.Name == "Orders");
                Assert.Equal(3, orders.Columns.Count);
                Assert.Single(orders.ForeignKeys);
                Assert.Equal("[Id], [Line]", orders.PrimaryKeys.Single().ColumnNames);
                var customer = schema.Tables.Single(t => t.Name == "Customer");
                // IdentityColumn is the same object as the matching entry in Columns, not a copy.
                Assert.Same(customer.Columns.Find("Id"), customer.IdentityColumn);
                Assert.Equal(3, schema.Views.Single().Columns.Count);

                var serializer = new XmlSerializer(typeof(DatabaseSchema));
                var writer = new StringWriter();
                serializer.Serialize(writer, schema);
                var copy = (DatabaseSchema)serializer.Deserialize(new StringReader(writer.ToString()));
                var copyOrders = copy.Tables.Single(t => t.Name == "Orders");
                // Each column is reduced to name, data type and nullability joined together, so a
                // change in any of them after the round trip fails the comparison.
                Assert.Equal(orders.Columns.Select(c => c.Name + c.DataType + c.IsNullable), copyOrders.Columns.Select(c => c.Name + c.DataType + c.IsNullable));
                Assert.Equal("[Id], [Line]", copyOrders.PrimaryKeys.Single().ColumnNames);
                Assert.Equal("Customer", copyOrders.ForeignKeys.Single().PkTableName);
                Assert.Equal("[Name], [Note]", copy.Tables.Single(t => t.Name == "Customer").Indexes.Find("IX_Customer_Name").ColumnNames);
                Assert.Equal("CustomerNames", copy.Views.Single().Name);
            }
        }

        [Fact]
        public void ImportTable_AppliesOptionsAndReportsProgress()
        {
            using (var source = Create("src.db", false))
            using (var destination = Create("dst.db", false))
            {
                // Row 1 has a padded name and a null note, and row 2 a padded note, so both
                // trimming and null handling are visible in the result.
                source.ExecuteScript("create table T (Id integer, Name text, Note text); insert into T values (1, '  a  ', null); insert into T values (2, 'b', ' n ');", 30);
                destination.ExecuteScript("create table T (Id integer, Name text, Note text); insert into T values (9, 'old', 'old');", 30);
                var progress = new List<long>();
                destination.RecordImported += (s, e) => progress.Add(e.RecordsTransferred);

                using (var reader = source.ExecuteReader("select * from T order by Id"))
                {
                    // With these options the old row 9 is deleted first, '  a  ' becomes a, the
                    // null Note becomes empty and ' n ' becomes n, giving 1|a| and 2|b|n.
                    destination.ImportTable(reader, 2, "", "T", new iDatabase.ImportOptions { TrimTextFields = true, ConvertNullTextFieldToEmpty = true, DeleteExistingData = true });
                }

                DataTable rows = destination.ExecuteDataTable("select * from T order by Id");
                Assert.Equal(new[] { "1|a|", "2|b|n" }, rows.Rows.Cast<DataRow>().Select(r => r["Id"] + "|" + r["Name"] + "|" + r["Note"]).ToArray());
                // The last progress report carries the total of 2 rows.
                Assert.Equal(2, progress.Last());

                // without options: existing rows stay, null stays null, text is not trimmed
                using (var reader = source.ExecuteReader("select * from T where Id = 1"))
                {
                    destination.ImportTable(reader, 1, "", "T");
                }
                // Row 1 is added again beside the two imported rows, making 3, and only it keeps
                // the untrimmed name and a null note.
                Assert.Equal(3L, Convert.ToInt64(destination.ExecuteScalar("select count(*) from T")));
                Assert.Equal(1L, Convert.ToInt64(destination.ExecuteScalar("select count(*) from T where Note is null and Name = '  a  '")));

                using (var reader = source.ExecuteReader("select * from T"))
                {
                    // Importing into a table that does not exist fails with a message containing
                    // "does not exist".
                    var ex = Assert.ThrowsAny<Exception>(() => destination.ImportTable(reader, 2, "", "Missing"));
                    Assert.Contains("does not exist", ex.ToString());
                }
            }
        }

        [Fact]
        public void ImportTable_AbortRollsBackTheRowsWritten()
        {
            using (var db = Create("ab.db", false))
            {
                db.ExecuteScript("create table T (Id integer, Name text); insert into T values (1, 'a'); insert into T values (2, 'b'); insert into T values (3, 'c'); create table U (Id integer, Name text);", 30);
                // Setting Abort on every progress event stops the import at its first report, and
                // the rows already written are rolled back, leaving U empty.
                db.RecordImported += (s, e) => e.Abort = true;
                using (var reader = db.ExecuteReader("select * from T order by Id"))
                {
                    db.ImportTable(reader, 1, "", "U");
                }
                Assert.Equal(0L, Convert.ToInt64(db.ExecuteScalar("select count(*) from U")));
            }
        }

        [Fact]
        public void CreateTableScript_IdentityKeyNumbersItself()
        {
            using (var db = Create("g.db"))
            using (var copy = Create("g2.db", false))
            using (var generator = new SQLiteDatabaseScriptGenerator())
            {
                DatabaseSchema schema = db.GetSchemaInfo(SchemaObjectTypes.Tables);
                // Scripts generated from the schema that was read recreate both tables in the
                // empty second file.
                copy.ExecuteScript(generator.GetCreateTableScript(schema.Tables.Single(t => t.Name == "Customer"), false), 30);
                copy.ExecuteScript(generator.GetCreateTableScript(schema.Tables.Single(t => t.Name == "Orders"), false), 30);
                // Inserting without an Id stores 1, showing the generated integer key numbers
                // itself.
                copy.ExecuteNonQuery("insert into Customer (Name) values ('Ann')");
                Assert.Equal(1L, Convert.ToInt64(copy.ExecuteScalar("select Id from Customer")));
                copy.ExecuteNonQuery("insert into Orders values (1, 1, 1)");
                // Repeating the same Id and Line is rejected, so the composite primary key was
                // kept.
                Assert.ThrowsAny<Exception>(() => copy.ExecuteNonQuery("insert into Orders values (1, 1, 1)"));
            }
        }

        [Fact]
        public void Pragma_ReadsAndSetsSettings()
        {
            using (var db = Create("p.db", false))
            {
                // A newly created file reports journal mode DELETE.
                Assert.Equal(SQLiteDatabase.JournalMode.DELETE, db.Pragma.JournalMode);
                db.Pragma = new SQLiteDatabase.PRAGMA { JournalMode = SQLiteDatabase.JournalMode.WAL, Synchronous = SQLiteDatabase.Synchronous.OFF };
                Assert.Equal("wal", Convert.ToString(db.ExecuteScalar("PRAGMA journal_mode")));
                Assert.Equal(0L, Convert.ToInt64(db.ExecuteScalar("PRAGMA synchronous")));
            }
        }
    }
}
