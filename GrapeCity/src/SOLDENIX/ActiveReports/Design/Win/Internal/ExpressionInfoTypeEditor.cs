/*
 * Expression editor whose actions depend on the property's ExpressionEditorAttribute. Without the
 * attribute, or when its ShowEditorValue is true, the base actions are offered. Otherwise the
 * action list is empty, so the value is edited as text only. A value counts as default when it is
 * the inherited expression.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ExpressionInfoTypeEditor : ExpressionInfoUITypeEditor
    {
        protected override IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider provider)
        {
            //// Some UITypeEditor must edit value in expression but not popup the input dialog box.
            if (NeedExpressionForm(context))
            {
                return base.GetActions(context, provider);
            }

            // An empty array rather than null, so callers can still enumerate it.
            return new TypeEditorAction[0];
        }

        protected override bool IsDefaultValue(object value)
        {
            return (value as ExpressionInfo).IsInheritedValue();
        }

        private static bool NeedExpressionForm(ITypeDescriptorContext context)
        {
            var attr = context.PropertyDescriptor.Attributes[typeof(ExpressionEditorAttribute)] as ExpressionEditorAttribute;
            // A missing attribute counts the same as ShowEditorValue being true.
            return attr == null || attr.ShowEditorValue;
        }
    }
}
