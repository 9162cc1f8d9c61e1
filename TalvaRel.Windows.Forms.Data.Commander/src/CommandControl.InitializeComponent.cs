/*
 * Builds the control's layout: a toolbar over a database object tree beside a command editor above
 * event-log and results tabs, and wires their handlers.
 */
using TalvaRel.Data;
using TalvaRel.Windows.Forms.Data;
using TalvaRel.Windows.Forms.Data.Commander;
using TalvaRel.Windows.Forms.Win32;
using System;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace TalvaRel.Windows.Forms.Data.Commander {
    /// <summary>
    /// UserControl providing an interface to issue commands to a 
    /// networked SQL Server Databse.
    /// </summary>
    public partial class CommandControl : UserControl {

        /// <summary>
        /// Layout stays suspended until every child is configured, so docking is computed once.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommandControl));
            this.commandTextContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemCommands = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemTables = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemViews = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemFunctions = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemProcedures = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.formatSqlSyntaxToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.compactToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.readableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dissectedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.undoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.redoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openCommandFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveCommandFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.toggleViewImageList = new System.Windows.Forms.ImageList(this.components);
            this.dataObjectImageList = new System.Windows.Forms.ImageList(this.components);
            this.statusTimer = new System.Windows.Forms.Timer(this.components);
            this.commandTextToolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripDropDownButtonFile = new System.Windows.Forms.ToolStripDropDownButton();
            this.newConnectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cloneConnectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparatorConnection = new System.Windows.Forms.ToolStripSeparator();
            this.newCommandFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openCommandFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveCommandFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveCommandFileAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMruList1 = new TalvaRel.Windows.Forms.ToolStripMruList();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonClearScript = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparatorScript = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonExecute = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonAbort = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonTimedExecution = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonBrowsersPane = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonResultsPane = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparatorDatabases = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabelDatabases = new System.Windows.Forms.ToolStripLabel();
            this.toolStripComboBoxDatabases = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripButtonDatabasesRefresh = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonDatabases = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparatorTables = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabelTables = new System.Windows.Forms.ToolStripLabel();
            this.toolStripComboBoxTables = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripButtonTablesRefresh = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonTables = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparatorTableColumns = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabelTableColumns = new System.Windows.Forms.ToolStripLabel();
            this.toolStripComboBoxTableColumns = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripButtonTableColumnsRefresh = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonTableColumns = new System.Windows.Forms.ToolStripButton();
            this.toolStripLabelFilename = new System.Windows.Forms.ToolStripLabel();
            this.spltCntStrucData = new System.Windows.Forms.SplitContainer();
            this.tcBrowser = new System.Windows.Forms.TabControl();
            this.tpDatabaseStructure = new System.Windows.Forms.TabPage();
            this.tvDbObjects = new System.Windows.Forms.TreeView();
            this.spltCntQueryData = new System.Windows.Forms.SplitContainer();
            this.txtCommand = new TalvaRel.Windows.Forms.Win32.SyntaxingTextbox.SyntaxingTextbox();
            this.tcDataOutput = new System.Windows.Forms.TabControl();
            this.tpEvents = new System.Windows.Forms.TabPage();
            this.txtEventLog = new TalvaRel.Windows.Forms.RichTextBox();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripProgressDisc = new TalvaRel.Windows.Forms.ToolStripProgressDisc();
            this.tsTablesLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsTablesCount = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsTablesSeperator = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel7 = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsColumnsCount = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel9 = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsRowsCount = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel4 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusExecDuration = new System.Windows.Forms.ToolStripStatusLabel();
            this.eventLogToolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonClearMsgLog = new System.Windows.Forms.ToolStripButton();
            this.tpResults = new System.Windows.Forms.TabPage();
            this.executionControl = new TalvaRel.Windows.Forms.Data.DataGridViewExplorer();
            this.commandTextContextMenuStrip.SuspendLayout();
            this.commandTextToolStrip.SuspendLayout();
            this.spltCntStrucData.Panel1.SuspendLayout();
            this.spltCntStrucData.Panel2.SuspendLayout();
            this.spltCntStrucData.SuspendLayout();
            this.tcBrowser.SuspendLayout();
            this.tpDatabaseStructure.SuspendLayout();
            this.spltCntQueryData.Panel1.SuspendLayout();
            this.spltCntQueryData.Panel2.SuspendLayout();
            this.spltCntQueryData.SuspendLayout();
            this.tcDataOutput.SuspendLayout();
            this.tpEvents.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.eventLogToolStrip.SuspendLayout();
            this.tpResults.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.executionControl)).BeginInit();
            this.SuspendLayout();
            // 
            // commandTextContextMenuStrip
            // 
            this.commandTextContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemCommands,
            this.toolStripMenuItemTables,
            this.toolStripMenuItemViews,
            this.toolStripMenuItemFunctions,
            this.toolStripMenuItemProcedures,
            this.toolStripSeparator7,
            this.formatSqlSyntaxToolStripMenuItem,
            this.toolStripSeparator3,
            this.cutToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.deleteToolStripMenuItem,
            this.toolStripSeparator1,
            this.undoToolStripMenuItem,
            this.redoToolStripMenuItem,
            this.toolStripSeparator2,
            this.selectAllToolStripMenuItem});
            this.commandTextContextMenuStrip.Name = "contextMenuStrip1";
            this.commandTextContextMenuStrip.Size = new System.Drawing.Size(150, 314);
            this.commandTextContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.commandTextContextMenuStrip_Opening);
            // 
            // toolStripMenuItemCommands
            // 
            this.toolStripMenuItemCommands.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItemCommands.Image")));
            this.toolStripMenuItemCommands.Name = "toolStripMenuItemCommands";
            this.toolStripMenuItemCommands.Size = new System.Drawing.Size(149, 22);
            this.toolStripMenuItemCommands.Text = "Commands";
            // 
            // toolStripMenuItemTables
            // 
            this.toolStripMenuItemTables.Enabled = false;
            this.toolStripMenuItemTables.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItemTables.Image")));
            this.toolStripMenuItemTables.Name = "toolStripMenuItemTables";
            this.toolStripMenuItemTables.Size = new System.Drawing.Size(149, 22);
            this.toolStripMenuItemTables.Text = "Tables";
            this.toolStripMenuItemTables.Visible = false;
            // 
            // toolStripMenuItemViews
            // 
            this.toolStripMenuItemViews.Enabled = false;
            this.toolStripMenuItemViews.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItemViews.Image")));
            this.toolStripMenuItemViews.Name = "toolStripMenuItemViews";
            this.toolStripMenuItemViews.Size = new System.Drawing.Size(149, 22);
            this.toolStripMenuItemViews.Text = "Views";
            this.toolStripMenuItemViews.Visible = false;
            // 
            // toolStripMenuItemFunctions
            // 
            this.toolStripMenuItemFunctions.Enabled = false;
            this.toolStripMenuItemFunctions.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItemFunctions.Image")));
            this.toolStripMenuItemFunctions.Name = "toolStripMenuItemFunctions";
            this.toolStripMenuItemFunctions.Size = new System.Drawing.Size(149, 22);
            this.toolStripMenuItemFunctions.Text = "Functions";
            this.toolStripMenuItemFunctions.Visible = false;
            // 
            // toolStripMenuItemProcedures
            // 
            this.toolStripMenuItemProcedures.Enabled = false;
            this.toolStripMenuItemProcedures.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItemProcedures.Image")));
            this.toolStripMenuItemProcedures.Name = "toolStripMenuItemProcedures";
            this.toolStripMenuItemProcedures.Size = new System.Drawing.Size(149, 22);
            this.toolStripMenuItemProcedures.Text = "Procedures";
            this.toolStripMenuItemProcedures.Visible = false;
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(146, 6);
            // 
            // formatSqlSyntaxToolStripMenuItem
            // 
            this.formatSqlSyntaxToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.compactToolStripMenuItem,
            this.readableToolStripMenuItem,
            this.dissectedToolStripMenuItem});
            this.formatSqlSyntaxToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("formatSqlSyntaxToolStripMenuItem.Image")));
            this.formatSqlSyntaxToolStripMenuItem.Name = "formatSqlSyntaxToolStripMenuItem";
            this.formatSqlSyntaxToolStripMenuItem.Size = new System.Drawing.Size(149, 22);
            this.formatSqlSyntaxToolStripMenuItem.Text = "Format Syntax";
            this.formatSqlSyntaxToolStripMenuItem.Click += new System.EventHandler(this.formatSqlSyntaxToolStripMenuItem_Click);
            // 
            // compactToolStripMenuItem
            // 
            this.compactToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("compactToolStripMenuItem.Image")));
            this.compactToolStripMenuItem.Name = "compactToolStripMenuItem";
            this.compactToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.compactToolStripMenuItem.Text = "Compact";
            this.compactToolStripMenuItem.Click += new System.EventHandler(this.formatSqlSyntaxToolStripMenuItem_Click);
            // 
            // readableToolStripMenuItem
            // 
            this.readableToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("readableToolStripMenuItem.Image")));
            this.readableToolStripMenuItem.Name = "readableToolStripMenuItem";
            this.readableToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.readableToolStripMenuItem.Text = "Readable";
            this.readableToolStripMenuItem.Click += new System.EventHandler(this.formatSqlSyntaxToolStripMenuItem_Click);
            // 
            // dissectedToolStripMenuItem
            // 
            this.dissectedToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("dissectedToolStripMenuItem.Image")));
            this.dissectedToolStripMenuItem.Name = "dissectedToolStripMenuItem";
            this.dissectedToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.dissectedToolStripMenuItem.Text = "Dissected";
            this.dissectedToolStripMenuItem.Click += new System.EventHandler(this.formatSqlSyntaxToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(146, 6);
            // 
            // cutToolStripMenuItem
            // 
            this.cutToolStripMenuItem.Enabled = false;
            this.cutToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("cutToolStripMenuItem.Image")));
            this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
            this.cutToolStripMenuItem.Size = new System.Drawing.Size(149, 22);
            this.cutToolStripMenuItem.Text = "Cut";
            this.cutToolStripMenuItem.Click += new System.EventHandler(this.cutToolStripMenuItem_Click);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Enabled = false;
            this.copyToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("copyToolStripMenuItem.Image")));
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(149, 22);
            this.copyToolStripMenuItem.Text = "Copy";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // pasteToolStripMenuItem
            // 
            this.pasteToolStripMenuItem.Enabled = false;
            this.pasteToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("pasteToolStripMenuItem.Image")));
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            this.pasteToolStripMenuItem.Size = new System.Drawing.Size(149, 22);
            this.pasteToolStripMenuItem.Text = "Paste";
            this.pasteToolStripMenuItem.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Enabled = false;
            this.deleteToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("deleteToolStripMenuItem.Image")));
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(149, 22);
            this.deleteToolStripMenuItem.Text = "Delete";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(146, 6);
            // 
            // undoToolStripMenuItem
            // 
            this.undoToolStripMenuItem.Enabled = false;
            this.undoToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("undoToolStripMenuItem.Image")));
            this.undoToolStripMenuItem.Name = "undoToolStripMenuItem";
            this.undoToolStripMenuItem.Size = new System.Drawing.Size(149, 22);
            this.undoToolStripMenuItem.Text = "Undo";
            this.undoToolStripMenuItem.Click += new System.EventHandler(this.undoToolStripMenuItem_Click);
            // 
            // redoToolStripMenuItem
            // 
            this.redoToolStripMenuItem.Enabled = false;
            this.redoToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("redoToolStripMenuItem.Image")));
            this.redoToolStripMenuItem.Name = "redoToolStripMenuItem";
            this.redoToolStripMenuItem.Size = new System.Drawing.Size(149, 22);
            this.redoToolStripMenuItem.Text = "Redo";
            this.redoToolStripMenuItem.Click += new System.EventHandler(this.redoToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(146, 6);
            // 
            // selectAllToolStripMenuItem
            // 
            this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
            this.selectAllToolStripMenuItem.Size = new System.Drawing.Size(149, 22);
            this.selectAllToolStripMenuItem.Text = "Select All";
            this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.selectAllToolStripMenuItem_Click);
            // 
            // openCommandFileDialog
            // 
            this.openCommandFileDialog.DefaultExt = "sql";
            this.openCommandFileDialog.Filter = "SQL Files|*.sql|All Files|*.*";
            // 
            // saveCommandFileDialog
            // 
            this.saveCommandFileDialog.DefaultExt = "sql";
            this.saveCommandFileDialog.Filter = "SQL Files|*.sql|All Files|*.*";
            this.saveCommandFileDialog.SupportMultiDottedExtensions = true;
            // 
            // toggleViewImageList
            // 
            this.toggleViewImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("toggleViewImageList.ImageStream")));
            this.toggleViewImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.toggleViewImageList.Images.SetKeyName(0, "ViewNoResults");
            this.toggleViewImageList.Images.SetKeyName(1, "ViewWithResults");
            this.toggleViewImageList.Images.SetKeyName(2, "ViewNoBrowser");
            this.toggleViewImageList.Images.SetKeyName(3, "ViewWithBrowser");
            // 
            // dataObjectImageList
            // 
            this.dataObjectImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("dataObjectImageList.ImageStream")));
            this.dataObjectImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.dataObjectImageList.Images.SetKeyName(0, imgKeyNode);
            this.dataObjectImageList.Images.SetKeyName(1, imgKeyDataTables);
            this.dataObjectImageList.Images.SetKeyName(2, imgKeyDataTable);
            this.dataObjectImageList.Images.SetKeyName(3, "DataViews");
            this.dataObjectImageList.Images.SetKeyName(4, imgKeyDataView);
            this.dataObjectImageList.Images.SetKeyName(5, imgKeyDataTableColumns);
            this.dataObjectImageList.Images.SetKeyName(6, "Sql");
            this.dataObjectImageList.Images.SetKeyName(7, imgKeyDataTablePK);
            this.dataObjectImageList.Images.SetKeyName(8, imgKeyPrimaryKey);
            this.dataObjectImageList.Images.SetKeyName(9, imgKeyUniqueKey);
            this.dataObjectImageList.Images.SetKeyName(10, imgKeyDataTableFK);
            this.dataObjectImageList.Images.SetKeyName(11, imgKeyForeignKey);
            this.dataObjectImageList.Images.SetKeyName(12, imgKeyDataTableIX);
            this.dataObjectImageList.Images.SetKeyName(13, imgKeyIndex);
            this.dataObjectImageList.Images.SetKeyName(14, imgKeyFunction);
            this.dataObjectImageList.Images.SetKeyName(15, imgKeyProcedure);
            this.dataObjectImageList.Images.SetKeyName(16, imgKeySqlScript);
            this.dataObjectImageList.Images.SetKeyName(17, "Parameters");
            this.dataObjectImageList.Images.SetKeyName(18, imgKeyOutput);
            this.dataObjectImageList.Images.SetKeyName(19, imgKeyInput);
            this.dataObjectImageList.Images.SetKeyName(20, imgKeyInputOutput);
            // 
            // statusTimer
            // 
            this.statusTimer.Interval = 250;
            this.statusTimer.Tick += new System.EventHandler(this.statusTimer_Tick);
            // 
            // commandTextToolStrip
            // 
            this.commandTextToolStrip.AllowDrop = true;
            this.commandTextToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.commandTextToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripDropDownButtonFile,
            this.toolStripSeparator6,
            this.toolStripButtonClearScript,
            this.toolStripSeparatorScript,
            this.toolStripButtonExecute,
            this.toolStripButtonAbort,
            this.toolStripSeparator9,
            this.toolStripButtonTimedExecution,
            this.toolStripSeparator5,
            this.toolStripButtonBrowsersPane,
            this.toolStripButtonResultsPane,
            this.toolStripSeparatorDatabases,
            this.toolStripLabelDatabases,
            this.toolStripComboBoxDatabases,
            this.toolStripButtonDatabasesRefresh,
            this.toolStripButtonDatabases,
            this.toolStripSeparatorTables,
            this.toolStripLabelTables,
            this.toolStripComboBoxTables,
            this.toolStripButtonTablesRefresh,
            this.toolStripButtonTables,
            this.toolStripSeparatorTableColumns,
            this.toolStripLabelTableColumns,
            this.toolStripComboBoxTableColumns,
            this.toolStripButtonTableColumnsRefresh,
            this.toolStripButtonTableColumns,
            this.toolStripLabelFilename});
            this.commandTextToolStrip.Location = new System.Drawing.Point(0, 0);
            this.commandTextToolStrip.Name = "commandTextToolStrip";
            this.commandTextToolStrip.Size = new System.Drawing.Size(1280, 25);
            this.commandTextToolStrip.TabIndex = 5;
            this.commandTextToolStrip.DragDrop += new System.Windows.Forms.DragEventHandler(this.commandTextToolStrip_DragDrop);
            this.commandTextToolStrip.DragEnter += new System.Windows.Forms.DragEventHandler(this.commandTextToolStrip_DragEnter);
            // 
            // toolStripDropDownButtonFile
            // 
            this.toolStripDropDownButtonFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newConnectionToolStripMenuItem,
            this.cloneConnectionToolStripMenuItem,
            this.toolStripSeparatorConnection,
            this.newCommandFileToolStripMenuItem,
            this.openCommandFileToolStripMenuItem,
            this.saveCommandFileToolStripMenuItem,
            this.saveCommandFileAsToolStripMenuItem,
            this.toolStripSeparator4,
            this.toolStripMruList1});
            this.toolStripDropDownButtonFile.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDropDownButtonFile.Image")));
            this.toolStripDropDownButtonFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButtonFile.Name = "toolStripDropDownButtonFile";
            this.toolStripDropDownButtonFile.Size = new System.Drawing.Size(54, 22);
            this.toolStripDropDownButtonFile.Text = "&File";
            // 
            // newConnectionToolStripMenuItem
            // 
            this.newConnectionToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("newConnectionToolStripMenuItem.Image")));
            this.newConnectionToolStripMenuItem.Name = "newConnectionToolStripMenuItem";
            this.newConnectionToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F1 | System.Windows.Forms.Keys.Control)));
            this.newConnectionToolStripMenuItem.ShowShortcutKeys = false;
            this.newConnectionToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
            this.newConnectionToolStripMenuItem.Text = "New Connection";
            this.newConnectionToolStripMenuItem.Visible = false;
            this.newConnectionToolStripMenuItem.Click += new System.EventHandler(this.newConnectionToolStripMenuItem_Click);
            // 
            // cloneConnectionToolStripMenuItem
            // 
            this.cloneConnectionToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("cloneConnectionToolStripMenuItem.Image")));
            this.cloneConnectionToolStripMenuItem.Name = "cloneConnectionToolStripMenuItem";
            this.cloneConnectionToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F2 | System.Windows.Forms.Keys.Control)));
            this.cloneConnectionToolStripMenuItem.ShowShortcutKeys = false;
            this.cloneConnectionToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
            this.cloneConnectionToolStripMenuItem.Text = "Clone Connection";
            this.cloneConnectionToolStripMenuItem.Visible = false;
            this.cloneConnectionToolStripMenuItem.Click += new System.EventHandler(this.cloneConnectionToolStripMenuItem_Click);
            // 
            // toolStripSeparatorConnection
            // 
            this.toolStripSeparatorConnection.Name = "toolStripSeparatorConnection";
            this.toolStripSeparatorConnection.Size = new System.Drawing.Size(160, 6);
            this.toolStripSeparatorConnection.Visible = false;
            // 
            // newCommandFileToolStripMenuItem
            // 
            this.newCommandFileToolStripMenuItem.Enabled = false;
            this.newCommandFileToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("newCommandFileToolStripMenuItem.Image")));
            this.newCommandFileToolStripMenuItem.Name = "newCommandFileToolStripMenuItem";
            this.newCommandFileToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.N | System.Windows.Forms.Keys.Control)));
            this.newCommandFileToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
            this.newCommandFileToolStripMenuItem.Text = "New";
            this.newCommandFileToolStripMenuItem.Click += new System.EventHandler(this.newToolStripMenuItem_Click);
            // 
            // openCommandFileToolStripMenuItem
            // 
            this.openCommandFileToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("openCommandFileToolStripMenuItem.Image")));
            this.openCommandFileToolStripMenuItem.Name = "openCommandFileToolStripMenuItem";
            this.openCommandFileToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.O | System.Windows.Forms.Keys.Control)));
            this.openCommandFileToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
            this.openCommandFileToolStripMenuItem.Text = "&Open";
            this.openCommandFileToolStripMenuItem.Click += new System.EventHandler(this.openCommandFileToolStripMenuItem_Click);
            // 
            // saveCommandFileToolStripMenuItem
            // 
            this.saveCommandFileToolStripMenuItem.Enabled = false;
            this.saveCommandFileToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("saveCommandFileToolStripMenuItem.Image")));
            this.saveCommandFileToolStripMenuItem.Name = "saveCommandFileToolStripMenuItem";
            this.saveCommandFileToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.S | System.Windows.Forms.Keys.Control)));
            this.saveCommandFileToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
            this.saveCommandFileToolStripMenuItem.Text = "&Save";
            this.saveCommandFileToolStripMenuItem.Click += new System.EventHandler(this.saveCommandFileToolStripMenuItem_Click);
            // 
            // saveCommandFileAsToolStripMenuItem
            // 
            this.saveCommandFileAsToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("saveCommandFileAsToolStripMenuItem.Image")));
            this.saveCommandFileAsToolStripMenuItem.Name = "saveCommandFileAsToolStripMenuItem";
            this.saveCommandFileAsToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
            this.saveCommandFileAsToolStripMenuItem.Text = "Save &As";
            this.saveCommandFileAsToolStripMenuItem.Click += new System.EventHandler(this.saveCommandFileAsToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(160, 6);
            // 
            // toolStripMruList1
            // 
            this.toolStripMruList1.Name = "toolStripMruList1";
            this.toolStripMruList1.Size = new System.Drawing.Size(163, 22);
            this.toolStripMruList1.Text = "&Recently Used";
            this.toolStripMruList1.Click += new System.EventHandler(this.toolStripMruList_Click);
            this.toolStripMruList1.DropDownOpening += new System.EventHandler(this.toolStripMruList_DropDownOpening);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButtonClearScript
            // 
            this.toolStripButtonClearScript.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonClearScript.Enabled = false;
            this.toolStripButtonClearScript.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonClearScript.Image")));
            this.toolStripButtonClearScript.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonClearScript.Name = "toolStripButtonClearScript";
            this.toolStripButtonClearScript.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonClearScript.Text = "Clear script";
            this.toolStripButtonClearScript.Click += new System.EventHandler(this.toolStripButtonClearScript_Click);
            // 
            // toolStripSeparatorScript
            // 
            this.toolStripSeparatorScript.Name = "toolStripSeparatorScript";
            this.toolStripSeparatorScript.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButtonExecute
            // 
            this.toolStripButtonExecute.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonExecute.Enabled = false;
            this.toolStripButtonExecute.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonExecute.Image")));
            this.toolStripButtonExecute.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonExecute.Name = "toolStripButtonExecute";
            this.toolStripButtonExecute.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonExecute.Text = "Execute";
            this.toolStripButtonExecute.Click += new System.EventHandler(this.toolStripButtonExecute_Click);
            this.toolStripButtonExecute.EnabledChanged += new System.EventHandler(this.toolStripButtonExecute_EnabledChanged);
            // 
            // toolStripButtonAbort
            // 
            this.toolStripButtonAbort.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonAbort.Enabled = false;
            this.toolStripButtonAbort.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonAbort.Image")));
            this.toolStripButtonAbort.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonAbort.Name = "toolStripButtonAbort";
            this.toolStripButtonAbort.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonAbort.Text = "Abort";
            this.toolStripButtonAbort.Click += new System.EventHandler(this.toolStripButtonAbort_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButtonTimedExecution
            // 
            this.toolStripButtonTimedExecution.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonTimedExecution.Enabled = false;
            this.toolStripButtonTimedExecution.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonTimedExecution.Image")));
            this.toolStripButtonTimedExecution.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonTimedExecution.Name = "toolStripButtonTimedExecution";
            this.toolStripButtonTimedExecution.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonTimedExecution.Text = "Timed execution";
            this.toolStripButtonTimedExecution.Click += new System.EventHandler(this.toolStripButtonTimedExecution_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButtonBrowsersPane
            // 
            this.toolStripButtonBrowsersPane.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonBrowsersPane.Enabled = false;
            this.toolStripButtonBrowsersPane.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonBrowsersPane.Image")));
            this.toolStripButtonBrowsersPane.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonBrowsersPane.Name = "toolStripButtonBrowsersPane";
            this.toolStripButtonBrowsersPane.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonBrowsersPane.Text = "Hide Browser Pane";
            this.toolStripButtonBrowsersPane.Click += new System.EventHandler(this.toolStripButtonBrowsersPane_Click);
            // 
            // toolStripButtonResultsPane
            // 
            this.toolStripButtonResultsPane.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonResultsPane.Enabled = false;
            this.toolStripButtonResultsPane.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonResultsPane.Image")));
            this.toolStripButtonResultsPane.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonResultsPane.Name = "toolStripButtonResultsPane";
            this.toolStripButtonResultsPane.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonResultsPane.Text = "Hide Results Pane";
            this.toolStripButtonResultsPane.Click += new System.EventHandler(this.toolStripButtonResultsPane_Click);
            // 
            // toolStripSeparatorDatabases
            // 
            this.toolStripSeparatorDatabases.Name = "toolStripSeparatorDatabases";
            this.toolStripSeparatorDatabases.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripLabelDatabases
            // 
            this.toolStripLabelDatabases.Name = "toolStripLabelDatabases";
            this.toolStripLabelDatabases.Size = new System.Drawing.Size(58, 22);
            this.toolStripLabelDatabases.Text = "Database:";
            this.toolStripLabelDatabases.Click += new System.EventHandler(this.toolStripLabelDatabases_Click);
            // 
            // toolStripComboBoxDatabases
            // 
            this.toolStripComboBoxDatabases.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.toolStripComboBoxDatabases.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.toolStripComboBoxDatabases.AutoSize = false;
            this.toolStripComboBoxDatabases.MaxDropDownItems = 25;
            this.toolStripComboBoxDatabases.Name = "toolStripComboBoxDatabases";
            this.toolStripComboBoxDatabases.Size = new System.Drawing.Size(175, 23);
            this.toolStripComboBoxDatabases.DropDown += new System.EventHandler(this.toolStripComboBoxDatabases_DropDown);
            this.toolStripComboBoxDatabases.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBoxDatabases_SelectedIndexChanged);
            this.toolStripComboBoxDatabases.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Parent_KeyUp);
            this.toolStripComboBoxDatabases.TextChanged += new System.EventHandler(this.toolStripComboBoxDatabases_TextChanged);
            // 
            // toolStripButtonDatabasesRefresh
            // 
            this.toolStripButtonDatabasesRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonDatabasesRefresh.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonDatabasesRefresh.Image")));
            this.toolStripButtonDatabasesRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonDatabasesRefresh.Name = "toolStripButtonDatabasesRefresh";
            this.toolStripButtonDatabasesRefresh.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonDatabasesRefresh.Text = "Refresh database listing";
            this.toolStripButtonDatabasesRefresh.Click += new System.EventHandler(this.toolStripButtonDatabasesRefresh_Click);
            // 
            // toolStripButtonDatabases
            // 
            this.toolStripButtonDatabases.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonDatabases.Enabled = false;
            this.toolStripButtonDatabases.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonDatabases.Image")));
            this.toolStripButtonDatabases.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonDatabases.Name = "toolStripButtonDatabases";
            this.toolStripButtonDatabases.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonDatabases.Click += new System.EventHandler(this.toolStripButtonDatabases_Click);
            // 
            // toolStripSeparatorTables
            // 
            this.toolStripSeparatorTables.Name = "toolStripSeparatorTables";
            this.toolStripSeparatorTables.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripLabelTables
            // 
            this.toolStripLabelTables.Name = "toolStripLabelTables";
            this.toolStripLabelTables.Size = new System.Drawing.Size(44, 22);
            this.toolStripLabelTables.Text = "Tables:";
            this.toolStripLabelTables.Click += new System.EventHandler(this.toolStripLabelTables_Click);
            // 
            // toolStripComboBoxTables
            // 
            this.toolStripComboBoxTables.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.toolStripComboBoxTables.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.toolStripComboBoxTables.AutoSize = false;
            this.toolStripComboBoxTables.MaxDropDownItems = 25;
            this.toolStripComboBoxTables.Name = "toolStripComboBoxTables";
            this.toolStripComboBoxTables.Size = new System.Drawing.Size(175, 23);
            this.toolStripComboBoxTables.DropDown += new System.EventHandler(this.toolStripComboBoxTables_DropDown);
            this.toolStripComboBoxTables.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBoxTables_SelectedIndexChanged);
            this.toolStripComboBoxTables.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Parent_KeyUp);
            this.toolStripComboBoxTables.TextChanged += new System.EventHandler(this.toolStripComboBoxTables_TextChanged);
            // 
            // toolStripButtonTablesRefresh
            // 
            this.toolStripButtonTablesRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonTablesRefresh.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonTablesRefresh.Image")));
            this.toolStripButtonTablesRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonTablesRefresh.Name = "toolStripButtonTablesRefresh";
            this.toolStripButtonTablesRefresh.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonTablesRefresh.Text = "Refresh table listing";
            this.toolStripButtonTablesRefresh.Click += new System.EventHandler(this.toolStripButtonTablesRefresh_Click);
            // 
            // toolStripButtonTables
            // 
            this.toolStripButtonTables.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonTables.Enabled = false;
            this.toolStripButtonTables.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonTables.Image")));
            this.toolStripButtonTables.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonTables.Name = "toolStripButtonTables";
            this.toolStripButtonTables.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonTables.Click += new System.EventHandler(this.toolStripButtonTables_Click);
            // 
            // toolStripSeparatorTableColumns
            // 
            this.toolStripSeparatorTableColumns.Name = "toolStripSeparatorTableColumns";
            this.toolStripSeparatorTableColumns.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripLabelTableColumns
            // 
            this.toolStripLabelTableColumns.Name = "toolStripLabelTableColumns";
            this.toolStripLabelTableColumns.Size = new System.Drawing.Size(58, 22);
            this.toolStripLabelTableColumns.Text = "Columns:";
            this.toolStripLabelTableColumns.Click += new System.EventHandler(this.toolStripLabelTableColumns_Click);
            // 
            // toolStripComboBoxTableColumns
            // 
            this.toolStripComboBoxTableColumns.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.toolStripComboBoxTableColumns.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.toolStripComboBoxTableColumns.AutoSize = false;
            this.toolStripComboBoxTableColumns.MaxDropDownItems = 25;
            this.toolStripComboBoxTableColumns.Name = "toolStripComboBoxTableColumns";
            this.toolStripComboBoxTableColumns.Size = new System.Drawing.Size(175, 23);
            this.toolStripComboBoxTableColumns.DropDown += new System.EventHandler(this.toolStripComboBoxTableColumns_DropDown);
            this.toolStripComboBoxTableColumns.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBoxTableColumns_SelectedIndexChanged);
            this.toolStripComboBoxTableColumns.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Parent_KeyUp);
            this.toolStripComboBoxTableColumns.TextChanged += new System.EventHandler(this.toolStripComboBoxTableColumns_TextChanged);
            // 
            // toolStripButtonTableColumnsRefresh
            // 
            this.toolStripButtonTableColumnsRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonTableColumnsRefresh.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonTableColumnsRefresh.Image")));
            this.toolStripButtonTableColumnsRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonTableColumnsRefresh.Name = "toolStripButtonTableColumnsRefresh";
            this.toolStripButtonTableColumnsRefresh.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonTableColumnsRefresh.Text = "Refresh column listing";
            this.toolStripButtonTableColumnsRefresh.Click += new System.EventHandler(this.toolStripButtonTableColumnsRefresh_Click);
            // 
            // toolStripButtonTableColumns
            // 
            this.toolStripButtonTableColumns.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonTableColumns.Enabled = false;
            this.toolStripButtonTableColumns.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonTableColumns.Image")));
            this.toolStripButtonTableColumns.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonTableColumns.Name = "toolStripButtonTableColumns";
            this.toolStripButtonTableColumns.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonTableColumns.Click += new System.EventHandler(this.toolStripButtonTableColumns_Click);
            // 
            // toolStripLabelFilename
            // 
            this.toolStripLabelFilename.ActiveLinkColor = System.Drawing.SystemColors.HotTrack;
            this.toolStripLabelFilename.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripLabelFilename.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.toolStripLabelFilename.LinkColor = System.Drawing.SystemColors.HotTrack;
            this.toolStripLabelFilename.Name = "toolStripLabelFilename";
            this.toolStripLabelFilename.Size = new System.Drawing.Size(10, 22);
            this.toolStripLabelFilename.Text = ".";
            // 
            // spltCntStrucData
            // 
            this.spltCntStrucData.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.spltCntStrucData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.spltCntStrucData.Location = new System.Drawing.Point(0, 25);
            this.spltCntStrucData.Name = "spltCntStrucData";
            // 
            // spltCntStrucData.Panel1
            // 
            this.spltCntStrucData.Panel1.Controls.Add(this.tcBrowser);
            this.spltCntStrucData.Panel1MinSize = 240;
            // 
            // spltCntStrucData.Panel2
            // 
            this.spltCntStrucData.Panel2.Controls.Add(this.spltCntQueryData);
            this.spltCntStrucData.Size = new System.Drawing.Size(1280, 455);
            this.spltCntStrucData.SplitterDistance = 285;
            this.spltCntStrucData.TabIndex = 3;
            // 
            // tcBrowser
            // 
            this.tcBrowser.Controls.Add(this.tpDatabaseStructure);
            this.tcBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tcBrowser.Location = new System.Drawing.Point(0, 0);
            this.tcBrowser.Name = "tcBrowser";
            this.tcBrowser.SelectedIndex = 0;
            this.tcBrowser.Size = new System.Drawing.Size(281, 451);
            this.tcBrowser.TabIndex = 0;
            // 
            // tpDatabaseStructure
            // 
            this.tpDatabaseStructure.Controls.Add(this.tvDbObjects);
            this.tpDatabaseStructure.Location = new System.Drawing.Point(4, 22);
            this.tpDatabaseStructure.Name = "tpDatabaseStructure";
            this.tpDatabaseStructure.Padding = new System.Windows.Forms.Padding(3);
            this.tpDatabaseStructure.Size = new System.Drawing.Size(273, 425);
            this.tpDatabaseStructure.TabIndex = 0;
            this.tpDatabaseStructure.Text = "Database";
            this.tpDatabaseStructure.UseVisualStyleBackColor = true;
            // 
            // tvDbObjects
            // 
            this.tvDbObjects.AllowDrop = true;
            this.tvDbObjects.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvDbObjects.HideSelection = false;
            this.tvDbObjects.ImageIndex = 0;
            this.tvDbObjects.ImageList = this.dataObjectImageList;
            this.tvDbObjects.Location = new System.Drawing.Point(3, 3);
            this.tvDbObjects.Name = "tvDbObjects";
            this.tvDbObjects.PathSeparator = ".";
            this.tvDbObjects.SelectedImageIndex = 0;
            this.tvDbObjects.Size = new System.Drawing.Size(267, 419);
            this.tvDbObjects.TabIndex = 1;
            this.tvDbObjects.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvDbObjects_BeforeExpand);
            this.tvDbObjects.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.tvDbObjects_ItemDrag);
            this.tvDbObjects.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvDbObjects_AfterSelect);
            this.tvDbObjects.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tvDbObjects_KeyUp);
            this.tvDbObjects.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tvDbObjects_MouseDown);
            // 
            // spltCntQueryData
            // 
            this.spltCntQueryData.BackColor = System.Drawing.SystemColors.Control;
            this.spltCntQueryData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.spltCntQueryData.Location = new System.Drawing.Point(0, 0);
            this.spltCntQueryData.Name = "spltCntQueryData";
            this.spltCntQueryData.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // spltCntQueryData.Panel1
            // 
            this.spltCntQueryData.Panel1.Controls.Add(this.txtCommand);
            this.spltCntQueryData.Panel1MinSize = 18;
            // 
            // spltCntQueryData.Panel2
            // 
            this.spltCntQueryData.Panel2.Controls.Add(this.tcDataOutput);
            this.spltCntQueryData.Size = new System.Drawing.Size(987, 451);
            this.spltCntQueryData.SplitterDistance = 72;
            this.spltCntQueryData.SplitterWidth = 6;
            this.spltCntQueryData.TabIndex = 2;
            // 
            // txtCommand
            // 
            this.txtCommand.AcceptsTab = true;
            this.txtCommand.ContextMenuStrip = this.commandTextContextMenuStrip;
            this.txtCommand.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtCommand.EnableAutoDragDrop = true;
            this.txtCommand.HideSelection = false;
            this.txtCommand.Location = new System.Drawing.Point(0, 0);
            this.txtCommand.MaxUndoRedoSteps = 99;
            this.txtCommand.Name = "txtCommand";
            this.txtCommand.ShowSelectionMargin = true;
            this.txtCommand.Size = new System.Drawing.Size(987, 72);
            this.txtCommand.TabIndex = 0;
            this.txtCommand.Text = "";
            this.txtCommand.TextChanged += new System.EventHandler(this.txtCommand_TextChanged);
            this.txtCommand.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtCommand_KeyUp);
            // 
            // tcDataOutput
            // 
            this.tcDataOutput.Controls.Add(this.tpEvents);
            this.tcDataOutput.Controls.Add(this.tpResults);
            this.tcDataOutput.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tcDataOutput.Location = new System.Drawing.Point(0, 0);
            this.tcDataOutput.Margin = new System.Windows.Forms.Padding(0);
            this.tcDataOutput.Name = "tcDataOutput";
            this.tcDataOutput.SelectedIndex = 0;
            this.tcDataOutput.Size = new System.Drawing.Size(987, 373);
            this.tcDataOutput.TabIndex = 0;
            this.tcDataOutput.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tcDataOutput_KeyUp);
            // 
            // tpEvents
            // 
            this.tpEvents.Controls.Add(this.txtEventLog);
            this.tpEvents.Controls.Add(this.statusStrip);
            this.tpEvents.Controls.Add(this.eventLogToolStrip);
            this.tpEvents.Location = new System.Drawing.Point(4, 22);
            this.tpEvents.Margin = new System.Windows.Forms.Padding(0);
            this.tpEvents.Name = "tpEvents";
            this.tpEvents.Size = new System.Drawing.Size(979, 347);
            this.tpEvents.TabIndex = 1;
            this.tpEvents.Text = "Events";
            this.tpEvents.UseVisualStyleBackColor = true;
            // 
            // txtEventLog
            // 
            this.txtEventLog.BackColor = System.Drawing.Color.White;
            this.txtEventLog.DetectUrls = false;
            this.txtEventLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtEventLog.ForeColor = System.Drawing.Color.Black;
            this.txtEventLog.HideSelection = false;
            this.txtEventLog.Location = new System.Drawing.Point(0, 25);
            this.txtEventLog.Name = "txtEventLog";
            this.txtEventLog.ReadOnly = true;
            this.txtEventLog.Size = new System.Drawing.Size(979, 300);
            this.txtEventLog.TabIndex = 0;
            this.txtEventLog.TabStop = false;
            this.txtEventLog.Text = "";
            this.txtEventLog.WordWrap = false;
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripProgressDisc,
            this.tsTablesLabel,
            this.tsTablesCount,
            this.tsTablesSeperator,
            this.toolStripStatusLabel7,
            this.tsColumnsCount,
            this.toolStripStatusLabel9,
            this.tsRowsCount,
            this.toolStripStatusLabel4,
            this.toolStripStatusExecDuration});
            this.statusStrip.Location = new System.Drawing.Point(0, 325);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(979, 22);
            this.statusStrip.SizingGrip = false;
            this.statusStrip.TabIndex = 2;
            // 
            // toolStripProgressDisc
            // 
            this.toolStripProgressDisc.BackColor = System.Drawing.Color.Transparent;
            this.toolStripProgressDisc.Enabled = false;
            this.toolStripProgressDisc.Name = "toolStripProgressDisc";
            this.toolStripProgressDisc.Size = new System.Drawing.Size(20, 20);
            this.toolStripProgressDisc.Style = TalvaRel.Windows.Forms.ProgressDiscStyle.Microsoft;
            this.toolStripProgressDisc.Visible = false;
            // 
            // tsTablesLabel
            // 
            this.tsTablesLabel.Name = "tsTablesLabel";
            this.tsTablesLabel.Size = new System.Drawing.Size(49, 17);
            this.tsTablesLabel.Text = "Table(s)";
            // 
            // tsTablesCount
            // 
            this.tsTablesCount.Name = "tsTablesCount";
            this.tsTablesCount.Size = new System.Drawing.Size(13, 17);
            this.tsTablesCount.Text = "0";
            // 
            // tsTablesSeperator
            // 
            this.tsTablesSeperator.Name = "tsTablesSeperator";
            this.tsTablesSeperator.Size = new System.Drawing.Size(10, 17);
            this.tsTablesSeperator.Text = "|";
            // 
            // toolStripStatusLabel7
            // 
            this.toolStripStatusLabel7.Name = "toolStripStatusLabel7";
            this.toolStripStatusLabel7.Size = new System.Drawing.Size(63, 17);
            this.toolStripStatusLabel7.Text = "Column(s)";
            // 
            // tsColumnsCount
            // 
            this.tsColumnsCount.Name = "tsColumnsCount";
            this.tsColumnsCount.Size = new System.Drawing.Size(13, 17);
            this.tsColumnsCount.Text = "0";
            // 
            // toolStripStatusLabel9
            // 
            this.toolStripStatusLabel9.Name = "toolStripStatusLabel9";
            this.toolStripStatusLabel9.Size = new System.Drawing.Size(43, 17);
            this.toolStripStatusLabel9.Text = "Row(s)";
            // 
            // tsRowsCount
            // 
            this.tsRowsCount.Name = "tsRowsCount";
            this.tsRowsCount.Size = new System.Drawing.Size(13, 17);
            this.tsRowsCount.Text = "0";
            // 
            // toolStripStatusLabel4
            // 
            this.toolStripStatusLabel4.Name = "toolStripStatusLabel4";
            this.toolStripStatusLabel4.Size = new System.Drawing.Size(760, 17);
            this.toolStripStatusLabel4.Spring = true;
            // 
            // toolStripStatusExecDuration
            // 
            this.toolStripStatusExecDuration.Name = "toolStripStatusExecDuration";
            this.toolStripStatusExecDuration.Size = new System.Drawing.Size(0, 17);
            // 
            // eventLogToolStrip
            // 
            this.eventLogToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.eventLogToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonClearMsgLog});
            this.eventLogToolStrip.Location = new System.Drawing.Point(0, 0);
            this.eventLogToolStrip.Name = "eventLogToolStrip";
            this.eventLogToolStrip.Size = new System.Drawing.Size(979, 25);
            this.eventLogToolStrip.TabIndex = 1;
            this.toolStripButtonClearMsgLog.Click += new System.EventHandler(this.toolStripButtonClearMsgLog_Click);
            // 
            // toolStripButtonClearMsgLog
            // 
            this.toolStripButtonClearMsgLog.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonClearMsgLog.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonClearMsgLog.Image")));
            this.toolStripButtonClearMsgLog.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonClearMsgLog.Name = "toolStripButtonClearMsgLog";
            this.toolStripButtonClearMsgLog.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonClearMsgLog.Text = "Clear Message Log";
            // 
            // tpResults
            // 
            this.tpResults.Controls.Add(this.executionControl);
            this.tpResults.Location = new System.Drawing.Point(4, 22);
            this.tpResults.Margin = new System.Windows.Forms.Padding(0);
            this.tpResults.Name = "tpResults";
            this.tpResults.Size = new System.Drawing.Size(979, 347);
            this.tpResults.TabIndex = 0;
            this.tpResults.Text = "Results";
            // 
            // executionControl
            // 
            this.executionControl.CommandText = null;
            this.executionControl.Database = null;
            this.executionControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.executionControl.Location = new System.Drawing.Point(0, 0);
            this.executionControl.Name = "executionControl";
            this.executionControl.Size = new System.Drawing.Size(979, 347);
            this.executionControl.TabIndex = 5;
            this.executionControl.ErrorOccurred += new TalvaRel.Windows.Forms.Data.DataGridViewExplorer.ErrorOccurredEventHandler(this.executionControl_ErrorOccurred);
            this.executionControl.EventOccurred += new TalvaRel.Windows.Forms.Data.DataGridViewExplorer.EventOccurredEventHandler(this.executionControl_EventOccurred);
            this.executionControl.ExecutionStarted += new TalvaRel.Windows.Forms.Data.DataGridViewExplorer.ExecutionStartedEventHandler(this.executionControl_ExecutionStarted);
            this.executionControl.ExecutionCompleted += new TalvaRel.Windows.Forms.Data.DataGridViewExplorer.ExecutionCompletedEventHandler(this.executionControl_ExecutionCompleted);
            this.executionControl.ExportStarted += new System.EventHandler(this.executionControl_ExportStarted);
            this.executionControl.ExportProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.executionControl_ExportProgressChanged);
            this.executionControl.ExportCompleted += new System.EventHandler(this.executionControl_ExportCompleted);
            // 
            // CommandControl
            // 
            this.Controls.Add(this.spltCntStrucData);
            this.Controls.Add(this.commandTextToolStrip);
            this.Name = "CommandControl";
            this.Size = new System.Drawing.Size(1280, 480);
            this.commandTextContextMenuStrip.ResumeLayout(false);
            this.commandTextToolStrip.ResumeLayout(false);
            this.commandTextToolStrip.PerformLayout();
            this.spltCntStrucData.Panel1.ResumeLayout(false);
            this.spltCntStrucData.Panel2.ResumeLayout(false);
            this.spltCntStrucData.ResumeLayout(false);
            this.tcBrowser.ResumeLayout(false);
            this.tpDatabaseStructure.ResumeLayout(false);
            this.spltCntQueryData.Panel1.ResumeLayout(false);
            this.spltCntQueryData.Panel2.ResumeLayout(false);
            this.spltCntQueryData.ResumeLayout(false);
            this.tcDataOutput.ResumeLayout(false);
            this.tpEvents.ResumeLayout(false);
            this.tpEvents.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.eventLogToolStrip.ResumeLayout(false);
            this.eventLogToolStrip.PerformLayout();
            this.tpResults.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.executionControl)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
