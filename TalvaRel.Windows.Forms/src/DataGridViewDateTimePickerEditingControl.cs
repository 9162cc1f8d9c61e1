/*
 * Lets a DateTimePicker edit a grid cell through IDataGridViewEditingControl. The grid hands over
 * its reference and the row, reads and writes the value as text through
 * EditingControlFormattedValue, and learns of changes through OnValueChanged, which marks the cell
 * dirty. Key routing keeps the arrow and paging keys inside the picker.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace TalvaRel.Windows.Forms
{
    /// <summary>
    /// DateTimePicker that edits a DataGridViewDateTimePickerCell. The formatted value carries the
    /// full date and time, so committing an edit keeps the time of day.
    /// </summary>
    [ToolboxItem(false)]
    public class DataGridViewDateTimePickerEditingControl : DateTimePicker, IDataGridViewEditingControl
    {
        #region Variables

        private System.Windows.Forms.DataGridView dataGridView;
        /// <summary>
        /// Set by OnValueChanged; the grid reads it and resets it through
        /// EditingControlValueChanged.
        /// </summary>
        private bool valueChanged;
        private int rowIndex;

        #endregion

        #region Constructor

        public DataGridViewDateTimePickerEditingControl()
        {
            // Short format shows only the date, but Value still holds the time of day.
            Format = DateTimePickerFormat.Short;
        }

        #endregion

        #region IDataGridViewEditingControl

        public System.Windows.Forms.DataGridView EditingControlDataGridView
        {
            get { return dataGridView; }
            set { dataGridView = value; }
        }

        public object EditingControlFormattedValue
        {
            // Written with the current culture, including the time, so TryParse in the setter
            // reads it back.
            get { return Value.ToString(); }
            set
            {
                DateTime parsed;
                // Anything that is not a string, or text that is not a date, leaves the picker's
                // value unchanged.
                if (value is string && DateTime.TryParse((string)value, out parsed))
                    Value = parsed;
            }
        }

        public int EditingControlRowIndex
        {
            get { return rowIndex; }
            set { rowIndex = value; }
        }

        public bool EditingControlValueChanged
        {
            get { return valueChanged; }
            set { valueChanged = value; }
        }

        public Cursor EditingPanelCursor
        {
            get { return base.Cursor; }
        }

        public bool RepositionEditingControlOnValueChange
        {
            get { return false; }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            Font = dataGridViewCellStyle.Font;
            CalendarForeColor = dataGridViewCellStyle.ForeColor;
            CalendarMonthBackground = dataGridViewCellStyle.BackColor;
        }

        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            // The picker keeps the keys that move between and change its date parts.
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Up:
                case Keys.Down:
                case Keys.Right:
                case Keys.Home:
                case Keys.End:
                case Keys.PageDown:
                case Keys.PageUp:
                    return true;
                default:
                    // Example: Left always stays in the picker, while Tab stays there only when
                    // the grid does not want that key.
                    return !dataGridViewWantsInputKey;
            }
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
        }

        #endregion

        #region Overridden methods

        protected override void OnValueChanged(EventArgs eventargs)
        {
            // Tells the grid the cell is dirty, so the new date is committed when editing ends.
            valueChanged = true;
            // The grid is told only when the control is attached to one; a change made before that
            // only sets the flag.
            if (dataGridView != null)
                dataGridView.NotifyCurrentCellDirty(true);
            base.OnValueChanged(eventargs);
        }

        #endregion
    }
}
