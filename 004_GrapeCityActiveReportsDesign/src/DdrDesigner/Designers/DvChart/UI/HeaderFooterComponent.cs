/*
 * Presents a chart's header or footer through IHeaderFooter. The isHeader flag selects the
 * localization key and which of the chart's Header or Footer titles is used. The title is
 * localized through the designer's PageReport when one is reachable. Height and alignment read
 * through to the wrapped HeaderFooter definition.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.RenderComponent;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal class HeaderFooterComponent : IHeaderFooter
    {
        private readonly Core.ReportItems.Chart.Definition.Chart _chart;
        private readonly bool _isHeader;
        private readonly GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.HeaderFooter _chartHeader;
        private readonly IExpressionEvaluatorService _evaluatorService;

        public HeaderFooterComponent(Core.ReportItems.Chart.Definition.Chart chart, bool isHeader, Core.ReportItems.Chart.Definition.HeaderFooter chartHeader, IExpressionEvaluatorService evaluatorService)
        {
            _chart = chart;
            _isHeader = isHeader;
            _chartHeader = chartHeader;
            _evaluatorService = evaluatorService;
            // TextStyle and Style are two separate DesignStyle wrappers over the same source
            // style.
            this.TextStyle = new DesignStyle(chartHeader.Style, evaluatorService);
            this.Style = new DesignStyle(chartHeader.Style, evaluatorService);
        }

        public string Title
        {
            get
            {
                // The key is "Header.Title" or "Footer.Title". The fallback title is taken from
                // the chart's own Header or Footer, chosen by the flag, not from the HeaderFooter
                // passed in.
                var locTitleExp = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetLocalizedValue(_chart.Site?.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) is System.ComponentModel.Design.IDesignerHost host
                    ? (host.RootComponent as PageReport)?.Report
                    : null, _chart.Name,
                    $"{(_isHeader ? "Header." : "Footer.")}Title",
                    _isHeader ? _chart.Header.Title : _chart.Footer.Title,
                    ExpressionInfo.FromString);
                // A constant title is evaluated to text, with null giving an empty string. A
                // non-constant expression is not evaluated; its shortened expression text is shown
                // instead.
                return locTitleExp.IsConstant ? (_evaluatorService.Evaluate(locTitleExp)?.ToString() ?? string.Empty) : Win.Internal.DesignerUtilities.ShortenDisplayText(locTitleExp?.ToString());
            }
        }

        public double? Height => this._chartHeader.Height;
        public HAlign HAlign => this._chartHeader.HAlign;
        public VAlign VAlign => this._chartHeader.VAlign;
        public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle TextStyle { get; }
        public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle Style { get; }
    }
}
