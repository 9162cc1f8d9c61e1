/*
 * An owner-drawn ListView that lets every item, sub-item and header draw by default, and adds
 * UpdateItem to repaint one item immediately. UpdateItem raises the itemUpdating flag and forces a
 * synchronous paint. While the flag is up, WndProc drops background erases and, on the paint
 * message, limits the repaint to the updated item and the fully visible items after it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace TalvaRel.Windows.Forms
{
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(System.Windows.Forms.ListView))]
	[DesignerCategory("TalvaRel")]
	public class ListView : System.Windows.Forms.ListView
	{
		private bool itemUpdating;
		private WM_Rectangle wm_Rectangle;
		private ListViewItem tmpItem;
		private int itemUpdatingIndex = -1;

		[DllImport("user32.dll", EntryPoint = "ValidateRect", CharSet = CharSet.Auto)]
		private static extern bool ValidateRect(IntPtr handle, ref WM_Rectangle rect);

		public ListView()
		{
			// Each draw handler sets DrawDefault, so owner drawing keeps the standard look.
			OwnerDraw = true;
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			DrawItem += new DrawListViewItemEventHandler(ExplorerListView_DrawItem);
			DrawSubItem += new DrawListViewSubItemEventHandler(ExplorerListView_DrawSubItem);
			DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(ExplorerListView_DrawColumnHeader);
			// Called once so wm_Rectangle is filled before the first resize.
			OnSizeChanged(EventArgs.Empty);
		}

		protected override void WndProc(ref Message messg)
		{
			if (itemUpdating)
			{
				if ((int)WM.WM_ERASEBKGND == messg.Msg)
				{
					// Turning the erase message into WM_NULL leaves the background unerased during
					// an item update.
					messg.Msg = (int)WM.WM_NULL;
				}
				else if ((int)WM.WM_PAINT == messg.Msg)
				{
					// Validates the rectangle cached by OnSizeChanged, then invalidates the
					// updated item and, if it is fully visible, each fully visible item from the
					// one found at half of item 0's width and height in client coordinates.
					ValidateRect(this.Handle, ref wm_Rectangle);
					if (itemUpdatingIndex >= 0)
					{
						this.Invalidate(Items[itemUpdatingIndex].Bounds);
						tmpItem = GetItemAt(Items[0].Bounds.Width / 2, Items[0].Bounds.Height / 2);
						if (tmpItem != null)
						{
							if (this.ClientRectangle.Contains(Items[itemUpdatingIndex].Bounds))
							{
								int first = tmpItem.Index;
								for (int i = first; i < Items.Count; i++)
								{
									if (this.ClientRectangle.Contains(Items[i].Bounds))
									{
										this.Invalidate(Items[i].Bounds);
									}
								}
							}
						}
					}
				}
			}
			base.WndProc(ref messg);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			wm_Rectangle = new WM_Rectangle(this.Left, this.Top, this.Right, this.Bottom);
		}

		public new void BeginUpdate()
		{
			base.BeginUpdate();
		}

		public new void EndUpdate()
		{
			base.EndUpdate();
		}

		/// <summary>
		/// Update runs only for an in-range index whose bounds, shifted one pixel with half width
		/// and height, lie in the client area; bounds (0, 20, 200, 17) test (1, 21, 100, 8). Both
		/// flags are reset afterwards, so other paints are unaffected.
		/// </summary>
		public void UpdateItem(int index)
		{
			itemUpdating = true;
			itemUpdatingIndex = index;
			if (index >= 0 && index < Items.Count)
			{
				Rectangle bounds = Items[index].Bounds;
				if (this.ClientRectangle.Contains(new Rectangle(bounds.X + 1, bounds.Y + 1, bounds.Width / 2, bounds.Height / 2)))
				{
					this.Update();
				}
			}
			itemUpdating = false;
			itemUpdatingIndex = -1;
		}

		private void ExplorerListView_DrawItem(object sender, DrawListViewItemEventArgs e)
		{
			e.DrawDefault = true;
		}

		private void ExplorerListView_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
		{
			e.DrawDefault = true;
		}

		private void ExplorerListView_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
		{
			e.DrawDefault = true;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private struct WM_Rectangle
		{
			public int left;
			public int top;
			public int right;
			public int bottom;

			public WM_Rectangle(int left, int top, int right, int bottom)
			{
				this.left = left;
				this.top = top;
				this.right = right;
				this.bottom = bottom;
			}
		}

		private enum WM
		{
			WM_NULL = 0,
			WM_CREATE = 1,
			WM_DESTROY = 2,
			WM_MOVE = 3,
			WM_SIZE = 5,
			WM_ACTIVATE = 6,
			WM_SETFOCUS = 7,
			WM_KILLFOCUS = 8,
			WM_ENABLE = 10,
			WM_SETREDRAW = 11,
			WM_SETTEXT = 12,
			WM_GETTEXT = 13,
			WM_GETTEXTLENGTH = 14,
			WM_PAINT = 15,
			WM_CLOSE = 16,
			WM_QUERYENDSESSION = 17,
			WM_QUIT = 18,
			WM_QUERYOPEN = 19,
			WM_ERASEBKGND = 20
		}
	}
}
