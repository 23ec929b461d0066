/*
 * Turns text into an integer expression and back, and requires constant values to be at least 1.
 * Non-string input goes to the base converter, and empty text becomes the empty-string expression.
 * Other text is parsed; when the context supplies an evaluator service, the expression is
 * validated, and a constant is evaluated, range-checked and re-parsed in invariant form. ConvertTo
 * shows integer expressions as plain text and other expressions with a leading '='.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters
{
    internal sealed class PositiveIntegerExpressionTypeConverter : ExpressionInfoConverterBase
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var strValue = value as string;
            if (strValue is null)
            {
                return base.ConvertFrom(context, culture, value);
            }

            if (string.IsNullOrEmpty(strValue))
            {
                return ExpressionInfo.EmptyString;
            }

            // Without an evaluator service, this parsed expression is returned unchecked at the
            // end of the method.
            var expressionInfo = ExpressionInfo.Parse(strValue, ExpressionResultType.Integer);

            if (ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) is IExpressionEvaluatorService expressionEvaluator)
            {
                if (!expressionEvaluator.IsValid(expressionInfo))
                {
                    throw new ArgumentException(CommonResources.InvalidExpressionFormat);
                }

                // Non-constant expressions can't be evaluated at design time, so they are accepted
                // once they pass validation.
                if (!expressionInfo.IsConstant)
                {
                    return expressionInfo;
                }

                if (expressionInfo.ResultType != ExpressionResultType.Integer)
                {
                    throw new ArgumentException(CommonResources.InvalidExpressionInteger);
                }

                int val = ReportDesignHelpers.Evaluate<int>(expressionEvaluator, expressionInfo);

                // Zero and negative constants are rejected; for example, text that evaluates to 0
                // fails while 3 passes.
                if (val < 1)
                {
                    throw new ArgumentException(CommonResources.Error_MustBePositiveInteger);
                }

                try
                {
                    // Re-parsing the evaluated number, formatted in invariant culture, stores the
                    // constant in normalized digit form rather than as it was typed.
                    return ExpressionInfo.Parse(Convert.ToString(val, CultureInfo.InvariantCulture), ExpressionResultType.Integer);
                }
                catch
                {
                    throw new ArgumentException(CommonResources.InvalidExpressionInteger);
                }
            }

            return expressionInfo;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value is ExpressionInfo expr)
                {
                    if (ReportDesignHelpers.IsEmptyExpression(expr))
                    {
                        return string.Empty;
                    }

                    // Integer expressions show as their plain text, while other result types get a
                    // leading '=' so they read as expressions.
                    return expr.ResultType == ExpressionResultType.Integer
                               ? expr.Expression
                               : '=' + expr.Expression;
                }

                return value?.ToString();
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
