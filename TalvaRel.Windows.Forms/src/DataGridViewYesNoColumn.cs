/*
 * Grid column that pairs with DataGridViewYesNoCell. It keeps the check box column's behaviour,
 * while its template setter admits only that cell type or types it can be assigned to.
 */
#region

using System;
using System.ComponentModel;
using System.Windows.Forms;

#endregion

namespace TalvaRel.Windows.Forms
{
    [DesignTimeVisible(false)]
    [DataGridViewColumnDesignTimeVisible(true)]
    public class DataGridViewYesNoColumn : DataGridViewCheckBoxColumn
    {
        #region Constructor

        public DataGridViewYesNoColumn()
        {
            // Sets the template through base, which skips the type check in the overriding setter
            // below.
            base.CellTemplate = new DataGridViewYesNoCell();
        }

        public DataGridViewYesNoColumn(bool threeState)
            : base(threeState)
        {
        }

        #endregion

        #region Overridden properties

        public override DataGridViewCell CellTemplate
        {
            get { return base.CellTemplate; }
            set
            {
                if (value != null && !value.GetType().IsAssignableFrom(typeof(DataGridViewYesNoCell)))
                    throw new InvalidCastException("Must be of type " + typeof(DataGridViewYesNoCell).Name);

                base.CellTemplate = value;
            }
        }

        #endregion
    }
}
