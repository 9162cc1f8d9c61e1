namespace TalvaRel.Windows.Forms
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using TalvaRel;
    using TalvaRel.Windows.Forms.DataGridViewUtils;

    [System.ComponentModel.ToolboxItem(true)]
    [System.ComponentModel.DesignerCategory("TalvaRel")]
    [System.Drawing.ToolboxBitmap(typeof(System.Windows.Forms.DataGridView))]
    public partial class DataGridView : System.Windows.Forms.DataGridView
    {
        /// <summary>
        /// Option flags start false. The filter and hide-column flags re-check header cells when
        /// set through their properties; the quick-search and double-click flags are only read by
        /// the handlers below.
        /// </summary>
        private bool allowUserToFilterData;
        private bool allowUserToHideColumns;
        private bool allowUserToQuickSearch;
        private bool allowUserToDoubleClickForDetails;
        /// <summary>
        /// Starts true and stays so until the first OnSorted. OnColumnHeaderMouseClick sets it
        /// before the base handler sorts and OnSorted clears it, so outside code can tell when a
        /// header-click sort is still in progress.
        /// </summary>
        private bool isBusySorting = true;
        /// <summary>
        /// Created on first use by ShowQuickFind and hosted in the grid's Controls collection;
        /// losing focus only hides it, so later searches reuse the same instance.
        /// </summary>
        private QuickFind quickFind;
        /// <summary>
        /// Builds the shared header menu items and the column tree; header cells only receive their
        /// menus later, as columns are added or the binding context changes.
        /// </summary>
        public DataGridView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Setting this to true gives every current header cell a context menu. Setting it false
        /// leaves those menus in place, and the Show/Hide item is dropped from a menu the next time
        /// that menu opens.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Category("Behavior")]
        public bool AllowUserToHideColumns
        {
            get
            {
                return this.allowUserToHideColumns;
            }

            set
            {
                this.allowUserToHideColumns = value;
                this.ValidateColumnFilter();
            }
        }

        /// <summary>
        /// Setting this wraps or unwraps every header cell in a data-filter cell through
        /// ValidateDataFilter; turned on before a data source exists, the wrapping waits until the
        /// binding context changes or data binding completes.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Category("Behavior")]
        public bool AllowUserToFilterData
        {
            get
            {
                return this.allowUserToFilterData;
            }

            set
            {
                this.allowUserToFilterData = value;
                this.ValidateDataFilter();
            }
        }

        /// <summary>
        /// Read when columns are added, to decide whether their header cells get a context menu.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Category("Behavior")]
        public bool AllowUserToQuickSearch
        {
            get
            {
                return this.allowUserToQuickSearch;
            }

            set
            {
                this.allowUserToQuickSearch = value;
            }
        }

        /// <summary>
        /// When true, double-clicking a data cell's content opens a details window for its row in
        /// place of the base handling.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Category("Behavior")]
        public bool AllowUserToDoubleClickForDetails
        {
            get
            {
                return this.allowUserToDoubleClickForDetails;
            }

            set
            {
                this.allowUserToDoubleClickForDetails = value;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public bool IsBusySorting
        {
            get
            {
                return this.isBusySorting;
            }
        }

        /// <summary>
        /// True only while filtering is enabled and the filter header cells report a non-empty
        /// status string for this grid.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool IsFiltered
        {
            get
            {
                return this.allowUserToFilterData && !string.IsNullOrEmpty(DataGridViewDataFilterColumnHeaderCell.GetFilterStatus(this));
            }
        }

        /// <summary>
        /// Gives the text a column is known by in the Show/Hide tree. A button column with an empty
        /// header falls back to its button Text, so it still has a caption to show and match.
        /// </summary>
        private string GetColumnText(DataGridViewColumn column)
        {
            if (column.HeaderText == string.Empty && column is DataGridViewButtonColumn)
            {
                return ((DataGridViewButtonColumn)column).Text;
            }
            else
            {
                return column.HeaderText;
            }
        }

        /// <summary>
        /// Counts the visible columns. Mono's Columns.GetColumnCount always returns 0.
        /// </summary>
        private int GetVisibleColumnCount()
        {
            // Used by the Show/Hide tree checks so that the last visible column can never be
            // hidden.
            int count = 0;

            foreach (DataGridViewColumn column in this.Columns)
            {
                if (column.Visible)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Opens the quick-find box, creating it and wiring its events on the first call, prefills
        /// its column name and search text from the grid's current position, then shows and focuses
        /// it.
        /// </summary>
        private void ShowQuickFind()
        {
            if (this.quickFind == null)
            {
                this.quickFind = new QuickFind();
                this.quickFind.SearchChanged += this.quickFind_SearchChanged;
                this.quickFind.SearchLeave += this.quickFind_SearchLeave;
                this.Controls.Add(this.quickFind);
            }

            // With whole rows selected the prefill comes from the current cell when there is one,
            // otherwise from the sorted column's cell in the first selected row; if neither exists
            // the box keeps whatever it held last.
            if (this.SelectedRows.Count > 0)
            {
                if (this.CurrentCell != null || this.SortedColumn != null)
                {
                    this.quickFind.Column = this.CurrentCell != null ? this.CurrentCell.OwningColumn.HeaderText : this.SortedColumn.HeaderText;
                    // A null cell value is prefilled as an empty search instead of calling
                    // ToString on it.
                    this.quickFind.Search = this.CurrentCell != null ? (this.CurrentCell.Value == null ? string.Empty : this.CurrentCell.Value.ToString()) : (this.SelectedRows[0].Cells[this.SortedColumn.Index].Value == null ? string.Empty : this.SelectedRows[0].Cells[this.SortedColumn.Index].Value.ToString());
                }
            }
            else if (this.CurrentCell != null)
            {
                // No rows selected: the current cell alone supplies the column name and search
                // text.
                this.quickFind.Column = this.CurrentCell.OwningColumn.HeaderText;
                this.quickFind.Search = this.CurrentCell.Value == null ? string.Empty : this.CurrentCell.Value.ToString();
            }

            // Show and Focus come last so the box is visible and takes keystrokes with its
            // prefilled text.
            this.quickFind.Show();
            this.quickFind.Focus();
        }

        /// <summary>
        /// Finds the cell a search string should move to, always within the current cell's column.
        /// If that column is the sorted column it binary-searches the rows; otherwise it scans from
        /// the current row down, then up. CurrentCell must be set, since its row and column are
        /// read first; when nothing matches, the result stays in the current row or, for a sorted
        /// column, lands next to where the value would sort.
        /// </summary>
        private DataGridViewCell QuickFindCell(string value)
        {
            int currentRow = this.CurrentCell.RowIndex;
            int currentColumn = this.CurrentCell.ColumnIndex;
            int leftPlaceholder = 0;
            // The search range spans every row index, 0 to Rows.Count - 1.
            int rightPlaceholder = this.Rows.Count - 1;
            int compareResult;
            int position;

            // Binary search applies only when the current cell sits in the sorted column, since
            // only then are the rows ordered by that column's values.
            if (this.CurrentCell.OwningColumn == this.SortedColumn)
            {
                currentColumn = this.SortedColumn.Index;
                currentRow = this.CurrentCell.RowIndex;
                compareResult = 0;
                position = 0;

                if (this.SortOrder == SortOrder.Ascending)
                {
                    // Each probed cell's text is compared with value by string.CompareTo, a
                    // culture-aware comparison that still distinguishes case. A null cell counts
                    // as smaller than any value, so the range moves past it.
                    while (rightPlaceholder >= leftPlaceholder)
                    {
                        // Midpoint of the remaining range; for rows 0 to 4 the first probe is row
                        // 2.
                        position = ((rightPlaceholder - leftPlaceholder) / 2) + leftPlaceholder;

                        if (this[currentColumn, position].Value == null)
                        {
                            compareResult = -1;
                        }
                        else
                        {
                            compareResult = this[currentColumn, position].Value.ToString().CompareTo(value);
                        }

                        if (compareResult > 0)
                        {
                            rightPlaceholder = position - 1;
                        }
                        else if (compareResult < 0)
                        {
                            leftPlaceholder = position + 1;
                        }
                        else
                        {
                            return this[currentColumn, position];
                        }
                    }

                    // No exact match: leftPlaceholder is the insertion point, the first row whose
                    // text sorts after value. For rows apple, banana, cherry and value b, banana
                    // compares greater so right becomes 0, apple compares smaller so left becomes
                    // 1, and banana is returned. A value sorting after every row pushes left to
                    // Rows.Count and the current row is kept.
                    if (leftPlaceholder >= this.Rows.Count)
                    {
                        return this[currentColumn, currentRow];
                    }
                    else
                    {
                        return this[currentColumn, leftPlaceholder];
                    }
                }
                else
                {
                    // Descending order flips both comparisons: a cell sorting after value lies
                    // above the target, so the range moves down past it.
                    while (rightPlaceholder >= leftPlaceholder)
                    {
                        position = ((rightPlaceholder - leftPlaceholder) / 2) + leftPlaceholder;

                        if (this[currentColumn, position].Value == null)
                        {
                            compareResult = -1;
                        }
                        else
                        {
                            compareResult = this[currentColumn, position].Value.ToString().CompareTo(value);
                        }

                        if (compareResult < 0)
                        {
                            rightPlaceholder = position - 1;
                        }
                        else if (compareResult > 0)
                        {
                            leftPlaceholder = position + 1;
                        }
                        else
                        {
                            return this[currentColumn, position];
                        }
                    }

                    // rightPlaceholder ends on the last row that still sorts after value; for rows
                    // cherry, banana, apple and value b that is banana. If row 0 already sorts
                    // before value, rightPlaceholder drops to -1 and the last probed row, row 0,
                    // is returned.
                    if (rightPlaceholder < 0)
                    {
                        return this[currentColumn, position];
                    }
                    else
                    {
                        return this[currentColumn, rightPlaceholder];
                    }
                }
            }
            else
            {
                // Unsorted column: a case-insensitive prefix match, with both sides lower-cased,
                // scanned outward from the current row.
                currentRow = this.CurrentCell.RowIndex;
                currentColumn = this.CurrentCell.ColumnIndex;
                int currentPosition = currentRow;
                // posSortOrder serves only as a direction flag here: Ascending walks down the
                // rows, Descending walks up.
                SortOrder posSortOrder = SortOrder.Ascending;

                while (currentPosition >= leftPlaceholder && currentPosition <= rightPlaceholder)
                {
                    // If this[currentColumn, currentPosition] is not null AND this[currentColumn, currentPosition] string representation starts with the same characters as 'value'
                    if (this[currentColumn, currentPosition].Value != null && this[currentColumn, currentPosition].Value.ToString().ToLower().StartsWith(value.ToLower()))
                    {
                        // Select this[currentColumn, currentPosition] cell
                        return this[currentColumn, currentPosition];
                    }

                    if (posSortOrder == SortOrder.Ascending)
                    {
                        currentPosition++;
                    }
                    else if (posSortOrder == SortOrder.Descending)
                    {
                        currentPosition--;
                    }

                    // Passing the last row restarts the scan just above the current row and walks
                    // upward; passing row 0 on the way up ends the search. With five rows and the
                    // current row at 2, rows are checked in the order 2, 3, 4, 1, 0.
                    if (currentPosition > rightPlaceholder && posSortOrder == SortOrder.Ascending)
                    {
                        currentPosition = currentRow - 1;
                        posSortOrder = SortOrder.Descending;
                    }
                    else if (currentPosition < leftPlaceholder && posSortOrder == SortOrder.Descending)
                    {
                        break;
                    }
                }

                // An index left outside the range means nothing matched, so the current row's cell
                // is returned and the position stays put. Starting on row 0 with no match, the
                // switch sets the index to -1 and the loop ends here as well.
                if (currentPosition < leftPlaceholder || currentPosition > rightPlaceholder)
                {
                    return this[currentColumn, currentRow];
                }
                else
                {
                    return this[currentColumn, currentPosition];
                }
            }
        }

        /// <summary>
        /// Gives every existing header cell a context menu when hiding columns is allowed; when it
        /// is not, nothing is removed.
        /// </summary>
        private void ValidateColumnFilter()
        {
            if (this.allowUserToHideColumns)
            {
                for (int columnIndex = 0; columnIndex < this.Columns.Count; columnIndex++)
                {
                    this.ValidateHeaderCellContextMenu(this.Columns[columnIndex].HeaderCell);
                }
            }
        }

        /// <summary>
        /// Keeps header cells in step with AllowUserToFilterData: each plain header cell is wrapped
        /// in a data-filter cell when it is on, and each wrapped cell's original is put back when
        /// it is off. Columns are auto-resized only when some header cell actually changed.
        /// </summary>
        private void ValidateDataFilter()
        {
            bool toAutoReziseColumns = false;

            if (this.allowUserToFilterData)
            {
                // Without a data source no cell is wrapped; the wrapping is tried again from
                // OnBindingContextChanged and OnDataBindingComplete.
                if (this.DataSource == null)
                    return;

                for (int columnIndex = 0; columnIndex < this.Columns.Count; columnIndex++)
                {
                    // Already wrapped cells are skipped, so repeated calls never nest one filter
                    // cell inside another.
                    if (!(this.Columns[columnIndex].HeaderCell is DataGridViewDataFilterColumnHeaderCell))
                    {
                        this.Columns[columnIndex].HeaderCell = new DataGridViewDataFilterColumnHeaderCell(this.Columns[columnIndex].HeaderCell);
                        toAutoReziseColumns = true;
                    }
                }

                if (toAutoReziseColumns)
                {
                    this.AutoResizeColumns();
                }
            }
            else
            {
                for (int columnIndex = 0; columnIndex < this.Columns.Count; columnIndex++)
                {
                    if (this.Columns[columnIndex].HeaderCell is DataGridViewDataFilterColumnHeaderCell)
                    {
                        ((DataGridViewDataFilterColumnHeaderCell)this.Columns[columnIndex].HeaderCell).FilteringEnabled = false;
                        // Filtering is switched off on the wrapper before its original header cell
                        // goes back on the column.
                        this.Columns[columnIndex].HeaderCell = ((DataGridViewDataFilterColumnHeaderCell)this.Columns[columnIndex].HeaderCell).OriginalHeaderCell;
                        toAutoReziseColumns = true;
                    }
                }
                if (toAutoReziseColumns)
                {
                    // The grid-wide filter is removed only after every column has its original
                    // header cell back, and only if at least one cell was unwrapped.
                    DataGridViewDataFilterColumnHeaderCell.RemoveFilter(this);
                    this.AutoResizeColumns();
                }
            }
        }

        /// <summary>
        /// Makes sure a header cell has its own context menu, created in the grid's components
        /// container, and hooks that menu to the shared Opening and ItemClicked handlers.
        /// </summary>
        private void ValidateHeaderCellContextMenu(DataGridViewHeaderCell headerCell)
        {
            if (headerCell.ContextMenuStrip == null)
            {
                headerCell.ContextMenuStrip = new ContextMenuStrip(this.components);
            }

            // The handlers are removed before they are added, so calling this several times for
            // the same header cell subscribes them only once.
            headerCell.ContextMenuStrip.Opening -= this.cmsHeaderCell_Opening;
            headerCell.ContextMenuStrip.Opening += this.cmsHeaderCell_Opening;
            headerCell.ContextMenuStrip.ItemClicked -= this.cms_ItemClicked;
            headerCell.ContextMenuStrip.ItemClicked += this.cms_ItemClicked;
        }

        /// <summary>
        /// Each newly added column's header cell gets a context menu when quick search or column
        /// hiding is enabled; the base handling runs first.
        /// </summary>
        protected override void OnColumnAdded(DataGridViewColumnEventArgs e)
        {
            base.OnColumnAdded(e);

            if (this.allowUserToQuickSearch || this.allowUserToHideColumns)
            {
                if (e.Column != null && e.Column.HeaderCell != null)
                {
                    this.ValidateHeaderCellContextMenu(e.Column.HeaderCell);
                }
            }
        }

        protected override void OnColumnRemoved(DataGridViewColumnEventArgs e)
        {
            base.OnColumnRemoved(e);
        }

        /// <summary>
        /// Handles grid shortcuts after the base key processing, dispatching on the exact modifier
        /// combination, so Ctrl+Shift+F, for example, does not reach the Ctrl+F case.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            switch (e.Modifiers)
            {
                case (Keys.Control | Keys.Shift):
                    {
                        switch (e.KeyCode)
                        {
                            case Keys.L:
                                {
                                    // Toggled through the property rather than the field, so
                                    // header cells are wrapped or unwrapped at once.
                                    this.AllowUserToFilterData = !this.AllowUserToFilterData;
                                    break;
                                }
                        }

                        break;
                    }

                case (Keys.Control | Keys.Alt):
                    {
                        // D1 to D9 have the key values of the characters 1 to 9, so
                        // (char)e.KeyValue gives the digit; Ctrl+Alt+3 looks for an item whose
                        // shortcut text is exactly Ctrl + Alt + 3.
                        if (e.KeyValue >= (int)Keys.D1 && e.KeyValue <= (int)Keys.D9)
                        {
                            foreach (ToolStripItem item in this.tsmiShowHideColumns.DropDownItems)
                            {
                                ToolStripMenuItem menuItem = item as ToolStripMenuItem;
                                if (menuItem != null && menuItem.ShortcutKeyDisplayString == "Ctrl + Alt + " + (char)e.KeyValue)
                                {
                                    // A matching item is handled as if it had been clicked in a
                                    // menu, with the grid as sender.
                                    this.cms_ItemClicked(this, new ToolStripItemClickedEventArgs(item));
                                }
                            }
                        }

                        break;
                    }

                case Keys.Alt:
                    {
                        switch (e.KeyCode)
                        {
                            case Keys.Up:
                            case Keys.Down:
                                {
                                    if (this.allowUserToFilterData && this.CurrentCell != null)
                                    {
                                        // The current cell's column is the one filtered. Only a
                                        // header cell that wraps a data filter can open the filter
                                        // menu.
                                        DataGridViewDataFilterColumnHeaderCell cell = this.CurrentCell.OwningColumn.HeaderCell as DataGridViewDataFilterColumnHeaderCell;

                                        if (cell != null)
                                        {
                                            cell.ShowDataFilterContextMenu();
                                            e.Handled = true;
                                        }
                                    }

                                    break;
                                }
                        }

                        break;
                    }

                case Keys.Control:
                    {
                        switch (e.KeyCode)
                        {
                            // CTRL + C
                            case Keys.C:
                                {
                                    // GetClipboardContent builds the copy of the selected cells
                                    // and may return null, hence the null-conditional read of its
                                    // text.
                                    DataObject clipboardContent = this.GetClipboardContent();
                                    string plainText = clipboardContent?.GetText(TextDataFormat.UnicodeText);

                                    // Only non-empty text replaces the clipboard; the second
                                    // argument to SetDataObject keeps the text there after the
                                    // application exits.
                                    if (!string.IsNullOrEmpty(plainText))
                                    {
                                        // Copy as text instead of html
                                        Clipboard.SetDataObject(plainText, true);
                                    }

                                    break;
                                }

                            // CTRL + F, CTRL + F3
                            case Keys.F:
                            case Keys.F3:
                                {
                                    // Quick find needs a current cell to start its search from.
                                    if (this.CurrentCell != null)
                                    {
                                        this.ShowQuickFind();
                                    }

                                    break;
                                }
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Feeds the auto-complete editor the values of the bound column, found by the current
        /// column's DataPropertyName. Only a DataSet, with the table picked by DataMember, or a
        /// DataTable bound directly is handled; any other source leaves the editor's list as it
        /// was.
        /// </summary>
        protected override void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs e)
        {
            base.OnEditingControlShowing(e);

            // The exact-type check means a class derived from the auto-complete editor gets no
            // list here.
            if (e.Control.GetType() == typeof(DataGridViewAutoCompleteEditingControl))
            {
                DataGridViewAutoCompleteEditingControl autoComplete = e.Control as DataGridViewAutoCompleteEditingControl;

                if (autoComplete != null)
                {
                    if (this.DataSource.GetType() == typeof(DataSet))
                    {
                        DataSet dataSet = (DataSet)this.DataSource;

                        if (dataSet != null && dataSet.Tables.Count > 0)
                        {
                            DataTable dataTable = dataSet.Tables[this.DataMember];
                            autoComplete.SetAutoCompleteCustomSource(dataTable, dataTable.Columns[this.CurrentCell.OwningColumn.DataPropertyName]);
                        }
                    }
                    else if (this.DataSource.GetType() == typeof(DataTable))
                    {
                        DataTable dataTable = (DataTable)this.DataSource;
                        autoComplete.SetAutoCompleteCustomSource(dataTable, dataTable.Columns[this.CurrentCell.OwningColumn.DataPropertyName]);
                    }
                }
            }
        }

        /// <summary>
        /// Marks a sort as pending before the base handler sorts on the header click; OnSorted
        /// clears the mark.
        /// </summary>
        protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            this.isBusySorting = true;
            base.OnColumnHeaderMouseClick(e);
        }

        protected override void OnSorted(EventArgs e)
        {
            base.OnSorted(e);
            this.isBusySorting = false;
        }

        protected override void Dispose(bool disposing)
        {
            // Nothing else disposes the column tree under Mono, and Mono's finalizer of a tool strip
            // host touches the hosted control's window from the finalizer thread.
            if (disposing && Type.GetType("Mono.Runtime") != null)
            {
                this.tstvColumnFilter.Dispose();
            }

            base.Dispose(disposing);
        }

        protected override void WndProc(ref Message m)
        {
            // Mono opens only the grid's own ContextMenuStrip, never a cell's. On Mono a
            // WM_CONTEXTMENU (screen point in LParam) over a column header opens the header
            // cell's menu instead.
            if (m.Msg == 0x007B && Type.GetType("Mono.Runtime") != null)
            {
                // LParam packs the screen x in its low word and y in its high word; each is cast
                // to short so negative coordinates, on monitors left of or above the primary, keep
                // their sign. LParam 0x00C80064 gives the screen point (100, 200) before
                // conversion to client coordinates.
                Point point = this.PointToClient(new Point((short)m.LParam.ToInt32(), (short)(m.LParam.ToInt32() >> 16)));
                HitTestInfo hit = this.HitTest(point.X, point.Y);

                // Only a hit on a column header that has a menu is handled here; other
                // context-menu messages and all other messages go to the base.
                if (hit.Type == DataGridViewHitTestType.ColumnHeader && this.Columns[hit.ColumnIndex].HeaderCell.ContextMenuStrip != null)
                {
                    this.Columns[hit.ColumnIndex].HeaderCell.ContextMenuStrip.Show(this, point);
                    // Returning without calling the base keeps the grid's own menu from opening as
                    // well.
                    return;
                }
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// A double click on a data row's content opens a non-modal details window for that row;
        /// header clicks arrive with RowIndex -1 and are excluded. When the window opens, the base
        /// handler, and with it the CellContentDoubleClick event, is skipped.
        /// </summary>
        protected override void OnCellContentDoubleClick(DataGridViewCellEventArgs e)
        {
            if (this.allowUserToDoubleClickForDetails && e.RowIndex >= 0)
            {
                RowDetailsForm rowDetails = new RowDetailsForm(this.Rows[e.RowIndex]);
                // Each details window is disposed when it closes, through rowDetails_FormClosed.
                rowDetails.FormClosed += this.rowDetails_FormClosed;
                rowDetails.Show();
            }
            else
            {
                base.OnCellContentDoubleClick(e);
            }
        }

        protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
        {
            base.OnCellDoubleClick(e);

            // Mono never raises CellContentDoubleClick, only CellDoubleClick.
            if (Type.GetType("Mono.Runtime") != null)
            {
                this.OnCellContentDoubleClick(e);
            }
        }

        /// <summary>
        /// A new binding context can bring new columns and a data source, so both the header menus
        /// and the filter cells are checked again.
        /// </summary>
        protected override void OnBindingContextChanged(EventArgs e)
        {
            base.OnBindingContextChanged(e);
            this.ValidateColumnFilter();
            this.ValidateDataFilter();
        }

        protected override void OnDataBindingComplete(DataGridViewBindingCompleteEventArgs e)
        {
            base.OnDataBindingComplete(e);
            // Mono binds a grid that is not yet on screen (a later tab, a hidden pane) only when it
            // gets its handle, and makes its columns then; their filter cells are built here.
            this.ValidateDataFilter();
        }

        /// <summary>
        /// Runs for every header cell's menu. The Find item, the Show/Hide item and the separator
        /// are single instances, and a tool strip item belongs to one strip at a time, so inserting
        /// them here moves them out of whichever header menu showed them last. cmsHeaderCell is
        /// pointed at the opening menu so the steps below act on it.
        /// </summary>
        private void cmsHeaderCell_Opening(object sender, CancelEventArgs e)
        {
            this.cmsHeaderCell = (ContextMenuStrip)sender;

            if (!this.cmsHeaderCell.Items.Contains(this.tsmiQuickFind))
            {
                // Find always sits at the top of the menu.
                this.cmsHeaderCell.Items.Insert(0, this.tsmiQuickFind);
            }

            if (this.allowUserToHideColumns)
            {
                if (!this.cmsHeaderCell.Items.Contains(this.tsmiShowHideColumns))
                {
                    // Inserted at the end rather than added: Mono's Add leaves an item taken
                    // from another header's menu parented to that menu, so it is not shown.
                    this.cmsHeaderCell.Items.Insert(this.cmsHeaderCell.Items.Count, this.tsmiShowHideColumns);
                }
            }
            else if (this.cmsHeaderCell.Items.Contains(this.tsmiShowHideColumns))
            {
                this.cmsHeaderCell.Items.Remove(this.tsmiShowHideColumns);
            }

            // The separator goes at index 1, between Find and the items after it, only while Find
            // has company; a menu holding Find alone loses its separator.
            if (this.cmsHeaderCell.Items.Contains(this.tsmiQuickFind) && this.cmsHeaderCell.Items.Count > 1)
            {
                if (this.tssQuickFind == null)
                {
                    this.tssQuickFind = new ToolStripSeparator();
                }

                if (!this.cmsHeaderCell.Items.Contains(this.tssQuickFind))
                {
                    this.cmsHeaderCell.Items.Insert(1, this.tssQuickFind);
                }
            }
            else if (this.tssQuickFind != null && this.cmsHeaderCell.Items.Contains(this.tssQuickFind))
            {
                this.cmsHeaderCell.Items.Remove(this.tssQuickFind);
            }

            // The opening is always allowed to go ahead.
            e.Cancel = false;
        }

        /// <summary>
        /// Rebuilds the checkbox tree of columns each time the Show/Hide submenu opens. The check
        /// handlers are detached during the rebuild so setting Checked in code changes no column,
        /// and BeginUpdate and EndUpdate keep the tree from redrawing per node.
        /// </summary>
        private void tstvColumnFilter_DropDownOpening(object sender, EventArgs e)
        {
            this.tstvColumnFilter.BeforeCheck -= this.tstvColumnFilter_BeforeCheck;
            this.tstvColumnFilter.AfterCheck -= this.tstvColumnFilter_AfterCheck;
            this.tstvColumnFilter.BeginUpdate();

            // First pass drops nodes whose text no longer names any column; walking backwards
            // keeps the indices of nodes not yet visited stable as nodes are removed.
            for (int nodeIndex = this.tstvColumnFilter.Nodes.Count - 1; nodeIndex >= 0; nodeIndex--)
            {
                bool columnExists = false;

                for (int columnIndex = 0; columnIndex < this.ColumnCount; columnIndex++)
                {
                    if (this.tstvColumnFilter.Nodes[nodeIndex].Text == this.GetColumnText(this.Columns[columnIndex]))
                    {
                        columnExists = true;
                        break;
                    }
                }

                if (!columnExists)
                {
                    this.tstvColumnFilter.Nodes[nodeIndex].Remove();
                }
            }

            // Second pass refreshes each surviving node's check and Tag from its column, or
            // inserts a new node at the column's index. Columns and nodes are matched by text, so
            // two columns with the same text share one node and the later column sets its check
            // and Tag.
            for (int columnIndex = 0; columnIndex < this.ColumnCount; columnIndex++)
            {
                bool nodeExists = false;
                string columnText = this.GetColumnText(this.Columns[columnIndex]);

                for (int nodeIndex = 0; nodeIndex < this.tstvColumnFilter.Nodes.Count; nodeIndex++)
                {
                    if (this.tstvColumnFilter.Nodes[nodeIndex].Text == columnText)
                    {
                        this.tstvColumnFilter.Nodes[nodeIndex].Checked = this.Columns[columnIndex].Visible;
                        this.tstvColumnFilter.Nodes[nodeIndex].Tag = this.Columns[columnIndex];
                        nodeExists = true;
                        break;
                    }
                }

                if (!nodeExists)
                {
                    TreeNode node = new TreeNode(columnText);
                    node.Checked = this.Columns[columnIndex].Visible;
                    node.Tag = this.Columns[columnIndex];
                    this.tstvColumnFilter.Nodes.Insert(this.Columns[columnIndex].Index, node);
                }
            }

            // Handlers are reattached before EndUpdate, ready for the user's clicks.
            this.tstvColumnFilter.BeforeCheck += this.tstvColumnFilter_BeforeCheck;
            this.tstvColumnFilter.AfterCheck += this.tstvColumnFilter_AfterCheck;
            this.tstvColumnFilter.EndUpdate();
        }

        /// <summary>
        /// Vetoes user checks that act on a node without a column, or that would uncheck the last
        /// visible column: with one visible column, unchecking it is cancelled because a count of 1
        /// is not above 1.
        /// </summary>
        private void tstvColumnFilter_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            // Changes made in code arrive with another action and pass without checks.
            if (e.Action == TreeViewAction.ByMouse || e.Action == TreeViewAction.ByKeyboard)
            {
                if (!(e.Node.Tag is DataGridViewColumn) || (e.Node.Checked && this.GetVisibleColumnCount() <= 1))
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Applies a user's check to the column's Visible flag. The visible-count guard repeats the
        /// BeforeCheck rule, so hiding still stops at one visible column.
        /// </summary>
        private void tstvColumnFilter_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (e.Action == TreeViewAction.ByMouse || e.Action == TreeViewAction.ByKeyboard)
            {
                if (e.Node.Tag is DataGridViewColumn)
                {
                    if (e.Node.Checked || this.GetVisibleColumnCount() > 1)
                    {
                        ((DataGridViewColumn)e.Node.Tag).Visible = e.Node.Checked;
                    }
                }
            }
        }

        private void cms_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ToolStripMenuItem menuItem = e.ClickedItem as ToolStripMenuItem;

            if (menuItem == null)
            {
                return;
            }

            // Menu items are matched by text, so any item captioned like Find opens the quick-find
            // box. As with Ctrl+F, the search needs a current cell to start from.
            if (menuItem.Text == this.tsmiQuickFind.Text && this.CurrentCell != null)
            {
                this.ShowQuickFind();
            }
        }

        /// <summary>
        /// Runs with each new search text: clears all row and cell selection, moves the current
        /// cell to QuickFindCell's result, selects that cell and its row, then scrolls so the found
        /// row is the first displayed.
        /// </summary>
        private void quickFind_SearchChanged(string search)
        {
            foreach (DataGridViewRow row in this.SelectedRows)
            {
                row.Selected = false;
            }

            foreach (DataGridViewCell cell in this.SelectedCells)
            {
                cell.Selected = false;
            }

            this.CurrentCell = this.QuickFindCell(search);
            this.CurrentCell.OwningRow.Selected = true;
            this.CurrentCell.Selected = true;

            if (this.SelectedCells.Count > 0)
            {
                this.FirstDisplayedScrollingRowIndex = this.SelectedCells[0].RowIndex;
            }
        }

        /// <summary>
        /// Hides the box and hands focus back to the grid so keyboard navigation resumes there.
        /// </summary>
        private void quickFind_SearchLeave(object sender, EventArgs e)
        {
            this.quickFind.Hide();
            this.Select();
            this.Focus();
        }

        private void rowDetails_FormClosed(object sender, FormClosedEventArgs e)
        {
            ((RowDetailsForm)sender).Dispose();
        }

        /// <summary>
        /// The three exporter handlers re-raise the exporter's events as the grid's own, with the
        /// grid as sender.
        /// </summary>
        private void dataGridViewExporter_ExportStarted(object sender, EventArgs e)
        {
            this.OnExportStarted(e);
        }

        private void dataGridViewExporter_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.OnExportProgressChanged(e);
        }

        private void dataGridViewExporter_ExportCompleted(object sender, EventArgs e)
        {
            this.OnExportCompleted(e);
        }

        /// <summary>
        /// Raised through OnExportStarted, OnExportProgressChanged and OnExportCompleted, normally
        /// from the export thread; handlers whose target is a control needing invoke are run on
        /// that control's thread.
        /// </summary>
        public event EventHandler ExportStarted;

        public event ProgressChangedEventHandler ExportProgressChanged;

        public event EventHandler ExportCompleted;
        /// <summary>
        /// Runs the given exporter on a new thread and returns at once. The relay handlers are
        /// removed before being added, so exporting again with the same exporter subscribes them
        /// once. The grid is disabled only if it was enabled when this was called, and re-enabled
        /// in the finally block whether the export succeeded or failed.
        /// </summary>
        public void Export(DataGridViewExporter dataGridViewExporter)
        {
            bool gridEnabled = this.Enabled;

            dataGridViewExporter.ExportStarted -= this.dataGridViewExporter_ExportStarted;
            dataGridViewExporter.ProgressChanged -= this.dataGridViewExporter_ProgressChanged;
            dataGridViewExporter.ExportCompleted -= this.dataGridViewExporter_ExportCompleted;

            dataGridViewExporter.ExportStarted += this.dataGridViewExporter_ExportStarted;
            dataGridViewExporter.ProgressChanged += this.dataGridViewExporter_ProgressChanged;
            dataGridViewExporter.ExportCompleted += this.dataGridViewExporter_ExportCompleted;

            // Invoke blocks this thread until the UI thread has applied Enabled, so the grid is
            // disabled before any export work begins. The thread is a foreground thread and keeps
            // the process alive until the export ends.
            Thread dataGridViewExportThread = new Thread(new ThreadStart(() =>
            {
                try
                {
                    if (gridEnabled)
                    {
                        this.Invoke(new MethodInvoker(() =>
                        {
                            this.Enabled = false;
                        }));
                    }

                    // The exporters here show their dialogs and read parts of the grid through
                    // Invoke on the grid's thread, since this runs off it.
                    dataGridViewExporter.Export();
                }
                catch (Exception exception)
                {
                    // A failure goes to the application's thread exception handling on the UI
                    // thread; left on this thread it would end the process.
                    this.BeginInvoke(new MethodInvoker(() => Application.OnThreadException(exception)));
                }
                finally
                {
                    if (gridEnabled)
                    {
                        this.Invoke(new MethodInvoker(() =>
                        {
                            this.Enabled = true;
                        }));
                    }
                }
            }))
            {
                Name = "DataGridViewExportThread"
            };

            dataGridViewExportThread.Start();
        }

        /// <summary>
        /// Calls each ExportStarted handler in turn: a handler whose target is a control needing
        /// invoke runs synchronously on that control's thread, others run on the calling thread. An
        /// exception from one handler is swallowed so the remaining handlers still run.
        /// </summary>
        private void OnExportStarted(EventArgs e)
        {
            EventHandler handler = this.ExportStarted;

            if (handler != null)
            {
                foreach (EventHandler handlerItem in handler.GetInvocationList())
                {
                    ISynchronizeInvoke syncronizer = handlerItem.Target as ISynchronizeInvoke;

                    try
                    {
                        if (syncronizer != null && syncronizer.InvokeRequired)
                        {
                            syncronizer.Invoke(handlerItem, new object[] { this, e });
                        }
                        else
                        {
                            handlerItem(this, e);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Same per-handler dispatch as OnExportStarted, carrying the exporter's progress
        /// percentage.
        /// </summary>
        private void OnExportProgressChanged(ProgressChangedEventArgs e)
        {
            ProgressChangedEventHandler handler = this.ExportProgressChanged;

            if (handler != null)
            {
                foreach (ProgressChangedEventHandler handlerItem in handler.GetInvocationList())
                {
                    ISynchronizeInvoke syncronizer = handlerItem.Target as ISynchronizeInvoke;

                    try
                    {
                        if (syncronizer != null && syncronizer.InvokeRequired)
                        {
                            syncronizer.Invoke(handlerItem, new object[] { this, e });
                        }
                        else
                        {
                            handlerItem(this, e);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Same per-handler dispatch as OnExportStarted, raised once an export ends, whether it
        /// wrote a file or not.
        /// </summary>
        private void OnExportCompleted(EventArgs e)
        {
            EventHandler handler = this.ExportCompleted;

            if (handler != null)
            {
                foreach (EventHandler handlerItem in handler.GetInvocationList())
                {
                    ISynchronizeInvoke syncronizer = handlerItem.Target as ISynchronizeInvoke;

                    try
                    {
                        if (syncronizer != null && syncronizer.InvokeRequired)
                        {
                            syncronizer.Invoke(handlerItem, new object[] { this, e });
                        }
                        else
                        {
                            handlerItem(this, e);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Base for grid exporters: holds the grid together with the header and visible-only
        /// options, lets subclasses raise start, progress and completion events, and supplies
        /// per-cell value and format conversions. Subclasses implement Export, which the grid's
        /// Export method runs on a worker thread.
        /// </summary>
        public abstract class DataGridViewExporter
        {
            protected DataGridView dataGridView;
            protected bool exportColumnHeaders = true;
            protected bool exportVisibleColumnsOnly = true;
            public event EventHandler ExportStarted;
            public event ProgressChangedEventHandler ProgressChanged;
            public event EventHandler ExportCompleted;
            public abstract void Export();
            /// <summary>
            /// Only boxed int, double, float and decimal count as numeric; long, short, byte and
            /// other numeric types do not, so IsString treats them as strings and CellValue writes
            /// their formatted text.
            /// </summary>
            public static bool IsNumeric(object value)
            {
                return
                    value is int ||
                    value is double ||
                    value is float ||
                    value is decimal;
            }
            public static bool IsBoolean(object value)
            {
                return
                    value is bool;
            }
            public static bool IsDateTime(object value)
            {
                return
                    value is DateTime;
            }
            /// <summary>
            /// True for anything not recognised as numeric, boolean or DateTime, including null and
            /// DBNull.
            /// </summary>
            public static bool IsString(object value)
            {
                if (IsNumeric(value))
                {
                    return false;
                }
                if (IsBoolean(value))
                {
                    return false;
                }
                if (IsDateTime(value))
                {
                    return false;
                }

                return true;
            }
            /// <summary>
            /// Headers and visible-columns-only both default to true.
            /// </summary>
            public DataGridViewExporter(DataGridView dataGridView) : this(dataGridView, true, true)
            {
            }
            public DataGridViewExporter(DataGridView dataGridView, bool exportColumnHeaders) : this(dataGridView, exportColumnHeaders, true)
            {
            }
            public DataGridViewExporter(DataGridView dataGridView, bool exportColumnHeaders, bool exportVisibleColumnsOnly)
            {
                this.dataGridView = dataGridView;
                this.exportColumnHeaders = exportColumnHeaders;
                this.exportVisibleColumnsOnly = exportVisibleColumnsOnly;
            }
            public bool ExportHeaders
            {
                get
                {
                    return exportColumnHeaders;
                }
                set
                {
                    exportColumnHeaders = value;
                }
            }
            public bool ExportVisibleColumnsOnly
            {
                get
                {
                    return exportVisibleColumnsOnly;
                }
                set
                {
                    exportVisibleColumnsOnly = value;
                }
            }
            /// <summary>
            /// Same per-handler dispatch as the grid's own raisers, with the exporter as sender;
            /// the grid relays these to its own events.
            /// </summary>
            protected virtual void OnExportStarted(EventArgs e)
            {
                EventHandler handler = this.ExportStarted;

                if (handler != null)
                {
                    foreach (EventHandler handlerItem in handler.GetInvocationList())
                    {
                        ISynchronizeInvoke syncronizer = handlerItem.Target as ISynchronizeInvoke;

                        try
                        {
                            if (syncronizer != null && syncronizer.InvokeRequired)
                            {
                                syncronizer.Invoke(handlerItem, new object[] { this, e });
                            }
                            else
                            {
                                handlerItem(this, e);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            /// <summary>
            /// The exporters here raise this once per written row, as a whole percentage.
            /// </summary>
            protected virtual void OnProgressChanged(ProgressChangedEventArgs e)
            {
                ProgressChangedEventHandler handler = this.ProgressChanged;

                if (handler != null)
                {
                    foreach (ProgressChangedEventHandler handlerItem in handler.GetInvocationList())
                    {
                        ISynchronizeInvoke syncronizer = handlerItem.Target as ISynchronizeInvoke;

                        try
                        {
                            if (syncronizer != null && syncronizer.InvokeRequired)
                            {
                                syncronizer.Invoke(handlerItem, new object[] { this, e });
                            }
                            else
                            {
                                handlerItem(this, e);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            protected virtual void OnExportCompleted(EventArgs e)
            {
                EventHandler handler = this.ExportCompleted;

                if (handler != null)
                {
                    foreach (EventHandler handlerItem in handler.GetInvocationList())
                    {
                        ISynchronizeInvoke syncronizer = handlerItem.Target as ISynchronizeInvoke;

                        try
                        {
                            if (syncronizer != null && syncronizer.InvokeRequired)
                            {
                                syncronizer.Invoke(handlerItem, new object[] { this, e });
                            }
                            else
                            {
                                handlerItem(this, e);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            /// <summary>
            /// Resolves the index against the grid's columns and defers to the column overload, so
            /// a subclass only needs to override that one.
            /// </summary>
            public virtual bool IsExportableColumn(int columnIndex)
            {
                return this.IsExportableColumn(this.dataGridView.Columns[columnIndex]);
            }

            /// <summary>
            /// With visible-only off every column qualifies; otherwise only visible ones do.
            /// </summary>
            public virtual bool IsExportableColumn(DataGridViewColumn column)
            {
                return !this.ExportVisibleColumnsOnly || column.Visible;
            }

            /// <summary>
            /// Picks a number format for the Excel exporter: the cell's own style format, else the
            /// column's default. C and C2, in either case, become a fixed dollar pattern with two
            /// decimals, and a DateTime cell with no format gets a fixed date pattern; any other
            /// empty format stays empty.
            /// </summary>
            public virtual object CellFormat(DataGridViewCell cell)
            {
                string format = string.IsNullOrEmpty(cell.Style.Format) ? cell.OwningColumn.DefaultCellStyle.Format : cell.Style.Format;

                if (format.ToUpper() == "C" || format.ToUpper() == "C2")
                {
                    format = "$0.00";
                }

                if (cell.Value is DateTime)
                {
                    if (format == "")
                    {
                        format = "yyyy/mm/d";
                    }
                }

                return format;
            }

            /// <summary>
            /// Turns a cell into the value written out. Checkbox cells become text: DBNull gives
            /// Unknown, a boolean formatted value gives True or False, and otherwise the value's
            /// text is compared with the column's FalseValue, so with FalseValue N a value N gives
            /// False and any other value gives True. Numbers and dates are returned raw; everything
            /// else, including a checkbox column with no FalseValue, uses the formatted value.
            /// </summary>
            public virtual object CellValue(DataGridViewCell cell)
            {
                if (cell is DataGridViewCheckBoxCell)
                {
                    if (cell.Value is DBNull)
                    {
                        return "Unknown";
                    }

                    if (cell.FormattedValue is bool)
                    {
                        return (bool)cell.FormattedValue ? "True" : "False";
                    }

                    object falseValue = ((DataGridViewCheckBoxColumn)cell.DataGridView.Columns[cell.ColumnIndex]).FalseValue;

                    if (falseValue != null)
                    {
                        return falseValue.Equals(cell.Value.ToString()) ? "False" : "True";
                    }
                }
                else if (IsNumeric(cell.Value) || cell.Value is DateTime)
                {
                    return cell.Value;
                }

                return cell.FormattedValue;
            }
        }
        /// <summary>
        /// Writes the grid as delimited text to a file chosen in an options dialog. The file name,
        /// encoding, header choice, delimiter and text qualifier confirmed there are kept in static
        /// fields and prefill the next dialog, whichever grid in the process exports next.
        /// </summary>
        public class DataGridViewCsvExporter : DataGridViewExporter
        {
            private static string dialogSelectedFile = null;
            /// <summary>
            /// Starts as code page 1252 and is replaced by each confirmed dialog's choice.
            /// </summary>
            private static Encoding _encoding = System.Text.Encoding.GetEncoding(1252);
            private static bool _exportColumnHeaders = true;
            private static string _delimiter = ",";
            private static string _textqualifier = "\"";

            /// <summary>
            /// Formats one field. DBNull becomes an empty field. Text is wrapped in the qualifier
            /// only when it holds the delimiter, the qualifier or a line break, with each qualifier
            /// doubled: with comma and double quote, a,b becomes "a,b" and say "hi" becomes "say
            /// ""hi""". Text without any of these is written as it is.
            /// </summary>
            public static string GetFileLineCsvExpression(object value, string delimiter, string textQualifier)
            {
                if (value == DBNull.Value)
                {
                    return string.Empty;
                }

                if (Objects.IsString(value))
                {
                    string stringValue = (string)value;

                    if (stringValue.Contains(delimiter) ||
                        stringValue.Contains(textQualifier) ||
                        stringValue.Contains("\r") ||
                        stringValue.Contains("\n"))
                    {
                        return textQualifier + EscapeQuote(stringValue, textQualifier) + textQualifier;
                    }
                    else
                    {
                        return stringValue;
                    }
                }

                // Non-string values are wrapped the same way when their text holds the delimiter,
                // e.g. 1,5 under a comma decimal mark; any qualifier in their text is doubled.
                string text = value.ToString();
                if (text.Contains(delimiter) || text.Contains(textQualifier) || text.Contains("\r") || text.Contains("\n"))
                {
                    return textQualifier + EscapeQuote(text, textQualifier) + textQualifier;
                }
                return EscapeQuote(text, textQualifier);
            }

            /// <summary>
            /// Doubles every occurrence of the qualifier; a null or empty qualifier turns escaping
            /// off and the value comes back unchanged.
            /// </summary>
            private static string EscapeQuote(string value, string textQualifier)
            {
                if (!string.IsNullOrEmpty(textQualifier))
                {
                    return value.Replace(textQualifier, textQualifier + textQualifier);
                }
                else
                {
                    return value;
                }
            }

            /// <summary>
            /// The one-argument form takes the header choice last confirmed in the dialog rather
            /// than the base default.
            /// </summary>
            public DataGridViewCsvExporter(DataGridView dataGridView) : base(dataGridView, _exportColumnHeaders)
            {
            }
            public DataGridViewCsvExporter(DataGridView dataGridView, bool exportColumnHeaders) : base(dataGridView, exportColumnHeaders)
            {
            }
            public DataGridViewCsvExporter(DataGridView dataGridView, bool exportColumnHeaders, bool exportVisibleColumnsOnly) : base(dataGridView, exportColumnHeaders, exportVisibleColumnsOnly)
            {
            }
            /// <summary>
            /// Raises ExportStarted, asks for options on the grid's thread, then writes the header
            /// line and one line per row, raising progress after each row. Cancelling the dialog
            /// returns early, yet ExportCompleted is still raised from the finally block; any
            /// failure is rethrown wrapped, with Data export failed. before its message.
            /// </summary>
            public override void Export()
            {
                try
                {
                    base.OnExportStarted(EventArgs.Empty);

                    // Display Dialog to get file name path
                    string fileName = "Table";

                    // The suggested name comes from the parent's Text, or a TabStripItem parent's
                    // Caption when that text is empty, with characters unfit for file names and
                    // all spaces removed: a parent titled My Data: 1 suggests MyData1. Without a
                    // parent the name stays Table.
                    this.dataGridView.Invoke(new MethodInvoker(() =>
                    {
                        if (this.dataGridView.Parent != null)
                        {
                            fileName = this.dataGridView.Parent.Text;

                            if (string.IsNullOrEmpty(fileName))
                            {
                                if (this.dataGridView.Parent is TabStripItem)
                                {
                                    fileName = ((TabStripItem)this.dataGridView.Parent).Caption;
                                }
                                else
                                {
                                    fileName = "Table";
                                }
                            }

                            foreach (char character in ":\\/?*[]<>| ".ToCharArray())
                            {
                                fileName = fileName.Replace(character.ToString(), "");
                            }
                        }

                        using (CsvExportOptionsForm csvExportOptionsForm = new CsvExportOptionsForm(CsvExportTarget.File))
                        {
                            // A file picked in an earlier export takes precedence over the name
                            // derived from the parent.
                            if (string.IsNullOrEmpty(dialogSelectedFile))
                            {
                                csvExportOptionsForm.FileName = fileName;
                            }
                            else
                            {
                                csvExportOptionsForm.FileName = dialogSelectedFile;
                            }

                            csvExportOptionsForm.Encoding = _encoding;
                            csvExportOptionsForm.DataRowHeader = exportColumnHeaders;
                            csvExportOptionsForm.Delimiter = _delimiter;
                            csvExportOptionsForm.TextQualifier = _textqualifier;

                            // Only a confirmed dialog updates the remembered settings; Cancel sets
                            // fileName to null as the signal to stop.
                            if (csvExportOptionsForm.ShowDialog(this.dataGridView) == DialogResult.Cancel)
                            {
                                fileName = null;
                            }
                            else
                            {
                                fileName = csvExportOptionsForm.FileName;
                                dialogSelectedFile = csvExportOptionsForm.FileName;
                                _encoding = csvExportOptionsForm.Encoding;
                                exportColumnHeaders = csvExportOptionsForm.DataRowHeader;
                                _exportColumnHeaders = exportColumnHeaders;
                                _delimiter = csvExportOptionsForm.Delimiter;
                                _textqualifier = csvExportOptionsForm.TextQualifier;
                            }
                        }
                    }));

                    if (fileName == null)
                    {
                        return;
                    }

                    // The file is overwritten rather than appended to, in the chosen encoding.
                    using (StreamWriter csv = new StreamWriter(fileName, false, _encoding))
                    {
                        int rowsCount = this.dataGridView.RowCount;
                        int columnsCount = this.dataGridView.ColumnCount;
                        string line = string.Empty;
                        List<int> exportableColumnIndexes = new List<int>();

                        // Exportable columns are collected once, so every line has the same fields
                        // in the same order.
                        for (int columnIndex = 0; columnIndex < columnsCount; columnIndex++)
                        {
                            if (this.IsExportableColumn(columnIndex))
                            {
                                exportableColumnIndexes.Add(columnIndex);
                            }
                        }

                        if (exportColumnHeaders)
                        {
                            for (int columnIndex = 0; columnIndex < exportableColumnIndexes.Count; columnIndex++)
                            {
                                // Fields are joined with the delimiter, with none after the last
                                // field.
                                line = line + TalvaRel.Windows.Forms.DataGridView.DataGridViewCsvExporter.GetFileLineCsvExpression(this.dataGridView.Columns[exportableColumnIndexes[columnIndex]].HeaderText, _delimiter, _textqualifier) + (columnIndex < exportableColumnIndexes.Count - 1 ? _delimiter : string.Empty);
                            }

                            csv.WriteLine(line);
                        }

                        for (int rowIndex = 0; rowIndex < rowsCount; rowIndex++)
                        {
                            line = string.Empty;

                            for (int columnIndex = 0; columnIndex < exportableColumnIndexes.Count; columnIndex++)
                            {
                                line = line + TalvaRel.Windows.Forms.DataGridView.DataGridViewCsvExporter.GetFileLineCsvExpression(this.CellValue(this.dataGridView[exportableColumnIndexes[columnIndex], rowIndex]), _delimiter, _textqualifier) + (columnIndex < exportableColumnIndexes.Count - 1 ? _delimiter : string.Empty);
                            }

                            csv.WriteLine(line);

                            // Whole percentage of rows written, truncated: with three rows
                            // progress reads 33, 66 and 100. With no rows the loop never runs, so
                            // there is no division by zero.
                            int progress = (int)(decimal.Divide(rowIndex + 1, rowsCount) * 100);
                            this.OnProgressChanged(new ProgressChangedEventArgs(progress, null));
                        }

                        csv.Flush();
                        csv.Close();
                    }
                }
                catch (Exception exception)
                {
                    throw new Exception(string.Format("Data export failed. {0}", exception.Message), exception);
                }
                finally
                {
                    this.OnExportCompleted(EventArgs.Empty);
                }
            }

            public override bool IsExportableColumn(DataGridViewColumn column)
            {
                // Button and image columns hold no exportable data and are always skipped. The
                // image-list and progress columns are image columns by their image cells.
                if (column is DataGridViewButtonColumn || column is DataGridViewImageColumn || column.CellTemplate is DataGridViewImageCell)
                {
                    return false;
                }

                return base.IsExportableColumn(column);
            }
        }
        /// <summary>
        /// Builds a new workbook through the late-bound Excel wrappers below: a single worksheet
        /// named after the grid's tab, a styled header row, one sheet row per grid row, then shows
        /// the workbook to the user.
        /// </summary>
        public class DataGridViewExcelExporter : DataGridViewExporter
        {
            public DataGridViewExcelExporter(DataGridView dataGridView) : base(dataGridView)
            {
            }

            public DataGridViewExcelExporter(DataGridView dataGridView, bool exportColumnHeaders) : base(dataGridView, exportColumnHeaders)
            {
            }

            public DataGridViewExcelExporter(DataGridView dataGridView, bool exportColumnHeaders, bool exportVisibleColumnsOnly) : base(dataGridView, exportColumnHeaders, exportVisibleColumnsOnly)
            {
            }

            /// <summary>
            /// Reports whether the interop assembly could be loaded; the outcome is cached after
            /// the first check.
            /// </summary>
            public static bool IsExcelInstalled
            {
                get
                {
                    return Excel.IsExcelInstalled;
                }
            }

            public override void Export()
            {
                try
                {
                    base.OnExportStarted(EventArgs.Empty);

                    // Constructing the wrapper starts an instance of the application and adds a
                    // workbook; it stays hidden while the cells are filled.
                    Excel excel = new Excel();

                    excel.Workbook.Visible = false;

                    // Deletes every sheet after the first, counting down so the sheets still to
                    // delete keep their indices; sheet indices start at 1.
                    for (int index = excel.Workbook.Worksheets.Count; index > 1; index--)
                    {
                        excel.Workbook.Worksheets[index].Delete();
                    }

                    int rowsCount = 0;
                    int columnsCount = 0;

                    // Grid counts are read on the grid's thread through Invoke, since this runs on
                    // the export thread.
                    this.dataGridView.Invoke(new MethodInvoker(() =>
                    {
                        rowsCount = this.dataGridView.RowCount;
                        columnsCount = this.dataGridView.ColumnCount;
                    }));

                    Worksheet worksheet = excel.Workbook.Worksheets[1];
                    // The sheet is named Table unless the parent has empty Text and is a
                    // TabStripItem, in which case its Caption is used.
                    string worksheetName = "Table";

                    this.dataGridView.Invoke(new MethodInvoker(() =>
                    {
                        if (this.dataGridView.Parent != null && string.IsNullOrEmpty(this.dataGridView.Parent.Text))
                        {
                            if (this.dataGridView.Parent is TabStripItem)
                            {
                                worksheetName = ((TabStripItem)this.dataGridView.Parent).Caption;
                            }
                        }
                    }));

                    // Removes the characters a sheet name may not contain.
                    foreach (char character in ":\\/?*[]".ToCharArray())
                    {
                        worksheetName = worksheetName.Replace(character.ToString(), "");
                    }

                    // Names longer than 31 characters are cut to 28 plus three dots, exactly 31; a
                    // 40-character name keeps its first 28.
                    if (worksheetName.Length > 31)
                    {
                        worksheetName = worksheetName.Substring(0, 28) + "...";
                    }

                    worksheet.Name = worksheetName;

                    List<int> exportableColumnIndexes = new List<int>();

                    // exportableColumnIndex is the 1-based sheet column and advances only for
                    // exportable columns, so skipped grid columns leave no gaps. Every exported
                    // column is set to text format and font size 8 before any data is written.
                    for (int columnIndex = 0, exportableColumnIndex = 1; columnIndex < columnsCount; columnIndex++)
                    {
                        if (this.IsExportableColumn(columnIndex))
                        {
                            Range dataCell = worksheet[1, exportableColumnIndex++];

                            dataCell.EntireColumn.NumberFormat = "@";
                            dataCell.EntireColumn.Font.Size = 8;

                            // Header captions go in sheet row 1, drawn white and bold on gray.
                            if (exportColumnHeaders)
                            {
                                dataCell.Value = this.dataGridView.Columns[columnIndex].HeaderText;
                                dataCell.Interior.Color = Color.Gray;
                                dataCell.Font.Color = Color.White;
                                dataCell.Font.Bold = true;
                            }

                            exportableColumnIndexes.Add(columnIndex);
                        }
                    }

                    for (int rowIndex = 0; rowIndex < rowsCount; rowIndex++)
                    {
                        for (int columnIndex = 0, exportedColumnIndex = 1; columnIndex < exportableColumnIndexes.Count; columnIndex++)
                        {
                            // Data starts on sheet row 2 under a header row, or on row 1 without
                            // one; grid row 0 with headers lands on sheet row 2.
                            Range dataCell = worksheet[rowIndex + (exportColumnHeaders ? 2 : 1), exportedColumnIndex];
                            object format = this.CellFormat(this.dataGridView[exportableColumnIndexes[columnIndex], rowIndex]);

                            // Any format other than the text format @, including an empty one, is
                            // applied to the cell and replaces the column-wide text format.
                            if (format.ToString() != "@")
                            {
                                dataCell.NumberFormat = format;
                            }

                            object value = this.CellValue(this.dataGridView[exportableColumnIndexes[columnIndex], rowIndex]);

                            // A null value is skipped, leaving the cell empty.
                            if (value != null)
                            {
                                dataCell.Value = value;
                            }

                            exportedColumnIndex++;
                        }

                        int progress = (int)(decimal.Divide(rowIndex + 1, rowsCount) * 100);
                        this.OnProgressChanged(new ProgressChangedEventArgs(progress, null));
                    }

                    // Columns are auto-fitted only after all rows are written, so the widths take
                    // the data into account.
                    for (int columnIndex = 0, exportedColumnIndex = 1; columnIndex < exportableColumnIndexes.Count; columnIndex++)
                    {
                        worksheet[1, exportedColumnIndex++].EntireColumn.AutoFit();
                    }

                    // The first sheet is activated and the workbook made visible for the user;
                    // Dispose here only drops this wrapper's references and leaves the application
                    // open.
                    excel.Workbook.Worksheets[1].Activate();
                    excel.Workbook.Visible = true;
                    excel.Dispose();
                }
                catch (Exception exception)
                {
                    throw new Exception("Data export failed. " + exception.Message, exception);
                }
                finally
                {
                    this.OnExportCompleted(EventArgs.Empty);
                }
            }

            /// <summary>
            /// Skips button and image columns; unlike the CSV exporter, it does not also look at
            /// the cell template.
            /// </summary>
            public override bool IsExportableColumn(DataGridViewColumn column)
            {
                if (column is DataGridViewButtonColumn || column is DataGridViewImageColumn)
                {
                    return false;
                }

                return base.IsExportableColumn(column);
            }
            /// <summary>
            /// Late-bound wrapper over the Excel application object. The interop assembly is loaded
            /// by its full name at run time and every member is reached through reflection, so no
            /// compile-time reference to it is needed. The static constructor resolves the
            /// application types once the assembly is found, and the other wrappers take their
            /// types from s_assemblyExcel.
            /// </summary>
            public class Excel : IDisposable
            {
                private const string ASSEMBLY2003 = "Microsoft.Office.Interop.Excel, Version=11.0.0.0, Culture=neutral, PublicKeyToken=71e9bce111e9429c";
                internal static Type applicationType;
                internal static Type applicationClassType;
                private static bool? s_isExcelInstalled = null;
                /// <summary>
                /// Set by IsAssemblyInstalled on a successful load and read by every wrapper's
                /// static constructor.
                /// </summary>
                internal static Assembly s_assemblyExcel;
                private object excel = null;
                private Workbook workbook = null;

                /// <summary>
                /// When the assembly cannot be loaded the types stay null, and constructing an
                /// instance throws from its own check.
                /// </summary>
                static Excel()
                {
                    if (!IsExcelInstalled)
                    {
                        return;
                    }

                    // Create types for Excel.Application
                    applicationType = s_assemblyExcel.GetType("Microsoft.Office.Interop.Excel._Application");
                    applicationClassType = s_assemblyExcel.GetType("Microsoft.Office.Interop.Excel.ApplicationClass");
                }

                /// <summary>
                /// Gets a boolean indicating whether Excel Interop is installed.
                /// </summary>
                public static bool IsExcelInstalled
                {
                    get
                    {
                        if (!s_isExcelInstalled.HasValue)
                        {
                            // The first call tries the load and caches the outcome, so later calls
                            // neither retry nor repeat it.
                            s_isExcelInstalled = IsAssemblyInstalled(ASSEMBLY2003);
                        }

                        return s_isExcelInstalled.Value;
                    }
                }

                /// <summary>
                /// Gets a boolean indicating whether the assembly specified is installed.
                /// </summary>
                private static bool IsAssemblyInstalled(string assembly)
                {
                    // A load failure of any kind counts as not installed.
                    try
                    {
                        s_assemblyExcel = Assembly.Load(assembly);
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                }

                /// <summary>
                /// Checks for the assembly again, then creates the application class through its
                /// parameterless constructor and opens a new workbook in it.
                /// </summary>
                public Excel()
                {
                    if (!IsAssemblyInstalled(ASSEMBLY2003))
                    {
                        throw new Exception("Excel interop is not installed.");
                    }

                    excel = applicationClassType.GetConstructor(new Type[] { }).Invoke(new object[] { });
                    workbook = new Workbook(this);
                }

                /// <summary>
                /// Gets the worksheet based on workbook and index.
                /// </summary>
                /// <param name="workbook">A workbook in Excel.</param>
                /// <param name="index">Index of the document starting from 1 to count.</param>
                /// <returns>The Excel worksheet.</returns>
                public Worksheet this[Workbook workbook, int index]
                {
                    // Reads from the workbook passed in, not from this instance's own workbook.
                    get
                    {
                        return workbook.Worksheets[index];
                    }
                }

                /// <summary>
                /// Gets the work book.
                /// </summary>
                public Workbook Workbook
                {
                    get
                    {
                        return this.workbook;
                    }
                }

                /// <summary>
                /// Quits the desktop application Excel.
                /// </summary>
                public void Quit()
                {
                    // Quit is looked up on the application interface type and invoked on the
                    // application object.
                    applicationType.GetMethod("Quit").Invoke(excel, null);
                }

                /// <summary>
                /// Gets the type.
                /// </summary>
                internal Type GetType()
                {
                    // Hides object.GetType inside this assembly: calling GetType on a wrapper
                    // returns the interop type it wraps, which the other wrappers use to look up
                    // properties and methods.
                    return applicationClassType;
                }

                /// <summary>
                /// Gets the object of Excel Applicationclass.
                /// </summary>
                internal object GetObject()
                {
                    return this.excel;
                }
                /// <summary>
                /// Acts as the destructor.
                /// </summary>
                public void Dispose()
                {
                    // Only drops the references; the application keeps running and is not told to
                    // quit.
                    this.workbook = null;
                    this.excel = null;
                }
            }
            /// <summary>
            /// Wraps one interop workbook, created by adding to the application's Workbooks
            /// collection.
            /// </summary>
            public class Workbook
            {
                private static Type workbookType = null;
                private static Type workbooksType = null;
                private object workbook = null;

                static Workbook()
                {
                    // Reading Excel.s_assemblyExcel first runs Excel's static constructor, which
                    // performs the assembly load these lookups need.
                    workbookType = Excel.s_assemblyExcel.GetType("Microsoft.Office.Interop.Excel._Workbook");
                    workbooksType = Excel.s_assemblyExcel.GetType("Microsoft.Office.Interop.Excel.Workbooks");
                }

                public Workbook(Excel excel)
                {
                    object workbooks = Excel.applicationClassType.GetProperty("Workbooks").GetValue(excel.GetObject(), null);
                    // Workbooks.Add with Type.Missing adds a workbook with default content.
                    this.workbook = workbooksType.GetMethod("Add").Invoke(workbooks, new object[] { Type.Missing });
                }

                /// <summary>
                /// Visibility belongs to the application, so both accessors go through the
                /// workbook's Application property.
                /// </summary>
                public bool Visible
                {
                    get
                    {
                        object application = workbookType.GetProperty("Application").GetValue(this.workbook, null);
                        return (bool)Excel.applicationType.GetProperty("Visible").GetValue(application, null);
                    }
                    set
                    {
                        object application = workbookType.GetProperty("Application").GetValue(this.workbook, null);
                        Excel.applicationType.GetProperty("Visible").SetValue(application, value, null);
                    }
                }

                /// <summary>
                /// Each read wraps a new Sheets object around the workbook's current Worksheets
                /// collection.
                /// </summary>
                public Sheets Worksheets
                {
                    get
                    {
                        return new Sheets(this);
                    }
                }

                internal object GetObject()
                {
                    return this.workbook;
                }

                internal Type GetType()
                {
                    return workbookType;
                }
            }
            public class Sheets
            {
                internal static Type sheetsType = null;
                private object worksheets = null;

                static Sheets()
                {
                    sheetsType = Excel.s_assemblyExcel.GetType("Microsoft.Office.Interop.Excel.Sheets");
                }

                public Sheets(Workbook workbook)
                {
                    // workbook.GetType() is the wrapper's own method here, returning the interop
                    // workbook type.
                    this.worksheets = workbook.GetType().GetProperty("Worksheets").GetValue(workbook.GetObject(), null);
                }

                /// <summary>
                /// Indices start at 1, as in the interop collection; each read wraps the sheet
                /// anew.
                /// </summary>
                public Worksheet this[int index]
                {
                    get
                    {
                        return new Worksheet(this, index);
                    }
                }

                public int Count
                {
                    get
                    {
                        // Convert.ToInt32 accepts whichever boxed numeric type the late-bound
                        // Count returns.
                        return Convert.ToInt32(sheetsType.GetProperty("Count").GetValue(this.worksheets, null));
                    }
                }

                /// <summary>
                /// Appends a sheet after the current last one: Add takes before, after, count and
                /// type, passed here as missing, the last sheet, one, and the worksheet type parsed
                /// from its enum by name.
                /// </summary>
                public Worksheet Add()
                {
                    object _Missing = Type.Missing;
                    object lastWorksheet = sheetsType.GetMethod("get_Item").Invoke(worksheets, new object[] { this.Count });
                    object xlWorksheet = Enum.Parse(Excel.s_assemblyExcel.GetType("Microsoft.Office.Interop.Excel.XlSheetType"), "xlWorksheet");

                    return new Worksheet(sheetsType.GetMethod("Add").Invoke(worksheets, new object[] { _Missing, lastWorksheet, 1, xlWorksheet }));
                }

                internal object GetObject()
                {
                    return this.worksheets;
                }

                internal Type GetType()
                {
                    return sheetsType;
                }
            }
            /// <summary>
            /// Wraps one worksheet, reached either from an existing interop object or by 1-based
            /// index in a Sheets collection.
            /// </summary>
            public class Worksheet
            {
                internal static Type worksheetType = null;
                private object worksheet = null;

                static Worksheet()
                {
                    worksheetType = Excel.s_assemblyExcel.GetType("Microsoft.Office.Interop.Excel._Worksheet");
                }

                public static Type Type
                {
                    get
                    {
                        return worksheetType;
                    }
                }

                internal Worksheet(object worksheet)
                {
                    this.worksheet = worksheet;
                }

                public Worksheet(Sheets worksheets, int index)
                {
                    this.worksheet = worksheets.GetType().GetMethod("get_Item").Invoke(worksheets.GetObject(), new object[] { index });
                }

                /// <summary>
                /// Row and column are 1-based; worksheet[1, 1] is the top-left cell.
                /// </summary>
                public Range this[int row, int column]
                {
                    get
                    {
                        return new Range(this, row, column);
                    }
                }

                public string Name
                {
                    get
                    {
                        return (string)worksheetType.GetProperty("Name").GetValue(this.worksheet, null);
                    }
                    set
                    {
                        worksheetType.GetProperty("Name").SetValue(this.worksheet, value, null);
                    }
                }

                public void Activate()
                {
                    worksheetType.GetMethod("Activate").Invoke(this.worksheet, null);
                }

                public void Delete()
                {
                    worksheetType.GetMethod("Delete").Invoke(this.worksheet, null);
                }

                internal object GetObject()
                {
                    return worksheet;
                }

                internal Type GetType()
                {
                    return worksheetType;
                }
            }
            /// <summary>
            /// Wraps a cell or range. The interop type's members are looked up once in the static
            /// constructor and reused by every instance, while Font, Interior and EntireColumn are
            /// wrapped on first read and cached per instance.
            /// </summary>
            public class Range
            {
                internal static Type rangeType = null;
                private static PropertyInfo cellIndex = null;
                private static PropertyInfo value2PropInfo = null;
                private static PropertyInfo numberFormatPropInfo = null;
                private static PropertyInfo fontPropInfo = null;
                private static PropertyInfo interiorPropInfo = null;
                private static PropertyInfo entireColumnPropInfo = null;
                private static MethodInfo autoFitMethodInfo = null;
                private object cell = null;
                private Font font = null;
                private Interior interior = null;
                private Range entireColumn = null;

                static Range()
                {
                    rangeType = Excel.s_assemblyExcel.GetType("Microsoft.Office.Interop.Excel.Range");
                    // The Item property taking two ints indexes the Cells range by row and column.
                    cellIndex = rangeType.GetProperty("Item", new Type[] { typeof(Int32), typeof(Int32) });
                    value2PropInfo = rangeType.GetProperty("Value2");
                    numberFormatPropInfo = rangeType.GetProperty("NumberFormat");
                    fontPropInfo = rangeType.GetProperty("Font");
                    interiorPropInfo = rangeType.GetProperty("Interior");
                    entireColumnPropInfo = rangeType.GetProperty("EntireColumn");
                    // Range.Type already returns rangeType here because it was assigned above.
                    autoFitMethodInfo = Range.Type.GetMethod("AutoFit");
                }


                public static Type Type
                {
                    get
                    {
                        return rangeType;
                    }
                }

                internal Range(object cell)
                {
                    this.cell = cell;
                }

                public Range(Worksheet worksheet, int row, int column)
                {
                    // Takes the worksheet's Cells range and indexes it, so row and column follow
                    // its 1-based addressing.
                    object cells = Worksheet.Type.GetProperty("Cells").GetValue(worksheet.GetObject(), null);
                    this.cell = cellIndex.GetValue(cells, new object[] { row, column });
                }

                /// <summary>
                /// Reads and writes the range's Value2 property.
                /// </summary>
                public object Value
                {
                    get
                    {
                        return value2PropInfo.GetValue(this.cell, null);
                    }
                    set
                    {
                        value2PropInfo.SetValue(this.cell, value, null);
                    }
                }

                public object NumberFormat
                {
                    get
                    {
                        return numberFormatPropInfo.GetValue(this.cell, null);
                    }
                    set
                    {
                        numberFormatPropInfo.SetValue(this.cell, value, null);
                    }
                }

                public Font Font
                {
                    get
                    {
                        if (this.font == null)
                        {
                            this.font = new Font(fontPropInfo.GetValue(this.cell, null));
                        }

                        return this.font;
                    }
                }

                public Interior Interior
                {
                    get
                    {
                        if (this.interior == null)
                        {
                            this.interior = new Interior(interiorPropInfo.GetValue(cell, null));
                        }

                        return this.interior;
                    }
                }

                /// <summary>
                /// For a column-wide range the wrapped object is the whole column, so setting
                /// NumberFormat or Font on it reaches every cell in that column.
                /// </summary>
                public Range EntireColumn
                {
                    get
                    {
                        if (this.entireColumn == null)
                        {
                            this.entireColumn = new Range(entireColumnPropInfo.GetValue(this.cell, null));
                        }

                        return this.entireColumn;
                    }
                }

                public void AutoFit()
                {
                    autoFitMethodInfo.Invoke(cell, null);
                }

                internal object GetObject()
                {
                    return this.cell;
                }

                internal Type GetType()
                {
                    return rangeType;
                }
            }
            /// <summary>
            /// Wraps a range's font; the property handles are resolved once per process.
            /// </summary>
            public class Font
            {
                private static Type fontType = null;
                private static PropertyInfo colorPropInfo = null;
                private static PropertyInfo sizePropInfo = null;
                private static PropertyInfo boldPropInfo = null;
                private object font = null;

                static Font()
                {
                    fontType = Excel.s_assemblyExcel.GetType("Microsoft.Office.Interop.Excel.Font");
                    colorPropInfo = fontType.GetProperty("Color");
                    sizePropInfo = fontType.GetProperty("Size");
                    boldPropInfo = fontType.GetProperty("Bold");
                }

                internal Font(object font)
                {
                    this.font = font;
                }

                /// <summary>
                /// Colors cross as Win32 integers with red in the low byte: Color.Gray, (128, 128,
                /// 128), becomes 0x808080 and Color.White becomes 0xFFFFFF.
                /// </summary>
                public Color Color
                {
                    get
                    {
                        return ColorTranslator.FromWin32((int)colorPropInfo.GetValue(this.font, null));
                    }
                    set
                    {
                        colorPropInfo.SetValue(this.font, ColorTranslator.ToWin32(value), null);
                    }
                }

                public int Size
                {
                    get
                    {
                        return (int)sizePropInfo.GetValue(this.font, null);
                    }
                    set
                    {
                        sizePropInfo.SetValue(this.font, value, null);
                    }
                }

                public bool Bold
                {
                    get
                    {
                        return (bool)boldPropInfo.GetValue(this.font, null);
                    }
                    set
                    {
                        boldPropInfo.SetValue(this.font, value, null);
                    }
                }
            }
            /// <summary>
            /// Wraps a range's fill; its Color uses the same Win32 conversion as Font.Color.
            /// </summary>
            public class Interior
            {
                private static Type interiorType = null;
                private static PropertyInfo colorPropInfo = null;
                private object interior = null;

                static Interior()
                {
                    interiorType = Excel.s_assemblyExcel.GetType("Microsoft.Office.Interop.Excel.Interior");
                    colorPropInfo = interiorType.GetProperty("Color");
                }

                internal Interior(object interior)
                {
                    this.interior = interior;
                }

                public Color Color
                {
                    get
                    {
                        return ColorTranslator.FromWin32((int)colorPropInfo.GetValue(this.interior, null));
                    }
                    set
                    {
                        colorPropInfo.SetValue(this.interior, ColorTranslator.ToWin32(value), null);
                    }
                }
            }
        }
    }
}
