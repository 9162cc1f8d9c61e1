using System.ComponentModel;
using System.Drawing;

namespace TalvaRel.Windows.Forms
{
	/// <summary>
	/// A tab page of the <see cref="TabControl"/> that may be closed by the user.
	/// </summary>
	[ToolboxItem(false)]
	[ToolboxBitmap(typeof(System.Windows.Forms.TabPage))]
	[DesignerCategory("TalvaRel")]
	public class TabPage : System.Windows.Forms.TabPage
	{
		private bool allowClose = true;

		public TabPage()
			: base()
		{
		}

		public TabPage(string text)
			: base(text)
		{
		}

		/// <summary>
		/// Whether the page shows a close box; the owning TabControl must allow closures too.
		/// </summary>
		[Category("Behavior")]
		[Description("If the user is allowed to close the tab page.")]
		[DefaultValue(true)]
		public bool AllowClose
		{
			get { return allowClose; }
			set { allowClose = value; }
		}
	}

	/// <summary>
	/// Represents the method that handles the TabPageClosing event of the <see cref="TabControl"/>.
	/// </summary>
	public delegate void TabPageCloseEventHandler(object sender, TabPageCloseEventArgs e);
}
