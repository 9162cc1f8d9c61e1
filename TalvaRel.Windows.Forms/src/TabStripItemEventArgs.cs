using System;
using System.ComponentModel;

namespace TalvaRel.Windows.Forms
{
	#region TabStripItemCloseEventArgs

	/// <summary>
	/// Provides data for the TabStripItemClosing event; setting Cancel keeps the item open.
	/// </summary>
	public class TabStripItemCloseEventArgs : CancelEventArgs
	{
		private TabStripItem tabStripItem;

		public TabStripItemCloseEventArgs(TabStripItem tabStripItem)
			: base(false)
		{
			this.tabStripItem = tabStripItem;
		}

		/// <summary>
		/// Gets the item that is about to close.
		/// </summary>
		public TabStripItem TabStripItem
		{
			get { return tabStripItem; }
		}
	}

	/// <summary>
	/// Represents the method that handles the TabStripItemClosing event.
	/// </summary>
	public delegate void TabStripItemCloseEventHandler(object sender, TabStripItemCloseEventArgs e);

	#endregion

	#region TabStripItemChangedEventArgs

	/// <summary>
	/// Provides data for the TabStripItemSelectionChanged event.
	/// </summary>
	public class TabStripItemChangedEventArgs : EventArgs
	{
		private TabStripItem tabStripItem;

		public TabStripItemChangedEventArgs(TabStripItem tabStripItem)
		{
			this.tabStripItem = tabStripItem;
		}

		/// <summary>
		/// Gets the newly selected item; null when no item is left.
		/// </summary>
		public TabStripItem TabStripItem
		{
			get { return tabStripItem; }
		}
	}

	/// <summary>
	/// Represents the method that handles the TabStripItemSelectionChanged event.
	/// </summary>
	public delegate void TabStripItemChangedEventHandler(object sender, TabStripItemChangedEventArgs e);

	#endregion
}
