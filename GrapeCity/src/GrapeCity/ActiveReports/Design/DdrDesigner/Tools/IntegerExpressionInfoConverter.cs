/*
 * Converts property-grid text into an Integer ExpressionInfo and back. ConvertFrom parses the text
 * as Integer. When the context supplies an IExpressionEvaluatorService, it rejects invalid
 * expressions and constants whose parsed type is not Integer, then re-parses each constant from
 * its evaluated int in invariant form. ConvertTo shows Integer expressions bare and puts "=" in
 * front of every other type.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal sealed class IntegerExpressionInfoConverter : ExpressionInfoConverterBase
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (!(value is string))
            {
                return base.ConvertFrom(context, culture, value);
            }
            var result = ExpressionInfo.Parse((string)value, ExpressionResultType.Integer);
            // With no context there is no evaluator, so the parse result is returned without
            // checks. Unlike the double converter, empty text is not special-cased here.
            if (context == null)
            {
                return result;
            }
            var evaluator = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as IExpressionEvaluatorService;
            if (evaluator != null)
            {
                if (!evaluator.IsValid(result))
                {
                    throw new ArgumentException(Resources.CommonResources.InvalidExpressionFormat);
                }
                if (result.IsConstant)
                {
                    // A constant must still have ResultType Integer after parsing; any other type
                    // is rejected before evaluation.
                    if (result.ResultType != ExpressionResultType.Integer)
                    {
                        throw new ArgumentException(Resources.CommonResources.InvalidExpressionInteger);
                    }
                    // This call sits outside the try below, so an exception thrown here reaches
                    // the caller unchanged instead of being turned into the integer message.
                    var ev = ReportDesignHelpers.Evaluate<int>(evaluator, result);
                    try
                    {
                        return ExpressionInfo.Parse(Convert.ToString(ev, CultureInfo.InvariantCulture), ExpressionResultType.Integer);
                    }
                    catch
                    {
                        throw new ArgumentException(Resources.CommonResources.InvalidExpressionInteger);
                    }
                }
            }
            return result;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                var info = value as ExpressionInfo;
                if (info != null)
                {
                    // Unlike the double converter, the default ResultType also gets the "="
                    // prefix; only Integer is shown bare.
                    return ReportDesignHelpers.IsEmptyExpression(info)
                        ? string.Empty
                        : (info.ResultType != ExpressionResultType.Integer ? "=" + info.Expression : info.Expression);
                }
                return value == null ? string.Empty : value.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
