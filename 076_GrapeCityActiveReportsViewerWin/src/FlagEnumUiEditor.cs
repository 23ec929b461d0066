/*
 * Edits a flags enum property in the property grid through a drop-down checked list. EditValue
 * converts the current value to the property's enum type and loads it into one list box that is
 * reused across edits. It then shows the list box through the Windows Forms editor service and
 * returns the list box's value once the drop-down closes. FlagCheckedListBoxItem pairs an integer
 * value with its caption and tells single-bit values from composites.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.ActiveReports.Viewer.Win
{
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Windows.Forms.Design;
	using System.Resources;
	/// <summary>
    /// Implements a drop-down editor for flag enumerations
    /// </summary>
	public class FlagEnumUiEditor: UITypeEditor
	{
		private readonly FlagCheckedListBox _listBox;

		public FlagEnumUiEditor()
		{


			_listBox = new FlagCheckedListBox { BorderStyle =  System.Windows.Forms.BorderStyle.None};
        }

		public FlagEnumUiEditor(ResourceManager resourceManager)
        {
			_listBox = new FlagCheckedListBox { BorderStyle =  System.Windows.Forms.BorderStyle.None, ResourceManager = resourceManager};

        }

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context.Instance != null)
			{
				var edSvc = (IWindowsFormsEditorService) provider.GetService(typeof (IWindowsFormsEditorService));
				if (edSvc != null)
				{
				    var app = (System.Enum)Convert.ChangeType(value, context.PropertyDescriptor.PropertyType);
				    _listBox.EnumValue = app;
					// DropDownControl returns only when the drop-down closes, so the value read
					// next is the edited one.
					edSvc.DropDownControl(_listBox);
				    return _listBox.EnumValue;
				}
			}
		    // Without an instance or an editor service, null is returned rather than the incoming
		    // value.
		    return null;
        }

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}
	}

    internal class FlagCheckedListBoxItem
    {
        public FlagCheckedListBoxItem(int v, string c)
        {
            Value = v;
            Caption = c;
        }

        public override string ToString()
        {
            return Caption;
        }

        /// <summary>
        /// True when at most one bit is set. For 4, 4 &amp; 3 = 0, so it is a flag. For 6, 6 &amp;
        /// 5 = 4, so it is not. Zero also counts.
        /// </summary>
        public bool IsFlag => (Value & (Value - 1)) == 0;

        public bool IsMemberFlag(FlagCheckedListBoxItem composite)
        {
            // For example, 2 in composite 6 gives 2 & 6 = 2, so it is a member. Composite items
            // are never members.
            return IsFlag && (Value & composite.Value) == Value;
        }

        public int Value { get; private set; }
        public string Caption { get; private set; }
    }
}
