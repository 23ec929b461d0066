/*
 * Converts ExpressionInfo property values using friendly names from an optional
 * ExpressionMapAttribute. Names are shown in place of mapped expressions, accepted when typed, and
 * offered as the drop-down list, while unmapped input goes through ExpressionInfoConverterBase.
 * Parsed constants can also be checked by a ValueValidatorAttribute.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using System.Linq;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Specialized converter which uses constant strings from ExpressionMapAttribute as enum values
	/// </summary>
	internal class MappedExpressionConverter : DdrDesigner.Tools.ExpressionInfoConverterBase
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (context != null)
			{
				if (value is ExpressionInfo && destinationType == typeof(string))
				{
					var propertyValueListAttribute = context.PropertyDescriptor.Attributes[typeof(ExpressionMapAttribute)] as ExpressionMapAttribute;
					if (propertyValueListAttribute != null)
					{
						// Reverse lookup by ExpressionInfo equality; the first matching entry's
						// key is shown, and an empty key falls back to the base text.
						var key = propertyValueListAttribute.Map.FirstOrDefault(e => Equals(e.Value, value)).Key;
						if (!string.IsNullOrEmpty(key))
						{
							return key;
						}
					}
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			var propertyValueListAttribute = context.PropertyDescriptor.Attributes[typeof(ExpressionMapAttribute)] as ExpressionMapAttribute;
			ExpressionInfo newValue;
			// A typed string that is a map key yields the mapped expression directly; any other
			// input is parsed by the base converter.
			if (!(value is string) || propertyValueListAttribute == null || !propertyValueListAttribute.Map.TryGetValue((string)value, out newValue))
			{
				newValue = base.ConvertFrom(context, culture, value) as ExpressionInfo;
			}

			// Only constants are validated; null and non-constant expressions are returned
			// unchecked.
			if (newValue == null || !newValue.IsConstant)
			{
				return newValue;
			}

			var validationAttribute = context.PropertyDescriptor.Attributes[typeof(ValueValidatorAttribute)] as ValueValidatorAttribute;
			if (validationAttribute != null)
			{
				// GetDesignService looks in the context and then in its IDesignerHost; with no
				// evaluator service, the constant is accepted without a check.
				var exprEval = context.GetDesignService<IExpressionEvaluatorService>();
				if (exprEval != null)
				{
					var result = exprEval.Evaluate(newValue);
					if (!validationAttribute.Validate(result))
					{
						// Example: under ValueValidatorAttribute.Int(0, 10), a constant that
						// evaluates to 12 fails and the edit is rejected here.
						throw new ArgumentException(CommonResources.InvalidExpressionFormat);
					}
				}
			}

			return newValue;
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			var propertyValueListAttribute = context.PropertyDescriptor.Attributes[typeof(ExpressionMapAttribute)] as ExpressionMapAttribute;
			if (propertyValueListAttribute == null)
			{
				return base.GetStandardValuesSupported(context);
			}
			// With a map present, a drop-down is offered only if the map has entries, and its
			// items are the map's ExpressionInfo values in dictionary order.
			return propertyValueListAttribute.Map.Count > 0;
		}

		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			var propertyValueListAttribute = context.PropertyDescriptor.Attributes[typeof(ExpressionMapAttribute)] as ExpressionMapAttribute;
			if (propertyValueListAttribute == null)
			{
				return base.GetStandardValues(context);
			}
			return new StandardValuesCollection((propertyValueListAttribute.Map).Values.ToArray());
		}
	}
}
