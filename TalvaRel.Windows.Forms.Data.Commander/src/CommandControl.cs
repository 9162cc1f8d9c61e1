/*
 * A WinForms user control for writing SQL-like commands and running them against an iDatabase
 * connection, with syntax colouring, an object tree and an event log. Assigning Database resets
 * the UI, disposes the previously held connection, passes the new one to the execution control and
 * fills the command and database lists, then selects the database the connection already uses. The
 * constructor builds a regex that finds table names after "from", loads colouring rules from an
 * XML file into the command textbox and hides the database, table and column pickers. The
 * iDatabase field, commandFile and the firstConnection flag are state shared between the property
 * setters and ResetControls; the remaining helpers quote names for insertion, ask whether to save,
 * and draw separator lines in the log.
 */
namespace TalvaRel.Windows.Forms.Data.Commander
{
  using System;
  using System.IO;
  using System.Data;
  using System.Threading;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Windows.Forms;
  using System.Text.RegularExpressions;
  using System.Drawing;
  using TalvaRel;
  using TalvaRel.Data;
  using TalvaRel.Windows.Forms;
  using TalvaRel.Windows.Forms.Win32.SyntaxingTextbox;

  /// <summary>
  /// Class used to describe the Commander.CommandControl component.
  /// </summary>
  public partial class CommandControl : UserControl
  {
    #region Properties
    [Category("Components")]
    [DefaultValue(null)]
    [Browsable(false)]
    public iDatabase Database
    {
      get { return this.iDatabase; }
      set
      {
        // Assignments made in the designer are ignored, so no connection is opened or disposed at
        // design time.
        if (this.DesignMode) return;

        // Only a different instance triggers the switch; assigning the instance already held does
        // nothing and repopulates nothing.
        if (this.iDatabase != value)
        {
          // ResetControls runs first and also clears the command text, event log, command file and
          // every list before the new connection is wired in.
          this.ResetControls();

          if (this.iDatabase != null)
          {
            // The control owns the connection it holds and disposes it when replaced, not only
            // when the control itself goes away.
            this.iDatabase.Dispose();
            this.iDatabase.Disposed -= new EventHandler(this.iDatabase_Disposed);
            this.iDatabase = null;
          }
          this.iDatabase = value;
          if (this.iDatabase != null)
          {
            // The execution control is given the same instance, so both share one connection while
            // the Disposed subscription reports its disposal back here.
            this.iDatabase.Disposed += new EventHandler(this.iDatabase_Disposed);
            this.executionControl.Database = value;

            // The new-connection and clone-connection items and their separator show only while
            // some handler is attached to ConnectionRequest.
            this.newConnectionToolStripMenuItem.Visible = this.ConnectionRequest != null;
            this.cloneConnectionToolStripMenuItem.Visible = this.ConnectionRequest != null;
            this.toolStripSeparatorConnection.Visible = this.ConnectionRequest != null;

            // PopulateDatabases reads through a clone that the using block disposes afterwards;
            // PopulateCommands takes no connection argument.
            using (iDatabase db = (iDatabase)this.iDatabase.Clone())
            {
              this.PopulateCommands();
              this.PopulateDatabases(db);
            }

            // Picks the listed database whose name equals the connection's current database,
            // case-insensitively via ToLower; an item "Sales" matches a connection database
            // "SALES", and the first match wins.
            if (this.toolStripComboBoxDatabases.ComboBox.Items.Count > 0)
            {
              for (int i = 0; i < this.toolStripComboBoxDatabases.ComboBox.Items.Count; i++)
              {
                if (((iDatabase.Database)((BindingObject)this.toolStripComboBoxDatabases.ComboBox.Items[i]).Object).Name.ToLower() == this.Database.Connection.Database.ToLower())
                {
                  this.toolStripComboBoxDatabases.SelectedIndex = i;
                  break;
                }
              }
            }
            // When no name matched but exactly one database is listed, that one is selected
            // anyway.
            if (this.toolStripComboBoxDatabases.SelectedItem == null && this.toolStripComboBoxDatabases.ComboBox.Items.Count == 1)
              this.toolStripComboBoxDatabases.SelectedIndex = 0;
          }
          else if (this.executionControl.Database != null)
          {
            // Assigning null also disposes and clears the connection held by the execution
            // control.
            this.executionControl.Database.Dispose();
            this.executionControl.Database = null;
          }

          // Both pane toggle buttons stay disabled whenever no connection is held.
          this.toolStripButtonBrowsersPane.Enabled = this.iDatabase != null;
          this.toolStripButtonResultsPane.Enabled = this.iDatabase != null;
          // Only the first assignment that actually changes the connection collapses the results
          // pane; later assignments leave the pane as the user set it.
          if (firstConnection == true)
          {
            this.ToggleResultsPane(false);
            firstConnection = false;
          }
        }
      }
    }
    [Category("Components")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string ConnectionName
    {
      // Builds "DataSource\[Database]": data source srv01 with database Sales gives srv01\[Sales],
      // no data source gives \[Sales], no database gives just srv01, and no connection gives an
      // empty string.
      get
      {
        string connection = string.Empty;
        if (this.Database != null && this.Database.Connection != null)
        {
          if (!string.IsNullOrEmpty(this.Database.Connection.DataSource))
            connection = this.Database.Connection.DataSource;
          if (!string.IsNullOrEmpty(this.Database.Connection.Database))
            connection = connection + @"\[" + this.Database.Connection.Database + @"]";
        }
        return connection;
      }
    }
    /// <summary>
    /// Both the grid and the table come from whichever result the execution control currently has
    /// selected.
    /// </summary>
    [Category("Components")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public TalvaRel.Windows.Forms.DataGridView SelectedDataGrid
    {
      get { return this.executionControl.SelectedDataGridView; }
    }
    [Category("Components")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public DataTable SelectedDataTable
    {
      get { return this.executionControl.SelectedDataTable; }
    }
    [Category("Components")]
    public string CommandText
    {
      get { return this.txtCommand.Text; }
      set
      {
        // Identical text is not reassigned, leaving the textbox untouched.
        if (this.txtCommand.Text != value)
          this.txtCommand.Text = value;
      }
    }
    [Category("Components")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public FileInfo CommandFile
    {
      get { return this.commandFile; }
      set
      {
        // The field is set before OpenCommandFile runs, so CommandFile already returns the new
        // file during that call.
        this.commandFile = value;
        this.OpenCommandFile(value);
      }
    }
    [Category("Components")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Exception CommandException
    {
      // Cleared to null by ResetControls, so it reflects only errors since the last connection
      // change.
      get { return this.commandError; }
    }
    [Category("Components")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool UnSaved
    {
      // Unsaved state is read from the save menu item's Enabled flag rather than by comparing
      // text, so whatever enables that item marks the command as unsaved.
      get { return this.saveCommandFileToolStripMenuItem.Enabled; }
    }
    #endregion

    #region Private Fields & Constants
    /// <summary>
    /// SetNodeText appends this suffix while a node loads and strips it afterwards.
    /// </summary>
    protected const string tvObjNodeLoadingText = " (loading...)";

    /// <summary>
    /// Pairs of node name and display text; most pairs are identical, but the key nodes use spaced
    /// labels such as "Primary Keys".
    /// </summary>
    protected const string tvObjNodeTablesName = "Tables";
    protected const string tvObjNodeTablesLabel = "Tables";
    protected const string tvObjNodeViewsName = "Views";
    protected const string tvObjNodeViewsLabel = "Views";
    protected const string tvObjNodeFunctionsName = "Functions";
    protected const string tvObjNodeFunctionsLabel = "Functions";
    protected const string tvObjNodeProceduresName = "Procedures";
    protected const string tvObjNodeProceduresLabel = "Procedures";
    protected const string tvObjNodeTableColumnsName = "Columns";
    protected const string tvObjNodeTableColumnsLabel = "Columns";
    protected const string tvObjNodeTablePrimaryKeysName = "PrimaryKeys";
    protected const string tvObjNodeTablePrimaryKeysLabel = "Primary Keys";
    protected const string tvObjNodeTableForeignKeysName = "ForeignKeys";
    protected const string tvObjNodeTableForeignKeysLabel = "Foreign Keys";
    protected const string tvObjNodeTableIndexesName = "Indexes";
    protected const string tvObjNodeTableIndexesLabel = "Indexes";
    protected const string tvObjNodeHelpTextName = "HelpText";
    protected const string tvObjNodeParametersName = "Parameters";
    protected const string tvObjNodeParametersText = "Parameters";

    protected const string imgKeyNode = "Node";
    protected const string imgKeyPrimaryKey = "PrimaryKey";
    protected const string imgKeyUniqueKey = "UniqueKey";
    protected const string imgKeySqlScript = "SqlScript";
    protected const string imgKeyDataTables = "DataTables";
    protected const string imgKeyDataTable = "DataTable";
    protected const string imgKeyDataTableColumns = "DataTableColumns";
    protected const string imgKeyDataTablePK = "DataTablePK";
    protected const string imgKeyDataTableFK = "DataTableFK";
    protected const string imgKeyDataTableIX = "DataTableIX";
    protected const string imgKeyForeignKey = "ForeignKey";
    protected const string imgKeyIndex = "Index";
    protected const string imgKeyDataView = "DataView";
    protected const string imgKeyFunction = "Function";
    protected const string imgKeyInput = "Input";
    protected const string imgKeyOutput = "Output";
    protected const string imgKeyInputOutput = "InputOutput";
    protected const string imgKeyProcedure = "Procedure";
    protected const string imgKeyParameters = "Parameters";

    protected const string tvObjNodeSqlHelpTextLabel = "Get HelpText";

    /// <summary>
    /// The connection currently held; replaced and disposed only through the Database setter.
    /// </summary>
    private iDatabase iDatabase;

    private string commandFileText;
    private FileInfo commandFile;
    private Exception commandError;
    private object objLock = new object();

    /// <summary>
    /// Created once in the constructor and not changed afterwards in the code shown.
    /// </summary>
    private Regex regexSelectFromTable;

    private EventWaitHandle handleChanged;
    private iDatabase.TableCollection tables;
    private iDatabase.ViewCollection views;
    private iDatabase.FunctionCollection functions;
    private iDatabase.ProcedureCollection procedures;

    private ITimedExecution timedExecution;
    private TimedExecutions timedExecutions;

    /// <summary>
    /// Stays true until the first connection change has collapsed the results pane once.
    /// </summary>
    private bool firstConnection = true;
    private DateTime executionStartedAt = DateTime.Now;
    private DateTime executionCompletedAt = DateTime.Now;
    private TimeSpan executionTimeSpan = new TimeSpan(0);
    #endregion

    #region Constructors
    public CommandControl()
    {
      this.InitializeComponent();
      // The whole control starts disabled.
      this.Enabled = false;

      // The lookbehind needs "from" plus whitespace, then an optional schema (word characters and
      // one dot), then either a bracketed name (TableQ) or a bare run without whitespace or
      // semicolons (TableN). "select * from dbo.[Order Details]" gives Schema "dbo." and Table
      // "[Order Details]"; "from Customers;" gives Table "Customers". No IgnoreCase option is
      // passed, so only lowercase "from" matches.
      this.regexSelectFromTable = new Regex(@"(?<=(?:from)\s+)(?:(?'Schema'\w+[.]{1}){0,1})(?'Table'(?'TableQ'\[{1}(?:[^\]]+)+\]{1})|(?'TableN'[^\[\s;]?[^\s;]*[^\s;\]]?))");

      this.tvDbObjects.TreeViewNodeSorter = new DatabaseObjectNodeSorter();
      // This static Control setting affects every control in the process, making calls from a
      // non-UI thread throw instead of passing silently.
      CommandControl.CheckForIllegalCrossThreadCalls = true;
      // ResetControls must run before SetCommandSyntaxing, since it clears the command text the
      // colouring applies to.
      this.ResetControls();
      this.SetCommandSyntaxing();

      // The database, table and column pickers start hidden, the same state ResetControls leaves
      // them in.
      this.toolStripLabelDatabases.Visible = false;
      this.toolStripComboBoxDatabases.Visible = false;
      this.toolStripButtonDatabases.Visible = false;
      this.toolStripButtonDatabasesRefresh.Visible = false;
      this.toolStripSeparatorDatabases.Visible = false;
      this.toolStripLabelTables.Visible = false;
      this.toolStripComboBoxTables.Visible = false;
      this.toolStripButtonTables.Visible = false;
      this.toolStripButtonTablesRefresh.Visible = false;
      this.toolStripSeparatorTables.Visible = false;
      this.toolStripLabelTableColumns.Visible = false;
      this.toolStripComboBoxTableColumns.Visible = false;
      this.toolStripButtonTableColumns.Visible = false;
      this.toolStripButtonTableColumnsRefresh.Visible = false;
      this.toolStripSeparatorTableColumns.Visible = false;
      this.toolStripMenuItemCommands.Enabled = false;

      // Long commands scroll horizontally instead of wrapping, and the caret starts at the end of
      // the text with focus in the box.
      this.txtCommand.WordWrap = false;
      this.txtCommand.ScrollBars = RichTextBoxScrollBars.Both;
      this.txtCommand.SelectionStart = this.txtCommand.Text.Length;
      this.txtCommand.SelectionLength = 0;
      this.txtCommand.Select();
      this.txtCommand.Focus();
      // Both panes start collapsed; the pane buttons stay disabled until a connection is assigned.
      this.ToggleBrowserPane(false);
      this.ToggleResultsPane(false);

      // A manual-reset event that starts unsignalled; once set, it stays set until explicitly
      // reset.
      this.handleChanged = new EventWaitHandle(false, EventResetMode.ManualReset);
      this.HandleCreated += new EventHandler(this.CommandControl_HandleCreated);
      this.HandleDestroyed += new EventHandler(this.CommandControl_HandleDestroyed);

      // Mono's textbox gets no drag events unless it allows drops (the Windows one takes drops
      // through EnableAutoDragDrop).
      if (Type.GetType("Mono.Runtime") != null)
        this.txtCommand.AllowDrop = true;
      this.txtCommand.DragEnter += new DragEventHandler(this.txtCommand_DragEnter);
      this.txtCommand.DragDrop += new DragEventHandler(this.txtCommand_DragDrop);
      this.txtCommand.AutoCompleteRequest += this.txtCommand_AutoCompleteRequest;
    }
    #endregion

    #region Node Methods
    /// <summary>
    /// Loading appends the suffix; otherwise exactly one trailing suffix is removed. Two loading
    /// calls in a row add it twice, and a single non-loading call removes only one.
    /// </summary>
    private void SetNodeText(TreeNode node, bool loading)
    {
      if (loading)
      {
        node.Text += tvObjNodeLoadingText;
      }
      else
      {
        if (node.Text.EndsWith(tvObjNodeLoadingText))
          node.Text = node.Text.Substring(0, node.Text.Length - tvObjNodeLoadingText.Length);
      }
      // DoEvents processes pending window messages so the changed text can paint while the caller
      // keeps the UI thread busy; it can also run queued input re-entrantly.
      Application.DoEvents();
    }
    #endregion

    #region Private Methods
    private void ResetControls()
    {
      // The command file is cleared directly, without going through the CommandFile setter, so
      // nothing is opened.
      this.commandError = null;
      this.commandFile = null;
      this.executionStartedAt = DateTime.Now;
      this.executionCompletedAt = DateTime.Now;
      this.executionTimeSpan = new TimeSpan(0);

      this.toolStripButtonExecute.Enabled = false;
      this.toolStripButtonAbort.Enabled = false;
      this.txtCommand.Text = string.Empty;
      this.txtEventLog.Text = string.Empty;

      this.tsTablesCount.Visible = false;
      this.tsTablesCount.Text = "0";
      this.tsTablesLabel.Visible = this.tsTablesCount.Visible;
      this.tsTablesSeperator.Visible = this.tsTablesCount.Visible;
      this.tsColumnsCount.Text = "0";
      this.tsRowsCount.Text = "0";

      this.toolStripMenuItemCommands.DropDownItems.Clear();
      this.toolStripMenuItemCommands.Visible = false;

      this.toolStripMenuItemFunctions.DropDownItems.Clear();
      this.toolStripMenuItemFunctions.Visible = false;

      this.toolStripMenuItemProcedures.DropDownItems.Clear();
      this.toolStripMenuItemProcedures.Visible = false;

      this.toolStripMenuItemTables.DropDownItems.Clear();
      this.toolStripMenuItemTables.Enabled = false;

      this.toolStripMenuItemViews.DropDownItems.Clear();
      this.toolStripMenuItemViews.Enabled = false;

      this.toolStripComboBoxDatabases.ComboBox.Items.Clear();
      this.toolStripLabelDatabases.Visible = false;
      this.toolStripComboBoxDatabases.Visible = false;
      this.toolStripButtonDatabases.Visible = false;
      this.toolStripButtonDatabasesRefresh.Visible = false;
      this.toolStripSeparatorDatabases.Visible = false;

      this.toolStripComboBoxTables.ComboBox.Items.Clear();
      this.toolStripComboBoxTables.Text = string.Empty;
      this.toolStripLabelTables.Visible = false;
      this.toolStripComboBoxTables.Visible = false;
      this.toolStripButtonTables.Visible = false;
      this.toolStripButtonTablesRefresh.Visible = false;
      this.toolStripSeparatorTables.Visible = false;

      this.toolStripComboBoxTableColumns.ComboBox.Items.Clear();
      this.toolStripComboBoxTableColumns.Text = string.Empty;
      this.toolStripLabelTableColumns.Visible = false;
      this.toolStripComboBoxTableColumns.Visible = false;
      this.toolStripButtonTableColumns.Visible = false;
      this.toolStripButtonTableColumnsRefresh.Visible = false;
      this.toolStripSeparatorTableColumns.Visible = false;
      this.toolStripButtonBrowsersPane.Enabled = false;
      this.toolStripButtonResultsPane.Enabled = false;

      // Collapses the lower panel of the query/data splitter, hiding the results until a later
      // step shows them again.
      this.spltCntQueryData.Panel2Collapsed = true;

      // The tree uses a font one point smaller than the control's, and a new Font is made on each
      // reset.
      this.tvDbObjects.Font = new Font(this.Font.FontFamily, this.Font.Size - 1);
      this.tvDbObjects.Nodes.Clear();

      this.txtCommand.Invalidate();
    }
    private void SetCommandSyntaxing()
    {
      // Clearing first means a repeated call does not duplicate rules; in design mode the lists
      // are simply left empty.
      this.txtCommand.AutoCompleteList.Clear();
      this.txtCommand.SyntaxDescriptors.Clear();
      this.txtCommand.Seperators.Clear();

      if (this.DesignMode) return;

      // The rules live in the common application-data folder; a copy beside the executable is
      // moved there once, but only if no copy exists there yet.
      DirectoryInfo appData = TalvaRel.AppData.GetDirectory(TalvaRel.AppData.Location.Common, true);
      FileInfo fileUserSettings = new FileInfo(appData.FullName + "\\SyntaxFormating.xml");
      FileInfo fileLocalSettings = new FileInfo(System.Windows.Forms.Application.StartupPath + "\\SyntaxFormating.xml");

      if (fileLocalSettings.Exists && !fileUserSettings.Exists)
      {
        fileLocalSettings.MoveTo(fileUserSettings.FullName);
        fileUserSettings = new FileInfo(fileUserSettings.FullName);
      }

      System.Xml.XmlDocument document = new System.Xml.XmlDocument();
      // The stored file is read only when its write time is later than the executable's last
      // access time; otherwise the embedded resource of the same name is loaded, written over the
      // file, and stamped with that access time.
      if (fileUserSettings.Exists && fileUserSettings.LastWriteTime > File.GetLastAccessTime(System.Windows.Forms.Application.ExecutablePath))
        document.Load(fileUserSettings.FullName);
      else
      {
        document.Load(TalvaRel.Resources.GetStream(fileUserSettings.Name));
        fileUserSettings = TalvaRel.Resources.SaveToFile(fileUserSettings.Name, fileUserSettings, true);
        fileUserSettings.LastWriteTime = File.GetLastAccessTime(System.Windows.Forms.Application.ExecutablePath);
      }

      // CR, LF and tab are always separators, added before any that come from the XML.
      this.txtCommand.Seperators.Add('\r');
      this.txtCommand.Seperators.Add('\n');
      this.txtCommand.Seperators.Add('\t');

      // Each child of Formating/Seperators adds its char attribute; Convert.ToChar throws
      // FormatException unless that value is exactly one character.
      foreach (System.Xml.XmlNode node in document.SelectSingleNode("Formating/Seperators").ChildNodes)
      {
        if (node.Attributes["char"].Value != null)
          this.txtCommand.Seperators.Add(Convert.ToChar(node.Attributes["char"].Value));
      }

      // Each command group gives a colour by name (Color.FromName) and an autocomplete flag to all
      // its token children; every non-empty token is registered case-insensitively as running to
      // end of line. Each group node needs both attributes present.
      foreach (System.Xml.XmlNode node in document.SelectSingleNode("Formating/Commands").ChildNodes)
      {
        Color color = node.Attributes["color"].Value != null ? Color.FromName(node.Attributes["color"].Value) : this.txtCommand.ForeColor;
        bool useForAutoComplete = node.Attributes["useForAutoComplete"].Value != null ? bool.Parse(node.Attributes["useForAutoComplete"].Value) : false;

        foreach (System.Xml.XmlNode childNode in node.ChildNodes)
        {
          string value = childNode.Attributes["token"].Value != null ? childNode.Attributes["token"].Value : "";
          if (!string.IsNullOrEmpty(value))
            this.txtCommand.AddSyntaxDescriptor(SyntaxRecognition.RecognizeTokenIgnoreCase, value, SyntaxType.ToEOL, color, null, useForAutoComplete);
        }
      }

      foreach (System.Xml.XmlNode node in document.SelectSingleNode("Formating/Descriptors").ChildNodes)
      {
        // Enum.Parse matches the attribute names case-sensitively and throws on an unknown value,
        // so one bad descriptor stops the whole load.
        SyntaxRecognition recognition = (SyntaxRecognition)Enum.Parse(typeof(SyntaxRecognition), node.Attributes["SyntaxRecognition"].Value);
        SyntaxType type = (SyntaxType)Enum.Parse(typeof(SyntaxType), node.Attributes["SyntaxType"].Value);
        Color color = node.Attributes["color"].Value != null ? Color.FromName(node.Attributes["color"].Value) : this.txtCommand.ForeColor;

        // Open/close Block rules need both opentoken and closetoken text, other open/close rules
        // one token, and regex rules a regextoken; recognitions not listed in the switch are
        // ignored.
        switch (recognition)
        {
          case SyntaxRecognition.RecognizeOpenCloseToken:
          {
            if (type == SyntaxType.Block)
            {
              string token = node.SelectSingleNode("opentoken").FirstChild.Value != null ?
                              node.SelectSingleNode("opentoken").FirstChild.Value : string.Empty;
              string closetoken = node.SelectSingleNode("closetoken") != null ?
                              node.SelectSingleNode("closetoken").FirstChild.Value : string.Empty;

              if (!string.IsNullOrEmpty(token) && !string.IsNullOrEmpty(closetoken))
                this.txtCommand.AddSyntaxDescriptor(recognition, token, type, closetoken, color, null, false);
            }
            else
            {
              string token = node.SelectSingleNode("token").FirstChild.Value != null ?
                              node.SelectSingleNode("token").FirstChild.Value : string.Empty;
              if (!string.IsNullOrEmpty(token))
                this.txtCommand.AddSyntaxDescriptor(recognition, token, type, color, null, false);
            }
            break;
          }
          case SyntaxRecognition.RecognizeRegularExpression:
          {
            string regextoken = node.SelectSingleNode("regextoken").FirstChild.Value != null ? node.SelectSingleNode("regextoken").FirstChild.Value : string.Empty;
            if (!string.IsNullOrEmpty(regextoken))
              this.txtCommand.AddSyntaxDescriptor(recognition, regextoken, type, color, null, false);
            break;
          }
        }
      }
    }
    /// <summary>
    /// One surrounding bracket pair is stripped, and a name without a space is returned bare.
    /// Otherwise brackets and spacing depend on the characters around the selection: with "select *
    /// from " and the caret at the end, "Order Details" becomes "[Order Details]"; with the caret
    /// directly before "where", it becomes "[Order Details] ".
    /// </summary>
    private string QuoteStringToInsertIntoCommand(string String)
    {
      char before = ' ';
      char after = ' ';

      string str = String;

      if (str.StartsWith("[")) str = str.Remove(0, 1);
      if (str.EndsWith("]")) str = str.Substring(0, str.Length - 1);

      if (!str.Contains(" ")) return str;

      // An empty command box takes the name fully bracketed, with no look at neighbouring
      // characters.
      if (this.txtCommand.Text.Length > 0)
      {
        if (this.txtCommand.SelectionStart > 0)
          before = this.txtCommand.Text[this.txtCommand.SelectionStart - 1];
        if (this.txtCommand.SelectionStart + this.txtCommand.SelectionLength < this.txtCommand.Text.Length)
          after = this.txtCommand.Text[this.txtCommand.SelectionStart + this.txtCommand.SelectionLength];

        if (before != '[' && before != '\'')
          str = str.StartsWith("[") ? str : "[" + str;
        else if (before == ']')
          str = "," + str;

        if (after != ']' && after != '\'')
          str += str.EndsWith("]") ? "" : "]";

        // A trailing space is added only when the next character is not a space, bracket, comma,
        // dot or quote and the previous character is not a quote.
        if (after != ' ' && after != ']' && after != ',' && after != '.' && before != '\'' && after != '\'')
          str += " ";
      }
      else
        str = "[" + str + "]";

      return str;
    }
    private DialogResult PromptForCommandFileSave()
    {
      // Returns Yes, No or Cancel for the caller to act on; the caption is the connection name,
      // and when a file is set the message starts with its folder and file name.
      return MessageBox.Show(this.FindForm(),
        (this.CommandFile != null ? this.CommandFile.Directory.Name + "\\" + this.CommandFile.Name + TalvaRel.Environment.NewLine + TalvaRel.Environment.NewLine : string.Empty) + "Do you want to save the command text?",
        this.ConnectionName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
    }
    private void InsertEventLogHorizontalLine()
    {
      // Returns at once if the log is being disposed; an ObjectDisposedException raised during
      // drawing is swallowed, and layout is resumed in either case.
      if (this.txtEventLog.Disposing) return;

      try
      {
        this.txtEventLog.SuspendLayout();
        // The caret moves to the end with an empty selection, so the newline and image are
        // appended after the existing text instead of replacing a selection.
        this.txtEventLog.SelectionLength = 0;
        this.txtEventLog.SelectionStart = this.txtEventLog.Text.Length;
        this.txtEventLog.SelectionLength = 0;

        // A newline precedes the line only when the log already has text, so an empty log starts
        // with the line itself.
        if (this.txtEventLog.Text.Length > 0)
          this.txtEventLog.AppendText(TalvaRel.Environment.NewLine);

        // The line is as wide as the log minus the scrollbar width and an 8-pixel margin, and is
        // drawn as two rows: silver over black. It is at least one pixel wide: a log in the
        // collapsed results pane can be narrower than the margins (Mono lays it out that way),
        // and a bitmap of no width cannot be made.
        Image horizontalLine = new Bitmap(Math.Max(1, this.txtEventLog.Width - SystemInformation.VerticalScrollBarWidth - 8), 2);
        Graphics g = Graphics.FromImage(horizontalLine);
        g.DrawLine(Pens.Silver, 0, 0, horizontalLine.Width, 0);
        g.DrawLine(Pens.Black, 0, 1, horizontalLine.Width, 1);
        this.txtEventLog.InsertImage(horizontalLine);

        // The caret is returned to the end, placing it after the inserted image.
        this.txtEventLog.SelectionLength = 0;
        this.txtEventLog.SelectionStart = this.txtEventLog.Text.Length;
        this.txtEventLog.SelectionLength = 0;
      }
      catch (ObjectDisposedException) { return; }
      finally
      {
        this.txtEventLog.ResumeLayout();
      }
    }
    #endregion
  }
}
