using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TalvaRel.Data.Provider;
using TalvaRel.SQLBusinessObjectCreator;

namespace TalvaRel.Tests.Creator
{
    /// <summary>
    /// Runs the creator's MainForm on a SQLite database made for the test, in a temp folder that
    /// is also the -OutputPath. Dialogs that open meanwhile are answered by Answer (default: close)
    /// and their texts are kept in Dialogs.
    /// </summary>
    internal sealed class CreatorHost : IDisposable
    {
        public readonly DirectoryInfo Folder;
        public readonly FileInfo DatabaseFile;
        public readonly MainForm Form;
        public readonly List<string> Dialogs = new List<string>();
        public Func<Form, bool> Answer;
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() { Interval = 100 };

        public CreatorHost()
        {
            this.Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "creator-" + Guid.NewGuid().ToString("N")));
            this.DatabaseFile = SQLiteDatabase.CreateFile(new FileInfo(Path.Combine(this.Folder.FullName, "shop.db")));
            using (var database = new SQLiteDatabase(this.DatabaseFile))
            {
                database.ExecuteNonQuery("create table Customers (Id integer primary key autoincrement, Name text not null, Rate real)");
                database.ExecuteNonQuery("create view ActiveCustomers as select Id, Name from Customers");
            }
            System.Environment.SetEnvironmentVariable("ProgramW6432", StubsFolder());
            Program.Preferences = new Preferences();
            Program.Arguments = new Arguments() { OutputPath = Path.Combine(this.Folder.FullName, "out") };
            Context.UnloadProjectConfig();
            this.Form = new MainForm();
            this.timer.Tick += (s, e) => this.AnswerDialogs();
            this.timer.Start();
        }

        /// <summary>
        /// The repository's stubs folder, found upwards from the test assembly or the working folder.
        /// </summary>
        public static string StubsFolder()
        {
            foreach (string start in new[] { AppDomain.CurrentDomain.BaseDirectory, System.Environment.CurrentDirectory })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    if (Directory.Exists(Path.Combine(dir.FullName, "stubs", "Microsoft Visual Studio")))
                        return Path.Combine(dir.FullName, "stubs");
                }
            }
            throw new DirectoryNotFoundException("stubs/Microsoft Visual Studio (build stubs/MSBuild first)");
        }

        private void AnswerDialogs()
        {
            foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f != this.Form && f.Visible).ToArray())
            {
                // Mono's message box paints its text, which it keeps in a private field.
                string painted = string.Join(" ", dialog.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(dialog)));
                this.Dialogs.Add(dialog.GetType().Name + ": " + AllText(dialog) + " " + painted);
                if (this.Answer == null || !this.Answer(dialog))
                    dialog.Close();
            }
        }

        private static string AllText(Control control)
        {
            return control.Text + " " + string.Join(" ", control.Controls.Cast<Control>().Select(AllText));
        }

        public T Get<T>(string field)
        {
            return (T)Get(this.Form, field);
        }

        public static object Get(object owner, string field)
        {
            return owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        public static object Call(object owner, string method, params object[] args)
        {
            return owner.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(owner, args);
        }

        /// <summary>
        /// Shows the form without its start-up connect (Shown is raised by Show) and connects to
        /// the test database as btnConnect does after its dialogs.
        /// </summary>
        public void Connect(string nameSpace)
        {
            this.Form.Show();
            // The start-up Connect (MainForm_Shown) runs first; its dialogs are closed unanswered.
            this.WaitFor(() => this.Dialogs.Any(d => d.StartsWith("ConnectionForm")), 10);
            Context.UnloadProjectConfig();
            Context.ProjectConfig = new ConfigModel(nameSpace, "Shop") { ConnectionString = "Data Source=" + this.DatabaseFile.FullName };
            Call(this.Form, "ConnectToDatabase", new SQLiteDatabase(this.DatabaseFile));
            Get<ToolStripTextBox>("txtNamespace").Text = nameSpace;
        }

        /// <summary>
        /// Pumps messages until the condition holds or the time runs out.
        /// </summary>
        public bool WaitFor(Func<bool> condition, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return condition();
        }

        public void Dispose()
        {
            this.timer.Stop();
            this.Form.Close();
            this.Form.Dispose();
            Context.UnloadProjectConfig();
            try { this.Folder.Delete(true); } catch (IOException) { }
        }
    }
}
