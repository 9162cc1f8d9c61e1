/*
 * Builds a read-only listing of one DataGridView row: the constructor copies the grid's columns,
 * sorts the copy by DisplayIndex and adds one list item per column holding the header text and the
 * cell's formatted value, with the column kept in the item's Tag. InitializeComponent must run
 * first, since it creates the list view and headers that the constructor fills and resizes.
 */
namespace TalvaRel.Windows.Forms
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Modeless window listing one grid row as column / value pairs, in display order. Values are
    /// the text the grid shows. Escape closes it.
    /// </summary>
    [System.ComponentModel.ToolboxItem(false)]
    [System.ComponentModel.DesignerCategory("TalvaRel")]
    public class RowDetailsForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.ListView listViewDetails;
        private ColumnHeader columnHeaderColumn;
        private ColumnHeader columnHeaderValue;

        public RowDetailsForm(DataGridViewRow row)
        {
            this.InitializeComponent();

            // A row not attached to a grid leaves the list empty and keeps the default title "Row
            // Details".
            if (row.DataGridView != null)
            {
                // Index is zero-based, so row 0 is titled "Row 1 Details".
                this.Text = string.Format("Row {0} Details", row.Index + 1);

                // Columns are listed in display order, the way the user sees them in the grid.
                // (Mono's Columns.GetFirstColumn/GetNextColumn return null, so they are sorted here.)
                DataGridViewColumn[] columns = new DataGridViewColumn[row.DataGridView.Columns.Count];
                row.DataGridView.Columns.CopyTo(columns, 0);
                Array.Sort(columns, (left, right) => left.DisplayIndex.CompareTo(right.DisplayIndex));

                foreach (DataGridViewColumn column in columns)
                {
                    object value = row.Cells[column.Index].FormattedValue;

                    ListViewItem item = new ListViewItem(column.HeaderText);
                    // A null value or an image gives an empty cell instead of a type name.
                    item.SubItems.Add(value == null || value is Image ? string.Empty : value.ToString());
                    item.Tag = column;
                    this.listViewDetails.Items.Add(item);
                }
            }

            // Only the first column is fitted to its content; the value column keeps its width of
            // 240.
            this.columnHeaderColumn.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                this.Close();
                return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        private void InitializeComponent()
        {
            this.listViewDetails = new System.Windows.Forms.ListView();
            this.columnHeaderColumn = new ColumnHeader();
            this.columnHeaderValue = new ColumnHeader();
            this.SuspendLayout();
            //
            // listViewDetails
            //
            this.listViewDetails.Columns.AddRange(new ColumnHeader[] {
            this.columnHeaderColumn,
            this.columnHeaderValue});
            this.listViewDetails.Dock = DockStyle.Fill;
            this.listViewDetails.FullRowSelect = true;
            this.listViewDetails.GridLines = true;
            this.listViewDetails.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.listViewDetails.Name = "listViewDetails";
            this.listViewDetails.View = View.Details;
            //
            // columnHeaderColumn
            //
            this.columnHeaderColumn.Text = "Column";
            this.columnHeaderColumn.Width = 120;
            //
            // columnHeaderValue
            //
            this.columnHeaderValue.Text = "Value";
            this.columnHeaderValue.Width = 240;
            //
            // RowDetailsForm
            //
            this.ClientSize = new Size(400, 300);
            this.Controls.Add(this.listViewDetails);
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.Name = "RowDetailsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Row Details";
            this.ResumeLayout(false);
        }
    }
}
