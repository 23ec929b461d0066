/*
 * Shows a drop-down list that starts with the names of the actions from GetActions, followed by
 * the property converter's standard values as strings. After the drop-down closes, the selected
 * index decides the result: an action index runs that action's EditValue, and a standard-value
 * index converts its string back through the converter. The editor service is kept in a field so
 * that the list's click handler can close the drop-down. Subclasses supply the actions and may
 * override IsDefaultValue.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor
{
    /// <summary>
    /// The property drop-down editor with predefined editing actions which calls instantly at user's action selection.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract partial class ActionDropDownTypeEditor : UITypeEditor
    {
        /// <inheritdoc />
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext? context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        /// <inheritdoc />
        public override object? EditValue(ITypeDescriptorContext? context, IServiceProvider? provider, object? value)
        {
            if (context is null || provider is null || context.PropertyDescriptor?.Converter is null)
            {
                return base.EditValue(context, provider, value);
            }

            // Stored in a field rather than a local so the click handler below can close the
            // drop-down; each call overwrites it.
            _winFormsEditorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (_winFormsEditorService is null)
            {
                return base.EditValue(context, provider, value);
            }

            var typeConverter = context.PropertyDescriptor.Converter;
            var editors = GetActions(context, provider).ToArray();

            // An empty collection stands in when the converter has no standard values or returns
            // null, so the concatenation below still works.
            var defaultValues = new TypeConverter.StandardValuesCollection(new object[0]);
            if (typeConverter.GetStandardValuesSupported(context))
            {
                defaultValues = typeConverter.GetStandardValues(context) ?? defaultValues;
            }
            // Order matters: action names fill indexes 0 to editors.Length - 1, and standard
            // values follow. With 2 actions and 3 standard values there are 5 items, index 1 runs
            // the second action, and index 3 converts the second standard value.
            var items = editors.Select(a => a.Name).Concat(defaultValues.Cast<object>().Select(a => typeConverter.ConvertToString(context, a))).Cast<object>().ToArray();
            // Caps the visible rows at MaxDisplayListBoxItems; longer lists scroll.
            var height = Math.Min(MaxDisplayListBoxItems, items.Length);

            // A theme manager is looked up only when the editor service is the system property
            // grid view; otherwise the list gets null.
            IThemeManager? themeManager = ContextServiceHelper.IsSystemPropertyGridView(_winFormsEditorService) ? (provider.GetService(typeof(IPackageService)) as IPackageService)?.ThemeManager : null;
            var listBox = new ListBoxEx(provider, themeManager)
            {
                BorderStyle = BorderStyle.None,
                DrawMode = DrawMode.Normal,
            };
            listBox.Height = height * listBox.ItemHeight;
            listBox.Items.AddRange(items);
            // Clicking empty space leaves the drop-down open; only a click with a selected item
            // closes it.
            listBox.Click += (_, _) =>
            {
                if (listBox.SelectedIndex >= 0)
                {
                    _winFormsEditorService.CloseDropDown();
                }
            };

            var lastIndex = -1;
            if (value is not null)
            {
                // Preselects the entry whose text matches the current value, and lastIndex records
                // that index to detect a reselection later.
                listBox.SelectedItem = typeConverter.ConvertToString(context, value);
                lastIndex = listBox.SelectedIndex;
            }

            // Blocks until the drop-down closes, so the selection is read only after the user is
            // done.
            _winFormsEditorService.DropDownControl(listBox);
            var selectedIndex = listBox.SelectedIndex;
            if (selectedIndex >= 0 && selectedIndex < editors.Length)
            {
                return editors[selectedIndex].EditValue(context, provider, value);
            }

            // No selection, or an index outside the list, leaves the value unchanged.
            if (selectedIndex < 0 || selectedIndex >= listBox.Items.Count)
            {
                return value;
            }

            // Reselecting the already-shown entry while the value is a default returns it as is
            // instead of reconverting its text.
            if (lastIndex == selectedIndex && IsDefaultValue(value))
            {
                return value;
            }

            // Items from ConvertToString are strings, so the cast holds for every standard-value
            // index.
            return typeConverter.ConvertFromString(context, (string)items[selectedIndex]);
        }

        /// <summary>
        /// Checks if the value is editor default value or not.
        /// If value is default - change it in other editor actions may do nothing.
        /// For example - NullTypeEditorAction can't be executed with null value.
        /// </summary>
        /// <param name="value">A value to check.</param>
        /// <returns>True if value is editor default value.</returns>
        protected virtual bool IsDefaultValue(object? value)
        {
            // The default of false means reselecting the current entry is always converted again.
            return false;
        }

        /// <summary>
        /// A simple type editor action class.
        /// </summary>
        protected sealed partial class SimpleTypeEditorAction : TypeEditorAction
        {
            /// <summary>
            /// Creates a new instance of the simple type editor action.
            /// </summary>
            public SimpleTypeEditorAction(string name, Func<ITypeDescriptorContext?, IServiceProvider?, object?, object?> editValueFunc)
                : base(name)
            {
                // The delegate holds the whole edit; the action only supplies its display name to
                // the list.
                _editValueFunc = editValueFunc;
            }

            /// <inheritdoc />
            public override object? EditValue(ITypeDescriptorContext? context, IServiceProvider? provider, object? value)
            {
                // Forwards all three arguments unchanged and returns whatever the delegate
                // produces.
                return _editValueFunc(context, provider, value);
            }
        }
    }
}
