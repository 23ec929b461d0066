/*
 * Converts grid text to an integer expression, which must be 1 or more when it is constant, and
 * formats such expressions back as text. Non-constant expressions are accepted after a validity
 * check. Constants are evaluated and re-parsed, so their stored form is the plain
 * invariant-culture number.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters
{
	internal sealed class PositiveIntegerExpressionTypeConverter : ExpressionInfoConverterBase
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string str)
			{
				// Empty text clears the property to ExpressionInfo.EmptyString instead of failing.
				if (string.IsNullOrEmpty(str))
					return ExpressionInfo.EmptyString;
				var newExpression = ExpressionInfo.Parse(str, ExpressionResultType.Integer);
				// Without an expression evaluator service the parsed expression is returned
				// unchecked.
				if (DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) is IExpressionEvaluatorService expressionService)
				{
					if (!expressionService.IsValid(newExpression))
						throw new ArgumentException(CommonResources.InvalidExpressionFormat);
					// A non-constant expression can't be evaluated here, so it is accepted as it
					// is once it is known to be valid.
					if (!newExpression.IsConstant)
						return newExpression;
					if (newExpression.ResultType != ExpressionResultType.Integer)
						throw new ArgumentException(CommonResources.InvalidExpressionInteger);
					var intValue = DesignerHelpers.Evaluate<int>(expressionService, newExpression);
					// Example: constant 0 or -3 fails here, while 5 passes and is stored as the
					// expression parsed from "5".
					if (intValue < 1)
						throw new ArgumentException(CommonResources.Error_MustBePositiveInteger);
					try
					{
						return ExpressionInfo.Parse(Convert.ToString(intValue, CultureInfo.InvariantCulture), ExpressionResultType.Integer);
					}
					catch
					{
						throw new ArgumentException(CommonResources.InvalidExpressionInteger);
					}
				}
				else
					return newExpression;
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				if (value is ExpressionInfo expression)
				{
					if (DesignerHelpers.IsEmptyExpression(expression))
					{
						return string.Empty;
					}
					// Non-integer expressions are shown with a leading "=", while integer-typed
					// ones show their text bare.
					if (expression.ResultType != ExpressionResultType.Integer)
					{
						return "=" + expression.Expression;
					}

					return expression.Expression;
				}
				if (value == null)
				{
					return null;
				}
				return value.ToString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
