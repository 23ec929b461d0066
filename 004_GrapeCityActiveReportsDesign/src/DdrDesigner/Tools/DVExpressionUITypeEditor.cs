/*
 * Adds a drop-down action to a property editor that opens an expression dialog, lets the user edit
 * the property's value as text, and converts the edited text back through the property's type
 * converter. GetActions registers ShowExpressionForm as that single action's handler.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;

using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal class DVExpressionUITypeEditor : ActionDropDownTypeEditor
    {
        protected override System.Collections.Generic.IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider provider)
        {
            return new SimpleTypeEditorAction[]
            {
				new SimpleTypeEditorAction(
                    CommonResources.ValueExpression, ShowExpressionForm)
            };
        }

        private object ShowExpressionForm(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without the property's converter the value cannot be turned into text and back, so
            // it is returned unchanged.
            var converter = context.PropertyDescriptor.Converter;
            if (converter == null)
            {
                return value;
            }
            var expressionForm = new DVExpressionForm(
                context.GetService<IDesignerHost>(),
                context);

            // A null value opens the dialog with an empty expression instead of going through the
            // converter.
            string expression = value == null ? string.Empty : converter.ConvertToString(context, value);
            expressionForm.Expression = expression;
            var uiService = context.GetService<IUIService>();
            if (uiService == null)
            {
                return value;
            }

            // Cancelling keeps the original value.
            if (uiService.ShowDialog(expressionForm) == System.Windows.Forms.DialogResult.Cancel)
            {
                return value;
            }

            // Unchanged text on a value that IsDefaultValue accepts returns the original object
            // rather than a newly converted one.
            if ((expressionForm.Expression ?? string.Empty).Equals(expression) && IsDefaultValue(value))
            {
                return value;
            }

            return converter.ConvertFromString(context, expressionForm.Expression);
        }
    }
}
