using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace TalvaRel.Windows.Forms
{
	/// <summary>
	/// Text box editing control of DataGridViewAutoCompleteCell. The grid can replace the column's
	/// suggestions with the distinct values of the bound table column.
	/// </summary>
	[ToolboxItem(false)]
	public class DataGridViewAutoCompleteEditingControl : DataGridViewTextBoxEditingControl
	{
		public DataGridViewAutoCompleteEditingControl()
		{
		}

		public void SetAutoCompleteCustomSource (DataTable dataTable, DataColumn dataColumn)
		{
			// A column that is not in the table (an unbound grid column) keeps the column's list.
			if(dataTable == null || dataColumn == null)
				return;

			this.AutoCompleteCustomSource = DataGridViewAutoCompleteColumn.GetAutoCompleteCollection(dataTable, dataColumn);
		}
	}
}
