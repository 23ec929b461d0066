/*
 * Adds a non-negative rule on top of DoubleExpressionInfoConverter. After the base conversion, a
 * constant expression that evaluates below zero raises ArgumentOutOfRangeException, named after
 * the edited property when the context has one.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal class PositiveDoubleExpressionInfoConverter : DoubleExpressionInfoConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // The cast assumes the base returns an ExpressionInfo or null; any other object throws
            // here.
            var result = (ExpressionInfo)base.ConvertFrom(context, culture, value);
            if (context == null)
                return result;
            var evaluator = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as IExpressionEvaluatorService;
            // Zero passes. Non-constant expressions and contexts without an evaluator are not
            // checked.
            if (evaluator != null && result != null && result.IsConstant && (ReportDesignHelpers.Evaluate<double>(evaluator, result) < 0))
            {
                if (context.PropertyDescriptor == null)
                    throw new ArgumentOutOfRangeException();
                throw new ArgumentOutOfRangeException(context.PropertyDescriptor.Name, Resources.CommonResources.RequireNonNegativeValue);
            }
            return result;
        }
    }
}
