using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TalvaRel.Windows.Forms
{
	/// <summary>
	/// One tab of a <see cref="TabStripControl"/>: a panel that holds the tab's content, with the
	/// caption, image and close box shown in the strip's header.
	/// </summary>
	[ToolboxItem(false)]
	[DesignerCategory("TalvaRel")]
	[DefaultProperty("Caption")]
	public class TabStripItem : Panel
	{
		#region Variables

		private string caption = string.Empty;
		private string toolTipText = string.Empty;
		private bool allowClose = true;
		private bool selected = false;
		private Image image = null;

		#endregion

		#region Constructors

		public TabStripItem()
			: base()
		{
		}

		/// <summary>
		/// Creates an item showing content; text becomes both the Text and the Caption, and the
		/// content becomes Controls[0].
		/// </summary>
		/// <param name="text">The text of the item.</param>
		/// <param name="content">The control shown while the item is selected.</param>
		public TabStripItem(string text, Control content)
			: this()
		{
			this.Text = text;
			this.caption = text;
			if (content != null)
			{
				this.Controls.Add(content);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// The strip that shows this item, or null.
		/// </summary>
		private TabStripControl Owner
		{
			get { return this.Parent as TabStripControl; }
		}

		/// <summary>
		/// The text shown on the tab.
		/// </summary>
		[Category("Appearance")]
		[Description("The text shown on the tab.")]
		[DefaultValue("")]
		public string Caption
		{
			get { return caption; }
			set
			{
				caption = value ?? string.Empty;
				if (this.Owner != null) this.Owner.OnTabStripItemChanged(this);
			}
		}

		/// <summary>
		/// The text shown when the mouse rests on the tab.
		/// </summary>
		[Category("Appearance")]
		[Description("The text shown when the mouse rests on the tab.")]
		[DefaultValue("")]
		public string ToolTipText
		{
			get { return toolTipText; }
			set
			{
				toolTipText = value ?? string.Empty;
				if (this.Owner != null) this.Owner.OnTabStripItemChanged(this);
			}
		}

		/// <summary>
		/// Whether the tab shows a close box.
		/// </summary>
		[Category("Behavior")]
		[Description("If the user is allowed to close the tab.")]
		[DefaultValue(true)]
		public bool AllowClose
		{
			get { return allowClose; }
			set
			{
				allowClose = value;
				if (this.Owner != null) this.Owner.OnTabStripItemChanged(this);
			}
		}

		/// <summary>
		/// The image shown left of the caption.
		/// </summary>
		[Category("Appearance")]
		[Description("The image shown left of the caption.")]
		[DefaultValue(null)]
		public Image Image
		{
			get { return image; }
			set
			{
				image = value;
				if (this.Owner != null) this.Owner.OnTabStripItemChanged(this);
			}
		}

		/// <summary>
		/// Whether this is the selected tab. Set on an item that is not yet in a strip, it is
		/// selected when added.
		/// </summary>
		[Category("Behavior")]
		[Description("If the tab is the selected one.")]
		[DefaultValue(false)]
		public bool Selected
		{
			get { return selected; }
			set
			{
				TabStripControl owner = this.Owner;
				if (owner == null)
				{
					selected = value;
				}
				else if (value)
				{
					owner.SelectedTabStrip = this;
				}
				else if (owner.SelectedTabStrip == this)
				{
					owner.SelectedTabStrip = null;
				}
			}
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Called by the strip when the selection moves.
		/// </summary>
		internal void SetSelected(bool value)
		{
			selected = value;
		}

		#endregion

		public override string ToString()
		{
			return string.Format("{0}: {1}", this.GetType().Name, this.caption);
		}
	}
}
