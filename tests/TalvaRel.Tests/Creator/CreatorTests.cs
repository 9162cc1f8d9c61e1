/*
 * Drives the business-object creator end to end: preferences round-trip through XML, command-line
 * help, generating and previewing code from a SQLite schema, copying and exporting the generated
 * files, the options and project-selection dialogs, saving the project config, and compiling the
 * generated project both from a toolbar click and from the command line. Most tests open a
 * CreatorHost in a using block and connect it with a namespace. They then press toolbar buttons or
 * call private event handlers by name. Results are read from named controls, from the static
 * Context and from the dialog texts the host collects in Dialogs. Program.Arguments and Context
 * are static, so each test sets what it needs before acting. The compile tests poll with WaitFor
 * and a limit, because the build finishes after the click returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TalvaRel.SQLBusinessObjectCreator;
using TalvaRel.SQLBusinessObjectCreator.Controls;
using TalvaRel.SQLBusinessObjectCreator.Data;
using Xunit;

namespace TalvaRel.Tests.Creator
{
    public class CreatorTests
    {
        [Fact]
        public void Preferences_AreSavedAndReadBackAsProgramDoes()
        {
            // A unique folder per run keeps repeated or parallel runs from reading each other's
            // preferences, and the finally block removes it even when an assertion fails.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N")));
            try
            {
                var preferences = new Preferences();
                // The key holds a backslash and brackets, so finding the entry again by the same
                // string after reading back shows the name survives serialization unchanged;
                // Provider is left null while the other options are set to non-default values.
                preferences.Databases.Add(new Database(@"srv\[Shop]") { NameSpace = "Acme", GenViews = true, UseNullableTypes = true, AccessModifier = AccessModifier.Public, ConnectionStringName = "Main", Provider = null });
                preferences.Serialize(folder);

                // Reading goes through the generic XML serializer rather than a Preferences
                // method, so the file Serialize writes into the folder must be one the serializer
                // can load from that same folder.
                Preferences read = TalvaRel.Xml.Serializer<Preferences>.Deserialize(folder);
                Database database = read.Databases[@"srv\[Shop]"];
                Assert.Equal("Acme", database.NameSpace);
                Assert.True(database.GenViews && database.UseNullableTypes);
                Assert.Equal(AccessModifier.Public, database.AccessModifier);
                Assert.Equal("Main", database.ConnectionStringName);
            }
            finally { folder.Delete(true); }
        }

        [Fact]
        public void Arguments_HelpListsTheSwitches()
        {
            // Each switch is checked in both long and short form, such as OutputPath and path.
            // Contains is a substring test, so a longer name like OutputPath would also satisfy
            // path.
            string help = new Arguments().HelpText;
            foreach (string name in new[] { "command", "cmd", "OutputPath", "path", "DatabaseConnectionString", "dbcs", "Compile" })
                Assert.Contains(name, help);
        }

        [Fact]
        public void Generate_ReadsTheSqliteSchemaIntoBothPanesAndPreviewsEachObject()
        {
            using (var host = new CreatorHost())
            {
                host.Connect("Acme");
                // The caption must already start with the connection's display name and " - "
                // before anything is generated, which shows Connect applied the connection.
                Assert.StartsWith(@"shop\[main] - ", host.Form.Text);
                host.Get<ToolStripButton>("btnGenerate").PerformClick();

                var objects = host.Get<DatabaseObjectControl>("databaseObjectControl1");
                var code = host.Get<BusinessObjectControl>("businessObjectControl1");
                var tables = (ComboBox)CreatorHost.Get(objects, "cbTables");
                // Names starting with sqlite_ are filtered out because SQLite lists its own
                // internal tables too, so only the user table Customers should remain.
                Assert.Equal(new[] { "Customers" }, tables.Items.Cast<Table>().Select(t => t.Name).Where(n => !n.StartsWith("sqlite_")));
                Assert.Contains("class Connection", ((CodeText)CreatorHost.Get(code, "txtConnectionClass")).Text);

                // Setting SelectedIndex in code does not raise SelectionChangeCommitted, which
                // WinForms raises only for user changes, so the handler is called by hand on the
                // next line.
                tables.SelectedIndex = tables.Items.Cast<Table>().ToList().FindIndex(t => t.Name == "Customers");
                CreatorHost.Call(objects, "cbTables_SelectionChangeCommitted", tables, EventArgs.Empty);
                // Customers has three columns in the host's test database, and the list view shows
                // one item per column.
                Assert.Equal(3, ((ListView)CreatorHost.Get(objects, "lvTableColumns")).Items.Count);
                string tableCode = ((CodeText)CreatorHost.Get(code, "txtBusinessTableObjectClass")).Text;
                Assert.Contains("namespace Acme.Database.Tables", tableCode);
                // The generated table class is partial and implements the generic IBusinessObject
                // interface over its own nested Entity and Entities types.
                Assert.Contains("partial class Customers : Interface.IBusinessObject<Customers.Entity, Customers.Entities>", tableCode);

                var views = (ComboBox)CreatorHost.Get(objects, "cbViews");
                // Views are not filtered, so the first entry is taken and its handler is called by
                // hand for the same reason as for tables.
                views.SelectedIndex = 0;
                CreatorHost.Call(objects, "cbViews_SelectionChangeCommitted", views, EventArgs.Empty);
                Assert.Contains("namespace Acme.Database.Views", ((CodeText)CreatorHost.Get(code, "txtBusinessViewObjectClass")).Text);

                // Unticking an object kind drops its pane; About shows the version.
                host.Get<TalvaRel.Windows.Forms.ToolStripCheckBox>("chkGenViews").Checked = false;
                // Unticking must reach both panes, since the code pane and the object pane each
                // keep their own EnableViews flag.
                Assert.False(code.EnableViews || objects.EnableViews);
                host.Get<ToolStripButton>("btnAbout").PerformClick();
                // The About dialog is matched by its recorded text, which must start with AboutBox
                // and carry the application's product version.
                Assert.Contains(host.Dialogs, d => d.StartsWith("AboutBox") && d.Contains("Version " + Application.ProductVersion));
            }
        }

        [Fact]
        public void CopyAndExport_WriteTheGeneratedFilesToTheOutputFolder()
        {
            using (var host = new CreatorHost())
            {
                host.Connect("Acme");
                host.Get<ToolStripButton>("btnGenerate").PerformClick();
                var code = host.Get<BusinessObjectControl>("businessObjectControl1");

                // The sender is passed as null, and the clipboard text is read back afterwards to
                // check that the connection class was copied.
                CreatorHost.Call(code, "btnCopyConnectionClass_Click", null, EventArgs.Empty);
                Assert.Contains("class Connection", Clipboard.GetText());

                // Export writes the generated files under Context.OutputDirectory and reports
                // success through a dialog text.
                CreatorHost.Call(code, "btnExport_Click", null, EventArgs.Empty);
                Assert.Contains(host.Dialogs, d => d.Contains("successfully exported"));
                string output = Context.OutputDirectory.FullName;
                // The list covers the root helper files, the Bindings and Tables\Interface
                // subfolders, the one table and one view, so a missing subfolder write shows up by
                // name in the failure message.
                foreach (string file in new[] { "Connection.cs", "Command.cs", "Parameters.cs", "Extensions.cs", @"Bindings\BindingObjects.cs", @"Tables\Customers.cs", @"Tables\Interface\IBusinessObject.cs", @"Views\ActiveCustomers.cs" })
                    Assert.True(File.Exists(Path.Combine(output, file)), file);
                Assert.Contains("using System.Data.OleDb;", File.ReadAllText(Path.Combine(output, "Command.cs")));
            }
        }

        [Fact]
        public void Options_CommitKeepsTheValuesOnTheDatabase()
        {
            // AccessModifier starts as Internal, so ending as Public shows that choosing index 1
            // in the combo was written back.
            var database = new Database("x") { AccessModifier = AccessModifier.Internal };
            using (var form = new OptionsForm(database))
            {
                ((CheckBox)CreatorHost.Get(form, "checkBoxUseNullableTypes")).Checked = true;
                ((ComboBox)CreatorHost.Get(form, "comboBoxAccessModifier")).SelectedIndex = 1;
                ((TextBox)CreatorHost.Get(form, "connectionStringNameTextBox")).Text = "Main";
                // A new CancelEventArgs has Cancel false; the handler sets it to reject the
                // values, so false after the call means the commit went through.
                var e = new System.ComponentModel.CancelEventArgs();
                CreatorHost.Call(form, "OptionsForm_DataCommitting", form, e);
                Assert.False(e.Cancel);
            }
            // These checks run after the form is disposed, showing that the committed values live
            // on the Database object, not on the form.
            Assert.True(database.UseNullableTypes);
            Assert.Equal(AccessModifier.Public, database.AccessModifier);
            Assert.Equal("Main", database.ConnectionStringName);
        }

        [Fact]
        public void ProjectSelection_LoadsAnExistingProjectOrStartsANewOne()
        {
            using (var host = new CreatorHost())
            {
                var project = Directory.CreateDirectory(Path.Combine(host.Folder.FullName, "out", "Shop"));
                string file = Path.Combine(project.FullName, "Project.sbocc");
                // A minimal project file with namespace, connection string name and connection
                // string is written so the form has an existing project to offer.
                File.WriteAllText(file, "{\"Namespace\":\"Shop\",\"ConnectionStringName\":\"Main\",\"ConnectionString\":\"Data Source=x\"}");

                // Passing the existing file makes OK load that project, and the loaded config
                // reports the file's folder as its ProjectDirectory and is valid.
                using (var form = new ProjectSelectionForm(project.Parent, new[] { file }))
                {
                    CreatorHost.Call(form, "buttonOK_Click", null, EventArgs.Empty);
                    Assert.Equal("Shop", form.SelectedConfig.Namespace);
                    Assert.Equal(project.FullName, form.SelectedConfig.ProjectDirectory);
                    Assert.True(form.SelectedConfig.IsValid);
                }
                // With no files offered and values typed in, OK builds a new config from the text
                // boxes, and ProjectDirectory stays null.
                using (var form = new ProjectSelectionForm(project.Parent, new string[0]))
                {
                    ((TextBox)CreatorHost.Get(form, "textBoxNamespace")).Text = "Acme";
                    ((TextBox)CreatorHost.Get(form, "textBoxConnectionStringName")).Text = "Main";
                    CreatorHost.Call(form, "buttonOK_Click", null, EventArgs.Empty);
                    Assert.Equal("Acme", form.SelectedConfig.Namespace);
                    Assert.Null(form.SelectedConfig.ProjectDirectory);
                }
            }
        }

        [Fact]
        public void SaveProjectConfig_KeepsTheEditsOverAnOlderFile()
        {
            using (var host = new CreatorHost())
            {
                Context.ProjectConfig = new ConfigModel("Acme", "Shop") { ConnectionString = "Data Source=new" };
                string file = Path.Combine(Directory.CreateDirectory(Context.OutputDirectory.FullName).FullName, "Project.sbocc");
                // An older file with Data Source=old already exists, so the assertion below shows
                // SaveProjectConfig overwrites it with the in-memory config instead of keeping the
                // old value.
                File.WriteAllText(file, "{\"Namespace\":\"Acme\",\"ConnectionStringName\":\"Shop\",\"ConnectionString\":\"Data Source=old\"}");
                Context.SaveProjectConfig();
                Assert.Contains("Data Source=new", File.ReadAllText(file));
            }
        }

        [Fact]
        public void Compile_BuildsTheProjectAndSavesTheConfig_ThenReportsABuildError()
        {
            using (var host = new CreatorHost())
            {
                host.Connect("Acme");
                string output = Context.OutputDirectory.FullName;
                var compile = host.Get<ToolStripButton>("btnCompile");
                compile.PerformClick();
                // The first run counts as done when Project.sbocc exists and the button is enabled
                // again, or when a failure dialog appears; the second check lets the test stop
                // early instead of waiting out the limit.
                host.WaitFor(() => File.Exists(Path.Combine(output, "Project.sbocc")) && compile.Enabled || host.Dialogs.Any(d => d.Contains("compilation failed")), 180);
                // The collected dialog texts become the assertion message, so a failed build shows
                // what it reported.
                Assert.False(host.Dialogs.Any(d => d.Contains("compilation failed")), string.Join("\n", host.Dialogs));
                Assert.True(File.Exists(Path.Combine(output, @"bin\Release\Acme.Database.dll")));
                Assert.True(File.Exists(Path.Combine(output, "Schema.sdo")));
                Assert.True(File.Exists(Path.Combine(output, "Project.sbocc")));
                Assert.Contains("Data Source=", File.ReadAllText(Path.Combine(output, "Project.sbocc")));

                // Second run: the folder's .sln names a Team Foundation server, so the read-only
                // files are checked out (made writable) first; a stray source breaks the build.
                File.WriteAllText(Path.Combine(host.Folder.FullName, "out", "Shop.sln"), "Global\r\n\tSccTeamFoundationServer = http://127.0.0.1:8080/tfs/\r\nEndGlobal\r\n");
                // Every generated file name plus the config file is created if absent and made
                // read-only, so the second build cannot write any of them unless they are made
                // writable first.
                foreach (string name in TalvaRel.SQLBusinessObjectCreator.Generators.ProjectFileGenerator.GeneratedCodeFileNames.Concat(new[] { "Project.sbocc" }))
                {
                    if (!File.Exists(Path.Combine(output, name)))
                        File.WriteAllText(Path.Combine(output, name), "");
                    new FileInfo(Path.Combine(output, name)).IsReadOnly = true;
                }
                // Invalid C# placed beside the generated files makes the build fail, and the error
                // dialog must name this file.
                File.WriteAllText(Path.Combine(output, "Broken.cs"), "class Broken { int }");
                // A new config pointing at the host's database file replaces the one left by the
                // first run.
                Context.ProjectConfig = new ConfigModel("Acme", "Shop") { ConnectionString = "Data Source=" + host.DatabaseFile.FullName };
                // Clearing the old dialog texts keeps messages from the first run from satisfying
                // the wait below.
                host.Dialogs.Clear();
                compile.PerformClick();
                Assert.True(host.WaitFor(() => host.Dialogs.Any(d => d.Contains("compilation failed")), 180), string.Join("\n", host.Dialogs));
                Assert.Contains(host.Dialogs, d => d.Contains("Build failed") && d.Contains("Broken.cs"));
                // The config file is writable afterwards even though the build failed.
                Assert.False(new FileInfo(Path.Combine(output, "Project.sbocc")).IsReadOnly);
            }
        }
        [Fact]
        public void CommandLineCompile_RunsAfterTheDialogsAndExits()
        {
            using (var host = new CreatorHost())
            {
                // Setting the static command to Compile makes the form start compiling on its own
                // once shown.
                Program.Arguments.Command = Arguments.Commands.Compile;
                // The Answer callback fills in each modal dialog as it opens: it returns true for
                // the two dialogs it handles and false for any other.
                host.Answer = dialog =>
                {
                    if (dialog is ProjectSelectionForm)
                    {
                        ((TextBox)CreatorHost.Get(dialog, "textBoxNamespace")).Text = "Acme";
                        ((TextBox)CreatorHost.Get(dialog, "textBoxConnectionStringName")).Text = "Shop";
                        // The namespace Acme decides the output folder name, Acme.Database,
                        // checked after the run.
                        CreatorHost.Call(dialog, "buttonOK_Click", null, EventArgs.Empty);
                        return true;
                    }
                    if (dialog is TalvaRel.Windows.Forms.Data.ConnectionForm)
                    {
                        // SetDatabase hands the SQLite file to the connection dialog as picking it
                        // there would, and OK closes it.
                        SetDatabase(dialog, new TalvaRel.Data.Provider.SQLiteDatabase(host.DatabaseFile));
                        dialog.DialogResult = DialogResult.OK;
                        return true;
                    }
                    return false;
                };
                string output = Path.Combine(host.Folder.FullName, "out", "Acme.Database");
                // Compile starts from MainForm_Shown without a click and ends the message loop.
                Application.Run(host.Form);
                // These checks run only after Application.Run returns, which needs the compile to
                // have closed the form.
                Assert.True(File.Exists(Path.Combine(output, @"bin\Release\Acme.Database.dll")), string.Join("\n", host.Dialogs));
                Assert.Contains("\"Namespace\":\"Acme\"", File.ReadAllText(Path.Combine(output, "Project.sbocc")));
            }
        }

        [Fact]
        public void Connect_ReopensASavedSqliteProjectAndAsksForTheConnection()
        {
            using (var host = new CreatorHost())
            {
                var project = Directory.CreateDirectory(Path.Combine(host.Folder.FullName, "out", "Acme.Database"));
                // The saved connection string also carries Pooling and FailIfMissing, yet the test
                // still expects the connection dialog to be shown.
                File.WriteAllText(Path.Combine(project.FullName, "Project.sbocc"), "{\"Namespace\":\"Acme\",\"ConnectionStringName\":\"Shop\",\"ConnectionString\":\"Data Source=" + host.DatabaseFile.FullName + ";Pooling=true;FailIfMissing=true;\"}");
                bool asked = false;
                host.Answer = dialog =>
                {
                    if (dialog is ProjectSelectionForm)
                    {
                        // OK is pressed without typing, so the existing project found in the
                        // output folder is chosen.
                        CreatorHost.Call(dialog, "buttonOK_Click", null, EventArgs.Empty);
                        return true;
                    }
                    if (dialog is TalvaRel.Windows.Forms.Data.ConnectionForm)
                    {
                        asked = true;
                        SetDatabase(dialog, new TalvaRel.Data.Provider.SQLiteDatabase(host.DatabaseFile));
                        dialog.DialogResult = DialogResult.OK;
                        return true;
                    }
                    return false;
                };
                host.Form.Show();
                // Generate becoming enabled marks the end of connecting; the limit here is 20.
                Assert.True(host.WaitFor(() => host.Get<ToolStripButton>("btnGenerate").Enabled, 20), string.Join("\n", host.Dialogs));
                Assert.True(asked);
                var nameSpace = host.Get<ToolStripTextBox>("txtNamespace");
                Assert.Equal("Acme", nameSpace.Text);
                // The namespace box on the toolbar is expected to be 300 wide after reopening.
                Assert.Equal(300, nameSpace.Bounds.Width);
            }
        }

        /// <summary>
        /// Puts the connection into the dialog as choosing it there would.
        /// </summary>
        private static void SetDatabase(Form dialog, TalvaRel.Data.iDatabase database)
        {
            // Non-public flags are needed because the dialog's Database member may not be public.
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            var property = dialog.GetType().GetProperty("Database", flags);
            // A writable property named Database is used first; otherwise the first field whose
            // type can hold a SQLiteDatabase gets the value, and First throws if no such field
            // exists.
            if (property != null && property.CanWrite)
            {
                property.SetValue(dialog, database, null);
                return;
            }
            // The field type is tested with IsAssignableFrom, so a field declared as an interface
            // or base type of SQLiteDatabase also matches.
            dialog.GetType().GetFields(flags).First(f => f.FieldType.IsAssignableFrom(typeof(TalvaRel.Data.Provider.SQLiteDatabase))).SetValue(dialog, database);
        }
    }
}
