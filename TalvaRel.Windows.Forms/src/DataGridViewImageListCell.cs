/*
 * Draws a grid cell's value as a picture looked up by name in the owning column's image list,
 * centred in a bitmap sized to the cell. Each time GetFormattedValue runs, it calls GetImage,
 * which reads the column's ImageList. The cell keeps its last bitmap in a field so that bitmap can
 * be released when the next one is made.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace TalvaRel.Windows.Forms
{
    public class DataGridViewImageListCell : DataGridViewImageCell
    {
        #region Variables

        private Size size;
        private Bitmap bmp;
        private Image img;
        private int cw;
        private int ch;
        private Rectangle cb;
        private Rectangle cr;

        #endregion

        #region Constructor

        public DataGridViewImageListCell()
            : base()
        {
        }

        #endregion

        #region Overridden methods

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            if (rowIndex < 0)
                return value;
            // The raw value's text becomes the tooltip, so a key with no matching image can still
            // be read on hover; null and DBNull clear the tooltip and are returned unformatted.
            ToolTipText = value != null && value != DBNull.Value ? value.ToString() : string.Empty;
            if (value == null || value == DBNull.Value)
                return value;

            size = GetSize(rowIndex);
            // Only one bitmap lives per cell: the bitmap returned last time is disposed, and a new
            // one two pixels smaller than the cell in each direction replaces it.
            if (bmp != null)
                bmp.Dispose();
            bmp = new Bitmap(size.Width - 2, size.Height - 2);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                img = GetImage(value.ToString());
                // With no image list, the empty bitmap is returned as it is.
                if (img == null)
                    return bmp;
                cw = img.Width;
                ch = img.Height;
                cb = new Rectangle(
                    cellStyle.Padding.Left,
                    cellStyle.Padding.Top,
                    size.Width - cellStyle.Padding.Right - 1,
                    size.Height - cellStyle.Padding.Bottom - 1
                    );
                // Centres the image in the padded area. For a 100x20 cell with no padding, cb is
                // 99x19, so a 16x16 image lands at x 49-8=41 and y 9-8=1.
                cr = new Rectangle(
                    cb.Left + ((cb.Width) / 2) - (cw / 2),
                    cb.Top + ((cb.Height) / 2) - (ch / 2),
                    cw,
                    ch
                    );
                g.DrawImage(img, cr);
                img.Dispose();
            }
            return bmp;
        }

        private Image GetImage(string value)
        {
            DataGridViewImageListColumn col = OwningColumn as DataGridViewImageListColumn;
            if (col.ImageList == null)
                return null;
            else
            {
                // An exact key lookup is tried first; the loop below then compares each key with
                // == as a second pass.
                if (col.ImageList.Images.ContainsKey(value))
                    return col.ImageList.Images[value];
                else
                {
                    for (int i = 0; i < col.ImageList.Images.Keys.Count; i++)
                    {
                        if (col.ImageList.Images.Keys[i] == value)
                            return col.ImageList.Images[i];
                    }
                }
            }
            // A key that matches nothing yields a blank bitmap of the list's image size, which
            // draws as empty space.
            return new Bitmap(col.ImageList.ImageSize.Width, col.ImageList.ImageSize.Height);
        }

        #endregion
    }
}
