/*
 * Drives the data commander control through its private toolbar buttons, menus, combo boxes,
 * editor and object tree, checking what each does to the command text, the browser and the result
 * grid. Each test opens a control through the fixture base class on a small database with
 * Customers and Orders tables. Statements run in the background, so tests that execute SQL wait
 * with Pump, which lets the message loop run until a condition holds. Private members are reached
 * by name through Field and Call, so renaming one in the control breaks these tests only when they
 * run, not when they compile.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TalvaRel.Data;
using TalvaRel.Windows.Forms.Data;
using TalvaRel.Windows.Forms.Data.Commander;
using Xunit;

namespace TalvaRel.Tests.Commander
{
    public class CommandControlTests : CommanderFixture
    {
        /// <summary>
        /// Narrows Field to toolbar and menu items, so each call states the item type it expects.
        /// </summary>
        private static T Item<T>(CommandControl control, string name) where T : ToolStripItem
        {
            return Field<T>(control, name);
        }

        /// <summary>
        /// Waits until the explorer has stopped and Execute is enabled again, so the caller reads
        /// results and toolbar in their final state; Pump fails the assertion if that takes too
        /// long.
        /// </summary>
        private static void ExecuteAndWait(CommandControl control, string commandText)
        {
            control.CommandText = commandText;
            DataGridViewExplorer explorer = Field<DataGridViewExplorer>(control, "executionControl");
            Item<ToolStripButton>(control, "toolStripButtonExecute").PerformClick();
            Assert.True(Pump(() => !explorer.Executing && Item<ToolStripButton>(control, "toolStripButtonExecute").Enabled));
        }

        [Fact] // attaching a database lists its objects; keywords are coloured; columns auto-complete
        public void AttachingDatabaseListsObjectsAndSetsSyntax()
        {
            CommandControl control = OpenControl();
            TreeView tree = Field<TreeView>(control, "tvDbObjects");
            var txtCommand = Field<TalvaRel.Windows.Forms.Win32.SyntaxingTextbox.SyntaxingTextbox>(control, "txtCommand");

            // Exactly two root nodes, Tables and Views, sorted before comparing so their order
            // does not matter.
            Assert.Equal(new[] { "Tables", "Views" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Name).OrderBy(n => n));
            // One entry per table, two here.
            Assert.Equal(2, Field<ToolStripComboBox>(control, "toolStripComboBoxTables").ComboBox.Items.Count);
            // Auto-complete already lists table names as soon as the database is attached.
            Assert.Contains(txtCommand.AutoCompleteList, s => s.Contains("Customers"));

            // Colours come from the embedded SyntaxFormating.xml.
            control.CommandText = "select Name -- note";
            // Characters 0 to 5 are "select", a keyword shown in blue.
            txtCommand.Select(0, 6);
            Assert.Equal(System.Drawing.Color.Blue.ToArgb(), txtCommand.SelectionColor.ToArgb());
            // From index 12, seven characters cover "-- note", a comment shown in green.
            txtCommand.Select(12, 7);
            Assert.Equal(System.Drawing.Color.Green.ToArgb(), txtCommand.SelectionColor.ToArgb());

            // "table." asks the control for the table's columns.
            control.CommandText = "select [Customers].";
            // The caret goes to the end, just after the dot, because the list depends on the word
            // before the caret.
            txtCommand.Select(control.CommandText.Length, 0);
            // ShowAutoComplete is private and is called by reflection instead of typing.
            Call(txtCommand, "ShowAutoComplete");
            ListBox list = Field<ListBox>(txtCommand, "autoCompleteListBox");
            Assert.Contains("[Customers].City", list.Items.Cast<string>());
        }

        [Fact] // the tables combo writes a select and loads columns; no table selected clears them
        public void TableAndColumnCombos()
        {
            CommandControl control = OpenControl();
            ToolStripComboBox tables = Field<ToolStripComboBox>(control, "toolStripComboBoxTables");
            ToolStripComboBox columns = Field<ToolStripComboBox>(control, "toolStripComboBoxTableColumns");

            // Picking Customers replaces the text with a select of that table ending in a
            // semicolon and fills the columns combo with its three columns.
            tables.SelectedIndex = tables.ComboBox.Items.Cast<object>().ToList().FindIndex(o => o.ToString().Contains("Customers"));
            Assert.Matches("^select \\* from .*Customers.*;", control.CommandText);
            Assert.Equal(3, columns.ComboBox.Items.Count);

            // With exactly one "from", picking another table swaps the name.
            tables.SelectedIndex = tables.ComboBox.Items.Cast<object>().ToList().FindIndex(o => o.ToString().Contains("Orders"));
            Assert.Contains("Orders", control.CommandText);
            Assert.DoesNotContain("Customers", control.CommandText);

            // With Orders picked, index 2 of the columns combo is Total, which the column button
            // writes into the emptied editor.
            columns.SelectedIndex = 2;
            control.CommandText = string.Empty;
            Item<ToolStripButton>(control, "toolStripButtonTableColumns").PerformClick();
            Assert.Contains("Total", control.CommandText);

            // An index of -1 means no table, and the columns combo is emptied.
            tables.SelectedIndex = -1;
            Assert.Equal(0, columns.ComboBox.Items.Count);
        }

        [Fact] // typing enables Execute, Clear and Save; Clear script empties the editor
        public void EditsToggleButtonsAndClearScript()
        {
            CommandControl control = OpenControl();
            ToolStripButton execute = Item<ToolStripButton>(control, "toolStripButtonExecute");
            ToolStripButton clear = Item<ToolStripButton>(control, "toolStripButtonClearScript");
            // Execute starts disabled while the editor is empty.
            Assert.False(execute.Enabled);

            control.CommandText = "select 1;";
            Assert.True(execute.Enabled);
            Assert.True(clear.Enabled);
            // Any change to the text marks the script unsaved.
            Assert.True(control.UnSaved);

            clear.PerformClick();
            Assert.Equal(string.Empty, control.CommandText);
            Assert.False(execute.Enabled);
        }

        [Theory] // each format keeps every word whole (Compact drops the spaces around operators); Readable and Dissected indent subqueries
        [InlineData("compactToolStripMenuItem", false)]
        [InlineData("readableToolStripMenuItem", true)]
        [InlineData("dissectedToolStripMenuItem", true)]
        public void FormatSql(string menuItem, bool indents)
        {
            CommandControl control = OpenControl();
            const string sql = "SELECT Name, City FROM Customers WHERE Id IN (SELECT CustomerId FROM Orders WHERE Total > 10) ORDER BY Name";
            control.CommandText = sql;
            Item<ToolStripMenuItem>(control, menuItem).PerformClick();

            string formatted = control.CommandText;
            // Splitting on whitespace, commas, parentheses and '>' leaves only the words, so the
            // formats may move line breaks, spaces and those marks but must keep every word in its
            // order.
            Func<string, string[]> words = s => s.Split(new[] { ' ', '\r', '\n', ',', '(', ')', '>' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(words(sql), words(formatted));
            // Four leading spaces on any line count as indentation; Compact must have none.
            Assert.Equal(indents, formatted.Split('\n').Any(line => line.StartsWith("    ")));
            // Readable and Dissected also put ORDER BY Name on a line of its own, ignoring a
            // trailing CR or spaces.
            if (indents) Assert.Contains(formatted.Split('\n'), line => line.TrimEnd('\r', ' ') == "ORDER BY Name");
        }

        [Fact] // select all, cut, paste and undo through the editor menu
        public void EditMenuCutPasteUndo()
        {
            CommandControl control = OpenControl();
            ContextMenuStrip menu = Field<ContextMenuStrip>(control, "commandTextContextMenuStrip");
            Action<string> click = name =>
            {
                // Opening the menu enables the items that apply.
                menu.Show(Field<Control>(control, "txtCommand"), System.Drawing.Point.Empty);
                Item<ToolStripMenuItem>(control, name).PerformClick();
                // Closing the menu after each click means the next Show opens it fresh.
                menu.Close();
            };
            control.CommandText = "select * from Orders;";
            click("selectAllToolStripMenuItem");
            click("cutToolStripMenuItem");
            Assert.Equal(string.Empty, control.CommandText);
            // Pasting twice shows that the cut text stays on the clipboard.
            click("pasteToolStripMenuItem");
            click("pasteToolStripMenuItem");
            // Mono's RichTextBox ends pasted text with a line break.
            Assert.Equal("select * from Orders;select * from Orders;", control.CommandText.TrimEnd());
            // One undo takes back only the second paste.
            click("undoToolStripMenuItem");
            Assert.Equal("select * from Orders;", control.CommandText.TrimEnd());
        }

        [Fact] // Mono: a name dragged from the browser goes into the editor at the drop point; a dropped script opens
        public void DropsOnTheEditor()
        {
            CommandControl control = OpenControl();
            var txtCommand = Field<TalvaRel.Windows.Forms.Win32.SyntaxingTextbox.SyntaxingTextbox>(control, "txtCommand");
            Action<IDataObject, System.Drawing.Point> drop = (data, point) =>
            {
                // Raised as the drag-and-drop loop raises them, with the drop point on the screen.
                point = txtCommand.PointToScreen(point);
                // Copy and Move are offered with no key state, and DragEnter must settle on Copy
                // before DragDrop runs.
                DragEventArgs e = new DragEventArgs(data, 0, point.X, point.Y, DragDropEffects.Copy | DragDropEffects.Move, DragDropEffects.None);
                Call(txtCommand, "OnDragEnter", e);
                Assert.Equal(DragDropEffects.Copy, e.Effect);
                Call(txtCommand, "OnDragDrop", e);
            };
            Assert.True(txtCommand.AllowDrop);

            // The browser drags a table's name once the editor holds text.
            control.CommandText = "select * from ;";
            // Index 14 in "select * from ;" is the semicolon, so the name goes in just before it.
            drop(new DataObject("[Orders]"), txtCommand.GetPositionFromCharIndex(14));
            Assert.Equal("select * from [Orders];", control.CommandText);

            // A file dropped from outside, named as Mono's drop names it (a path, not an array).
            FileInfo script = new FileInfo(Path.Combine(dir.FullName, "dropped.sql"));
            File.WriteAllText(script.FullName, "select Name from Customers;");
            DataObject file = new DataObject();
            file.SetData("FileNameW", script.FullName);
            drop(file, System.Drawing.Point.Empty);
            // A dropped file replaces the editor text and becomes the command file.
            Assert.Equal("select Name from Customers;", control.CommandText);
            Assert.Equal(script.FullName, control.CommandFile.FullName);
        }

        [Fact] // save, new, open and the recently used list
        public void SaveNewOpenAndRecentlyUsed()
        {
            CommandControl control = OpenControl();
            FileInfo file = new FileInfo(Path.Combine(dir.FullName, "script.sql"));
            control.CommandText = "select Name from Customers;";
            // The file holds the text exactly, and saving clears UnSaved.
            control.SaveCommandFile(file);
            Assert.False(control.UnSaved);
            Assert.Equal("select Name from Customers;", File.ReadAllText(file.FullName));

            // A new script empties the editor and forgets the file.
            control.NewCommandFile();
            Assert.Equal(string.Empty, control.CommandText);
            Assert.Null(control.CommandFile);

            control.OpenCommandFile(file);
            Assert.Equal("select Name from Customers;", control.CommandText);
            Assert.Equal(file.FullName, control.CommandFile.FullName);

            var mru = Field<TalvaRel.Windows.Forms.ToolStripMruList>(control, "toolStripMruList1");
            // Load rereads the stored list, so the opened file must have been recorded there under
            // its full path.
            mru.Load();
            Assert.Contains(mru.DropDownItems.OfType<TalvaRel.Windows.Forms.ToolStripMruItem>(), i => i.KeyValuePair.Key == file.FullName);
        }

        [Fact] // executing shows the result grid, counts and the event log; Clear log empties it
        public void ExecuteShowsResultsAndEventLog()
        {
            CommandControl control = OpenControl();
            // Ordering by Id makes row 1 the second customer, Bob; the status bar then counts 2
            // rows and 3 columns.
            ExecuteAndWait(control, "select * from Customers order by Id;");

            Assert.Equal(2, control.SelectedDataTable.Rows.Count);
            Assert.Equal("Bob", control.SelectedDataTable.Rows[1]["Name"]);
            Assert.Equal("2", Item<ToolStripStatusLabel>(control, "tsRowsCount").Text);
            Assert.Equal("3", Item<ToolStripStatusLabel>(control, "tsColumnsCount").Text);
            System.Windows.Forms.RichTextBox log = Field<System.Windows.Forms.RichTextBox>(control, "txtEventLog");
            Assert.Contains("select * from Customers", log.Text);

            // A failing statement writes an error naming the table to the same log.
            ExecuteAndWait(control, "select * from NoSuchTable;");
            Assert.Contains("NoSuchTable", log.Text);

            Item<ToolStripButton>(control, "toolStripButtonClearMsgLog").PerformClick();
            Assert.Equal(string.Empty, log.Text);
        }

        [Fact] // Abort stops a long statement
        public void AbortStopsExecution()
        {
            CommandControl control = OpenControl();
            DataGridViewExplorer explorer = Field<DataGridViewExplorer>(control, "executionControl");
            // The recursive query has no end condition, so it keeps running until aborted.
            control.CommandText = "with recursive c(x) as (select 1 union all select x + 1 from c) select count(*) from c;";
            Item<ToolStripButton>(control, "toolStripButtonExecute").PerformClick();
            // Abort is clicked only once the statement is under way and the button is enabled.
            Assert.True(Pump(() => explorer.Executing && Item<ToolStripButton>(control, "toolStripButtonAbort").Enabled));

            Item<ToolStripButton>(control, "toolStripButtonAbort").PerformClick();
            Assert.True(Pump(() => !explorer.Executing, 10000));
        }

        [Fact] // a timed execution runs the command the set number of times, then unchecks
        public void TimedExecutionRepeats()
        {
            CommandControl control = OpenControl();
            DataGridViewExplorer explorer = Field<DataGridViewExplorer>(control, "executionControl");
            int completed = 0;
            // Counts every completed run, so the test can check the two repeats actually happened.
            explorer.ExecutionCompleted += (s, e) => completed++;
            control.CommandText = "select count(*) from Orders;";

            // WhenShown answers the settings dialog that the click below opens: two repeats, one
            // apart.
            WhenShown<TimedExecutionForm>(form =>
            {
                Field<NumericUpDown>(form, "numericUpDownRepeats").Value = 2;
                Field<NumericUpDown>(form, "numericUpDownInterval").Value = 1;
                Field<Button>(form, "buttonOk").PerformClick();
            });
            ToolStripButton timed = Item<ToolStripButton>(control, "toolStripButtonTimedExecution");
            timed.PerformClick();
            Assert.True(timed.Checked);

            ITimedExecution schedule = Field<ITimedExecution>(control, "timedExecution");
            Assert.Equal(2, schedule.Repeats);
            // The dialog takes the interval in seconds and the schedule keeps milliseconds, so 1
            // becomes 1000.
            Assert.Equal(1000, schedule.Interval);
            // The button unchecks itself after the last of the two runs.
            Assert.True(Pump(() => !timed.Checked && completed == 2, 20000));
        }

        [Fact] // the toolbar shows and hides the browser and results panes
        public void PaneButtonsToggle()
        {
            CommandControl control = OpenControl();
            SplitContainer structure = Field<SplitContainer>(control, "spltCntStrucData");
            SplitContainer query = Field<SplitContainer>(control, "spltCntQueryData");
            // The states before the clicks are kept, because each button flips its pane rather
            // than setting it.
            bool browserCollapsed = structure.Panel1Collapsed;
            bool resultsCollapsed = query.Panel2Collapsed;

            Item<ToolStripButton>(control, "toolStripButtonBrowsersPane").PerformClick();
            Item<ToolStripButton>(control, "toolStripButtonResultsPane").PerformClick();
            Assert.NotEqual(browserCollapsed, structure.Panel1Collapsed);
            Assert.NotEqual(resultsCollapsed, query.Panel2Collapsed);
        }

        [Fact] // the stand-alone window works on the given database, names it in the title and disposes it on close
        public void CommanderFormShowsDatabaseAndDisposesItOnClose()
        {
            iDatabase db = OpenDatabase();
            bool disposed = false;
            // Set when the database is disposed, which closing the form must cause.
            db.Disposed += (s, e) => disposed = true;

            // A command file given here is opened before the window has a handle; Mono then runs
            // the object loader's Invoke off the UI thread, so the test passes none.
            CommanderForm form = new CommanderForm(db, null);
            form.Show();
            CommandControl control = Field<CommandControl>(form, "commandControl1");
            // Objects load in the background; the control is ready once the tables combo is filled
            // and the control is enabled.
            Assert.True(Pump(() => Field<ToolStripComboBox>(control, "toolStripComboBoxTables").ComboBox.Items.Count > 0 && control.Enabled));
            Assert.StartsWith("Data Commander", form.Text);
            Assert.Contains(db.Connection.DataSource, form.Text);

            // Closing disposes the database and detaches it from the control.
            form.Close();
            Assert.True(disposed);
            Assert.Null(control.Database);
        }

        [Fact] // expanding a table loads its columns, keys and help-text node; F5 reloads the tree
        public void BrowserExpandsLazilyAndRefreshes()
        {
            CommandControl control = OpenControl();
            TreeView tree = Field<TreeView>(control, "tvDbObjects");
            TreeNode customers = tree.Nodes["Tables"].Nodes.Cast<TreeNode>().First(n => n.Text.Contains("Customers"));

            // A table's children are loaded only on expand, so Pump waits for the Columns node to
            // appear.
            customers.Expand();
            Assert.True(Pump(() => customers.Nodes["Columns"] != null));
            // Customers shows its three columns and a HelpText node.
            Assert.Equal(3, customers.Nodes["Columns"].Nodes.Count);
            Assert.NotNull(customers.Nodes["HelpText"]);

            // A second connection adds a table the tree has not loaded, so only a reload can show
            // it.
            using (iDatabase db = OpenDatabase())
                db.ExecuteNonQuery("create table Extra (A integer)");
            tree.SelectedNode = tree.Nodes["Tables"];
            // With the Tables node selected, the private handler rebuilds the tree from the
            // database, which now holds Extra.
            Call(control, "UpdateObjectBroweser");
            Assert.True(Pump(() => tree.Nodes["Tables"] != null && tree.Nodes["Tables"].Nodes.Cast<TreeNode>().Any(n => n.Text.Contains("Extra"))));
        }
    }
}
