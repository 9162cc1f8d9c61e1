using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using TalvaRel.Windows.Forms.Design;

namespace TalvaRel.Windows.Forms
{
	/// <summary>
	/// Represent an enhanced TabControl with support for optional Dragging and Dropping of TabPages.
	/// </summary>
	[ToolboxItem(true)]
	[
	ToolboxBitmap(typeof(System.Windows.Forms.TabControl))
	]
	[Designer(typeof(TabControlDesigner))]
	[DesignerCategory("TalvaRel")]
	public class TabControl : System.Windows.Forms.TabControl
	{
		#region private variables

		private object mouseLeftBtnDownLock = new object();
		/// <summary>
		/// Null means no left-button drag is being timed.
		/// </summary>
		private DateTime? mouseLeftBtnDownTime = null;

		private bool allowTabPageClosures = false;
		private bool allowDragDropTabPageReordering = false;

		/// <summary>
		/// Gets a strongly typed collection of <see cref="TabPage"/>.
		/// </summary>
		private TabPageCollection tabPageCollection;
		private System.ComponentModel.IContainer components;

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="TabControl"/> class.
		/// </summary>
		public TabControl()
		{
			//set styles
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			// Native painting stays on, and this class adds its drawing in OnDrawItem and directly
			// on mouse moves.
			this.SetStyle(ControlStyles.UserPaint, false);										//handled by windows
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.SupportsTransparentBackColor, false);
			this.SetStyle(ControlStyles.ContainerControl, true);
			// With Selectable off, the control itself does not take focus.
			this.SetStyle(ControlStyles.Selectable, false);
			this.SetStyle(ControlStyles.FixedHeight, false);
			this.SetStyle(ControlStyles.FixedWidth, false);
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			this.SetStyle(ControlStyles.CacheText, true);

			InitializeComponent();

			//set tab collection
			tabPageCollection = new TalvaRel.Windows.Forms.TabControl.TabPageCollection(this);
		}

		#region public properties

		/// <summary>
		/// Controls if the user is allowed to close individual tab pages.
		/// </summary>
		/// <value>The allow tab page closures.</value>
		[Category("Behavior")]
		[ Description("If the user is allowed to close individual tab pages.") ]
		[DefaultValue(false)]
		public bool AllowTabPageClosures
		{
			get { return allowTabPageClosures; }
			set { allowTabPageClosures = value; }
		}

		/// <summary>
		/// Controls if the control will allow the user to reorder the tab pages via drag and drop.
		/// </summary>
		/// <value>The allow tab page drag drop.</value>
		[Category("Behavior")]
		[ Description("If the control will allow the user to reorder the tab pages via drag and drop.") ]
		[DefaultValue(false)]
		public bool AllowTabPageDragDrop
		{
			get { return allowDragDropTabPageReordering; }
			set
			{
				allowDragDropTabPageReordering = value;
				// Turning the option off leaves AllowDrop as it was; only turning it on sets it.
				if (allowDragDropTabPageReordering)
					this.AllowDrop = value;
			}
		}

		/// <summary>
		/// Get the custom <see cref="TabPageCollection"/> for editing.
		/// </summary>
		/// <value>The tab pages.</value>
		[Editor(typeof(TabPageCollectionEditor), typeof(UITypeEditor))]
		[Category("Behavior")]
		public new TabPageCollection TabPages
		{
			get { return tabPageCollection; }
		}

		/// <summary>
		/// Gets or sets the currently selected <see cref="TabPage"/>.
		/// </summary>
		/// <value>The selected tab page.</value>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new TabPage SelectedTab
		{
			// The cast throws if the selected page is not this library's TabPage.
			get { return (TabPage)base.SelectedTab; }
			set { base.SelectedTab = value; }
		}
		#endregion

		#region private methods

		/// <summary>
		/// Get the close button associated with a given tab page.
		/// </summary>
		/// <param name="tabIndex">The tab index of the page for which should be retrieved the close button.</param>
		/// <returns>RectangleF that contains the close button location and size.</returns>
		private RectangleF GetCloseBoxRectangle(int tabIndex)
		{
			if (tabIndex < 0)
			{
				// Contains on an empty rectangle is false, so a negative index never produces a
				// hit.
				return Rectangle.Empty;
			}
			else
			{
				RectangleF tabRect = GetTabRect(tabIndex);
				RectangleF boxRect = new RectangleF(
					tabRect.X + tabRect.Width - 14,
					tabRect.Y + 3,
					12,
					12);

				// Unselected tabs get the box shifted 3 px left and 1 px down. For a tab at X=100,
				// Y=0, Width=80, the selected box is (166,3,12,12) and the unselected one is
				// (163,4,12,12). OnMouseUp hit tests with this same rectangle, so the drawing and
				// the click area stay aligned.
				if (this.SelectedIndex != tabIndex)
				{
					boxRect.X -= 3;
					boxRect.Y += 1;
				}
				return boxRect;
			}
		}

		/// <summary>
		/// Get the menu button associated with a given tab page.
		/// </summary>
		/// <param name="tabIndex">The tab index of the page for which should be retrieved the menu button.</param>
		/// <returns>RectangleF that contains the menu button location and size.</returns>
		private RectangleF GetMenuBoxRectangle(int tabIndex)
		{
			if (tabIndex < 0)
			{
				return Rectangle.Empty;
			}
			else
			{
				RectangleF boxRect = GetCloseBoxRectangle(tabIndex);
				RectangleF menuRect;
				// When the close box applies, the menu box sits left of it with a 2 px gap. With
				// the close box at X=166 and Width 12, that gives 166-12-2 = 152. Otherwise the
				// menu box takes the close box's own slot.
				if (allowTabPageClosures && this.TabPages[tabIndex].AllowClose)
					menuRect = new RectangleF(boxRect.X - boxRect.Width - 2, boxRect.Y, boxRect.Width, boxRect.Height);
				else
					menuRect = new RectangleF(boxRect.X, boxRect.Y, boxRect.Width, boxRect.Height);
					

				return menuRect;
			}
		}

		/// <summary>
		/// Determine whether a menu button can be drawn for a tab at a given tab index.
		/// </summary>
		/// <param name="tabIndex">The tab index of the page for which should check if the menu button can be drawn.</param>
		/// <returns>True if it is ok to draw a menu almost a tab page, false otherwise.</returns>
		private bool CanDrawMenuButton(int tabIndex)
		{
			bool bRetValue = false;
			if (
				(tabIndex >= 0) &&
				(this.TabPages[tabIndex].GetType() == typeof(TabPage)) &&
				(this.TabPages[tabIndex].ContextMenuStrip != null)
				)
			{
				bRetValue = true;
			}
			return bRetValue;
		}

		/// <summary>
		/// Draw the menu and close buttons for the tabs.
		/// </summary>
		/// <param name="graphics">Graphics class to be used to draw in.</param>
		/// <param name="mousePosition">Point where at the moment the mouse is positioned.</param>
		private void DrawItemButtons(Graphics graphics, Point mousePosition)
		{
			if (graphics == null)
				return;
			else
				if (mousePosition == Point.Empty)
					return;

			for (int i = 0; i < this.TabCount; i++)
				this.DrawItemButtons(graphics, mousePosition, i);
			// This overload disposes the Graphics it receives, so the caller must not draw with it
			// afterwards.
			graphics.Dispose();
		}

		private void DrawItemButtons(Graphics graphics, Point mousePosition, int tabIndex)
		{
			bool isSelectedTab = tabIndex == this.SelectedIndex;

			if (graphics == null)
				return;
			else
				if (mousePosition == Point.Empty)
				return;


			graphics.SmoothingMode = SmoothingMode.AntiAlias;

			Point mousePos = mousePosition;
			RectangleF tabRect = RectangleF.Empty;
			RectangleF closeRect = RectangleF.Empty;
			RectangleF menuRect = RectangleF.Empty;
			ColorBlend interpolationColors = null;

			//check tab header rect if we hovered it
			tabRect = GetTabRect(tabIndex);
			// Buttons are painted only for the tab under the mouse. Overlays on other tabs are not
			// erased here; they disappear with the next repaint.
			if (tabRect.Contains(mousePos))
			{
				// The close button needs both the control-level and the page-level permission.
				if (this.allowTabPageClosures && this.TabPages[tabIndex] != null && this.TabPages[tabIndex].AllowClose)
				{
					//paint close button if we hovered it
					closeRect = GetCloseBoxRectangle(tabIndex);
					if (closeRect.Contains(mousePos))
					{
						using (LinearGradientBrush brush = new LinearGradientBrush(closeRect, SystemColors.Control, SystemColors.ControlLight, LinearGradientMode.Vertical))
						{
							interpolationColors = new ColorBlend(3);
							interpolationColors.Colors = new Color[]{
																		Color.FromArgb(255, 252, 193, 183),
																		Color.FromArgb(255, 252, 193, 183),
																		Color.FromArgb(255, 210, 35, 2),
																		Color.FromArgb(255, 210, 35, 2)
																	};
							// Colors and Positions must have the same length and run from 0 to 1,
							// or the brush rejects the blend. Positions 0.4 and 0.5 make a sharp
							// step: the top 40% is light and the bottom half is dark.
							interpolationColors.Positions = new float[]{0.0f, 0.4f, 0.5f, 1.0f};
							brush.InterpolationColors = interpolationColors;
							graphics.FillRectangle(brush, closeRect);
							//draw as highlited
							graphics.DrawRectangle(Pens.White, closeRect.X + 2, closeRect.Y + 2, closeRect.Width - 4, closeRect.Height - 4);
							using (Pen p = new Pen(Color.White, 2))
							{
								//first line
								graphics.DrawLine(p, closeRect.X + 4, closeRect.Y + 4, closeRect.X + closeRect.Width - 4, closeRect.Y + closeRect.Height - 4);
								//second line
								graphics.DrawLine(p, closeRect.X + closeRect.Width - 4, closeRect.Y + 4, closeRect.X + 4, closeRect.Y + closeRect.Height - 4);
							}
						}
					}
					else
					{
						// A selected tab shows its close button in the red hover style even when
						// it is not hovered. Unselected tabs use a flat ActiveBorder fill.
						if (isSelectedTab)
						{
							using (LinearGradientBrush brush = new LinearGradientBrush(closeRect, SystemColors.Control, SystemColors.ControlLight, LinearGradientMode.Vertical))
							{
								interpolationColors = new ColorBlend(3);
								interpolationColors.Colors = new Color[]{
																			Color.FromArgb(255, 252, 193, 183),
																			Color.FromArgb(255, 252, 193, 183),
																			Color.FromArgb(255, 210, 35, 2),
																			Color.FromArgb(255, 210, 35, 2)
																		};
								interpolationColors.Positions = new float[]{0.0f, 0.4f, 0.5f, 1.0f};
								brush.InterpolationColors = interpolationColors;
								graphics.FillRectangle(brush, closeRect);
								//draw as highlited
								graphics.DrawRectangle(Pens.White, closeRect.X + 2, closeRect.Y + 2, closeRect.Width - 4, closeRect.Height - 4);
								using (Pen p = new Pen(Color.White, 2))
								{
									//first line
									graphics.DrawLine(p, closeRect.X + 4, closeRect.Y + 4, closeRect.X + closeRect.Width - 4, closeRect.Y + closeRect.Height - 4);
									//second line
									graphics.DrawLine(p, closeRect.X + closeRect.Width - 4, closeRect.Y + 4, closeRect.X + 4, closeRect.Y + closeRect.Height - 4);
								}
							}
						}
						else
						{
							using (LinearGradientBrush brush = new LinearGradientBrush(closeRect, SystemColors.Control, SystemColors.ControlLight, LinearGradientMode.Vertical))
							{
								interpolationColors = new ColorBlend(3);
								interpolationColors.Colors = new Color[]{
																			SystemColors.ActiveBorder,
																			SystemColors.ActiveBorder,
																			SystemColors.ActiveBorder,
																			SystemColors.ActiveBorder
																		};
								interpolationColors.Positions = new float[]{0.0f, 0.4f, 0.5f, 1.0f};
								brush.InterpolationColors = interpolationColors;
								graphics.FillRectangle(brush, closeRect);
								//draw as highlited
								graphics.DrawRectangle(Pens.White, closeRect.X + 2, closeRect.Y + 2, closeRect.Width - 4, closeRect.Height - 4);
								using (Pen p = new Pen(Color.White, 2))
								{
									//first line
									graphics.DrawLine(p, closeRect.X + 4, closeRect.Y + 4, closeRect.X + closeRect.Width - 4, closeRect.Y + closeRect.Height - 4);
									//second line
									graphics.DrawLine(p, closeRect.X + closeRect.Width - 4, closeRect.Y + 4, closeRect.X + 4, closeRect.Y + closeRect.Height - 4);
								}
							}
						}
					}
				}

				if (CanDrawMenuButton(tabIndex))
				{
					//paint menu button if we hovered it
					menuRect = GetMenuBoxRectangle(tabIndex);
					if (menuRect.Contains(mousePos))
					{
						using (LinearGradientBrush brush = new LinearGradientBrush(menuRect, SystemColors.Control, SystemColors.ControlLight, LinearGradientMode.Vertical))
						{
							interpolationColors = new ColorBlend(3);
							interpolationColors.Colors = new Color[]{
																		Color.FromArgb(255, 170, 213, 255),
																		Color.FromArgb(255, 170, 213, 255),
																		Color.FromArgb(255, 44, 157, 250),
																		Color.FromArgb(255, 44, 157, 250)
																	};
							interpolationColors.Positions = new float[]{0.0f, 0.4f, 0.5f, 1.0f};
							brush.InterpolationColors = interpolationColors;
							graphics.FillRectangle(brush, menuRect);
							//draw as highlited
							graphics.DrawRectangle(Pens.White, menuRect.X + 2, menuRect.Y + 2, menuRect.Width - 4, menuRect.Height - 4);
							using (Pen p = new Pen(Color.White, 2))
							{
								//first line
								graphics.DrawLine(p, menuRect.X + 4, menuRect.Y + 4, menuRect.X + menuRect.Width / 2, menuRect.Y + menuRect.Height - 4);
								//second line
								graphics.DrawLine(p, menuRect.X + menuRect.Width - 4, menuRect.Y + 4, menuRect.X + menuRect.Width / 2, menuRect.Y + menuRect.Height - 4);
							}
						}
					}
					else
					{
						if (isSelectedTab)
						{
							using (LinearGradientBrush brush = new LinearGradientBrush(menuRect, SystemColors.Control, SystemColors.ControlLight, LinearGradientMode.Vertical))
							{
								interpolationColors = new ColorBlend(3);
								interpolationColors.Colors = new Color[]{
																			Color.FromArgb(255, 170, 213, 255),
																			Color.FromArgb(255, 170, 213, 255),
																			Color.FromArgb(255, 44, 157, 250),
																			Color.FromArgb(255, 44, 157, 250)
																		};
								interpolationColors.Positions = new float[]{0.0f, 0.4f, 0.5f, 1.0f};
								brush.InterpolationColors = interpolationColors;
								graphics.FillRectangle(brush, menuRect);
								//draw as highlited
								graphics.DrawRectangle(Pens.White, menuRect.X + 2, menuRect.Y + 2, menuRect.Width - 4, menuRect.Height - 4);
								using (Pen p = new Pen(Color.White, 2))
								{
									//first line
									graphics.DrawLine(p, menuRect.X + 4, menuRect.Y + 4, menuRect.X + menuRect.Width / 2, menuRect.Y + menuRect.Height - 4);
									//second line
									graphics.DrawLine(p, menuRect.X + menuRect.Width - 4, menuRect.Y + 4, menuRect.X + menuRect.Width / 2, menuRect.Y + menuRect.Height - 4);
								}
							}
						}
						else
						{
							using (LinearGradientBrush brush = new LinearGradientBrush(menuRect, SystemColors.Control, SystemColors.ControlLight, LinearGradientMode.Vertical))
							{
								interpolationColors = new ColorBlend(3);
								interpolationColors.Colors = new Color[]{
																			SystemColors.ActiveBorder,
																			SystemColors.ActiveBorder,
																			SystemColors.ActiveBorder,
																			SystemColors.ActiveBorder
																		};
								interpolationColors.Positions = new float[]{0.0f, 0.4f, 0.5f, 1.0f};
								brush.InterpolationColors = interpolationColors;
								graphics.FillRectangle(brush, menuRect);
								//draw as highlited
								graphics.DrawRectangle(Pens.White, menuRect.X + 2, menuRect.Y + 2, menuRect.Width - 4, menuRect.Height - 4);
								using (Pen p = new Pen(Color.White, 2))
								{
									//first line
									graphics.DrawLine(p, menuRect.X + 4, menuRect.Y + 4, menuRect.X + menuRect.Width / 2, menuRect.Y + menuRect.Height - 4);
									//second line
									graphics.DrawLine(p, menuRect.X + menuRect.Width - 4, menuRect.Y + 4, menuRect.X + menuRect.Width / 2, menuRect.Y + menuRect.Height - 4);
								}
							}
						}
					}
				}
			}

		}

		/// <summary>
		/// Get the <see cref="TabPage"/> located at a given Point.
		/// </summary>
		/// <param name="pt">Point location from which should be computed the <see cref="TabPage"/></param>
		/// <returns>A <see cref="TabPage"/> otherwise null.</returns>
		private TabPage GetTabPageByTab(Point pt)
		{
			TabPage found = null;
			// Returns the first tab whose header contains the point, or null when the point is on
			// no header.
			for (int i = 0; i < this.TabPages.Count; i++)
			{
				if (this.GetTabRect(i).Contains(pt))
				{
					found = this.TabPages[i];
					break;
				}
			}
			return found;
		}

		private int FindIndex(TabPage page)
		{
			for (int i = 0; i < this.TabPages.Count; i++)
			{
				// Pages are matched by reference; -1 means the page is not in this control.
				if (this.TabPages[i] == page)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Raises the <see cref="TabControl.TabPageClosing"/> event.
		/// </summary>
		/// <param name="e">An <see cref="TabPageCloseEventArgs"/> that contains the event data.</param>
		private void OnTabPageClosing(TabPageCloseEventArgs e)
		{
			if (TabPageClosing != null)
				TabPageClosing(this, e);
		}

		/// <summary>
		/// Raises the <see cref="TabControl.TabPageClosed"/> event.
		/// </summary>
		/// <param name="e">An <see cref="System.EventArgs"/> that contains the event data.</param>
		private void OnTabPageClosed(EventArgs e)
		{
			if (TabPageClosed != null)
				TabPageClosed(this, e);
		}

		#endregion

		#region overrides

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			if (!this.Visible)
				return;

			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			RectangleF tabRect = RectangleF.Empty;
			RectangleF closeRect = RectangleF.Empty;
			RectangleF menuRect = RectangleF.Empty;
			RectangleF itemRect = RectangleF.Empty;

			GraphicsPath path = new GraphicsPath();
			ColorBlend interpolationColors = null;

			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Near;
			format.LineAlignment = StringAlignment.Center;
			// Each call repaints every tab, whatever index the event names.
			for (int i = 0; i < this.TabCount; i++)
			{
				tabRect = this.GetTabRect(i);
				path = new GraphicsPath();
				path.AddRectangle(tabRect);

				closeRect = this.GetCloseBoxRectangle(i);
				menuRect = this.GetMenuBoxRectangle(i);

				//set fill rools
				if (i != this.SelectedIndex)
				{
					//set fill rules

					interpolationColors = new ColorBlend(3);
					interpolationColors.Colors = new Color[]{
																SystemColors.ControlLightLight,
																Color.FromArgb(255, SystemColors.ControlLight),
																SystemColors.ControlDark,
																SystemColors.ControlLightLight
															};
					interpolationColors.Positions = new float[]{0.0f, 0.4f, 0.5f, 1.0f};

					using (LinearGradientBrush brush = new LinearGradientBrush(tabRect, SystemColors.Control, SystemColors.ControlLight, LinearGradientMode.Vertical))
					{
						brush.InterpolationColors = interpolationColors;
						e.Graphics.FillPath(brush, path);
						using (Pen p = new Pen(SystemColors.ActiveBorder))
						{
							e.Graphics.DrawPath(p, path);
						}
					}
				}
				else
				{
					interpolationColors = new ColorBlend(3);
					interpolationColors.Colors = new Color[]{
																SystemColors.ControlLightLight,
																Color.FromArgb(255, SystemColors.Control),
																SystemColors.ControlLight,
																SystemColors.Control
															};
					interpolationColors.Positions = new float[]{0.0f, 0.4f, 0.5f, 1.0f};

					//set fill rools
					using (LinearGradientBrush brush = new LinearGradientBrush(tabRect, SystemColors.Control, SystemColors.ControlLight, LinearGradientMode.Vertical))
					{
						brush.InterpolationColors = interpolationColors;
						//fill in the rect
						e.Graphics.FillPath(brush, path);

						using (Pen p = new Pen(SystemColors.ActiveBorder))
						{
							//draw the border
							e.Graphics.DrawPath(p, path);
						}

						//close buttons
						interpolationColors.Colors = new Color[]{
																	Color.FromArgb(255, 231, 164, 152),
																	Color.FromArgb(255, 231, 164, 152),
																	Color.FromArgb(255, 197, 98, 79),
																	Color.FromArgb(255, 197, 98, 79)
																};
						brush.InterpolationColors = interpolationColors;

						//menuButtons
						CanDrawMenuButton(i);
					}
				}
				path.Dispose();

				this.DrawItemButtons(e.Graphics, Point.Empty, i);

				//compute the text region
				itemRect = new RectangleF(tabRect.X+2, tabRect.Y, tabRect.Width, tabRect.Height);

				e.Graphics.DrawString(this.TabPages[i].Text, this.Font, new SolidBrush(this.TabPages[i].ForeColor), itemRect, format); 
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (!this.Visible)
				return;

			// This draws outside the paint cycle, so the overlay lasts only until the control next
			// repaints.
			using (Graphics graphics = this.CreateGraphics())
			{
				this.DrawItemButtons(graphics, e.Location);
				graphics.Dispose();
			}

			lock (mouseLeftBtnDownLock)
			{
				if (e.Button == MouseButtons.Left)
				{
					if (!mouseLeftBtnDownTime.HasValue)
					{
						mouseLeftBtnDownTime = DateTime.Now;
					}

					// A drag starts only when the left button has been held across mouse moves for
					// more than 500 ms, and only with at least two tabs. The time is stamped on
					// the first such move, not at the press. With a first move at t=100 ms, a move
					// at t=700 ms gives 600 > 500 and starts the drag.
					if (allowDragDropTabPageReordering && this.TabCount > 1 && mouseLeftBtnDownTime != null)
					{
						TimeSpan? span = DateTime.Now - mouseLeftBtnDownTime;
						if (span.Value.TotalMilliseconds > 500)
						{
							// The selected page is dragged, not the tab under the cursor.
							// DoDragDrop does not return until the drag operation ends.
							DoDragDrop(this.SelectedTab, DragDropEffects.All);
						}
					}

				}
				else
				{
					// Any move without the left button clears the stamp, so the next press starts
					// a fresh 500 ms wait.
					mouseLeftBtnDownTime = null;
				}
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
		}
		
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			Point pt = new Point(e.X, e.Y);
			TabPage page = this.GetTabPageByTab(pt);
			if (page == null)
				return;

			int tabIndex = this.TabPages.IndexOf(page);
			// The close and menu buttons respond only on the selected tab. On any other tab the
			// click just selects it, and a second click acts on the button.
			if (tabIndex == this.SelectedIndex)
			{
				//check for close button clicks
				RectangleF tabRect = GetTabRect(tabIndex);
				if (tabRect.Contains(pt))
				{
					if (this.allowTabPageClosures && page.AllowClose)
					{
						//close tab clicked
						if (GetCloseBoxRectangle(tabIndex).Contains(pt))
						{
							TabPageCloseEventArgs args = new TabPageCloseEventArgs(tabIndex, page);
							OnTabPageClosing(args);
							// A cancelled close leaves the page in place and raises no closed
							// event. TabPageClosed fires only after removal, and it carries empty
							// EventArgs rather than the page.
							if (!args.Cancel)
							{
								//and finnaly destroy the page
								this.TabPages.Remove(page);

								//raise after removal event
								OnTabPageClosed(new EventArgs());
							}
							// Returning here skips the timer reset at the end of the method. The
							// next mouse move without the left button clears it instead.
							return;
						}
					}

					//check for menu button clicks
					if (CanDrawMenuButton(tabIndex))
					{
						RectangleF menuRect = GetMenuBoxRectangle(tabIndex);
						if (menuRect.Contains(pt))
						{
							if (this.TabPages[tabIndex].ContextMenuStrip != null)
								this.TabPages[tabIndex].ContextMenuStrip.Show(this, new Point((int)menuRect.X, (int)(menuRect.Y + menuRect.Height)));
							return;
						}
					}
				}
			}

			lock (mouseLeftBtnDownLock)
			{
				mouseLeftBtnDownTime = null;
			}
		}

		/// <summary>
		/// Reordering happens live while the drag passes over another tab, not on drop. Each
		/// DragOver event over a different tab moves the dragged page to that tab's position at
		/// once.
		/// </summary>
		protected override void OnDragOver(DragEventArgs e)
		{
			base.OnDragOver(e);

			if (allowDragDropTabPageReordering)
			{
				// DragEventArgs carries screen coordinates, so they are converted before hit
				// testing the tab rectangles.
				Point pt = new Point(e.X, e.Y);
				pt = this.PointToClient(pt);
				TabPage page = this.GetTabPageByTab(pt);
				if (page != null)
				{
					if (e.Data.GetDataPresent(typeof(TabPage)))
					{
						this.SuspendLayout();
						e.Effect = DragDropEffects.Move;
						TabPage dragTab = (TabPage)e.Data.GetData(typeof(TabPage));
						int nOldIndex = FindIndex(dragTab);
						int nNewIndex = FindIndex(page);
						if (nOldIndex != nNewIndex)
						{
							// The page list is rebuilt without the dragged page, and the page is
							// then inserted at the target's original index. For pages A,B,C,D,
							// dragging B over D gives A,C,D then A,C,D,B, and dragging D over A
							// gives D,A,B,C. The target index is at most Count-1, which equals the
							// shortened list's length, so the insert stays in range.
							System.Collections.ArrayList list = new System.Collections.ArrayList();
							for (int i = 0; i < this.TabPages.Count; i++)
							{
								if (i != nOldIndex)
									list.Add(this.TabPages[i]);
							}
							list.Insert(nNewIndex, dragTab);
							this.TabPages.Clear();
							// This goes through the overridden AddRange, so when closures are
							// disallowed every page gets AllowClose set to false again.
							this.TabPages.AddRange((TabPage[])list.ToArray(typeof(TabPage)));
							// The dragged page is reselected after the collection was cleared, so
							// the selection follows the moved tab.
							this.SelectedTab = dragTab;
						}
						this.ResumeLayout();
					}
				}
				else
					e.Effect = DragDropEffects.None;
			}
		}
		#endregion

		#region events

		/// <summary>
		/// Fires when the user clicks to close a <see cref="TabPage"/>.
		/// </summary>
		[ Category ("Behavior"), Description ("Fires when the user clicks to close a TabPage.")]
		public event TabPageCloseEventHandler TabPageClosing;

		/// <summary>
		/// Fires after the user clicked to close a <see cref="TabPage"/> and the page has been closed.
		/// </summary>
		[ Category ("Behavior"), Description ("Fires after the user clicked to close a TabPage and the page has been closed.")]
		public event EventHandler TabPageClosed;
		#endregion

		#region IDisposable Members

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="TabControl"/> and optionally releases 
		/// the managed resources.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; 
		/// false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Windows Forms Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		#region nested classes
		/// <summary>
		/// This clas ensure that the custom <see cref="TabControl.TabPageCollection"/> will have some required functionality
		/// </summary>
		public class TabPageCollection : System.Windows.Forms.TabControl.TabPageCollection
		{
			private TabControl owner;

			#region constructors

			public TabPageCollection(TabControl owner)
				: base(owner)
		{
			// The owner is kept so that add and insert can read its AllowTabPageClosures setting.
			this.owner = owner;
		}
			#endregion

			#region properties

			/// <summary>
			/// Gets or sets the <see cref="TabPage"/> with the specified index.
			/// </summary>
			/// <value></value>
			public new TabPage this[int index]
			{
				get
				{
					// Every page must be this library's TabPage; any other page type makes the
					// cast throw InvalidCastException.
					return (TabPage)base[index];
				}
				set
				{
					base[index] = value;
				}
			}

			/// <summary>
			/// Gets the <see cref="TabPage"/> with the specified key.
			/// </summary>
			/// <value></value>
			public new TabPage this[string key]
			{
				get
				{
					return (TabPage)base[key];
				}
			}

			#endregion

			#region public methods

			/// <summary>
			/// Adds a <see cref="TabPage"/> to the collection.
			/// </summary>
			/// <param name="text">The text of the <see cref="TabPage"/></param>
			public new void Add(string text)
			{
				TabPage page = new TabPage(text);
				// Pages added while closures are off are forced to AllowClose = false. Nothing
				// here sets it back to true, so enabling closures later leaves those pages
				// unclosable.
				if (!this.owner.AllowTabPageClosures)
					page.AllowClose = false;
				base.Add(page);
			}

			/// <summary>
			/// Adds the specified key.
			/// </summary>
			/// <param name="key">The key.</param>
			/// <param name="text">The text.</param>
			public new void Add(string key, string text)
			{
				TabPage page = new TabPage(text);
				page.Name = key;
				if (!this.owner.AllowTabPageClosures)
					page.AllowClose = false;
				base.Add(page);
			}

			/// <summary>
			/// Adds the specified key.
			/// </summary>
			/// <param name="key">The key.</param>
			/// <param name="text">The text.</param>
			/// <param name="imageIndex">Index of the image.</param>
			public new void Add(string key, string text, int imageIndex)
			{
				TabPage page = new TabPage(text);
				page.Name = key;
				page.ImageIndex = imageIndex;
				if (!this.owner.AllowTabPageClosures)
					page.AllowClose = false;
				base.Add(page);
			}

			/// <summary>
			/// Adds the specified key.
			/// </summary>
			/// <param name="key">The key.</param>
			/// <param name="text">The text.</param>
			/// <param name="imageKey">The image key.</param>
			public new void Add(string key, string text, string imageKey)
			{
				TabPage page = new TabPage(text);
				page.Name = key;
				page.ImageKey = imageKey;
				if (!this.owner.AllowTabPageClosures)
					page.AllowClose = false;
				base.Add(page);
			}

			/// <summary>
			/// Adds the specified value.
			/// </summary>
			/// <param name="value">The value.</param>
			public new void Add(TabPage value)
			{
				if (!this.owner.AllowTabPageClosures)
					value.AllowClose = false;
				base.Add(value);
			}

			/// <summary>
			/// Adds the range.
			/// </summary>
			/// <param name="pages">The pages.</param>
			public new void AddRange(TabPage[] pages)
			{
				if (!this.owner.AllowTabPageClosures)
				{
					foreach (TabPage page in pages)
					{
						page.AllowClose = false;
					}
				}
				base.AddRange(pages);
			}

			/// <summary>
			/// Contains the specified page.
			/// </summary>
			/// <param name="page">The page.</param>
			public new bool Contains(TabPage page)
			{
				return base.Contains(page);
			}

			/// <summary>
			/// Indexes the of.
			/// </summary>
			/// <param name="page">The page.</param>
			public new int IndexOf(TabPage page)
			{
				return base.IndexOf(page);
			}

			/// <summary>
			/// Inserts the specified index.
			/// </summary>
			/// <param name="index">The index.</param>
			/// <param name="page">The page.</param>
			public new void Insert(int index, TabPage page)
			{
				if (!this.owner.AllowTabPageClosures)
					page.AllowClose = false;
				base.Insert(index, page);
			}

			/// <summary>
			/// Inserts the specified index.
			/// </summary>
			/// <param name="index">The index.</param>
			/// <param name="text">The text.</param>
			public new void Insert(int index, string text)
			{
				TabPage page = new TabPage(text);
				if (!this.owner.AllowTabPageClosures)
					page.AllowClose = false;
				base.Insert(index, page);
			}

			/// <summary>
			/// Inserts the specified index.
			/// </summary>
			/// <param name="index">The index.</param>
			/// <param name="key">The key.</param>
			/// <param name="text">The text.</param>
			public new void Insert(int index, string key, string text)
			{
				TabPage page = new TabPage(text);
				page.Name = key;
				if (!this.owner.AllowTabPageClosures)
					page.AllowClose = false;
				base.Insert(index, page);
			}

			/// <summary>
			/// Inserts the specified index.
			/// </summary>
			/// <param name="index">The index.</param>
			/// <param name="key">The key.</param>
			/// <param name="text">The text.</param>
			/// <param name="imageIndex">Index of the image.</param>
			public new void Insert(int index, string key, string text, int imageIndex)
			{
				TabPage page = new TabPage(text);
				page.Name = key;
				page.ImageIndex = imageIndex;
				if (!this.owner.AllowTabPageClosures)
					page.AllowClose = false;
				base.Insert(index, page);
			}

			/// <summary>
			/// Inserts the specified index.
			/// </summary>
			/// <param name="index">The index.</param>
			/// <param name="key">The key.</param>
			/// <param name="text">The text.</param>
			/// <param name="imageKey">The image key.</param>
			public new void Insert(int index, string key, string text, string imageKey)
			{
				TabPage page = new TabPage(text);
				page.Name = key;
				page.ImageKey = imageKey;
				if (!this.owner.AllowTabPageClosures)
					page.AllowClose = false;
				base.Insert(index, page);
			}

			/// <summary>
			/// Removes the specified value.
			/// </summary>
			/// <param name="value">The value.</param>
			public new void Remove(TabPage value)
			{
				base.Remove(value);
			}
			#endregion
		}
		#endregion
	}

	#region event handler classes

	#region TabPageCloseEventArgs
	/// <summary>
	/// Provides data for the tab page closing event.
	/// </summary>
	public class TabPageCloseEventArgs : EventArgs
	{
		private bool cancel = false;
		private TabPage tabPage = null;
		/// <summary>
		/// Stays -1 only if the args are built without going through the constructor.
		/// </summary>
		private int tabIndex = -1;

		#region constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="TabPageCloseEventArgs"/> class.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="page">The page.</param>
		public TabPageCloseEventArgs(int index, TabPage page)
		{
			tabIndex = index;
			tabPage = page;
		}
		#endregion

		#region properties

		/// <summary>
		/// Gets the index of the tab.
		/// </summary>
		/// <value>The index of the tab.</value>
		public int TabIndex
		{
			get { return tabIndex; }
		}

		/// <summary>
		/// Gets the tab page.
		/// </summary>
		/// <value>The tab page.</value>
		public TabPage TabPage
		{
			get { return tabPage; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="TabPageCloseEventArgs"/> is cancel.
		/// </summary>
		/// <value><c>true</c> if cancel; otherwise, <c>false</c>.</value>
		public bool Cancel
		{
			get { return cancel; }
			set { cancel = value; }
		}
		#endregion
	}
	#endregion

	#endregion
}
