/*
 * A design style for chart data points that overrides only DefaultBorderColor, evaluating the
 * style's BorderColor default expression with the base evaluator.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal class StubDataPointDesignStyle : DesignStyle
    {
        public StubDataPointDesignStyle(Style style, IExpressionEvaluatorService evaluator) : base(style, evaluator) { }

        public override string DefaultBorderColor { get => Win.Internal.DesignerUtilities.Evaluate(Evaluator, Style.BorderColor.Default, ""); }
    }
}
