using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TalvaRel.Windows.Forms
{
	/// <summary>
	/// A strip of tabs, each a <see cref="TabStripItem"/> holding its own content. Tabs may carry
	/// an image and a close box; closing can be cancelled by the TabStripItemClosing handlers.
	/// </summary>
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(System.Windows.Forms.TabControl))]
	[DefaultEvent("TabStripItemSelectionChanged")]
	[DefaultProperty("TabStrips")]
	[DesignerCategory("TalvaRel")]
	public class TabStripControl : Control, ISupportInitialize
	{
		#region Consts

		private const int TabMargin = 2;
		private const int TabPadding = 6;
		private const int ImageSize = 16;
		private const int CloseBoxSize = 9;
		private const int MinimumTabWidth = 40;

		#endregion

		#region Variables

		private TabStripItemCollection tabStrips;
		private TabStripItem selectedTabStrip = null;
		private TabStripItem hotTabStrip = null;
		private bool hotCloseBox = false;
		private int initializing = 0;
		private int initialSelectedIndex = -1;
		private ToolTip toolTip;

		#endregion

		#region Constructor

		public TabStripControl()
		{
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			this.SetStyle(ControlStyles.ResizeRedraw, true);

			tabStrips = new TabStripItemCollection(this);
			toolTip = new ToolTip();
		}

		#endregion

		#region Properties

		/// <summary>
		/// The tabs, in display order.
		/// </summary>
		[Category("Behavior")]
		[Description("The tabs of the strip.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TabStripItemCollection TabStrips
		{
			get { return tabStrips; }
		}

		/// <summary>
		/// The number of tabs.
		/// </summary>
		[Browsable(false)]
		public int TabStripCount
		{
			get { return tabStrips.Count; }
		}

		/// <summary>
		/// The selected tab, or null. An item that is not in the strip is ignored.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TabStripItem SelectedTabStrip
		{
			get { return selectedTabStrip; }
			set
			{
				if (value != null && !tabStrips.Contains(value)) return;
				SelectTabStrip(value);
			}
		}

		/// <summary>
		/// The index of the selected tab, -1 when none. While initializing, the value is kept and
		/// applied at EndInit, so it may be set before the tabs are added; an index outside the
		/// tabs is ignored.
		/// </summary>
		[Category("Behavior")]
		[Description("The index of the selected tab.")]
		[DefaultValue(-1)]
		public int SelectedIndex
		{
			get { return selectedTabStrip == null ? -1 : tabStrips.IndexOf(selectedTabStrip); }
			set
			{
				if (initializing > 0)
				{
					initialSelectedIndex = value;
				}
				if (value == -1)
				{
					SelectTabStrip(null);
				}
				else if (value >= 0 && value < tabStrips.Count)
				{
					SelectTabStrip(tabStrips[value]);
				}
			}
		}

		/// <summary>
		/// The area below the tab header where the selected tab's content is shown.
		/// </summary>
		public override Rectangle DisplayRectangle
		{
			get
			{
				int header = this.HeaderHeight;
				return new Rectangle(1, header + 1, Math.Max(0, this.Width - 2), Math.Max(0, this.Height - header - 2));
			}
		}

		/// <summary>
		/// Height of the tab header, from the font and the image size.
		/// </summary>
		private int HeaderHeight
		{
			get { return Math.Max(this.Font.Height, ImageSize) + 8; }
		}

		protected override Size DefaultSize
		{
			get { return new Size(200, 100); }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Adds a tab in front of the fixed tabs (those that cannot be closed) at the end of the
		/// strip, such as a trailing "New..." tab; with no fixed tab at the end it is appended.
		/// </summary>
		public void AddTab(TabStripItem tabStripItem)
		{
			int index = tabStrips.Count;
			while (index > 0 && !tabStrips[index - 1].AllowClose)
			{
				index--;
			}
			tabStrips.Insert(index, tabStripItem);
		}

		#endregion

		#region ISupportInitialize

		public void BeginInit()
		{
			initializing++;
			this.SuspendLayout();
		}

		public void EndInit()
		{
			if (initializing > 0 && --initializing == 0)
			{
				// The designer sets SelectedIndex before it adds the tabs.
				if (initialSelectedIndex >= 0 && initialSelectedIndex < tabStrips.Count)
				{
					SelectTabStrip(tabStrips[initialSelectedIndex]);
				}
				initialSelectedIndex = -1;
			}
			this.ResumeLayout(true);
			this.Invalidate();
		}

		#endregion

		#region Events

		[Category("Behavior"), Description("Fires before a tab is closed; set Cancel to keep it.")]
		public event TabStripItemCloseEventHandler TabStripItemClosing;

		[Category("Behavior"), Description("Fires after a tab has been closed.")]
		public event EventHandler TabStripItemClosed;

		[Category("Behavior"), Description("Fires when another tab is selected.")]
		public event TabStripItemChangedEventHandler TabStripItemSelectionChanged;

		protected virtual void OnTabStripItemClosing(TabStripItemCloseEventArgs e)
		{
			if (TabStripItemClosing != null)
				TabStripItemClosing(this, e);
		}

		protected virtual void OnTabStripItemClosed(EventArgs e)
		{
			if (TabStripItemClosed != null)
				TabStripItemClosed(this, e);
		}

		protected virtual void OnTabStripItemSelectionChanged(TabStripItemChangedEventArgs e)
		{
			if (TabStripItemSelectionChanged != null)
				TabStripItemSelectionChanged(this, e);
		}

		#endregion

		#region Collection Notifications

		/// <summary>
		/// A tab was added: its panel joins the controls, hidden until selected. The first tab,
		/// or one marked Selected beforehand, becomes the selected one.
		/// </summary>
		internal void OnTabStripItemAdded(TabStripItem item)
		{
			bool select = item.Selected || selectedTabStrip == null;
			item.SetSelected(false);
			item.Visible = false;
			item.Bounds = this.DisplayRectangle;
			this.Controls.Add(item);
			if (select)
			{
				SelectTabStrip(item);
			}
			this.Invalidate();
		}

		/// <summary>
		/// A tab was removed. When it was the selected one, the tab before it (or else the one now
		/// at its place) is selected.
		/// </summary>
		internal void OnTabStripItemRemoved(int index, TabStripItem item)
		{
			this.Controls.Remove(item);
			if (hotTabStrip == item)
			{
				hotTabStrip = null;
			}
			if (selectedTabStrip == item)
			{
				item.SetSelected(false);
				if (tabStrips.Count == 0)
				{
					SelectTabStrip(null);
				}
				else
				{
					SelectTabStrip(tabStrips[Math.Min(Math.Max(index - 1, 0), tabStrips.Count - 1)]);
				}
			}
			this.Invalidate();
		}

		/// <summary>
		/// Caption, image, close box or tool tip of a tab changed.
		/// </summary>
		internal void OnTabStripItemChanged(TabStripItem item)
		{
			if (item == hotTabStrip)
			{
				toolTip.SetToolTip(this, item.ToolTipText);
			}
			this.Invalidate();
		}

		#endregion

		#region Private Methods

		private void SelectTabStrip(TabStripItem item)
		{
			if (selectedTabStrip == item) return;

			TabStripItem previous = selectedTabStrip;
			selectedTabStrip = item;

			if (previous != null)
			{
				previous.SetSelected(false);
				previous.Visible = false;
			}
			if (item != null)
			{
				item.SetSelected(true);
				item.Bounds = this.DisplayRectangle;
				item.Visible = true;
				item.BringToFront();
			}
			this.Invalidate();

			OnTabStripItemSelectionChanged(new TabStripItemChangedEventArgs(item));
		}

		/// <summary>
		/// Asks the TabStripItemClosing handlers, and removes the tab unless one cancelled.
		/// </summary>
		private void CloseTabStrip(TabStripItem item)
		{
			TabStripItemCloseEventArgs args = new TabStripItemCloseEventArgs(item);
			OnTabStripItemClosing(args);
			if (!args.Cancel)
			{
				tabStrips.Remove(item);
				OnTabStripItemClosed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The header rectangles of all tabs. Each tab is as wide as its image, caption and close
		/// box; when they do not fit, all shrink in proportion, down to a minimum width.
		/// </summary>
		private Rectangle[] GetTabRectangles()
		{
			Rectangle[] rectangles = new Rectangle[tabStrips.Count];
			int[] widths = new int[tabStrips.Count];
			int total = 0;

			for (int i = 0; i < tabStrips.Count; i++)
			{
				TabStripItem item = tabStrips[i];
				int width = TabPadding * 2 + TextRenderer.MeasureText(item.Caption, this.Font).Width + 4;
				if (item.Image != null) width += ImageSize + TabPadding / 2;
				if (item.AllowClose) width += CloseBoxSize + TabPadding;
				widths[i] = width;
				total += width;
			}

			int available = this.Width - TabMargin * 2;
			int x = TabMargin;
			int header = this.HeaderHeight;
			for (int i = 0; i < widths.Length; i++)
			{
				int width = widths[i];
				if (total > available && total > 0)
				{
					width = Math.Max(MinimumTabWidth, (int)((long)available * widths[i] / total));
				}
				rectangles[i] = new Rectangle(x, TabMargin, width, header - TabMargin);
				x += width;
			}
			return rectangles;
		}

		private Rectangle GetCloseBoxRectangle(Rectangle tabRectangle)
		{
			return new Rectangle(tabRectangle.Right - TabPadding - CloseBoxSize, tabRectangle.Top + (tabRectangle.Height - CloseBoxSize) / 2, CloseBoxSize, CloseBoxSize);
		}

		/// <summary>
		/// The index of the tab under a point, -1 for none; closeBox tells if the point is on its
		/// close box.
		/// </summary>
		private int HitTest(Point point, out bool closeBox)
		{
			closeBox = false;
			Rectangle[] rectangles = GetTabRectangles();
			for (int i = 0; i < rectangles.Length; i++)
			{
				if (rectangles[i].Contains(point))
				{
					if (tabStrips[i].AllowClose)
					{
						Rectangle box = GetCloseBoxRectangle(rectangles[i]);
						box.Inflate(2, 2);
						closeBox = box.Contains(point);
					}
					return i;
				}
			}
			return -1;
		}

		#endregion

		#region Overrides

		protected override void OnLayout(LayoutEventArgs levent)
		{
			Rectangle display = this.DisplayRectangle;
			foreach (TabStripItem item in tabStrips)
			{
				item.Bounds = display;
			}
			base.OnLayout(levent);
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			this.PerformLayout();
			this.Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				bool closeBox;
				int index = HitTest(e.Location, out closeBox);
				// The close box acts on mouse up, so pressing it does not select the tab.
				if (index >= 0 && !closeBox)
				{
					SelectTabStrip(tabStrips[index]);
				}
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.Button == MouseButtons.Left)
			{
				bool closeBox;
				int index = HitTest(e.Location, out closeBox);
				if (index >= 0 && closeBox)
				{
					CloseTabStrip(tabStrips[index]);
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			bool closeBox;
			int index = HitTest(e.Location, out closeBox);
			TabStripItem item = index >= 0 ? tabStrips[index] : null;
			if (item != hotTabStrip || closeBox != hotCloseBox)
			{
				if (item != hotTabStrip)
				{
					toolTip.SetToolTip(this, item == null ? string.Empty : item.ToolTipText);
				}
				hotTabStrip = item;
				hotCloseBox = closeBox;
				this.Invalidate(new Rectangle(0, 0, this.Width, this.HeaderHeight + 1));
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if (hotTabStrip != null)
			{
				hotTabStrip = null;
				hotCloseBox = false;
				this.Invalidate(new Rectangle(0, 0, this.Width, this.HeaderHeight + 1));
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics graphics = e.Graphics;
			int header = this.HeaderHeight;

			using (SolidBrush background = new SolidBrush(this.BackColor))
			{
				graphics.FillRectangle(background, 0, 0, this.Width, header);
			}
			// The frame of the content area; the selected tab opens its top edge.
			graphics.DrawRectangle(SystemPens.ControlDark, 0, header, this.Width - 1, this.Height - header - 1);

			Rectangle[] rectangles = GetTabRectangles();
			for (int i = 0; i < rectangles.Length; i++)
			{
				DrawTab(graphics, tabStrips[i], rectangles[i], header);
			}
			base.OnPaint(e);
		}

		private void DrawTab(Graphics graphics, TabStripItem item, Rectangle rectangle, int header)
		{
			bool selected = item == selectedTabStrip;
			bool hot = item == hotTabStrip;
			Rectangle tab = new Rectangle(rectangle.X, selected ? rectangle.Y - 1 : rectangle.Y + 1, rectangle.Width, selected ? rectangle.Height + 2 : rectangle.Height - 1);

			if (selected)
			{
				graphics.FillRectangle(SystemBrushes.Window, tab);
			}
			else
			{
				using (LinearGradientBrush brush = new LinearGradientBrush(tab, hot ? SystemColors.ControlLightLight : SystemColors.ControlLight, SystemColors.Control, LinearGradientMode.Vertical))
				{
					graphics.FillRectangle(brush, tab);
				}
			}
			graphics.DrawLine(SystemPens.ControlDark, tab.Left, tab.Bottom - 1, tab.Left, tab.Top);
			graphics.DrawLine(SystemPens.ControlDark, tab.Left, tab.Top, tab.Right - 1, tab.Top);
			graphics.DrawLine(SystemPens.ControlDark, tab.Right - 1, tab.Top, tab.Right - 1, tab.Bottom - 1);
			if (selected)
			{
				graphics.DrawLine(SystemPens.Window, tab.Left + 1, header, tab.Right - 2, header);
			}

			int x = tab.Left + TabPadding;
			if (item.Image != null)
			{
				graphics.DrawImage(item.Image, new Rectangle(x, tab.Top + (tab.Height - ImageSize) / 2, ImageSize, ImageSize));
				x += ImageSize + TabPadding / 2;
			}

			int right = tab.Right - TabPadding;
			if (item.AllowClose)
			{
				Rectangle box = GetCloseBoxRectangle(rectangle);
				Color color = hot && hotCloseBox ? Color.FromArgb(210, 35, 2) : SystemColors.ControlDarkDark;
				using (Pen pen = new Pen(color, 2))
				{
					graphics.DrawLine(pen, box.Left, box.Top, box.Right, box.Bottom);
					graphics.DrawLine(pen, box.Right, box.Top, box.Left, box.Bottom);
				}
				right = box.Left - TabPadding / 2;
			}

			Rectangle text = new Rectangle(x, tab.Top, Math.Max(0, right - x), tab.Height);
			TextRenderer.DrawText(graphics, item.Caption, this.Font, text, selected ? SystemColors.WindowText : this.ForeColor,
				TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && toolTip != null)
			{
				toolTip.Dispose();
				toolTip = null;
			}
			base.Dispose(disposing);
		}

		#endregion
	}

	/// <summary>
	/// The tabs of a <see cref="TabStripControl"/>; adding or removing a tab updates the strip.
	/// </summary>
	public class TabStripItemCollection : CollectionBase
	{
		private TabStripControl owner;
		private TabStripItem[] clearing;

		internal TabStripItemCollection(TabStripControl owner)
		{
			this.owner = owner;
		}

		public TabStripItem this[int index]
		{
			get { return (TabStripItem)this.List[index]; }
		}

		public int Add(TabStripItem item)
		{
			return this.List.Add(item);
		}

		public void AddRange(TabStripItem[] items)
		{
			foreach (TabStripItem item in items)
			{
				this.List.Add(item);
			}
		}

		public void Insert(int index, TabStripItem item)
		{
			this.List.Insert(index, item);
		}

		public void Remove(TabStripItem item)
		{
			this.List.Remove(item);
		}

		public bool Contains(TabStripItem item)
		{
			return this.List.Contains(item);
		}

		public int IndexOf(TabStripItem item)
		{
			return this.List.IndexOf(item);
		}

		protected override void OnValidate(object value)
		{
			if (!(value is TabStripItem))
				throw new ArgumentException("Only TabStripItem objects can be added.", "value");
		}

		protected override void OnInsertComplete(int index, object value)
		{
			owner.OnTabStripItemAdded((TabStripItem)value);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			owner.OnTabStripItemRemoved(index, (TabStripItem)value);
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			owner.OnTabStripItemRemoved(index, (TabStripItem)oldValue);
			owner.OnTabStripItemAdded((TabStripItem)newValue);
		}

		protected override void OnClear()
		{
			clearing = new TabStripItem[this.InnerList.Count];
			this.InnerList.CopyTo(clearing);
		}

		protected override void OnClearComplete()
		{
			foreach (TabStripItem item in clearing)
			{
				owner.OnTabStripItemRemoved(0, item);
			}
			clearing = null;
		}
	}
}
