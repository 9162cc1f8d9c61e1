/*
 * Runs DataGridViewExplorer on a real form against a SQLite file with a three-row Customers table,
 * which the constructor creates per test. The constructor records every explorer event as a short
 * string in events. Tests then compare the whole sequence. Execute returns while the command still
 * runs: Run and Pump keep the UI message loop turning until a Completed entry appears. Only then
 * do the tests inspect tabs, grids and the selected table.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using TalvaRel.Data;
using TalvaRel.Data.Provider;
using TalvaRel.Windows.Forms.Data;
using Xunit;

namespace TalvaRel.Tests.Explorer
{
    /// <summary>
    /// DataGridViewExplorer on a shown form, running against a SQLite file each test creates.
    /// </summary>
    public class DataGridViewExplorerTests : IDisposable
    {
        private readonly DirectoryInfo dir;
        private readonly iDatabase database;
        private readonly Form host;
        private readonly DataGridViewExplorer explorer;
        /// <summary>
        /// Filled by the event handlers on the UI thread, in the order the events are raised.
        /// </summary>
        private readonly List<string> events = new List<string>();

        public DataGridViewExplorerTests()
        {
            dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "explorer-" + Guid.NewGuid().ToString("N")));
            FileInfo file = SQLiteDatabase.CreateFile(new FileInfo(Path.Combine(dir.FullName, "test.db")));
            database = new SQLiteDatabase(file);
            database.ExecuteNonQuery("create table Customers (Id integer primary key, Name text, City text)");
            // The integer primary key numbers the rows 1 to 3. Oslo appears twice and Rome once,
            // so grouping by City gives 2 rows.
            database.ExecuteNonQuery("insert into Customers (Name, City) values ('Ann', 'Oslo'), ('Bob', 'Rome'), ('Cy', 'Oslo')");

            host = new Form { Width = 800, Height = 600 };
            explorer = new DataGridViewExplorer { Dock = DockStyle.Fill, Database = database };
            host.Controls.Add(explorer);
            host.Show();
            explorer.ExecutionStarted += (s, e) => events.Add("Started");
            // TimeStamp entries keep only their type, so the sequence can be compared exactly
            // whatever their message says.
            explorer.EventOccurred += (s, e) => events.Add(e.EventType + (e.EventType == DataGridViewExplorer.EventTypes.TimeStamp ? "" : ":" + e.Message));
            explorer.ErrorOccurred += (s, e) => events.Add("Error:" + e.Exception.Message);
            // Counts over all result tables. For the two-statement script: 2 tables, 2 + 2 = 4
            // columns, 3 + 2 = 5 rows, giving Completed:2/4/5.
            explorer.ExecutionCompleted += (s, e) => events.Add(string.Format("Completed:{0}/{1}/{2}", e.ResultSet.Tables, e.ResultSet.Columns, e.ResultSet.Rows));
        }

        public void Dispose()
        {
            // The host is disposed first, taking the explorer with it, then the database, and only
            // then the folder that holds its file.
            host.Dispose();
            database.Dispose();
            try { dir.Delete(true); } catch (IOException) { }
        }

        /// <summary>
        /// Polls condition, handling UI messages and sleeping 10 ms between checks. Returns false
        /// once timeout milliseconds pass. With a condition that is never true it simply pumps for
        /// the whole timeout.
        /// </summary>
        private static bool Pump(Func<bool> condition, int timeout = 5000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeout)
                    return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        private void Run(string commandText)
        {
            explorer.CommandText = commandText;
            explorer.Execute();
            // Any old Completed entry would end this wait at once, so a second Run needs events
            // cleared first.
            Assert.True(Pump(() => events.Exists(e => e.StartsWith("Completed"))));
        }

        [Fact] // a two-statement script gives two grid tabs; events come in order on the UI thread
        public void ExecutesScriptIntoOneGridPerTable()
        {
            const string script = "select Name, City from Customers order by Id; select City, count(*) as N from Customers group by City;";
            Run(script);

            Assert.Equal(new[] { "Started", "TimeStamp", "Command:" + script, "Result:(3 row(s) returned)", "Result:(2 row(s) returned)", "Completed:2/4/5" },
                events.ToArray());
            Assert.False(explorer.Executing);
            Assert.True(explorer.Executable);

            // The first child control of the explorer is the tab strip that holds one grid per
            // result table.
            TalvaRel.Windows.Forms.TabStripControl tabs = (TalvaRel.Windows.Forms.TabStripControl)explorer.Controls[0];
            Assert.Equal(new[] { "Table1", "Table2" }, new[] { tabs.TabStrips[0].Caption, tabs.TabStrips[1].Caption });
            Assert.Equal("Ann", explorer.SelectedDataGridView.Rows[0].Cells["Name"].Value);
            // Switching to tab 1 makes the grouped result, with its 2 rows, the selected table and
            // grid source.
            tabs.SelectedIndex = 1;
            Assert.Equal(2, explorer.SelectedDataTable.Rows.Count);
            Assert.Same(explorer.SelectedDataTable, explorer.SelectedDataGridView.DataSource);

            // A new run replaces the previous results; DML reports the rows it changed.
            events.Clear();
            Run("update Customers set City = 'Bergen' where City = 'Oslo'");
            // The second-last entry is the result line just before Completed.
            Assert.Equal("Result:(2 row(s) affected)", events[events.Count - 2]);
            // An update returns no result table, so the earlier tabs are removed and none is
            // added.
            Assert.Equal(0, tabs.TabStripCount);
            Assert.Null(explorer.SelectedDataTable);
        }

        [Fact] // an SQL error reaches ErrorOccurred before completion; results read before it stay
        public void ReportsSqlErrorThroughErrorOccurred()
        {
            Run("select 1 as One; select * from Missing;");

            Assert.Contains(events, e => e.StartsWith("Error:") && e.Contains("Missing"));
            // Only the first statement's table counts: 1 table, 1 column, 1 row.
            Assert.Equal("Completed:1/1/1", events[events.Count - 1]);
            Assert.True(events.IndexOf("Result:(1 row(s) returned)") < events.FindIndex(e => e.StartsWith("Error:")));
            // SQLite integers arrive as Int64, hence 1L.
            Assert.Equal(1L, explorer.SelectedDataTable.Rows[0][0]);
        }

        [Fact] // Abort cancels a statement that would never end, without an error
        public void AbortStopsRunningCommand()
        {
            // The recursive query has no stopping condition, so only Abort can end it.
            explorer.CommandText = "with recursive c(x) as (select 1 union all select x + 1 from c) select count(*) from c;";
            explorer.Execute();
            Assert.True(explorer.Executing);
            Assert.False(explorer.Executable);
            // Gives the command 300 ms to start running before it is aborted.
            Pump(() => false, 300);

            explorer.Abort();
            Assert.True(explorer.Aborting);
            // Aborting is true until execution has actually ended, after which both flags clear.
            Assert.True(Pump(() => !explorer.Executing, 10000));
            Assert.False(explorer.Aborting);
            Assert.Contains("Message:Execution aborted by the user.", events);
            Assert.DoesNotContain(events, e => e.StartsWith("Error:"));
        }

        [Fact] // every result grid gets its filter drop-downs, also a tab first shown after the run
        public void EveryResultGridHasFilterHeaders()
        {
            Run("select Name, City from Customers; select City from Customers;");

            TalvaRel.Windows.Forms.TabStripControl tabs = (TalvaRel.Windows.Forms.TabStripControl)explorer.Controls[0];
            for (int i = 0; i < tabs.TabStripCount; i++)
            {
                tabs.SelectedIndex = i;
                // Lets a tab shown for the first time create and lay out its grid before its
                // header cells are checked.
                Application.DoEvents();
                Assert.NotEmpty(explorer.SelectedDataGridView.Columns);
                foreach (DataGridViewColumn column in explorer.SelectedDataGridView.Columns)
                    Assert.IsType<TalvaRel.Windows.Forms.DataGridViewUtils.DataGridViewDataFilterColumnHeaderCell>(column.HeaderCell);
            }
        }

        [Fact] // a double click on a result cell opens the row's details
        public void DoubleClickOnResultOpensRowDetails()
        {
            Run("select Name, City from Customers order by Id;");

            // Delivered as Mono delivers a double click: the grid finds the cell under the pointer.
            System.Windows.Forms.DataGridView grid = explorer.SelectedDataGridView;
            // Column 0 of row 1, the second data row, taken in grid coordinates and turned into a
            // screen point at its centre.
            System.Drawing.Rectangle cell = grid.GetCellDisplayRectangle(0, 1, false);
            Cursor.Position = grid.PointToScreen(new System.Drawing.Point(cell.X + cell.Width / 2, cell.Y + cell.Height / 2));
            // OnDoubleClick is protected, so reflection raises it without moving the real mouse.
            typeof(Control).GetMethod("OnDoubleClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(grid, new object[] { EventArgs.Empty });

            Assert.True(Pump(() => Application.OpenForms.Count > 1));
            // The most recently opened form is taken to be the details window.
            Form details = Application.OpenForms[Application.OpenForms.Count - 1];
            Assert.IsType<TalvaRel.Windows.Forms.RowDetailsForm>(details);
            details.Close();
        }
    }
}
