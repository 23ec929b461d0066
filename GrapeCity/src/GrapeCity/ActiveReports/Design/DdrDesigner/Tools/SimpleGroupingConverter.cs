/*
 * Lets a Grouping be edited as a single expression string. Typed text is parsed by the base
 * expression converter and wrapped in a new Grouping as its only group expression. A Grouping is
 * shown as the text of its first group expression.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// Converter for simple grouping.
    /// </summary>
    internal sealed class SimpleGroupingConverter : ExpressionInfoConverterBase
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo ci, object val)
        {
            if (!(val is string))
                return base.ConvertFrom(context, ci, val);

            var grouping = new Grouping();
            // The cast requires the base conversion of a string to return an ExpressionInfo.
            grouping.GroupExpressions.Add((ExpressionInfo)base.ConvertFrom(context, ci, val));
            return grouping;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo ci, object val, Type destType)
        {
            if (destType != typeof(string))
                return base.ConvertTo(context, ci, val, destType);

            if (!(val is Grouping))
                return val?.ToString() ?? string.Empty;

            var grouping = (Grouping)val;
            if (grouping.GroupExpressions.Count == 0)
                return string.Empty;

            // Only the first expression is shown; any further group expressions are left out of
            // the text.
            return base.ConvertTo(context, ci, grouping.GroupExpressions[0], destType);
        }
    }
}
