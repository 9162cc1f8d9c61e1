/*
 * Provides the column for progress cells and carries the bar colour that each
 * DataGridViewProgressCell reads from its owning column every time it draws. New cells are cloned
 * from a progress-cell template, and the template setter rejects other cell types.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace TalvaRel.Windows.Forms
{
    [DesignTimeVisible(false)]
    [DataGridViewColumnDesignTimeVisible(true)]
    [ToolboxBitmap(typeof(ProgressBar))]
    public class DataGridViewProgressColumn : DataGridViewColumn
    {
        #region Variables

        /// <summary>
        /// Stays LimeGreen until set; the DefaultValue attribute below names the same colour for
        /// the designer.
        /// </summary>
        private Color progressBarColor = Color.LimeGreen;

        #endregion

        #region Constructor

        public DataGridViewProgressColumn()
            : base(new DataGridViewProgressCell())
        {
        }

        #endregion

        #region Overridden properties

        public override DataGridViewCell CellTemplate
        {
            get { return base.CellTemplate; }
            set
            {
                // Null passes; a non-null value must have a runtime type that
                // DataGridViewProgressCell can be assigned to.
                if (value != null && !value.GetType().IsAssignableFrom(typeof(DataGridViewProgressCell)))
                    throw new InvalidCastException("Must be of type " + typeof(DataGridViewProgressCell).Name);

                base.CellTemplate = value;
            }
        }

        [Localizable(true)]
        [DefaultValue("LimeGreen")]
        public Color ProgressBarColor
        {
            get { return progressBarColor; }
            set { progressBarColor = value; }
        }

        #endregion
    }
}
