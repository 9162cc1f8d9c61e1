/*
 * Extends the WinForms DataGrid with static helpers, each paired with an instance method that
 * passes this. The helpers get a DataSet out of the DataSource and build table styles that copy
 * the grid's appearance and align columns by data type. They also size columns to fit their header
 * and cell text, or stretch one column to fill the grid's spare width. The DataSet property reads
 * through ExtractDataSet and writes straight to DataSource. The content-sizing overload without a
 * table resolves one from that DataSet by the style's MappingName or by DataMember, then sizes
 * against it.
 */
using System;
using System.Drawing;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;


namespace TalvaRel.Windows.Forms
{
	#region DataGrid
	/// <summary>
	/// The DataGrid for this project.
	/// </summary>
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(System.Windows.Forms.DataGrid))]
	[DesignerCategory("TalvaRel")]
	public class DataGrid : System.Windows.Forms.DataGrid
	{


		public DataGrid()
		{
			
		}

		/// <summary>
		/// Returns the bound DataSet itself, or wraps a bound DataTable in a new DataSet named
		/// after the grid. Any other source type, including a DataView, gives null. A table
		/// that already belongs to a DataSet gives that DataSet.
		/// </summary>
		public static DataSet ExtractDataSet(DataGrid dataGrid)
		{
			if(dataGrid == null) return null;

			if(dataGrid.DataSource == null) return null;

			DataSet ds = new DataSet(dataGrid.Name + "'s DataSet");

			if(dataGrid.DataSource is DataSet)
				ds = (DataSet) dataGrid.DataSource;
			else if(dataGrid.DataSource is DataTable)
			{
				DataTable table = (DataTable) dataGrid.DataSource;
				if(table.DataSet != null) return table.DataSet;
				// Adding the table sets its DataSet. A later call therefore returns this same
				// DataSet through the check above, instead of wrapping the table again.
				ds.Tables.Add(table);
			}
			else
				return null;

			return ds;
		}

		/// <summary>
		/// Builds a non-default table style.
		/// </summary>
		public static System.Windows.Forms.DataGridTableStyle CreateDataGridTableStyle(DataGrid dataGrid, DataTable dataTable)
		{
			return CreateDataGridTableStyle(dataGrid, dataTable, false);
		}

		/// <summary>
		/// Copies the grid's colours, fonts, header settings, sizes and read-only flag into a new
		/// style. The style maps to the table's name, and it gets one text-box column per
		/// DataColumn, mapped by column name and headed by its caption.
		/// </summary>
		public static System.Windows.Forms.DataGridTableStyle CreateDataGridTableStyle(DataGrid dataGrid, DataTable dataTable, bool isDefaultTableStyle)
		{
			System.Windows.Forms.DataGridTableStyle tableStyle = new System.Windows.Forms.DataGridTableStyle(isDefaultTableStyle);

			tableStyle.DataGrid = dataGrid;
			tableStyle.GridLineStyle = dataGrid.GridLineStyle;
			tableStyle.HeaderFont = dataGrid.HeaderFont;
			tableStyle.AllowSorting = dataGrid.AllowSorting;
			tableStyle.AlternatingBackColor = dataGrid.AlternatingBackColor;
			tableStyle.BackColor = dataGrid.BackColor;
			tableStyle.ForeColor = dataGrid.ForeColor;
			tableStyle.GridLineColor = dataGrid.GridLineColor;
			tableStyle.HeaderBackColor = dataGrid.HeaderBackColor;
			tableStyle.HeaderForeColor = dataGrid.HeaderForeColor;
			tableStyle.LinkColor = dataGrid.LinkColor;
			tableStyle.SelectionBackColor = dataGrid.SelectionBackColor;
			tableStyle.SelectionForeColor = dataGrid.SelectionForeColor;
			tableStyle.ColumnHeadersVisible = dataGrid.ColumnHeadersVisible;
			tableStyle.RowHeadersVisible = dataGrid.RowHeadersVisible;
			tableStyle.PreferredColumnWidth = dataGrid.PreferredColumnWidth;
			tableStyle.PreferredRowHeight = dataGrid.PreferredRowHeight;
			tableStyle.RowHeaderWidth = dataGrid.RowHeaderWidth;

			tableStyle.GridColumnStyles.Clear() ;
			tableStyle.MappingName = dataTable.TableName ;
			tableStyle.ReadOnly = dataGrid.ReadOnly;

			foreach(DataColumn dataColumn in dataTable.Columns)
			{
				System.Windows.Forms.DataGridTextBoxColumn gridColumnStyle = new System.Windows.Forms.DataGridTextBoxColumn();
				gridColumnStyle.MappingName	= dataColumn.ColumnName;
				gridColumnStyle.HeaderText	= dataColumn.Caption;
				// An empty NullText makes null cells show blank.
				gridColumnStyle.NullText	= string.Empty;
				gridColumnStyle.ReadOnly = dataGrid.ReadOnly;
				// Int16, Int32, Int64, Decimal and Double align right. String aligns left.
				// DateTime, Boolean and Byte are centred. Any other type, such as Single, falls
				// through to left.
				if(dataColumn.DataType == typeof(System.Int16))
					gridColumnStyle.Alignment = HorizontalAlignment.Right;
				else if(dataColumn.DataType == typeof(System.Int32))
					gridColumnStyle.Alignment = HorizontalAlignment.Right;
				else if(dataColumn.DataType == typeof(System.Int64))
					gridColumnStyle.Alignment = HorizontalAlignment.Right;
				else if(dataColumn.DataType == typeof(System.Decimal))
					gridColumnStyle.Alignment = HorizontalAlignment.Right;
				else if(dataColumn.DataType == typeof(System.Double))
					gridColumnStyle.Alignment = HorizontalAlignment.Right;
				else if(dataColumn.DataType == typeof(System.String))
					gridColumnStyle.Alignment = HorizontalAlignment.Left;
				else if(dataColumn.DataType == typeof(System.DateTime))
					gridColumnStyle.Alignment = HorizontalAlignment.Center;
				else if(dataColumn.DataType == typeof(System.Boolean))
					gridColumnStyle.Alignment = HorizontalAlignment.Center;
				else if(dataColumn.DataType == typeof(System.Byte))
					gridColumnStyle.Alignment = HorizontalAlignment.Center;
				else
					gridColumnStyle.Alignment = HorizontalAlignment.Left;
				tableStyle.GridColumnStyles.Add(gridColumnStyle);
			}
			return tableStyle ;
		}

		[Category("Data"), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Description("The Extracted DataSet from the DataSource.")]
		public System.Data.DataSet DataSet
		{
			// For a standalone DataTable source, the first read wraps the table in a new DataSet,
			// and later reads return that same DataSet.
			get { return ExtractDataSet(this);}
			set { DataSource = value; }
		}

		/// <summary>
		/// Picks the table to measure. With no MappingName on the style, it uses the only table
		/// when DataMember is empty and the DataSet has exactly one table, or else the table named
		/// by DataMember. Otherwise it uses the table named by the MappingName. If nothing matches,
		/// the fresh empty table is passed on, so only header widths are applied. The early returns
		/// skip resizing entirely.
		/// </summary>
		public static void AutoResizeDataGridTableStyleColumnsToContent(DataGrid dataGrid, System.Windows.Forms.DataGridTableStyle tableStyle)
		{
			DataTable dataTable = new DataTable();
			try
			{
				if(dataGrid == null) return;
				if(tableStyle == null) return;
				if(dataGrid.DataSet == null) return;
				if(dataGrid.DataSet.Tables.Count <= 0) return;

				if(tableStyle.MappingName == null || tableStyle.MappingName.Length == 0)
				{
					if((dataGrid.DataMember == null || dataGrid.DataMember.Length == 0) && dataGrid.DataSet.Tables.Count == 1)
						dataTable = dataGrid.DataSet.Tables[0];
					else if(dataGrid.DataSet.Tables.Contains(dataGrid.DataMember))
						dataTable = dataGrid.DataSet.Tables[dataGrid.DataMember];
				}
				else
				{
					if(dataGrid.DataSet.Tables.Contains(tableStyle.MappingName))
						dataTable = dataGrid.DataSet.Tables[tableStyle.MappingName];
				}
			}
			catch(Exception ex)
			{
				throw new Exception("Failed auto resizing the DataGrid's columns. " + ex.Message, ex);
			}
			// Runs outside the try, so failures while measuring are wrapped by the callee, not
			// here.
			AutoResizeDataGridTableStyleColumnsToContent(dataGrid, tableStyle, dataTable);
		}

		/// <summary>
		/// For each column style, resets the width to the header text width plus 5, then widens it
		/// for each cell's text. Widths only grow in the cell loop. PreferredRowHeight is shared by
		/// all columns and only grows.
		/// </summary>
		public static void AutoResizeDataGridTableStyleColumnsToContent(DataGrid dataGrid, System.Windows.Forms.DataGridTableStyle tableStyle, DataTable dataTable)
		{
			if(dataGrid == null) return;

			using(Graphics grfx = dataGrid.CreateGraphics())
			{
				try
				{
					if(tableStyle == null) return;
					for(int i = 0; i < tableStyle.GridColumnStyles.Count; i++)
					{
						int maxTempWidth = 0;
						int maxWidth = 0;
						int maxHeight = 0;
						if(tableStyle.GridColumnStyles[i].HeaderText != null)
						{
							maxTempWidth = (int) grfx.MeasureString(tableStyle.GridColumnStyles[i].HeaderText, tableStyle.HeaderFont).Width;
							tableStyle.GridColumnStyles[i].Width = maxTempWidth + 5;
						}

						if(dataTable == null) return;

						for(int j = 0; j < dataTable.Rows.Count; j++)
						{
							if(dataTable.Rows[j][tableStyle.GridColumnStyles[i].MappingName] != null)
							{
								string columnText = dataTable.Rows[j][tableStyle.GridColumnStyles[i].MappingName].ToString();

								// Cell text is measured in the grid font and wrapped to the grid's
								// client width.
								SizeF tmpSize = grfx.MeasureString(columnText, dataGrid.Font, dataGrid.ClientSize.Width);

								maxWidth = (int) grfx.MeasureString(columnText, dataGrid.Font, dataGrid.ClientSize.Width).Width;
								// The candidate is the larger of header width + 5 and text width +
								// 5.
								maxWidth = Math.Max(maxTempWidth + 5, maxWidth + 5);

								if(tableStyle.GridColumnStyles[i].Width < maxWidth)
								{
									// A candidate wider than half the client width is capped to
									// one third. For example, with a 600-pixel client a 350
									// candidate gives 200, while a 250 candidate is used as is.
									if(maxWidth > dataGrid.ClientSize.Width / 2)
										tableStyle.GridColumnStyles[i].Width = (dataGrid.ClientSize.Width / 3);
									else
										tableStyle.GridColumnStyles[i].Width = maxWidth;
								}
								// The height is measured with text wrapped at the uncapped
								// candidate width, plus 5. The row height only rises when the
								// result exceeds the current preferred height.
								maxHeight = (int) grfx.MeasureString(columnText, dataGrid.Font,maxWidth).Height;
								maxHeight = Math.Max(tableStyle.PreferredRowHeight, maxHeight + 5);

								if(tableStyle.PreferredRowHeight < maxHeight)
									tableStyle.PreferredRowHeight = maxHeight;

							}
						}
					}
				}
				catch(Exception ex)
				{
					throw new Exception("Failed auto resizing the DataGrid's columns. " + ex.Message, ex);
				}
				finally
				{
					grfx.Dispose();
				}
			}
		}

		public void AutoResizeColumns(System.Windows.Forms.DataGridTableStyle tableStyle)
		{
			DataGrid.AutoResizeDataGridTableStyleColumnsToContent(this, tableStyle);
		}

		public void AutoResizeColumns(DataGridTableStyle tableStyle, DataTable dataTable)
		{
			DataGrid.AutoResizeDataGridTableStyleColumnsToContent(this, tableStyle, dataTable);
		}

		public static void AutoResizeDataGridTableStyleColumnToBounds(DataGrid dataGrid, System.Windows.Forms.DataGridTableStyle tableStyle, int columnStyleIndex)
		{
			// columnStyleIndex must be a valid index into the style's column collection.
			AutoResizeDataGridTableStyleColumnToBounds(dataGrid, tableStyle, tableStyle.GridColumnStyles[columnStyleIndex]);
		}

		/// <summary>
		/// Adds the grid's spare width to one column. For example, a 500-pixel grid with columns
		/// summing to 300, a 35-pixel row header and a 17-pixel scroll bar gives the column 500 -
		/// 300 - 5 - 35 - 17 = 143 more. When the columns already overflow, the amount is negative
		/// and the column shrinks.
		/// </summary>
		public static void AutoResizeDataGridTableStyleColumnToBounds(DataGrid dataGrid, System.Windows.Forms.DataGridTableStyle tableStyle, System.Windows.Forms.DataGridColumnStyle columnStyle)
		{
			int colWidth = 0;
			for(int i = 0; i < tableStyle.GridColumnStyles.Count; i++)
			{
				colWidth += tableStyle.GridColumnStyles[i].Width;
			}
			columnStyle.Width = columnStyle.Width + (dataGrid.Width - colWidth - 5 - tableStyle.RowHeaderWidth - System.Windows.Forms.SystemInformation.VerticalScrollBarWidth);
		}

		public void AutoResizeColumn(DataGridTableStyle tableStyle, int columnStyleIndex)
		{
			DataGrid.AutoResizeDataGridTableStyleColumnToBounds(this, tableStyle, columnStyleIndex);
		}

		public void AutoResizeColumn(DataGridTableStyle tableStyle, DataGridColumnStyle columnStyle)
		{
			DataGrid.AutoResizeDataGridTableStyleColumnToBounds(this, tableStyle, columnStyle);
		}

		public System.Windows.Forms.DataGridTableStyle CreateTableStyle(DataTable dataTable)
		{
			return DataGrid.CreateDataGridTableStyle(this, dataTable);
		}

		/// <summary>
		/// Adds one new style per table of the extracted DataSet to the grid's own TableStyles
		/// collection and returns that collection. The source must be a DataSet or a DataTable so
		/// that DataSet is not null.
		/// </summary>
		public System.Windows.Forms.GridTableStylesCollection CreateTableStyles()
		{
			System.Windows.Forms.GridTableStylesCollection gtsCollection = this.TableStyles;
			foreach(DataTable dataTable in this.DataSet.Tables)
			{
				gtsCollection.Add(this.CreateTableStyle(dataTable));
			}
			return gtsCollection;
		}
	}
	#endregion

}
