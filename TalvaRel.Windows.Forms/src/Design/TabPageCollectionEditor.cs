using System;
using System.ComponentModel.Design;

namespace TalvaRel.Windows.Forms.Design
{
	/// <summary>
	/// Collection editor of <see cref="TalvaRel.Windows.Forms.TabControl.TabPages"/>; it creates
	/// this library's <see cref="TalvaRel.Windows.Forms.TabPage"/>.
	/// </summary>
	public class TabPageCollectionEditor : CollectionEditor
	{
		public TabPageCollectionEditor(Type type)
			: base(type)
		{
		}

		protected override Type CreateCollectionItemType()
		{
			return typeof(TalvaRel.Windows.Forms.TabPage);
		}
	}
}
