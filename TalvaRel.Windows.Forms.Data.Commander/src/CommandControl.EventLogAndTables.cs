/*
 * Writes colored, styled entries to a rich-text event log and fills the toolbar combo boxes,
 * context menu and tree view with the current connection's database objects. Each log writer moves
 * the caret to the end, adds a line break only when the log already has text, inserts RTF text and
 * scrolls it into view, with a different color for timestamps, commands, messages, results and
 * errors. PopulateDatabases lists databases only for SqlDatabase connections and otherwise goes
 * straight to PopulateDatabaseObjects. That method reads tables, views, functions and procedures
 * on a separate thread, then hands them to the UI thread to fill the autocomplete list, combo
 * boxes, menus and tree. PopulateTableOptions fills each table's menu item or tree node with
 * columns, keys and indexes, and failed sections there are swallowed while most other failures
 * show a message box.
 */
namespace TalvaRel.Windows.Forms.Data.Commander
{
    using TalvaRel.Data;
    using TalvaRel.Data.Provider;
    using TalvaRel.Windows.Forms;
    using TalvaRel.Windows.Forms.Win32;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Diagnostics;
    using System.Drawing;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Forms;

    public partial class CommandControl : UserControl
    {
        #region Methods

        #region Writing to EventLog

        /// <summary>
        /// Inserts a time-stamp into the txtEventLog.
        /// </summary>
        private void InsertEventLogTimeStamp(string Text)
        {
            // Returns before touching the box while it is being disposed; an
            // ObjectDisposedException that still occurs during the write is caught and ignored
            // below.
            if (txtEventLog.Disposing)
                return;
            try
            {
                // Paired with ResumeLayout in the finally block, so layout resumes even when the
                // insertion throws.
                txtEventLog.SuspendLayout();
                // Clearing the selection around setting SelectionStart to the text length puts the
                // caret at the very end, so the insertion appends instead of replacing selected
                // text.
                txtEventLog.SelectionLength = 0;
                txtEventLog.SelectionStart = txtEventLog.Text.Length;
                txtEventLog.SelectionLength = 0;
                // The break is added only when the log already has text, so the first entry starts
                // on the first line without a blank line above it.
                if (txtEventLog.Text.Length > 0) txtEventLog.AppendText(TalvaRel.Environment.NewLine);
                // The timestamp is bold, one point larger than the log font and grayish, which
                // sets it apart from the entries that follow.
                txtEventLog.InsertTextAsRtf(Text
                    , new System.Drawing.Font(txtEventLog.Font.FontFamily, txtEventLog.Font.Size + 1, System.Drawing.FontStyle.Bold)
                    , RtfColor.Grayish);
                // After the insertion the caret is moved to the new end again, so ScrollToCaret
                // brings the text just added into view.
                txtEventLog.SelectionLength = 0;
                txtEventLog.SelectionStart = txtEventLog.Text.Length;
                txtEventLog.SelectionLength = 0;
                txtEventLog.ScrollToCaret();
            }
            catch (ObjectDisposedException) { }
            finally
            {
                txtEventLog.ResumeLayout();
            }
        }

        /// <summary>
        /// Inserts command text into the txtEventLog.
        /// </summary>
        private void InsertEventLogCommand(string Text)
        {
            if (txtEventLog.Disposing)
                return;
            try
            {
                txtEventLog.SuspendLayout();
                txtEventLog.SelectionLength = 0;
                txtEventLog.SelectionStart = txtEventLog.Text.Length;
                txtEventLog.SelectionLength = 0;
                if (txtEventLog.Text.Length > 0) txtEventLog.AppendText(TalvaRel.Environment.NewLine);
                // Command text is drawn in the command editor's own font and in black, so it looks
                // as it did when typed.
                txtEventLog.InsertTextAsRtf(Text
                    , txtCommand.Font
                    , RtfColor.Black);
                txtEventLog.SelectionLength = 0;
                txtEventLog.SelectionStart = txtEventLog.Text.Length;
                txtEventLog.SelectionLength = 0;
                txtEventLog.ScrollToCaret();
            }
            catch (ObjectDisposedException) { }
            finally
            {
                txtEventLog.ResumeLayout();
            }
            // This call comes after the finally block, so it still runs when an
            // ObjectDisposedException was caught, but not after the early return for a disposing
            // box.
            ShowEventLog();
        }

        /// <summary>
        /// Inserts message text into the txtEventLog.
        /// </summary>
        private void InsertEventLogMessage(string Text)
        {
            if (txtEventLog.Disposing)
                return;
            try
            {
                txtEventLog.SuspendLayout();
                txtEventLog.SelectionLength = 0;
                txtEventLog.SelectionStart = txtEventLog.Text.Length;
                txtEventLog.SelectionLength = 0;
                if (txtEventLog.Text.Length > 0) txtEventLog.AppendText(TalvaRel.Environment.NewLine);
                // Messages use the log font at its normal size and style, in blue.
                txtEventLog.InsertTextAsRtf(Text
                    , new System.Drawing.Font(txtEventLog.Font.FontFamily, txtEventLog.Font.Size, FontStyle.Regular)
                    , RtfColor.Blue);
                txtEventLog.SelectionLength = 0;
                txtEventLog.SelectionStart = txtEventLog.Text.Length;
                txtEventLog.SelectionLength = 0;
                txtEventLog.ScrollToCaret();
                // Here the log is shown inside the try block, so a caught ObjectDisposedException
                // skips it.
                ShowEventLog();
            }
            catch (ObjectDisposedException) { }
            finally
            {
                txtEventLog.ResumeLayout();
            }
        }

        /// <summary>
        /// Inserts result text into the txtEventLog.
        /// </summary>
        private void InsertEventLogResult(string Text)
        {
            if (txtEventLog.Disposing)
                return;
            try
            {
                txtEventLog.SuspendLayout();
                txtEventLog.SelectionLength = 0;
                txtEventLog.SelectionStart = txtEventLog.Text.Length;
                txtEventLog.SelectionLength = 0;
                if (txtEventLog.Text.Length > 0) txtEventLog.AppendText(TalvaRel.Environment.NewLine);
                // Results use the same regular font as messages, but in green.
                txtEventLog.InsertTextAsRtf(Text
                    , new System.Drawing.Font(txtEventLog.Font.FontFamily, txtEventLog.Font.Size, FontStyle.Regular)
                    , RtfColor.Green);
                txtEventLog.SelectionLength = 0;
                txtEventLog.SelectionStart = txtEventLog.Text.Length;
                txtEventLog.SelectionLength = 0;
                txtEventLog.ScrollToCaret();
                ShowEventLog();
            }
            catch (ObjectDisposedException) { }
            finally
            {
                txtEventLog.ResumeLayout();
            }
        }

        /// <summary>
        /// Inserts error text into the txtEventLog.
        /// </summary>
        private void InsertEventLogError(string Text)
        {
            if (txtEventLog.Disposing)
                return;
            try
            {
                txtEventLog.SuspendLayout();
                txtEventLog.SelectionLength = 0;
                txtEventLog.SelectionStart = txtEventLog.Text.Length;
                txtEventLog.SelectionLength = 0;
                if (txtEventLog.Text.Length > 0) txtEventLog.AppendText(TalvaRel.Environment.NewLine);
                // Errors use the same regular font as messages, but in red.
                txtEventLog.InsertTextAsRtf(Text
                    , new System.Drawing.Font(txtEventLog.Font.FontFamily, txtEventLog.Font.Size, FontStyle.Regular)
                    , RtfColor.Red);
                txtEventLog.SelectionLength = 0;
                txtEventLog.SelectionStart = txtEventLog.Text.Length;
                txtEventLog.SelectionLength = 0;
                txtEventLog.ScrollToCaret();
                ShowEventLog();
            }
            catch (ObjectDisposedException) { }
            finally
            {
                txtEventLog.ResumeLayout();
            }
        }

        #endregion

        /// <summary>
        /// Validates the availability status of toolbar and menu buttons.
        /// </summary>
        private void ValidateCommandButtons()
        {
            // Clearing is offered only when the command text holds at least one non-whitespace
            // character.
            toolStripButtonClearScript.Enabled = txtCommand.Text.Trim() != string.Empty;
            // Execution needs an executable execution control whose command type is anything other
            // than Assigned.
            toolStripButtonExecute.Enabled = executionControl.Executable && executionControl.CommandType != DataGridViewExplorer.CommandTypes.Assigned;

            // This item is only ever switched on here, never off, so once enabled it stays
            // enabled; it turns on when a command file exists and the editor holds text.
            if (!newCommandFileToolStripMenuItem.Enabled)
                newCommandFileToolStripMenuItem.Enabled = commandFile != null && !string.IsNullOrEmpty(txtCommand.Text);

            // DoEvents processes pending window messages, so the new button states are painted at
            // once; other queued UI events can also run before this method returns.
            Application.DoEvents();
        }

        /// <summary>
        /// Populates the commands menu.
        /// </summary>
        private void PopulateCommands()
        {
            try
            {
                // The menu is cleared before refilling, so repeated calls don't add duplicate
                // entries.
                toolStripMenuItemCommands.DropDownItems.Clear();
                foreach (string command in new string[] { })
                {
                    System.Windows.Forms.ToolStripMenuItem menuItem = new System.Windows.Forms.ToolStripMenuItem(command);
                    menuItem.Click += new EventHandler(toolStripMenuItemCommand_Click);
                    toolStripMenuItemCommands.DropDownItems.Add(menuItem);
                }
                // The Commands menu is shown only when it holds at least one item.
                toolStripMenuItemCommands.Visible = toolStripMenuItemCommands.DropDownItems.Count > 0;
            }
            catch (Exception ex)
            {
                // Failures are reported to the user and not rethrown.
                MessageBox.Show(this, "Unable to populate a list of available commands. " + ex.Message, "Command Listing failed!", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Populates the list of databases.
        /// </summary>
        private void PopulateDatabases(iDatabase db)
        {
            // Syntax settings are applied first, for every kind of connection.
            SetCommandSyntaxing();
            // Only SqlDatabase provides a database list. Other connections go straight to object
            // population and leave the database controls as they were.
            if (!(db is SqlDatabase))
            {
                PopulateDatabaseObjects(db);
                return;
            }
            try
            {
                // The selection handler is detached while the items are replaced, so clearing and
                // refilling don't act as a user switching databases. It is attached again after
                // the loop.
                toolStripComboBoxDatabases.SelectedIndexChanged -= new System.EventHandler(this.toolStripComboBoxDatabases_SelectedIndexChanged);
                // These member names tell the combo box which properties of each BindingObject
                // supply its display text and its value.
                toolStripComboBoxDatabases.ComboBox.DisplayMember = "DisplayMember";
                toolStripComboBoxDatabases.ComboBox.ValueMember = "ValueMember";
                toolStripComboBoxDatabases.ComboBox.Items.Clear();
                foreach (iDatabase.Database column in ((SqlDatabase)db).GetDatabases())
                {
                    toolStripComboBoxDatabases.ComboBox.Items.Add(new BindingObject(column, column.ToDisplayName(), column.ToString()));
                }
                toolStripComboBoxDatabases.SelectedIndexChanged += new EventHandler(toolStripComboBoxDatabases_SelectedIndexChanged);
                // The database controls are shown only when there is more than one database to
                // choose from. For example, 1 database hides them and 2 show them.
                if (toolStripComboBoxDatabases.Items.Count > 1)
                {
                    ResizeCombobox(toolStripComboBoxDatabases);
                    toolStripLabelDatabases.Visible = true;
                    toolStripComboBoxDatabases.Visible = true;
                    toolStripButtonDatabases.Visible = true;
                    toolStripButtonDatabasesRefresh.Visible = true;
                    toolStripSeparatorDatabases.Visible = true;
                }
                else
                {
                    toolStripLabelDatabases.Visible = false;
                    toolStripComboBoxDatabases.Visible = false;
                    toolStripButtonDatabases.Visible = false;
                    toolStripButtonDatabasesRefresh.Visible = false;
                    toolStripSeparatorDatabases.Visible = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Unable to populate a list of available databases for this connection. " + ex.Message, "Database Listing failed!", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Populates the list of database objects.
        /// </summary>
        private void PopulateDatabaseObjects(iDatabase db)
        {
            // Read on the calling thread before the worker starts; it decides whether the control
            // is disabled while objects load and enabled again afterwards.
            bool notFirstConnection = firstConnection || Enabled;
            try
            {
                // A null database returns before any thread is started.
                if (db == null) return;
                // Objects are fetched on a separate named thread, so the UI stays responsive.
                // Every control change below is marshalled back with Invoke.
                new Thread(new ThreadStart(delegate
                {
                    try
                    {
                        // Blocks until handleChanged is signaled before calling Invoke, which
                        // needs the control's window handle.
                        if (!handleChanged.WaitOne())
                            return;
                        if (notFirstConnection)
                        {
                            // Enabled must be set on the UI thread, so the change is marshalled
                            // with Invoke.
                            this.Invoke(new MethodInvoker(() =>
                            {
                                this.Enabled = false;
                            }));
                        }
                        try
                        {
                            // The nested try/finally chain runs each later fetch even when an
                            // earlier one throws. For example, a failing GetTables still lets
                            // GetViews and the procedure lookups run. If several fetches throw,
                            // the exception that reaches the outer catch is the last one thrown.
                            try
                            {
                                // The results go into the class's tables, views, functions and
                                // procedures fields, which the UI-thread step below reads.
                                tables = db.GetTables();
                            }
                            finally
                            {
                                try
                                {
                                    views = db.GetViews();
                                }
                                finally
                                {
                                    // Functions are read only for SqlDatabase, and procedures for
                                    // SqlDatabase and OleDatabase. For other connections these
                                    // fields keep their previous values, or an empty collection if
                                    // they were null.
                                    if (db is SqlDatabase)
                                    {
                                        try
                                        {
                                            functions = ((SqlDatabase)db).GetFunctions();
                                        }
                                        finally
                                        {
                                            procedures = ((SqlDatabase)db).GetProcedures();
                                        }
                                    }
                                    else if (db is OleDatabase)
                                        procedures = ((OleDatabase)db).GetProcedures();
                                }
                            }
                        }
                        finally
                        {
                            // Null collections are replaced with empty ones so the UI step can
                            // enumerate them. Because this runs in a finally block, the UI is
                            // still filled with whatever was read before any exception moves on to
                            // the catch below.
                            if (tables == null)
                                tables = new iDatabase.TableCollection();
                            if (views == null)
                                views = new iDatabase.ViewCollection();
                            if (functions == null)
                                functions = new iDatabase.FunctionCollection();
                            if (procedures == null)
                                procedures = new iDatabase.ProcedureCollection();

                            // Invoke runs the fill on the UI thread and blocks the worker until it
                            // finishes.
                            this.Invoke(new MethodInvoker(() =>
                            {
                                // The autocomplete list gets tables and views for every
                                // connection, but functions and procedures only for SqlDatabase
                                // connections.
                                foreach (iDatabase.Table table in tables)
                                {
                                    txtCommand.AutoCompleteList.Add(table.ToString());
                                }
                                foreach (iDatabase.View view in views)
                                {
                                    txtCommand.AutoCompleteList.Add(view.ToString());
                                }
                                if (db is SqlDatabase)
                                {
                                    foreach (iDatabase.Function function in functions)
                                    {
                                        txtCommand.AutoCompleteList.Add(function.ToString());
                                    }
                                    foreach (iDatabase.Procedure procedure in procedures)
                                    {
                                        txtCommand.AutoCompleteList.Add(procedure.ToString());
                                    }
                                }
                                // Each collection feeds two fillers: one for the toolbar and menu,
                                // and one for the tree view.
                                PopulateTables(tables);
                                PopulateTablesForTreeView(tables);
                                PopulateViews(views);
                                PopulateViewsForTreeView(views);
                                PopulateFunctions(functions);
                                PopulateFunctionsForTreeView(functions);
                                PopulateProcedures(procedures);
                                PopulateProceduresForTreeView(procedures);
                                // When only one group node exists, for example just Tables, it is
                                // expanded so its objects show at once.
                                if (tvDbObjects.Nodes.Count == 1)
                                {
                                    tvDbObjects.Nodes[0].Expand();
                                }
                            }));
                        }
                    }
                    catch (Exception exc)
                    {
                        // The error dialog is shown on the UI thread through Invoke, with the
                        // control as its owner.
                        this.Invoke(new MethodInvoker(() =>
                        {
                            MessageBox.Show(this, "Failed populating database objects. " + exc.Message, "Database objects", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }));
                    }
                    finally
                    {
                        // Re-enabling happens in the finally block and under the same condition as
                        // disabling, so a failed load doesn't leave the control disabled.
                        if (notFirstConnection)
                        {
                            this.Invoke(new MethodInvoker(() =>
                            {
                                this.Enabled = true;
                            }));
                        }
                    }
                }))
                { Name = "PopulateDatabaseObjectsThread" }
                .Start();
            }
            catch (Exception ex)
            {
                // This catch handles only failures in starting the thread; errors on the worker
                // are handled inside it.
                MessageBox.Show(this, "Unable to get a list of available database objects. " + ex.Message, "Object Listing failed!", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Populates the list of tables.
        /// </summary>
        private void PopulateTables(iDatabase db)
        {
            try
            {
                // Fetches synchronously on the calling thread, then hands the result to the
                // collection overload.
                iDatabase.TableCollection tables = db.GetTables();
                PopulateTables(tables);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Unable to get a list of available tables for this database. " + ex.Message, "Table Listing failed!", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Rebuilds the tables combo box and the context-menu table list from the given collection;
        /// the tree view is handled separately by PopulateTablesForTreeView.
        /// </summary>
        private void PopulateTables(iDatabase.TableCollection tables)
        {
            // A null collection leaves every control unchanged.
            if (tables == null)
                return;
            try
            {
                try
                {
                    commandTextToolStrip.SuspendLayout();
                    // The column combo box is emptied first because its entries belong to the
                    // previously selected table.
                    toolStripComboBoxTableColumns.ComboBox.Items.Clear();
                    toolStripComboBoxTableColumns.Text = string.Empty;
                    // The selection handler is detached during the refill, so clearing and adding
                    // items raise no table selection.
                    toolStripComboBoxTables.SelectedIndexChanged -= new System.EventHandler(this.toolStripComboBoxTables_SelectedIndexChanged);
                    toolStripComboBoxTables.ComboBox.Items.Clear();
                    toolStripComboBoxTables.ComboBox.DisplayMember = "DisplayMember";
                    toolStripComboBoxTables.ComboBox.ValueMember = "ValueMember";
                    toolStripComboBoxTables.Text = string.Empty;
                    foreach (iDatabase.Table column in tables)
                    {
                        toolStripComboBoxTables.ComboBox.Items.Add(new BindingObject(column, column.ToDisplayName(), column.ToString()));
                    }
                    toolStripComboBoxTables.SelectedIndexChanged += new EventHandler(toolStripComboBoxTables_SelectedIndexChanged);
                }
                finally
                {
                    // Visibility is decided in the finally block, so it matches whatever items
                    // were added, even if the loop threw.
                    if (toolStripComboBoxTables.ComboBox.Items.Count > 0)
                    {
                        ResizeCombobox(toolStripComboBoxTables);
                        toolStripLabelTables.Visible = true;
                        toolStripComboBoxTables.Visible = true;
                        toolStripButtonTables.Visible = true;
                        toolStripButtonTablesRefresh.Visible = true;
                        toolStripSeparatorTables.Visible = true;
                        // A lone table is selected automatically. When the loop completed, the
                        // handler is attached again, so this raises
                        // toolStripComboBoxTables_SelectedIndexChanged.
                        if (toolStripComboBoxTables.ComboBox.Items.Count == 1)
                            toolStripComboBoxTables.SelectedIndex = 0;
                    }
                    else
                    {
                        toolStripLabelTables.Visible = false;
                        toolStripComboBoxTables.Visible = false;
                        toolStripButtonTables.Visible = false;
                        toolStripButtonTablesRefresh.Visible = false;
                        toolStripSeparatorTables.Visible = false;
                    }
                    commandTextToolStrip.ResumeLayout();
                }
                try
                {
                    commandTextContextMenuStrip.SuspendLayout();
                    toolStripMenuItemTables.DropDownItems.Clear();
                    // The context menu lists tables only when there are fewer than 100. For
                    // example, 99 tables are listed, while 100 leave the submenu empty, and the
                    // finally block then hides it.
                    if (tables.Count < 100)
                    {
                        System.Windows.Forms.ToolStripMenuItem item = null;
                        System.Windows.Forms.ToolStripMenuItem subItem = null;
                        foreach (iDatabase.Table table in tables)
                        {
                            // Each table item keeps its table in Tag. Its help-text subitem gives
                            // it a submenu, so DropDownOpening can fire when the user opens it.
                            item = new System.Windows.Forms.ToolStripMenuItem(table.ToDisplayName());
                            item.DropDownOpening += new EventHandler(toolStripMenuItemTable_DropDownOpening);
                            item.Click += new EventHandler(toolStripMenuItemTable_Click);
                            item.Tag = table;
                            item.Image = dataObjectImageList.Images[imgKeyDataTable];
                            toolStripMenuItemTables.DropDownItems.Add(item);
                            subItem = new System.Windows.Forms.ToolStripMenuItem(tvObjNodeSqlHelpTextLabel);
                            subItem.Image = dataObjectImageList.Images[imgKeySqlScript];
                            subItem.Click += new EventHandler(toolStripMenuItemObjectHelpText_Click);
                            item.DropDownItems.Add(subItem);
                        }
                    }
                }
                finally
                {
                    // The Tables menu is enabled and visible only when it holds items.
                    toolStripMenuItemTables.Enabled = toolStripMenuItemTables.DropDownItems.Count > 0;
                    toolStripMenuItemTables.Visible = toolStripMenuItemTables.Enabled;
                    commandTextContextMenuStrip.ResumeLayout();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Unable to populate a list of available tables for this database. " + ex.Message, "Table Listing failed!", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Merges the given tables into the "Tables" group node. Nodes for tables no longer present
        /// are removed, new tables are added, and nodes already listed are kept with their
        /// children.
        /// </summary>
        private void PopulateTablesForTreeView(iDatabase.TableCollection tables)
        {
            if (tables == null)
                return;
            try
            {
                try
                {
                    tvDbObjects.BeginUpdate();
                    TreeNode objectNode = null;
                    // A missing group node is created but not yet inserted; it joins the tree only
                    // if it ends up with children.
                    if (tvDbObjects.Nodes["Tables"] == null)
                    {
                        objectNode = new TreeNode("Tables");
                        objectNode.Name = "Tables";
                        objectNode.ImageKey = imgKeyDataTables;
                        objectNode.SelectedImageKey = imgKeyDataTables;
                    }
                    else
                    {
                        objectNode = tvDbObjects.Nodes["Tables"];
                    }
                    // After RemoveAt, i is decremented so the node that shifted into slot i is not
                    // skipped. For example, removing index 2 of 5 sets i to 1, and the loop then
                    // checks the former index 3 at position 2.
                    for (int i = 0; i < objectNode.Nodes.Count; i++)
                    {
                        if (!tables.Contains((iDatabase.Table)objectNode.Nodes[i].Tag))
                        {
                            objectNode.Nodes.RemoveAt(i--);
                        }
                    }
                    bool alreadyListed = false;
                    TreeNode item = null;
                    foreach (iDatabase.Table table in tables)
                    {
                        alreadyListed = false;
                        // A table counts as listed when any existing node's Tag equals it, so each
                        // table scans every child node.
                        for (int i = 0; i < objectNode.Nodes.Count; i++)
                        {
                            if (table.Equals((iDatabase.Table)objectNode.Nodes[i].Tag))
                            {
                                alreadyListed = true;
                            }
                        }
                        if (!alreadyListed)
                        {
                            item = new TreeNode(table.ToDisplayName());
                            item.ImageKey = imgKeyDataTable;
                            item.SelectedImageKey = imgKeyDataTable;
                            item.Tag = table;
                            // The help-text child gives each new table node an expand glyph;
                            // PopulateTableOptions(TreeNode) adds it again after clearing the
                            // node.
                            item.Nodes.Add(tvObjNodeHelpTextName, tvObjNodeSqlHelpTextLabel, imgKeySqlScript, imgKeySqlScript);
                            objectNode.Nodes.Add(item);
                        }
                    }
                    // The group is inserted when it gained children and isn't in the tree yet, and
                    // removed when it is empty but still present. For example, if every table was
                    // dropped, the existing group disappears.
                    if ((objectNode.Nodes.Count > 0) && (tvDbObjects.Nodes["Tables"] == null))
                    {
                        tvDbObjects.Nodes.Insert(0, objectNode);
                    }
                    else if ((objectNode.Nodes.Count <= 0) && (tvDbObjects.Nodes["Tables"] != null))
                    {
                        tvDbObjects.Nodes.Remove(tvDbObjects.Nodes["Tables"]);
                    }
                    // Sort reorders the whole tree, so index 0 above fixes only where the group is
                    // inserted, not where it finally sits.
                    tvDbObjects.Sort();
                }
                finally
                {
                    // EndUpdate is in the finally block so the tree always resumes redrawing.
                    tvDbObjects.EndUpdate();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Unable to populate a list of available tables for this database. " + ex.Message, "TreeView Table Listing failed!", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Populates the list of columns for table.
        /// </summary>
        private void PopulateTableColumns(iDatabase db, iDatabase.Table table)
        {
            try
            {
                // Columns are looked up synchronously by the table's schema and name.
                iDatabase.Table.ColumnCollection columns = db.GetTableColumns(table.Schema, table.Name);
                // The handler is detached during the refill and attached again afterwards, so
                // repopulating raises no column selection.
                toolStripComboBoxTableColumns.SelectedIndexChanged -= new System.EventHandler(this.toolStripComboBoxTableColumns_SelectedIndexChanged);
                toolStripComboBoxTableColumns.ComboBox.Items.Clear();
                toolStripComboBoxTableColumns.ComboBox.DisplayMember = "DisplayMember";
                toolStripComboBoxTableColumns.ComboBox.ValueMember = "ValueMember";
                toolStripComboBoxTableColumns.Text = string.Empty;
                foreach (iDatabase.Table.Column column in columns)
                {
                    toolStripComboBoxTableColumns.ComboBox.Items.Add(new BindingObject(column, column.ToDisplayName(), column.ToString()));
                }
                toolStripComboBoxTableColumns.SelectedIndexChanged += new EventHandler(toolStripComboBoxTableColumns_SelectedIndexChanged);
                // Unlike the database list, a single column is enough to show the column controls.
                if (toolStripComboBoxTableColumns.ComboBox.Items.Count > 0)
                {
                    ResizeCombobox(toolStripComboBoxTableColumns);
                    toolStripLabelTableColumns.Visible = true;
                    toolStripComboBoxTableColumns.Visible = true;
                    toolStripButtonTableColumns.Visible = true;
                    toolStripButtonTableColumnsRefresh.Visible = true;
                    toolStripSeparatorTableColumns.Visible = true;
                }
                else
                {
                    toolStripLabelTableColumns.Visible = false;
                    toolStripComboBoxTableColumns.Visible = false;
                    toolStripButtonTableColumns.Visible = false;
                    toolStripButtonTableColumnsRefresh.Visible = false;
                    toolStripSeparatorTableColumns.Visible = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Unable to populate a list of available table columns for this database. " + ex.Message, "Table Column Listing failed!", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Populates the options for table.
        /// </summary>
        private void PopulateTableOptions(iDatabase db, iDatabase.Table table, System.Windows.Forms.ToolStripMenuItem parentItem)
        {
            parentItem.DropDownItems.Clear();
            // The help-text item added with the table item is cleared above, so it is added again.
            System.Windows.Forms.ToolStripMenuItem helpItem = new System.Windows.Forms.ToolStripMenuItem(tvObjNodeSqlHelpTextLabel);
            helpItem.Image = dataObjectImageList.Images[imgKeySqlScript];
            helpItem.Click += new EventHandler(toolStripMenuItemObjectHelpText_Click);
            parentItem.DropDownItems.Add(helpItem);
            // Each section has its own try with an empty catch, so one failing lookup doesn't stop
            // the others. A section's item stays in the menu even when its lookup throws.
            try
            {
                System.Windows.Forms.ToolStripMenuItem columnsItem = new System.Windows.Forms.ToolStripMenuItem("Columns");
                columnsItem.Image = dataObjectImageList.Images[imgKeyDataTableColumns];
                parentItem.DropDownItems.Add(columnsItem);
                PopulateTableColumns(db, table, columnsItem);
            }
            catch (Exception) { }
            try
            {
                System.Windows.Forms.ToolStripMenuItem primaryKeysItem = new System.Windows.Forms.ToolStripMenuItem(tvObjNodeTablePrimaryKeysLabel);
                primaryKeysItem.Image = dataObjectImageList.Images[imgKeyDataTablePK];
                // Key and index items are added hidden, so they appear only if the helper called
                // next makes them visible.
                primaryKeysItem.Visible = false;
                parentItem.DropDownItems.Add(primaryKeysItem);
                PopulateTablePrimaryKeys(db, table, primaryKeysItem);
            }
            catch (Exception) { }
            try
            {
                System.Windows.Forms.ToolStripMenuItem primaryKeysItem = new System.Windows.Forms.ToolStripMenuItem(tvObjNodeTableForeignKeysLabel);
                primaryKeysItem.Image = dataObjectImageList.Images[imgKeyDataTableFK];
                primaryKeysItem.Visible = false;
                parentItem.DropDownItems.Add(primaryKeysItem);
                PopulateTableForeignKeys(db, table, primaryKeysItem);
            }
            catch (Exception) { }
            try
            {
                System.Windows.Forms.ToolStripMenuItem indexesItem = new System.Windows.Forms.ToolStripMenuItem("Indexes");
                indexesItem.Image = dataObjectImageList.Images[imgKeyDataTableIX];
                indexesItem.Visible = false;
                parentItem.DropDownItems.Add(indexesItem);
                PopulateTableIndexes(db, table, indexesItem);
            }
            catch (Exception) { }
            // The help item added above keeps the count at one or more when this line runs.
            parentItem.Enabled = parentItem.DropDownItems.Count > 0;
        }

        /// <summary>
        /// Populates the options for table.
        /// </summary>
        private void PopulateTableOptions(iDatabase db, iDatabase.Table table, TreeNode parentNode)
        {
            // Clearing drops any children from an earlier expansion, so the node is rebuilt from
            // fresh lookups.
            parentNode.Nodes.Clear();
            // The help-text node added with the table node is cleared above, so it is added again.
            parentNode.Nodes.Add(tvObjNodeHelpTextName, tvObjNodeSqlHelpTextLabel, imgKeySqlScript, imgKeySqlScript);
            try
            {
                // Nodes.Add with key, text and two image keys returns the new node, which is
                // passed on to be filled. A lookup that throws leaves that node in place.
                PopulateTableColumns(db, table, parentNode.Nodes.Add("Columns", "Columns", imgKeyDataTableColumns, imgKeyDataTableColumns));
            }
            catch (Exception) { }
            try
            {
                PopulateTablePrimaryKeys(db, table, parentNode.Nodes.Add(tvObjNodeTablePrimaryKeysName, tvObjNodeTablePrimaryKeysLabel, imgKeyDataTablePK, imgKeyDataTablePK));
            }
            catch (Exception) { }
            try
            {
                PopulateTableForeignKeys(db, table, parentNode.Nodes.Add(tvObjNodeTableForeignKeysName, tvObjNodeTableForeignKeysLabel, imgKeyDataTableFK, imgKeyDataTableFK));
            }
            catch (Exception) { }
            try
            {
                PopulateTableIndexes(db, table, parentNode.Nodes.Add("Indexes", "Indexes", imgKeyDataTableIX, imgKeyDataTableIX));
            }
            catch (Exception) { }
            if (parentNode.Nodes.Count <= 0)
                parentNode.Parent.Nodes.Remove(parentNode);
        }

        private void PopulateTableColumns(iDatabase db, iDatabase.Table table, System.Windows.Forms.ToolStripMenuItem parentItem)
        {
            try
            {
                parentItem.DropDownItems.Clear();
                bool isPrimaryKey = false;
                // Primary keys are fetched once before the loop, so each column is checked by
                // membership without another query.
                iDatabase.Table.PrimaryKeyCollection tablePrimaryKeyColumns = db.GetTablePrimaryKeys(table);
                foreach (iDatabase.Table.Column column in db.GetTableColumns(table.Schema, table.Name))
                {
                    // A null key collection is treated as having no primary keys.
                    isPrimaryKey = tablePrimaryKeyColumns != null && tablePrimaryKeyColumns.Contains(column);
                    // Key columns get a different display text, through ToDisplayName(true), and
                    // the primary-key image.
                    System.Windows.Forms.ToolStripMenuItem columnItem = new System.Windows.Forms.ToolStripMenuItem(column.ToDisplayName(isPrimaryKey));
                    columnItem.Tag = column;
                    columnItem.Image = (isPrimaryKey) ? dataObjectImageList.Images[imgKeyPrimaryKey] : dataObjectImageList.Images[imgKeyNode];
                    columnItem.Click += toolStripMenuItemTableColumn_Click;
                    parentItem.DropDownItems.Add(columnItem);
                }
                // The Columns item is enabled and visible only when at least one column was
                // listed.
                parentItem.Enabled = parentItem.DropDownItems.Count > 0;
                parentItem.Visible = parentItem.Enabled;
            }
            catch (Exception ex)
            {
                // On failure, the state still reflects the columns added before the error. For
                // example, 3 columns added before a throw leave the item visible. The error is
                // then rethrown with the original as its inner exception, and PopulateTableOptions
                // swallows it.
                parentItem.Enabled = parentItem.DropDownItems.Count > 0;
                parentItem.Visible = parentItem.Enabled;
                throw new Exception("Unable to populate a list of available table columns. " + ex.Message, ex);
            }
        }

        #endregion
    }
}
