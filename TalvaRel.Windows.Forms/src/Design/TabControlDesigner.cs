using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace TalvaRel.Windows.Forms.Design
{
	/// <summary>
	/// Designer of the <see cref="TalvaRel.Windows.Forms.TabControl"/>: the tab pages take child
	/// controls, and a click on a tab header selects that page in the designer.
	/// </summary>
	public class TabControlDesigner : ParentControlDesigner
	{
		protected override bool GetHitTest(Point point)
		{
			System.Windows.Forms.TabControl tabControl = this.Control as System.Windows.Forms.TabControl;
			if (tabControl != null)
			{
				Point client = tabControl.PointToClient(point);
				for (int i = 0; i < tabControl.TabCount; i++)
				{
					if (tabControl.GetTabRect(i).Contains(client))
					{
						return true;
					}
				}
			}
			return base.GetHitTest(point);
		}
	}
}
