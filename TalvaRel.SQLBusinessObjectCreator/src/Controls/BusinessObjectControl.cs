/*
 * Turns a loaded Database into C# source and writes it out. InitializeControl stores the database
 * and calls Reset, which builds a CodeWriter for the provider and a ClassGenerators set from it.
 * The Create methods then fill panes from those generators, from embedded templates for bindings
 * and interfaces, and from table and view code writers given one Table at a time. The Export
 * methods call the matching Create method and write either a generator's own output or the text
 * now in a pane under Context.OutputDirectory, so the panes carry code from generating to writing.
 * State shared across calls is the database, the writer and generators from the last Reset, the
 * namespace label, the selected table and view, and an enablePaging flag that can go from true to
 * false but never back.
 */
using TalvaRel.SQLBusinessObjectCreator.Data;
using TalvaRel.SQLBusinessObjectCreator.Generators;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace TalvaRel.SQLBusinessObjectCreator.Controls
{
    /// <summary>
    /// Shows generated C# data-access code in tabbed panes, copies it to the clipboard, and writes
    /// it under Context.OutputDirectory. Call InitializeControl again whenever the database
    /// changes.
    /// </summary>
    public class BusinessObjectControl : UserControl
    {
        /// <summary>
        /// The four include flags are overwritten by every Reset from the provider type and then
        /// passed to the CodeWriter constructor. Only includeTableSchemaName is also read in this
        /// class, where it decides whether table and view file names carry a schema prefix.
        /// </summary>
        private bool includeTableSchemaName = true;
        private bool includeTableNameOnColumn = true;
        private bool includeFunctionSchemaName = true;
        private bool includeProcedureSchemaName = true;
        /// <summary>
        /// Stays null until InitializeControl is called. ExportAllObjects, the export methods and
        /// CreateBusinessTableObjects dereference it without a null check, so they need a database
        /// loaded first.
        /// </summary>
        private Database database;
        /// <summary>
        /// Owned by this control: Reset disposes the previous writer and builds a new one. Table
        /// and view writers receive it, and the templates read its AccessModifier.
        /// </summary>
        private CodeWriter codeWriter;
        /// <summary>
        /// Built by Reset from the current database and codeWriter. The copy buttons,
        /// CreateConnectionClassObjects and the function and procedure methods read it directly.
        /// </summary>
        private ClassGenerators classGenerators;
        /// <summary>
        /// Reset does not set this back to true. Once a database with GenScripts off has been
        /// generated, later databases loaded into the same control also get the non-paging
        /// templates.
        /// </summary>
        private bool enablePaging = true;

        /// <summary>
        /// InitializeComponent must run before Reset, because Reset writes to the panes and labels
        /// it creates. At this point database is null, so Reset builds the writer with SqlClient
        /// settings and the Internal access modifier.
        /// </summary>
        public BusinessObjectControl()
        {
            InitializeComponent();
            Reset();
        }

        /// <summary>
        /// Browsable(false) keeps these runtime-only properties out of the designer's property
        /// grid.
        /// </summary>
        [Browsable(false)]
        public string ConnectionName
        {
            get
            {
                // This returns "" rather than null when no database or name is loaded.
                if (this.database == null || string.IsNullOrEmpty(this.database.Name))
                {
                    return "";
                }
                return this.database.Name;
            }
        }

        [Browsable(false)]
        public string DefaultNameSpace
        {
            get
            {
                // The namespace is held only in lblNameSpace. Reset overwrites it from the
                // database, and generators read it back through this property.
                if (this.lblNameSpace == null ||
                    string.IsNullOrEmpty(this.lblNameSpace.Text))
                {
                    return "";
                }
                return this.lblNameSpace.Text;
            }
            // ExportAllObjects and InitializeControl both call Reset, which replaces the label
            // text with database.NameSpace. A namespace set here therefore reaches generated code
            // only through Create calls made before the next Reset.
            set
            {
                if (this.lblNameSpace != null)
                {
                    this.lblNameSpace.Text = value;
                }
            }
        }

        [Browsable(false)]
        public bool EnableTables
        {
            get
            {
                // The enabled state is not stored anywhere else. It is simply whether the page is
                // currently in the top-level tab collection.
                return tcSqlBusinessObjectCollection.TabPages.Contains(tpTable);
            }
            set
            {
                // The insert index is clamped to the page count so pages keep the order Base
                // Classes, Bindings, Table, View, Functions, Procedures. For example, with only
                // one page present Table goes to index 1. An index above the count would throw.
                if(value == true && !tcSqlBusinessObjectCollection.TabPages.Contains(tpTable)) tcSqlBusinessObjectCollection.TabPages.Insert(Math.Min(2, tcSqlBusinessObjectCollection.TabPages.Count), tpTable);
                else if (value == false) tcSqlBusinessObjectCollection.TabPages.Remove(tpTable);
            }
        }

        [Browsable(false)]
        public bool EnableViews
        {
            get
            {
                return tcSqlBusinessObjectCollection.TabPages.Contains(tpView);
            }
            // Example: with only Base Classes and Bindings present, the count is 2, Min(3, 2) is
            // 2, and View is inserted right after Bindings.
            set
            {
                // The index is clamped as in EnableTables. The 3 places View right after Table
                // when all earlier pages are present.
                if (value == true && !tcSqlBusinessObjectCollection.TabPages.Contains(tpView)) tcSqlBusinessObjectCollection.TabPages.Insert(Math.Min(3, tcSqlBusinessObjectCollection.TabPages.Count), tpView);
                else if (value == false) tcSqlBusinessObjectCollection.TabPages.Remove(tpView);
            }
        }

        [Browsable(false)]
        public bool EnableFunctions
        {
            get
            {
                return tcSqlBusinessObjectCollection.TabPages.Contains(tpFunctions);
            }
            // Example: with every page but Functions present, the count is 5, Min(4, 5) is 4, and
            // Functions goes between View and Procedures.
            set
            {
                // The index is clamped to the page count, and the 4 follows Base Classes,
                // Bindings, Table and View.
                if (value == true && !tcSqlBusinessObjectCollection.TabPages.Contains(tpFunctions)) tcSqlBusinessObjectCollection.TabPages.Insert(Math.Min(4, tcSqlBusinessObjectCollection.TabPages.Count), tpFunctions);
                else if (value == false) tcSqlBusinessObjectCollection.TabPages.Remove(tpFunctions);
            }
        }

        [Browsable(false)]
        public bool EnableProcedures
        {
            get
            {
                return tcSqlBusinessObjectCollection.TabPages.Contains(tpProcedures);
            }
            // Example: with only Base Classes present, Min(5, 1) is 1, so Procedures becomes the
            // second page.
            set
            {
                // The index is clamped to the page count, and the 5 places Procedures last when
                // all other pages are present.
                if (value == true && !tcSqlBusinessObjectCollection.TabPages.Contains(tpProcedures)) tcSqlBusinessObjectCollection.TabPages.Insert(Math.Min(5, tcSqlBusinessObjectCollection.TabPages.Count), tpProcedures);
                else if (value == false) tcSqlBusinessObjectCollection.TabPages.Remove(tpProcedures);
            }
        }

        /// <summary>
        /// The template's Code builder is edited in place, so the later ToString call on the
        /// template returns the rewritten text.
        /// </summary>
        [Obsolete]
        private void ConvertCode(CodeTemplate codeTemplate)
        {
            ConvertCode(codeTemplate.Code);
        }

        [Obsolete]
        private void ConvertCode(StringBuilder code)
        {
            // Only code for a provider other than SqlDatabase is rewritten. With no database
            // loaded, the generated SqlClient code is left as it is.
            if (this.database != null &&
                !(this.database.Provider is TalvaRel.Data.Provider.SqlDatabase))
            {
                // Example: "using System.Data.SqlClient;" becomes "using System.Data.OleDb;" here,
                // and the later catch-all finds no "Sql" left in it.
                code.Replace("SqlClient", "OleDb");
                code.Replace("SqlConnection", "OleDbConnection");
                code.Replace("SqlCommand", "OleDbCommand");
                code.Replace("SqlParameter", "OleDbParameter");
                code.Replace("SqlDataReader", "OleDbDataReader");
                code.Replace("SqlDataAdapter", "OleDbDataAdapter");

                // StringBuilder.Replace is case-sensitive, so the "Sql" rule below does not catch
                // this camel-cased name and it needs its own line.
                code.Replace("sqlConnection", "oleDbConnection");
                // This must stay last. The specific replacements above turn "SqlClient" into
                // "OleDb", but this catch-all alone would give "OleDbClient". It then rewrites
                // every remaining "Sql" substring anywhere in the text, including identifiers and
                // string literals.
                code.Replace("Sql", "OleDb");
            }
        }

        [Obsolete]
        private void ExportCode(FileInfo csFile, CodeText txtCode)
        {
            // Null marks the writer as already closed, so the catch block cleans up only a writer
            // that the try block did not finish with.
            StreamWriter streamWriter = null;
            try
            {
                streamWriter = new StreamWriter(csFile.FullName);
                string[] strArray = txtCode.TextBox.Lines;
                // Writing from Lines means line endings come out as Environment.NewLine and the
                // file ends with a line break. StreamWriter's default encoding is UTF-8 without a
                // byte-order mark.
                for (int index = 0; index < strArray.Length; ++index)
                {
                    string str = strArray[index];
                    streamWriter.WriteLine(str);
                }
                streamWriter.Flush();
                streamWriter.Close();
                streamWriter.Dispose();
                streamWriter = null;
            }
            catch
            {
                if (streamWriter != null)
                {
                    streamWriter.Flush();
                    streamWriter.Close();
                    streamWriter.Dispose();
                    streamWriter = null;
                }
                // The exception is rethrown unchanged after the writer is closed. ExportAllObjects
                // and the copy buttons do not catch it, so it reaches their caller.
                throw;
            }
        }

        /// <summary>
        /// The clipboard text is read from the pane, not from the file. The two match because every
        /// caller exports the same pane just before copying.
        /// </summary>
        [Obsolete]
        private void CopyCodeToClipboard(FileInfo csfile, CodeText txtCode)
        {
            DataObject data = new DataObject();
            StringCollection stringCollection = new StringCollection();
            stringCollection.Add(csfile.FullName);
            data.SetFileDropList(stringCollection);
            data.SetData(DataFormats.Text, true, (object)txtCode.Text);
            Clipboard.SetDataObject((object)data, true);
        }

        private void CopyCodeToClipboard(ClassGeneratorBase classGenerator)
        {
            // The code is offered both as a file-drop entry and as plain text. Pasting into
            // Explorer copies the file, and pasting into an editor inserts the text.
            DataObject data = new DataObject();
            StringCollection stringCollection = new StringCollection();
            // ExportCode is called on every copy, and the file it returns is what the drop entry
            // names.
            stringCollection.Add(classGenerator.ExportCode().FullName);
            data.SetFileDropList(stringCollection);
            data.SetData(DataFormats.Text, true, (object)classGenerator.Code);
            // Passing true keeps the data on the clipboard after the application exits.
            Clipboard.SetDataObject((object)data, true);
        }

        private FileInfo CreateBusinessObjectBindingExportFile()
        {
            // Each export-file helper creates the folder if needed and deletes any existing file,
            // so the writer that follows starts empty. This one is always
            // <output>\Bindings\BindingObjects.cs.
            FileInfo fileInfo = new FileInfo(Path.Combine(Context.OutputDirectory.FullName, "Bindings\\BindingObjects.cs"));
            if (!fileInfo.Directory.Exists)
                fileInfo.Directory.Create();
            if (fileInfo.Exists)
                fileInfo.Delete();
            return fileInfo;
        }

        private FileInfo CreateBusinessTableClassExportFile(Table table)
        {
            // With schema names on, this gives <output>\Tables\<schema>.<class>.cs, where the
            // schema passes through CodeWriter.CSafe. With them off, it gives
            // <output>\Tables\<class>.cs.
            FileInfo fileInfo = new FileInfo(Context.OutputDirectory.FullName + ("\\Tables\\" + (this.includeTableSchemaName ? CodeWriter.CSafe(table.SchemaName) + "." : "") + TableClassCodeWriter.toClassName(table) + ".cs"));
            if (!fileInfo.Directory.Exists)
                fileInfo.Directory.Create();
            if (fileInfo.Exists)
                fileInfo.Delete();
            return fileInfo;
        }

        /// <summary>
        /// This name never includes the schema, whatever includeTableSchemaName holds, and the file
        /// goes into Tables\Components.
        /// </summary>
        private FileInfo CreateBusinessTableComponentClassExportFile(Table table)
        {
            FileInfo fileInfo = new FileInfo(Context.OutputDirectory.FullName + ("\\Tables\\Components\\" + TableClassCodeWriter.toClassName(table) + ".cs"));
            if (!fileInfo.Directory.Exists)
                fileInfo.Directory.Create();
            if (fileInfo.Exists)
                fileInfo.Delete();
            return fileInfo;
        }

        private FileInfo CreateBusinessTableInterfaceExportFile()
        {
            // All tables share one file. ExportAllObjects rewrites it for every table, and the
            // last write is what remains.
            FileInfo fileInfo = new FileInfo(Context.OutputDirectory.FullName + "\\Tables\\Interface\\IBusinessObject.cs");
            if (!fileInfo.Directory.Exists)
                fileInfo.Directory.Create();
            if (fileInfo.Exists)
                fileInfo.Delete();
            return fileInfo;
        }

        /// <summary>
        /// Like the table interface, all views share this one file, and ExportAllObjects rewrites
        /// it once per view.
        /// </summary>
        private FileInfo CreateBusinessViewInterfaceExportFile()
        {
            FileInfo fileInfo = new FileInfo(Context.OutputDirectory.FullName + "\\Views\\Interface\\IBusinessObject.cs");
            if (!fileInfo.Directory.Exists)
                fileInfo.Directory.Create();
            if (fileInfo.Exists)
                fileInfo.Delete();
            return fileInfo;
        }

        private FileInfo CreateBusinessViewClassExportFile(Table table)
        {
            // Views are governed by the table schema flag here.
            FileInfo fileInfo = new FileInfo(Context.OutputDirectory.FullName + ("\\Views\\" + (this.includeTableSchemaName ? CodeWriter.CSafe(table.SchemaName) + "." : "") + TableClassCodeWriter.toClassName(table) + ".cs"));
            if (!fileInfo.Directory.Exists)
                fileInfo.Directory.Create();
            if (fileInfo.Exists)
                fileInfo.Delete();
            return fileInfo;
        }

        private FileInfo CreateScriptingExportFile()
        {
            FileInfo fileInfo = new FileInfo(Context.OutputDirectory.FullName + "\\Scripts\\Procedures\\dbo.SelectByPage.proc.sql");
            if (!fileInfo.Directory.Exists)
                fileInfo.Directory.Create();
            if (fileInfo.Exists)
                fileInfo.Delete();
            return fileInfo;
        }

        /// <summary>
        /// The access modifier and namespace come from the codeWriter and label set by the last
        /// Reset, so this must run after Reset. The return value is read back from the pane, which
        /// is also what ExportBusinessObjectBindingObjects writes to disk.
        /// </summary>
        private string GenerateBusinessObjectBindingCode()
        {
            CodeTemplate codeTemplate = new CodeTemplate("Database.Bindings.BindingObjects.cs", this.codeWriter.AccessModifier, this.DefaultNameSpace);
            ConvertCode(codeTemplate);
            this.txtBusinessTableObjectBinding.Text = codeTemplate.ToString();
            return this.txtBusinessTableObjectBinding.Text;
        }

        /// <summary>
        /// While enablePaging is still true this reads this.database.GenScripts, so it needs a
        /// database loaded.
        /// </summary>
        private string GenerateIBusinessTableObjectInterfaceCode()
        {
            if (this.enablePaging)
            {
                // Paging can only be narrowed here, never switched on. Once GenScripts is false,
                // the flag stays false for every later table and view in this control.
                this.enablePaging = this.database.GenScripts;
            }

            // With paging on, this loads
            // "Database.Tables.Interface.IBusinessObject_withPaging.cs". Otherwise it loads
            // "Database.Tables.Interface.IBusinessObject.cs".
            CodeTemplate codeTemplate = new CodeTemplate("Database.Tables.Interface.IBusinessObject" + (this.enablePaging ? "_withPaging" : string.Empty) + ".cs", this.codeWriter.AccessModifier, this.DefaultNameSpace);
            ConvertCode(codeTemplate);
            this.txtIBusinessTableObjectInterface.Text = codeTemplate.ToString();
            return this.txtIBusinessTableObjectInterface.Text;
        }

        private string GenerateBusinessTableClassCode(Table table)
        {
            if (this.enablePaging)
            {
                this.enablePaging = this.database.GenScripts;
            }

            // The generated text is copied into the pane before the writer is disposed.
            using (TableClassCodeWriter visualBasicCodeWriter = new TableClassCodeWriter(this.DefaultNameSpace, this.codeWriter))
            {
                // enablePaging was narrowed by the interface step just before, so the class and
                // the interface in the Table pages agree on paging.
                StringBuilder code = visualBasicCodeWriter.Generate(table, this.enablePaging);
                this.ConvertCode(code);
                this.txtBusinessTableObjectClass.Text = code.ToString();
            }
            return this.txtBusinessTableObjectClass.Text;
        }

        private string GenerateBusinessTableComponentClassCode(Table table)
        {
            using (TableComponentClassCodeWriter classCodeWriter = new TableComponentClassCodeWriter(this.codeWriter, this.DefaultNameSpace))
            {
                StringBuilder code = classCodeWriter.Generate(table);
                this.ConvertCode(code);
                this.txtBusinessTableComponentClass.Text = code.ToString();
            }
            return this.txtBusinessTableComponentClass.Text;
        }

        /// <summary>
        /// Views have a single interface template with no paging variant, and this method does not
        /// read or change enablePaging.
        /// </summary>
        private string GenerateIBusinessViewObjectInterfaceCode()
        {
            CodeTemplate codeTemplate = new CodeTemplate("Database.Views.Interface.IBusinessObject.cs", this.codeWriter.AccessModifier, this.DefaultNameSpace);
            ConvertCode(codeTemplate);
            this.txtIBusinessViewObjectInterface.Text = codeTemplate.ToString();
            return this.txtIBusinessViewObjectInterface.Text;
        }

        /// <summary>
        /// The view class is generated with the same narrowed paging flag as the table class.
        /// </summary>
        private string GenerateBusinessViewClassCode(Table table)
        {
            if (this.enablePaging)
            {
                this.enablePaging = this.database.GenScripts;
            }

            using (ViewClassCodeWriter visualBasicCodeWriter = new ViewClassCodeWriter(this.codeWriter, this.DefaultNameSpace))
            {
                StringBuilder code = visualBasicCodeWriter.Generate(table, this.enablePaging);
                this.ConvertCode(code);
                this.txtBusinessViewObjectClass.Text = code.ToString();
            }
            return this.txtBusinessViewObjectClass.Text;
        }

        public void Reset()
        {
            // ResetText restores only the control's own Text property. The panes and labels are
            // cleared separately below.
            ResetText();
            // In design mode, the tab and generator setup below is skipped, which leaves
            // classGenerators null.
            if (this.DesignMode) { return; }
            // Every Reset removes the component-class page, and nothing here adds it back.
            if (this.tcTableBusinessObjects.TabPages.Contains(this.tpBusinessComponet))
            {
                this.tcTableBusinessObjects.TabPages.Remove(this.tpBusinessComponet);
            }
            // Setting index 0 on each tab control brings the user back to the first page, so a
            // newly loaded database opens on Base Classes.
            this.tcSqlBusinessObjectCollection.SelectedIndex = 0;
            this.tcConnectivity.SelectedIndex = 0;
            this.tcTableBusinessObjects.SelectedIndex = 0;
            this.tcViewBusinessObjects.SelectedIndex = 0;
            // Panes are emptied so that a pane whose Create step is skipped shows nothing instead
            // of the previous database's code. For example, with GenFunctions off the Functions
            // pane stays empty. The parameters and extensions panes are not cleared here, but the
            // CreateConnectionClassObjects call at the end refills them.
            this.txtConnectionClass.Text = string.Empty;
            this.txtCommandClass.Text = string.Empty;
            this.txtBusinessTableObjectClass.Text = string.Empty;
            this.txtBusinessTableComponentClass.Text = string.Empty;
            this.txtBusinessTableObjectBinding.Text = string.Empty;
            this.txtIBusinessTableObjectInterface.Text = string.Empty;
            this.txtBusinessViewObjectClass.Text = string.Empty;
            this.txtIBusinessViewObjectInterface.Text = string.Empty;
            this.txtFunction.Text = string.Empty;
            this.txtProcedure.Text = string.Empty;
            this.lblNameSpace.Text = string.Empty;
            this.lblProvider.Text = string.Empty;

            // The old generator set is emptied and dropped before a new one is built. No generator
            // from an earlier database is used after this point.
            if (this.classGenerators != null)
            {
                this.classGenerators.Clear();
                this.classGenerators = null;
            }

            // The old writer is disposed and a new one is built for the current provider. Reset
            // must therefore run again whenever this.database changes.
            if (this.codeWriter != null)
            {
                this.codeWriter.Dispose();
                this.codeWriter = null;
            }

            // No database counts as SqlClient. OleDb drops the schema and table-name prefixes, so
            // a table file becomes Tables\<class>.cs instead of Tables\<schema>.<class>.cs.
            DatabaseType type = null == this.database ? DatabaseType.SqlClient : (this.database.Provider is TalvaRel.Data.Provider.SqlDatabase) ? DatabaseType.SqlClient : DatabaseType.OleDb;
            switch (type)
            {
                case DatabaseType.SqlClient:
                    this.includeTableSchemaName = true;
                    this.includeTableNameOnColumn = true;
                    this.includeFunctionSchemaName = true;
                    this.includeProcedureSchemaName = true;
                    break;
                case DatabaseType.OleDb:
                    this.includeTableSchemaName = false;
                    this.includeTableNameOnColumn = false;
                    this.includeFunctionSchemaName = false;
                    this.includeProcedureSchemaName = false;
                    break;
            }
            // With no database, UseNullableTypes is false and AccessModifier is Internal.
            // Otherwise both are copied from the database.
            this.codeWriter = new CodeWriter(type, this.includeTableSchemaName, this.includeTableNameOnColumn, this.includeFunctionSchemaName, this.includeProcedureSchemaName)
            {
                UseNullableTypes = this.database != null && this.database.UseNullableTypes,
                AccessModifier = null == this.database ? AccessModifier.Internal : this.database.AccessModifier
            };
            // This is built from the codeWriter created just above, so it must follow it.
            // CreateConnectionClassObjects below needs this field to be non-null.
            this.classGenerators = new ClassGenerators(this.database, this.codeWriter);
            // With no database, both labels become empty, so DefaultNameSpace then returns "".
            this.lblNameSpace.Text = this.database?.NameSpace ?? string.Empty;
            this.lblProvider.Text = this.database?.ProviderType ?? string.Empty;
            // This also switches to the connectivity page and calls DoEvents, so queued UI events
            // can run before Reset returns.
            CreateConnectionClassObjects();
        }

        public void InitializeControl(Database database)
        {
            if (this.DesignMode)
            { return; }
            // This must be assigned before Reset, which reads this.database to choose the
            // provider, namespace, access modifier and generators.
            this.database = database;
            // Reset runs outside the try block, so exceptions from it go to the caller and are not
            // shown in a message box.
            this.Reset();
            try
            {
                // Tables and views are not generated here. They wait for
                // CreateBusinessTableObjects or CreateBusinessViewObjects with a chosen object.
                if(this.database != null && !string.IsNullOrEmpty(this.database.Name))
                {
                    // Reset has already filled the connectivity panes once. Bindings, functions
                    // and procedures are filled only on this path, and only when the database has
                    // a non-empty Name.
                    CreateConnectionClassObjects();
                    CreateBusinessObjectBindingClassObjects();

                    if (this.database.GenFunctions)
                    {
                        CreateFunctionObjects();
                    }

                    if (this.database.GenProcedures)
                    {
                        CreateProcedureObjects();
                    }
                }
                SelectConnectivityCodePage();
            }
            catch (Exception ex)
            {
                // A generation failure is reported and swallowed, and any panes filled before the
                // failure keep their text.
                MessageBox.Show(ex.Message, "Business Object Control", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        public void ExportAllObjects()
        {
            // This rebuilds the generators from the current database settings before anything is
            // written. this.database must be non-null, since it is dereferenced below without a
            // check.
            this.Reset();
            SelectConnectivityCodePage();
            // The output folder is cleared before the first file is written. Moving this later
            // would delete files this method has just exported.
            Context.ClearOutputNamespaceDirectory();
            ExportConnectionClassObjects();
            ExportBusinessObjectBindingObjects();

            // Each table passes through the Table panes: it is generated into them and then
            // written from them. When the loop ends, the panes show the last table.
            if (this.database.GenTables)
            { foreach (Table table in this.database.Tables) { ExportBusinessTableObjects(table); } }

            // Views follow the same generate-then-write cycle through the View panes, using
            // this.database.Views.
            if (this.database.GenViews)
            { foreach (Table view in this.database.Views) { ExportBusinessViewObjects(view); } }

            if (this.database.GenFunctions)
            { ExportFunctionObjects(); }

            if (this.database.GenProcedures)
            { ExportProcedureObjects(); }

            if (this.database.GenScripts)
            {
                // The script writer is disposed when the block ends, after every selected kind has
                // been exported. Schemas are written before tables, views, functions and
                // procedures.
                using (var scriptWriter = new ScriptWriter(Context.OutputDirectory))
                {
                    scriptWriter.ExportSchemas(this.database.Schemas);

                    if (this.database.GenTables)
                    { scriptWriter.ExportTables(this.database.Tables); }

                    if (this.database.GenViews)
                    { scriptWriter.ExportViews(this.database.Views); }

                    if (this.database.GenFunctions)
                    { scriptWriter.ExportFunctions(this.database.Functions); }

                    if (this.database.GenProcedures)
                    {
                        // A new collection is used so the extra SelectByPage procedure goes into
                        // the script export without being added to this.database.Procedures.
                        Procedures procedures = new Procedures();
                        procedures.AddRange(this.database.Procedures);
                        // SelectByPage is scripted only when scripts, procedures and tables are
                        // all being generated.
                        if (this.database.GenTables)
                        {
                            // The procedure body comes from an embedded resource text, not from
                            // the database.
                            procedures.Add(new Procedure()
                            {
                                Schema = "dbo",
                                Name = "SelectByPage",
                                HelpText = new HelpText(Resources.GetText("Templates.Database.Scripts.Procedures.dbo.SelectByPage.sql"))
                            });
                        }

                        scriptWriter.ExportProcedures(procedures);
                    }
                }
            }
        }

        public void SelectConnectivityCodePage()
        {
            this.tcSqlBusinessObjectCollection.SelectedTab = this.tpConnectivity;
            this.tcConnectivity.SelectedTab = this.tpConnectionClass;
            // DoEvents lets the tab switch paint during long generate and export runs. Clicks
            // queued in the meantime are also handled inside this call.
            System.Windows.Forms.Application.DoEvents();
        }

        public void SelectBusinessObjectBindingCodePage()
        {
            this.tcSqlBusinessObjectCollection.SelectedTab = this.tpBindings;
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Only the top-level tab changes here. The nested table tabs keep whichever sub-page was
        /// last selected, unlike SelectConnectivityCodePage, which also picks the first inner page.
        /// </summary>
        public void SelectTableCodePage()
        {
            this.tcSqlBusinessObjectCollection.SelectedTab = this.tpTable;
            System.Windows.Forms.Application.DoEvents();
        }

        public void SelectViewCodePage()
        {
            this.tcSqlBusinessObjectCollection.SelectedTab = this.tpView;
            System.Windows.Forms.Application.DoEvents();
        }

        public void SelectFunctionCodePage()
        {
            this.tcSqlBusinessObjectCollection.SelectedTab = this.tpFunctions;
            System.Windows.Forms.Application.DoEvents();
        }

        public void SelectProcedureCodePage()
        {
            this.tcSqlBusinessObjectCollection.SelectedTab = this.tpProcedures;
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// This relies on classGenerators from Reset and throws if Reset returned early in design
        /// mode.
        /// </summary>
        public void CreateConnectionClassObjects()
        {
            this.SelectConnectivityCodePage();

            // Each Code value comes from the generators built by the last Reset. This method does
            // not rebuild them, so it shows code for the database held at that Reset.
            this.txtConnectionClass.Text = classGenerators.Connection.Code;
            this.txtCommandClass.Text = classGenerators.Command.Code;
            this.txtParametersClass.Text = classGenerators.Parameters.Code;
            this.txtExtensionsClass.Text = classGenerators.Extensions.Code;
        }

        /// <summary>
        /// Switching to the Bindings page first lets the user watch the pane fill during generation
        /// and export runs.
        /// </summary>
        public void CreateBusinessObjectBindingClassObjects()
        {
            this.SelectBusinessObjectBindingCodePage();
            this.GenerateBusinessObjectBindingCode();
        }
        /// <summary>
        /// Set by CreateBusinessTableObjects when GenTables is on, and by
        /// ExportBusinessTableObjects every time it runs. The table copy button needs it to build
        /// the file name.
        /// </summary>
        private Table selectedTable = null;
        public void CreateBusinessTableObjects(Table table)
        {
            // With GenTables off, nothing changes: selectedTable and the panes keep their previous
            // contents.
            if (this.database.GenTables)
            {
                this.selectedTable = table;
                this.SelectTableCodePage();
                // The interface is generated first and may clear enablePaging. The class generated
                // next then uses the narrowed value.
                this.GenerateIBusinessTableObjectInterfaceCode();
                this.GenerateBusinessTableClassCode(table);
            }
        }

        /// <summary>
        /// Set by CreateBusinessViewObjects when GenViews is on, and by ExportBusinessViewObjects
        /// every time it runs. The view class copy button reads it.
        /// </summary>
        private Table selectedView = null;
        public void CreateBusinessViewObjects(Table view)
        {
            if (this.database.GenViews)
            {
                this.selectedView = view;
                this.SelectViewCodePage();
                this.GenerateIBusinessViewObjectInterfaceCode();
                this.GenerateBusinessViewClassCode(view);
            }
        }

        /// <summary>
        /// This returns quietly when no database is loaded. When GenFunctions is off or Functions
        /// is null, it leaves the pane as Reset cleared it. The pane text comes from the Functions
        /// generator, not from this.database.Functions directly.
        /// </summary>
        public void CreateFunctionObjects()
        {
            if (this.database == null)
            { return; }

            if (this.database.GenFunctions && this.database.Functions != null)
            {
                this.SelectFunctionCodePage();
                this.txtFunction.Text = classGenerators.Functions.Code;
            }
        }

        /// <summary>
        /// Mirrors CreateFunctionObjects for procedures: it shows nothing without a database, with
        /// GenProcedures off, or with a null Procedures collection.
        /// </summary>
        public void CreateProcedureObjects()
        {
            if (this.database == null)
            { return; }

            if (this.database.GenProcedures && this.database.Procedures != null)
            {
                this.SelectProcedureCodePage();
                this.txtProcedure.Text = classGenerators.Procedures.Code;
            }
        }

        /// <summary>
        /// The panes are refreshed first, and then each generator in the collection writes its own
        /// file through its ExportCode. This class does not choose those paths.
        /// </summary>
        public void ExportConnectionClassObjects()
        {
            CreateConnectionClassObjects();
            foreach (ClassGeneratorBase code in classGenerators)
            {
                code.ExportCode();
            }
        }

        /// <summary>
        /// The binding code is regenerated and then written to the fixed Bindings\BindingObjects.cs
        /// file.
        /// </summary>
        public void ExportBusinessObjectBindingObjects()
        {
            this.CreateBusinessObjectBindingClassObjects();
            ExportCode(this.CreateBusinessObjectBindingExportFile(), this.txtBusinessTableObjectBinding);
        }

        /// <summary>
        /// If GenTables is off, CreateBusinessTableObjects changes nothing. The two files then
        /// receive the panes' earlier contents, which are empty right after a Reset.
        /// </summary>
        public void ExportBusinessTableObjects(Table table)
        {
            // The export writes whatever the panes hold, so generation must come before the two
            // ExportCode calls.
            this.selectedTable = table;
            this.CreateBusinessTableObjects(table);
            ExportCode(this.CreateBusinessTableClassExportFile(table), this.txtBusinessTableObjectClass);
            ExportCode(this.CreateBusinessTableInterfaceExportFile(), this.txtIBusinessTableObjectInterface);
        }

        /// <summary>
        /// The same rule applies to views: with GenViews off, the files are written from whatever
        /// the View panes already hold.
        /// </summary>
        public void ExportBusinessViewObjects(Table view)
        {
            this.selectedView = view;
            this.CreateBusinessViewObjects(view);
            ExportCode(this.CreateBusinessViewClassExportFile(view), this.txtBusinessViewObjectClass);
            ExportCode(this.CreateBusinessViewInterfaceExportFile(), this.txtIBusinessViewObjectInterface);
        }

        public void ExportFunctionObjects()
        {
            // This is skipped when there are no functions, so no empty functions file is written.
            // Unlike CreateFunctionObjects, it reads this.database without a null check.
            if (this.database.Functions != null && this.database.Functions.Count > 0)
            {
                this.CreateFunctionObjects();
                this.classGenerators.Functions.ExportCode();
            }
        }

        /// <summary>
        /// As with functions, nothing is written when the procedure collection is null or empty.
        /// </summary>
        public void ExportProcedureObjects()
        {
            if (this.database.Procedures != null && this.database.Procedures.Count > 0)
            {
                this.CreateProcedureObjects();
                this.classGenerators.Procedures.ExportCode();
            }
        }

        /// <summary>
        /// These handlers read classGenerators directly. Each click writes the generator's file
        /// again before copying.
        /// </summary>
        private void btnCopyConnectionClass_Click(object sender, EventArgs e)
        {
            this.CopyCodeToClipboard(this.classGenerators.Connection);
        }

        private void btnCopyCommandClass_Click(object sender, EventArgs e)
        {
            this.CopyCodeToClipboard(this.classGenerators.Command);
        }

        private void btnCopyParametersClass_Click(object sender, EventArgs e)
        {
            this.CopyCodeToClipboard(this.classGenerators.Parameters);
        }

        private void btnCopyExtentionsClass_Click(object sender, EventArgs e)
        {
            this.CopyCodeToClipboard(this.classGenerators.Extensions);
        }

        private void btnCopyBusinessObjectClass_Click(object sender, EventArgs e)
        {
            // A table must have been shown first, because selectedTable is used to build the file
            // name. The file is written before the copy so the file-drop path exists.
            if (this.selectedTable == null)
            { return; }
            FileInfo csfile = this.CreateBusinessTableClassExportFile(this.selectedTable);
            this.ExportCode(csfile, this.txtBusinessTableObjectClass);
            this.CopyCodeToClipboard(csfile, this.txtBusinessTableObjectClass);
        }

        /// <summary>
        /// The file name is fixed, so no selection is needed, and the pane is written as it stands,
        /// even if it is empty.
        /// </summary>
        private void btnCopyIBusinessObjectInterface_Click(object sender, EventArgs e)
        {
            FileInfo csfile = this.CreateBusinessTableInterfaceExportFile();
            this.ExportCode(csfile, this.txtIBusinessTableObjectInterface);
            this.CopyCodeToClipboard(csfile, this.txtIBusinessTableObjectInterface);
        }

        private void btnCopyBusinessComponentClass_Click(object sender, EventArgs e)
        {
            FileInfo csfile = this.CreateBusinessTableComponentClassExportFile(this.selectedTable);
            this.ExportCode(csfile, this.txtBusinessTableComponentClass);
            this.CopyCodeToClipboard(csfile, this.txtBusinessTableComponentClass);
        }

        /// <summary>
        /// The pane is exported as shown. The binding code is not regenerated before the copy.
        /// </summary>
        private void btnCopyBusinessObjectBinding_Click(object sender, EventArgs e)
        {
            FileInfo csfile = this.CreateBusinessObjectBindingExportFile();
            this.ExportCode(csfile, this.txtBusinessTableObjectBinding);
            this.CopyCodeToClipboard(csfile, this.txtBusinessTableObjectBinding);
        }

        private void btnCopyBusinessViewObjectClass_Click(object sender, EventArgs e)
        {
            // A view must have been shown first, because selectedView is used to build the file
            // name.
            if (this.selectedView == null)
            { return; }
            FileInfo csfile = this.CreateBusinessViewClassExportFile(this.selectedView);
            this.ExportCode(csfile, this.txtBusinessViewObjectClass);
            this.CopyCodeToClipboard(csfile, this.txtBusinessViewObjectClass);
        }

        private void btnCopyIBusinessViewObjectInterface_Click(object sender, EventArgs e)
        {
            FileInfo csfile = this.CreateBusinessViewInterfaceExportFile();
            this.ExportCode(csfile, this.txtIBusinessViewObjectInterface);
            this.CopyCodeToClipboard(csfile, this.txtIBusinessViewObjectInterface);
        }

        /// <summary>
        /// Unlike ExportFunctionObjects, this does not check for functions first. It writes and
        /// copies whatever the Functions generator holds.
        /// </summary>
        private void btnCopyFunction_Click(object sender, EventArgs e)
        {
            this.CopyCodeToClipboard(this.classGenerators.Functions);
        }

        private void btnCopyProcedure_Click(object sender, EventArgs e)
        {
            this.CopyCodeToClipboard(this.classGenerators.Procedures);
        }

        /// <summary>
        /// A fresh, empty argument object is built for each click. The handler learns nothing from
        /// it beyond the fact that Export was pressed.
        /// </summary>
        private void btnExport_Click(object sender, EventArgs e)
        {
            this.OnExportObjectsClicked(new ExportObjectsClickedEventArgs());
        }

        private void OnExportObjectsClicked(ExportObjectsClickedEventArgs e)
        {
            // The control does not export by itself. A subscriber decides what Export does, and
            // with none the click has no effect.
            if (this.ExportObjectsClicked != null)
            {
                this.ExportObjectsClicked(this, e);
            }
        }

        /// <summary>
        /// This has the same shape as EventHandler&lt;ExportObjectsClickedEventArgs&gt;, so any
        /// method taking a sender and these arguments can subscribe.
        /// </summary>
        public delegate void ExportObjectsClickedEventHandler(object sender, ExportObjectsClickedEventArgs e);

        public event ExportObjectsClickedEventHandler ExportObjectsClicked;

        /// <summary>
        /// Carries no data and exists only so the event has its own argument type.
        /// </summary>
        public class ExportObjectsClickedEventArgs : EventArgs
        {
            public ExportObjectsClickedEventArgs()
            {
            }
        }

        private IContainer components = null;

        /// <summary>
        /// components is never assigned in this class, so the check fails and the child controls
        /// are disposed through base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the control tree: a top panel with the title, namespace and provider labels and
        /// the Export button sits above a six-page tab control. The Base Classes, Table and View
        /// pages each hold a nested tab control. Each code page pairs a CodeText that fills it with
        /// a top panel holding its Copy button, and every Click handler is wired here. Layout is
        /// suspended for the whole build and resumed at the end. The default label texts set here
        /// are replaced by Reset.
        /// </summary>
        private void InitializeComponent()
        {
            this.label7 = new System.Windows.Forms.Label();
            this.pnTop = new System.Windows.Forms.Panel();
            this.btnExport = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.lblProvider = new System.Windows.Forms.Label();
            this.lblNameSpace = new System.Windows.Forms.Label();
            this.tcConnectivity = new System.Windows.Forms.TabControl();
            this.tpConnectionClass = new System.Windows.Forms.TabPage();
            this.txtConnectionClass = new CodeText();
            this.panel7 = new System.Windows.Forms.Panel();
            this.btnCopyConnectionClass = new System.Windows.Forms.Button();
            this.tpCommandClass = new System.Windows.Forms.TabPage();
            this.txtCommandClass = new CodeText();
            this.panel2 = new System.Windows.Forms.Panel();
            this.btnCopyCommandClass = new System.Windows.Forms.Button();
            this.tpParametersClass = new System.Windows.Forms.TabPage();
            this.txtParametersClass = new CodeText();
            this.panel3 = new System.Windows.Forms.Panel();
            this.btnCopyParametersClass = new System.Windows.Forms.Button();
            this.tpBusinessObjectInterface = new System.Windows.Forms.TabPage();
            this.txtIBusinessTableObjectInterface = new CodeText();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnCopyIBusinessTableObjectInterface = new System.Windows.Forms.Button();
            this.tpBusinessComponet = new System.Windows.Forms.TabPage();
            this.txtBusinessTableComponentClass = new CodeText();
            this.panel4 = new System.Windows.Forms.Panel();
            this.btnCopyBusinessComponentClass = new System.Windows.Forms.Button();
            this.tcTableBusinessObjects = new System.Windows.Forms.TabControl();
            this.tpBusinessObjectClass = new System.Windows.Forms.TabPage();
            this.txtBusinessTableObjectClass = new CodeText();
            this.panel5 = new System.Windows.Forms.Panel();
            this.btnCopyBusinessObjectClass = new System.Windows.Forms.Button();
            this.tcSqlBusinessObjectCollection = new System.Windows.Forms.TabControl();
            this.tpConnectivity = new System.Windows.Forms.TabPage();
            this.tpBindings = new System.Windows.Forms.TabPage();
            this.txtBusinessTableObjectBinding = new CodeText();
            this.panel6 = new System.Windows.Forms.Panel();
            this.btnCopyBusinessObjectBinding = new System.Windows.Forms.Button();
            this.tpTable = new System.Windows.Forms.TabPage();
            this.tpView = new System.Windows.Forms.TabPage();
            this.tcViewBusinessObjects = new System.Windows.Forms.TabControl();
            this.tpBusinessViewObjectClass = new System.Windows.Forms.TabPage();
            this.txtBusinessViewObjectClass = new CodeText();
            this.panel8 = new System.Windows.Forms.Panel();
            this.btnCopyBusinessViewObjectClass = new System.Windows.Forms.Button();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.txtIBusinessViewObjectInterface = new CodeText();
            this.panel9 = new System.Windows.Forms.Panel();
            this.btnCopyIBusinessViewObjectInterface = new System.Windows.Forms.Button();
            this.tpFunctions = new System.Windows.Forms.TabPage();
            this.txtFunction = new CodeText();
            this.panel10 = new System.Windows.Forms.Panel();
            this.btnCopyFunction = new System.Windows.Forms.Button();
            this.tpProcedures = new System.Windows.Forms.TabPage();
            this.txtProcedure = new CodeText();
            this.panel11 = new System.Windows.Forms.Panel();
            this.btnCopyProcedure = new System.Windows.Forms.Button();
            this.tpExtensionsClass = new System.Windows.Forms.TabPage();
            this.txtExtensionsClass = new CodeText();
            this.panel12 = new System.Windows.Forms.Panel();
            this.btnCopyExtentionsClass = new System.Windows.Forms.Button();
            System.Windows.Forms.Label label2 = new System.Windows.Forms.Label();
            this.pnTop.SuspendLayout();
            this.tcConnectivity.SuspendLayout();
            this.tpConnectionClass.SuspendLayout();
            this.panel7.SuspendLayout();
            this.tpCommandClass.SuspendLayout();
            this.panel2.SuspendLayout();
            this.tpParametersClass.SuspendLayout();
            this.panel3.SuspendLayout();
            this.tpBusinessObjectInterface.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tpBusinessComponet.SuspendLayout();
            this.panel4.SuspendLayout();
            this.tcTableBusinessObjects.SuspendLayout();
            this.tpBusinessObjectClass.SuspendLayout();
            this.panel5.SuspendLayout();
            this.tcSqlBusinessObjectCollection.SuspendLayout();
            this.tpConnectivity.SuspendLayout();
            this.tpBindings.SuspendLayout();
            this.panel6.SuspendLayout();
            this.tpTable.SuspendLayout();
            this.tpView.SuspendLayout();
            this.tcViewBusinessObjects.SuspendLayout();
            this.tpBusinessViewObjectClass.SuspendLayout();
            this.panel8.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.panel9.SuspendLayout();
            this.tpFunctions.SuspendLayout();
            this.panel10.SuspendLayout();
            this.tpProcedures.SuspendLayout();
            this.panel11.SuspendLayout();
            this.tpExtensionsClass.SuspendLayout();
            this.panel12.SuspendLayout();
            this.SuspendLayout();
            // 
            // label2
            // 
            label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            label2.BackColor = System.Drawing.Color.Gray;
            label2.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            label2.Location = new System.Drawing.Point(603, 1);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(61, 22);
            label2.TabIndex = 24;
            label2.Text = "Provider:";
            label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label7
            // 
            this.label7.BackColor = System.Drawing.Color.Gray;
            this.label7.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.label7.Location = new System.Drawing.Point(0, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(158, 24);
            this.label7.TabIndex = 19;
            this.label7.Text = "C# SQL Business Objects";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnTop
            // 
            this.pnTop.BackColor = System.Drawing.Color.Gray;
            this.pnTop.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnTop.Controls.Add(this.label7);
            this.pnTop.Controls.Add(this.btnExport);
            this.pnTop.Controls.Add(this.label1);
            this.pnTop.Controls.Add(label2);
            this.pnTop.Controls.Add(this.lblProvider);
            this.pnTop.Controls.Add(this.lblNameSpace);
            this.pnTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnTop.Location = new System.Drawing.Point(0, 0);
            this.pnTop.Name = "pnTop";
            this.pnTop.Size = new System.Drawing.Size(887, 26);
            this.pnTop.TabIndex = 21;
            // 
            // btnExport
            // 
            this.btnExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExport.Location = new System.Drawing.Point(808, 0);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(75, 23);
            this.btnExport.TabIndex = 22;
            this.btnExport.Text = "Export";
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Gray;
            this.label1.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.label1.Location = new System.Drawing.Point(164, 1);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(77, 22);
            this.label1.TabIndex = 21;
            this.label1.Text = "NameSpace:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblProvider
            // 
            this.lblProvider.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblProvider.BackColor = System.Drawing.Color.Gray;
            this.lblProvider.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblProvider.ForeColor = System.Drawing.Color.White;
            this.lblProvider.Location = new System.Drawing.Point(663, 1);
            this.lblProvider.Name = "lblProvider";
            this.lblProvider.Size = new System.Drawing.Size(139, 22);
            this.lblProvider.TabIndex = 27;
            this.lblProvider.Text = "iDatabase";
            this.lblProvider.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblNameSpace
            // 
            this.lblNameSpace.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblNameSpace.BackColor = System.Drawing.Color.Gray;
            this.lblNameSpace.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNameSpace.ForeColor = System.Drawing.Color.White;
            this.lblNameSpace.Location = new System.Drawing.Point(240, 1);
            this.lblNameSpace.Name = "lblNameSpace";
            this.lblNameSpace.Size = new System.Drawing.Size(357, 22);
            this.lblNameSpace.TabIndex = 26;
            this.lblNameSpace.Text = "NameSpace:";
            this.lblNameSpace.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tcConnectivity
            // 
            this.tcConnectivity.Controls.Add(this.tpConnectionClass);
            this.tcConnectivity.Controls.Add(this.tpCommandClass);
            this.tcConnectivity.Controls.Add(this.tpParametersClass);
            this.tcConnectivity.Controls.Add(this.tpExtensionsClass);
            this.tcConnectivity.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tcConnectivity.Location = new System.Drawing.Point(3, 3);
            this.tcConnectivity.Name = "tcConnectivity";
            this.tcConnectivity.SelectedIndex = 0;
            this.tcConnectivity.Size = new System.Drawing.Size(873, 478);
            this.tcConnectivity.TabIndex = 22;
            // 
            // tpConnectionClass
            // 
            this.tpConnectionClass.Controls.Add(this.txtConnectionClass);
            this.tpConnectionClass.Controls.Add(this.panel7);
            this.tpConnectionClass.Location = new System.Drawing.Point(4, 22);
            this.tpConnectionClass.Name = "tpConnectionClass";
            this.tpConnectionClass.Size = new System.Drawing.Size(865, 452);
            this.tpConnectionClass.TabIndex = 5;
            this.tpConnectionClass.Text = "Connection Class";
            this.tpConnectionClass.UseVisualStyleBackColor = true;
            // 
            // txtConnectionClass
            // 
            this.txtConnectionClass.AutoScroll = true;
            this.txtConnectionClass.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.txtConnectionClass.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtConnectionClass.Location = new System.Drawing.Point(0, 28);
            this.txtConnectionClass.Name = "txtConnectionClass";
            this.txtConnectionClass.Size = new System.Drawing.Size(865, 424);
            this.txtConnectionClass.TabIndex = 32;
            // 
            // panel7
            // 
            this.panel7.Controls.Add(this.btnCopyConnectionClass);
            this.panel7.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel7.Location = new System.Drawing.Point(0, 0);
            this.panel7.Name = "panel7";
            this.panel7.Size = new System.Drawing.Size(865, 28);
            this.panel7.TabIndex = 4;
            // 
            // btnCopyConnectionClass
            // 
            this.btnCopyConnectionClass.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCopyConnectionClass.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCopyConnectionClass.Location = new System.Drawing.Point(3, 4);
            this.btnCopyConnectionClass.Name = "btnCopyConnectionClass";
            this.btnCopyConnectionClass.Size = new System.Drawing.Size(100, 21);
            this.btnCopyConnectionClass.TabIndex = 0;
            this.btnCopyConnectionClass.Text = "Copy";
            this.btnCopyConnectionClass.Click += new System.EventHandler(this.btnCopyConnectionClass_Click);
            // 
            // tpCommandClass
            // 
            this.tpCommandClass.Controls.Add(this.txtCommandClass);
            this.tpCommandClass.Controls.Add(this.panel2);
            this.tpCommandClass.Location = new System.Drawing.Point(4, 22);
            this.tpCommandClass.Name = "tpCommandClass";
            this.tpCommandClass.Size = new System.Drawing.Size(865, 452);
            this.tpCommandClass.TabIndex = 6;
            this.tpCommandClass.Text = "Command Class";
            this.tpCommandClass.UseVisualStyleBackColor = true;
            // 
            // txtCommandClass
            // 
            this.txtCommandClass.AutoScroll = true;
            this.txtCommandClass.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.txtCommandClass.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtCommandClass.Location = new System.Drawing.Point(0, 28);
            this.txtCommandClass.Name = "txtCommandClass";
            this.txtCommandClass.Size = new System.Drawing.Size(865, 424);
            this.txtCommandClass.TabIndex = 32;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.btnCopyCommandClass);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(865, 28);
            this.panel2.TabIndex = 4;
            // 
            // btnCopyCommandClass
            // 
            this.btnCopyCommandClass.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCopyCommandClass.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F);
            this.btnCopyCommandClass.Location = new System.Drawing.Point(3, 4);
            this.btnCopyCommandClass.Name = "btnCopyCommandClass";
            this.btnCopyCommandClass.Size = new System.Drawing.Size(100, 21);
            this.btnCopyCommandClass.TabIndex = 0;
            this.btnCopyCommandClass.Text = "Copy";
            this.btnCopyCommandClass.Click += new System.EventHandler(this.btnCopyCommandClass_Click);
            // 
            // tpParametersClass
            // 
            this.tpParametersClass.Controls.Add(this.txtParametersClass);
            this.tpParametersClass.Controls.Add(this.panel3);
            this.tpParametersClass.Location = new System.Drawing.Point(4, 22);
            this.tpParametersClass.Name = "tpParametersClass";
            this.tpParametersClass.Size = new System.Drawing.Size(865, 452);
            this.tpParametersClass.TabIndex = 7;
            this.tpParametersClass.Text = "Parameters Class";
            this.tpParametersClass.UseVisualStyleBackColor = true;
            // 
            // txtParametersClass
            // 
            this.txtParametersClass.AutoScroll = true;
            this.txtParametersClass.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.txtParametersClass.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtParametersClass.Location = new System.Drawing.Point(0, 28);
            this.txtParametersClass.Name = "txtParametersClass";
            this.txtParametersClass.Size = new System.Drawing.Size(865, 424);
            this.txtParametersClass.TabIndex = 33;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.btnCopyParametersClass);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(865, 28);
            this.panel3.TabIndex = 5;
            // 
            // btnCopyParametersClass
            // 
            this.btnCopyParametersClass.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCopyParametersClass.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F);
            this.btnCopyParametersClass.Location = new System.Drawing.Point(3, 4);
            this.btnCopyParametersClass.Name = "btnCopyParametersClass";
            this.btnCopyParametersClass.Size = new System.Drawing.Size(100, 21);
            this.btnCopyParametersClass.TabIndex = 0;
            this.btnCopyParametersClass.Text = "Copy";
            this.btnCopyParametersClass.Click += new System.EventHandler(this.btnCopyParametersClass_Click);
            // 
            // tpBusinessObjectInterface
            // 
            this.tpBusinessObjectInterface.Controls.Add(this.txtIBusinessTableObjectInterface);
            this.tpBusinessObjectInterface.Controls.Add(this.panel1);
            this.tpBusinessObjectInterface.Location = new System.Drawing.Point(4, 22);
            this.tpBusinessObjectInterface.Name = "tpBusinessObjectInterface";
            this.tpBusinessObjectInterface.Size = new System.Drawing.Size(865, 452);
            this.tpBusinessObjectInterface.TabIndex = 2;
            this.tpBusinessObjectInterface.Text = "Business Interface Class";
            this.tpBusinessObjectInterface.UseVisualStyleBackColor = true;
            // 
            // txtIBusinessTableObjectInterface
            // 
            this.txtIBusinessTableObjectInterface.AutoScroll = true;
            this.txtIBusinessTableObjectInterface.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.txtIBusinessTableObjectInterface.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtIBusinessTableObjectInterface.Location = new System.Drawing.Point(0, 28);
            this.txtIBusinessTableObjectInterface.Name = "txtIBusinessTableObjectInterface";
            this.txtIBusinessTableObjectInterface.Size = new System.Drawing.Size(865, 424);
            this.txtIBusinessTableObjectInterface.TabIndex = 32;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnCopyIBusinessTableObjectInterface);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(865, 28);
            this.panel1.TabIndex = 2;
            // 
            // btnCopyIBusinessTableObjectInterface
            // 
            this.btnCopyIBusinessTableObjectInterface.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCopyIBusinessTableObjectInterface.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F);
            this.btnCopyIBusinessTableObjectInterface.Location = new System.Drawing.Point(3, 4);
            this.btnCopyIBusinessTableObjectInterface.Name = "btnCopyIBusinessTableObjectInterface";
            this.btnCopyIBusinessTableObjectInterface.Size = new System.Drawing.Size(100, 21);
            this.btnCopyIBusinessTableObjectInterface.TabIndex = 0;
            this.btnCopyIBusinessTableObjectInterface.Text = "Copy";
            this.btnCopyIBusinessTableObjectInterface.Click += new System.EventHandler(this.btnCopyIBusinessObjectInterface_Click);
            // 
            // tpBusinessComponet
            // 
            this.tpBusinessComponet.Controls.Add(this.txtBusinessTableComponentClass);
            this.tpBusinessComponet.Controls.Add(this.panel4);
            this.tpBusinessComponet.Location = new System.Drawing.Point(4, 22);
            this.tpBusinessComponet.Name = "tpBusinessComponet";
            this.tpBusinessComponet.Size = new System.Drawing.Size(865, 452);
            this.tpBusinessComponet.TabIndex = 5;
            this.tpBusinessComponet.Text = "Business Componet Class";
            this.tpBusinessComponet.UseVisualStyleBackColor = true;
            // 
            // txtBusinessTableComponentClass
            // 
            this.txtBusinessTableComponentClass.AutoScroll = true;
            this.txtBusinessTableComponentClass.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.txtBusinessTableComponentClass.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtBusinessTableComponentClass.Location = new System.Drawing.Point(0, 28);
            this.txtBusinessTableComponentClass.Name = "txtBusinessTableComponentClass";
            this.txtBusinessTableComponentClass.Size = new System.Drawing.Size(865, 424);
            this.txtBusinessTableComponentClass.TabIndex = 31;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.btnCopyBusinessComponentClass);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel4.Location = new System.Drawing.Point(0, 0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(865, 28);
            this.panel4.TabIndex = 4;
            // 
            // btnCopyBusinessComponentClass
            // 
            this.btnCopyBusinessComponentClass.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCopyBusinessComponentClass.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F);
            this.btnCopyBusinessComponentClass.Location = new System.Drawing.Point(3, 4);
            this.btnCopyBusinessComponentClass.Name = "btnCopyBusinessComponentClass";
            this.btnCopyBusinessComponentClass.Size = new System.Drawing.Size(100, 21);
            this.btnCopyBusinessComponentClass.TabIndex = 0;
            this.btnCopyBusinessComponentClass.Text = "Copy";
            this.btnCopyBusinessComponentClass.Click += new System.EventHandler(this.btnCopyBusinessComponentClass_Click);
            // 
            // tcTableBusinessObjects
            // 
            this.tcTableBusinessObjects.Controls.Add(this.tpBusinessObjectClass);
            this.tcTableBusinessObjects.Controls.Add(this.tpBusinessComponet);
            this.tcTableBusinessObjects.Controls.Add(this.tpBusinessObjectInterface);
            this.tcTableBusinessObjects.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tcTableBusinessObjects.Location = new System.Drawing.Point(3, 3);
            this.tcTableBusinessObjects.Name = "tcTableBusinessObjects";
            this.tcTableBusinessObjects.SelectedIndex = 0;
            this.tcTableBusinessObjects.Size = new System.Drawing.Size(873, 478);
            this.tcTableBusinessObjects.TabIndex = 0;
            // 
            // tpBusinessObjectClass
            // 
            this.tpBusinessObjectClass.Controls.Add(this.txtBusinessTableObjectClass);
            this.tpBusinessObjectClass.Controls.Add(this.panel5);
            this.tpBusinessObjectClass.Location = new System.Drawing.Point(4, 22);
            this.tpBusinessObjectClass.Name = "tpBusinessObjectClass";
            this.tpBusinessObjectClass.Size = new System.Drawing.Size(865, 452);
            this.tpBusinessObjectClass.TabIndex = 1;
            this.tpBusinessObjectClass.Text = "Business Object Class";
            this.tpBusinessObjectClass.UseVisualStyleBackColor = true;
            // 
            // txtBusinessTableObjectClass
            // 
            this.txtBusinessTableObjectClass.AutoScroll = true;
            this.txtBusinessTableObjectClass.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.txtBusinessTableObjectClass.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtBusinessTableObjectClass.Location = new System.Drawing.Point(0, 28);
            this.txtBusinessTableObjectClass.Name = "txtBusinessTableObjectClass";
            this.txtBusinessTableObjectClass.Size = new System.Drawing.Size(865, 424);
            this.txtBusinessTableObjectClass.TabIndex = 30;
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.btnCopyBusinessObjectClass);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel5.Location = new System.Drawing.Point(0, 0);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(865, 28);
            this.panel5.TabIndex = 29;
            // 
            // btnCopyBusinessObjectClass
            // 
            this.btnCopyBusinessObjectClass.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCopyBusinessObjectClass.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F);
            this.btnCopyBusinessObjectClass.Location = new System.Drawing.Point(3, 4);
            this.btnCopyBusinessObjectClass.Name = "btnCopyBusinessObjectClass";
            this.btnCopyBusinessObjectClass.Size = new System.Drawing.Size(100, 21);
            this.btnCopyBusinessObjectClass.TabIndex = 0;
            this.btnCopyBusinessObjectClass.Text = "Copy";
            this.btnCopyBusinessObjectClass.Click += new System.EventHandler(this.btnCopyBusinessObjectClass_Click);
            // 
            // tcSqlBusinessObjectCollection
            // 
            this.tcSqlBusinessObjectCollection.Controls.Add(this.tpConnectivity);
            this.tcSqlBusinessObjectCollection.Controls.Add(this.tpBindings);
            this.tcSqlBusinessObjectCollection.Controls.Add(this.tpTable);
            this.tcSqlBusinessObjectCollection.Controls.Add(this.tpView);
            this.tcSqlBusinessObjectCollection.Controls.Add(this.tpFunctions);
            this.tcSqlBusinessObjectCollection.Controls.Add(this.tpProcedures);
            this.tcSqlBusinessObjectCollection.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tcSqlBusinessObjectCollection.Location = new System.Drawing.Point(0, 26);
            this.tcSqlBusinessObjectCollection.Name = "tcSqlBusinessObjectCollection";
            this.tcSqlBusinessObjectCollection.SelectedIndex = 0;
            this.tcSqlBusinessObjectCollection.Size = new System.Drawing.Size(887, 510);
            this.tcSqlBusinessObjectCollection.TabIndex = 23;
            // 
            // tpConnectivity
            // 
            this.tpConnectivity.Controls.Add(this.tcConnectivity);
            this.tpConnectivity.Location = new System.Drawing.Point(4, 22);
            this.tpConnectivity.Name = "tpConnectivity";
            this.tpConnectivity.Padding = new System.Windows.Forms.Padding(3);
            this.tpConnectivity.Size = new System.Drawing.Size(879, 484);
            this.tpConnectivity.TabIndex = 0;
            this.tpConnectivity.Text = "Base Classes";
            this.tpConnectivity.UseVisualStyleBackColor = true;
            // 
            // tpBindings
            // 
            this.tpBindings.Controls.Add(this.txtBusinessTableObjectBinding);
            this.tpBindings.Controls.Add(this.panel6);
            this.tpBindings.Location = new System.Drawing.Point(4, 22);
            this.tpBindings.Name = "tpBindings";
            this.tpBindings.Size = new System.Drawing.Size(879, 484);
            this.tpBindings.TabIndex = 6;
            this.tpBindings.Text = "Bindings";
            this.tpBindings.UseVisualStyleBackColor = true;
            // 
            // txtBusinessTableObjectBinding
            // 
            this.txtBusinessTableObjectBinding.AutoScroll = true;
            this.txtBusinessTableObjectBinding.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.txtBusinessTableObjectBinding.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtBusinessTableObjectBinding.Location = new System.Drawing.Point(0, 28);
            this.txtBusinessTableObjectBinding.Name = "txtBusinessTableObjectBinding";
            this.txtBusinessTableObjectBinding.Size = new System.Drawing.Size(879, 456);
            this.txtBusinessTableObjectBinding.TabIndex = 35;
            // 
            // panel6
            // 
            this.panel6.Controls.Add(this.btnCopyBusinessObjectBinding);
            this.panel6.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel6.Location = new System.Drawing.Point(0, 0);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(879, 28);
            this.panel6.TabIndex = 34;
            // 
            // btnCopyBusinessObjectBinding
            // 
            this.btnCopyBusinessObjectBinding.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCopyBusinessObjectBinding.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F);
            this.btnCopyBusinessObjectBinding.Location = new System.Drawing.Point(3, 4);
            this.btnCopyBusinessObjectBinding.Name = "btnCopyBusinessObjectBinding";
            this.btnCopyBusinessObjectBinding.Size = new System.Drawing.Size(100, 21);
            this.btnCopyBusinessObjectBinding.TabIndex = 0;
            this.btnCopyBusinessObjectBinding.Text = "Copy";
            this.btnCopyBusinessObjectBinding.Click += new System.EventHandler(this.btnCopyBusinessObjectBinding_Click);
            // 
            // tpTable
            // 
            this.tpTable.Controls.Add(this.tcTableBusinessObjects);
            this.tpTable.Location = new System.Drawing.Point(4, 22);
            this.tpTable.Name = "tpTable";
            this.tpTable.Padding = new System.Windows.Forms.Padding(3);
            this.tpTable.Size = new System.Drawing.Size(879, 484);
            this.tpTable.TabIndex = 1;
            this.tpTable.Text = "Table";
            this.tpTable.UseVisualStyleBackColor = true;
            // 
            // tpView
            // 
            this.tpView.Controls.Add(this.tcViewBusinessObjects);
            this.tpView.Location = new System.Drawing.Point(4, 22);
            this.tpView.Name = "tpView";
            this.tpView.Padding = new System.Windows.Forms.Padding(3);
            this.tpView.Size = new System.Drawing.Size(879, 484);
            this.tpView.TabIndex = 2;
            this.tpView.Text = "View";
            this.tpView.UseVisualStyleBackColor = true;
            // 
            // tcViewBusinessObjects
            // 
            this.tcViewBusinessObjects.Controls.Add(this.tpBusinessViewObjectClass);
            this.tcViewBusinessObjects.Controls.Add(this.tabPage4);
            this.tcViewBusinessObjects.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tcViewBusinessObjects.Location = new System.Drawing.Point(3, 3);
            this.tcViewBusinessObjects.Name = "tcViewBusinessObjects";
            this.tcViewBusinessObjects.SelectedIndex = 0;
            this.tcViewBusinessObjects.Size = new System.Drawing.Size(873, 478);
            this.tcViewBusinessObjects.TabIndex = 0;
            // 
            // tpBusinessViewObjectClass
            // 
            this.tpBusinessViewObjectClass.Controls.Add(this.txtBusinessViewObjectClass);
            this.tpBusinessViewObjectClass.Controls.Add(this.panel8);
            this.tpBusinessViewObjectClass.Location = new System.Drawing.Point(4, 22);
            this.tpBusinessViewObjectClass.Name = "tpBusinessViewObjectClass";
            this.tpBusinessViewObjectClass.Size = new System.Drawing.Size(865, 452);
            this.tpBusinessViewObjectClass.TabIndex = 0;
            this.tpBusinessViewObjectClass.Text = "Business View Object Class";
            this.tpBusinessViewObjectClass.UseVisualStyleBackColor = true;
            // 
            // txtBusinessViewObjectClass
            // 
            this.txtBusinessViewObjectClass.AutoScroll = true;
            this.txtBusinessViewObjectClass.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.txtBusinessViewObjectClass.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtBusinessViewObjectClass.Location = new System.Drawing.Point(0, 28);
            this.txtBusinessViewObjectClass.Name = "txtBusinessViewObjectClass";
            this.txtBusinessViewObjectClass.Size = new System.Drawing.Size(865, 424);
            this.txtBusinessViewObjectClass.TabIndex = 30;
            // 
            // panel8
            // 
            this.panel8.Controls.Add(this.btnCopyBusinessViewObjectClass);
            this.panel8.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel8.Location = new System.Drawing.Point(0, 0);
            this.panel8.Name = "panel8";
            this.panel8.Size = new System.Drawing.Size(865, 28);
            this.panel8.TabIndex = 31;
            // 
            // btnCopyBusinessViewObjectClass
            // 
            this.btnCopyBusinessViewObjectClass.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCopyBusinessViewObjectClass.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F);
            this.btnCopyBusinessViewObjectClass.Location = new System.Drawing.Point(3, 4);
            this.btnCopyBusinessViewObjectClass.Name = "btnCopyBusinessViewObjectClass";
            this.btnCopyBusinessViewObjectClass.Size = new System.Drawing.Size(100, 21);
            this.btnCopyBusinessViewObjectClass.TabIndex = 0;
            this.btnCopyBusinessViewObjectClass.Text = "Copy";
            this.btnCopyBusinessViewObjectClass.Click += new System.EventHandler(this.btnCopyBusinessViewObjectClass_Click);
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.txtIBusinessViewObjectInterface);
            this.tabPage4.Controls.Add(this.panel9);
            this.tabPage4.Location = new System.Drawing.Point(4, 22);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Size = new System.Drawing.Size(865, 452);
            this.tabPage4.TabIndex = 1;
            this.tabPage4.Text = "Business View Interface Class";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // txtIBusinessViewObjectInterface
            // 
            this.txtIBusinessViewObjectInterface.AutoScroll = true;
            this.txtIBusinessViewObjectInterface.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.txtIBusinessViewObjectInterface.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtIBusinessViewObjectInterface.Location = new System.Drawing.Point(0, 28);
            this.txtIBusinessViewObjectInterface.Name = "txtIBusinessViewObjectInterface";
            this.txtIBusinessViewObjectInterface.Size = new System.Drawing.Size(865, 424);
            this.txtIBusinessViewObjectInterface.TabIndex = 32;
            // 
            // panel9
            // 
            this.panel9.Controls.Add(this.btnCopyIBusinessViewObjectInterface);
            this.panel9.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel9.Location = new System.Drawing.Point(0, 0);
            this.panel9.Name = "panel9";
            this.panel9.Size = new System.Drawing.Size(865, 28);
            this.panel9.TabIndex = 33;
            // 
            // btnCopyIBusinessViewObjectInterface
            // 
            this.btnCopyIBusinessViewObjectInterface.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCopyIBusinessViewObjectInterface.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F);
            this.btnCopyIBusinessViewObjectInterface.Location = new System.Drawing.Point(3, 4);
            this.btnCopyIBusinessViewObjectInterface.Name = "btnCopyIBusinessViewObjectInterface";
            this.btnCopyIBusinessViewObjectInterface.Size = new System.Drawing.Size(100, 21);
            this.btnCopyIBusinessViewObjectInterface.TabIndex = 0;
            this.btnCopyIBusinessViewObjectInterface.Text = "Copy";
            this.btnCopyIBusinessViewObjectInterface.Click += new System.EventHandler(this.btnCopyIBusinessViewObjectInterface_Click);
            // 
            // tpFunctions
            // 
            this.tpFunctions.Controls.Add(this.txtFunction);
            this.tpFunctions.Controls.Add(this.panel10);
            this.tpFunctions.Location = new System.Drawing.Point(4, 22);
            this.tpFunctions.Name = "tpFunctions";
            this.tpFunctions.Padding = new System.Windows.Forms.Padding(3);
            this.tpFunctions.Size = new System.Drawing.Size(879, 484);
            this.tpFunctions.TabIndex = 3;
            this.tpFunctions.Text = "Functions";
            this.tpFunctions.UseVisualStyleBackColor = true;
            // 
            // txtFunction
            // 
            this.txtFunction.AutoScroll = true;
            this.txtFunction.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.txtFunction.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtFunction.Location = new System.Drawing.Point(3, 31);
            this.txtFunction.Name = "txtFunction";
            this.txtFunction.Size = new System.Drawing.Size(873, 450);
            this.txtFunction.TabIndex = 32;
            // 
            // panel10
            // 
            this.panel10.Controls.Add(this.btnCopyFunction);
            this.panel10.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel10.Location = new System.Drawing.Point(3, 3);
            this.panel10.Name = "panel10";
            this.panel10.Size = new System.Drawing.Size(873, 28);
            this.panel10.TabIndex = 33;
            // 
            // btnCopyFunction
            // 
            this.btnCopyFunction.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCopyFunction.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F);
            this.btnCopyFunction.Location = new System.Drawing.Point(3, 4);
            this.btnCopyFunction.Name = "btnCopyFunction";
            this.btnCopyFunction.Size = new System.Drawing.Size(100, 21);
            this.btnCopyFunction.TabIndex = 0;
            this.btnCopyFunction.Text = "Copy";
            this.btnCopyFunction.Click += new System.EventHandler(this.btnCopyFunction_Click);
            // 
            // tpProcedures
            // 
            this.tpProcedures.Controls.Add(this.txtProcedure);
            this.tpProcedures.Controls.Add(this.panel11);
            this.tpProcedures.Location = new System.Drawing.Point(4, 22);
            this.tpProcedures.Name = "tpProcedures";
            this.tpProcedures.Padding = new System.Windows.Forms.Padding(3);
            this.tpProcedures.Size = new System.Drawing.Size(879, 484);
            this.tpProcedures.TabIndex = 4;
            this.tpProcedures.Text = "Procedures";
            this.tpProcedures.UseVisualStyleBackColor = true;
            // 
            // txtProcedure
            // 
            this.txtProcedure.AutoScroll = true;
            this.txtProcedure.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.txtProcedure.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtProcedure.Location = new System.Drawing.Point(3, 31);
            this.txtProcedure.Name = "txtProcedure";
            this.txtProcedure.Size = new System.Drawing.Size(873, 450);
            this.txtProcedure.TabIndex = 34;
            // 
            // panel11
            // 
            this.panel11.Controls.Add(this.btnCopyProcedure);
            this.panel11.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel11.Location = new System.Drawing.Point(3, 3);
            this.panel11.Name = "panel11";
            this.panel11.Size = new System.Drawing.Size(873, 28);
            this.panel11.TabIndex = 35;
            // 
            // btnCopyProcedure
            // 
            this.btnCopyProcedure.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCopyProcedure.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F);
            this.btnCopyProcedure.Location = new System.Drawing.Point(3, 4);
            this.btnCopyProcedure.Name = "btnCopyProcedure";
            this.btnCopyProcedure.Size = new System.Drawing.Size(100, 21);
            this.btnCopyProcedure.TabIndex = 0;
            this.btnCopyProcedure.Text = "Copy";
            this.btnCopyProcedure.Click += new System.EventHandler(this.btnCopyProcedure_Click);
            // 
            // tpExtensionsClass
            // 
            this.tpExtensionsClass.Controls.Add(this.txtExtensionsClass);
            this.tpExtensionsClass.Controls.Add(this.panel12);
            this.tpExtensionsClass.Location = new System.Drawing.Point(4, 22);
            this.tpExtensionsClass.Margin = new System.Windows.Forms.Padding(0);
            this.tpExtensionsClass.Name = "tpExtensionsClass";
            this.tpExtensionsClass.Size = new System.Drawing.Size(865, 452);
            this.tpExtensionsClass.TabIndex = 8;
            this.tpExtensionsClass.Text = "Extensions Class";
            this.tpExtensionsClass.UseVisualStyleBackColor = true;
            // 
            // txtExtensionsClass
            // 
            this.txtExtensionsClass.AutoScroll = true;
            this.txtExtensionsClass.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.txtExtensionsClass.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtExtensionsClass.Location = new System.Drawing.Point(0, 28);
            this.txtExtensionsClass.Name = "txtExtensionsClass";
            this.txtExtensionsClass.Size = new System.Drawing.Size(865, 424);
            this.txtExtensionsClass.TabIndex = 35;
            // 
            // panel12
            // 
            this.panel12.Controls.Add(this.btnCopyExtentionsClass);
            this.panel12.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel12.Location = new System.Drawing.Point(0, 0);
            this.panel12.Name = "panel12";
            this.panel12.Size = new System.Drawing.Size(865, 28);
            this.panel12.TabIndex = 34;
            // 
            // btnCopyExtentionsClass
            // 
            this.btnCopyExtentionsClass.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCopyExtentionsClass.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F);
            this.btnCopyExtentionsClass.Location = new System.Drawing.Point(3, 4);
            this.btnCopyExtentionsClass.Name = "btnCopyExtentionsClass";
            this.btnCopyExtentionsClass.Size = new System.Drawing.Size(100, 21);
            this.btnCopyExtentionsClass.TabIndex = 0;
            this.btnCopyExtentionsClass.Text = "Copy";
            this.btnCopyExtentionsClass.Click += new System.EventHandler(this.btnCopyExtentionsClass_Click);
            // 
            // BusinessObjectControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tcSqlBusinessObjectCollection);
            this.Controls.Add(this.pnTop);
            this.Name = "BusinessObjectControl";
            this.Size = new System.Drawing.Size(887, 536);
            this.pnTop.ResumeLayout(false);
            this.tcConnectivity.ResumeLayout(false);
            this.tpConnectionClass.ResumeLayout(false);
            this.panel7.ResumeLayout(false);
            this.tpCommandClass.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.tpParametersClass.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.tpBusinessObjectInterface.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.tpBusinessComponet.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.tcTableBusinessObjects.ResumeLayout(false);
            this.tpBusinessObjectClass.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.tcSqlBusinessObjectCollection.ResumeLayout(false);
            this.tpConnectivity.ResumeLayout(false);
            this.tpBindings.ResumeLayout(false);
            this.panel6.ResumeLayout(false);
            this.tpTable.ResumeLayout(false);
            this.tpView.ResumeLayout(false);
            this.tcViewBusinessObjects.ResumeLayout(false);
            this.tpBusinessViewObjectClass.ResumeLayout(false);
            this.panel8.ResumeLayout(false);
            this.tabPage4.ResumeLayout(false);
            this.panel9.ResumeLayout(false);
            this.tpFunctions.ResumeLayout(false);
            this.panel10.ResumeLayout(false);
            this.tpProcedures.ResumeLayout(false);
            this.panel11.ResumeLayout(false);
            this.tpExtensionsClass.ResumeLayout(false);
            this.panel12.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Panel pnTop;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// These are the inner tabs of the Base Classes page: connection, command, parameters and
        /// extensions, each with its own pane.
        /// </summary>
        private System.Windows.Forms.TabControl tcConnectivity;
        private System.Windows.Forms.TabPage tpConnectionClass;
        private System.Windows.Forms.Panel panel7;
        private System.Windows.Forms.Button btnCopyConnectionClass;
        private System.Windows.Forms.TabPage tpCommandClass;
        private CodeText txtCommandClass;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button btnCopyCommandClass;
        private System.Windows.Forms.TabPage tpBusinessObjectInterface;
        private CodeText txtIBusinessTableObjectInterface;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnCopyIBusinessTableObjectInterface;
        /// <summary>
        /// InitializeComponent adds this page to the table tabs, and Reset takes it out again
        /// outside design mode.
        /// </summary>
        private System.Windows.Forms.TabPage tpBusinessComponet;
        private CodeText txtBusinessTableComponentClass;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Button btnCopyBusinessComponentClass;
        private System.Windows.Forms.TabControl tcTableBusinessObjects;
        private CodeText txtConnectionClass;
        /// <summary>
        /// This is the top-level tab control. The Enable properties insert and remove the Table,
        /// View, Functions and Procedures pages here, and no code in this class removes Base
        /// Classes or Bindings.
        /// </summary>
        private System.Windows.Forms.TabControl tcSqlBusinessObjectCollection;
        private System.Windows.Forms.TabPage tpConnectivity;
        private System.Windows.Forms.TabPage tpTable;
        private System.Windows.Forms.TabPage tpView;
        private System.Windows.Forms.TabControl tcViewBusinessObjects;
        private CodeText txtBusinessViewObjectClass;
        private System.Windows.Forms.TabPage tpBusinessObjectClass;
        private CodeText txtBusinessTableObjectClass;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Button btnCopyBusinessObjectClass;
        private System.Windows.Forms.TabPage tpBusinessViewObjectClass;
        private System.Windows.Forms.Panel panel8;
        private System.Windows.Forms.Button btnCopyBusinessViewObjectClass;
        /// <summary>
        /// Holds the view interface pane and its Copy button inside the View tabs.
        /// </summary>
        private System.Windows.Forms.TabPage tabPage4;
        private CodeText txtIBusinessViewObjectInterface;
        private System.Windows.Forms.Panel panel9;
        private System.Windows.Forms.Button btnCopyIBusinessViewObjectInterface;
        private System.Windows.Forms.TabPage tpFunctions;
        private CodeText txtFunction;
        private System.Windows.Forms.Panel panel10;
        private System.Windows.Forms.Button btnCopyFunction;
        private System.Windows.Forms.TabPage tpProcedures;
        private CodeText txtProcedure;
        private System.Windows.Forms.Panel panel11;
        private System.Windows.Forms.Button btnCopyProcedure;
        /// <summary>
        /// Raises ExportObjectsClicked and does not call ExportAllObjects itself.
        /// </summary>
        private System.Windows.Forms.Button btnExport;
        private System.Windows.Forms.TabPage tpBindings;
        /// <summary>
        /// ExportBusinessObjectBindingObjects and the bindings Copy button write their file from
        /// this pane.
        /// </summary>
        private CodeText txtBusinessTableObjectBinding;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Button btnCopyBusinessObjectBinding;
        private System.Windows.Forms.TabPage tpParametersClass;
        private CodeText txtParametersClass;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Button btnCopyParametersClass;
        /// <summary>
        /// Shows database.ProviderType for display only. Nothing in this class reads it back.
        /// </summary>
        private System.Windows.Forms.Label lblProvider;
        /// <summary>
        /// Its Text is the namespace that every template and code writer receives through
        /// DefaultNameSpace.
        /// </summary>
        private System.Windows.Forms.Label lblNameSpace;
        private System.Windows.Forms.TabPage tpExtensionsClass;
        private CodeText txtExtensionsClass;
        private System.Windows.Forms.Panel panel12;
        private System.Windows.Forms.Button btnCopyExtentionsClass;
    }
}
