/*
 * Supplies the column for image-list cells. It holds the ImageList that each
 * DataGridViewImageListCell reads by key while formatting, and it creates new cells from that cell
 * template. The list is only stored here, so a change to it reaches cells the next time they
 * format.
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
    [ToolboxBitmap(typeof(ImageList))]
    public class DataGridViewImageListColumn : DataGridViewColumn
    {
        #region Variables

        private ImageList imageList;

        #endregion

        #region Constructor

        public DataGridViewImageListColumn()
            : base(new DataGridViewImageListCell())
        {
        }

        #endregion

        #region Overridden properties

        public override DataGridViewCell CellTemplate
        {
            get { return base.CellTemplate; }
            set
            {
                // Null, or a cell whose runtime type DataGridViewImageListCell can be assigned to,
                // is accepted; anything else throws InvalidCastException.
                if (value != null && !value.GetType().IsAssignableFrom(typeof(DataGridViewImageListCell)))
                    throw new InvalidCastException("Must be of type " + typeof(DataGridViewImageListCell).Name);

                base.CellTemplate = value;
            }
        }

        [DefaultValue("")]
        public ImageList ImageList
        {
            get { return imageList; }
            set { imageList = value; }
        }

        #endregion
    }
}
