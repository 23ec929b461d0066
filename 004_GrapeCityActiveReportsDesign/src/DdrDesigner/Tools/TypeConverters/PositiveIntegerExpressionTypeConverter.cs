/*
 * Turns text typed into a property grid into an integer ExpressionInfo that must be positive, and
 * back into text. Empty text gives the empty expression. When the context provides an expression
 * evaluator service, the text is validated, non-constant expressions are kept as they are, and
 * constants must be integers of at least 1 and are rebuilt from their evaluated value. Without the
 * service, the parsed expression is returned unchecked.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters
{
    internal sealed class PositiveIntegerExpressionTypeConverter : ExpressionInfoConverterBase
    {
        public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
        {
            var strValue = value as String;
            if (strValue != null)
            {
                if (String.IsNullOrEmpty(strValue))
                {
                    return ExpressionInfo.EmptyString;
                }

                var result = ExpressionInfo.FromString(strValue, ExpressionResultType.Integer);
                // The service comes from the context and may be null, which selects the unchecked
                // branch below.
                var service = ReportHelper.GetServiceFromTypeDescriptorContext(typeof(Core.Rendering.IExpressionEvaluatorService), context) as Core.Rendering.IExpressionEvaluatorService;
                if (service != null)
                {
                    if (!service.IsValid(result))
                    {
                        throw new ArgumentException(Resources.CommonResources.InvalidExpressionFormat);
                    }

                    // A non-constant expression has no value until it is evaluated, so it is
                    // returned without the range check.
                    if (!result.IsConstant)
                    {
                        return result;
                    }

                    if (result.ResultType != ExpressionResultType.Integer)
                    {
                        throw new ArgumentException(Resources.CommonResources.InvalidExpressionInteger);
                    }

                    var value2 = ReportHelper.Evaluate<Int32>(service, result);
                    // For example, "0" or "-3" evaluate below 1 and are rejected, while "5"
                    // passes.
                    if (value2 < 1)
                    {
                        throw new ArgumentException(Resources.CommonResources.Error_MustBePositiveInteger);
                    }

                    try
                    {
                        // The constant is rebuilt from the evaluated number in invariant culture,
                        // so the stored text is plain digits, and any failure here is reported as
                        // an invalid integer.
                        result = ExpressionInfo.FromString(Convert.ToString(value2, CultureInfo.InvariantCulture), ExpressionResultType.Integer);
                    }
                    catch
                    {
                        throw new ArgumentException(Resources.CommonResources.InvalidExpressionInteger);
                    }
                }
                else
                {
                    // if no expression service, just try to create ExpressionInfo from string
                    return result;
                }

                return result;
            }
            else
            {
                return base.ConvertFrom(context, culture, value);
            }
        }

        public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType)
        {
            if (destinationType == typeof(String))
            {
                var expInfo = value as ExpressionInfo;
                if (expInfo != null)
                {
                    // An empty expression shows as an empty cell, matching the empty-string case
                    // in ConvertFrom.
                    if (ReportHelper.IsEmptyExpression(expInfo))
                    {
                        return String.Empty;
                    }

                    String result;
                    // A result type other than Integer marks a real expression and gets the "="
                    // prefix, while integer constants show as bare digits that ConvertFrom parses
                    // back as Integer.
                    if (expInfo.ResultType != ExpressionResultType.Integer)
                    {
                        result = "=" + expInfo.Expression;
                    }
                    else
                    {
                        result = expInfo.Expression;
                    }
                    return result;
                }
                else if (value == null)
                {
                    // A null value stays null instead of becoming text.
                    return null;
                }
                else
                {
                    return value.ToString();
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
