namespace TalvaRel.Tests.Grid
{
    using System;
    using System.Data;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using TalvaRel.Windows.Forms;
    using Xunit;

    public class GridColumnTests
    {
        [Fact]
        public void AutoComplete_EditorOffersTheBoundTablesValues()
        {
            DataTable table = TestGrid.People();

            using (TestGrid grid = new TestGrid(table))
            {
                DataGridViewAutoCompleteColumn column = new DataGridViewAutoCompleteColumn { Name = "CityAC", DataPropertyName = "City" };
                grid.Columns.Add(column);
                // The column's own list starts empty; the editor fills its list from the bound
                // table when editing starts.
                Assert.Empty(column.AutoCompleteCustomSource);

                grid.CurrentCell = grid["CityAC", 0];
                grid.BeginEdit(true);
                DataGridViewAutoCompleteEditingControl editor = Assert.IsType<DataGridViewAutoCompleteEditingControl>(grid.EditingControl);
                Assert.Equal("Oslo", editor.Text);
                // The values of City in row order with duplicates dropped: Oslo, Bern, Bert's null
                // as an empty string, then Cork, with the second Oslo not repeated.
                Assert.Equal(new[] { "Oslo", "Bern", "", "Cork" }, editor.AutoCompleteCustomSource.Cast<string>());
                grid.CancelEdit();
                // Leaves edit mode so that the next BeginEdit opens the editor again.
                grid.EndEdit();

                // From the column's own cells.
                column.UpdateAutoCompleteCustomSource();
                Assert.Equal(new[] { "Oslo", "Bern", "", "Cork" }, column.AutoCompleteCustomSource.Cast<string>());

                // The column's input limit reaches the editor.
                column.MaxInputLength = 5;
                grid.BeginEdit(true);
                Assert.Equal(5, ((TextBox)grid.EditingControl).MaxLength);
                grid.CancelEdit();
                grid.EndEdit();

                // An unbound column takes its own values, not those of an unbound column before it.
                grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Note" });
                DataGridViewAutoCompleteColumn tag = new DataGridViewAutoCompleteColumn { Name = "Tag" };
                grid.Columns.Add(tag);
                // Note holds note in row 0, and Tag holds tag there with rows 1 to 4 empty, so the
                // expected list is tag followed by one empty string.
                grid["Note", 0].Value = "note";
                grid["Tag", 0].Value = "tag";
                tag.UpdateAutoCompleteCustomSource();
                Assert.Equal(new[] { "tag", "" }, tag.AutoCompleteCustomSource.Cast<string>());
            }
        }

        [Fact]
        public void DateTimePicker_EditsAndCommitsTheDate()
        {
            DataTable table = new DataTable("Dates");
            table.Columns.Add("When", typeof(DateTime));
            table.Rows.Add(new DateTime(2020, 5, 6, 7, 8, 9));
            // Row 1 holds DBNull, so the picker's start value for an empty cell can be checked.
            table.Rows.Add(DBNull.Value);

            using (TestGrid grid = new TestGrid(table))
            {
                grid.Columns.Add(new DataGridViewDateTimePickerColumn { Name = "Picker", DataPropertyName = "When" });
                grid.CurrentCell = grid["Picker", 0];
                grid.BeginEdit(true);
                DataGridViewDateTimePickerEditingControl picker = Assert.IsType<DataGridViewDateTimePickerEditingControl>(grid.EditingControl);
                Assert.Equal(new DateTime(2020, 5, 6, 7, 8, 9), picker.Value);

                picker.Value = new DateTime(2021, 1, 2, 3, 4, 5);
                grid.EndEdit();
                // EndEdit writes the picker's value into the cell. EndCurrentEdit on the table's
                // currency manager then commits the row edit to the DataRow, where the assertion
                // reads it.
                grid.BindingContext[table].EndCurrentEdit();
                Assert.Equal(new DateTime(2021, 1, 2, 3, 4, 5), table.Rows[0]["When"]);

                // An empty cell starts the picker at today.
                grid.CurrentCell = grid["Picker", 1];
                grid.BeginEdit(true);
                // Only the date part is compared, so the time of day at which the test runs does
                // not matter.
                Assert.Equal(DateTime.Today, ((DateTimePicker)grid.EditingControl).Value.Date);
                grid.CancelEdit();
            }
        }

        [Fact]
        public void ImageList_ShowsTheImageNamedByTheValue()
        {
            DataTable table = new DataTable("Keys");
            table.Columns.Add("Key", typeof(string));
            table.Rows.Add("red");
            table.Rows.Add("missing");
            // 8x8, 32-bit images; the solid red bitmap is stored under the key red.
            ImageList images = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(8, 8) };
            Bitmap red = new Bitmap(8, 8);
            using (Graphics g = Graphics.FromImage(red))
            {
                g.Clear(Color.Red);
            }

            images.Images.Add("red", red);

            using (TestGrid grid = new TestGrid(table))
            {
                grid.Columns.Add(new DataGridViewImageListColumn { Name = "Image", DataPropertyName = "Key", ImageList = images });
                // FormattedValue is the bitmap drawn for the cell; for the key red its centre
                // pixel is red, and the key also becomes the tool tip.
                Bitmap shown = (Bitmap)grid["Image", 0].FormattedValue;
                Assert.Equal(Color.Red.ToArgb(), shown.GetPixel(shown.Width / 2, shown.Height / 2).ToArgb());
                Assert.Equal("red", grid["Image", 0].ToolTipText);

                Bitmap blank = (Bitmap)grid["Image", 1].FormattedValue;
                // The key missing names no image, so the centre pixel is fully transparent, with
                // alpha 0.
                Assert.Equal(0, blank.GetPixel(blank.Width / 2, blank.Height / 2).A);
            }
        }

        [Fact]
        public void Progress_FillsTheBarToTheValue()
        {
            DataTable table = new DataTable("Jobs");
            table.Columns.Add("Done", typeof(int));
            table.Rows.Add(50);

            using (TestGrid grid = new TestGrid(table))
            {
                // Width 100 and value 50: x=10 lies inside the filled part and x=60 beyond it.
                DataGridViewProgressColumn column = new DataGridViewProgressColumn { Name = "Bar", DataPropertyName = "Done", Width = 100, ProgressBarColor = Color.Red };
                column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                grid.Columns.Add(column);

                Bitmap bar = (Bitmap)grid["Bar", 0].FormattedValue;
                Assert.Equal(Color.Red.ToArgb(), bar.GetPixel(10, bar.Height / 2).ToArgb());
                Assert.NotEqual(Color.Red.ToArgb(), bar.GetPixel(60, bar.Height / 2).ToArgb());
            }
        }

        [Fact]
        public void YesNo_PaintsAnIconOverTheCheckBox()
        {
            DataTable table = new DataTable("Answers");
            table.Columns.Add("Ok", typeof(bool));
            table.Rows.Add(true);

            using (TestGrid grid = new TestGrid(table))
            {
                grid.Columns.Add(new DataGridViewYesNoColumn { Name = "YesNo", DataPropertyName = "Ok" });
                // The yes/no cell formats to an image and uses the value's text, True, as its tool
                // tip.
                Assert.NotNull(grid["YesNo", 0].FormattedValue);
                Assert.Equal("True", grid["YesNo", 0].ToolTipText);

                Rectangle cell = grid.GetCellDisplayRectangle(grid.Columns["YesNo"].Index, 0, false);
                Rectangle plain = grid.GetCellDisplayRectangle(grid.Columns["Ok"].Index, 0, false);
                using (Bitmap shot = new Bitmap(grid.Width, grid.Height))
                {
                    // DrawToBitmap renders the whole grid, in the same client coordinates as the
                    // display rectangles above.
                    grid.DrawToBitmap(shot, new Rectangle(Point.Empty, grid.Size));
                    Point middle = new Point(cell.X + (cell.Width / 2), cell.Y + (cell.Height / 2));
                    Point plainMiddle = new Point(plain.X + (plain.Width / 2), plain.Y + (plain.Height / 2));

                    // The plain check box shows a tick there; the yes/no cell a window-coloured square.
                    Assert.NotEqual(SystemColors.Window.ToArgb(), shot.GetPixel(plainMiddle.X, plainMiddle.Y).ToArgb());
                    Assert.Equal(SystemColors.Window.ToArgb(), shot.GetPixel(middle.X, middle.Y).ToArgb());
                }
            }
        }
    }
}
