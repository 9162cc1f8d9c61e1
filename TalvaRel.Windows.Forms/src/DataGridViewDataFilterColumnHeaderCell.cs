/*
 * Filters a DataGridView's bound list by the values picked in its column headers. Each wrapped
 * header cell keeps its picked value and the row-filter expression built from it. ApplyFilter
 * joins the expressions of every header through BuildFilter and sets the result on the list that
 * GetBindingListView finds. The grid's MouseDown opens a menu that GetDistinctValues fills. A pick
 * from that menu stores the new value and expression, then applies the joined filter again. Paint
 * draws the button inside the right padding that the constructor adds.
 */
namespace TalvaRel.Windows.Forms.DataGridViewUtils
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Globalization;
    using System.Text;
    using System.Windows.Forms;

    /// <summary>
    /// Column header cell with a drop-down button that lists the column's distinct values. Picking a
    /// value filters the grid's bound list (DataView.RowFilter, or IBindingListView.Filter of any
    /// other source) to the rows holding it; "(All)" removes the column's filter again. The filters
    /// of all columns are joined with AND. The wrapped original cell is kept so the grid can put it
    /// back when filtering is turned off.
    /// </summary>
    public class DataGridViewDataFilterColumnHeaderCell : DataGridViewColumnHeaderCell
    {
        /// <summary>
        /// Width of the drop-down button in pixels; the constructor, GetDropDownButtonBounds and
        /// Paint all depend on this value.
        /// </summary>
        private const int DropDownButtonWidth = 15;
        private const string AllText = "(All)";
        private const string BlanksText = "(Blanks)";

        /// <summary>
        /// The cell this one replaced; it is kept as given and never changed here.
        /// </summary>
        private DataGridViewColumnHeaderCell originalHeaderCell;
        private bool filteringEnabled = true;
        /// <summary>
        /// Kept in step with filterValue: it is empty when filterValue is null, and holds the
        /// expression from GetFilterExpression otherwise.
        /// </summary>
        private string filterExpression = string.Empty;
        /// <summary>
        /// Null means no filter, DBNull.Value means "(Blanks)", and any other value is the value
        /// picked from the menu.
        /// </summary>
        private object filterValue;
        private ContextMenuStrip dataFilterMenu;
        /// <summary>
        /// The grid whose MouseDown this cell is subscribed to. It is kept separately because
        /// DataGridView already points to the new grid when OnDataGridViewChanged runs.
        /// </summary>
        private System.Windows.Forms.DataGridView mouseDataGridView;

        public DataGridViewDataFilterColumnHeaderCell(DataGridViewColumnHeaderCell original)
        {
            this.originalHeaderCell = original;

            // The wrapper takes over what the user sees and uses of the original cell: text, menu,
            // tooltip and style. The style is copied, so the padding added for the button does not
            // reach the original.
            this.Value = original.Value;
            this.ContextMenuStrip = original.ContextMenuStrip;
            this.ToolTipText = original.ToolTipText;
            this.ErrorText = original.ErrorText;
            this.Tag = original.Tag;

            // Reading Style on a cell that has none creates an empty style, so the original is
            // cloned only when it really has one.
            if (original.HasStyle)
            {
                this.Style = original.Style.Clone();
            }

            Padding padding = this.Style.Padding;
            // Widens the right padding by the button plus 2 pixels, so the header text stops
            // before the button. With a right padding of 3 the new padding is 3 + 15 + 2 = 20.
            this.Style.Padding = new Padding(padding.Left, padding.Top, padding.Right + DropDownButtonWidth + 2, padding.Bottom);
        }

        [Browsable(false)]
        public DataGridViewColumnHeaderCell OriginalHeaderCell
        {
            get
            {
                return this.originalHeaderCell;
            }
        }

        /// <summary>
        /// Turning filtering off drops this column's filter and hides the drop-down button.
        /// </summary>
        [DefaultValue(true)]
        public bool FilteringEnabled
        {
            get
            {
                return this.filteringEnabled;
            }

            set
            {
                this.filteringEnabled = value;

                // The list is refiltered only when this column was filtering; turning the feature
                // off with no filter set only repaints the header.
                if (!value && this.filterValue != null)
                {
                    this.filterValue = null;
                    this.filterExpression = string.Empty;
                    ApplyFilter(this.DataGridView);
                }

                this.InvalidateHeader();
            }
        }

        /// <summary>
        /// Gives a short status such as "3 of 10 records" while the grid's bound list is filtered,
        /// and an empty string when it is not.
        /// </summary>
        public static string GetFilterStatus(System.Windows.Forms.DataGridView dataGridView)
        {
            IBindingListView list = GetBindingListView(dataGridView);

            if (list == null || string.IsNullOrEmpty(list.Filter))
            {
                return string.Empty;
            }

            DataView dataView = list as DataView;

            // list.Count is the filtered count. The total comes from a new unfiltered view over
            // the same table that keeps the same RowStateFilter, so rows such as deleted ones are
            // left out of both numbers alike.
            if (dataView != null && dataView.Table != null)
            {
                int total = new DataView(dataView.Table, string.Empty, string.Empty, dataView.RowStateFilter).Count;
                return string.Format("{0} of {1} records", list.Count, total);
            }

            return string.Format("{0} records", list.Count);
        }

        /// <summary>
        /// Clears the filter of every column and of the grid's bound list.
        /// </summary>
        public static void RemoveFilter(System.Windows.Forms.DataGridView dataGridView)
        {
            if (dataGridView == null)
            {
                return;
            }

            // Each header's state is reset directly instead of through ApplyFilter, so the list is
            // cleared only once, after the loop.
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                DataGridViewDataFilterColumnHeaderCell cell = column.HeaderCell as DataGridViewDataFilterColumnHeaderCell;

                if (cell != null)
                {
                    cell.filterValue = null;
                    cell.filterExpression = string.Empty;
                    cell.InvalidateHeader();
                }
            }

            IBindingListView list = GetBindingListView(dataGridView);

            if (list != null && list.SupportsFiltering)
            {
                list.RemoveFilter();
            }
        }

        /// <summary>
        /// Drops the list of the column's values below the header.
        /// </summary>
        public void ShowDataFilterContextMenu()
        {
            System.Windows.Forms.DataGridView dataGridView = this.DataGridView;

            if (dataGridView == null || !this.filteringEnabled || this.OwningColumn == null)
            {
                return;
            }

            IBindingListView list = GetBindingListView(dataGridView);
            // GetProperty returns null when list is null, so the SupportsFiltering test below runs
            // only on a list that exists.
            PropertyDescriptor property = GetProperty(list, this.OwningColumn.DataPropertyName);

            // Unbound columns and sources that cannot filter have nothing to offer.
            if (property == null || !list.SupportsFiltering)
            {
                return;
            }

            // A single menu is created and then reused; its items are rebuilt on every opening so
            // they match the current data and filters.
            if (this.dataFilterMenu == null)
            {
                this.dataFilterMenu = new ContextMenuStrip();
                this.dataFilterMenu.ShowCheckMargin = true;
                this.dataFilterMenu.ShowImageMargin = false;
            }

            this.dataFilterMenu.Items.Clear();

            ToolStripMenuItem allItem = new ToolStripMenuItem(AllText);
            // "(All)" has no Tag, and dataFilterItem_Click reads a null Tag as "remove this
            // column's filter".
            allItem.Checked = this.filterValue == null;
            allItem.Click += this.dataFilterItem_Click;
            this.dataFilterMenu.Items.Add(allItem);

            bool hasBlanks;
            List<object> values = this.GetDistinctValues(list, property, out hasBlanks);

            if (hasBlanks)
            {
                ToolStripMenuItem blanksItem = new ToolStripMenuItem(BlanksText);
                blanksItem.Tag = DBNull.Value;
                blanksItem.Checked = this.filterValue == DBNull.Value;
                blanksItem.Click += this.dataFilterItem_Click;
                this.dataFilterMenu.Items.Add(blanksItem);
            }

            // The separator is added only when at least one real value follows "(All)" and
            // "(Blanks)".
            if (values.Count > 0)
            {
                this.dataFilterMenu.Items.Add(new ToolStripSeparator());
            }

            foreach (object value in values)
            {
                ToolStripMenuItem valueItem = new ToolStripMenuItem(this.FormatFilterValue(value));
                valueItem.Tag = value;
                // Equals, not ==, is used because the values are boxed; a boxed 3 matches a stored
                // boxed 3 only through Equals.
                valueItem.Checked = value.Equals(this.filterValue);
                valueItem.Click += this.dataFilterItem_Click;
                this.dataFilterMenu.Items.Add(valueItem);
            }

            // Row index -1 selects the column header, so the menu drops down from the header's
            // bottom-left corner.
            Rectangle headerBounds = dataGridView.GetCellDisplayRectangle(this.ColumnIndex, -1, false);
            this.dataFilterMenu.Show(dataGridView, new Point(headerBounds.Left, headerBounds.Bottom));
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates dataGridViewElementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // The base paints the header first, so the button is drawn on top of the text and
            // background.
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, dataGridViewElementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);

            if (!this.filteringEnabled || (paintParts & DataGridViewPaintParts.ContentBackground) == 0)
            {
                return;
            }

            Rectangle button = GetDropDownButtonBounds(cellBounds);

            // Headers 4 pixels high or less produce a button height of zero or below, so nothing
            // is drawn.
            if (button.Width <= 0 || button.Height <= 0)
            {
                return;
            }

            // A filtered column shows its button highlighted.
            using (Brush back = new SolidBrush(this.filterValue != null ? SystemColors.Highlight : SystemColors.Control))
            {
                graphics.FillRectangle(back, button);
            }

            graphics.DrawRectangle(SystemPens.ControlDark, button.X, button.Y, button.Width - 1, button.Height - 1);

            int middleX = button.X + (button.Width / 2);
            int middleY = button.Y + (button.Height / 2);
            // A small downward triangle: the base runs from middleX-3 to middleX+4 on the row
            // middleY-1, and the tip is at (middleX, middleY+3).
            Point[] arrow = new Point[] { new Point(middleX - 3, middleY - 1), new Point(middleX + 4, middleY - 1), new Point(middleX, middleY + 3) };

            graphics.FillPolygon(this.filterValue != null ? SystemBrushes.HighlightText : SystemBrushes.ControlText, arrow);
        }

        protected override void OnDataGridViewChanged()
        {
            // The button is watched through the grid's own mouse events: Mono passes no header
            // clicks on to the header cells.
            if (this.mouseDataGridView != null)
            {
                // The handler is removed from the previous grid, so a cell moved between grids
                // answers only to the one it belongs to now.
                this.mouseDataGridView.MouseDown -= this.dataGridView_MouseDown;
            }

            this.mouseDataGridView = this.DataGridView;

            if (this.mouseDataGridView != null)
            {
                this.mouseDataGridView.MouseDown += this.dataGridView_MouseDown;
            }

            base.OnDataGridViewChanged();
        }

        private static Rectangle GetDropDownButtonBounds(Rectangle cellBounds)
        {
            // Example: a header 22 pixels high gives a button of height min(15, 18) = 15, top at
            // Top + 3 and X at Right - 18. A header 16 pixels high gives height 12.
            int height = Math.Min(DropDownButtonWidth, cellBounds.Height - 4);

            return new Rectangle(cellBounds.Right - DropDownButtonWidth - 3, cellBounds.Top + ((cellBounds.Height - height) / 2), DropDownButtonWidth, height);
        }

        private static IBindingListView GetBindingListView(System.Windows.Forms.DataGridView dataGridView)
        {
            if (dataGridView == null || dataGridView.DataSource == null)
            {
                return null;
            }

            // The grid's own currency manager holds the list it shows, e.g. a DataTable's
            // DefaultView.
            if (dataGridView.BindingContext != null)
            {
                // The list is taken from the grid's currency manager, so the filter is set on the
                // same list instance that the grid shows.
                CurrencyManager currencyManager = dataGridView.BindingContext[dataGridView.DataSource, dataGridView.DataMember] as CurrencyManager;

                if (currencyManager != null)
                {
                    return currencyManager.List as IBindingListView;
                }
            }

            // Without a binding context, the list is resolved from the data source and data member
            // directly.
            return ListBindingHelper.GetList(dataGridView.DataSource, dataGridView.DataMember) as IBindingListView;
        }

        private static PropertyDescriptor GetProperty(IBindingListView list, string propertyName)
        {
            if (list == null || string.IsNullOrEmpty(propertyName))
            {
                return null;
            }

            // The name match ignores case (the second argument is true).
            return ListBindingHelper.GetListItemProperties(list).Find(propertyName, true);
        }

        /// <summary>
        /// Joins the filters of all columns but the one given.
        /// </summary>
        private static string BuildFilter(System.Windows.Forms.DataGridView dataGridView, DataGridViewDataFilterColumnHeaderCell excluded)
        {
            // Example result: "([Name] = 'Ann') AND ([Count] = 3)". Passing null for excluded
            // includes every column.
            StringBuilder filter = new StringBuilder();

            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                DataGridViewDataFilterColumnHeaderCell cell = column.HeaderCell as DataGridViewDataFilterColumnHeaderCell;

                if (cell != null && cell != excluded && !string.IsNullOrEmpty(cell.filterExpression))
                {
                    if (filter.Length > 0)
                    {
                        filter.Append(" AND ");
                    }

                    filter.Append("(").Append(cell.filterExpression).Append(")");
                }
            }

            return filter.ToString();
        }

        private static void ApplyFilter(System.Windows.Forms.DataGridView dataGridView)
        {
            IBindingListView list = GetBindingListView(dataGridView);

            if (list == null || !list.SupportsFiltering)
            {
                return;
            }

            string filter = BuildFilter(dataGridView, null);

            // An empty joined filter calls RemoveFilter instead of setting an empty Filter string.
            if (filter.Length == 0)
            {
                list.RemoveFilter();
            }
            else
            {
                list.Filter = filter;
            }
        }

        /// <summary>
        /// Values of the rows that pass the other columns' filters, so the list offers only what
        /// can still be picked. Null, DBNull and empty text count as blanks.
        /// </summary>
        private List<object> GetDistinctValues(IBindingListView list, PropertyDescriptor property, out bool hasBlanks)
        {
            // Lists that are not DataViews are read as they are, so their values are already
            // narrowed by this column's own filter as well.
            IEnumerable rows = list;
            DataView dataView = list as DataView;

            if (dataView != null && dataView.Table != null)
            {
                // A new view over the table that applies every filter except this column's own.
                // Other values of this column therefore stay listed while one of them is picked.
                rows = new DataView(dataView.Table, BuildFilter(this.DataGridView, this), string.Empty, dataView.RowStateFilter);
            }

            List<object> values = new List<object>();
            // Duplicates are dropped through the values' own Equals and GetHashCode; the first
            // order of appearance is kept until the sort below.
            Hashtable seen = new Hashtable();

            hasBlanks = false;

            foreach (object row in rows)
            {
                object value = property.GetValue(row);

                if (value == null || value == DBNull.Value || (value is string && ((string)value).Length == 0))
                {
                    hasBlanks = true;
                }
                else if (!seen.ContainsKey(value))
                {
                    seen.Add(value, null);
                    values.Add(value);
                }
            }

            // Only the first value is checked for IComparable before all values are sorted with
            // the default comparer.
            if (values.Count > 0 && values[0] is IComparable)
            {
                values.Sort(Comparer<object>.Default);
            }

            return values;
        }

        private string FormatFilterValue(object value)
        {
            IFormattable formattable = value as IFormattable;
            // Example: a decimal 3.5 with a column format of "N2" is shown as "3.50" in the
            // current culture; without a format, ToString is used.
            string format = this.OwningColumn.DefaultCellStyle.Format;

            if (formattable != null && !string.IsNullOrEmpty(format))
            {
                return formattable.ToString(format, CultureInfo.CurrentCulture);
            }

            return value.ToString();
        }

        /// <summary>
        /// Row filter for one value of this column, e.g. [Name] = 'O''Brien' or [Count] = 3.
        /// Dates match to the second; types without a literal form are compared as text.
        /// </summary>
        private string GetFilterExpression(object value, Type valueType)
        {
            // Backslashes are doubled and ] becomes \], so a property named "Price]x" turns into
            // [Price\]x].
            string column = "[" + this.OwningColumn.DataPropertyName.Replace("\\", "\\\\").Replace("]", "\\]") + "]";

            if (value == DBNull.Value)
            {
                // For text columns, blanks also match empty strings, following the rule
                // GetDistinctValues uses. When the property type is unknown (null), only IS NULL
                // is used.
                return valueType == typeof(string) ? column + " IS NULL OR " + column + " = ''" : column + " IS NULL";
            }

            if (value is string || value is char)
            {
                // Single quotes are doubled, so O'Brien becomes 'O''Brien'.
                return column + " = '" + value.ToString().Replace("'", "''") + "'";
            }

            if (value is bool)
            {
                return column + " = " + ((bool)value ? "true" : "false");
            }

            if (value is DateTime)
            {
                // Cuts the value down to a whole second using ticks (10,000,000 per second).
                // Example: 10:15:30.750 gives the range 10:15:30 (included) to 10:15:31
                // (excluded), so fractions of a second still match.
                DateTime second = ((DateTime)value).AddTicks(-(((DateTime)value).Ticks % TimeSpan.TicksPerSecond));
                return column + " >= #" + second.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "# AND " + column + " < #" + second.AddSeconds(1).ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "#";
            }

            if (value is double)
            {
                // "R" with the invariant culture writes a decimal point and enough digits to read
                // back the same double, e.g. 0.1 and not "0,1".
                return column + " = " + ((double)value).ToString("R", CultureInfo.InvariantCulture);
            }

            if (value is float)
            {
                return column + " = " + ((float)value).ToString("R", CultureInfo.InvariantCulture);
            }

            if (value is decimal || value is int || value is long || value is short || value is byte || value is sbyte || value is uint || value is ulong || value is ushort)
            {
                return column + " = " + Convert.ToString(value, CultureInfo.InvariantCulture);
            }

            // Any other type, such as a Guid, is matched by converting the column to text and
            // comparing it with the value's ToString.
            return "Convert(" + column + ", 'System.String') = '" + value.ToString().Replace("'", "''") + "'";
        }

        private void InvalidateHeader()
        {
            // Row index -1 addresses the header, so only this header cell is repainted.
            if (this.DataGridView != null && this.ColumnIndex >= 0)
            {
                this.DataGridView.InvalidateCell(this.ColumnIndex, -1);
            }
        }

        private void dataGridView_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the cell that currently heads its column answers; an unwrapped one stays quiet.
            if (!this.filteringEnabled || e.Button != MouseButtons.Left || this.OwningColumn == null || this.OwningColumn.HeaderCell != this)
            {
                return;
            }

            // e.Location is in the grid's client coordinates, the same coordinates as the header
            // rectangle used here.
            Rectangle headerBounds = this.mouseDataGridView.GetCellDisplayRectangle(this.ColumnIndex, -1, false);

            if (GetDropDownButtonBounds(headerBounds).Contains(e.Location))
            {
                this.ShowDataFilterContextMenu();
            }
        }

        private void dataFilterItem_Click(object sender, EventArgs e)
        {
            if (this.DataGridView == null)
            {
                return;
            }

            // The menu is closed before refiltering, so the grid redraws without the menu still
            // open.
            this.dataFilterMenu.Close();

            // Tag is null for "(All)", DBNull.Value for "(Blanks)", or the raw value of the
            // column.
            object value = ((ToolStripItem)sender).Tag;

            if (value == null)
            {
                this.filterValue = null;
                this.filterExpression = string.Empty;
            }
            else
            {
                // The property type is looked up again at click time; it decides how blanks and
                // values are written in GetFilterExpression.
                PropertyDescriptor property = GetProperty(GetBindingListView(this.DataGridView), this.OwningColumn.DataPropertyName);

                this.filterValue = value;
                this.filterExpression = this.GetFilterExpression(value, property == null ? null : property.PropertyType);
            }

            // The whole filter is rebuilt from every column, so filters set in other columns stay
            // in effect.
            ApplyFilter(this.DataGridView);
            this.InvalidateHeader();
        }
    }
}
