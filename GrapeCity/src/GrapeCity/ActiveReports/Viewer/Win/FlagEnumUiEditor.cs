/*
 * A property-grid drop-down editor for flag enums. EditValue converts the current value to the
 * property's type and loads it into a single FlagCheckedListBox that is reused for every edit. It
 * then shows the list box through the editor service and returns its value once the drop-down
 * closes.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Resources;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Viewer.Win
{
	public class FlagEnumUiEditor : UITypeEditor
	{
		public FlagEnumUiEditor()
		{
			this._listBox = new FlagCheckedListBox
			{
				BorderStyle = global::System.Windows.Forms.BorderStyle.None
			};
		}

		public FlagEnumUiEditor(ResourceManager resourceManager)
		{
			this._listBox = new FlagCheckedListBox
			{
				BorderStyle = global::System.Windows.Forms.BorderStyle.None,
				ResourceManager = resourceManager
			};
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context.Instance != null)
			{
				IWindowsFormsEditorService windowsFormsEditorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				if (windowsFormsEditorService != null)
				{
					Enum @enum = (Enum)Convert.ChangeType(value, context.PropertyDescriptor.PropertyType);
					this._listBox.EnumValue = @enum;
					windowsFormsEditorService.DropDownControl(this._listBox);
					return this._listBox.EnumValue;
				}
			}
			// With no instance or no editor service, the result is null, not the value passed in.
			return null;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		private readonly FlagCheckedListBox _listBox;
	}
}
