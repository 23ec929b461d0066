/*
 * Converts text into an axis maximum expression and rejects a constant maximum that is smaller
 * than the axis minimum.
 */
using System.Globalization;
using System.ComponentModel;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using GrapeCity.ActiveReports.Core.Rendering;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	class MaxConverter : Tools.DoubleExpressionInfoConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			var baseValue = base.ConvertFrom(context, culture, value) as ExpressionInfo;
			// Empty input clears the maximum without any comparison.
			if (baseValue.IsEmptyString)
				return baseValue;

			// The context instance is taken to be an AxisDesigner that holds the axis minimum.
			var min = (context.Instance as AxisDesigner).Component.Min;
			bool hasMin = min != null && !min.IsEmptyString;

			var expressionEvaluator = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as IExpressionEvaluatorService;
			// The check runs only when a minimum is set, an evaluator service is found and the
			// maximum is constant; other expressions pass unchecked.
			if (hasMin && expressionEvaluator != null && baseValue != null && baseValue.IsConstant)
			{
				double bv = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.Evaluate<double>(expressionEvaluator, baseValue);
				double m = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.Evaluate<double>(expressionEvaluator, min);
				// With a minimum of 10, a maximum of "5" throws, while "10" is accepted because
				// equal values pass.
				if (bv < m)
				{
					throw new System.ArgumentOutOfRangeException();
				}
			}
			return baseValue;
		}
	}
}
