/*
 * Property-grid editor offering one drop-down action, which opens ExpressionForm for the selected
 * property. The form starts with the current value as a string. The edited text is parsed back
 * with the property's converter, unless the dialog is cancelled or nothing usable changed.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

/// <summary>
/// Provides a type editor with popup dialog with ExpressionBuilder for properties with type <see cref="ExpressionInfo"/>.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public class ExpressionInfoUITypeEditor : ActionDropDownTypeEditor
{
	/// <inheritdoc />
	protected override System.Collections.Generic.IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider provider)
	{
		return new SimpleTypeEditorAction[]
		{
			new(CommonResources.ValueExpression, ShowExpressionForm)
		};
	}

	private object ShowExpressionForm(ITypeDescriptorContext context, IServiceProvider service, object value)
	{
		TypeConverter converter = context.PropertyDescriptor.Converter;
		if (converter == null)
		{
			return value;
		}

		// Report items and their children use the context-only form. Other objects get a form
		// built from the designer host, with constants and node filtering from the descriptor.
		ExpressionForm form = context.Instance is ReportItem || context.Instance is Designers.IReportItemChild ?
			new ExpressionForm(context, service) :
			new ExpressionForm(EditorServiceHelper.GetService<IDesignerHost>(context), context);
		// A null value starts the editor empty.
		string valueAsString = value == null ? string.Empty : converter.ConvertToString(context, value);
		form.Expression = valueAsString;

		IUIService uiService = EditorServiceHelper.GetService<IUIService>(context);
		// Without a UI service the dialog is never shown and the value is returned unchanged.
		if (uiService == null)
			return value;

		if (uiService.ShowDialog(form) == System.Windows.Forms.DialogResult.Cancel)
		{
			return value;
		}

		// Unchanged text on a default value returns the original object instead of a newly parsed
		// one.
		if ((form.Expression ?? string.Empty).Equals(valueAsString) && IsDefaultValue(value))
		{
			return value;
		}

		return converter.ConvertFromString(context, form.Expression);
	}
}
