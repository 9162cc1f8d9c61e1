/*
 * Shows a check box value as one of three resource icons (yes, no or question) drawn over the
 * standard check box cell. Paint lets the base class draw first, then picks the icon from the
 * value and the cell's TrueValue and FalseValue, and covers the centre of the cell with it.
 * GetFormattedValue only adds the tooltip.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace TalvaRel.Windows.Forms
{
    public class DataGridViewYesNoCell : DataGridViewCheckBoxCell
    {
        #region Variables

        private int cw;
        private int ch;
        private Rectangle cb;
        private Rectangle cr;
        private SolidBrush sb;
        private Image img;

        #endregion

        #region Constructor

        public DataGridViewYesNoCell()
        {
        }

        #endregion

        #region Overridden methods

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // The base paint runs first for every row, so borders and selection are drawn, and
            // header rows stop right after it.
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            if (rowIndex < 0)
                return;

            // Question is the fallback for null and for any value that matches neither state. With
            // TrueValue null, a boolean true picks Yes; with TrueValue set to "Y", only a value
            // equal to "Y" picks Yes.
            img = Properties.Resources.Question;
            if (value != null && ((TrueValue == null && value.Equals(true)) || value.Equals(TrueValue)))
                img = Properties.Resources.Yes;
            else if (value != null && ((FalseValue == null && value.Equals(false)) || value.Equals(FalseValue)))
                img = Properties.Resources.No;

            // The icon is one pixel larger than the menu check mark in each direction and is
            // centred in the cell bounds. If the check mark were 12x12, a 13x13 icon in a 100x20
            // cell would start at x 50-6=44 and y 10-6=4, relative to the cell.
            cw = SystemInformation.MenuCheckSize.Width + 1;
            ch = SystemInformation.MenuCheckSize.Height + 1;
            cb = new Rectangle(
               cellBounds.Left,
               cellBounds.Top,
               cellBounds.Width,
               cellBounds.Height
               );
            cr = new Rectangle(
                cb.Left + ((cb.Width) / 2) - (cw / 2),
                cb.Top + ((cb.Height) / 2) - (ch / 2),
                cw,
                ch
                );
            // A window-coloured square is filled under the icon so the check box the base class
            // drew does not show through transparent pixels.
            sb = new SolidBrush(SystemColors.Window);
            graphics.FillRectangle(sb, cr);
            graphics.DrawImage(img, cr);
            img.Dispose();
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            if (rowIndex < 0)
                return value;

            // The tooltip shows the raw value's text; the formatted value itself still comes from
            // the check box base.
            ToolTipText = value != null && value != DBNull.Value ? value.ToString() : string.Empty;
            return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
        }

        #endregion
    }
}
