/*
 * Converts property-grid text to and from ExpressionInfo for integer properties. ConvertFrom
 * parses with an Integer hint and returns the expression unvalidated when there is no context or
 * evaluator service. Otherwise it passes non-constant expressions through after validation and
 * evaluates constants back into invariant-culture text. ConvertTo shows Integer expressions bare
 * and all others with a leading equals sign.
 */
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
	internal sealed class IntegerExpressionInfoConverter : ExpressionInfoConverterBase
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
			ExpressionInfo info;
			IExpressionEvaluatorService expressionService;

			if (value is string)
			{
				info = ExpressionInfo.FromString(value as string, ExpressionResultType.Integer);

				// Without a context no service can be looked up, so the parsed expression is
				// returned unchecked; ConvertFromString with only a string takes this path, since
				// it supplies no context.
				if (context == null)
					return info;

				expressionService = DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as IExpressionEvaluatorService;
				if (expressionService != null)
				{
					if (!expressionService.IsValid(info))
						throw new ArgumentException(CommonResources.InvalidExpressionFormat);

					if (!info.IsConstant)
						return info;

					// A constant whose inferred result type is not Integer is rejected before any
					// evaluation.
					if (info.ResultType != ExpressionResultType.Integer)
						throw new ArgumentException(CommonResources.InvalidExpressionInteger);

					// Evaluation runs before the try block, so the catch below covers only
					// rebuilding the expression from the result.
					var result = DesignerUtilities.Evaluate<int>(expressionService, info);
					// Evaluate expression
					try
					{
						// Writing with the invariant culture stores 1500 as 1500, with no group
						// separators in any locale.
						return ExpressionInfo.FromString(Convert.ToString(
							result,
							CultureInfo.InvariantCulture),
							ExpressionResultType.Integer);
					}
					catch
					{
						throw new ArgumentException(CommonResources.InvalidExpressionInteger);
					}
				}
				return info;
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				var info = value as ExpressionInfo;
				if (info != null)
				{
					if (DesignerUtilities.IsEmptyExpression(info))
						return string.Empty;
					string exression;
					// Only Integer-typed expressions are shown bare; anything else is displayed as
					// =expression.
					if (info.ResultType != ExpressionResultType.Integer)
						exression = "=" + info.Expression;
					else
						exression = info.Expression;
					return exression;
				}
				if (value == null)
					return string.Empty;
				return value.ToString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
