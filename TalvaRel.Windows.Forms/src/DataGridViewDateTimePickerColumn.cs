/*
 * Defines a grid column whose new cells are cloned from a DataGridViewDateTimePickerCell template,
 * and whose template setter refuses other cell types. The attributes keep it out of the toolbox
 * but still list it in the grid's column designer.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace TalvaRel.Windows.Forms
{
    [ToolboxItem(false)]
    [DesignTimeVisible(false)]
    [DesignerCategory("TalvaRel")]
    [DataGridViewColumnDesignTimeVisible(true)]
    [ToolboxBitmap(typeof(DateTimePicker))]
    public class DataGridViewDateTimePickerColumn : DataGridViewColumn
    {
        #region Constructor

        public DataGridViewDateTimePickerColumn()
            : base(new DataGridViewDateTimePickerCell())
        {
        }

        #endregion

        #region Overridden properties

        public override DataGridViewCell CellTemplate
        {
            get { return base.CellTemplate; }
            set
            {
                // Null passes, as does any cell whose runtime type DataGridViewDateTimePickerCell
                // can be assigned to; any other type throws before the base template changes.
                if (value != null && !value.GetType().IsAssignableFrom(typeof(DataGridViewDateTimePickerCell)))
                    throw new InvalidCastException("Must be of type " + typeof(DataGridViewDateTimePickerCell).Name);

                base.CellTemplate = value;
            }
        }

        #endregion
    }
}
