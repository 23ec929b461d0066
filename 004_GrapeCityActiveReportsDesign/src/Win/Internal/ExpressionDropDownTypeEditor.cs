/*
 * Gives an expression-valued property a drop-down with a single action that opens the expression
 * dialog. The dialog is seeded with the current value as text, and the edited text is converted
 * back through the property's converter. The dialog opens only when the edited object is a
 * DatasetParameterDesigner with a non-null Context.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ExpressionDropDownTypeEditor : ActionDropDownTypeEditor
    {
        protected override System.Collections.Generic.IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider provider)
        {
            return new[]
            {
                new SimpleTypeEditorAction(Resources.Dashboard.Resources.ValueExpression, ShowExpressionForm)
            };
        }

        private object ShowExpressionForm(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var converter = context.PropertyDescriptor.Converter;
            if (converter == null) return value;
            // Any other edited object makes this cast throw. A null Context returns the value
            // unchanged.
            var designer = (Dashboard.Design.Designers.Sparkline.DatasetParameterDesigner)context.Instance;
            if (designer.Context == null) return value;

            // The designer host comes from the Context component's site container, so Context must
            // be sited here.
            var expressionForm = new DdrDesigner.Dialogs.ExpressionForm((IDesignerHost)designer.Context.Site.Container);
            string originalExpression = value == null ? string.Empty : converter.ConvertToString(context, value);
            expressionForm.Expression = originalExpression;
            // Shows the dialog through the editor service when one is available; otherwise the
            // dialog is shown modally on its own.
            var dialogService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            DialogResult result;
            if (dialogService != null)
            {
                result = dialogService.ShowDialog(expressionForm);
            }
            else
            {
                result = expressionForm.ShowDialog();
            }

            // Cancel keeps the old value, as does unchanged text when the old value is the
            // default. Otherwise the text is converted anew, even if it is unchanged.
            return result == DialogResult.Cancel ||
                   ((expressionForm.Expression ?? string.Empty).Equals(originalExpression) && IsDefaultValue(value))
                ? value : converter.ConvertFromString(context, expressionForm.Expression);
        }
    }
}
