/*
 * Drives the TalvaRel DataGridView through its own key, mouse and window-message handlers on a
 * real shown form, and checks filtering, quick find, header menus, row details, clipboard copy and
 * CSV export. TestGrid hosts the grid on a form it owns, binds a DataTable, and pumps the message
 * loop after each simulated input so that queued work settles before the assertions run. Every
 * test builds its grid from the People table, in some tests changed first. The helpers at the end
 * reach protected handlers such as OnKeyDown and OnMouseDown through reflection. They answer the
 * CSV options dialog from a timer that polls the open forms while the export runs.
 */
namespace TalvaRel.Tests.Grid
{
    using System;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using TalvaRel.Windows.Forms;
    using TalvaRel.Windows.Forms.DataGridViewUtils;
    using Xunit;
    using Grid = TalvaRel.Windows.Forms.DataGridView;

    /// <summary>
    /// The TalvaRel grid on a shown form, bound to a DataTable; keys go through its own OnKeyDown.
    /// </summary>
    public class TestGrid : Grid, IDisposable
    {
        /// <summary>
        /// The form holds the grid as a child control, so disposing the form also disposes the
        /// grid; IDisposable.Dispose below disposes only this form.
        /// </summary>
        public readonly System.Windows.Forms.Form Form = new System.Windows.Forms.Form();

        public TestGrid(DataTable table)
        {
            // Without the placeholder new row, Rows.Count equals the table's row count, which is 5
            // for People, as the tests assert.
            this.AllowUserToAddRows = false;
            this.Dock = DockStyle.Fill;
            this.Form.ClientSize = new System.Drawing.Size(500, 300);
            this.Form.Controls.Add(this);
            // Showing the form before binding gives the grid a handle and a layout, which
            // PointToScreen and GetCellDisplayRectangle in the click helpers work against.
            this.Form.Show();
            this.DataSource = table;
            // Lets the binding's queued layout and events run before the constructor returns.
            Pump();
        }

        /// <summary>
        /// Calls the grid's OnKeyDown directly rather than sending a window message, so the grid's
        /// shortcut handling runs on this thread before Pump drains whatever it queued.
        /// </summary>
        public void Press(Keys keys)
        {
            this.OnKeyDown(new KeyEventArgs(keys));
            Pump();
        }

        /// <summary>
        /// A double click as Mono delivers it: the grid finds the cell under the mouse pointer.
        /// </summary>
        public void DoubleClickCell(int column, int row)
        {
            // The rectangle is in grid client coordinates. Its centre is turned into a screen
            // point and put under the pointer, because OnDoubleClick carries no position. For a
            // 100x22 cell at (41, 45) the client point is (91, 56).
            System.Drawing.Rectangle cell = this.GetCellDisplayRectangle(column, row, false);
            Cursor.Position = this.PointToScreen(new System.Drawing.Point(cell.X + (cell.Width / 2), cell.Y + (cell.Height / 2)));
            this.OnDoubleClick(EventArgs.Empty);
            Pump();
        }

        /// <summary>
        /// The WM_CONTEXTMENU a right click over the column's header sends, with its screen point.
        /// </summary>
        public void RightClickHeader(int column)
        {
            // Row index -1 gives the column header's rectangle rather than a data cell's.
            System.Drawing.Rectangle header = this.GetCellDisplayRectangle(column, -1, false);
            System.Drawing.Point point = this.PointToScreen(new System.Drawing.Point(header.X + (header.Width / 2), header.Y + (header.Height / 2)));
            // wParam is the grid's handle, and lParam packs the screen point with Y in the high 16
            // bits and X in the low 16 bits. The point (300, 200) gives 0x00C8012C.
            Message message = Message.Create(this.Handle, 0x007B, this.Handle, (IntPtr)((point.Y << 16) | point.X));
            // WndProc is called directly, so the grid handles the message on this thread before
            // Pump runs.
            this.WndProc(ref message);
            Pump();
        }

        public static void Pump()
        {
            // Five DoEvents passes give messages posted while earlier ones were handled a chance
            // to run too. The count is a fixed bound, not a wait for idle.
            for (int i = 0; i < 5; i++)
            {
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Five rows not in name order, with a null City for Bert and a name containing an
        /// apostrophe; the sort, find and filter tests depend on these values.
        /// </summary>
        public static DataTable People()
        {
            DataTable table = new DataTable("People");
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("City", typeof(string));
            table.Columns.Add("Age", typeof(int));
            table.Rows.Add("Dora", "Oslo", 40);
            table.Rows.Add("Anna", "Bern", 30);
            table.Rows.Add("Carl", "Oslo", 20);
            table.Rows.Add("Bert", null, 50);
            table.Rows.Add("O'Brien", "Cork", 60);
            return table;
        }

        /// <summary>
        /// Explicit, so a using block disposes only the form, which then disposes the grid it
        /// contains; calling grid.Dispose() directly still takes the ordinary control disposal
        /// path.
        /// </summary>
        void IDisposable.Dispose()
        {
            this.Form.Dispose();
        }
    }

    /// <summary>
    /// Each test creates its own grid and form and feeds input through TestGrid and the private
    /// helpers at the end of this class.
    /// </summary>
    public class DataGridViewTests
    {
        [Fact]
        public void BindTable_FilterKeyWrapsAndRestoresHeaderCells()
        {
            using (TestGrid grid = new TestGrid(TestGrid.People()))
            {
                Assert.Equal(5, grid.Rows.Count);
                DataGridViewColumnHeaderCell original = grid.Columns["City"].HeaderCell;

                // Ctrl+Shift+L wraps each header cell in a filter header cell that keeps the
                // original and its text, with no filter applied yet.
                grid.Press(Keys.Control | Keys.Shift | Keys.L);
                var cell = Assert.IsType<DataGridViewDataFilterColumnHeaderCell>(grid.Columns["City"].HeaderCell);
                Assert.Equal("City", grid.Columns["City"].HeaderText);
                Assert.Same(original, cell.OriginalHeaderCell);
                Assert.False(grid.IsFiltered);

                // The second press unwraps, putting back the very same header cell instance.
                grid.Press(Keys.Control | Keys.Shift | Keys.L);
                Assert.Same(original, grid.Columns["City"].HeaderCell);
            }
        }

        [Fact]
        public void QuickFind_BinarySearchOnSortedColumn_BothDirections()
        {
            using (TestGrid grid = new TestGrid(TestGrid.People()))
            {
                // Sorted ascending, the names read Anna, Bert, Carl, Dora, O'Brien, so row 0 is
                // Anna and the search opens with the current cell's text.
                grid.Sort(grid.Columns["Name"], System.ComponentModel.ListSortDirection.Ascending);
                grid.CurrentCell = grid[0, 0];
                grid.Press(Keys.Control | Keys.F);

                QuickFind quickFind = grid.Controls.OfType<QuickFind>().Single();
                Assert.True(quickFind.Visible);
                Assert.Equal("Name", quickFind.Column);
                Assert.Equal("Anna", quickFind.Search);

                // On the sorted column the search is a binary search; Carl sits at row 2 and
                // becomes the current, selected cell.
                Type(quickFind, "Carl");
                Assert.Equal("Carl", grid.CurrentCell.Value);
                Assert.True(grid.CurrentCell.OwningRow.Selected);

                // No exact match: the row where the text would be inserted.
                Type(quickFind, "Bz");
                // Bz sorts after Bert and before Carl, so the insertion point is row 2, Carl.
                Assert.Equal("Carl", grid.CurrentCell.Value);

                // Descending, the order is O'Brien, Dora, Carl, Bert, Anna, so the search compares
                // in reverse and finds Bert at row 3.
                grid.Sort(grid.Columns["Name"], System.ComponentModel.ListSortDirection.Descending);
                grid.CurrentCell = grid[0, 0];
                Type(quickFind, "Bert");
                Assert.Equal(3, grid.CurrentCell.RowIndex);
            }
        }

        [Fact]
        public void QuickFind_UnsortedColumn_PrefixSearchWrapsUpwards_EnterLeaves()
        {
            using (TestGrid grid = new TestGrid(TestGrid.People()))
            {
                // Column 1 is City and row 3 is Bert's null city, so the search starts below Bern.
                grid.CurrentCell = grid[1, 3];
                grid.Press(Keys.Control | Keys.F);
                QuickFind quickFind = grid.Controls.OfType<QuickFind>().Single();

                // The match is a case-insensitive prefix: bE matches Bern at row 1, which is
                // reached by going up from row 3.
                Type(quickFind, "bE");
                Assert.Equal(1, grid.CurrentCell.RowIndex);

                // With no match the current cell stays where it was.
                Type(quickFind, "nowhere");
                Assert.Equal(1, grid.CurrentCell.RowIndex);

                quickFind.Controls.OfType<TextBox>().Single().Focus();
                // Enter in the find text box closes QuickFind. OnKeyDown is protected, so SendKey
                // reaches it by reflection.
                SendKey(quickFind.Controls.OfType<TextBox>().Single(), Keys.Enter);
                Assert.False(quickFind.Visible);

                // A whole row selected and its current cell empty: the search starts out empty.
                grid.Columns.Add("Note", "Note");
                // Index 3 is the new unbound Note column, so the current cell has no value. The
                // same QuickFind instance is reopened, and the earlier text nowhere does not carry
                // over.
                grid.CurrentCell = grid[3, 3];
                grid.Rows[3].Selected = true;
                grid.Press(Keys.Control | Keys.F);
                Assert.Equal("Note", quickFind.Column);
                Assert.Equal(string.Empty, quickFind.Search);
            }
        }

        [Fact]
        public void EmptyGrid_FilterKeyCopyAndHeaderFindNeedNoCurrentCell()
        {
            DataTable table = TestGrid.People();
            // Only the rows are cleared, so the grid keeps its columns but has no current cell.
            table.Rows.Clear();

            using (TestGrid grid = new TestGrid(table))
            {
                Assert.Null(grid.CurrentCell);
                grid.AllowUserToFilterData = true;
                // Alt+Down and Ctrl+C with filtering on, and Find from the header menu, must each
                // return without throwing when there is no current cell.
                grid.Press(Keys.Alt | Keys.Down);
                grid.Press(Keys.Control | Keys.C);
                grid.AllowUserToFilterData = false;

                grid.AllowUserToHideColumns = true;
                grid.RightClickHeader(0);
                ContextMenuStrip menu = grid.Columns[0].HeaderCell.ContextMenuStrip;
                UserClick(menu, menu.Items.OfType<ToolStripMenuItem>().First(i => i.Text == "Find"));
                Assert.Empty(grid.Controls.OfType<QuickFind>());
            }
        }

        [Fact]
        public void ShowHideColumns_MenuListsColumns_UserUncheckHidesButNotTheLast()
        {
            using (TestGrid grid = new TestGrid(TestGrid.People()))
            {
                // Enabling column hiding gives each header cell a context menu with Find and the
                // show/hide entry.
                grid.AllowUserToHideColumns = true;
                ContextMenuStrip menu = grid.Columns[0].HeaderCell.ContextMenuStrip;
                // The menu is shown directly at the grid's top-left corner instead of through a
                // right click.
                menu.Show(grid, System.Drawing.Point.Empty);
                TestGrid.Pump();
                Assert.Equal(new[] { "Find", "Show\\Hide Columns" }, menu.Items.OfType<ToolStripMenuItem>().Select(i => i.Text));

                ToolStripMenuItem showHide = menu.Items.OfType<ToolStripMenuItem>().Last();
                showHide.ShowDropDown();
                TestGrid.Pump();
                // The first drop-down item hosts a tree with one checked node per column, in
                // column order.
                ToolStripTreeView host = (ToolStripTreeView)showHide.DropDownItems[0];
                Assert.Equal(new[] { "Name", "City", "Age" }, host.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.True(host.Nodes.Cast<TreeNode>().All(n => n.Checked));

                // The hosted control's first child is the TreeView itself.
                System.Windows.Forms.TreeView tree = (System.Windows.Forms.TreeView)host.Control.Controls[0];
                Assert.True(tree.ClientRectangle.Contains(host.Nodes[2].Bounds), "the column tree is cut off");
                // UserToggle clicks City's check box, which hides the City column.
                UserToggle(tree, host.Nodes[1]);
                Assert.False(grid.Columns["City"].Visible);

                // Setting a check from code changes no column.
                host.Nodes[0].Checked = false;
                Assert.True(grid.Columns["Name"].Visible);
                // Restores the check set from code, so the next user click starts from a checked
                // Name.
                host.Nodes[0].Checked = true;

                // Hiding Age leaves Name as the only visible column. Unchecking Name is then
                // refused and its node is checked again, so one column always stays visible.
                UserToggle(tree, host.Nodes[2]);
                UserToggle(tree, host.Nodes[0]);
                Assert.False(grid.Columns["Age"].Visible);
                Assert.True(grid.Columns["Name"].Visible);
                Assert.True(host.Nodes[0].Checked);
                menu.Close();

                // The tree goes with the grid, so no finalizer is left to dispose it.
                grid.Dispose();
                Assert.True(host.IsDisposed);
            }
        }

        [Fact]
        public void RightClickHeaders_OpenTheirMenus_WhoseFindOpensQuickFind()
        {
            using (TestGrid grid = new TestGrid(TestGrid.People()))
            {
                // A grid-level context menu is set so the test can check that a header right click
                // shows the header's menu instead.
                grid.AllowUserToHideColumns = true;
                grid.ContextMenuStrip = new ContextMenuStrip();
                grid.ContextMenuStrip.Items.Add("Export to CSV...");
                // Column 0's menu is opened and closed first, so the items built there must then
                // appear in column 1's menu when it opens.
                grid.RightClickHeader(0);
                grid.Columns[0].HeaderCell.ContextMenuStrip.Close();
                grid.RightClickHeader(1);
                ContextMenuStrip menu = grid.Columns[1].HeaderCell.ContextMenuStrip;
                Assert.True(menu.Visible);
                Assert.False(grid.ContextMenuStrip.Visible);
                // The items come over from the first header's menu, and all show.
                Assert.True(menu.Items.Cast<ToolStripItem>().All(i => i.Visible));

                UserClick(menu, menu.Items.OfType<ToolStripMenuItem>().First(i => i.Text == "Find"));
                Assert.True(grid.Controls.OfType<QuickFind>().Single().Visible);
                grid.ContextMenuStrip.Dispose();
            }
        }

        [Fact]
        public void Filter_PickValues_AndAcrossColumns_AllRemoves()
        {
            using (TestGrid grid = new TestGrid(TestGrid.People()))
            {
                // Turning filtering on wraps the header cells, so the casts below succeed.
                grid.AllowUserToFilterData = true;
                var city = (DataGridViewDataFilterColumnHeaderCell)grid.Columns["City"].HeaderCell;
                var name = (DataGridViewDataFilterColumnHeaderCell)grid.Columns["Name"].HeaderCell;

                // City lists (All), (Blanks) for Bert's null, then the distinct values sorted;
                // Oslo appears once although two rows hold it.
                Assert.Equal(new[] { "(All)", "(Blanks)", "Bern", "Cork", "Oslo" }, MenuTexts(city));
                // Oslo leaves Dora and Carl, 2 of the 5 rows.
                Pick(city, "Oslo");
                Assert.Equal(2, grid.Rows.Count);
                Assert.True(grid.IsFiltered);
                Assert.Equal("2 of 5 records", DataGridViewDataFilterColumnHeaderCell.GetFilterStatus(grid));

                // The other column offers only the values left by the first filter.
                Assert.Equal(new[] { "(All)", "Carl", "Dora" }, MenuTexts(name));
                // Filters on two columns combine as AND, leaving only Carl.
                Pick(name, "Carl");
                Assert.Equal("Carl", grid[0, 0].Value);
                Assert.Equal(1, grid.Rows.Count);

                // (All) clears City's filter while Name's filter stays. The O'Brien pick then
                // checks a value containing an apostrophe.
                Pick(city, "(All)");
                Pick(name, "O'Brien");
                Assert.Equal("O'Brien", grid[0, 0].Value);
                Pick(name, "(All)");
                // (Blanks) keeps the rows whose City is null, which is only Bert.
                Pick(city, "(Blanks)");
                Assert.Equal("Bert", grid[0, 0].Value);

                // Unwrapping the header cells removes every filter, so all five rows return and
                // the status text is empty.
                grid.Press(Keys.Control | Keys.Shift | Keys.L);
                Assert.Equal(5, grid.Rows.Count);
                Assert.Equal(string.Empty, DataGridViewDataFilterColumnHeaderCell.GetFilterStatus(grid));
            }
        }

        [Fact]
        public void DoubleClick_OpensRowDetails_WhenAllowed()
        {
            using (TestGrid grid = new TestGrid(TestGrid.People()))
            {
                // With AllowUserToDoubleClickForDetails off, the double click opens no details
                // form.
                grid.DoubleClickCell(0, 1);
                Assert.Empty(Application.OpenForms.OfType<RowDetailsForm>());

                grid.AllowUserToDoubleClickForDetails = true;
                // Row 1 is Anna's row. The details list holds one item per column, with the column
                // name and the cell's text.
                grid.DoubleClickCell(0, 1);
                RowDetailsForm details = Application.OpenForms.OfType<RowDetailsForm>().Single();
                System.Windows.Forms.ListView list = details.Controls.OfType<System.Windows.Forms.ListView>().Single();
                Assert.Equal(
                    new[] { "Name=Anna", "City=Bern", "Age=30" },
                    list.Items.Cast<ListViewItem>().Select(i => i.Text + "=" + i.SubItems[1].Text));
                details.Close();
                // Lets the close finish before IsDisposed is checked.
                TestGrid.Pump();
                Assert.True(details.IsDisposed);
            }
        }

        [Fact]
        public void CtrlC_CopiesPlainText()
        {
            using (TestGrid grid = new TestGrid(TestGrid.People()))
            {
                // Without header text, the copy holds only the two selected cells of row 1,
                // tab-separated; any trailing line break is trimmed before comparing.
                grid.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
                grid.ClearSelection();
                grid[0, 1].Selected = true;
                grid[1, 1].Selected = true;
                grid.Press(Keys.Control | Keys.C);
                Assert.Equal("Anna\tBern", Clipboard.GetText().TrimEnd('\r', '\n'));
            }
        }

        [Fact]
        public void ExportCsv_VisibleColumns_QualifiesText_ThreeStateCheckBoxes()
        {
            DataTable table = TestGrid.People();
            // Member holds Y and N in the first two rows and null in the other three.
            table.Columns.Add("Member", typeof(string));
            table.Rows[0]["Member"] = "Y";
            table.Rows[1]["Member"] = "N";
            // Row 4's City contains the delimiter and quotes, so it must be written qualified,
            // with each inner quote doubled.
            table.Rows[4]["City"] = "Cork; \"IE\"";
            // A unique temporary file name, so runs cannot collide.
            string file = Path.Combine(Path.GetTempPath(), "winb-export-" + Guid.NewGuid().ToString("N") + ".csv");

            using (TestGrid grid = new TestGrid(table))
            {
                grid.AutoGenerateColumns = false;
                grid.Columns.Remove("Member");
                // Replaces the generated Member text column with a three-state check box column on
                // the same field, with Y and N as its true and false values.
                grid.Columns.Add(new DataGridViewCheckBoxColumn(true) { Name = "Member", DataPropertyName = "Member", TrueValue = "Y", FalseValue = "N" });
                // Hiding Age checks that hidden columns are left out; the header line is
                // Name;City;Member.
                grid.Columns["Age"].Visible = false;
                TestGrid.Pump();

                bool completed = false;
                // grid.Export finishes through ExportCompleted, so the loop below pumps messages
                // until the flag is set or 20 seconds pass.
                grid.ExportCompleted += (s, e) => completed = true;
                Timer answer = AnswerCsvOptions(file, ";");
                grid.Export(new Grid.DataGridViewCsvExporter(grid, true));

                DateTime end = DateTime.Now.AddSeconds(20);
                while (!completed && DateTime.Now < end)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }

                answer.Dispose();
                Assert.True(completed);
                // Y becomes True, N becomes False and null becomes Unknown. Bert's null City is an
                // empty field, and Cork; "IE" is wrapped in quotes with its inner quotes doubled.
                Assert.Equal(
                    new[] { "Name;City;Member", "Dora;Oslo;True", "Anna;Bern;False", "Carl;Oslo;Unknown", "Bert;;Unknown", "O'Brien;\"Cork; \"\"IE\"\"\";Unknown" },
                    File.ReadAllLines(file));
                File.Delete(file);

                // A file that can't be written: the failure is reported on the UI thread, and the
                // grid is enabled again.
                Exception reported = null;
                // The failure arrives through Application.ThreadException. The handler is attached
                // only for this export and removed in finally, so other tests do not see it.
                System.Threading.ThreadExceptionEventHandler report = (s, e) => reported = e.Exception;
                Application.ThreadException += report;
                try
                {
                    // The parent folder is the deleted file's name with an extension added, which
                    // does not exist as a directory, so writing out.csv fails.
                    answer = AnswerCsvOptions(Path.Combine(file + ".missing", "out.csv"), ";");
                    grid.Export(new Grid.DataGridViewCsvExporter(grid, true));
                    end = DateTime.Now.AddSeconds(20);
                    // Waits for both the report and the re-enabled grid, for up to 20 seconds.
                    while ((reported == null || !grid.Enabled) && DateTime.Now < end)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(10);
                    }

                    answer.Dispose();
                }
                finally
                {
                    Application.ThreadException -= report;
                }

                // With nothing reported, reported?.Message is null and the assertion fails instead
                // of throwing.
                Assert.StartsWith("Data export failed.", reported?.Message);
                Assert.True(grid.Enabled);
            }
        }

        [Fact]
        public void ExportCsv_SkipsImageListAndProgressColumns()
        {
            string file = Path.Combine(Path.GetTempPath(), "winb-export-" + Guid.NewGuid().ToString("N") + ".csv");

            using (TestGrid grid = new TestGrid(TestGrid.People()))
            {
                // Image-list and progress columns bound to Name and Age; the expected lines show
                // neither appears in the CSV.
                grid.Columns.Add(new DataGridViewImageListColumn { DataPropertyName = "Name", ImageList = new ImageList() });
                grid.Columns.Add(new DataGridViewProgressColumn { DataPropertyName = "Age" });
                TestGrid.Pump();

                // The exporter's own work, on this thread, so that a failure fails the test.
                using (Timer answer = AnswerCsvOptions(file, ","))
                {
                    // The exporter's Export is called here instead of grid.Export, and the using
                    // disposes the timer once it returns.
                    new Grid.DataGridViewCsvExporter(grid, true).Export();
                }

                // Only the header line and the first two rows are compared.
                Assert.Equal(new[] { "Name,City,Age", "Dora,Oslo,40", "Anna,Bern,30" }, File.ReadAllLines(file).Take(3));
                File.Delete(file);
            }
        }

        /// <summary>
        /// Fills in and accepts the CSV options dialog once it opens.
        /// </summary>
        private static Timer AnswerCsvOptions(string file, string delimiter)
        {
            // This WinForms timer ticks on the UI thread, so it fires only while that thread pumps
            // messages; it polls every 50 ms until the dialog appears.
            Timer answer = new Timer { Interval = 50 };
            answer.Tick += (s, e) =>
            {
                CsvExportOptionsForm options = Application.OpenForms.OfType<CsvExportOptionsForm>().FirstOrDefault();
                if (options != null)
                {
                    // Stopped before answering, so the dialog is filled in only once even if
                    // another tick arrives; the caller still disposes the timer.
                    answer.Stop();
                    options.FileName = file;
                    options.Delimiter = delimiter;
                    options.TextQualifier = "\"";
                    // DataRowHeader makes the export write the column header line that the tests
                    // expect first.
                    options.DataRowHeader = true;
                    ((Button)options.AcceptButton).PerformClick();
                }
            };
            answer.Start();
            return answer;
        }

        private static void Type(QuickFind quickFind, string text)
        {
            // Sets the text directly instead of typing keys; Pump then lets the search triggered
            // by the change run.
            quickFind.Controls.OfType<TextBox>().Single().Text = text;
            TestGrid.Pump();
        }

        private static void SendKey(Control control, Keys key)
        {
            // OnKeyDown is protected, so it is found on Control by reflection and invoked on the
            // text box.
            typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(control, new object[] { new KeyEventArgs(key) });
            TestGrid.Pump();
        }

        /// <summary>
        /// Clicks the node's check box, so the tree reports a mouse action.
        /// </summary>
        private static void UserToggle(System.Windows.Forms.TreeView tree, TreeNode node)
        {
            // The point lies 8 pixels left of the node's text bounds, where the check box is
            // drawn, at the node's vertical middle.
            MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, node.Bounds.Left - 8, node.Bounds.Top + (node.Bounds.Height / 2), 0);
            typeof(Control).GetMethod("OnMouseDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(tree, new object[] { click });
            TestGrid.Pump();
        }

        /// <summary>
        /// Clicks the item with the mouse, so its strip reports the item clicked.
        /// </summary>
        private static void UserClick(ToolStrip strip, ToolStripItem item)
        {
            MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, item.Bounds.X + (item.Bounds.Width / 2), item.Bounds.Y + (item.Bounds.Height / 2), 0);
            // Move, then down, then up at the item's centre: the move makes the item the hovered
            // one, so the press and release land on it.
            foreach (string name in new[] { "OnMouseMove", "OnMouseDown", "OnMouseUp" })
            {
                typeof(Control).GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(strip, new object[] { click });
            }

            TestGrid.Pump();
        }

        private static ContextMenuStrip OpenFilterMenu(DataGridViewDataFilterColumnHeaderCell cell)
        {
            cell.ShowDataFilterContextMenu();
            TestGrid.Pump();
            // The filter menu is read from the cell's private dataFilterMenu field.
            return (ContextMenuStrip)typeof(DataGridViewDataFilterColumnHeaderCell)
                .GetField("dataFilterMenu", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(cell);
        }

        private static string[] MenuTexts(DataGridViewDataFilterColumnHeaderCell cell)
        {
            ContextMenuStrip menu = OpenFilterMenu(cell);
            string[] texts = menu.Items.OfType<ToolStripMenuItem>().Select(i => i.Text).ToArray();
            // Closed after reading, so the menu is not left open during later steps.
            menu.Close();
            return texts;
        }

        private static void Pick(DataGridViewDataFilterColumnHeaderCell cell, string text)
        {
            // Single fails the test if the text is absent or appears twice, and PerformClick
            // applies the pick.
            OpenFilterMenu(cell).Items.OfType<ToolStripMenuItem>().Single(i => i.Text == text).PerformClick();
            TestGrid.Pump();
        }
    }
}
