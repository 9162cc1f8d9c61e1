/*
 * Opens CollapsiblePanel.HotTrackingStyle in the property grid as a drop-down list of the enum's
 * names, using the shared list editor of the animation speed editor.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace TalvaRel.Windows.Forms.Design
{
	/// <summary>
	/// Drop-down editor of <see cref="CollapsiblePanel.HotTrackingStyle"/>: a list of the styles.
	/// </summary>
	public class CollapsiblePanelHotTrackStyleEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// When no editor service is available or no item is picked, the value comes back
			// unchanged.
			return CollapsiblePanelAnimationSpeedEditor.EditEnumValue(provider, typeof(CollapsiblePanel.HotTrackingStyles), value);
		}
	}
}
