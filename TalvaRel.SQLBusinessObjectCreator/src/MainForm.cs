/*
 * Drives the main window of a tool that reads a database schema, generates C# business-object code
 * from it and can build that code into a project. The usual order is Shown, then Connect, then
 * Generate, then Compile. Connect picks a project config and opens a database. Generate loads the
 * schema into the two side-by-side controls. Compile exports the code, writes the project,
 * AssemblyInfo and serialized schema files, and builds them with MSBuild. Toolbar choices are
 * passed to both controls and stored per connection in Program.Preferences, keyed by
 * GetConnectionName. The database field and the shared Context carry state between these steps, so
 * Connect must run before Generate, Compile or Options.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Cryptography;
using Newtonsoft.Json;

using TalvaRel.Data;
using TalvaRel.Data.Database.Schema;
using TalvaRel.SQLBusinessObjectCreator.Data;
using TalvaRel.SQLBusinessObjectCreator.Helpers;
using TalvaRel.SQLBusinessObjectCreator.Generators;
using TalvaRel.SQLBusinessObjectCreator.Controls;
using TalvaRel.Data.Provider;
using TalvaRel.Windows.Forms.Data;
using static TalvaRel.SQLBusinessObjectCreator.Controls.DatabaseObjectControl;

namespace TalvaRel.SQLBusinessObjectCreator
{
    public partial class MainForm : Form
    {
        #region Private Members
        /// <summary>
        /// Upper limits in pixels for the window size; the constructor lowers them further to the
        /// primary screen's working area.
        /// </summary>
        private const Int32 MINIFORM_SIZE_WIDTH = 1920;
        private const Int32 MINIFORM_SIZE_HEIGHT = 1080;

        /// <summary>
        /// Preferences entry for the current connection, with Provider set to the open iDatabase;
        /// it stays null until ConnectToDatabase runs, and Generate, Compile and Options all read
        /// it.
        /// </summary>
        private Database database;
        #endregion

        #region Constructors
        /// <summary>
        /// Create an instance of the <see cref="MainForm"/> form.
        /// </summary>
        public MainForm()
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            this.InitializeComponent();

            // Mono sizes an auto-sized ToolStripTextBox to its text (no width when empty); a
            // minimum width keeps the designer's 300 px there.
            if (Type.GetType("Mono.Runtime") != null)
            {
                this.txtNamespace.Control.MinimumSize = new Size(300, 0);
            }
            
            // Adds the product version to the designer's title; ConnectToDatabase later replaces
            // the whole title and puts the connection name first.
            this.Text = this.Text + " v." + Application.ProductVersion;
            var applicationWorkingArea = Screen.PrimaryScreen.WorkingArea;

            // Use your dev machine's resolution for the minimum size
            var minimumSize = new Size(
                Math.Min(
                    MINIFORM_SIZE_WIDTH,
                    Screen.PrimaryScreen.WorkingArea.Width
                ),
                Math.Min(
                    MINIFORM_SIZE_HEIGHT,
                    Screen.PrimaryScreen.WorkingArea.Height
                )
            );

            // The form cannot be made smaller than its size just after InitializeComponent, which
            // is the designer's 1385 x 713 client area plus the window frame.
            this.MinimumSize = this.Size;

            var maximumSize = minimumSize;

            // If the client's screen resolution is smaller than the minimum size, just use the client's
            // screen resolution as the preferred size
            this.MaximumSize = maximumSize;

            // If the application's resolution is larger than the maximum size, resize it to the maximum size
            // Otherwise, just maximize it
            if (
                applicationWorkingArea.Width <= maximumSize.Width &&
                applicationWorkingArea.Height <= maximumSize.Height
            )
            {
                // Example: with a 1920 x 1040 working area the cap is min(1920, 1920) x min(1080,
                // 1040) = 1920 x 1040, both checks pass, and the window opens maximized.
                this.CenterToScreen();
                this.WindowState = FormWindowState.Maximized;
            }
            else
            {
                // Example: with a 2560 x 1400 working area the cap is 1920 x 1080, the width check
                // fails, and the window is set to 1920 x 1080 and centred instead of maximized.
                this.Size = this.MaximumSize;
                this.CenterToScreen();
            }

            // Handles pending window messages so the resized and repositioned form is laid out
            // before the constructor returns.
            Application.DoEvents();
        }
        #endregion

        /// <summary>
        /// Gets a display name for this database based on the present connection details
        /// </summary>
        private String GetConnectionName( iDatabase database, Int32 maxLength )
        {
            // Starts empty, so a connection with neither a data source nor a database name
            // produces an empty display name.
            String name = string.Empty;

            if ( !String.IsNullOrEmpty( database.Connection.DataSource ) )
            {
                name = database.Connection.DataSource;
            }

            if ( !String.IsNullOrEmpty( database.Connection.Database ) )
            {
                // Example: DataSource "SRV01" with Database "Sales" gives "SRV01\[Sales]"; with no
                // data source the result is "\[Sales]".
                name = String.Format( @"{0}\[{1}]", name, database.Connection.Database );
            }

            // A name that exists on disk, such as a file-based data source, goes to the
            // path-shortening helper instead of being cut in the middle.
            if ( Directory.Exists( name ) || File.Exists( name ) )
            {
                name = IO.Path.GetShortenedPath( name, maxLength );
            }
            else
            {
                if ( name.Length > maxLength )
                {
                    // Keeps the start and end of the name around "~~". With maxLength 20 and a
                    // 30-character name it keeps characters 0–8 and 21–29, giving 9 + 2 + 9 = 20
                    // characters. An odd maxLength such as 255 gives 126 + 2 + 126 = 254.
                    name = name.Substring( 0, maxLength / 2 - 1 ) + "~~" + name.Substring( name.Length - maxLength / 2 + 1, maxLength / 2 - 1 );
                }
            }

            return name;
        }
        /// <summary>
        /// Get the preferences for the specified database.
        /// </summary>
        private Database GetDatabasePreferences( iDatabase iDatabase )
        {
            if ( iDatabase == null )
                return null;

            Database database = null;
            // This display name is the key for the per-connection preferences, so reconnecting to
            // the same data source and database finds the same saved entry.
            String name = this.GetConnectionName( iDatabase, 255 );

            if ( Program.Preferences.Databases.Contains( name ) )
            {
                database = Program.Preferences.Databases[name];
            }
            else
            {
                // A connection seen for the first time takes its settings from the current toolbar
                // check boxes. It is added to the preferences so later lookups find it.
                database = new Database( name )
                {
                    GenTables = this.chkGenTables.Checked,
                    GenViews = this.chkGenViews.Checked,
                    GenFunctions = this.chkGenFunctions.Checked,
                    GenProcedures = this.chkGenProcedures.Checked,
                    GenScripts = this.chkGenScripts.Checked,
                    NameSpace = String.Empty
                };

                Program.Preferences.Databases.Add( database );
            }

            // Provider is set on both new and saved entries, so the entry always refers to the
            // iDatabase that was just opened.
            database.Provider = iDatabase;
            // When a project config is loaded, its namespace and connection string name override
            // the saved ones; without a config the saved values stay.
            database.NameSpace = Context.ProjectConfig?.Namespace ?? database.NameSpace;
            database.ConnectionStringName = Context.ProjectConfig?.ConnectionStringName ?? database.ConnectionStringName;

            return database;
        }

        #region Form and control event handlers
        private void MainForm_Shown( Object sender, EventArgs e )
        {
            try
            {
                // Setting Checked raises each CheckedChanged handler, which turns that object type
                // on in both controls before any connection exists; Scripts is left unchanged.
                this.chkGenTables.Checked = true;
                this.chkGenViews.Checked = true;
                this.chkGenFunctions.Checked = true;
                this.chkGenProcedures.Checked = true;
                Application.DoEvents();

                // Context must be initialised before the programmatic Connect click, which reads
                // IsDefaultOutputPath, ProjectConfig and ProjectFiles from it.
                Context.Initialize();
                this.btnConnect.PerformClick();

                if ( Program.Arguments.Command == Arguments.Commands.Compile )
                {
                    // When started with the Compile command, the form runs the whole
                    // generate-and-build sequence without any user clicks.
                    this.btnCompile.PerformClick();
                }
            }
            catch ( Exception exception )
            {
                // Any failure in the start-up sequence is shown as a warning, and the form stays
                // open for manual use.
                MessageBox.Show( this, exception.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning );
            }
        }

        /// <summary>
        /// Chooses a project config when output does not go to the default path. It then connects
        /// either with the config's saved SQL Server connection string or through ConnectionForm.
        /// </summary>
        private void btnConnect_Click( Object sender, EventArgs e )
        {
            // If we do not use the default output path and a project config has not been set, select the project config first
            if ( !Context.IsDefaultOutputPath )
            {
                // The dialog offers the project files Context found for the output directory; the
                // one the user picks becomes the active project config.
                using ( var form = new ProjectSelectionForm( Context.OutputDirectory, Context.ProjectFiles.ToArray() ) )
                {
                    if ( form.ShowDialog( this ) == DialogResult.OK )
                    {
                        Context.ProjectConfig = form.SelectedConfig;
                    }
                    else
                    {
                        // Cancelling drops any config that was already loaded, so the fallback
                        // load below starts from nothing.
                        Context.UnloadProjectConfig();
                    }
                }
                if ( Context.ProjectConfig == null )
                {
                    // When nothing was chosen, Context loads a config on its own.
                    Context.LoadProjectConfig();
                }

                // Re-initialises Context so it matches the config now in effect.
                Context.Initialize();
            }

            // If we do not have a connection string specified, or we do not want to use the one from the project config, we do not yet have a database object.
            // when connecting we will need to get one and perform the connection. 
            // A saved string of another provider (SQLite) is asked for again.
            if (String.IsNullOrEmpty(Context.ProjectConfig?.ConnectionString) || !IsSqlConnectionString(Context.ProjectConfig.ConnectionString))
            {
                // A cancelled dialog leaves the form unchanged, with no new connection and the
                // previous preferences still bound.
                using (System.Windows.Forms.Form dialog = new ConnectionForm())
                {
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        // The connection string is stored on the config only after connecting. It
                        // is written to disk only when SaveProjectConfig runs at the end of a
                        // successful compile.
                        this.ConnectToDatabase((dialog as ConnectionForm).Database);
                        // Save the connection string, so that we can use it when compiling the project
                        if (Context.ProjectConfig != null)
                        {
                            Context.ProjectConfig.ConnectionString = (dialog as ConnectionForm).Database.Connection.ConnectionString;
                        }
                    }
                }
            }
            // If we have a connection string, we just connect to the database. 
            else
            {
                // Connects without any dialog, which lets a command-line compile run unattended.
                this.ConnectToDatabase(new SqlDatabase(Context.ProjectConfig.ConnectionString));
            }
        }

        /// <summary>
        /// A saved connection string is reopened through SqlDatabase, so only one that SQL Server's
        /// keywords accept is used as it is; the keywords of other providers are refused.
        /// </summary>
        private static bool IsSqlConnectionString(string connectionString)
        {
            // The builder's constructor parses the string and throws ArgumentException on a
            // keyword SqlClient does not accept. That is the only outcome treated as "not SQL
            // Server"; any other exception goes to the caller. The caller only passes non-empty
            // strings.
            try
            {
                new System.Data.SqlClient.SqlConnectionStringBuilder(connectionString);
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Clears both controls, binds the form to the preferences for the new connection and
        /// restores its toolbar settings. The schema is not read here, so the object panel stays
        /// disabled until Generate runs.
        /// </summary>
        private void ConnectToDatabase(iDatabase database)
        {
            Application.DoEvents();
            this.gbDatabase.Enabled = false;
            this.databaseObjectControl1.InitializeControl(null);
            this.businessObjectControl1.InitializeControl(null);

            this.database = this.GetDatabasePreferences(database);
            this.Text = this.database.Name + " - " + Application.ProductName + " v." + Application.ProductVersion;

            // Each Checked assignment raises its CheckedChanged handler, so the saved choices
            // reach both controls; Scripts has no handler and its value is only stored.
            this.chkGenTables.Checked = this.database.GenTables;
            this.chkGenViews.Checked = this.database.GenViews;
            this.chkGenFunctions.Checked = this.database.GenFunctions;
            this.chkGenProcedures.Checked = this.database.GenProcedures;
            this.chkGenScripts.Checked = this.database.GenScripts;
            this.txtNamespace.Text = this.database.NameSpace;

            // Functions, procedures and scripts are supported only for a SqlDatabase provider. For
            // any other provider they are unchecked here, which also turns them off in both
            // controls, and then hidden.
            if (!(this.database.Provider is SqlDatabase))
            {
                this.chkGenFunctions.Checked = false;
                this.chkGenProcedures.Checked = false;
                this.chkGenScripts.Checked = false;
            }

            // Visibility must be set before btnGenerate.Enabled below, because
            // btnGenerate_EnabledChanged reads Visible to decide whether to enable these three
            // items.
            this.chkGenFunctions.Visible = (this.database.Provider is SqlDatabase);
            this.chkGenProcedures.Visible = (this.database.Provider is SqlDatabase);
            this.chkGenScripts.Visible = (this.database.Provider is SqlDatabase);

            // The business control gets the preferences now; the database control gets them only
            // after Generate has populated the schema.
            this.businessObjectControl1.InitializeControl(this.database);

            // A change of this value raises btnGenerate_EnabledChanged, which enables or disables
            // the rest of the toolbar with it; an empty connection name keeps it all disabled.
            this.btnGenerate.Enabled = (this.database != null) && (!String.IsNullOrEmpty(this.database.Name));
            this.btnGenerate.Select();
        }

        /// <summary>
        /// Each of these four handlers passes one object type's check state to both the schema tree
        /// and the code view, so the two stay in step.
        /// </summary>
        private void chkGenTables_CheckedChanged( Object sender, EventArgs e )
        {
            this.databaseObjectControl1.EnableTables = this.chkGenTables.Checked;
            this.businessObjectControl1.EnableTables = this.chkGenTables.Checked;
        }

        private void chkGenViews_CheckedChanged( Object sender, EventArgs e )
        {
            this.databaseObjectControl1.EnableViews = this.chkGenViews.Checked;
            this.businessObjectControl1.EnableViews = this.chkGenViews.Checked;
        }

        private void chkGenFunctions_CheckedChanged(Object sender, EventArgs e)
        {
            this.databaseObjectControl1.EnableFunctions = this.chkGenFunctions.Checked;
            this.businessObjectControl1.EnableFunctions = this.chkGenFunctions.Checked;
        }

        private void chkGenProcedures_CheckedChanged(Object sender, EventArgs e)
        {
            this.databaseObjectControl1.EnableProcedures = this.chkGenProcedures.Checked;
            this.businessObjectControl1.EnableProcedures = this.chkGenProcedures.Checked;
        }

        private void txtNamespace_TextChanged( Object sender, EventArgs e )
        {
            // Sends the namespace to the code view and to Context on every text change. If Context
            // throws on a value, the error is shown and the application exits.
            this.businessObjectControl1.DefaultNameSpace = this.txtNamespace.Text;
            try
            {
                Context.DefaultNameSpace = this.txtNamespace.Text;
            }
            catch ( Exception ex )
            {
                MessageBox.Show( this, ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error );
                Application.Exit();
            }
        }

        private void btnOptions_Click( Object sender, EventArgs e )
        {
            try
            {
                // The options dialog is given the current preferences object, which is still null
                // before the first connection.
                using ( var optionsForm = new OptionsForm( this.database ) )
                {
                    ((Form)optionsForm).ShowDialog( this );
                }
            }
            catch ( Exception ex )
            {
                MessageBox.Show( this, ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand );
            }
        }
        
        private void btnGenerate_EnabledChanged( Object sender, EventArgs e )
        {
            // Copies the Generate button's enabled state to the rest of the toolbar. The three
            // SQL-only check boxes stay disabled while hidden, so a non-SQL connection cannot turn
            // them on.
            Boolean enabled = this.btnGenerate.Enabled;

            this.lblGenObjects.Enabled = enabled;
            this.chkGenTables.Enabled = enabled;
            this.chkGenViews.Enabled = enabled;
            this.chkGenFunctions.Enabled = this.chkGenFunctions.Visible && enabled;
            this.chkGenProcedures.Enabled = this.chkGenProcedures.Visible && enabled;
            this.chkGenScripts.Enabled = this.chkGenScripts.Visible && enabled;
            this.lblNamespace.Enabled = enabled;
            this.txtNamespace.Enabled = enabled;

            // Compile and Options follow Generate, so neither can be used before a connection with
            // a name exists.
            this.btnCompile.Enabled = enabled;
            this.btnOptions.Enabled = enabled;
        }
        private void btnGenerate_Click( Object sender, EventArgs e )
        {
            // Generate and the object panel are disabled while the schema is read, and DoEvents
            // repaints them at once. The finally block turns Connect and Generate back on.
            this.btnGenerate.Enabled = false;
            this.gbDatabase.Enabled = false;
            Application.DoEvents();

            try
            {
                if ( this.database != null && !String.IsNullOrEmpty( this.database.Name ) )
                {
                    try
                    {
                        // All four object kinds plus schemas are always read, whatever is checked;
                        // the check boxes only decide what the controls show and generate.
                        SchemaObjectTypes objectTypes = SchemaObjectTypes.Tables;

                        objectTypes |= SchemaObjectTypes.Views;
                        objectTypes |= SchemaObjectTypes.Functions;
                        objectTypes |= SchemaObjectTypes.Procedures;
                        objectTypes |= SchemaObjectTypes.Schemas;

                        // The toolbar state is copied into the preferences before the schema is
                        // read, so the saved entry matches what is generated.
                        this.database.GenTables = this.chkGenTables.Checked;
                        this.database.GenViews = this.chkGenViews.Checked;
                        this.database.GenFunctions = this.chkGenFunctions.Checked;
                        this.database.GenProcedures = this.chkGenProcedures.Checked;
                        this.database.GenScripts = this.chkGenScripts.Checked;
                        this.database.NameSpace = this.txtNamespace.Text;
                        // PopulateSchema must finish before either control is initialised, because
                        // both build their views from the populated schema.
                        this.database.PopulateSchema( objectTypes );

                        this.databaseObjectControl1.InitializeControl( this.database );
                        Application.DoEvents();

                        this.businessObjectControl1.InitializeControl( this.database );
                        Application.DoEvents();

                        // The object panel is enabled only if populating and initialising succeed.
                        // After an error it stays disabled, while Generate is turned back on for
                        // another try.
                        this.gbDatabase.Enabled = (this.database != null);
                    }
                    catch ( Exception ex )
                    {
                        MessageBox.Show( this, ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand );
                    }
                }
            }
            catch ( Exception ex )
            {
                MessageBox.Show( this, ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand );
            }
            finally
            {
                this.btnConnect.Enabled = true;
                this.btnGenerate.Enabled = true;
            }
        }

        /// <summary>
        /// Runs the full build for the current connection: generate, optional TFS check-out,
        /// export, project generation and an MSBuild Release build. In command mode it then decides
        /// whether to continue with the next database project.
        /// </summary>
        private async void btnCompile_Click(Object sender, EventArgs e)
        {
            // PerformClick runs btnGenerate_Click synchronously, so the schema is populated before
            // compiling starts. A failed Generate shows only its own message, and compilation
            // still goes ahead.
            this.btnGenerate.PerformClick();
            ProjectFileGenerator projectFileGenerator = null;

            try
            {
                this.btnGenerate.Enabled = false;

                // We have been launched from the command line, deal with it
                // If our output path has a solution file, configure TFS to process the files
                if (!String.IsNullOrEmpty(Program.Arguments.OutputPath))
                {
                    // Only the first *.sln in the output path is checked. With none,
                    // FirstOrDefault returns null and File.Exists(null) is false, so TFS stays
                    // off.
                    String solutionFile = Directory.GetFiles(Program.Arguments.OutputPath, "*.sln").FirstOrDefault();

                    if (File.Exists(solutionFile))
                    {
                        using (StreamReader fileStream = new StreamReader(solutionFile))
                        {
                            var content = fileStream.ReadToEnd();

                            // The lookbehind and lookahead capture only the text after
                            // "SccTeamFoundationServer = " up to the next CRLF, so a line ending
                            // in a bare LF does not match.
                            var urlPattern = new System.Text.RegularExpressions.Regex(@"(?<=SccTeamFoundationServer = )(.*)(?=\r\n)");
                            var urlMatch = urlPattern.Match(content);

                            if (urlMatch.Success)
                            {
                                // Setting Context.TfsUri is what turns on the check-out step
                                // below; a value the Uri constructor rejects throws into the outer
                                // catch.
                                Context.TfsUri = new Uri(urlMatch.Value);
                            }
                        }
                    }
                }

                // Check out the project directory's contents
                var projectDirectory = (!String.IsNullOrEmpty(Context.ProjectConfig?.ProjectDirectory)) ? new DirectoryInfo(Context.ProjectConfig.ProjectDirectory) : Context.OutputDirectory;
                // The same generator first reports whether earlier generated files exist and later
                // writes the new project file. That is why it is created before check-out and
                // disposed in finally.
                projectFileGenerator = new ProjectFileGenerator(this.database, projectDirectory);

                // Check-out applies only to files from an earlier run; if any generated file is
                // missing, as on a first run, TFS is skipped entirely.
                if (projectFileGenerator.IsAllGeneratedFilesPresent)
                {
                    TeamFoundation tfs = (Context.TfsUri != null) ? new TeamFoundation(Context.TfsUri, projectDirectory.FullName) : null;

                    if (tfs != null)
                    {
                        // The connection is awaited before any check-out, because the
                        // CheckOutFiles calls that follow are made synchronously.
                        await tfs.ConnectAsync();
                    }
                    if (tfs != null)
                    {
                        // Check out the project configuration file
                        tfs.CheckOutFiles(projectDirectory, "Project.sbocc", SearchOption.TopDirectoryOnly); 
                        
                        // Check out our project files
                        foreach (String projectFileName in projectFileGenerator.ProjectFileNames)
                        {
                            // Each project file name is matched only in the top level of the
                            // project directory.
                            tfs.CheckOutFiles(projectDirectory, projectFileName, SearchOption.TopDirectoryOnly);
                        }
                        // Check out our BindingObjects
                        var bindingDirectory = new DirectoryInfo(Path.Combine(projectDirectory.FullName, @"Bindings"));
                        if (bindingDirectory.Exists)
                        {
                            tfs.CheckOutFiles(bindingDirectory, "BindingObjects.cs", SearchOption.TopDirectoryOnly);
                        }

                        // Check out our AssemblyInfo
                        var propertiesDirectory = new DirectoryInfo(Path.Combine(projectDirectory.FullName, @"Properties"));
                        if (propertiesDirectory.Exists)
                        {
                            tfs.CheckOutFiles(propertiesDirectory, "AssemblyInfo.cs", SearchOption.TopDirectoryOnly);
                        }
                        
                        // Check out our Binaries 
                        var binaryDirector = new DirectoryInfo(Path.Combine(projectDirectory.FullName, @"bin\Release"));
                        if (binaryDirector.Exists)
                        {
                            // Build outputs are matched by namespace prefix: for example,
                            // namespace "My.Data" matches "My.Data.Database.*" in bin\Release and
                            // all its subfolders.
                            tfs.CheckOutFiles(binaryDirector, $"{this.database.NameSpace}.Database.*", SearchOption.AllDirectories);
                        }
                        tfs.Dispose();
                        tfs = null;
                    }
                }

                // Exports the code for every object after check-out, so the files being
                // overwritten are already checked out.
                this.businessObjectControl1.ExportAllObjects();

                this.btnGenerate.Enabled = false;


                // Generate our project file
                projectFileGenerator.GenerateFile();

                // AssemblyInfo is given the project file's location and Guid, so it must come
                // after the project file is generated.
                using (var assemblyInfo = new AssemblyInfoClassGenerator(this.database, projectFileGenerator.FileInfo, projectFileGenerator.Guid))
                {
                    assemblyInfo.GenerateFile();
                }
                using (var generator = new SerializedSchemaGenerator(this.database))
                {
                    generator.GenerateFile();
                }

                // An exception from the build goes to the catch below before SaveProjectConfig
                // runs, so the config is not saved in that case.
                using (MSBuild msBuild = new MSBuild())
                {
                    await msBuild.BuildAsync(projectFileGenerator.FileInfo.FullName, "Release");
                }


                // Saving here writes the connection string stored during Connect, which lets later
                // unattended compiles connect without a dialog.
                Context.SaveProjectConfig();

                // The prompt is shown only when no output path came from the command line, so
                // unattended runs are never blocked by it.
                if (String.IsNullOrWhiteSpace(Program.Arguments.OutputPath) && MessageBox.Show(this, "The database project was successfully compiled, do you wish to open this location now?", "Compilation Completed.", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                {
                    // Explorer's /select switch opens the containing folder with the generated
                    // project file highlighted.
                    Process.Start("explorer.exe", $"{@"/select,"}\"{projectFileGenerator.FileInfo.FullName}\"");
                }

                // Unloading the config lets the next Connect choose a project again.
                Context.UnloadProjectConfig();

                // If we were started with a command, decide whether to stop or continue with the next database project
                if (Program.Arguments.Command != Arguments.Commands.Unknown)
                {
                    // If we ran this from the command line to compile a single database project, we are done
                    if(Program.Arguments.Command == Arguments.Commands.Compile && Context.DatabaseProjects.Count() <= 1 )
                    {
                        // A Compile run with at most one database project ends here; the return
                        // skips the prompt that follows.
                        Application.Exit();
                        return;
                    }

                    // We want to ask if they want to continue 
                    DialogResult = MessageBox.Show(this, "Multiple database projects were detected. \nWould you like to run another object creation?", "Multiple Databases detected", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                    if (DialogResult == DialogResult.Yes)
                    {
                        // If they do, we then run the next database
                        this.btnConnect.PerformClick();


                        // The next compile starts only if the newly chosen config exists and is
                        // valid; otherwise the form waits for the user.
                        if (Context.ProjectConfig != null && Context.ProjectConfig.IsValid)
                            this.btnCompile.PerformClick();
                    }
                    else
                    {
                        Application.Exit();
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure from check-out through build is shown as a warning, and the project
                // generator is still disposed in finally.
                MessageBox.Show(this, $"Data Objects compilation failed. {exception.Message}", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                if (projectFileGenerator != null)
                {
                    projectFileGenerator.Dispose();
                    projectFileGenerator = null;
                }

                // Allow the generated object to be changed
                this.btnGenerate.Enabled = true;
            }
        }

        private void databaseObjectControl1_ObjectTypeSelectionChanged( Object sender, ObjectTypeSelectionChangedEventArgs e )
        {
            // Tables and Views switch the code view to the matching page, Functions and Procedures
            // build their objects at once, and any other type is ignored.
            switch ( e.ObjectType )
            {
                case DatabaseObjectControl.ObjectTypes.Tables:
                    this.businessObjectControl1.SelectTableCodePage();
                    break;
                case DatabaseObjectControl.ObjectTypes.Views:
                    this.businessObjectControl1.SelectViewCodePage();
                    break;
                case ObjectTypes.Functions:
                    this.businessObjectControl1.CreateFunctionObjects();
                    break;
                case ObjectTypes.Procedures:
                    this.businessObjectControl1.CreateProcedureObjects();
                    break;
            }
        }

        private void databaseObjectControl1_TableChanged( Object sender, TableChangedEventArgs e )
        {
            // A table with a name gets its business objects built. One whose name is null or empty
            // sends the code view back to the tables page.
            if ( !String.IsNullOrEmpty(e.Table.Name) )
            {
                if ( e.Table.Name != String.Empty )
                {
                    this.businessObjectControl1.CreateBusinessTableObjects( e.Table );
                }
            }
            else
            {
                this.businessObjectControl1.SelectTableCodePage();
            }
        }

        private void databaseObjectControl1_ViewChanged( Object sender, ViewChangedEventArgs e )
        {
            // Same rule as for tables: a named view builds its objects, and a null or empty name
            // returns to the views page.
            if ( !String.IsNullOrEmpty(e.View.Name) )
            {
                if ( e.View.Name != String.Empty )
                {
                    this.businessObjectControl1.CreateBusinessViewObjects( e.View );
                }
            }
            else
            {
                this.businessObjectControl1.SelectViewCodePage();
            }
        }

        private void businessObjectControl1_ExportObjects( Object sender, BusinessObjectControl.ExportObjectsClickedEventArgs e )
        {
            try
            {
                // Writes every object's code to the output directory, then offers to open that
                // directory.
                this.businessObjectControl1.ExportAllObjects();

                if ( MessageBox.Show( this, "All Database objects were successfully exported, do you wish to open this location now?", "Export Completed.", MessageBoxButtons.YesNo, MessageBoxIcon.Information ) == DialogResult.Yes )
                {
                    Process process = new Process();
                    process.StartInfo.FileName = Context.OutputDirectory.FullName;
                    process.StartInfo.Arguments = "";
                    // The folder path is started as a process, so the shell opens it in its
                    // default viewer.
                    process.Start();
                }
            }
            catch ( Exception exception )
            {
                MessageBox.Show( this, $"Data Objects Export failed. {exception.Message}", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning );
            }
        }
        
        /// <summary>
        /// Opens a web address through the shell; the empty catch ignores any failure to start it.
        /// </summary>
        private void TalvaRelLogo_Click( Object sender, EventArgs e )
        {
            try
            {
                Process process = new Process();
                process.StartInfo.FileName = "http://www.vendor.example";
                process.StartInfo.Arguments = "";
                process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                process.Start();
            }
            catch { }
        }

        private void btnAbout_Click(Object sender, EventArgs e)
        {
            // Shows the about box modally; the using block disposes it when it closes.
            using (AboutBox frm = new AboutBox())
            {
                frm.ShowDialog();
            }
        }
        #endregion
    }
}
