/*
 * Supplies a property-grid drop-down editor with a single action that opens an expression dialog
 * for the edited value. The property's type converter turns the value into text for the form, and
 * turns the edited text back into a value. Every early exit returns the incoming value unchanged.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
    using GrapeCity.ActiveReports.Design.Win.Internal;
    using GrapeCity.ActiveReports.Design.Resources;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ExpressionInfoUITypeEditor : ActionDropDownTypeEditor
    {
        protected override IEnumerable<TypeEditorAction> GetActions(
            ITypeDescriptorContext context,
            IServiceProvider provider)
        {
            return new[]
            {
                new SimpleTypeEditorAction(
                    CommonResources.ValueExpression,
                    ShowExpressionForm),
            };
        }

        private object ShowExpressionForm(
            ITypeDescriptorContext ctx,
            IServiceProvider prov,
            object val)
        {
            // Without a converter the value cannot be turned into text and back, so editing is
            // skipped.
            var converter = ctx.PropertyDescriptor.Converter;
            if (converter == null)
            {
                return val;
            }

            ExpressionForm form;
            // Report items and their children build the form from the context and provider. Other
            // instances get the designer host, which is looked up through the context.
            if (ctx.Instance != null && (ctx.Instance is PageReportModel.ReportItem
                || ctx.Instance is IReportItemChild))
            {
                form = new ExpressionForm(ctx, prov);
            }
            else
            {
                form = new ExpressionForm(ContextServiceHelper.GetService<IDesignerHost>(ctx), ctx);
            }

            // A null value starts the form with empty text rather than a converted string.
            var defaultValue = val == null ? string.Empty : converter.ConvertToString(ctx, val);
            form.Expression = defaultValue;
            var uiService = ContextServiceHelper.GetService<IUIService>(ctx);

            // No dialog is shown when no IUIService can be found through the context.
            if (uiService == null)
            {
                return val;
            }

            if (uiService.ShowDialog(form) == DialogResult.Cancel)
            {
                return val;
            }

            // If the text was not changed and IsDefaultValue accepts the value, the original
            // object is kept rather than a newly converted one.
            if ((form.Expression ?? string.Empty).Equals(defaultValue)
                && IsDefaultValue(val))
            {
                return val;
            }

            // Any other result, including unchanged text on a value IsDefaultValue rejects, is
            // parsed back through the converter.
            return converter.ConvertFromString(ctx, form.Expression);
        }
    }
}
