#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace TalvaRel.Windows.Forms
{
    /// <summary>
    /// Text cell holding a DateTime that is edited with a DateTimePicker. A null or DBNull value
    /// starts the picker at the current date.
    /// </summary>
    public class DataGridViewDateTimePickerCell : DataGridViewTextBoxCell
    {
        #region Constructor

        public DataGridViewDateTimePickerCell()
            : base()
        {
        }

        #endregion

        #region Overridden properties

        public override Type EditType
        {
            get { return typeof(DataGridViewDateTimePickerEditingControl); }
        }

        public override Type ValueType
        {
            get { return typeof(DateTime); }
        }

        public override object DefaultNewRowValue
        {
            get { return DateTime.Now; }
        }

        #endregion

        #region Overridden methods

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            // Mono's text box cell would swap in its own plain editor here, so the base is skipped
            // on Mono (its BeginEdit prepares the editor itself).
            if (Type.GetType("Mono.Runtime") == null)
                base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            DataGridViewDateTimePickerEditingControl control = DataGridView.EditingControl as DataGridViewDateTimePickerEditingControl;
            if (control == null)
                return;

            // The picker takes the raw value; text that is not a date leaves it at now.
            object value = GetValue(rowIndex);
            if (value is DateTime)
                control.Value = (DateTime)value;
            else
            {
                DateTime parsed;
                control.Value = value != null && value != DBNull.Value && DateTime.TryParse(value.ToString(), out parsed) ? parsed : DateTime.Now;
            }
        }

        #endregion
    }
}
