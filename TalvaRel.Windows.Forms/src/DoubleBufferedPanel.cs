using System.ComponentModel;
using System.Windows.Forms;

namespace TalvaRel.Windows.Forms
{
	/// <summary>
	/// A panel that paints through a back buffer, so owner-drawn headers and animations do not
	/// flicker.
	/// </summary>
	[ToolboxItem(false)]
	[DesignerCategory("TalvaRel")]
	public class DoubleBufferedPanel : Panel
	{
		public DoubleBufferedPanel()
		{
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			this.DoubleBuffered = true;
		}
	}
}
