/*
 * Adapts a chart LegendSeries definition and its plot's legend points to ILegendSeries.
 * Orientation, position, sizes and mode pass straight through, and the three styles are wrapped
 * once at construction. The title and icon color are evaluated on each read. Size legends also
 * expose their range options as a RangeCollection.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    using Position = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Position;
    using System.ComponentModel.Design;
    using GrapeCity.ActiveReports.Core.Rendering;
    using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
    using GrapeCity.ActiveReports.Design.Win.Internal;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
    using GrapeCity.Enterprise.Data.Expressions;

    class LegendSeriesComponent : ILegendSeries
    {
        private readonly Chart _chart;
        private readonly Plot _plot;
        readonly LegendSeries _legendOption;
        readonly IExpressionEvaluatorService _evaluator;
        readonly IPointCollection<IPlotLegendPoint> _pointCollection;

        /// <summary>
        /// The chart is optional; without it, Title returns null instead of a localized value.
        /// </summary>
        public LegendSeriesComponent(Plot plot, IPointCollection<IPlotLegendPoint> pointCollection, LegendSeries legendOption, IExpressionEvaluatorService evaluator, Chart chart = null)
        {
            _chart = chart;
            _plot = plot;
            _legendOption = legendOption;
            _evaluator = evaluator;
            Style = new DesignStyle(legendOption.Style, evaluator);
            TextStyle = new DesignStyle(legendOption.TextStyle, evaluator);
            TitleStyle = new DesignStyle(legendOption.TitleStyle, evaluator);
            _pointCollection = pointCollection;
            // For the Size legend type the definition must be a SizeLegendSeries, because it is
            // cast directly. For every other type RangeOptions stays null.
            if (legendOption.LegendType == LegendType.Size)
            {
                var ranges = ((SizeLegendSeries)legendOption).RangeOptions;
                RangeOptions = new RangeCollection(ranges);
            }
        }

        public bool Hidden => _legendOption.Hidden;
        public Orientation Orientation => _legendOption.Orientation;
        public Position Position => _legendOption.Position;
        public Extensibility.Rendering.Components.IStyle Style { get; }
        public Extensibility.Rendering.Components.IStyle TextStyle { get; }

        public string Title
        {
            get
            {
                if (_chart == null)
                {
                    return null;
                }
                var rootComponent = (_chart.Site?.GetService(typeof(IDesignerHost)) as IDesignerHost)?.RootComponent as PageReport;
                // The key joins the plot name, the legend type and "Title", so a plot named Plot1
                // with a Size legend uses "Plot1.Size.Title". The legend's own Title is the
                // fallback.
                var expression = DesignerHelpers
                    .GetLocalizedValue<ExpressionInfo>(rootComponent?.Report, _chart.Name, _plot.Name + "." + _legendOption.LegendType.ToString() + ".Title", _legendOption.Title, ExpressionInfo.FromString);
                // Unlike the no-chart case, a null evaluation result becomes an empty string here.
                return _evaluator.Evaluate(expression)?.ToString() ?? string.Empty;
            }
        }

        public Extensibility.Rendering.Components.IStyle TitleStyle { get; }

        public LegendType Type => _legendOption.LegendType;

        public string IconColor
        {
            get
            {
                // Only shape and size legends carry an icon color; any other legend type gives
                // null. A null evaluation result also yields null rather than an empty string.
                var shapeLegend = _legendOption as ShapeLegendSeries;
                if (shapeLegend != null)
                {
                    return _evaluator.Evaluate(shapeLegend.IconColor)?.ToString();
                }
                var sizeLegend = _legendOption as SizeLegendSeries;
                if (sizeLegend == null)
                {
                    return null;
                }
                return _evaluator.Evaluate(sizeLegend.IconColor)?.ToString();
            }
        }

        public double? MaxWidth => _legendOption.MaxWidth;

        public double? MaxHeight => _legendOption.MaxHeight;

        public IItemCollection<ILegendRangeOption> RangeOptions { get; }

        public IPointCollection<IPlotLegendPoint> PointCollection => _pointCollection;

        public LegendMode Mode => _legendOption.Mode;
    }
}
