/*
 * Edits a flags enum value in a property-grid drop-down. Each non-zero member becomes a check box,
 * checked when all of its bits are set in the current value. After the drop-down closes, the
 * checked names are joined and parsed back into the enum. Null values and values that are not
 * enums go to the base editor.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    /// <summary>
    /// UITypeEditor for flags enumerations.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class UiFlagsTypeEditor : UITypeEditor
    {
        /// <summary />
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary />
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (value != null)
            {
                if (value.GetType().IsEnum)
                {
                    // Unboxing to int needs the enum's underlying type to be int; an enum with any
                    // other underlying type throws here.
                    int intValue = (int)value;
                    // edSvc is used without a null check, so the provider must supply the editor
                    // service.
                    IWindowsFormsEditorService edSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
                    CheckedListBox lb = new CheckedListBox();
                    string[] names = Enum.GetNames(value.GetType());
                    Array levels = Enum.GetValues(value.GetType());
                    int count = names.Length;

                    if (count == 0)
                    {
                        return base.EditValue(context, provider, value);
                    }
                    else
                    {
                        for (int i = 0; i < count; i++)
                        {
                            if (names[i] != null && names[i].Length > 0)
                            {
                                // GetNames and GetValues list the members in the same order, so
                                // index i pairs each name with its value.
                                int iValue = (int)levels.GetValue(i);
                                if (iValue != 0)
                                {
                                    // With a current value of 5 and members A=1, B=2, C=4, items A
                                    // and C start checked and B does not.
                                    lb.Items.Add(names[i], (intValue & iValue) == iValue);
                                }
                            }
                        }

                        lb.CheckOnClick = true;
                        lb.Height = lb.GetItemHeight(0) + lb.PreferredHeight;
                        // DropDownControl blocks until the drop-down closes, so the loop below
                        // reads the user's final choices.
                        edSvc.DropDownControl(lb);
                        string temp = string.Empty;
                        for (int i = 0; i < count; i++)
                        {
                            if (names[i] != null && names[i].Length > 0)
                            {
                                if ((int)levels.GetValue(i) != 0)
                                {
                                    // The items were added as name strings, so membership is
                                    // tested by name.
                                    if (lb.CheckedItems.Contains(names[i]))
                                    {
                                        if (temp.Length != 0)
                                        {
                                            temp += ", ";
                                        }
                                        // Checking A and C gives "A, C", which Enum.Parse combines
                                        // back into 5.
                                        temp += names[i];
                                    }
                                }
                                else
                                {
                                    // A zero-valued member is used on its own, and only when
                                    // nothing is checked; with None=0 and no boxes checked, temp
                                    // becomes "None".
                                    if (lb.CheckedItems.Count == 0)
                                    {
                                        temp = names[i];
                                        break;
                                    }
                                }
                            }
                        }

                        // Case-sensitive parse of the names taken from the enum itself; nothing
                        // checked in an enum without a zero member gives zero.
                        value = temp.Length == 0 ? Enum.ToObject(value.GetType(), 0) : Enum.Parse(value.GetType(), temp, false);
                        return value;
                    }
                }
            }
            return base.EditValue(context, provider, value);
        }
    }
}
