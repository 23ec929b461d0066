/*
 * Converts text to a double expression for an axis minimum and rejects a constant minimum above
 * the axis's current maximum. An empty result is returned at once. The check runs only when the
 * maximum is set, an evaluator service is available and the new value is constant.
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
    class MinConverter : DoubleExpressionInfoConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var result = base.ConvertFrom(context, culture, value) as ExpressionInfo;
            if (result.IsEmptyString)
                return result;

            // The edited instance is expected to be an AxisDesigner, and its component's Max
            // supplies the upper bound.
            var max = (context.Instance as AxisDesigner).Component.Max;
            var maxIsNotEmpty = max != null && !max.IsEmptyString;
            var evaluator = DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as IExpressionEvaluatorService;
            if (maxIsNotEmpty && evaluator != null && result != null && result.IsConstant)
            {
                var intResult = DesignerUtilities.Evaluate<double>(evaluator, result);
                var intMax = DesignerUtilities.Evaluate<double>(evaluator, max);
                // For example, with Max 10, typing 20 throws ArgumentOutOfRangeException, while
                // typing 10 passes because the values are equal.
                if (intMax < intResult)
                    throw new ArgumentOutOfRangeException();
            }
            return result;
        }
    }
}
