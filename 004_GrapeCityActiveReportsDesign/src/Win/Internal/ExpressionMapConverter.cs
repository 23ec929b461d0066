/*
 * Converts ExpressionInfo property values through the name map of an ExpressionMapAttribute on the
 * property being edited, and falls back to the base expression converter when there is no
 * attribute or no matching entry. ConvertTo shows the map key for a matching value. ConvertFrom
 * looks up the key or parses through the base converter, then checks constant results against any
 * ExpressionValidatorAttribute, using the evaluator service. When the attribute is present, the
 * standard values are the map's values.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    //Converts enum-ExpressionInfo using supplied values map
    internal class ExpressionMapConverter : ExpressionInfoConverterBase
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (context != null)
            {
                if (value is ExpressionInfo && destinationType == typeof(string))
                {
                    if (context.PropertyDescriptor.Attributes[typeof(ExpressionMapAttribute)] is ExpressionMapAttribute attr)
                    {
                        // Reverse lookup: with duplicate values, the first entry in the map's
                        // enumeration order wins; when nothing matches, the default pair has a
                        // null key and the base converter formats the value.
                        var reversed = attr.Map.FirstOrDefault(x => Equals(x.Value, value));
                        if (!string.IsNullOrEmpty(reversed.Key))
                            return reversed.Key;
                    }
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            ExpressionInfo convertedResult;

            // If there is no attribute, the value is not a string, or the key is unknown, the
            // value is parsed by the base converter; a non-ExpressionInfo result becomes null.
            if (!(context.PropertyDescriptor.Attributes[typeof(ExpressionMapAttribute)] is ExpressionMapAttribute attr) ||
                !(value is string stringValue) ||
                !attr.Map.TryGetValue(stringValue, out convertedResult))
            {
                convertedResult = base.ConvertFrom(context, culture, value) as ExpressionInfo;
            }

            // Null and non-constant results are returned without validation.
            if (convertedResult == null || !convertedResult.IsConstant)
                return convertedResult;

            if (context.PropertyDescriptor.Attributes[typeof(ExpressionValidatorAttribute)] is ExpressionValidatorAttribute validationAttribute)
            {
                var evaluator = context.GetDesignService<IExpressionEvaluatorService>();
                // Validation is skipped when no evaluator service can be found; a constant that
                // fails validation throws ArgumentException.
                if (evaluator != null)
                {
                    var constant = evaluator.Evaluate(convertedResult);
                    if (!validationAttribute.Validate(constant)) throw new ArgumentException(CommonResources.InvalidExpressionFormat);
                }
            }
            return convertedResult;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            var attribute = context.PropertyDescriptor.Attributes[typeof(ExpressionMapAttribute)] as ExpressionMapAttribute;
            if (attribute == null)
                return base.GetStandardValuesSupported(context);

            // An empty map reports that no standard values are available.
            return attribute.Map.Count > 0;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var attribute = context.PropertyDescriptor.Attributes[typeof(ExpressionMapAttribute)] as ExpressionMapAttribute;
            if (attribute == null)
                return base.GetStandardValues(context);

            // The list holds ExpressionInfo values, which ConvertTo turns back into map keys.
            return new StandardValuesCollection(attribute.Map.Values.ToArray());
        }
    }
}
