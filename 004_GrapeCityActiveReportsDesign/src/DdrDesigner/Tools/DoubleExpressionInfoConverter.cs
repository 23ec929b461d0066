using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Double converter that accepts culture-specific decimal separators and stores constants in
	/// invariant form.
	/// </summary>
	internal class DoubleExpressionInfoConverter : ExpressionInfoConverterBase
	{
		/// <summary>
		/// Overridden. Converts the specified object to the converter's native type.
		/// </summary>
		/// <param name="context">A formatter context.</param>
		/// <param name="culture">The current culture.</param>
		/// <param name="value">The object to convert. </param>
		/// <returns>The converted object.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				// Shortened text is expanded before the separator swap and parsing.
				string str = DesignerUtilities.ExpandShortenedText(value as string);
				var decSep1 = culture.NumberFormat.NumberDecimalSeparator;
				var decSep2 = CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator;
				// Swapping the separator lets "1,5" typed in a comma culture evaluate as 1.5.
				double parsedNumber;
				if (decSep1 != decSep2 && double.TryParse(str, NumberStyles.Float, culture, out parsedNumber))
					str = str.Replace(decSep1, decSep2);
				var info = ExpressionInfo.FromString(str, ExpressionResultType.Double);

				// Empty text is returned as an empty expression without any validation.
				if (context == null || string.IsNullOrEmpty(str))
					return info;

				IExpressionEvaluatorService expressionService = DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as IExpressionEvaluatorService;
				if (expressionService != null)
				{
					if (!expressionService.IsValid(info))
						throw new ArgumentException(CommonResources.InvalidExpressionFormat);

					if (!info.IsConstant)
						return info;

					// Evaluate expression
					try
					{
						// The re-formatted constant is culture-independent, so it reads back the
						// same in any culture.
						return ExpressionInfo.FromString(DesignerUtilities.Evaluate<double>(expressionService, info).ToString(CultureInfo.InvariantCulture),
							ExpressionResultType.Double);
					}
					catch
					{
						throw new ArgumentException(CommonResources.InvalidExpressionDouble);
					}
				}
				return info;
			}
			return base.ConvertFrom(context, culture, value);
		}
		/// <summary>
		/// Overridden. Converts the specified object to the specified type.
		/// </summary>
		/// <param name="context">A formatter context.</param>
		/// <param name="culture">The current culture.</param>
		/// <param name="value">The object to convert.</param>
		/// <param name="destinationType">The type to convert the object to.</param>
		/// <returns>The converted object.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				var info = value as ExpressionInfo;

				if (info != null)
				{
					if (DesignerUtilities.IsEmptyExpression(info))
						return string.Empty;

					string expression;
					if (info.ResultType != ExpressionResultType.Double &&
						info.ResultType != ExpressionResultType.Text)
						expression = "=" + info.Expression;
					else
						expression = info.Expression;

					return expression;
				}
				if (value == null)
					return string.Empty;
				return value.ToString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
