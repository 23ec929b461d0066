/*
 * Offers one drop-down action that opens an expression dialog for the edited property, turning the
 * value into text and back through the property's type converter. The dialog is built from the
 * context and provider when the instance is a report item or report item child, and from the
 * designer host otherwise. When the parsed result equals the old value but its text differs, it is
 * also written straight to the instance inside a designer transaction.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// Editor for the <see cref="ExpressionInfo"/> property.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ExpressionInfoUITypeEditor : ActionDropDownTypeEditor
    {
        /// <inheritdoc />
        protected override IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider provider)
        {
            return new[]
            {
                new SimpleTypeEditorAction(CommonResources.ValueExpression, ShowExpressionForm)
            };
        }

        private object ShowExpressionForm(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var converter = context.PropertyDescriptor.Converter;
            // Without a converter the value can be neither shown as text nor parsed back, so the
            // value is returned unchanged.
            if (converter == null)
                return value;

            ExpressionForm expressionBuilderForm;
            if (context.Instance != null && (context.Instance is ReportItem || context.Instance is IReportItemChild))
                expressionBuilderForm = new ExpressionForm(context, provider);
            else
                expressionBuilderForm = new ExpressionForm(DesignerServiceHelper.GetService<IDesignerHost>(context), context);

            // A null value opens the dialog with an empty expression.
            var oldExpression = value == null ? string.Empty : converter.ConvertToString(context, value);
            expressionBuilderForm.Expression = oldExpression;
            var uIService = DesignerServiceHelper.GetService<IUIService>(context);
            // With no UI service no dialog can be shown, so the original value is kept.
            if (uIService == null)
                return value;
            if (uIService.ShowDialog(expressionBuilderForm) == System.Windows.Forms.DialogResult.Cancel)
                return value;
            // Unchanged text on a default value returns the original object itself instead of a
            // freshly parsed copy.
            if ((expressionBuilderForm.Expression ?? string.Empty).Equals(oldExpression) && IsDefaultValue(value))
            {
                return value;
            }
            var result = converter.ConvertFromString(context, expressionBuilderForm.Expression);
            // A result equal to the old value but with different text is set directly on the
            // instance, besides being returned.
            if (context.Instance != null && IsFormattingOnlyChange(value, result))
            {
                SetValueInTransaction(context, result);
            }
            return result;
        }

        private static void SetValueInTransaction(ITypeDescriptorContext context, object value)
        {
            IDesignerHost host = DesignerServiceHelper.GetService<IDesignerHost>(context);
            // A missing host gives no transaction, and the value is then set without one; the
            // finally block commits even if SetValue throws.
            DesignerTransaction transaction = host?.CreateTransaction();
            try
            {
                context.PropertyDescriptor.SetValue(context.Instance, value);
            }
            finally
            {
                transaction?.Commit();
            }
        }
        internal static bool IsFormattingOnlyChange(object oldValue, object newValue)
        {
            if (oldValue is ExpressionInfo oldEi &&
               newValue is ExpressionInfo newEi &&
               oldEi.Equals(newEi))
            {
                // Equal values whose ordinal text differs count as formatting-only; values that
                // aren't both ExpressionInfo, or that differ, give false.
                return !string.Equals(oldEi.ToString(), newEi.ToString(), StringComparison.Ordinal);
            }
            return false;
        }
    }
}
