/*
 * Shows a drop-down list for a property and turns the user's pick into a new value. The list holds
 * the subclass's action names first, then the property converter's standard values as strings. An
 * index that falls in the action range is passed to that action's EditValue. Any other picked
 * index is converted back through the converter. The editor service is kept in a field for each
 * call so that the list's Click handler can close the drop-down.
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
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class ActionDropDownTypeEditor : UITypeEditor
    {
        /// <summary>
        /// Caps the visible rows: the list height is min(10, item count) times the row height, so 3
        /// items give 3 rows and 25 items give 10.
        /// </summary>
        private const int MaxDisplayListBoxItems = 10;
        /// <summary>
        /// Set again on every EditValue call and read by the Click handler, which has no other
        /// route to the service.
        /// </summary>
        private IWindowsFormsEditorService _winFormsEditorService;

        /// <summary>
        /// The order of the returned actions is the order of the list's first entries, and
        /// EditValue depends on that to map an index back to an action.
        /// </summary>
        protected abstract IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider provider);

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without a context, a provider or a converter there is nothing to build the list
            // from, so the base editor handles the call.
            if (context == null || provider == null || context.PropertyDescriptor.Converter == null)
            {
                return base.EditValue(context, provider, value);
            }
            _winFormsEditorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (_winFormsEditorService == null)
            {
                return base.EditValue(context, provider, value);
            }
            var converter = context.PropertyDescriptor.Converter;
            var actions = GetActions(context, provider).ToArray();
            // An empty default lets the concatenation below run when the converter has no standard
            // values or returns null for them.
            var standardValues = new TypeConverter.StandardValuesCollection(new object[0]);
            if (converter.GetStandardValuesSupported(context))
            {
                standardValues = converter.GetStandardValues(context) ?? standardValues;
            }
            // With 2 actions and 3 standard values, indices 0 and 1 are actions and 2 to 4 are
            // value strings; only the action names and the converted strings are shown.
            var items = actions.Select(action => action.Name)
                .Concat(standardValues.Cast<object>().Select(item => converter.ConvertToString(context, item)))
                .Cast<object>()
                .ToArray();
            var visibleCount = Math.Min(MaxDisplayListBoxItems, items.Length);
            // A theme manager is looked up only when the host is the system property grid view;
            // otherwise the list gets null.
            IThemeManager themeManager = _winFormsEditorService.IsSystemPropertyGridView()
                ? (provider.GetService(typeof(IPackageService)) as IPackageService)?.ThemeManager
                : null;
            var listBox = new ListBoxEx(provider, themeManager)
            {
                BorderStyle = BorderStyle.None,
                DrawMode = DrawMode.Normal,
            };
            listBox.Height = visibleCount * listBox.ItemHeight;
            listBox.Items.AddRange(items);
            // A click closes the drop-down only when it leaves an entry selected.
            listBox.Click +=
                delegate (object sender, EventArgs args)
                {
                    if (((ListBoxEx)sender).SelectedIndex >= 0)
                    {
                        _winFormsEditorService.CloseDropDown();
                    }
                };
            // Preselects the current value by its string form; the resulting index is kept so a
            // re-pick of the same entry can be spotted below.
            int initialIndex = -1;
            if (value != null)
            {
                listBox.SelectedItem = converter.ConvertToString(context, value);
                initialIndex = listBox.SelectedIndex;
            }
            // Returns once the drop-down has closed, so SelectedIndex then holds the user's final
            // choice.
            _winFormsEditorService.DropDownControl(listBox);
            int selectedIndex = listBox.SelectedIndex;
            if (selectedIndex >= 0 && selectedIndex < actions.Length)
            {
                return actions[selectedIndex].EditValue(context, provider, value);
            }
            // Covers a closed list with no entry selected: the value stays as it was.
            if (selectedIndex < 0 || selectedIndex >= listBox.Items.Count)
            {
                return value;
            }
            // Picking the preselected entry again while the value is a default returns it
            // unchanged, so the default is not replaced by an explicit value parsed from its own
            // string.
            if (initialIndex == selectedIndex && IsDefaultValue(value))
            {
                return value;
            }
            return converter.ConvertFromString(context, (string)items[selectedIndex]);
        }

        /// <summary>
        /// Returning false makes the re-pick check in EditValue always fall through to conversion
        /// unless a subclass overrides this.
        /// </summary>
        protected virtual bool IsDefaultValue(object value)
        {
            return false;
        }

        /// <summary>
        /// Wraps a delegate as a list action: the name is shown in the list, and choosing it calls
        /// the delegate with the editor's context, provider and value.
        /// </summary>
        protected sealed class SimpleTypeEditorAction : TypeEditorAction
        {
            private readonly Func<ITypeDescriptorContext, IServiceProvider, object, object> _editValueFunc;

            public SimpleTypeEditorAction(string name, Func<ITypeDescriptorContext, IServiceProvider, object, object> editValueFunc)
                : base(name)
            {
                _editValueFunc = editValueFunc;
            }

            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                return _editValueFunc(context, provider, value);
            }
        }
    }
}
