/*
 * Provides a grid column whose cells are edited in a text box that autocompletes. The column holds
 * the settings: maximum length, mode, source and the list of suggestions. Each time a cell enters
 * edit mode, its InitializeEditingControl copies those settings onto the grid's editing control.
 * The static helpers build a suggestion list from the distinct values of a grid column or a
 * DataTable column. The list is not refreshed on its own: callers rebuild it through
 * UpdateAutoCompleteCustomSource or SetAutoCompleteCustomSource, and the new list reaches the
 * editor at the next edit.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

namespace TalvaRel.Windows.Forms
{
	[ToolboxItem(false)]
	[DesignTimeVisible(false)]
	[DesignerCategory("TalvaRel")]
	[DataGridViewColumnDesignTimeVisibleAttribute(true)]
	[ToolboxBitmap(typeof(TextBox))]
	public class DataGridViewAutoCompleteColumn : DataGridViewColumn
	{
		/// <summary>
		/// Resolves a name to a column index, trying DataPropertyName first and then Name, both
		/// case-insensitive, with the first match winning; for example "CITY" matches a column
		/// bound to "city". If nothing matches, the index stays -1 and is passed on unchanged.
		/// </summary>
		public static AutoCompleteStringCollection GetAutoCompleteCollection (DataGridView dataGridView, string columnName)
		{
			int columnIndex = -1;
			for (int i = 0; i < dataGridView.ColumnCount; i++)
			{
				if(dataGridView.Columns[i].DataPropertyName.Equals(columnName, StringComparison.InvariantCultureIgnoreCase))
				{
					columnIndex = i;
					break;
				}			
			}
			
			if(columnIndex < 0)
			{
				for (int i = 0; i < dataGridView.ColumnCount; i++)
				{
					if(dataGridView.Columns[i].Name.Equals(columnName, StringComparison.InvariantCultureIgnoreCase))
					{
						columnIndex = i;
						break;
					}			
				}
			}
			
			return GetAutoCompleteCollection(dataGridView, columnIndex);
		}
		
		/// <summary>
		/// Walks the rows in order, takes each cell's text and adds it only if it is not already
		/// present, so each distinct string appears once, in the order it is first met.
		/// </summary>
		public static AutoCompleteStringCollection GetAutoCompleteCollection (DataGridView dataGridView, int columnIndex)
		{
			string columnValue = null;
			AutoCompleteStringCollection autoCompleteItems = new AutoCompleteStringCollection();
			for (int i = 0; i < dataGridView.RowCount; i++)
			{
				// FormattedValue is the text shown in the cell, so suggestions match what users
				// see rather than the raw stored value.
				columnValue = dataGridView[columnIndex, i].FormattedValue.ToString();
				if(!autoCompleteItems.Contains(columnValue))
				{
					autoCompleteItems.Add(columnValue);
				}
			}
			return autoCompleteItems;
		}
		
		/// <summary>
		/// Does the same de-duplication on raw row values. A DBNull cell yields an empty string
		/// through ToString, so null cells contribute "".
		/// </summary>
		public static AutoCompleteStringCollection GetAutoCompleteCollection (DataTable dataTable, DataColumn dataColumn)
		{
			AutoCompleteStringCollection autoCompleteItems = new AutoCompleteStringCollection();
			
			foreach (DataRow dataRow in dataTable.Rows)
			{
				if(!autoCompleteItems.Contains(dataRow[dataColumn].ToString()))
				{
					autoCompleteItems.Add(dataRow[dataColumn].ToString());
				}
			}
			return autoCompleteItems;
		}
		
		/// <summary>
		/// Copied to the editing control's MaxLength when editing starts.
		/// </summary>
		private int maxInputLength = 255;
		
		/// <summary>
		/// Starts empty, so nothing is suggested until a caller or one of the methods below
		/// supplies a list.
		/// </summary>
		private AutoCompleteStringCollection autoCompleteCustomSource = new AutoCompleteStringCollection();
		
		private AutoCompleteMode autoCompleteMode = AutoCompleteMode.SuggestAppend;
		
		private AutoCompleteSource autoCompleteSource = AutoCompleteSource.CustomSource;

		/// <summary>
		/// The template cell makes every new cell in this column a DataGridViewAutoCompleteCell.
		/// </summary>
		public DataGridViewAutoCompleteColumn() : base(new DataGridViewAutoCompleteCell())
		{}

		/// <summary>
		/// The setter lets null through and throws InvalidCastException when the value's type
		/// cannot take a DataGridViewAutoCompleteCell by assignment.
		/// </summary>
		public override DataGridViewCell CellTemplate {
			get {
				return base.CellTemplate;
			}
			set {
				if ((value != null) && !value.GetType().IsAssignableFrom(
						typeof(DataGridViewAutoCompleteCell)))
				{
					throw new InvalidCastException("Must be a " + 
						typeof(DataGridViewAutoCompleteCell).Name);
				}
				base.CellTemplate = value;
			}
		}
		[Localizable(true)]
		[DefaultValue(32767)]
		public int MaxInputLength {
			get {
				return maxInputLength;
			}
			set {
				maxInputLength = value;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Always)]
		[Browsable(true)]
		public AutoCompleteMode AutoCompleteMode {
			get {
				return autoCompleteMode;
			}
			set {
				autoCompleteMode = value;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Always)]
		[Browsable(true)]
		public AutoCompleteSource AutoCompleteSource {
			get {
				return autoCompleteSource;
			}
			set {
				autoCompleteSource = value;
			}
		}
		/// <summary>
		/// Content serialization makes the designer write the strings into the existing collection.
		/// The System.Design string editor lets them be typed in the property grid.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[Localizable(true)]
		[Browsable(true)]
		[Editor("System.Windows.Forms.Design.ListControlStringCollectionEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
		public AutoCompleteStringCollection AutoCompleteCustomSource {
			get {
				return autoCompleteCustomSource;
			}
			set {
				autoCompleteCustomSource = value;
			}
		}
		/// <summary>
		/// Rebuilds the list from this column's current grid contents, so the column must already
		/// belong to a grid.
		/// </summary>
		public void UpdateAutoCompleteCustomSource ()
		{
			AutoCompleteCustomSource = GetAutoCompleteCollection((DataGridView)this.DataGridView, this.Index);			
		}
		/// <summary>
		/// Looks up the table column by this column's DataPropertyName.
		/// </summary>
		public void SetAutoCompleteCustomSource (DataTable dataTable)
		{
			AutoCompleteCustomSource = GetAutoCompleteCollection(dataTable, dataTable.Columns[this.DataPropertyName]);
		}
		public void SetAutoCompleteCustomSource (DataTable dataTable, DataColumn dataColumn)
		{
			AutoCompleteCustomSource = GetAutoCompleteCollection(dataTable, dataColumn);
		}
	}


	/// <summary>
	/// Stores string values and gives new rows an empty string.
	/// </summary>
	public class DataGridViewAutoCompleteCell : DataGridViewTextBoxCell
	{
		public DataGridViewAutoCompleteCell()
		{
		}
		
		/// <summary>
		/// The grid creates or reuses an editor of this type when a cell of this type enters edit
		/// mode.
		/// </summary>
		public override Type EditType {
			get {
				return typeof(DataGridViewAutoCompleteEditingControl);
			}
		}
		public override Type ValueType {
			get {
				return typeof(string);
			}
		}
		public override object DefaultNewRowValue {
			get {
				return string.Empty;
			}
		}

		public override void InitializeEditingControl (
			int rowIndex, object initialFormattedValue, 
			DataGridViewCellStyle dataGridViewCellStyle)
		{			
			// Runs after the base call so these settings override what the base text box cell
			// applied. Mono's text box cell would swap in its own plain editor there, so the base
			// is skipped on Mono (its BeginEdit prepares the editor itself).
			if (Type.GetType("Mono.Runtime") == null)
				base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
			
			// The settings are copied on every edit, so changes made to the column apply from the
			// next edit onward.
			DataGridViewAutoCompleteEditingControl control = this.DataGridView.EditingControl as DataGridViewAutoCompleteEditingControl;
			DataGridViewAutoCompleteColumn owningColumn = this.OwningColumn as DataGridViewAutoCompleteColumn;
			
			control.MaxLength = owningColumn.MaxInputLength;
			control.AutoCompleteCustomSource = owningColumn.AutoCompleteCustomSource;
			control.AutoCompleteSource = owningColumn.AutoCompleteSource;
			control.AutoCompleteMode = owningColumn.AutoCompleteMode;
			
			// A null Value shows as empty text; any other value shows its ToString result.
			if(this.Value != null)
			{
				control.Text = this.Value.ToString();
			}
			else 
			{
				control.Text = string.Empty;
			}
		}
		
	}
}
