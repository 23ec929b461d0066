/*
 * Adapts one plot's legend definition to ILegendSeries. Three styles are wrapped at construction,
 * and a range collection is built only for size legends. Visibility, orientation, position and
 * limits read through to the legend definition. Title and icon colour are evaluated on each read.
 * The title is localized through the designer's PageReport when a chart is supplied.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.RenderComponent;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal class LegendSeriesComponent : ILegendSeries
    {
        private readonly Core.ReportItems.Chart.Definition.Chart _chart;
        private readonly Plot _plot;
        private readonly LegendSeries _legendOption;
        private readonly IExpressionEvaluatorService _evaluator;
        private readonly IPointCollection<IPlotLegendPoint> _pointCollection;

        public LegendSeriesComponent(Plot plot, IPointCollection<IPlotLegendPoint> pointCollection, LegendSeries legendOption, IExpressionEvaluatorService evaluator, Core.ReportItems.Chart.Definition.Chart chart = null)
        {
            _chart = chart;
            _plot = plot;
            _legendOption = legendOption;
            _evaluator = evaluator;
            // DesignStyle wrappers for the three legend styles are created once here.
            this.Style = new DesignStyle(legendOption.Style, evaluator);
            this.TextStyle = new DesignStyle(legendOption.TextStyle, evaluator);
            this.TitleStyle = new DesignStyle(legendOption.TitleStyle, evaluator);
            _pointCollection = pointCollection;
            // Type reads _legendOption, so this check has to follow the assignment above. A size
            // legend is cast to SizeLegendSeries to wrap its range options. For every other type
            // RangeOptions stays null.
            if (this.Type == LegendType.Size)
            {
                RangeOptions = new RangeCollection(((SizeLegendSeries)legendOption).RangeOptions);
            }
        }

        public bool Hidden => _legendOption.Hidden;
        public Orientation Orientation => _legendOption.Orientation;
        public Position Position => _legendOption.Position;
        public IStyle Style { get; }
        public IStyle TextStyle { get; }

        public string Title
        {
            get
            {
                // The chart parameter is optional, and without it no title can be localized, so
                // null is returned rather than an empty string.
                if (_chart == null)
                    return null;
                var title = _chart.Site?.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) is System.ComponentModel.Design.IDesignerHost host
                            ? (host.RootComponent as PageReport)?.Report
                            : null;
                // The key joins the plot name and legend type. For example, plot "Plot1" with a
                // Size legend looks up "Plot1.Size.Title". The local variable holds the report,
                // which may be null, not a title.
                var locTitleExp = title.GetLocalizedValue(_chart.Name, $"{_plot.Name}.{_legendOption.LegendType.ToString()}.Title", _legendOption.Title, ExpressionInfo.FromString);
                return _evaluator.Evaluate(locTitleExp)?.ToString() ?? string.Empty;
            }
        }

        public IStyle TitleStyle { get; }
        public GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.LegendType Type => _legendOption.LegendType;

        public string IconColor
        {
            get
            {
                // Only shape and size legend series carry an icon colour expression. Any other
                // series returns null, as does an expression that evaluates to null.
                if (_legendOption is ShapeLegendSeries s)
                {
                    return _evaluator.Evaluate(s.IconColor)?.ToString();
                }
                else if (_legendOption is SizeLegendSeries r)
                {
                    return _evaluator.Evaluate(r.IconColor)?.ToString();
                }

                return null;
            }
        }

        public double? MaxWidth => _legendOption.MaxWidth;
        public double? MaxHeight => _legendOption.MaxHeight;
        public IItemCollection<ILegendRangeOption> RangeOptions { get; }
        public IPointCollection<IPlotLegendPoint> PointCollection => _pointCollection;
        public LegendMode Mode => _legendOption.Mode;
    }
}
