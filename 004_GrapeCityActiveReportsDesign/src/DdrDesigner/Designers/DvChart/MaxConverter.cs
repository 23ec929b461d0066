/*
 * Converts text to a double expression for an axis maximum and rejects a constant maximum below
 * the axis's current minimum. An empty result is returned at once. The comparison runs only when
 * the minimum is set, an expression evaluator service is available and the new value is constant.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    class MaxConverter : DoubleExpressionInfoConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var result = base.ConvertFrom(context, culture, value) as ExpressionInfo;
            if (result.IsEmptyString)
                return result;
            // The instance being edited is expected to be an AxisDesigner, and its component's Min
            // supplies the lower bound.
            var min = (context.Instance as AxisDesigner).Component.Min;
            var minIsNotEmpty = min != null && !min.IsEmptyString;
            var evaluator = DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as IExpressionEvaluatorService;
            if (minIsNotEmpty && evaluator != null && result != null && result.IsConstant)
            {
                var intResult = DesignerUtilities.Evaluate<double>(evaluator, result);
                var intMin = DesignerUtilities.Evaluate<double>(evaluator, min);
                // For example, with Min 10, typing 5 throws ArgumentOutOfRangeException, while
                // typing 10 is accepted because the values are equal.
                if (intResult < intMin)
                    throw new ArgumentOutOfRangeException();
            }
            return result;
        }
    }
}
