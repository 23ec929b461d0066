/*
 * Property-grid drop-down editor for flag enums. It shows a checked list of the enum's nonzero
 * members, each ticked when all of its bits are set in the current value. When the drop-down
 * closes, it joins the ticked names and parses them back into the enum. Values that are not enums
 * go to the base editor.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    [EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class UiFlagsTypeEditor : UITypeEditor
	{
		#region Public methods

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if ((value != null) && value.GetType().IsEnum)
			{
				// simple enums
				int val = (int)value;
				IWindowsFormsEditorService svc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
				CheckedListBox checkBox = new CheckedListBox();

				string[] names = Enum.GetNames(value.GetType());
				Array values = Enum.GetValues(value.GetType());

				int iMax = names.Length;
				if (iMax == 0)
					return base.EditValue(context, provider, value);
                for (var i = 0; i < iMax; i++)
                {
                    if ((names[i] != null) && (names[i].Length > 0))
                    {
                        int compareval = (int)values.GetValue(i);
                        // Zero members are left out because (val & 0) == 0 would tick them every
                        // time. With A=1, B=2, C=4 and val=5, A and C are ticked and B is not.
                        if (compareval != 0)
                            checkBox.Items.Add(names[i], (val & compareval) == compareval);
                    }
                }
				checkBox.CheckOnClick = true;

				checkBox.Height = checkBox.GetItemHeight(0) + checkBox.PreferredHeight;
				// DropDownControl blocks until the user closes the drop-down, so the checked items
				// read below are the user's final choice.
				svc.DropDownControl(checkBox);

				//convert the value to string to set
				string sValue = string.Empty;
                for (var i = 0; i < iMax; i++)
                {
                    if ((names[i] != null) && (names[i].Length > 0))
                    {
                        int compareval = (int)values.GetValue(i);
                        if (compareval != 0)
                        {
                            if (checkBox.CheckedItems.Contains(names[i]))
                            {
                                if (sValue.Length != 0)
                                    sValue += ", ";
                                sValue += names[i];
                            }
                        }
                        else if (checkBox.CheckedItems.Count == 0)
                        {
                            // When nothing is ticked, the zero member's name alone becomes the
                            // result and the scan stops.
                            sValue = names[i];
                            break;
                        }
                    }
                }
				// If nothing is checked and the enum has no zero member, sValue stays empty and
				// the value becomes zero. Otherwise names joined with ", ", such as "A, B", parse to
				// the combined flags.
				value = sValue.Length == 0 ? Enum.ToObject(value.GetType(), 0) : Enum.Parse(value.GetType(), sValue); //get the value from the new string

				return value;
			}

			return base.EditValue(context, provider, value);
		}
		#endregion
	}
}
