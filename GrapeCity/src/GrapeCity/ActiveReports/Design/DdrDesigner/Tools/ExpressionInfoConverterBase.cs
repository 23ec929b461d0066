using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// Provide abstract <see cref="TypeConverter"/> implementations.
    /// This class supports expressions.
    /// This class does not validate input string with designer options.
    /// All types for expression information operations should be derived from this type converter.
    /// </summary>
    public abstract class ExpressionInfoConverterBase : TypeConverter
    {
        protected static TypeConverter.StandardValuesCollection EmptyValuesCollection =
            new TypeConverter.StandardValuesCollection(new StringCollection());

        /// <inheritdoc />
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // it seems the only meaningful sourceType is a string
            if (sourceType == typeof (string)) 
                return true;
            return base.CanConvertFrom(context, sourceType);
        }

        /// <inheritdoc />
        public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value)
        {
            // we expect the value is a string which represents an ExpressionInfo object
            if (value is string svalue)
            {
                var result = ExpressionInfo.FromString(svalue);
                if (context == null)
                    return result;

                // if we have a context, the value can be a constant: check it against the appropriate service
                if (ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof (IExpressionEvaluatorService), context) is IExpressionEvaluatorService evaluator)
                {
                    // An invalid expression throws an ArgumentException, which the property grid
                    // shows as an invalid entry.
                    if (!evaluator.IsValid(result)) 
                        throw new ArgumentException(CommonResources.InvalidExpressionFormat);
                    // A constant is replaced by its evaluated value as an invariant-culture
                    // string, so a constant that looks like a number or a date is stored as plain
                    // text, whatever the current culture.
                    if (result.IsConstant)
                        return ExpressionInfo.Parse(Convert.ToString(evaluator.Evaluate(result),
                            CultureInfo.InvariantCulture)!, ExpressionResultType.String);
                }

                return result;
            }

            return base.ConvertFrom(context, culture, value);
        }

        /// <inheritdoc />
        public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value is ExpressionInfo eiValue)
                {
                    // A null or empty expression becomes an empty string, never "null".
                    return eiValue == null || eiValue.IsNullOrEmpty()
                        ? String.Empty
                        : eiValue.ToString();
                }

                return value == null ? string.Empty : value.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Determines whether the string representing an ExpressionInfo is an expression
        /// </summary>
        /// <param name="expression"> A string presentation of <see cref="ExpressionInfo"/>. </param>
        /// <returns> true, if the string presents an expression; false otherwise. </returns>
        protected static bool IsValueExpression(string expression)
        {
            // Leading whitespace is ignored, so "  =Fields!A" counts as an expression. An empty or
            // whitespace-only string does not count as one.
            expression = expression.Trim();
            return expression.Length > 0 && expression.StartsWith("=", StringComparison.InvariantCulture);
        }
    }
}
