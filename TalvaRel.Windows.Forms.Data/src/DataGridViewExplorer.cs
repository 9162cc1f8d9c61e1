namespace TalvaRel.Windows.Forms.Data
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Data.Common;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Forms;
    using TalvaRel.Data;

    /// <summary>
    /// Runs a command text against a database on a worker thread and shows every result table
    /// it returns in a grid on a tab of its own. The run is reported through events raised on
    /// the control's thread: ExecutionStarted, EventOccurred for each log entry, ErrorOccurred
    /// for a failure, and ExecutionCompleted with the counts of the results. The grids export to
    /// CSV (or Excel) from their context menu, reported through the Export events.
    /// </summary>
    [ToolboxItem(true)]
    [DesignerCategory("TalvaRel")]
    public partial class DataGridViewExplorer : UserControl, ISupportInitialize
    {
        #region Private Variables
        private iDatabase database;
        private string commandText;
        /// <summary>
        /// Both flags are read by the UI thread while the worker runs.
        /// </summary>
        private volatile bool executing;
        private volatile bool aborting;
        /// <summary>
        /// Number of grid exports running; a run would dispose the grid being exported.
        /// </summary>
        private int exporting;
        private Thread executionThread;
        /// <summary>
        /// The command of the current run, kept so that Abort can cancel it from the UI thread.
        /// </summary>
        private DbCommand command;
        private readonly object commandLock = new object();
        #endregion

        public DataGridViewExplorer()
        {
            this.InitializeComponent();
        }

        #region Properties
        [Category("Data")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public iDatabase Database
        {
            get { return this.database; }
            set { this.database = value; }
        }

        [Category("Data")]
        [DefaultValue(null)]
        public string CommandText
        {
            get { return this.commandText; }
            set { this.commandText = value; }
        }

        /// <summary>
        /// None while the command text is empty or only whitespace, otherwise Text.
        /// </summary>
        [Browsable(false)]
        public CommandTypes CommandType
        {
            get { return string.IsNullOrEmpty(this.commandText) || this.commandText.Trim().Length == 0 ? CommandTypes.None : CommandTypes.Text; }
        }

        /// <summary>
        /// True when there is a database and a command, and neither a run nor an export is busy.
        /// </summary>
        [Browsable(false)]
        public bool Executable
        {
            get { return this.database != null && this.CommandType != CommandTypes.None && !this.executing && this.exporting == 0; }
        }

        [Browsable(false)]
        public bool Executing
        {
            get { return this.executing; }
        }

        /// <summary>
        /// True from Abort until the aborted run has completed.
        /// </summary>
        [Browsable(false)]
        public bool Aborting
        {
            get { return this.aborting; }
        }

        /// <summary>
        /// The grid of the selected result tab, or null when there are no results.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TalvaRel.Windows.Forms.DataGridView SelectedDataGridView
        {
            get
            {
                TabStripItem tabStripItem = this.tabStripResults.SelectedTabStrip;
                if (tabStripItem == null || tabStripItem.Controls.Count == 0)
                    return null;
                return tabStripItem.Controls[0] as TalvaRel.Windows.Forms.DataGridView;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DataTable SelectedDataTable
        {
            get
            {
                TalvaRel.Windows.Forms.DataGridView dataGridView = this.SelectedDataGridView;
                return dataGridView == null ? null : dataGridView.DataSource as DataTable;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Clears the previous results and runs CommandText on a worker thread. Does nothing while
        /// a run is busy.
        /// </summary>
        public void Execute()
        {
            if (this.executing)
                return;
            if (this.database == null)
                throw new InvalidOperationException("There is no database to execute the command against.");
            if (this.CommandType == CommandTypes.None)
                throw new InvalidOperationException("There is no command to execute.");
            // The worker reports back through Invoke, which needs the window handle.
            if (!this.IsHandleCreated)
                this.CreateHandle();

            this.ClearResults();
            this.aborting = false;
            this.executing = true;
            this.OnExecutionStarted(new ExecutionStartedEventArgs());

            // The worker gets its own copies, so changes made while it runs apply to the next run.
            iDatabase database = this.database;
            string commandText = this.commandText;
            this.executionThread = new Thread(() => this.ExecuteCommandText(database, commandText));
            this.executionThread.Name = "DataGridViewExplorerExecutionThread";
            this.executionThread.IsBackground = true;
            this.executionThread.Start();
        }

        /// <summary>
        /// Cancels the running command. The run then completes as usual, with the results read so
        /// far and an "aborted" message instead of the error the cancel causes.
        /// </summary>
        public void Abort()
        {
            if (!this.executing || this.aborting)
                return;
            this.aborting = true;
            lock (this.commandLock)
            {
                if (this.command != null)
                {
                    this.command.Cancel();
                    // System.Data.SQLite cancels a command only once ExecuteReader has returned,
                    // which a long statement never does; its connection's Cancel interrupts the
                    // running statement. Other providers have no such method.
                    DbConnection connection = this.command.Connection;
                    MethodInfo cancel = connection == null ? null : connection.GetType().GetMethod("Cancel", Type.EmptyTypes);
                    if (cancel != null)
                        cancel.Invoke(connection, null);
                }
            }
        }
        #endregion

        #region Execution
        /// <summary>
        /// Runs on the worker thread. Every event is raised on the control's thread; the last one
        /// is always ExecutionCompleted.
        /// </summary>
        private void ExecuteCommandText(iDatabase database, string commandText)
        {
            ResultSet resultSet = new ResultSet();
            DbCommand dbCommand = null;
            DbDataReader reader = null;
            database.InfoMessage += this.database_InfoMessage;
            try
            {
                this.RaiseEventOccurred(EventTypes.TimeStamp, DateTime.Now.ToString());
                this.RaiseEventOccurred(EventTypes.Command, commandText);

                DbConnection connection = database.Connection;
                if (connection.State != ConnectionState.Open)
                    connection.Open();
                dbCommand = connection.CreateCommand();
                dbCommand.CommandText = commandText;
                dbCommand.CommandType = System.Data.CommandType.Text;
                dbCommand.CommandTimeout = database.CommandTimeout;
                lock (this.commandLock)
                {
                    this.command = dbCommand;
                }

                // An Abort that came before the command existed had nothing to cancel.
                if (!this.aborting)
                {
                    reader = dbCommand.ExecuteReader();
                    // Each statement that returns columns gives one result table.
                    do
                    {
                        if (reader.FieldCount > 0)
                        {
                            DataTable table = this.ReadTable(reader, "Table" + (resultSet.Tables + 1));
                            resultSet.Tables++;
                            resultSet.Columns += table.Columns.Count;
                            resultSet.Rows += table.Rows.Count;
                            this.InvokeOnControl(() => this.AddResultTable(table));
                            this.RaiseEventOccurred(EventTypes.Result, string.Format("({0} row(s) returned)", table.Rows.Count));
                        }
                    } while (!this.aborting && reader.NextResult());
                    // Providers set RecordsAffected once the reader is closed; -1 means no
                    // statement changed rows.
                    reader.Close();
                    if (!this.aborting && reader.RecordsAffected >= 0)
                        this.RaiseEventOccurred(EventTypes.Result, string.Format("({0} row(s) affected)", reader.RecordsAffected));
                }
                if (this.aborting)
                    this.RaiseEventOccurred(EventTypes.Message, "Execution aborted by the user.");
            }
            catch (Exception ex)
            {
                // A cancelled command fails with the provider's own error, which is the abort
                // rather than a fault of the command.
                if (this.aborting)
                    this.RaiseEventOccurred(EventTypes.Message, "Execution aborted by the user.");
                else
                    this.InvokeOnControl(() => this.OnErrorOccurred(new ErrorOccurredEventArgs(ex)));
            }
            finally
            {
                database.InfoMessage -= this.database_InfoMessage;
                lock (this.commandLock)
                {
                    this.command = null;
                }
                try
                {
                    if (reader != null)
                        reader.Dispose();
                    if (dbCommand != null)
                        dbCommand.Dispose();
                }
                catch (Exception)
                {
                    // Closing after a cancel may fail again; the run is over either way.
                }
                // The flags are cleared on the control's thread just before ExecutionCompleted, so
                // a handler sees the run as over; without a control left they are cleared here.
                if (!this.InvokeOnControl(() => this.OnExecutionCompleted(new ExecutionCompletedEventArgs(resultSet))))
                {
                    this.executing = false;
                    this.aborting = false;
                }
            }
        }

        /// <summary>
        /// Reads the current result of the reader into a table, stopping early on Abort.
        /// </summary>
        private DataTable ReadTable(DbDataReader reader, string tableName)
        {
            DataTable table = new DataTable(tableName);
            for (int i = 0; i < reader.FieldCount; i++)
            {
                string name = reader.GetName(i);
                if (string.IsNullOrEmpty(name))
                    name = "Column" + (i + 1);
                // A result may repeat a column name ("select 1 as a, 2 as a"); a DataTable
                // cannot, so the repeat gets a number: a, a1.
                string columnName = name;
                for (int n = 1; table.Columns.Contains(columnName); n++)
                    columnName = name + n;
                table.Columns.Add(columnName, reader.GetFieldType(i) ?? typeof(object));
            }

            object[] values = new object[reader.FieldCount];
            while (!this.aborting && reader.Read())
            {
                reader.GetValues(values);
                try
                {
                    table.Rows.Add(values);
                }
                catch (ArgumentException)
                {
                    // A SQLite column can hold values of any type, so a value may not fit the
                    // type the first row gave its column; the table then takes any value.
                    DataTable untyped = table.Clone();
                    foreach (DataColumn column in untyped.Columns)
                        column.DataType = typeof(object);
                    foreach (DataRow row in table.Rows)
                        untyped.Rows.Add(row.ItemArray);
                    table.Dispose();
                    table = untyped;
                    table.Rows.Add(values);
                }
            }
            return table;
        }

        private void database_InfoMessage(object sender, iDatabase.InfoMessageEventArgs e)
        {
            this.RaiseEventOccurred(EventTypes.Message, e.Message);
        }

        /// <summary>
        /// Runs the method on the control's thread and waits for it, so events keep their order.
        /// Returns false once the control is disposed, as nothing is left to report to.
        /// </summary>
        private bool InvokeOnControl(MethodInvoker method)
        {
            if (this.IsDisposed || !this.IsHandleCreated)
                return false;
            try
            {
                this.Invoke(method);
                return true;
            }
            catch (ObjectDisposedException)
            {
                return false;
            }
            catch (InvalidOperationException) when (this.IsDisposed || !this.IsHandleCreated)
            {
                return false;
            }
        }

        private void RaiseEventOccurred(EventTypes eventType, string message)
        {
            this.InvokeOnControl(() => this.OnEventOccurred(new EventOccurredEventArgs(eventType, message)));
        }
        #endregion

        #region Results
        private void AddResultTable(DataTable table)
        {
            TalvaRel.Windows.Forms.DataGridView dataGridView = new TalvaRel.Windows.Forms.DataGridView();
            // Set before binding, so the header menus are built as the columns are added.
            dataGridView.AllowUserToHideColumns = true;
            dataGridView.AllowUserToQuickSearch = true;
            dataGridView.AllowUserToDoubleClickForDetails = true;
            dataGridView.AllowUserToAddRows = false;
            dataGridView.AllowUserToDeleteRows = false;
            dataGridView.ReadOnly = true;
            dataGridView.Dock = DockStyle.Fill;
            dataGridView.Name = "dataGridView" + table.TableName;
            dataGridView.ContextMenuStrip = this.contextMenuStripResults;
            dataGridView.ExportStarted += this.dataGridView_ExportStarted;
            dataGridView.ExportProgressChanged += this.dataGridView_ExportProgressChanged;
            dataGridView.ExportCompleted += this.dataGridView_ExportCompleted;

            dataGridView.DataSource = table;

            // The tab's caption names the file of a CSV export.
            TabStripItem tabStripItem = new TabStripItem(table.TableName, dataGridView);
            tabStripItem.AllowClose = false;
            this.tabStripResults.TabStrips.Add(tabStripItem);
            // Set once the grid is bound, when its columns exist, so that every column header gets
            // its data filter drop-down (columns a later binding makes get it from the grid).
            dataGridView.AllowUserToFilterData = true;
        }

        private void ClearResults()
        {
            while (this.tabStripResults.TabStripCount > 0)
            {
                TabStripItem tabStripItem = this.tabStripResults.TabStrips[0];
                this.tabStripResults.TabStrips.Remove(tabStripItem);
                foreach (Control control in tabStripItem.Controls)
                {
                    TalvaRel.Windows.Forms.DataGridView dataGridView = control as TalvaRel.Windows.Forms.DataGridView;
                    if (dataGridView != null)
                    {
                        dataGridView.ExportStarted -= this.dataGridView_ExportStarted;
                        dataGridView.ExportProgressChanged -= this.dataGridView_ExportProgressChanged;
                        dataGridView.ExportCompleted -= this.dataGridView_ExportCompleted;
                        DataTable table = dataGridView.DataSource as DataTable;
                        dataGridView.DataSource = null;
                        if (table != null)
                            table.Dispose();
                    }
                }
                tabStripItem.Dispose();
            }
        }
        #endregion

        #region Export
        private void contextMenuStripResults_Opening(object sender, CancelEventArgs e)
        {
            e.Cancel = this.SelectedDataGridView == null;
            // Excel export drives Excel through its interop assembly, so it is offered only where
            // Excel is installed.
            this.exportExcelToolStripMenuItem.Visible = TalvaRel.Windows.Forms.DataGridView.DataGridViewExcelExporter.IsExcelInstalled;
            this.exportCsvToolStripMenuItem.Enabled = this.exporting == 0;
            this.exportExcelToolStripMenuItem.Enabled = this.exporting == 0;
        }

        private void exportCsvToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TalvaRel.Windows.Forms.DataGridView dataGridView = this.SelectedDataGridView;
            if (dataGridView != null)
                dataGridView.Export(new TalvaRel.Windows.Forms.DataGridView.DataGridViewCsvExporter(dataGridView));
        }

        private void exportExcelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TalvaRel.Windows.Forms.DataGridView dataGridView = this.SelectedDataGridView;
            if (dataGridView != null && TalvaRel.Windows.Forms.DataGridView.DataGridViewExcelExporter.IsExcelInstalled)
                dataGridView.Export(new TalvaRel.Windows.Forms.DataGridView.DataGridViewExcelExporter(dataGridView));
        }

        // The grid raises these on the control's thread, as the handlers belong to a control.
        private void dataGridView_ExportStarted(object sender, EventArgs e)
        {
            this.exporting++;
            this.ExportStarted?.Invoke(this, e);
        }

        private void dataGridView_ExportProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.ExportProgressChanged?.Invoke(this, e);
        }

        private void dataGridView_ExportCompleted(object sender, EventArgs e)
        {
            if (this.exporting > 0)
                this.exporting--;
            this.ExportCompleted?.Invoke(this, e);
        }
        #endregion

        #region Events
        [Category("Execution")]
        public event ExecutionStartedEventHandler ExecutionStarted;

        [Category("Execution")]
        public event EventOccurredEventHandler EventOccurred;

        [Category("Execution")]
        public event ErrorOccurredEventHandler ErrorOccurred;

        [Category("Execution")]
        public event ExecutionCompletedEventHandler ExecutionCompleted;

        [Category("Export")]
        public event EventHandler ExportStarted;

        [Category("Export")]
        public event ProgressChangedEventHandler ExportProgressChanged;

        [Category("Export")]
        public event EventHandler ExportCompleted;

        private void OnExecutionStarted(ExecutionStartedEventArgs e)
        {
            this.ExecutionStarted?.Invoke(this, e);
        }

        private void OnEventOccurred(EventOccurredEventArgs e)
        {
            this.EventOccurred?.Invoke(this, e);
        }

        private void OnErrorOccurred(ErrorOccurredEventArgs e)
        {
            this.ErrorOccurred?.Invoke(this, e);
        }

        private void OnExecutionCompleted(ExecutionCompletedEventArgs e)
        {
            this.executing = false;
            this.aborting = false;
            // The first result is shown when the run is over.
            if (this.tabStripResults.TabStripCount > 0)
                this.tabStripResults.SelectedIndex = 0;
            this.ExecutionCompleted?.Invoke(this, e);
        }
        #endregion

        #region ISupportInitialize
        void ISupportInitialize.BeginInit()
        {
            this.SuspendLayout();
        }

        void ISupportInitialize.EndInit()
        {
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used. A run still busy is aborted; its worker stops
        /// reporting once the control is disposed.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.Abort();
                }
                catch (Exception)
                {
                    // Some providers refuse to cancel a busy connection; the control goes anyway.
                }
                this.ClearResults();
                if (this.components != null)
                    this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
