/*
 * Design-time style for placeholder chart points that takes its default border color from the
 * underlying report style instead of from the base DesignStyle.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.RenderComponent;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rendering.SpreadsheetModel.Styles;
using GrapeCity.ActiveReports.Core.Drawing;
using Color = GrapeCity.ActiveReports.PageReportModel.Color;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal class StubDataPointDesignStyle : DesignStyle
    {
        public StubDataPointDesignStyle(PageReportModel.Style style, IExpressionEvaluatorService evaluator) : base(style, evaluator)
        {
        }
        /// <summary>
        /// Evaluates the style's BorderColor.Default expression with the shared evaluator and
        /// passes an empty string as the fallback argument to DesignerUtilities.Evaluate.
        /// </summary>
        public override string DefaultBorderColor { get => DesignerUtilities.Evaluate<string>(Evaluator, this.Style.BorderColor.Default, ""); }
    }
}
