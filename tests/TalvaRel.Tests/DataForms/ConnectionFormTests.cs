/*
 * Drives ConnectionForm as a user would, on SQLite files. Each test shows the dialog, sets the
 * provider and file combo boxes, clicks OK, and checks DialogResult, Database and any message box
 * text. The constructor points XDG_CONFIG_HOME at a fresh temp folder before any form exists. That
 * way the settings the dialog saves start empty and are read back by the next dialog in the same
 * test. ClickOK uses a timer to close modal message boxes, which would otherwise block the click.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TalvaRel.Data;
using TalvaRel.Data.Provider;
using TalvaRel.Windows.Forms.Data;
using Xunit;

namespace TalvaRel.Tests.DataForms
{
    /// <summary>
    /// ConnectionForm on SQLite files in a temp folder; its settings go to a temp application data
    /// folder (XDG_CONFIG_HOME under Mono).
    /// </summary>
    public class ConnectionFormTests : IDisposable
    {
        /// <summary>
        /// Per-test temp folder holding the database files and, under config, the redirected
        /// settings.
        /// </summary>
        private readonly DirectoryInfo dir;
        /// <summary>
        /// The value before the redirect, possibly null, which Dispose puts back.
        /// </summary>
        private readonly string oldConfigHome;

        public ConnectionFormTests()
        {
            dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "connform-" + Guid.NewGuid().ToString("N")));
            oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(dir.FullName, "config"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfigHome);
            // Deletion is recursive, and an IOException is swallowed so cleanup cannot fail a test
            // that otherwise passed.
            try { dir.Delete(true); } catch (IOException) { }
        }

        private static T Find<T>(Form form, string name) where T : Control
        {
            // The true argument searches nested containers too. Single throws unless exactly one
            // control has that name, so a renamed or duplicated control fails the test at once.
            return (T)form.Controls.Find(name, true).Single();
        }

        private static ConnectionForm Open()
        {
            ConnectionForm form = new ConnectionForm();
            form.Show();
            // DoEvents lets the shown form handle its pending messages, so its controls are
            // filled, including from saved settings, before the test reads them.
            Application.DoEvents();
            return form;
        }

        /// <summary>Clicks OK; a message box it shows is closed, and its text returned (null for none).</summary>
        private static string ClickOK(ConnectionForm form)
        {
            string message = null;
            // A WinForms Timer ticks on the UI message loop. A modal box opened by the click runs
            // its own loop, so the tick still fires while PerformClick is blocked, and closing the
            // box lets the click return.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                {
                    // Skips the dialog itself and every open form whose type name lacks
                    // MessageBox.
                    if (open == form || open.GetType().Name.IndexOf("MessageBox", StringComparison.Ordinal) < 0) continue;
                    FieldInfo text = open.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    // Reads the body text from the non-public field where the message box type has
                    // one; otherwise the window title is taken.
                    message = text != null ? (string)text.GetValue(open) : open.Text;
                    open.Close();
                }
            };
            timer.Start();
            Find<Button>(form, "btnOK").PerformClick();
            // Disposing stops the timer, so it cannot reach forms opened by later tests.
            timer.Dispose();
            return message;
        }

        [Fact]
        public void OpensNewAndExistingSQLiteFileAndRemembersIt()
        {
            string file = Path.Combine(dir.FullName, "new.db");
            using (ConnectionForm form = Open())
            {
                Find<ComboBox>(form, "cbProvider").SelectedItem = "SQLite";
                Find<ComboBox>(form, "cbSQLiteFile").Text = file;
                // Null means no message box appeared: the file that did not exist yet was accepted
                // and created.
                Assert.Null(ClickOK(form));

                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.IsType<SQLiteDatabase>(form.Database);
                // The second dialog must find this table, which shows it opened the same file
                // rather than creating a new one.
                form.Database.ExecuteNonQuery("create table T (Id integer)");
                form.Database.Dispose();
            }
            Assert.True(File.Exists(file));

            // The next dialog starts on SQLite with the file, and opens the existing database.
            using (ConnectionForm form = Open())
            {
                Assert.Equal("SQLite", Find<ComboBox>(form, "cbProvider").SelectedItem);
                Assert.Equal(file, Find<ComboBox>(form, "cbSQLiteFile").Text);
                Assert.Null(ClickOK(form));
                Assert.Equal("T", form.Database.GetTables().Single().Name);
                form.Database.Dispose();
            }
        }

        [Fact]
        public void RefusesEmptyFileNameAndFileThatIsNoDatabase()
        {
            string text = Path.Combine(dir.FullName, "notes.db");
            // A text file of 4096 characters exists on disk but is no SQLite database, so opening
            // it must fail.
            File.WriteAllText(text, new string('x', 4096));

            using (ConnectionForm form = Open())
            {
                Find<ComboBox>(form, "cbProvider").SelectedItem = "SQLite";
                // A single space is treated the same as no file name.
                Find<ComboBox>(form, "cbSQLiteFile").Text = " ";
                Assert.Equal("Please enter the file name.", ClickOK(form));
                Assert.NotEqual(DialogResult.OK, form.DialogResult);

                Find<ComboBox>(form, "cbSQLiteFile").Text = text;
                Assert.StartsWith("Unable to open the database connection.", ClickOK(form));
                Assert.NotEqual(DialogResult.OK, form.DialogResult);
                // After a failed open the dialog holds no database and stays shown for another
                // attempt.
                Assert.Null(form.Database);
                Assert.True(form.Visible);
            }

            // Nothing was remembered.
            using (ConnectionForm form = Open())
                Assert.Equal(0, Find<ComboBox>(form, "cbSQLiteFile").Items.Count);
        }
    }
}
