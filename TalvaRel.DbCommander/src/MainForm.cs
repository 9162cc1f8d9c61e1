/*
 * Hosts a main window that keeps one tab per database connection in tcConnections, each tab
 * holding a CommandControl docked to fill it, plus the tsitmNewConnection tab that opens new
 * connections. Connect asks ConnectionForm for a database when none is given, builds the tab, and
 * may load a command file into it. The selection, close and click handlers of tcConnections call
 * back into Connect whenever the new-connection tab is picked or is the only tab left. The
 * formLoaded, formClosing and formClosed flags tie startup and shutdown together. Index checks
 * against TabStripCount - 1 and counts of one treat the new-connection tab as the final slot.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Runtime.Remoting;
using System.Security.Policy;
using System.Windows.Forms;

using TalvaRel;
using TalvaRel.Windows;
using TalvaRel.Data;
using TalvaRel.Windows.Forms;
using TalvaRel.Windows.Forms.Data;
using TalvaRel.Windows.Forms.Data.Commander;

namespace TalvaRel.DbCommander
{
    public partial class MainForm : TalvaRel.Windows.Forms.Form
    {    
        /// <summary>
        /// Index of the last selected connection tab, used to reselect it when the connection
        /// dialog is cancelled; -1 means none yet.
        /// </summary>
        private int lastConnectionIndex = -1;
        /// <summary>
        /// Set only after the first Connect in MainForm_Load; until then, cancelling the connection
        /// dialog quits the application.
        /// </summary>
        private bool formLoaded = false;
        /// <summary>
        /// True while a user-started close runs Exit, so selection changes caused by removing tabs
        /// do not open the connection dialog.
        /// </summary>
        private bool formClosing = false;
        /// <summary>
        /// Set when the first connection dialog is cancelled, so Load and Shown skip the rest of
        /// their setup.
        /// </summary>
        private bool formClosed = false;
        private string[] args;

        /// <summary>
        /// Matches LoadArgs, so LoadArgs can marshal itself onto the UI thread through Invoke.
        /// </summary>
        private delegate void MethodCallback(string[] args);

        #region constructors

        public MainForm()
            : this(null)
        { }

        public MainForm(string[] args)
        {
            InitializeComponent();
            // Mono's NotifyIcon does not add itself to the container it is given; added here, the
            // tray icon is disposed with the form on the UI thread, not hidden by its finalizer.
            if (Type.GetType("Mono.Runtime") != null)
            {
                this.components.Add(this.trayIcon);
            }

            this.args = args;

            // Fills the primary screen's working area, leaving out the taskbar.
            this.Width = Screen.PrimaryScreen.WorkingArea.Width;
            this.Height = Screen.PrimaryScreen.WorkingArea.Height;
            this.Top = Screen.PrimaryScreen.WorkingArea.Top;
            this.Left = Screen.PrimaryScreen.WorkingArea.Left;

            this.Text = GetFormText(null);
            System.Windows.Forms.Application.DoEvents();
        }

        #endregion

        #region Methods

        private void Connect()
        {
            this.Connect(null);
        }
        private void Connect(iDatabase database)
        {
            this.Connect(database, null);
        }
        private void Connect(iDatabase database, FileInfo commandFile)
        {
            // With no database given, the dialog supplies one; cancelling it before the form has
            // loaded exits the application and marks the form closed.
            if (database == null)
            {
                using (ConnectionForm connectionForm = new ConnectionForm())
                {
                    if (connectionForm.ShowDialog() == DialogResult.OK)
                    {
                        database = connectionForm.Database;
                    }
                    else if (!this.formLoaded)
                    {
                        formClosed = true;
                        System.Windows.Forms.Application.Exit();
                        return;
                    }
                }
            }

            // The dialog was cancelled after startup, so the selection is moved back from the
            // new-connection tab to the previous connection tab, if that index still points at
            // one.
            if (database == null)
            {
                if (this.lastConnectionIndex >= 0 && this.lastConnectionIndex < this.tcConnections.TabStripCount - 1 && this.tcConnections.TabStrips[this.lastConnectionIndex] != this.tsitmNewConnection)
                {
                    this.tcConnections.SelectedIndex = this.lastConnectionIndex;
                }
                return;
            }

            try
            {
                // Detached while the tab is added and selected, so this Connect does not re-enter
                // through the selection handler; the finally block reattaches it even when
                // building the tab throws.
                tcConnections.TabStripItemSelectionChanged -= new TabStripItemChangedEventHandler(tcConnections_TabStripItemSelectionChanged);

                CommandControl commandControl = new CommandControl();
                commandControl.ConnectionChange += new CommandControl.DatabaseEventHandler(commandControl_ConnectionChange);
                commandControl.ConnectionRequest += new CommandControl.DatabaseEventHandler(commandControl1_ConnectionRequest);
                commandControl.BorderStyle = BorderStyle.Fixed3D;
                commandControl.Database = (iDatabase)database;
                commandControl.Dock = DockStyle.Fill;
                commandControl.TabIndex = 0;

                // The same name is cut to three lengths: 60 for the tab text, 30 for the caption
                // and 120 for tooltips.
                TabStripItem tab = new TabStripItem(GetConnectionName(database, 60), commandControl);
                tab.Caption = GetConnectionName(database, 30);
                tab.ToolTipText = GetConnectionName(database, 120);
                tcConnections.AddTab(tab);
                tcConnections.SelectedTabStrip = tab;
                lastConnectionIndex = tcConnections.SelectedIndex;

                toolTips.SetToolTip(tab, GetConnectionName(database, 120));
                toolTips.SetToolTip(tcConnections, GetConnectionName(database, 120));

                this.Text = GetFormText(database);

                // The command file is opened only if it exists; a missing file still leaves the
                // new connection tab open.
                if (commandFile != null && commandFile.Exists)
                {
                    commandControl.OpenCommandFile(commandFile);
                }
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show("Unable to open database connection.\r\n" + exc.Message, "Open New Connection", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                tcConnections.TabStripItemSelectionChanged += new TabStripItemChangedEventHandler(tcConnections_TabStripItemSelectionChanged);
            }
        }

        /// <summary>
        /// Closes tabs from index 0 until none remain, asking about unsaved text in each; returns
        /// false as soon as one reply is Abort or Cancel, leaving the remaining tabs open.
        /// </summary>
        private Boolean Exit()
        {
            while (this.tcConnections.TabStripCount > 0)
            {
                TabStripItem tab = this.tcConnections.TabStrips[0];
                DialogResult result = this.OnCloseDataConnectionTab(tab);
                if (result == DialogResult.OK)
                {
                    // Any child control of the tab is cast to CommandControl and disposed before
                    // the tab is removed.
                    if (tab.Controls.Count > 0)
                    {
                        ((CommandControl)tab.Controls[0]).Dispose();
                    }

                    this.tcConnections.TabStrips.Remove(tab);
                    if (this.tcConnections.TabStripCount > 0)
                    {
                        this.tcConnections.SelectedTabStrip = this.tcConnections.TabStrips[0];
                    }
                }
                else if (result == DialogResult.Abort || result == DialogResult.Cancel)
                {
                    return false;
                }
            }

            // Once the tabs are gone the form is disposed and the application exits; true tells
            // FormClosing not to cancel.
            if (this.tcConnections.TabStripCount <= 1)
            {
                this.Dispose();
                System.Windows.Forms.Application.Exit();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns OK when the tab may close: always for the new-connection tab, for saved text, or
        /// when the user answers No. Cancel and save errors return Abort; Yes returns whatever
        /// SaveCommandText returns.
        /// </summary>
        private DialogResult OnCloseDataConnectionTab(TabStripItem tab)
        {
            if (tab == this.tsitmNewConnection)
            {
                return DialogResult.OK;
            }

            try
            {
                CommandControl control = (CommandControl)tab.Controls[0];
                if (control.UnSaved)
                {
                    // When the text came from a file, the prompt starts with that file's parent
                    // folder name and file name.
                    DialogResult result = System.Windows.Forms.MessageBox.Show(
                       (control.CommandFile == null ? string.Empty : control.CommandFile.Directory.Name + "\\" + control.CommandFile.Name + Environment.NewLine + Environment.NewLine) + "Do you want to save the command text?",
                       tab.Text, MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Question);
                    if (result == DialogResult.Cancel)
                    {
                        return DialogResult.Abort;
                    }
                    else if (result == DialogResult.Yes)
                    {
                        return control.SaveCommandText();
                    }
                }
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show("Error occured while saving command text.\r\n" + exc.Message, tab.Text, MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return DialogResult.Abort;
            }
            return DialogResult.OK;
        }

        /// <summary>
        /// Builds "DataSource\[Database]", leaving out either part if empty; database and its
        /// Connection must be non-null.
        /// </summary>
        private String GetConnectionName(iDatabase database, Int32 maxLength)
        {
            String path = string.Empty;
            if (!string.IsNullOrEmpty(database.Connection.DataSource))
            {
                path = database.Connection.DataSource;
            }
            if (!string.IsNullOrEmpty(database.Connection.Database))
            {
                path += "\\[" + database.Connection.Database + "]";
            }

            // A path that exists on disk is shortened by the path helper; any other over-long name
            // keeps its head and tail around "~~".
            if (Directory.Exists(path) || File.Exists(path))
            {
                path = IO.Path.GetShortenedPath(path, maxLength);
            }
            else if (path.Length > maxLength)
            {
                // With maxLength 30, this keeps the first 14 and last 14 characters, giving 14 + 2
                // + 14 = 30; an odd limit such as 31 also gives 30.
                path = path.Substring(0, maxLength / 2 - 1) + "~~" + path.Substring(path.Length - maxLength / 2 + 1, maxLength / 2 - 1);
            }

            return path;
        }

        private String GetFormText(iDatabase database)
        {
            if (database == null)
            {
                // Title without a connection; ", " separators in the version string become dots.
                return System.Windows.Forms.Application.ProductName + " v." + System.Windows.Forms.Application.ProductVersion.Replace(", ", ".");
            }
            return GetConnectionName(database, 60) + " - " + System.Windows.Forms.Application.ProductName + " v." + System.Windows.Forms.Application.ProductVersion.Replace(", ", ".");
        }
        
        /// <summary>
        /// Can be called from another thread; Invoke runs it on the UI thread and waits. Only the
        /// first argument is used, as a command file path.
        /// </summary>
        public void LoadArgs(string[] args)
        {
            if (this.InvokeRequired)
            {
                MethodCallback callback = new MethodCallback(this.LoadArgs);
                this.Invoke(callback, new object[] { args });
                return;
            }

            try
            {
                if (args != null && args.Length > 0)
                {
                    FileInfo file = new FileInfo(args[0]);
                    if (file.Exists)
                    {
                        TabStripItem tab = this.tcConnections.SelectedTabStrip;
                        // The file goes into the selected connection tab only if that tab's
                        // command text is empty; otherwise Connect asks for a connection and opens
                        // the file in a new tab.
                        if (tab != null && tab != this.tsitmNewConnection)
                        {
                            CommandControl control = (CommandControl)tab.Controls[0];
                            if (string.IsNullOrEmpty(control.CommandText))
                            {
                                control.OpenCommandFile(file);
                                return;
                            }
                        }
                        this.Connect(null, new FileInfo(args[0]));
                    }
                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("Error occured while loading command text.\r\n" + e.Message, this.Text, MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
        #endregion

        #region EventHandlers

        #region Form

        private void MainForm_Load(object sender, EventArgs e)
        {
            try
            {
                // With no arguments the connection dialog opens on its own; with arguments, the
                // first is the command file to load after connecting.
                if (this.args == null || this.args.Length == 0)
                {
                    this.Connect();
                }
                else
                {
                    this.Connect(null, new FileInfo(this.args[0]));
                }
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show("Failed loading data connections. " + exc.Message, this.Text, MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }

            // The initial dialog was cancelled and the application is exiting, so formLoaded stays
            // false and the update notifier is not enabled.
            if (this.formClosed)
            {
                return;
            }

            this.formLoaded = true;

            try
            {
                // A failure while enabling the update notifier is only a warning and does not stop
                // the form.
                this.msiUpdateNotifier.Enabled = true;
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show("Failed checking for auto update. " + exc.Message, this.Text, MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }

        private void MainForm_Shown(object sender, EventArgs e)
        {
            if (this.formClosed)
            {
                return;
            }

            // The tray icon uses the form's icon and product title; left clicks are handled by
            // trayIcon_MouseUp.
            trayIcon.Icon = this.Icon;
            trayIcon.Text = this.GetFormText(null);
            trayIcon.ContextMenuStrip = this.trayContextMenuStrip;
            trayIcon.MouseUp += new System.Windows.Forms.MouseEventHandler(trayIcon_MouseUp);
            trayIcon.Visible = true;

            toolTips.SetToolTip(this.tsitmNewConnection, "Create new connection");
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a close started by the user runs Exit and its save prompts; other close reasons
            // go ahead without them.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                this.formClosing = true;
                // If any tab refuses to close, the flag is cleared so new-connection selection
                // works again, and the close is cancelled.
                if (!this.Exit())
                {
                    this.formClosing = false;
                    e.Cancel = true;
                }
            }
        }

        #endregion

        #region Tray Icon

        private void trayIcon_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // A left click toggles the window: hides it into the tray when visible, restores it
            // otherwise.
            if (e.Button == MouseButtons.Left)
            {
                if (this.Visible)
                {
                    this.MinimizeToTray();
                }
                else
                {
                    this.RestoreToDesktop();
                }
            }
        }

        #endregion

        #region ToolBar

        private void connectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Connect();
        }
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Exit();
        }

        #endregion

        #region Tabs

        private void commandControl_ConnectionChange(object sender, CommandControl.DatabaseEventArgs e)
        {
            try
            {
                System.Windows.Forms.Control control = (System.Windows.Forms.Control)sender;
                // Caption and tooltips are updated only when the control sits directly in a
                // TabStripItem (exact type match) and the event carries a database with a
                // connection.
                if (control.Parent != null && e.Database != null && e.Database.Connection != null && control.Parent.GetType() == typeof(TabStripItem))
                {
                    TabStripItem tab = (TabStripItem)control.Parent;
                    tab.Caption = this.GetConnectionName(e.Database, 30);
                    tab.ToolTipText = this.GetConnectionName(e.Database, 120);

                    toolTips.SetToolTip(tcConnections, GetConnectionName(e.Database, 120));
                    toolTips.SetToolTip(tab, GetConnectionName(e.Database, 120));
                }
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show("Error occured while updating database connection change.\r\n" + exc.Message, "Connection Changed", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
        private void commandControl1_ConnectionRequest(object sender, CommandControl.DatabaseEventArgs e)
        {
            // A null database opens the connection dialog; otherwise the Clone() result is passed
            // in, so Connect skips the dialog and opens a new tab with it.
            if (e.Database == null)
            {
                this.Connect();
            }
            else
            {
                this.Connect((iDatabase)e.Database.Clone());
            }
        }

        #region tcConnections

        private void tcConnections_Click(object sender, EventArgs e)
        {
            // With only the new-connection tab left, selection cannot change, so a click opens the
            // dialog instead.
            if (this.tcConnections.TabStripCount <= 1)
            {
                this.Connect();
            }
        }

        private void tcConnections_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // F5 runs the selected tab's command; any exception, including when the selected
                // tab holds no CommandControl, is ignored.
                if ((e.KeyCode == Keys.F5) && (this.tcConnections.SelectedTabStrip != null))
                {
                    ((CommandControl)this.tcConnections.SelectedTabStrip.Controls[0]).Execute();
                }
            }
            catch (Exception)
            {
            }
        }

        private void tcConnections_TabStripItemSelectionChanged(object sender, TabStripItemChangedEventArgs e)
        {
            // Picking the new-connection tab opens the dialog only outside shutdown and when
            // connection tabs exist; the single-tab case goes through the click and closed
            // handlers.
            if (this.formClosing == false && e.TabStripItem == this.tsitmNewConnection && this.tcConnections.TabStripCount > 1)
            {
                this.Connect();
            }
            else
            {
                String formText = this.GetFormText(null);
                // For a connection tab, the title shows its connection and lastConnectionIndex is
                // updated; otherwise the plain product title is used.
                if (this.tcConnections.SelectedIndex >= 0 && this.tcConnections.SelectedIndex < this.tcConnections.TabStripCount - 1)
                {
                    CommandControl control = (CommandControl)this.tcConnections.TabStrips[this.tcConnections.SelectedIndex].Controls[0];
                    if (control != null && control.Database != null)
                    {
                        lastConnectionIndex = this.tcConnections.SelectedIndex;
                        formText = this.GetFormText(control.Database);
                    }
                }
                this.Text = formText;
            }
        }

        private void tcConnections_TabStripItemClosing(object sender, TabStripItemCloseEventArgs e)
        {
            try
            {
                // The new-connection tab can never be closed, and a connection tab stays open
                // unless the unsaved-text check returns OK.
                if (e.TabStripItem != this.tsitmNewConnection && this.OnCloseDataConnectionTab(e.TabStripItem) == DialogResult.OK)
                {
                    CommandControl control = (CommandControl)e.TabStripItem.Controls[0];
                    if ((control != null) && (control.Database != null))
                    {
                        // The database is disposed and cleared before the control is disposed; if
                        // this throws, the error is shown and the close is not cancelled.
                        control.Database.Dispose();
                        control.Database = null;
                        control.Dispose();
                        control = null;
                    }
                }
                else
                {
                    e.Cancel = true;
                }
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show("Error occured while closing database connection.\r\n" + exc.Message, "Tab Closure", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        private void tcConnections_TabStripItemClosed(object sender, EventArgs e)
        {
            // When the last connection tab is closed, the connection dialog opens again.
            if (this.tcConnections.TabStripCount <= 1)
            {
                this.Connect();
            }
        }

        #endregion

        #endregion
        
        #endregion
    }
}
