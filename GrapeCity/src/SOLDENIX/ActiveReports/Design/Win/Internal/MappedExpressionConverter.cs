using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Provides a type converter to convert ExpressionInfo objects to and from a string representation. 
    /// </summary>
    internal class MappedExpressionConverter : ExpressionInfoConverterBase
	{	
		/// <summary>
		/// Converts the specified value object to the specified type.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
		/// <param name="culture">An optional <see cref="CultureInfo"/>. If not supplied, the current culture is assumed.</param>
		/// <param name="value">The <see cref="ExpressionInfo"/> to convert.</param>
		/// <returns>An <see cref="Object"/> that represents the converted value.</returns>
		public override object ConvertTo (ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
            var exprInfo = value;
            if (context != null)
            {
                if (exprInfo is ExpressionInfo && destinationType == typeof(string))
                {
                    ExpressionMapAttribute attr = ((context.PropertyDescriptor.Attributes[typeof(ExpressionMapAttribute)]) as ExpressionMapAttribute);
                    if (attr != null)
                    {
                        // The reverse lookup depends on ExpressionInfo equality; the first
                        // matching key wins among duplicates.
                        string key = attr.Map.FirstOrDefault(by => object.Equals(by.Value, exprInfo)).Key;
                        if (!string.IsNullOrEmpty(key))
                        {
                            return key;
                        }
                    }
                }
            }
            return base.ConvertTo(context, culture, exprInfo, destinationType);
		}

		/// <summary>
		/// Converts the specified value object to the specified type.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
		/// <param name="culture">An optional <see cref="CultureInfo"/>. If not supplied, the current culture is assumed.</param>
		/// <param name="value">The <see cref="string"/> to convert.</param>
		/// <returns>An <see cref="Object"/> that represents the converted value.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
            var attr = ((context.PropertyDescriptor.Attributes[typeof(ExpressionMapAttribute)]) as ExpressionMapAttribute);
            ExpressionInfo expressionInfo;
            // Map names win over parsing; any other input goes to the base expression parser.
            if (!(value is string) || attr == null || !attr.Map.TryGetValue((string) value, out expressionInfo))
            {
                expressionInfo = base.ConvertFrom(context, culture, value) as ExpressionInfo;
            }

            // Only constant expressions are checked; a null result or a non-constant expression is
            // returned without validation.
            if (expressionInfo == null || !expressionInfo.IsConstant)
            {
                return expressionInfo;
            }
            var validateAttr = context.PropertyDescriptor.Attributes[typeof(ValueValidatorAttribute)] as ValueValidatorAttribute;
            if(validateAttr != null)
            {
                var evaluatorService = context.GetDesignService<IExpressionEvaluatorService>();
                // With no evaluator service, constants are accepted without validation.
                if (evaluatorService != null)
                {
                    object val = evaluatorService.Evaluate(expressionInfo);
                    if(!validateAttr.Validate(val))
                    {
                        throw new ArgumentException(CommonResources.InvalidExpressionFormat);
                    }
                }
            }

		    return expressionInfo;
		}

		/// <summary>
		/// Gets a value indicating whether this object supports a standard set of values that can be picked from a list.
		/// </summary>
		/// <param name="context">A type descriptor through which additional context can be provided.</param>
		/// <returns></returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			var attr = ((context.PropertyDescriptor.Attributes[typeof(ExpressionMapAttribute)]) as ExpressionMapAttribute);
			if (attr == null)
			{
			    return base.GetStandardValuesSupported(context);
			}
			// An attribute with an empty map turns the list off instead of falling back to the
			// base.
			return attr.Map.Count > 0;
		}

		/// <summary>
		/// Gets a collection of standard values for the data type this validator is designed for.
		/// </summary>
		/// <param name="context">A type descriptor through which additional context can be provided.</param>
		/// <returns>A standard set of valid values, or null if the data type does not support a standard set of values.</returns>
		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			var attr = ((context.PropertyDescriptor.Attributes[typeof(ExpressionMapAttribute)]) as ExpressionMapAttribute);
			if (attr == null)
			{
			    return base.GetStandardValues(context);                
			}
			// The list offers the mapped expressions, which ConvertTo shows under their map names.
			return new StandardValuesCollection(attr.Map.Values.ToArray());
		}
    }
}
