namespace TalvaRel.Windows.Forms.Data.Commander {
    public partial class CommandControl {

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Designer fields
        // The controls and components created in InitializeComponent. The types are written in full
        // because System.Windows.Forms and TalvaRel.Windows.Forms share several type names.
        private System.Windows.Forms.ContextMenuStrip commandTextContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCommands;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemTables;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemViews;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemFunctions;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemProcedures;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripMenuItem formatSqlSyntaxToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem compactToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem readableToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dissectedToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem cutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem undoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem redoToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem selectAllToolStripMenuItem;
        private System.Windows.Forms.OpenFileDialog openCommandFileDialog;
        private System.Windows.Forms.SaveFileDialog saveCommandFileDialog;
        private System.Windows.Forms.ImageList toggleViewImageList;
        private System.Windows.Forms.ImageList dataObjectImageList;
        private System.Windows.Forms.Timer statusTimer;
        private System.Windows.Forms.ToolStrip commandTextToolStrip;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButtonFile;
        private System.Windows.Forms.ToolStripMenuItem newConnectionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cloneConnectionToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorConnection;
        private System.Windows.Forms.ToolStripMenuItem newCommandFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openCommandFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveCommandFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveCommandFileAsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private TalvaRel.Windows.Forms.ToolStripMruList toolStripMruList1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripButton toolStripButtonClearScript;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorScript;
        private System.Windows.Forms.ToolStripButton toolStripButtonExecute;
        private System.Windows.Forms.ToolStripButton toolStripButtonAbort;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ToolStripButton toolStripButtonTimedExecution;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripButton toolStripButtonBrowsersPane;
        private System.Windows.Forms.ToolStripButton toolStripButtonResultsPane;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorDatabases;
        private System.Windows.Forms.ToolStripLabel toolStripLabelDatabases;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBoxDatabases;
        private System.Windows.Forms.ToolStripButton toolStripButtonDatabasesRefresh;
        private System.Windows.Forms.ToolStripButton toolStripButtonDatabases;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorTables;
        private System.Windows.Forms.ToolStripLabel toolStripLabelTables;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBoxTables;
        private System.Windows.Forms.ToolStripButton toolStripButtonTablesRefresh;
        private System.Windows.Forms.ToolStripButton toolStripButtonTables;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorTableColumns;
        private System.Windows.Forms.ToolStripLabel toolStripLabelTableColumns;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBoxTableColumns;
        private System.Windows.Forms.ToolStripButton toolStripButtonTableColumnsRefresh;
        private System.Windows.Forms.ToolStripButton toolStripButtonTableColumns;
        private System.Windows.Forms.ToolStripLabel toolStripLabelFilename;
        private System.Windows.Forms.SplitContainer spltCntStrucData;
        private System.Windows.Forms.TabControl tcBrowser;
        private System.Windows.Forms.TabPage tpDatabaseStructure;
        private System.Windows.Forms.TreeView tvDbObjects;
        private System.Windows.Forms.SplitContainer spltCntQueryData;
        private TalvaRel.Windows.Forms.Win32.SyntaxingTextbox.SyntaxingTextbox txtCommand;
        private System.Windows.Forms.TabControl tcDataOutput;
        private System.Windows.Forms.TabPage tpEvents;
        private TalvaRel.Windows.Forms.RichTextBox txtEventLog;
        private System.Windows.Forms.StatusStrip statusStrip;
        private TalvaRel.Windows.Forms.ToolStripProgressDisc toolStripProgressDisc;
        private System.Windows.Forms.ToolStripStatusLabel tsTablesLabel;
        private System.Windows.Forms.ToolStripStatusLabel tsTablesCount;
        private System.Windows.Forms.ToolStripStatusLabel tsTablesSeperator;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel7;
        private System.Windows.Forms.ToolStripStatusLabel tsColumnsCount;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel9;
        private System.Windows.Forms.ToolStripStatusLabel tsRowsCount;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel4;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusExecDuration;
        private System.Windows.Forms.ToolStrip eventLogToolStrip;
        private System.Windows.Forms.ToolStripButton toolStripButtonClearMsgLog;
        private System.Windows.Forms.TabPage tpResults;
        private TalvaRel.Windows.Forms.Data.DataGridViewExplorer executionControl;
        #endregion
    }
}
