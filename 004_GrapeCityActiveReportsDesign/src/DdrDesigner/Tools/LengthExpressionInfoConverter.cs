/*
 * Turns user-entered text into a length-valued ExpressionInfo. Non-constant expressions pass
 * through after validation. Constants must have a Text result; they are evaluated, normalised to
 * the invariant decimal separator, given a default unit when Length rejects them, and stored in
 * Length's invariant form. An empty constant falls back to the property's DefaultValueAttribute
 * unless the isNullable overload used by derived converters lets it through.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal class LengthExpressionInfoConverter : ExpressionInfoConverterBase
	{
		/// <summary>
		/// This unit is appended to a constant that Length rejects. It comes from the constructor
		/// and may be filled in later from the property's DefaultLengthUnitAttribute.
		/// </summary>
		protected string _defaultUnit;

		/// <summary>
		/// Gives a converter whose default unit is fixed up front instead of being read from the
		/// property's attribute.
		/// </summary>
		public static LengthExpressionInfoConverter CreateForEnum(string defaultUnit)
		{
			return new LengthExpressionInfoConverter(defaultUnit);
		}

		/// <summary>
		/// Initializes a new instance of the LengthConverter class.
		/// </summary>
		public LengthExpressionInfoConverter()
			: this(string.Empty)
		{
		}

		private LengthExpressionInfoConverter(string defaultUnit)
		{
			_defaultUnit = defaultUnit;
		}

		/// <summary>
		/// Overridden. Converts the specified object to the converter's native type.
		/// </summary>
		/// <param name="context">A formatter context.</param>
		/// <param name="culture">The current culture.</param>
		/// <param name="value">The object to convert. </param>
		/// <returns>The converted object.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			return ConvertFrom(context, culture, value, false);
		}

		/// <summary>
		/// isNullable lets an empty expression through unchanged, before any service lookup; the
		/// public override passes false.
		/// </summary>
		internal object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value, bool isNullable)
		{
			if (value is string)
			{
				ExpressionInfo info = ExpressionInfo.FromString(value as string);

				if (context == null)
					return info;

				if (DesignerUtilities.IsEmptyExpression(info) & isNullable)
					return info;

				IExpressionEvaluatorService expressionService = DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as IExpressionEvaluatorService;
				if (expressionService != null)
				{
					if (!expressionService.IsValid(info))
						throw new ArgumentException(CommonResources.InvalidExpressionFormat);

					if (!info.IsConstant)
						return info;

					if (info.ResultType != ExpressionResultType.Text)
						throw new ArgumentException(CommonResources.InvalidExpressionLength);

					// Can be empty expression
					if (DesignerUtilities.IsEmptyExpression(info))
					{
						// Without the nullable allowance, an empty constant is accepted only when
						// the property declares a DefaultValueAttribute holding an ExpressionInfo,
						// which is returned in place of the input.
						if ((context.PropertyDescriptor == null) || context.PropertyDescriptor.Attributes[typeof(DefaultValueAttribute)] == null)
							throw new ArgumentException(CommonResources.InvalidExpressionLength);

						object result = ((DefaultValueAttribute)context.PropertyDescriptor.Attributes[typeof(DefaultValueAttribute)]).Value;
						if (result is ExpressionInfo)
							return (ExpressionInfo)result;
						throw new ArgumentException(CommonResources.InvalidExpressionLength);
					}

					// Example: in a culture using a comma, an expression evaluating to 2,5 becomes
					// 2.5 here. If Length rejects that and the default unit is in, the stored text
					// becomes 2.5in.
					string text = Convert.ToString(expressionService.Evaluate(info)).ToLower(culture);
					string decSep1 = culture.NumberFormat.NumberDecimalSeparator;
					string decSep2 = CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator;
					// Result of Expression evaluation is always in CurrentCulture, but the Length must have Invariant culture format.
					if (decSep1 != decSep2)
						text = text.Replace(decSep1, decSep2);
					Length length = new Length(text);
					// A unit read from the attribute is kept in the field, so later conversions on
					// the same converter instance reuse it without consulting the attribute again.
					if (!length.IsValid && (_defaultUnit == null || _defaultUnit.Length == 0))
					{
						DefaultLengthUnitAttribute unitProvider = null;
						if (context.PropertyDescriptor != null)
							unitProvider = context.PropertyDescriptor.Attributes[typeof(DefaultLengthUnitAttribute)] as DefaultLengthUnitAttribute;

						if (unitProvider != null && unitProvider.DefaultUnit != null && unitProvider.DefaultUnit.Length > 0)
							_defaultUnit = unitProvider.DefaultUnit;
					}

					if (!length.IsValid && _defaultUnit != null && _defaultUnit.Length > 0)
					{
						text += _defaultUnit;
						length = new Length(text);
						// If the text is still not a valid length after the unit is appended, the
						// input is rejected.
						if (!length.IsValid)
							throw new ArgumentException(CommonResources.InvalidExpressionLength);
					}
					else if (!length.IsValid)
					{
						throw new ArgumentException(CommonResources.InvalidExpressionLength);
					}

					info = ExpressionInfo.FromString(
						length.ToString(CultureInfo.InvariantCulture),
						ExpressionResultType.Text);
				}
				return info;
			}
			return base.ConvertFrom(context, culture, value);
		}
	}
}
