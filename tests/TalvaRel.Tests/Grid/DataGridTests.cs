/*
 * Checks the custom TalvaRel DataGrid against a People table from TestGrid. Binding a DataSet
 * yields one table style whose column styles and widths follow that table. ExtractDataSet builds a
 * DataSet around a bare DataTable, but a DataView source leaves DataSet null.
 */
namespace TalvaRel.Tests.Grid
{
    using System.Data;
    using System.Linq;
    using System.Windows.Forms;
    using Xunit;

    public class DataGridTests
    {
        [Fact]
        public void TableStyles_FollowTheBoundTablesColumnTypes_AndSizeToContent()
        {
            DataSet dataSet = new DataSet();
            dataSet.Tables.Add(TestGrid.People());

            using (System.Windows.Forms.Form form = new System.Windows.Forms.Form())
            {
                TalvaRel.Windows.Forms.DataGrid grid = new TalvaRel.Windows.Forms.DataGrid { Dock = DockStyle.Fill };
                form.Controls.Add(grid);
                form.Show();
                // Binding happens after Show, so the grid has a handle for measuring text.
                grid.SetDataBinding(dataSet, "People");

                Assert.Same(dataSet, grid.DataSet);
                DataGridTableStyle style = grid.CreateTableStyles().Cast<DataGridTableStyle>().Single();
                Assert.Equal("People", style.MappingName);
                // The first two column styles align left and the third aligns right.
                Assert.Equal("Left Left Right", string.Join(" ", style.GridColumnStyles.Cast<DataGridColumnStyle>().Select(c => c.Alignment)));

                grid.AutoResizeColumns(style);
                DataGridColumnStyle name = style.GridColumnStyles["Name"];
                int headerWidth = (int)grid.CreateGraphics().MeasureString("Name", style.HeaderFont).Width + 5;
                // Header text width plus 5; a Name column wider than that shows its width came
                // from the cell contents.
                Assert.True(name.Width > headerWidth);
            }
        }

        [Fact]
        public void ExtractDataSet_WrapsATable_ButNotAView()
        {
            DataTable table = TestGrid.People();
            TalvaRel.Windows.Forms.DataGrid grid = new TalvaRel.Windows.Forms.DataGrid { Name = "grid" };
            grid.DataSource = table;
            DataSet wrapped = TalvaRel.Windows.Forms.DataGrid.ExtractDataSet(grid);
            // The wrapper takes the grid's Name with 's DataSet appended, and holds the same table
            // instance.
            Assert.Equal("grid's DataSet", wrapped.DataSetName);
            Assert.Same(table, wrapped.Tables[0]);

            grid.DataSource = table.DefaultView;
            // A DataView source gets no wrapping DataSet.
            Assert.Null(grid.DataSet);
        }
    }
}
