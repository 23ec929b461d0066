/*
 * Adapts a chart header or footer definition to IHeaderFooterOption, choosing which one by the
 * isHeader flag. Height and alignment come from the given definition, and the title is localized
 * and evaluated on every read.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    using IHeaderFooter = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.IHeaderFooterOption;
    using System.ComponentModel.Design;
    using GrapeCity.ActiveReports.Core.Rendering;
    using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
    using GrapeCity.ActiveReports.Design.Win.Internal;
    using GrapeCity.Enterprise.Data.Expressions;

    class HeaderFooterComponent : IHeaderFooter
    {
        readonly Chart _chart;
        readonly bool _isHeader;
        readonly HeaderFooter _chartHeader;
        readonly IExpressionEvaluatorService _evaluatorService;

        public HeaderFooterComponent(Chart chart, bool isHeader, HeaderFooter chartHeader, IExpressionEvaluatorService s)
        {
            _chart = chart;
            _isHeader = isHeader;
            _chartHeader = chartHeader;
            _evaluatorService = s;
            // TextStyle and Style are two separate DesignStyle wrappers over the same definition
            // style, so both report the same values.
            TextStyle = new DesignStyle(chartHeader.Style, s);
            Style = new DesignStyle(chartHeader.Style, s);
        }

        public string Title
        {
            get
            {
                var rootComponent = (_chart.Site?.GetService(typeof(IDesignerHost)) as IDesignerHost)?.RootComponent as PageReport;
                // The title expression is read from the chart's Header or Footer according to
                // _isHeader, not from _chartHeader. The localization key is "Header.Title" or
                // "Footer.Title", and without a sited PageReport host the report passed is null.
                var expression = DesignerHelpers
                    .GetLocalizedValue<ExpressionInfo>(rootComponent?.Report, _chart.Name, (_isHeader ? "Header." : "Footer.") + "Title", _isHeader ? _chart.Header.Title : _chart.Footer.Title, ExpressionInfo.FromString);
                // A null evaluation result becomes an empty string.
                return _evaluatorService.Evaluate(expression)?.ToString() ?? string.Empty;
            }
        }

        public double? Height => _chartHeader.Height;

        public HAlign HAlign => _chartHeader.HAlign;

        public VAlign VAlign => _chartHeader.VAlign;

        public Extensibility.Rendering.Components.IStyle TextStyle { get; }

        public Extensibility.Rendering.Components.IStyle Style { get; }
    }
}
