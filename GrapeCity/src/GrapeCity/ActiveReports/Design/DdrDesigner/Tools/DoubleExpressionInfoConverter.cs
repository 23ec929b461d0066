/*
 * Converts property-grid text into a Float ExpressionInfo and back. ConvertFrom expands shortened
 * text, swaps the culture's decimal separator for the invariant one and parses the result. When
 * the context yields an IExpressionEvaluatorService, it rejects invalid expressions and re-parses
 * constants from their evaluated double, written in invariant form. ConvertTo shows Float and
 * default-typed expressions bare and puts "=" in front of other types.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal class DoubleExpressionInfoConverter : ExpressionInfoConverterBase
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (!(value is string))
            {
                return base.ConvertFrom(context, culture, value);
            }
            var text = ReportDesignHelpers.ExpandShortenedText(value as string);
            // culture is used without a null check, so callers must pass a culture whenever the
            // value is a string.
            var localDecimalSeparator = culture.NumberFormat.NumberDecimalSeparator;
            var exactDecimalSeparator = CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator;
            if (localDecimalSeparator != exactDecimalSeparator)
            {
                // For example, under a culture whose separator is ",", the text "1,5" becomes
                // "1.5" before parsing. Every occurrence in the text is replaced.
                text = text.Replace(localDecimalSeparator, exactDecimalSeparator);
            }
            var result = ExpressionInfo.Parse(text, ExpressionResultType.Float);
            // With no context there is no evaluator to consult, and empty text needs no
            // validation, so the parsed result is returned without checks.
            if (context == null || String.IsNullOrEmpty(text))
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
                // Constants are normalized: the value is evaluated to a double and re-parsed from
                // its invariant string, so "2.50" comes back as "2.5".
                if (result.IsConstant)
                {
                    try
                    {
                        return
                            ExpressionInfo.Parse(
                                Convert.ToString(ReportDesignHelpers.Evaluate<double>(evaluator, result),
                                                 CultureInfo.InvariantCulture), ExpressionResultType.Float);
                    }
                    catch
                    {
                        // Any failure while evaluating or re-parsing the constant is reported with
                        // the single "invalid double" message, and the original exception is
                        // dropped.
                        throw new ArgumentException(Resources.CommonResources.InvalidExpressionDouble);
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
                    // Empty expressions display as empty text. Float and default ResultType show
                    // the bare expression, and any other type gets a leading "=".
                    return ReportDesignHelpers.IsEmptyExpression(info)
                        ? string.Empty
                        : ((info.ResultType != ExpressionResultType.Float && (info.ResultType != default(ExpressionResultType))) ? "=" + info.Expression : info.Expression);
                }
                return value == null ? string.Empty : value.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
