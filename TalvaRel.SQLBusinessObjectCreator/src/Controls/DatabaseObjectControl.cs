/*
 * Shows a database's tables, views, functions and procedures on four tabs of a WinForms user
 * control. InitializeControl stores a Database and binds each tab's drop-down to one of its
 * collections. Choosing an item fills that tab's body and raises a matching change event: a column
 * grid for tables and views, or the object's HelpText for functions and procedures. Switching tabs
 * raises ObjectTypeSelectionChanged, then re-raises the change event for that tab's current
 * selection. The Enable* properties add or remove tab pages while keeping the order Tables, Views,
 * Functions, Procedures.
 */
using System;
using System.Drawing;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;
using System.Linq;

using TalvaRel.SQLBusinessObjectCreator.Data;

namespace TalvaRel.SQLBusinessObjectCreator.Controls
{
    public class DatabaseObjectControl : System.Windows.Forms.UserControl
    {
        #region Control Declarations

        /// <summary>
        /// Holds null until InitializeControl assigns it; while it is null, each List* method binds
        /// its combo box to a null DataSource, so the drop-downs are empty.
        /// </summary>
        private TalvaRel.SQLBusinessObjectCreator.Data.Database database;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListView lvTableColumns;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ColumnHeader chOrdinalValue;
        private System.Windows.Forms.ColumnHeader chName;
        private System.Windows.Forms.ColumnHeader chDataType;
        private System.Windows.Forms.ColumnHeader chMaxLength;
        private System.Windows.Forms.ColumnHeader chIsNullAble;
        private System.Windows.Forms.ColumnHeader chDefaultValue;
        private System.Windows.Forms.ColumnHeader chNumericScale;
        private System.Windows.Forms.ColumnHeader chNumericPrecision;
        private System.Windows.Forms.ColumnHeader chIsIdentity;
        private System.Windows.Forms.ColumnHeader chIsPrimaryKey;
        private System.Windows.Forms.ColumnHeader chIsForeignKey;
        private System.Windows.Forms.Panel pnlTableInfo;
        private System.Windows.Forms.Panel pnlTableSelection;

        private System.Windows.Forms.TabControl tcDatabaseObjects;
        private System.Windows.Forms.TabPage tpTables;
        private System.Windows.Forms.TabPage tpViews;
        private System.Windows.Forms.ComboBox cbTables;
        private System.Windows.Forms.Panel pnlViewSelection;
        private System.Windows.Forms.ListView lvViews;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private System.Windows.Forms.ColumnHeader columnHeader7;
        private System.Windows.Forms.ColumnHeader columnHeader8;
        private System.Windows.Forms.ColumnHeader columnHeader9;
        private System.Windows.Forms.ColumnHeader columnHeader10;
        private System.Windows.Forms.ColumnHeader columnHeader11;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cbViews;
        private System.Windows.Forms.ListView lvViewColumns;
        private System.Windows.Forms.TabPage tpFunctions;
        private System.Windows.Forms.Panel pnlFunctionSelection;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox cbFunctions;
        /// <summary>
        /// Receives the selected function's HelpText text when a function is chosen.
        /// </summary>
        private CodeText txtUserScalarFunction;
        private System.Windows.Forms.TabPage tpProcedures;
        /// <summary>
        /// Receives the selected procedure's HelpText text when a procedure is chosen.
        /// </summary>
        private CodeText txtProcedure;
        private System.Windows.Forms.Panel pnlProcedureSelection;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cbProcedures;
        #endregion Control Declarations

        #region Constructor

        /// <summary>
        /// Only builds the child controls; no data is shown until InitializeControl is called with
        /// a Database.
        /// </summary>
        public DatabaseObjectControl()
            : base()
        {
            this.InitializeComponent();
        }
        #endregion Constructor

        #region Properties

        [Browsable(false)]
        public bool EnableTables
        {
            // Reports whether the Tables page is currently in the tab collection, not whether it
            // is visible or selected.
            get { return tcDatabaseObjects.TabPages.Contains(tpTables); }
            set
            {
                // Tables always goes to the front, so no search for neighbouring pages is needed.
                var _index = 0;

                if (value && !tcDatabaseObjects.TabPages.Contains(tpTables))
                {
                    // Place the tables tab in the first position.
                    tcDatabaseObjects.TabPages.Insert(_index, tpTables);
                }
                else if (!value)
                {
                    tcDatabaseObjects.TabPages.Remove(tpTables);
                }
            }
        }

        [Browsable(false)]
        public bool EnableViews
        {
            get { return tcDatabaseObjects.TabPages.Contains(tpViews); }
            set
            {
                // Views belongs right after Tables. If Tables is absent, IndexOf returns -1 and
                // the index becomes 0. Example: pages [Tables, Functions] give 0+1 = 1, so Views
                // lands between them.
                var _index = tcDatabaseObjects.TabPages.IndexOf(this.tpTables) + 1;

                if (value && !tcDatabaseObjects.TabPages.Contains(tpViews))
                {
                    // Math.Min keeps the insert position within 0..Count, the range
                    // TabPages.Insert accepts.
                    tcDatabaseObjects.TabPages.Insert(Math.Min(_index, tcDatabaseObjects.TabPages.Count), tpViews);
                }
                else if (!value)
                {
                    tcDatabaseObjects.TabPages.Remove(this.tpViews);
                }
            }
        }

        [Browsable(false)]
        public bool EnableFunctions
        {
            get { return tcDatabaseObjects.TabPages.Contains(tpFunctions); }
            set
            {
                // Functions goes after whichever of Tables and Views sits later. A missing page
                // contributes -1+1 = 0. Example: [Tables, Views, Procedures] gives max(1, 2) = 2,
                // so Functions is inserted before Procedures.
                var _index = tcDatabaseObjects.TabPages.IndexOf(this.tpTables) + 1;
                _index = Math.Max(_index, tcDatabaseObjects.TabPages.IndexOf(this.tpViews) + 1);

                if (value && !tcDatabaseObjects.TabPages.Contains(tpFunctions))
                {
                    tcDatabaseObjects.TabPages.Insert(Math.Min(_index, tcDatabaseObjects.TabPages.Count), tpFunctions);
                }
                else if (!value)
                {
                    tcDatabaseObjects.TabPages.Remove(this.tpFunctions);
                }
            }
        }

        [Browsable(false)]
        public bool EnableProcedures
        {
            get { return tcDatabaseObjects.TabPages.Contains(tpProcedures); }
            set
            {
                // Procedures goes after the last present page among Tables, Views and Functions.
                // With none of them present, every term is 0 and it becomes the first tab.
                var _index = tcDatabaseObjects.TabPages.IndexOf(this.tpTables) + 1;
                _index = Math.Max(_index, tcDatabaseObjects.TabPages.IndexOf(this.tpViews) + 1);
                _index = Math.Max(_index, tcDatabaseObjects.TabPages.IndexOf(this.tpFunctions) + 1);

                if (value && !tcDatabaseObjects.TabPages.Contains(tpProcedures))
                {
                    tcDatabaseObjects.TabPages.Insert(Math.Min(_index, tcDatabaseObjects.TabPages.Count), tpProcedures);
                }
                else if (!value)
                {
                    tcDatabaseObjects.TabPages.Remove(this.tpProcedures);
                }
            }
        }

        /// <summary>
        /// When nothing is selected, returns a newly constructed Table rather than null. The
        /// selection handlers tell that placeholder apart from a real item only by checking its
        /// Name for null or empty.
        /// </summary>
        [Browsable(false)]
        public TalvaRel.SQLBusinessObjectCreator.Data.Table SelectedTable
        {
            get
            {
                if (cbTables.SelectedItem != null)
                {
                    return ((TalvaRel.SQLBusinessObjectCreator.Data.Table)cbTables.SelectedItem);
                }
                else
                {
                    return new TalvaRel.SQLBusinessObjectCreator.Data.Table();
                }
            }
        }

        /// <summary>
        /// Views are modelled with the same Table type as tables, so this mirrors SelectedTable but
        /// reads cbViews.
        /// </summary>
        [Browsable(false)]
        public TalvaRel.SQLBusinessObjectCreator.Data.Table SelectedView
        {
            get
            {
                if (cbViews.SelectedItem != null)
                {
                    return ((TalvaRel.SQLBusinessObjectCreator.Data.Table)cbViews.SelectedItem);
                }
                else
                {
                    return new TalvaRel.SQLBusinessObjectCreator.Data.Table();
                }
            }
        }

        /// <summary>
        /// Returns the bound Function, or a new empty Function when the drop-down has no selection.
        /// </summary>
        [Browsable(false)]
        public TalvaRel.SQLBusinessObjectCreator.Data.Function SelectedFunction
        {
            get
            {
                if (cbFunctions.SelectedItem != null)
                {
                    return ((TalvaRel.SQLBusinessObjectCreator.Data.Function)cbFunctions.SelectedItem);
                }
                else
                {
                    return new TalvaRel.SQLBusinessObjectCreator.Data.Function();
                }
            }
        }

        /// <summary>
        /// Returns the bound Procedure, or a new empty Procedure when the drop-down has no
        /// selection.
        /// </summary>
        [Browsable(false)]
        public TalvaRel.SQLBusinessObjectCreator.Data.Procedure SelectedProcedure
        {
            get
            {
                if (cbProcedures.SelectedItem != null)
                {
                    return ((TalvaRel.SQLBusinessObjectCreator.Data.Procedure)cbProcedures.SelectedItem);
                }
                else
                {
                    return new TalvaRel.SQLBusinessObjectCreator.Data.Procedure();
                }
            }
        }
        #endregion Properties

        #region Methods

        private void ListTables()
        {
            // The grid is cleared up front because the handler called at the end leaves it
            // untouched when no table is selected.
            this.lvTableColumns.Items.Clear();
            Application.DoEvents();
            this.cbTables.DataSource = this.database == null ? null : this.database.Tables;
            // Items are shown and keyed by their DisplayName property. These names are set after
            // DataSource, so they apply to the newly bound list.
            this.cbTables.ValueMember = "DisplayName";
            this.cbTables.DisplayMember = "DisplayName";
            Application.DoEvents();
            // Binding a list can select an item automatically; setting -1 makes a fresh binding
            // start with no table chosen.
            cbTables.SelectedIndex = -1;
            // Called directly because SelectionChangeCommitted is raised only by user interaction,
            // not by setting SelectedIndex in code.
            this.cbTables_SelectionChangeCommitted(this.cbTables, new EventArgs());
        }

        private void ListViews()
        {
            // Same sequence as ListTables, applied to the views drop-down and the view column
            // grid.
            this.lvViewColumns.Items.Clear();
            Application.DoEvents();
            cbViews.DataSource = this.database == null ? null : this.database.Views;
            cbViews.ValueMember = "DisplayName";
            cbViews.DisplayMember = "DisplayName";
            Application.DoEvents();
            cbViews.SelectedIndex = -1;
            cbViews_SelectionChangeCommitted(this.cbViews, new EventArgs());
        }

        /// <summary>
        /// Rebinds the functions drop-down with no selection. Unlike the table and view lists,
        /// nothing is cleared here first.
        /// </summary>
        private void ListFunctions()
        {
            Application.DoEvents();
            cbFunctions.DataSource = this.database == null ? null : this.database.Functions;
            cbFunctions.ValueMember = "DisplayName";
            cbFunctions.DisplayMember = "DisplayName";
            Application.DoEvents();
            cbFunctions.SelectedIndex = -1;
            cbFunctions_SelectionChangeCommitted(this.cbFunctions, new EventArgs());
        }

        /// <summary>
        /// Rebinds the procedures drop-down with no selection, mirroring ListFunctions.
        /// </summary>
        private void ListProcedures()
        {
            Application.DoEvents();
            cbProcedures.DataSource = this.database == null ? null : this.database.Procedures;
            cbProcedures.ValueMember = "DisplayName";
            cbProcedures.DisplayMember = "DisplayName";
            Application.DoEvents();
            cbProcedures.SelectedIndex = -1;
            this.cbProcedures_SelectionChangeCommitted(this.cbProcedures, new EventArgs());
        }

        /// <summary>
        /// Fills the table grid with one row per column of the given Table, which must be non-null.
        /// Each row starts with the ordinal and then has ten sub-items in the same order as the
        /// chOrdinalValue..chIsForeignKey headers. BeginUpdate/EndUpdate keep the grid from
        /// repainting after every added row.
        /// </summary>
        private void ListTableColumns(Table Table)
        {
            Application.DoEvents();
            this.lvTableColumns.BeginUpdate();

            this.lvTableColumns.Items.Clear();

            foreach (Column _colDeclaration in Table.Columns)
            {
                // The ordinal becomes the row's first cell, so the row for the column at position
                // 3 starts with "3".
                var _listItem = new ListViewItem(_colDeclaration.OrdinalPosition.ToString());

                _listItem.SubItems.Add(_colDeclaration.Name);
                _listItem.SubItems.Add(_colDeclaration.DbType.ToString());
                _listItem.SubItems.Add(_colDeclaration.MaxLength);
                _listItem.SubItems.Add(_colDeclaration.IsNullAble.ToString());
                _listItem.SubItems.Add(_colDeclaration.DefaultValue);
                _listItem.SubItems.Add(_colDeclaration.NumericScale);
                _listItem.SubItems.Add(_colDeclaration.NumericPrecision);
                _listItem.SubItems.Add(_colDeclaration.IsIdentity.ToString());
                _listItem.SubItems.Add(_colDeclaration.IsPrimaryKey.ToString());
                _listItem.SubItems.Add(_colDeclaration.IsForeignKey.ToString());

                _listItem.Checked = true;
                // Tag keeps the Column object itself, so callers can get the model back from a row
                // without parsing its text.
                _listItem.Tag = _colDeclaration;
                this.lvTableColumns.Items.Add(_listItem);
            }

            this.lvTableColumns.EndUpdate();
            Application.DoEvents();
        }

        /// <summary>
        /// Same row layout as ListTableColumns, written to lvViewColumns. Its columnHeader1..11
        /// headers follow the same order.
        /// </summary>
        private void ListViewColumns(Table View)
        {
            Application.DoEvents();
            this.lvViewColumns.BeginUpdate();

            this.lvViewColumns.Items.Clear();

            foreach (Column _colDeclaration in View.Columns)
            {
                var _listItem = new ListViewItem(_colDeclaration.OrdinalPosition.ToString());

                _listItem.SubItems.Add(_colDeclaration.Name);
                _listItem.SubItems.Add(_colDeclaration.DbType.ToString());
                _listItem.SubItems.Add(_colDeclaration.MaxLength);
                _listItem.SubItems.Add(_colDeclaration.IsNullAble.ToString());
                _listItem.SubItems.Add(_colDeclaration.DefaultValue);
                _listItem.SubItems.Add(_colDeclaration.NumericScale);
                _listItem.SubItems.Add(_colDeclaration.NumericPrecision);
                _listItem.SubItems.Add(_colDeclaration.IsIdentity.ToString());
                _listItem.SubItems.Add(_colDeclaration.IsPrimaryKey.ToString());
                _listItem.SubItems.Add(_colDeclaration.IsForeignKey.ToString());

                _listItem.Checked = true;
                _listItem.Tag = _colDeclaration;
                this.lvViewColumns.Items.Add(_listItem);
            }

            this.lvViewColumns.EndUpdate();
            Application.DoEvents();
        }

        public void Reset()
        {
            // Returns at once in the designer, where no Database is available and binding would
            // fail or have no purpose.
            if (this.DesignMode) return;

            // Control.ResetText restores the control's Text property to its default.
            this.ResetText();

            // Rebinds all four lists against whatever database is currently stored. When called
            // from InitializeControl, that is the previous one, or null.
            this.ListTables();
            this.ListViews();
            this.ListFunctions();
            this.ListProcedures();

            // Selecting the Tables page can raise SelectedIndexChanged, which fires the
            // object-type and table events for subscribers.
            this.tcDatabaseObjects.SelectedTab = this.tpTables;

            Application.DoEvents();
        }

        public void InitializeControl(TalvaRel.SQLBusinessObjectCreator.Data.Database database)
        {
            // Skipped in the designer, for the same reason as in Reset.
            if (this.DesignMode) return;

            // Reset runs before the new database is assigned, so its pass uses the old state. The
            // assignment and the four List* calls below then bind the new collections.
            this.Reset();

            this.database = database;

            this.ListTables();
            this.ListViews();
            this.ListFunctions();
            this.ListProcedures();
        }
        #endregion Methods

        #region Events

        private void tcDatabaseObjects_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Raises the object-type event first and then the kind-specific change event. The
            // Selected* getters may hand subscribers the empty placeholder object when nothing is
            // chosen on that tab.
            if (tcDatabaseObjects.SelectedTab == this.tpTables)
            {
                this.OnObjectTypeSelectionChanged(new ObjectTypeSelectionChangedEventArgs(ObjectTypes.Tables));
                this.OnTableChanged(new TableChangedEventArgs(this.SelectedTable));
            }
            else if (tcDatabaseObjects.SelectedTab == this.tpViews)
            {
                this.OnObjectTypeSelectionChanged(new ObjectTypeSelectionChangedEventArgs(ObjectTypes.Views));
                this.OnViewChanged(new ViewChangedEventArgs(this.SelectedView));
            }
            else if (tcDatabaseObjects.SelectedTab == this.tpFunctions)
            {
                this.OnObjectTypeSelectionChanged(new ObjectTypeSelectionChangedEventArgs(ObjectTypes.Functions));
                this.OnFunctionChanged(new FunctionChangedEventArgs(this.SelectedFunction));
            }
            else if (tcDatabaseObjects.SelectedTab == this.tpProcedures)
            {
                this.OnObjectTypeSelectionChanged(new ObjectTypeSelectionChangedEventArgs(ObjectTypes.Procedures));
                this.OnProcedureChanged(new ProcedureChangedEventArgs(this.SelectedProcedure));
            }
        }

        private void cbTables_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Runs both for a user pick and for the direct call from ListTables with nothing
            // selected.
            Application.DoEvents();

            // A null or empty Name marks the placeholder from SelectedTable. In that case neither
            // the grid nor TableChanged is touched.
            if (this.SelectedTable.Name != null && this.SelectedTable.Name != string.Empty)
            {
                Application.DoEvents();
                // The grid is filled before TableChanged fires, so handlers see the grid matching
                // the table they receive.
                this.ListTableColumns(this.SelectedTable);
                Application.DoEvents();
                this.OnTableChanged(new TableChangedEventArgs(this.SelectedTable));
            }
        }

        private void cbViews_SelectionChangeCommitted(object sender, EventArgs e)
        {
            Application.DoEvents();

            // Same placeholder test as for tables. The view grid and ViewChanged are updated only
            // for a named view.
            if (this.SelectedView.Name != null && this.SelectedView.Name != string.Empty)
            {
                Application.DoEvents();
                this.ListViewColumns(this.SelectedView);
                Application.DoEvents();
                this.OnViewChanged(new ViewChangedEventArgs(this.SelectedView));
            }
        }

        private void cbFunctions_SelectionChangeCommitted(object sender, EventArgs e)
        {
            Application.DoEvents();

            if (this.SelectedFunction.Name != null && this.SelectedFunction.Name != string.Empty)
            {
                Application.DoEvents();
                // HelpText is turned into text with ToString, so it must be non-null for any
                // function that has a name.
                this.txtUserScalarFunction.Text = this.SelectedFunction.HelpText.ToString();
                this.OnFunctionChanged(new FunctionChangedEventArgs(this.SelectedFunction));
                Application.DoEvents();
            }
        }

        private void cbProcedures_SelectionChangeCommitted(object sender, EventArgs e)
        {
            Application.DoEvents();

            if (this.SelectedProcedure.Name != null && this.SelectedProcedure.Name != string.Empty)
            {
                Application.DoEvents();
                // As with functions, the procedure's HelpText must be non-null here because
                // ToString is called on it directly.
                this.txtProcedure.Text = this.SelectedProcedure.HelpText.ToString();
                this.OnProcedureChanged(new ProcedureChangedEventArgs(this.SelectedProcedure));
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Identifies which tab ObjectTypeSelectionChanged refers to; each value matches one of the
        /// four tab pages.
        /// </summary>
        public enum ObjectTypes { Tables, Views, Functions, Procedures }

        /// <summary>
        /// Read-only payload for ObjectTypeSelectionChanged, fixed at construction.
        /// </summary>
        public class ObjectTypeSelectionChangedEventArgs : EventArgs
        {
            private ObjectTypes objectType;

            public ObjectTypeSelectionChangedEventArgs(ObjectTypes objectType)
            {
                this.objectType = objectType;
            }

            public ObjectTypes ObjectType
            {
                get { return this.objectType; }
            }
        }

        public delegate void ObjectTypeSelectionChangedEventHandler(object sender, ObjectTypeSelectionChangedEventArgs e);

        public event ObjectTypeSelectionChangedEventHandler ObjectTypeSelectionChanged;

        private void OnObjectTypeSelectionChanged(ObjectTypeSelectionChangedEventArgs e)
        {
            // The null check skips raising the event when no handler is subscribed.
            if (ObjectTypeSelectionChanged != null) { ObjectTypeSelectionChanged(this, e); }
        }

        /// <summary>
        /// Carries the table passed to TableChanged, which may be the empty placeholder when the
        /// event comes from a tab switch.
        /// </summary>
        public class TableChangedEventArgs : EventArgs
        {
            private Table table;

            public TableChangedEventArgs(Table table)
            {
                this.table = table;
            }

            public Table Table
            {
                get { return this.table; }
            }
        }

        public delegate void TableChangedEventHandler(object sender, TableChangedEventArgs e);

        public event TableChangedEventHandler TableChanged;

        private void OnTableChanged(TableChangedEventArgs e)
        {
            // Raised after a named table is picked, and on every switch to the Tables tab.
            if (TableChanged != null) { TableChanged(this, e); }
        }

        /// <summary>
        /// Views use the Table model, so this payload holds a Table under the name View.
        /// </summary>
        public class ViewChangedEventArgs : EventArgs
        {
            private Table view;

            public ViewChangedEventArgs(Table view)
            {
                this.view = view;
            }

            public Table View
            {
                get { return this.view; }
            }
        }

        public delegate void ViewChangedEventHandler(object sender, ViewChangedEventArgs e);

        public event ViewChangedEventHandler ViewChanged;

        private void OnViewChanged(ViewChangedEventArgs e)
        {
            if (ViewChanged != null) { ViewChanged(this, e); }
        }

        /// <summary>
        /// Carries the Function passed to FunctionChanged, which may be the empty placeholder on a
        /// tab switch.
        /// </summary>
        public class FunctionChangedEventArgs : EventArgs
        {
            private Function function;

            public FunctionChangedEventArgs(Function Function)
            {
                this.function = Function;
            }

            public Function Function
            {
                get { return this.function; }
            }
        }

        public delegate void FunctionChangedEventHandler(object sender, FunctionChangedEventArgs e);

        public event FunctionChangedEventHandler FunctionChanged;

        private void OnFunctionChanged(FunctionChangedEventArgs e)
        {
            if (FunctionChanged != null) { FunctionChanged(this, e); }
        }

        /// <summary>
        /// Carries the Procedure passed to ProcedureChanged, which may be the empty placeholder on
        /// a tab switch.
        /// </summary>
        public class ProcedureChangedEventArgs : EventArgs
        {
            private Procedure procedure;

            public ProcedureChangedEventArgs(Procedure Procedure)
            {
                this.procedure = Procedure;
            }

            public Procedure Procedure
            {
                get { return this.procedure; }
            }
        }

        public delegate void ProcedureChangedEventHandler(object sender, ProcedureChangedEventArgs e);

        public event ProcedureChangedEventHandler ProcedureChanged;

        private void OnProcedureChanged(ProcedureChangedEventArgs e)
        {
            if (ProcedureChanged != null) { ProcedureChanged(this, e); }
        }
        #endregion Events

        /// <summary>
        /// Disposes the components container only if it exists and disposal is explicit, then lets
        /// the base class release the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds four tab pages. Each has a top-docked selection panel holding a label and a
        /// DropDownList combo box, plus a fill-docked body: a details-view column grid for Tables
        /// and Views, or a CodeText box for Functions and Procedures. It also wires the four
        /// SelectionChangeCommitted handlers and the tab SelectedIndexChanged handler. Pages are
        /// added in the order Tables, Views, Functions, Procedures, which the Enable* setters
        /// preserve when reinserting pages.
        /// </summary>
        private void InitializeComponent()
        {
            this.lvTableColumns = new System.Windows.Forms.ListView();
            this.chOrdinalValue = new System.Windows.Forms.ColumnHeader();
            this.chName = new System.Windows.Forms.ColumnHeader();
            this.chDataType = new System.Windows.Forms.ColumnHeader();
            this.chMaxLength = new System.Windows.Forms.ColumnHeader();
            this.chIsNullAble = new System.Windows.Forms.ColumnHeader();
            this.chDefaultValue = new System.Windows.Forms.ColumnHeader();
            this.chNumericScale = new System.Windows.Forms.ColumnHeader();
            this.chNumericPrecision = new System.Windows.Forms.ColumnHeader();
            this.chIsIdentity = new System.Windows.Forms.ColumnHeader();
            this.chIsPrimaryKey = new System.Windows.Forms.ColumnHeader();
            this.chIsForeignKey = new System.Windows.Forms.ColumnHeader();
            this.cbTables = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.pnlTableInfo = new System.Windows.Forms.Panel();
            this.pnlTableSelection = new System.Windows.Forms.Panel();
            this.tcDatabaseObjects = new System.Windows.Forms.TabControl();
            this.tpTables = new System.Windows.Forms.TabPage();
            this.tpViews = new System.Windows.Forms.TabPage();
            this.pnlViewSelection = new System.Windows.Forms.Panel();
            this.lvViewColumns = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader10 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader11 = new System.Windows.Forms.ColumnHeader();
            this.panel4 = new System.Windows.Forms.Panel();
            this.cbViews = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tpFunctions = new System.Windows.Forms.TabPage();
            this.txtUserScalarFunction = new TalvaRel.SQLBusinessObjectCreator.Controls.CodeText();
            this.pnlFunctionSelection = new System.Windows.Forms.Panel();
            this.cbFunctions = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tpProcedures = new System.Windows.Forms.TabPage();
            this.txtProcedure = new TalvaRel.SQLBusinessObjectCreator.Controls.CodeText();
            this.pnlProcedureSelection = new System.Windows.Forms.Panel();
            this.cbProcedures = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.lvViews = new System.Windows.Forms.ListView();
            this.pnlTableInfo.SuspendLayout();
            this.pnlTableSelection.SuspendLayout();
            this.tcDatabaseObjects.SuspendLayout();
            this.tpTables.SuspendLayout();
            this.tpViews.SuspendLayout();
            this.pnlViewSelection.SuspendLayout();
            this.panel4.SuspendLayout();
            this.tpFunctions.SuspendLayout();
            this.pnlFunctionSelection.SuspendLayout();
            this.tpProcedures.SuspendLayout();
            this.pnlProcedureSelection.SuspendLayout();
            this.SuspendLayout();
            // 
            // lvTableColumns
            // 
            this.lvTableColumns.Alignment = System.Windows.Forms.ListViewAlignment.Left;
            this.lvTableColumns.BackColor = System.Drawing.Color.White;
            this.lvTableColumns.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.chOrdinalValue,
                this.chName,
                this.chDataType,
                this.chMaxLength,
                this.chIsNullAble,
                this.chDefaultValue,
                this.chNumericScale,
                this.chNumericPrecision,
                this.chIsIdentity,
                this.chIsPrimaryKey,
                this.chIsForeignKey});
            this.lvTableColumns.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvTableColumns.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.lvTableColumns.FullRowSelect = true;
            this.lvTableColumns.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvTableColumns.Location = new System.Drawing.Point(0, 0);
            this.lvTableColumns.MultiSelect = false;
            this.lvTableColumns.Name = "lvTableColumns";
            this.lvTableColumns.ShowGroups = false;
            this.lvTableColumns.Size = new System.Drawing.Size(769, 391);
            this.lvTableColumns.TabIndex = 0;
            this.lvTableColumns.UseCompatibleStateImageBehavior = false;
            this.lvTableColumns.View = System.Windows.Forms.View.Details;
            // 
            // chOrdinalValue
            // 
            this.chOrdinalValue.Text = "Ord";
            this.chOrdinalValue.Width = 30;
            // 
            // chName
            // 
            this.chName.Text = "Name";
            this.chName.Width = 150;
            // 
            // chDataType
            // 
            this.chDataType.Text = "DataType";
            // 
            // chMaxLength
            // 
            this.chMaxLength.Text = "Max Length";
            this.chMaxLength.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.chMaxLength.Width = 45;
            // 
            // chIsNullAble
            // 
            this.chIsNullAble.Text = "Allow Null";
            this.chIsNullAble.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.chIsNullAble.Width = 45;
            // 
            // chDefaultValue
            // 
            this.chDefaultValue.Text = "Default Value";
            this.chDefaultValue.Width = 85;
            // 
            // chNumericScale
            // 
            this.chNumericScale.Text = "Scale";
            this.chNumericScale.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.chNumericScale.Width = 45;
            // 
            // chNumericPrecision
            // 
            this.chNumericPrecision.Text = "Precision";
            this.chNumericPrecision.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.chNumericPrecision.Width = 45;
            // 
            // chIsIdentity
            // 
            this.chIsIdentity.Text = "iD";
            this.chIsIdentity.Width = 45;
            // 
            // chIsPrimaryKey
            // 
            this.chIsPrimaryKey.Text = "pK";
            this.chIsPrimaryKey.Width = 45;
            // 
            // chIsForeignKey
            // 
            this.chIsForeignKey.Text = "fK";
            this.chIsForeignKey.Width = 45;
            // 
            // cbTables
            // 
            this.cbTables.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cbTables.BackColor = System.Drawing.Color.White;
            this.cbTables.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTables.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbTables.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.cbTables.Location = new System.Drawing.Point(76, 1);
            this.cbTables.MaxDropDownItems = 25;
            this.cbTables.Name = "cbTables";
            this.cbTables.Size = new System.Drawing.Size(693, 22);
            this.cbTables.TabIndex = 0;
            this.cbTables.SelectionChangeCommitted += new System.EventHandler(this.cbTables_SelectionChangeCommitted);
            // 
            // label5
            // 
            this.label5.BackColor = System.Drawing.Color.Gray;
            this.label5.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label5.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.label5.Location = new System.Drawing.Point(1, 1);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(75, 21);
            this.label5.TabIndex = 14;
            this.label5.Text = "Tables:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlTableInfo
            // 
            this.pnlTableInfo.Controls.Add(this.lvTableColumns);
            this.pnlTableInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlTableInfo.Location = new System.Drawing.Point(0, 21);
            this.pnlTableInfo.Name = "pnlTableInfo";
            this.pnlTableInfo.Size = new System.Drawing.Size(769, 391);
            this.pnlTableInfo.TabIndex = 16;
            // 
            // pnlTableSelection
            // 
            this.pnlTableSelection.Controls.Add(this.cbTables);
            this.pnlTableSelection.Controls.Add(this.label5);
            this.pnlTableSelection.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTableSelection.Location = new System.Drawing.Point(0, 0);
            this.pnlTableSelection.Name = "pnlTableSelection";
            this.pnlTableSelection.Size = new System.Drawing.Size(769, 21);
            this.pnlTableSelection.TabIndex = 16;
            // 
            // tcDatabaseObjects
            // 
            this.tcDatabaseObjects.Controls.Add(this.tpTables);
            this.tcDatabaseObjects.Controls.Add(this.tpViews);
            this.tcDatabaseObjects.Controls.Add(this.tpFunctions);
            this.tcDatabaseObjects.Controls.Add(this.tpProcedures);
            this.tcDatabaseObjects.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tcDatabaseObjects.Location = new System.Drawing.Point(0, 0);
            this.tcDatabaseObjects.Name = "tcDatabaseObjects";
            this.tcDatabaseObjects.SelectedIndex = 0;
            this.tcDatabaseObjects.Size = new System.Drawing.Size(777, 438);
            this.tcDatabaseObjects.TabIndex = 16;
            this.tcDatabaseObjects.SelectedIndexChanged += new System.EventHandler(this.tcDatabaseObjects_SelectedIndexChanged);
            // 
            // tpTables
            // 
            this.tpTables.Controls.Add(this.pnlTableInfo);
            this.tpTables.Controls.Add(this.pnlTableSelection);
            this.tpTables.Location = new System.Drawing.Point(4, 22);
            this.tpTables.Name = "tpTables";
            this.tpTables.Size = new System.Drawing.Size(769, 412);
            this.tpTables.TabIndex = 0;
            this.tpTables.Text = "Tables";
            this.tpTables.UseVisualStyleBackColor = true;
            // 
            // tpViews
            // 
            this.tpViews.Controls.Add(this.pnlViewSelection);
            this.tpViews.Controls.Add(this.panel4);
            this.tpViews.Location = new System.Drawing.Point(4, 22);
            this.tpViews.Name = "tpViews";
            this.tpViews.Size = new System.Drawing.Size(769, 412);
            this.tpViews.TabIndex = 2;
            this.tpViews.Text = "Views";
            this.tpViews.UseVisualStyleBackColor = true;
            // 
            // pnlViewSelection
            // 
            this.pnlViewSelection.Controls.Add(this.lvViewColumns);
            this.pnlViewSelection.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlViewSelection.Location = new System.Drawing.Point(0, 21);
            this.pnlViewSelection.Name = "pnlViewSelection";
            this.pnlViewSelection.Size = new System.Drawing.Size(769, 391);
            this.pnlViewSelection.TabIndex = 16;
            // 
            // lvViewColumns
            // 
            this.lvViewColumns.Alignment = System.Windows.Forms.ListViewAlignment.Left;
            this.lvViewColumns.BackColor = System.Drawing.Color.White;
            this.lvViewColumns.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.columnHeader1,
                this.columnHeader2,
                this.columnHeader3,
                this.columnHeader4,
                this.columnHeader5,
                this.columnHeader6,
                this.columnHeader7,
                this.columnHeader8,
                this.columnHeader9,
                this.columnHeader10,
                this.columnHeader11});
            this.lvViewColumns.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvViewColumns.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.lvViewColumns.FullRowSelect = true;
            this.lvViewColumns.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvViewColumns.Location = new System.Drawing.Point(0, 0);
            this.lvViewColumns.MultiSelect = false;
            this.lvViewColumns.Name = "lvViewColumns";
            this.lvViewColumns.ShowGroups = false;
            this.lvViewColumns.Size = new System.Drawing.Size(769, 391);
            this.lvViewColumns.TabIndex = 0;
            this.lvViewColumns.UseCompatibleStateImageBehavior = false;
            this.lvViewColumns.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Ord";
            this.columnHeader1.Width = 30;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Name";
            this.columnHeader2.Width = 150;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "DataType";
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Max Length";
            this.columnHeader4.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader4.Width = 45;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Allow Null";
            this.columnHeader5.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.columnHeader5.Width = 45;
            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "Default Value";
            this.columnHeader6.Width = 85;
            // 
            // columnHeader7
            // 
            this.columnHeader7.Text = "Scale";
            this.columnHeader7.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader7.Width = 45;
            // 
            // columnHeader8
            // 
            this.columnHeader8.Text = "Precision";
            this.columnHeader8.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader8.Width = 45;
            // 
            // columnHeader9
            // 
            this.columnHeader9.Text = "iD";
            this.columnHeader9.Width = 45;
            // 
            // columnHeader10
            // 
            this.columnHeader10.Text = "pK";
            this.columnHeader10.Width = 45;
            // 
            // columnHeader11
            // 
            this.columnHeader11.Text = "fK";
            this.columnHeader11.Width = 45;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.cbViews);
            this.panel4.Controls.Add(this.label2);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel4.Location = new System.Drawing.Point(0, 0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(769, 21);
            this.panel4.TabIndex = 16;
            // 
            // cbViews
            // 
            this.cbViews.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cbViews.BackColor = System.Drawing.Color.White;
            this.cbViews.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbViews.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbViews.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.cbViews.Location = new System.Drawing.Point(76, 1);
            this.cbViews.MaxDropDownItems = 25;
            this.cbViews.Name = "cbViews";
            this.cbViews.Size = new System.Drawing.Size(693, 22);
            this.cbViews.TabIndex = 0;
            this.cbViews.SelectionChangeCommitted += new System.EventHandler(this.cbViews_SelectionChangeCommitted);
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.Gray;
            this.label2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label2.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.label2.Location = new System.Drawing.Point(1, 1);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(75, 21);
            this.label2.TabIndex = 14;
            this.label2.Text = "Views:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tpFunctions
            // 
            this.tpFunctions.Controls.Add(this.txtUserScalarFunction);
            this.tpFunctions.Controls.Add(this.pnlFunctionSelection);
            this.tpFunctions.Location = new System.Drawing.Point(4, 22);
            this.tpFunctions.Name = "tpFunctions";
            this.tpFunctions.Size = new System.Drawing.Size(769, 412);
            this.tpFunctions.TabIndex = 4;
            this.tpFunctions.Text = "Functions";
            this.tpFunctions.UseVisualStyleBackColor = true;
            // 
            // txtUserScalarFunction
            // 
            this.txtUserScalarFunction.AutoScroll = true;
            this.txtUserScalarFunction.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.txtUserScalarFunction.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtUserScalarFunction.Location = new System.Drawing.Point(0, 21);
            this.txtUserScalarFunction.Name = "txtUserScalarFunction";
            this.txtUserScalarFunction.Size = new System.Drawing.Size(769, 391);
            this.txtUserScalarFunction.TabIndex = 20;
            // 
            // pnlFunctionSelection
            // 
            this.pnlFunctionSelection.Controls.Add(this.cbFunctions);
            this.pnlFunctionSelection.Controls.Add(this.label4);
            this.pnlFunctionSelection.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlFunctionSelection.Location = new System.Drawing.Point(0, 0);
            this.pnlFunctionSelection.Name = "pnlFunctionSelection";
            this.pnlFunctionSelection.Size = new System.Drawing.Size(769, 21);
            this.pnlFunctionSelection.TabIndex = 17;
            // 
            // cbFunctions
            // 
            this.cbFunctions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cbFunctions.BackColor = System.Drawing.Color.White;
            this.cbFunctions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFunctions.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbFunctions.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.cbFunctions.Location = new System.Drawing.Point(76, 1);
            this.cbFunctions.MaxDropDownItems = 25;
            this.cbFunctions.Name = "cbFunctions";
            this.cbFunctions.Size = new System.Drawing.Size(693, 22);
            this.cbFunctions.TabIndex = 0;
            this.cbFunctions.SelectionChangeCommitted += new System.EventHandler(this.cbFunctions_SelectionChangeCommitted);
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.Gray;
            this.label4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label4.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.label4.Location = new System.Drawing.Point(1, 1);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(75, 21);
            this.label4.TabIndex = 14;
            this.label4.Text = "Functions:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tpProcedures
            // 
            this.tpProcedures.Controls.Add(this.txtProcedure);
            this.tpProcedures.Controls.Add(this.pnlProcedureSelection);
            this.tpProcedures.Location = new System.Drawing.Point(4, 22);
            this.tpProcedures.Name = "tpProcedures";
            this.tpProcedures.Size = new System.Drawing.Size(769, 412);
            this.tpProcedures.TabIndex = 5;
            this.tpProcedures.Text = "Procedures";
            this.tpProcedures.UseVisualStyleBackColor = true;
            // 
            // txtProcedure
            // 
            this.txtProcedure.AutoScroll = true;
            this.txtProcedure.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.txtProcedure.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtProcedure.Location = new System.Drawing.Point(0, 21);
            this.txtProcedure.Name = "txtProcedure";
            this.txtProcedure.Size = new System.Drawing.Size(769, 391);
            this.txtProcedure.TabIndex = 22;
            // 
            // pnlProcedureSelection
            // 
            this.pnlProcedureSelection.Controls.Add(this.cbProcedures);
            this.pnlProcedureSelection.Controls.Add(this.label3);
            this.pnlProcedureSelection.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlProcedureSelection.Location = new System.Drawing.Point(0, 0);
            this.pnlProcedureSelection.Name = "pnlProcedureSelection";
            this.pnlProcedureSelection.Size = new System.Drawing.Size(769, 21);
            this.pnlProcedureSelection.TabIndex = 21;
            // 
            // cbProcedures
            // 
            this.cbProcedures.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cbProcedures.BackColor = System.Drawing.Color.White;
            this.cbProcedures.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbProcedures.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbProcedures.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.cbProcedures.Location = new System.Drawing.Point(76, 1);
            this.cbProcedures.MaxDropDownItems = 25;
            this.cbProcedures.Name = "cbProcedures";
            this.cbProcedures.Size = new System.Drawing.Size(693, 22);
            this.cbProcedures.TabIndex = 0;
            this.cbProcedures.SelectionChangeCommitted += new System.EventHandler(this.cbProcedures_SelectionChangeCommitted);
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.Gray;
            this.label3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label3.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.label3.Location = new System.Drawing.Point(1, 1);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(75, 21);
            this.label3.TabIndex = 14;
            this.label3.Text = "Procedure:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lvViews
            // 
            this.lvViews.Alignment = System.Windows.Forms.ListViewAlignment.Left;
            this.lvViews.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lvViews.BackColor = System.Drawing.Color.White;
            this.lvViews.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.lvViews.FullRowSelect = true;
            this.lvViews.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvViews.Location = new System.Drawing.Point(64, 1);
            this.lvViews.MultiSelect = false;
            this.lvViews.Name = "lvViews";
            this.lvViews.ShowGroups = false;
            this.lvViews.Size = new System.Drawing.Size(667, 381);
            this.lvViews.TabIndex = 0;
            this.lvViews.UseCompatibleStateImageBehavior = false;
            this.lvViews.View = System.Windows.Forms.View.Details;
            // 
            // DatabaseObjectControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tcDatabaseObjects);
            this.Name = "DatabaseObjectControl";
            this.Size = new System.Drawing.Size(777, 438);
            this.pnlTableInfo.ResumeLayout(false);
            this.pnlTableSelection.ResumeLayout(false);
            this.tcDatabaseObjects.ResumeLayout(false);
            this.tpTables.ResumeLayout(false);
            this.tpViews.ResumeLayout(false);
            this.pnlViewSelection.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.tpFunctions.ResumeLayout(false);
            this.pnlFunctionSelection.ResumeLayout(false);
            this.tpProcedures.ResumeLayout(false);
            this.pnlProcedureSelection.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
