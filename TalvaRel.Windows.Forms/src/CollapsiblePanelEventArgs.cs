/*
 * Carries one read-only flag, set at construction, that tells event handlers whether a collapsible
 * panel is now expanded.
 */
using System;

namespace TalvaRel.Windows.Forms
{
	/// <summary>
	/// Summary description for CollapsiblePanelEventArgs.
	/// </summary>
	public class CollapsiblePanelEventArgs : EventArgs
	{
		private bool expanded;

		public CollapsiblePanelEventArgs(bool expanded)
		{	
			this.expanded = expanded;
		}

		public bool PanelExpanded
		{
			get { return expanded; }
		}
	}
}
