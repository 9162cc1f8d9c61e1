using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TalvaRel.Data;
using TalvaRel.DbCommander;
using TalvaRel.Windows.Forms;
using TalvaRel.Windows.Forms.AutoUpdate;
using TalvaRel.Windows.Forms.Data;
using TalvaRel.Windows.Forms.Data.Commander;
using Xunit;

namespace TalvaRel.Tests.Commander
{
    public class MainFormTests : CommanderFixture
    {
        /// <summary>
        /// Starts the main window as Program does; the connection dialog it opens is answered with
        /// the test's SQLite file.
        /// </summary>
        private MainForm Start(params string[] args)
        {
            WhenShown<ConnectionForm>(AcceptConnection);
            MainForm form = new MainForm(args);
            form.Show();
            Assert.True(Pump(() => Tabs(form).TabStripCount == 2 && Control(form, 0).Enabled));
            return form;
        }

        private void AcceptConnection(ConnectionForm form)
        {
            ComboBox provider = Field<ComboBox>(form, "cbProvider");
            provider.SelectedIndex = provider.Items.IndexOf("SQLite");
            Field<ComboBox>(form, "cbSQLiteFile").Text = dbFile.FullName;
            Field<Button>(form, "btnOK").PerformClick();
        }

        private static TabStripControl Tabs(MainForm form)
        {
            return Field<TabStripControl>(form, "tcConnections");
        }

        private static CommandControl Control(MainForm form, int tab)
        {
            return (CommandControl)Tabs(form).TabStrips[tab].Controls[0];
        }

        [Fact] // a start with a script argument connects, opens a tab before "New Connection..." and loads the script
        public void StartWithScriptOpensConnectionTab()
        {
            OnUiThread(() =>
            {
                FileInfo script = new FileInfo(Path.Combine(dir.FullName, "start.sql"));
                File.WriteAllText(script.FullName, "select * from Customers;");

                MainForm form = Start(script.FullName);
                TabStripControl tabs = Tabs(form);
                Assert.Equal("New Connection...", tabs.TabStrips[1].Caption);
                Assert.Equal("select * from Customers;", Control(form, 0).CommandText);
                Assert.Contains(Control(form, 0).Database.Connection.DataSource, form.Text);
            });
        }

        [Fact] // cloning opens a second tab; switching tabs sets the title; a database switch renames the tab
        public void CloneSwitchAndRenameTabs()
        {
            OnUiThread(() =>
            {
                MainForm form = Start();
                TabStripControl tabs = Tabs(form);
                Field<ToolStripMenuItem>(Control(form, 0), "cloneConnectionToolStripMenuItem").PerformClick();
                Assert.True(Pump(() => tabs.TabStripCount == 3 && Control(form, 1).Enabled));
                Assert.Equal(1, tabs.SelectedIndex);

                form.Text = string.Empty;
                tabs.SelectedIndex = 0;
                Assert.Contains(Control(form, 0).Database.Connection.DataSource, form.Text);

                using (iDatabase other = new TalvaRel.Data.Provider.SQLiteDatabase(new FileInfo(Path.Combine(dir.FullName, "other.db")), false))
                {
                    Call(form, "commandControl_ConnectionChange", Control(form, 0), new CommandControl.DatabaseEventArgs(other));
                    Assert.StartsWith("other", tabs.TabStrips[0].Caption);
                }
            });
        }

        [Fact] // Mono: the update balloon and the window's activation leave the keyboard focus in the editor, so typing goes on there
        public void UpdateBalloonLeavesFocusInEditor()
        {
            OnUiThread(() =>
            {
                MainForm form = Start();
                System.Windows.Forms.Control editor = Field<System.Windows.Forms.Control>(Control(form, 0), "txtCommand");
                editor.Focus();
                Assert.True(Pump(() => editor.Focused));

                Call(Field<MsiUpdateNotifier>(form, "msiUpdateNotifier"), "ShowBalloonTip", "No update", ToolTipIcon.Error);
                Pump(() => false, 300);
                Assert.True(editor.Focused);

                // The window activated again (or the balloon closed) selects the tab's control anew.
                form.ActiveControl = Control(form, 0);
                Assert.True(editor.Focused);
            });
        }

        [Fact] // Mono: disposing the window disposes both tray icons on the UI thread, leaving none to a finalizer
        public void DisposingTheWindowDisposesItsTrayIcons()
        {
            OnUiThread(() =>
            {
                MainForm form = Start();
                int disposed = 0;
                Field<NotifyIcon>(form, "trayIcon").Disposed += (s, e) => disposed++;
                Field<NotifyIcon>(Field<MsiUpdateNotifier>(form, "msiUpdateNotifier"), "notifyIcon").Disposed += (s, e) => disposed++;
                form.Dispose();
                Assert.Equal(2, disposed);
            });
        }

        [Fact] // closing a tab disposes its database; F5 on the tab strip executes
        public void F5ExecutesAndClosingTabDisposesDatabase()
        {
            OnUiThread(() =>
            {
                MainForm form = Start();
                TabStripControl tabs = Tabs(form);
                Field<ToolStripMenuItem>(Control(form, 0), "cloneConnectionToolStripMenuItem").PerformClick();
                Assert.True(Pump(() => tabs.TabStripCount == 3 && Control(form, 1).Enabled));

                CommandControl control = Control(form, 1);
                control.CommandText = "select * from Orders;";
                Call(form, "tcConnections_KeyUp", tabs, new KeyEventArgs(Keys.F5));
                DataGridViewExplorer explorer = Field<DataGridViewExplorer>(control, "executionControl");
                Assert.True(Pump(() => !explorer.Executing && control.SelectedDataTable != null));
                Assert.Equal(2, control.SelectedDataTable.Rows.Count);

                // Saved text, so no prompt.
                control.SaveCommandFile(new FileInfo(Path.Combine(dir.FullName, "saved.sql")));
                iDatabase db = control.Database;
                bool disposed = false;
                db.Disposed += (s, e) => disposed = true;
                Call(tabs, "CloseTabStrip", tabs.TabStrips[1]);
                Assert.Equal(2, tabs.TabStripCount);
                Assert.True(disposed);
            });
        }
    }
}
