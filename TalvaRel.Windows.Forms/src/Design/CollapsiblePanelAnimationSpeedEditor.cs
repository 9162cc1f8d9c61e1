using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace TalvaRel.Windows.Forms.Design
{
	/// <summary>
	/// Drop-down editor of <see cref="CollapsiblePanel.AnimationSpeed"/>: a list of the speeds.
	/// </summary>
	public class CollapsiblePanelAnimationSpeedEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			return EditEnumValue(provider, typeof(CollapsiblePanel.AnimationSpeeds), value);
		}

		/// <summary>
		/// Shows the names of an enum in a drop-down list and returns the one picked, or the old
		/// value when the list closes without a pick.
		/// </summary>
		internal static object EditEnumValue(IServiceProvider provider, Type enumType, object value)
		{
			IWindowsFormsEditorService editorService = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (editorService == null) return value;

			using (ListBox listBox = new ListBox())
			{
				listBox.BorderStyle = BorderStyle.None;
				listBox.IntegralHeight = true;
				foreach (object item in Enum.GetValues(enumType))
				{
					listBox.Items.Add(item);
				}
				listBox.SelectedItem = value;
				listBox.Height = listBox.ItemHeight * Math.Max(1, listBox.Items.Count) + 2;
				listBox.Click += delegate { editorService.CloseDropDown(); };

				editorService.DropDownControl(listBox);
				return listBox.SelectedItem ?? value;
			}
		}
	}
}
