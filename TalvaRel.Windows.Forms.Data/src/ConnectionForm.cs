namespace TalvaRel.Windows.Forms.Data
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using TalvaRel.Data;
    using TalvaRel.Data.Provider;
    using TalvaRel.Windows.Forms.Data.Entities;

    /// <summary>
    /// Dialog that opens a database connection: SQL Server, OLE DB, a folder of CSV files or a
    /// SQLite file. After OK, Database holds the opened connection. The connections used are
    /// remembered per provider (the last one first), with the provider last used, in
    /// ConnectionFormSettings in the user's application data folder.
    /// </summary>
    public partial class ConnectionForm : System.Windows.Forms.Form
    {
        #region Fields

        /// <summary>
        /// The ConnectionFormSettings.DefaultConnection keys of the providers, in the order of the
        /// provider list.
        /// </summary>
        private static readonly string[] providerKeys = new string[] { "Sql", "Ole", "Csv", "SQLite" };
        private static readonly string[] providerNames = new string[] { "SQL Server", "OLE DB", "CSV files", "SQLite" };

        private ConnectionFormSettings settings;
        private iDatabase database;

        #endregion

        #region Constructor

        public ConnectionForm()
        {
            InitializeComponent();

            this.cbProvider.Items.AddRange(providerNames);
            this.settings = LoadSettings();

            foreach (Entities.SqlConnection connection in this.settings.SqlConnections)
                if (!this.cbSqlServer.Items.Contains(connection.Server)) this.cbSqlServer.Items.Add(connection.Server);
            foreach (OleConnection connection in this.settings.OleConnection)
                this.cbOleConnectionString.Items.Add(connection.ConnectionString);
            foreach (CsvConnection connection in this.settings.CsvConnection)
                this.cbCsvDirectory.Items.Add(connection.Directory);
            foreach (Entities.SQLiteConnection connection in this.settings.SQLiteConnection)
                this.cbSQLiteFile.Items.Add(connection.File);

            // The last connection of each provider is filled in.
            if (this.settings.SqlConnections.Count > 0)
            {
                Entities.SqlConnection last = this.settings.SqlConnections[0];
                this.cbSqlServer.Text = last.Server;
                this.txtSqlDatabase.Text = last.Database;
                this.chkSqlIntegratedSecurity.Checked = last.IntegratedSecurity;
                this.txtSqlUserId.Text = last.UserId;
            }
            if (this.cbOleConnectionString.Items.Count > 0) this.cbOleConnectionString.SelectedIndex = 0;
            if (this.settings.CsvConnection.Count > 0)
            {
                this.cbCsvDirectory.SelectedIndex = 0;
                this.chkCsvHeaderDataRow.Checked = this.settings.CsvConnection[0].HeaderDataRow;
            }
            if (this.cbSQLiteFile.Items.Count > 0) this.cbSQLiteFile.SelectedIndex = 0;
            chkSqlIntegratedSecurity_CheckedChanged(this, EventArgs.Empty);

            int provider = Array.IndexOf(providerKeys, this.settings.DefaultConnection);
            this.cbProvider.SelectedIndex = provider < 0 ? 0 : provider;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The opened connection after OK; null before.
        /// </summary>
        public iDatabase Database
        {
            get { return this.database; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The program's roaming application data folder; this library's where no program started
        /// the process's domain (a host such as a test runner).
        /// </summary>
        private static DirectoryInfo GetSettingsDirectory()
        {
            return AppData.GetDirectory(Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly(), AppData.Location.Roaming, true);
        }

        /// <summary>
        /// The saved settings, or new ones when there are none or they can't be read.
        /// </summary>
        private static ConnectionFormSettings LoadSettings()
        {
            try
            {
                DirectoryInfo directory = GetSettingsDirectory();
                if (File.Exists(Path.Combine(directory.FullName, typeof(ConnectionFormSettings).Name + ".sdo")))
                    return ConnectionFormSettings.Deserialize(directory);
            }
            catch (Exception)
            {
            }
            return new ConnectionFormSettings();
        }

        /// <summary>
        /// The label of the first required field of the provider that is empty; null when all are
        /// filled in.
        /// </summary>
        private string GetMissingField(string provider)
        {
            switch (provider)
            {
                case "Sql":
                    if (this.cbSqlServer.Text.Trim().Length == 0) return "server";
                    if (!this.chkSqlIntegratedSecurity.Checked && this.txtSqlUserId.Text.Trim().Length == 0) return "user";
                    break;
                case "Ole":
                    if (this.cbOleConnectionString.Text.Trim().Length == 0) return "connection string";
                    break;
                case "Csv":
                    if (this.cbCsvDirectory.Text.Trim().Length == 0) return "folder";
                    break;
                case "SQLite":
                    if (this.cbSQLiteFile.Text.Trim().Length == 0) return "file name";
                    break;
            }
            return null;
        }

        private iDatabase CreateDatabase(string provider)
        {
            switch (provider)
            {
                case "Sql":
                    if (this.chkSqlIntegratedSecurity.Checked)
                        return new SqlDatabase(this.cbSqlServer.Text.Trim(), this.txtSqlDatabase.Text.Trim());
                    return new SqlDatabase(this.cbSqlServer.Text.Trim(), this.txtSqlDatabase.Text.Trim(), this.txtSqlUserId.Text.Trim(), this.txtSqlPassword.Text);
                case "Ole":
                    return new OleDatabase(this.cbOleConnectionString.Text.Trim());
                case "Csv":
                    return new CsvDatabase(new DirectoryInfo(this.cbCsvDirectory.Text.Trim()), this.chkCsvHeaderDataRow.Checked);
                default:
                    // A file that does not exist yet is created.
                    return new SQLiteDatabase(new FileInfo(this.cbSQLiteFile.Text.Trim()), this.txtSQLitePassword.Text, true, false);
            }
        }

        /// <summary>
        /// Puts the connection just opened first in its provider's list (once), makes its provider
        /// the default and saves the settings.
        /// </summary>
        private void RememberConnection(string provider)
        {
            switch (provider)
            {
                case "Sql":
                    Entities.SqlConnection sql = new Entities.SqlConnection();
                    sql.Server = this.cbSqlServer.Text.Trim();
                    sql.Database = this.txtSqlDatabase.Text.Trim();
                    sql.IntegratedSecurity = this.chkSqlIntegratedSecurity.Checked;
                    sql.UserId = sql.IntegratedSecurity ? null : this.txtSqlUserId.Text.Trim();
                    this.settings.SqlConnections.RemoveAll(c => string.Equals(c.Server, sql.Server, StringComparison.OrdinalIgnoreCase) && string.Equals(c.Database, sql.Database, StringComparison.OrdinalIgnoreCase));
                    this.settings.SqlConnections.Insert(0, sql);
                    break;
                case "Ole":
                    OleConnection ole = new OleConnection();
                    ole.ConnectionString = this.cbOleConnectionString.Text.Trim();
                    this.settings.OleConnection.RemoveAll(c => c.ConnectionString == ole.ConnectionString);
                    this.settings.OleConnection.Insert(0, ole);
                    break;
                case "Csv":
                    CsvConnection csv = new CsvConnection();
                    csv.Directory = new DirectoryInfo(this.cbCsvDirectory.Text.Trim()).FullName;
                    csv.HeaderDataRow = this.chkCsvHeaderDataRow.Checked;
                    this.settings.CsvConnection.RemoveAll(c => c.Directory == csv.Directory);
                    this.settings.CsvConnection.Insert(0, csv);
                    break;
                default:
                    Entities.SQLiteConnection sqlite = new Entities.SQLiteConnection();
                    sqlite.File = new FileInfo(this.cbSQLiteFile.Text.Trim()).FullName;
                    this.settings.SQLiteConnection.RemoveAll(c => c.File == sqlite.File);
                    this.settings.SQLiteConnection.Insert(0, sqlite);
                    break;
            }
            this.settings.DefaultConnection = provider;
            this.settings.Serialize(GetSettingsDirectory());
        }

        #endregion

        #region Event Handlers

        private void cbProvider_SelectedIndexChanged(object sender, EventArgs e)
        {
            string provider = this.cbProvider.SelectedIndex < 0 ? null : providerKeys[this.cbProvider.SelectedIndex];
            this.pnlSql.Visible = provider == "Sql";
            this.pnlOle.Visible = provider == "Ole";
            this.pnlCsv.Visible = provider == "Csv";
            this.pnlSQLite.Visible = provider == "SQLite";
        }

        private void chkSqlIntegratedSecurity_CheckedChanged(object sender, EventArgs e)
        {
            this.txtSqlUserId.Enabled = !this.chkSqlIntegratedSecurity.Checked;
            this.txtSqlPassword.Enabled = !this.chkSqlIntegratedSecurity.Checked;
        }

        private void btnCsvDirectory_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = this.cbCsvDirectory.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    this.cbCsvDirectory.Text = dialog.SelectedPath;
            }
        }

        private void btnSQLiteFile_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                // A new file name may be given: the file is created when it is opened.
                dialog.CheckFileExists = false;
                dialog.Filter = "SQLite databases (*.db;*.db3;*.sqlite)|*.db;*.db3;*.sqlite|All files (*.*)|*.*";
                dialog.FileName = this.cbSQLiteFile.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    this.cbSQLiteFile.Text = dialog.FileName;
            }
        }

        /// <summary>
        /// Opens the connection; on an empty required field or a failure the message is shown and
        /// the dialog stays open.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            string provider = providerKeys[this.cbProvider.SelectedIndex];

            string missing = GetMissingField(provider);
            if (missing != null)
            {
                MessageBox.Show(this, "Please enter the " + missing + ".", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Mono has no OLE DB: its connection objects throw when made and then end the process
            // from their finalizer.
            if ((provider == "Ole" || provider == "Csv") && Type.GetType("Mono.Runtime") != null)
            {
                MessageBox.Show(this, "OLE DB connections are not available on this platform.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            iDatabase opened = null;
            this.Cursor = Cursors.WaitCursor;
            try
            {
                opened = CreateDatabase(provider);
                // Reading the tables opens the connection and shows that it really is a database
                // (a SQLite file is only read at its first query).
                opened.GetTables();
            }
            catch (Exception ex)
            {
                if (opened != null) opened.Dispose();
                this.Cursor = Cursors.Default;
                MessageBox.Show(this, "Unable to open the database connection." + System.Environment.NewLine + ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            this.Cursor = Cursors.Default;

            this.database = opened;
            try
            {
                RememberConnection(provider);
            }
            catch (Exception)
            {
                // The connection is open; failing to remember it is no reason to refuse it.
            }
            this.DialogResult = DialogResult.OK;
        }

        #endregion
    }
}
