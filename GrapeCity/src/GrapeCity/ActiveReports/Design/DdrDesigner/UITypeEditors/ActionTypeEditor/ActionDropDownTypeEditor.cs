/*
 * Shows a drop-down list for a property in which the subclass's action names come first, followed
 * by the property converter's standard values turned into strings. EditValue gets the Windows
 * Forms editor service and fills a ListBoxEx with at most ten visible rows. It preselects the
 * entry that matches the current value and blocks until the drop-down closes. The chosen index is
 * then mapped back: an index inside the action range runs that action's EditValue, and a later
 * index is converted back from its display string. Subclasses supply GetActions and may override
 * IsDefaultValue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor
{
	/// <summary>
	/// A drop-down type editor that lists editor actions followed by the standard values.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class ActionDropDownTypeEditor : UITypeEditor
	{
		/// <summary>
		/// Overwritten on every EditValue call and read by the list's click handler to close the
		/// drop-down, so it holds the service of the edit in progress.
		/// </summary>
		private IWindowsFormsEditorService _winFormsEditorService;
		/// <summary>
		/// Caps the list height: 14 entries still get room for 10 rows, while 3 entries get exactly
		/// 3 rows.
		/// </summary>
		private const int MaxDisplayListBoxItems = 10;

		#region Constructors & Destructors

		protected ActionDropDownTypeEditor()
		{ }

		#endregion

		#region Nested types

		/// <summary>
		/// Wraps a delegate so a subclass can build an action inline; EditValue passes its three
		/// arguments straight to the delegate and returns whatever the delegate returns.
		/// </summary>
		protected sealed class SimpleTypeEditorAction : TypeEditorAction
		{
			private readonly Func<ITypeDescriptorContext, IServiceProvider, object, object> _editValueFunc;

			public SimpleTypeEditorAction(string name, Func<ITypeDescriptorContext, IServiceProvider, object, object> editValueFunc) : base(name)
			{
				_editValueFunc = editValueFunc;
			}

			public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
			{
				return _editValueFunc(context, provider, value);
			}
		}

		#endregion

		#region Protected methods & abstract methods

		/// <summary>
		/// Gets the actions.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="provider">The provider.</param>
		/// <returns></returns>
		protected abstract IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider provider);
		#endregion

		#region UITypeEditor overrides

		/// <summary>
		/// Gets the edit style.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <returns></returns>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		/// <summary>
		/// Edits the value.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="provider">The provider.</param>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// With no context, provider or converter there is nothing to list, so the base
			// UITypeEditor behaviour hands the value back unchanged.
			if (context == null || provider == null || context.PropertyDescriptor.Converter == null)
			{
				return base.EditValue(context, provider, value);
			}
			_winFormsEditorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			if (_winFormsEditorService == null)
				return base.EditValue(context, provider, value);
			var converter = context.PropertyDescriptor.Converter;
			// Materialised once because the array is both counted (actions.Length) and indexed
			// after the drop-down closes.
			var actions = GetActions(context, provider).ToArray();
			// Starts empty so a converter without standard values, or one returning null, leaves a
			// list made only of actions.
			var standardValues = new TypeConverter.StandardValuesCollection(new object[] { });
			if (converter.GetStandardValuesSupported(context))
			{
				standardValues = converter.GetStandardValues(context) ?? standardValues;
			}
			// Actions come first, then standard values. With 2 actions and 3 standard values,
			// indexes 0–1 are actions and 2–4 are values.
			var displayValues = actions.Select(a => a.Name).Concat(standardValues.Cast<object>().Select(a => converter.ConvertToString(context, a))).Cast<object>().ToArray();

			int maxItemsCanShow = Math.Min(MaxDisplayListBoxItems, displayValues.Length);

			// A theme manager is only looked up when the editor service belongs to the system
			// property grid view; otherwise the list gets null.
			var themeManager = DesignerServiceHelper.IsSystemPropertyGridView(_winFormsEditorService) ?
				((IPackageService)provider.GetService(typeof(IPackageService)))?.ThemeManager : null;

			var listBox = new ListBoxEx(provider, themeManager) {BorderStyle = BorderStyle.None, DrawMode = DrawMode.Normal};
			listBox.Height = maxItemsCanShow * listBox.ItemHeight;
			listBox.Items.AddRange(displayValues);
			// Closes only when an item is selected, so a click that selects nothing leaves the
			// drop-down open.
			listBox.Click += (sender, args) =>
			{
				if (((ListBoxEx)sender).SelectedIndex >= 0)
				{
					_winFormsEditorService.CloseDropDown();
				}
			};
			var previousIndex = -1;
			// Preselection matches on the converter's string form; previousIndex keeps whatever
			// index that produced, for the comparison below.
			if (value != null)
			{
				listBox.SelectedItem = converter.ConvertToString(context, value);
				previousIndex = listBox.SelectedIndex;
			}
			// Blocks until the drop-down is closed, either by the click handler or by the user
			// dismissing it.
			_winFormsEditorService.DropDownControl(listBox);
			var index = listBox.SelectedIndex;

			// Indexes below actions.Length map one-to-one onto the actions because the actions
			// were placed first.
			if (index >= 0 && index < actions.Length)
			{
				return actions[index].EditValue(context, provider, value);
			}
			// Nothing chosen: the original value is kept.
			if (index < 0 || index >= listBox.Items.Count)
			{
				return value;
			}
			// Re-picking the preselected entry while the value counts as default keeps the
			// original object instead of rebuilding it from text; the base IsDefaultValue is
			// always false.
			if (previousIndex == index && IsDefaultValue(value))
			{
				return value;
			}
			// A standard value is rebuilt from its display string, so with 2 actions index 3
			// converts the second standard value's text.
			return converter.ConvertFromString(context, (string)displayValues[index]);
		}

		/// <summary>
		/// Hook for subclasses; see the reselection check in EditValue.
		/// </summary>
		protected virtual bool IsDefaultValue(object value)
		{
			return false;
		}

		#endregion
	}
}
