using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TalvaRel.Data;
using TalvaRel.Data.Provider;
using TalvaRel.Windows.Forms.Data.Commander;

namespace TalvaRel.Tests.Commander
{
    /// <summary>
    /// A SQLite file made for each test, and the reflection and message-pump helpers the
    /// Commander tests drive the controls with.
    /// </summary>
    public abstract class CommanderFixture : IDisposable
    {
        protected readonly DirectoryInfo dir;
        protected readonly FileInfo dbFile;

        protected CommanderFixture()
        {
            dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cmdr-" + Guid.NewGuid().ToString("N")));
            dbFile = SQLiteDatabase.CreateFile(new FileInfo(Path.Combine(dir.FullName, "test.db")));
            using (iDatabase db = OpenDatabase())
            {
                db.ExecuteNonQuery("create table Customers (Id integer primary key, Name text not null, City text)");
                db.ExecuteNonQuery("create table Orders (Id integer primary key, CustomerId integer references Customers(Id), Total real)");
                db.ExecuteNonQuery("create index IX_Orders_Customer on Orders (CustomerId)");
                db.ExecuteNonQuery("create view BigOrders as select * from Orders where Total > 100");
                db.ExecuteNonQuery("insert into Customers (Name, City) values ('Ann', 'Oslo'), ('Bob', 'Rome')");
                db.ExecuteNonQuery("insert into Orders (CustomerId, Total) values (1, 50), (2, 150)");
            }
        }

        protected iDatabase OpenDatabase()
        {
            return new SQLiteDatabase(dbFile);
        }

        public virtual void Dispose()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                form.Dispose();
            try { dir.Delete(true); } catch (IOException) { }
            // CommandControl turns the cross-thread check on for the whole process; a tray icon
            // finalized after the tests would then end the runner.
            Control.CheckForIllegalCrossThreadCalls = false;
        }

        /// <summary>
        /// A shown form holding a CommandControl on the test file, once its object loader finished.
        /// </summary>
        protected CommandControl OpenControl()
        {
            Form host = new Form { Width = 1000, Height = 700 };
            CommandControl control = new CommandControl { Dock = DockStyle.Fill };
            // As MainForm.Connect does: the database is set before the control is shown.
            control.Database = OpenDatabase();
            host.Controls.Add(control);
            host.Show();
            ToolStripComboBox tables = Field<ToolStripComboBox>(control, "toolStripComboBoxTables");
            Pump(() => tables.ComboBox.Items.Count > 0 && control.Enabled);
            return control;
        }

        protected static T Field<T>(object target, string name)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        protected static object Call(object target, string name, params object[] args)
        {
            MethodInfo method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .First(m => m.Name == name && m.GetParameters().Length == args.Length);
            return method.Invoke(target, args);
        }

        /// <summary>
        /// Runs a test body on its own UI thread with a Windows Forms synchronization context, as
        /// under Application.Run, and disposes the forms it opened there. The main window's update
        /// notifier reports back through that context, so nothing is created on another thread.
        /// </summary>
        protected static void OnUiThread(Action body)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                try { body(); }
                catch (Exception e) { error = e; }
                finally
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                        form.Dispose();
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>Runs the message loop until the condition holds or the timeout passes.</summary>
        protected static bool Pump(Func<bool> condition, int timeoutMs = 15000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMs)
                    return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Application.DoEvents();
            return true;
        }

        /// <summary>
        /// Acts on the first open form of type T while a modal dialog runs its own loop.
        /// </summary>
        protected static System.Windows.Forms.Timer WhenShown<T>(Action<T> action) where T : Form
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null) return;
                timer.Stop();
                action(form);
            };
            timer.Start();
            return timer;
        }
    }
}
