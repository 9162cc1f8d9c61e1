/*
 * Renders a numeric value as a progress bar with a percentage label, painted into a bitmap that
 * the image cell shows in place of the value. GetFormattedValue parses the value and fills a bar
 * in the owning column's ProgressBarColor. It frames the bar in the style's fore colour and places
 * the text according to the cell style's alignment and wrap mode.
 */
#region 

using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

#endregion

namespace TalvaRel.Windows.Forms
{
	public class DataGridViewProgressCell : DataGridViewImageCell
	{
		/// <summary>
		/// Holds the bitmap handed out by the last format call, kept so the next call can dispose
		/// it.
		/// </summary>
		private Bitmap bmp;

		#region Constructor

		public DataGridViewProgressCell()
			: base()
		{
		}

		#endregion

		#region Overridden methods

		protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
		{
			if (rowIndex < 0)
				return value;

			DataGridViewProgressColumn col = OwningColumn as DataGridViewProgressColumn;
			Size size = GetSize(rowIndex);
			// The previous bitmap was drawn when it was returned, so it is released here.
			if (bmp != null)
				bmp.Dispose();
			bmp = new Bitmap(size.Width, size.Height);
			using (Graphics g = Graphics.FromImage(bmp))
			{
                decimal decimalvalue = 0;
                // Null, and text that decimal.TryParse rejects, both give 0, so the bar is empty
                // and the label reads 0 %.
                if (value == null)
				    decimalvalue = 0;
                else
                    decimal.TryParse(value.ToString(), out decimalvalue);
				
				// decimal.Round uses banker's rounding, so 42.5 shows as 42 % and 43.5 shows as 44
				// %.
				string percentagevalue = string.Format("{0} %", decimal.Round(decimalvalue, 0));
				Pen pen = new Pen(cellStyle.ForeColor, 1);
				SolidBrush sb = new SolidBrush(col.ProgressBarColor);
				g.SmoothingMode = SmoothingMode.AntiAlias;
				g.TextRenderingHint = TextRenderingHint.AntiAlias;
				// The rectangles shrink inward. A 100x20 bitmap with no padding gives rectCell
				// 100x20, a frame at (2,2) of 94x14, and a fill that starts at (3,3) and is 12
				// high.
				Rectangle rectCell = new Rectangle(cellStyle.Padding.Left, cellStyle.Padding.Top, bmp.Width - cellStyle.Padding.Right, bmp.Height - cellStyle.Padding.Bottom);
				Rectangle rectProgress = new Rectangle(rectCell.X + 2, rectCell.Y + 2, rectCell.Width - 6, rectCell.Height - 6);
				// The fill width scales the inner frame width by value/100: at 50 the fill is
				// (94-2)*50/100 = 46 pixels.
				RectangleF progressValue = new RectangleF(rectProgress.X + 1, rectProgress.Y + 1, (float)((decimal)(rectProgress.Width - 2) * decimalvalue / 100), rectProgress.Height - 2);
				g.FillRectangle(sb, progressValue);
				g.DrawRectangle(pen, rectProgress);
				StringFormat sf = new StringFormat();
				// Maps the nine content alignments onto horizontal and vertical string alignment;
				// NotSet matches no case and keeps the StringFormat defaults.
				switch (cellStyle.Alignment)
				{
					case DataGridViewContentAlignment.TopLeft:
						sf.Alignment = StringAlignment.Near;
						sf.LineAlignment = StringAlignment.Near;
						break;
					case DataGridViewContentAlignment.TopCenter:
						sf.Alignment = StringAlignment.Center;
						sf.LineAlignment = StringAlignment.Near;
						break;
					case DataGridViewContentAlignment.TopRight:
						sf.Alignment = StringAlignment.Far;
						sf.LineAlignment = StringAlignment.Near;
						break;
					case DataGridViewContentAlignment.MiddleLeft:
						sf.Alignment = StringAlignment.Near;
						sf.LineAlignment = StringAlignment.Center;
						break;
					case DataGridViewContentAlignment.MiddleCenter:
						sf.Alignment = StringAlignment.Center;
						sf.LineAlignment = StringAlignment.Center;
						break;
					case DataGridViewContentAlignment.MiddleRight:
						sf.Alignment = StringAlignment.Far;
						sf.LineAlignment = StringAlignment.Center;
						break;
					case DataGridViewContentAlignment.BottomLeft:
						sf.Alignment = StringAlignment.Near;
						sf.LineAlignment = StringAlignment.Far;
						break;
					case DataGridViewContentAlignment.BottomCenter:
						sf.Alignment = StringAlignment.Center;
						sf.LineAlignment = StringAlignment.Far;
						break;
					case DataGridViewContentAlignment.BottomRight:
						sf.Alignment = StringAlignment.Far;
						sf.LineAlignment = StringAlignment.Far;
						break;
				}
				// Only an explicit False in WrapMode stops the label from wrapping; True and
				// NotSet leave wrapping on.
				if (cellStyle.WrapMode == DataGridViewTriState.False)
					sf.FormatFlags |= StringFormatFlags.NoWrap;
				// The label is laid out within the bar frame, so its alignment is relative to the
				// bar rather than the whole cell.
				g.DrawString(percentagevalue, cellStyle.Font, new Pen(cellStyle.ForeColor, 1).Brush, rectProgress, sf);
			}

			return bmp;
		}

		#endregion
	}
}
