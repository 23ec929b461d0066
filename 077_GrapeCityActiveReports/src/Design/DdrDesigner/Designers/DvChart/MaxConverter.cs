/*
 * These converters parse an axis maximum or minimum as a double expression and check it against
 * the opposite bound. An empty input is returned at once, so a bound can always be cleared. The
 * check runs only when the other bound is set, an expression evaluator service is available, and
 * the new value is a constant. A value that would put the maximum below the minimum throws
 * ArgumentOutOfRangeException.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	class MaxConverter : DoubleExpressionInfoConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			var baseVal = base.ConvertFrom(context, culture, value) as ExpressionInfo;
			if(baseVal.IsEmptyString)
				return baseVal;

			// The context instance is assumed to be an AxisDesigner, and the check reads its
			// current Min.
			var min = (context.Instance as AxisDesigner).Component.Min;
			bool minIsSpecified = min != null && !min.IsEmptyString;
			var evaluator = DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as IExpressionEvaluatorService;

			// Non-constant expressions are not compared. For example, with Min 10, typing 5 as Max
			// throws, while typing 10 is accepted because equal bounds pass.
			if(minIsSpecified && evaluator != null && baseVal != null && baseVal.IsConstant)
			{
				var val = DesignerHelpers.Evaluate<double>(evaluator, baseVal);
				var minVal = DesignerHelpers.Evaluate<double>(evaluator, min);
				if(val < minVal)
					throw new ArgumentOutOfRangeException();
			}
			return baseVal;
		}
	}

	class MinConverter : DoubleExpressionInfoConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			var baseVal = base.ConvertFrom(context, culture, value) as ExpressionInfo;
			if(baseVal.IsEmptyString)
				return baseVal;

			// This mirrors MaxConverter. For example, with Max 100, typing 150 as Min throws.
			var max = (context.Instance as AxisDesigner).Component.Max;
			bool maxIsSpecified = max != null && !max.IsEmptyString;
			var evaluator = DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as IExpressionEvaluatorService;

			if(maxIsSpecified && evaluator != null && baseVal != null && baseVal.IsConstant)
			{
				var val = DesignerHelpers.Evaluate<double>(evaluator, baseVal);
				var maxVal = DesignerHelpers.Evaluate<double>(evaluator, max);
				if(maxVal < val)
					throw new ArgumentOutOfRangeException();
			}
			return baseVal;
		}
	}
}
