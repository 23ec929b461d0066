/*
 * Type converters that turn text typed in a property grid into ExpressionInfo values and back. The
 * abstract base parses any string; when the descriptor context supplies an
 * IExpressionEvaluatorService, it rejects invalid expressions and replaces a constant with its
 * evaluated text as a String-typed expression. Without a context, or without that service, the
 * parsed value is returned as is. The derived converters follow the same path with different
 * rules: the variant converter expands shortened text first and keeps the parsed result type, the
 * string converter accepts only String or Variant results, and the any-string converter never
 * throws on invalid input. The variant and string converters reuse the base ConvertTo, while the
 * any-string converter writes non-constant expressions back with a leading '='.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class ExpressionInfoConverterBase : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Only string sources are handled here; every other source type is left to
            // TypeConverter.
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string sValue)
            {
                // Parsing comes before the context check, so a caller with no context, such as
                // TypeConverter.ConvertFromString(string), still gets a parsed but unvalidated
                // value.
                ExpressionInfo evalue = ExpressionInfo.FromString(sValue);
                if (context == null)
                {
                    return evalue;
                }

                // If the service can't be found, the parsed value is returned without validation
                // or folding.
                if (DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) is IExpressionEvaluatorService evaluator)
                {
                    if (!evaluator.IsValid(evalue))
                    {
                        throw new ArgumentException(Resources.CommonResources.InvalidExpressionFormat);
                    }
                    // A constant is folded: it is evaluated and its result formatted with the
                    // invariant culture, so a constant whose value is the number 3 becomes a
                    // String expression built from the text "3", whatever the UI culture is.
                    if (evalue.IsConstant)
                    {
                        return ExpressionInfo.FromString(Convert.ToString(evaluator.Evaluate(evalue), CultureInfo.InvariantCulture), ExpressionResultType.String);
                    }
                }
                return evalue;
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value is ExpressionInfo expr)
                {
                    // Null or empty expressions are shown as an empty string rather than as their
                    // ToString text.
                    if (expr == null || expr.IsNullOrEmpty())
                    {
                        return string.Empty;
                    }
                    return expr.ToString();
                }
                // Values that aren't ExpressionInfo fall back to their own ToString, and null
                // becomes empty text.
                if (value == null)
                {
                    return string.Empty;
                }
                return value.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

#pragma warning disable CS8625
        /// <summary>
        /// Empty standard-values collection shared by all derived converters, because it is static.
        /// </summary>
        protected static TypeConverter.StandardValuesCollection EmptyValuesCollection = new TypeConverter.StandardValuesCollection(new System.Collections.Specialized.StringCollection());
#pragma warning restore CS8625

        /// <summary>
        /// Tells a value expression from literal text by a leading '=' after trimming: " =1" gives
        /// true, while "Hello" and whitespace-only text give false. The argument must not be null,
        /// since Trim is called on it first.
        /// </summary>
        protected static bool IsValueExpression(string expression)
        {
            expression = expression.Trim();
            return expression.Length > 0 && expression.StartsWith("=", StringComparison.InvariantCulture);
        }
    }

    internal class VariantExpressionInfoConverter : ExpressionInfoConverterBase
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string strValue)
            {
                // Shortened text is expanded before parsing, and strValue is refreshed from the
                // expanded value so that the checks below see the same text that was parsed.
                value = DesignerUtilities.ExpandShortenedText(strValue);
                strValue = value as string;
                // The Variant result type passed here is what the constant branch below carries
                // forward through originalValue.ResultType.
                ExpressionInfo originalValue = ExpressionInfo.FromString(strValue, ExpressionResultType.Variant);
                if (context == null)
                {
                    return originalValue;
                }

                if (DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) is IExpressionEvaluatorService evaluator)
                {
                    if (!evaluator.IsValid(originalValue))
                    {
                        throw new ArgumentException(Resources.CommonResources.InvalidExpressionFormat);
                    }
                    if (originalValue.IsConstant)
                    {
                        // A constant String typed without a leading '=' is kept verbatim instead
                        // of being round-tripped through evaluation. Constants typed with '=' and
                        // non-string constants are evaluated and stored again with their own
                        // result type.
                        if (originalValue.ResultType == ExpressionResultType.String && !IsValueExpression(strValue))
                        {
                            return ExpressionInfo.FromString(strValue, ExpressionResultType.String);
                        }
                        return ExpressionInfo.FromString(Convert.ToString(evaluator.Evaluate(originalValue), CultureInfo.InvariantCulture), originalValue.ResultType);
                    }
                }
                return originalValue;

            }

            return base.ConvertFrom(context, culture, value);
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class StringExpressionInfoConverter : ExpressionInfoConverterBase
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string strValue)
            {
                ExpressionInfo originalValue = ExpressionInfo.FromString(strValue);
                // Text that doesn't parse as an expression is returned at once, so plain literals
                // skip validation entirely.
                if (originalValue == null || !originalValue.IsExpression)
                {
                    return originalValue;
                }
                if (context == null)
                {
                    return originalValue;
                }

                if (DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) is IExpressionEvaluatorService evaluator)
                {
                    if (!evaluator.IsValid(originalValue))
                    {
                        throw new ArgumentException(Resources.CommonResources.InvalidExpressionFormat);
                    }
                    // Any result type other than String or Variant is rejected, even when the
                    // expression itself is valid.
                    if ((originalValue.ResultType != ExpressionResultType.String)
                        && (originalValue.ResultType != ExpressionResultType.Variant))
                    {
                        throw new ArgumentException(Resources.CommonResources.InvalidExpressionString);
                    }
                    // Unlike the variant converter, this converter stores an evaluated constant
                    // with the String result type in every case.
                    if (originalValue.IsConstant)
                    {
                        if (originalValue.ResultType == ExpressionResultType.String && !IsValueExpression(strValue))
                        {
                            return ExpressionInfo.FromString(strValue, ExpressionResultType.String);
                        }
                        return ExpressionInfo.FromString(Convert.ToString(evaluator.Evaluate(originalValue), CultureInfo.InvariantCulture), ExpressionResultType.String);
                    }
                }
                return originalValue;

            }

            return base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>
    /// Used for Document properties that can have names.
    /// </summary>
    internal class AnyStringExpressionInfoConverter : ExpressionInfoConverterBase
    {
        /// <summary>
        /// Same pipeline as the string converter, but lenient: a missing service or an invalid
        /// expression returns the parsed value instead of throwing, so names that aren't valid
        /// expressions can still be entered.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (!(value is string stringValue))
            {
                return base.ConvertFrom(context, culture, value);
            }
            var originalValue = ExpressionInfo.FromString(stringValue);
            if (context == null)
            {
                return originalValue;
            }

            if (DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) is not IExpressionEvaluatorService evaluator)
            {
                return originalValue;
            }

            if (!evaluator.IsValid(originalValue))
            {
                return originalValue;
            }

            if (originalValue.IsConstant)
            {
                return originalValue.ResultType == ExpressionResultType.String && !IsValueExpression(stringValue)
                    ? ExpressionInfo.FromString(stringValue, ExpressionResultType.String)
                    : ExpressionInfo.FromString(Convert.ToString(evaluator.Evaluate(originalValue), CultureInfo.InvariantCulture), ExpressionResultType.String);
            }
            return originalValue;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Values that aren't ExpressionInfo are turned into text before the destination type
            // is checked, so for them any destination type yields a string.
            if (!(value is ExpressionInfo originalValue))
            {
                return (value?.ToString()) ?? string.Empty;
            }

            if (destinationType != typeof(string))
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }

            if (DesignerUtilities.IsEmptyExpression(originalValue))
            {
                return string.Empty;
            }

            // Without an evaluator, or for an invalid expression, the text is written with a
            // leading '=' so that it reads back as an expression.
            if (DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) is not IExpressionEvaluatorService
                evaluator || !evaluator.IsValid(originalValue))
            {
                return $"={originalValue.Expression}";
            }

            // Only a valid constant whose evaluation isn't null is shown bare. Everything else
            // gets the '=' prefix, which mirrors how ConvertFrom treats text with and without '='.
            return evaluator.Evaluate(originalValue) == null || !originalValue.IsConstant
                ? $"={originalValue.Expression}"
                : originalValue.Expression;
        }
    }
}
