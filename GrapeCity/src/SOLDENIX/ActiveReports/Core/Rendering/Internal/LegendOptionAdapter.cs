/*
 * Wraps the legend models of a plot area for the renderer; PlotArea creates one adapter per model
 * legend. Plain values are forwarded on each read. The title and icon color are expression
 * results, evaluated once and stored as strings. Styles come from the style factory on first read.
 * Range options are copied into LegendRangeItem objects that hold a boundary and a title as given.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using Orientation = GrapeCity.DataVisualization.Chart.Orientation;
    using LegendType = GrapeCity.DataVisualization.Options.LegendType;
    using Position = GrapeCity.ActiveReports.PageReportModel.Position;
    internal class LegendOptionAdapter : ILegendOption
    {
        private readonly GrapeCity.ActiveReports.PageReportModel.DV.LegendOption legendOption;
        private readonly IExpressionEvaluatorService expressionEvaluator;
        private readonly IStyleEvaluatorFactory styleEvaluatorFactory;
        private IStyle style;
        private IStyle textStyle;
        private IStyle titleStyle;
        private string title;
        private IItemCollection<ILegendRangeOption> rangeOptions;
        /// <summary>
        /// Cached evaluated icon color, kept as a string. As with the title, a null result is not
        /// stored, so the expression is evaluated again on the next read.
        /// </summary>
        private string iconColor;

        public LegendOptionAdapter(GrapeCity.ActiveReports.PageReportModel.DV.LegendOption legendOption, IExpressionEvaluatorService expressionEvaluator,
            IStyleEvaluatorFactory styleEvaluatorFactory)
        {
            this.legendOption = legendOption ?? throw new ArgumentNullException(nameof(legendOption));
            this.expressionEvaluator = expressionEvaluator ?? throw new ArgumentNullException(nameof(expressionEvaluator));
            this.styleEvaluatorFactory = styleEvaluatorFactory;
        }
        public bool Hidden => legendOption.Hidden;

        public Orientation Orientation => legendOption.Orientation;

        public Position Position => legendOption.Position;

        public IStyle Style => style ?? (style = styleEvaluatorFactory.CreateStyleEvaluator(legendOption.Style, expressionEvaluator));

        public IStyle TextStyle => textStyle ?? (textStyle = styleEvaluatorFactory.CreateStyleEvaluator(legendOption.TextStyle, expressionEvaluator));

        public string Title => title ??= expressionEvaluator.Evaluate(legendOption.Title)?.ToString();

        public IStyle TitleStyle => titleStyle ?? (titleStyle = styleEvaluatorFactory.CreateStyleEvaluator(legendOption.TitleStyle, expressionEvaluator));

        public LegendType Type => legendOption.Type;

        public string IconColor => iconColor ??= expressionEvaluator.Evaluate(legendOption.IconColor)?.ToString();

        public double? MaxWidth => legendOption.MaxWidth;

        public double? MaxHeight => legendOption.MaxHeight;

        public IItemCollection<ILegendRangeOption> RangeOptions
        {
            get
            {
                if (rangeOptions != null)
                    return rangeOptions;

                // Count != default means a non-empty list, since default for int is zero. A null
                // or empty model list leaves rangeOptions null, so the property returns null
                // rather than an empty collection and repeats this check on every read. A list
                // with two ranges gives a collection of two LegendRangeItem objects, which is kept
                // for later reads.
                if (legendOption.RangeOptions != null && legendOption.RangeOptions.Count != default)
                    rangeOptions = legendOption.RangeOptions.Select(range => new LegendRangeItem(range.To, range.Title)).ToItemCollection();

                return rangeOptions;
            }
        }
    }

    internal class LegendRangeItem : ILegendRangeOption
    {
        private readonly double to;
        private readonly string title;

        /// <summary>
        /// Copies the values as given; this Title is not run through the expression evaluator,
        /// unlike the legend's own Title.
        /// </summary>
        public LegendRangeItem(double to, string title)
        {
            this.to = to;
            this.title = title;
        }
        public double To => to;

        public string Title => title;
    }
}
