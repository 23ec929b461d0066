/*
 * Offers one drop-down action that edits a property value as expression text in a
 * DVExpressionForm. The property's type converter turns the old value into text for the dialog and
 * turns the edited text back into a value. The old value is returned unchanged when there is no
 * converter, no IUIService is available, or the dialog is cancelled. It is also returned unchanged
 * when the text is the same and IsDefaultValue accepts the old value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal class DVExpressionUITypeEditor : ActionDropDownTypeEditor
    {
        protected override IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider provider)
        {
            return new[] { new SimpleTypeEditorAction(CommonResources.ValueExpression, ShowExpressionForm) };
        }

        private object ShowExpressionForm(ITypeDescriptorContext context, IServiceProvider provider, object oldValue)
        {
            // The converter is needed to turn the value into text and back, so without one the
            // edit is dropped before any dialog is built.
            var converter = context.PropertyDescriptor.Converter;
            if (converter == null)
            {
                return oldValue;
            }

            var exprForm = new DVExpressionForm(DesignerServiceHelper.GetService<IDesignerHost>(context), context);
            var expression = oldValue == null ? string.Empty : converter.ConvertToString(context, oldValue);
            exprForm.Expression = expression;

            var uiService = DesignerServiceHelper.GetService<IUIService>(context);
            if (uiService == null)
            {
                return oldValue;
            }

            if (uiService.ShowDialog(exprForm) == DialogResult.Cancel)
            {
                return oldValue;
            }


            // Unchanged text over a value that IsDefaultValue accepts keeps the original object
            // rather than a freshly parsed one. Changed text, or the same text over a non-default
            // value, is parsed again.
            if ((exprForm.Expression ?? string.Empty).Equals(expression) && IsDefaultValue(oldValue))
            {
                return oldValue;
            }

            return converter.ConvertFromString(context, exprForm.Expression);
        }
    }
}
