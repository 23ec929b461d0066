/*
 * Adds one drop-down action, captioned from resources, that edits a property value as expression
 * text in ExpressionForm. ShowExpressionForm turns the value into text with the property's
 * converter. It opens the form with the designer host from the site container of the parameter
 * item's Context, then converts the edited text back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Layout;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ExpressionTypeEditor : ActionDropDownTypeEditor
	{
		protected override IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider provider)
		{
			return new[] {
				new SimpleTypeEditorAction(GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.ValueExpression, ShowExpressionForm)
			};
		}

		private object ShowExpressionForm(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			var converter = context.PropertyDescriptor.Converter;
			if (converter == null)
				return value;

			// The edited instance must be a ParameterItem2; any other type makes this cast throw.
			var rptProperty = ((ParameterItem2)context.Instance).Context;
			if (rptProperty == null)
				return value;

			var form = new ExpressionForm((IDesignerHost)rptProperty.Site.Container);
			// A null value opens the form with empty text.
			var expression = value == null ? string.Empty : converter.ConvertToString(context, value);
			form.Expression = expression;

			if (form.ShowDialog() == DialogResult.Cancel)
				return value;

			// If the text was not edited and the value is a default, the original object is
			// returned rather than a converted copy.
			if ((form.Expression ?? string.Empty).Equals(expression) && IsDefaultValue(value))
				return value;

			return converter.ConvertFromString(context, form.Expression);
		}
	}
}
