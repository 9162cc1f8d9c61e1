/*
 * Checks CSV writing and several schema-model helpers on in-memory data. Sample builds a four-row
 * table whose values cover a comma and quote inside one value, a DBNull, an empty string and two
 * names differing only in case. The tests use it for quoting, progress, equality with deleted rows
 * and distinct selection. The remaining tests build HelpText objects, a table collection and
 * indexes directly to check ALTER rewriting, normalized comparison strings, name lookups and index
 * signatures. Each test instance gets its own temp folder, removed on dispose.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using TalvaRel.Data;
using TalvaRel.Data.Provider;
using Xunit;

namespace TalvaRel.Tests.Data
{
    public class CsvAndModelTests : IDisposable
    {
        private readonly DirectoryInfo folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dataa-csv-" + Guid.NewGuid().ToString("N")));

        public void Dispose()
        {
            // An IOException is swallowed so a file still held open does not fail the test during
            // cleanup.
            try { this.folder.Delete(true); } catch (IOException) { }
        }

        private static TalvaRel.Data.Common.DataTable Sample()
        {
            var table = new TalvaRel.Data.Common.DataTable("T");
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("City", typeof(string));
            // The first name holds a comma and a quote, so CSV must wrap it in quotes and double
            // the quote: a,b"c becomes "a,b""c".
            table.Rows.Add("a,b\"c", "Oslo");
            // DBNull here and the empty string in the next row are both written as an empty field,
            // giving ann, and ANN, with nothing after the comma.
            table.Rows.Add("ann", DBNull.Value);
            table.Rows.Add("ANN", "");
            table.Rows.Add("bob", "Rome");
            return table;
        }

        [Fact]
        public void WriteCsv_QuotesValuesReportsProgressAndHeadersReadBack()
        {
            var table = Sample();
            var progress = new List<int>();
            table.ExportProgressChanged += (s, e) => progress.Add(e.ProgressPercentage);
            string file = Path.Combine(this.folder.FullName, "t.csv");
            table.WriteCsv(file);

            string[] lines = File.ReadAllLines(file);
            Assert.Equal(new[] { "Name,City", "\"a,b\"\"c\",Oslo", "ann,", "ANN,", "bob,Rome" }, lines);
            // One progress event per row out of four: 1 of 4 is 25, then 50, 75 and 100.
            Assert.Equal(new[] { 25, 50, 75, 100 }, progress);

            // a second writer appends rows without a second header
            using (var writer = new CsvWriter(file, System.Text.Encoding.UTF8))
            {
                long written = 0;
                writer.RecordWritten += (s, e) => written = e.RecordsTransferred;
                // The 4 passed with the reader is the record count; RecordWritten reports the
                // running total, which ends at 4.
                writer.Write(Sample().CreateDataReader(), 4);
                Assert.Equal(4, written);
            }
            // Five lines from the first write plus four appended rows and no second header make 9.
            Assert.Equal(9, File.ReadAllLines(file).Length);

            var header = CsvDatabase.GetFileHeader(new FileInfo(file));
            Assert.Equal(new[] { "Name", "City" }, header.Fields.Select(f => f.Name).ToArray());
        }

        [Fact]
        public void WriteCsv_LeavesTheCallersStreamOpenAndQuotesNumbersHoldingTheDelimiter()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // German culture formats 1.5 as 1,5, whose comma is the delimiter, so the field must
            // come out quoted.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var table = new TalvaRel.Data.Common.DataTable("T");
                table.Columns.Add("Price", typeof(decimal));
                table.Rows.Add(1.5m);
                var stream = new MemoryStream();
                table.WriteCsv(stream);
                // The stream is rewound and read after WriteCsv returns, which only works because
                // the writer left it open.
                stream.Position = 0;
                string[] lines = new StreamReader(stream).ReadToEnd().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal(new[] { "Price", "\"1,5\"" }, lines);
            }
            finally
            {
                // The thread culture is restored in finally so later tests on this thread keep
                // their formatting.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Equals_ReadsDeletedRowsThroughTheirOriginalValues()
        {
            Func<bool, TalvaRel.Data.Common.DataTable> table = deleteFirst =>
            {
                var t = Sample();
                // AcceptChanges first makes Delete mark the row as Deleted instead of removing it,
                // so Equals must read that row through its original values.
                t.AcceptChanges();
                if (deleteFirst) t.Rows[0].Delete();
                return t;
            };
            Assert.True(table(true).Equals(table(true)));
            Assert.False(table(true).Equals(table(false)));
        }

        [Fact]
        public void SelectDistinct_IgnoresCaseAndTreatsNullAsEmpty()
        {
            var table = Sample();
            // The default comparison ignores case, so ann and ANN collapse to the first one seen,
            // ann.
            Assert.Equal(new[] { "a,b\"c", "ann", "bob" }, table.SelectDistinct("[Name]").Select(r => (string)r["Name"]).ToArray());
            // Rows starting with a are a,b"c/Oslo, ann/null and ANN/empty; treating null as empty
            // and ignoring case, the last two match, giving 2, while Ordinal keeps ann and ANN
            // apart, giving 3.
            Assert.Equal(2, table.SelectDistinct("Name, City", "Name like 'a%'").Length);
            Assert.Equal(3, table.SelectDistinct("Name, City", "Name like 'a%'", StringComparison.Ordinal).Length);
            // An unknown column throws exactly Exception, since Assert.Throws does not accept
            // derived exception types.
            Assert.Throws<Exception>(() => table.SelectDistinct("Nope"));
        }

        [Fact]
        public void HelpText_AlterFormAndComparableString()
        {
            var help = new iDatabase.View.HelpText(new[] { "-- made by hand", "/* v1 */ create VIEW [dbo].[V] as", "select 'Create  X' as A" });
            // Only the CREATE keyword on the create line turns into ALTER, keeping the comment in
            // front of it; the quoted 'Create  X' stays as it is and the lines are joined with
            // CRLF.
            Assert.Equal("-- made by hand\r\n/* v1 */ ALTER VIEW [dbo].[V] as\r\nselect 'Create  X' as A", help.ToAlterCommandText());

            var same = new iDatabase.View.HelpText(new[] { "CREATE   view [dbo].[V] AS select 'Create  X'   as a -- note" });
            var other = new iDatabase.View.HelpText(new[] { "CREATE view [dbo].[V] AS select 'Create X' as a" });
            // With all three flags true, same, which differs from help in keyword case, spacing
            // outside the literal and a trailing comment, compares equal, while other, which only
            // drops a space inside the quoted literal, compares different; null gives an empty
            // string.
            Func<iDatabase.IHelpText, string> comparable = h => iDatabase.GetComparableString(h, true, true, true);
            Assert.Equal(comparable(help), comparable(same));
            Assert.NotEqual(comparable(help), comparable(other));
            Assert.Equal(string.Empty, comparable(null));
        }

        [Fact]
        public void Model_EqualityLookupsAndIndexSignature()
        {
            var tables = new iDatabase.TableCollection();
            tables.Add("dbo", "Orders", null);
            // An empty schema matches and names compare ignoring case, but a different explicit
            // schema does not match.
            Assert.True(tables.Contains("", "ORDERS"));
            Assert.False(tables.Contains("sales", "Orders"));
            Assert.Equal("[dbo].[Orders]", tables[0].ToString());
            Assert.Equal(new iDatabase.Table("DBO", "orders"), tables[0]);
            // A view and a table with the same schema and name are not equal.
            Assert.False(new iDatabase.View("dbo", "Orders").Equals(tables[0]));

            // a and b differ in number, name and one boolean argument but list the same columns in
            // the same order and direction, differing only in case, so their signatures match
            // until b gains an included column.
            var a = new iDatabase.Table.Index("dbo", "T", null, 1, "IX_A", false, true, false, null, false, false);
            a.AddColumn("X", true);
            a.AddColumn("Y", false);
            var b = new iDatabase.Table.Index("dbo", "T", null, 2, "PK__T__1234", false, true, false, null, true, false);
            b.AddColumn("x", true);
            b.AddColumn("y", false);
            Assert.Equal(a.TypeSignature(), b.TypeSignature());
            // Column names are bracketed and comma-separated, and descending columns get DESC.
            Assert.Equal("[X], [Y] DESC", a.ColumnNames);
            Assert.Null(b.IndexName());
            // An index with no columns gives null rather than an empty string.
            Assert.Null(new iDatabase.Table.Index("", "T", null, 0, "I", false, false, false, null, false, false).ColumnNames);
            b.AddIncludedColumn("Z");
            Assert.NotEqual(a.TypeSignature(), b.TypeSignature());
        }
    }
}
