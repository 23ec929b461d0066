using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
    using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;
    internal class PlotComponent : IPlot
	{
        /// <summary>
        /// Placeholder field expressions written into the cloned definition in place of real data
        /// fields.
        /// </summary>
        private const string STUB_SERIES_FIELDNAME = "=Series";
        private const string STUB_SERIESGROUP_FIELDNAME = "=SeriesGroup";
        private const string STUB_SIZE_FIELDNAME = "=StubSize";
        private const string STUB_COLOR_FIELDNAME = "=Color";
        private const string STUB_SHAPE_FIELDNAME = "=Shape";
        private const string STUB_CATEGORYGROUP_FIELDNAME = "=Category";

        public PlotComponent(Plot plot, IExpressionEvaluatorService evaluator, Chart chart = null)
        {
            // Definition is assigned first because the legends below are given Definition and its
            // legend series, and the stub collections are given this.
            Definition = ClonePlot(plot);

            Config = new PlotConfigComponent(plot.Config, evaluator, plot.Type);

            // Without a chart, both lookups give null, so the format falls back to "g" and the
            // stub count stays 0.
            var axisFormat = chart?.PlotArea.Axes.Where(a => a.Type == AxisType.X).Select(g => g.Format)
                .FirstOrDefault();
            // Only the first Y axis whose Plots list names this plot is used, and the text of its
            // Min expression is parsed as an integer.
            var expression = chart?.PlotArea.Axes.Where(a => a.Type == AxisType.Y && a.Plots.Contains(plot.Name))
                .FirstOrDefault()?.Min?.Expression;
            var stubCount = 0;
            // TryParse leaves 0 when the expression is null or not a whole number. For example,
            // "5" gives 5 and "=Min(x)" gives 0.
            int.TryParse(expression, out stubCount);

            DataPointCollection = new StubDataPointCollection(this, evaluator, axisFormat.IsNullOrEmpty() ? "g" : axisFormat.Expression, stubCount);
            ColorLegend = new LegendSeriesComponent(Definition, new StubLegendPointCollection(this), Definition.ColorSeries, evaluator, chart);
            SizeLegend = new LegendSeriesComponent(Definition, new StubSizeLegendPointCollection(this), Definition.SizeSeries, evaluator, chart);
            ShapeLegend = new LegendSeriesComponent(Definition, new StubLegendPointCollection(this), Definition.ShapeSeries, evaluator, chart);
        }

        /// <summary>
        /// Builds a new Plot so that the placeholder fields and groupings below are written to it
        /// and not to the original. The grouping and data series lists are new, but their items are
        /// added as they are. Legend series settings are copied member by member.
        /// </summary>
        private Plot ClonePlot(Plot plot)
        {
            var clone = new Plot();
            clone.Type = plot.Type;
            clone.Name = plot.Name;
            clone.SeriesGroupings.AddRange(plot.SeriesGroupings.ToList());
            clone.CategoryGroupings.AddRange(plot.CategoryGroupings.ToList());
            Copy(plot.ColorSeries, clone.ColorSeries);
            Copy(plot.ShapeSeries, clone.ShapeSeries);
            Copy(plot.SizeSeries, clone.SizeSeries);
            clone.ColorSeries.Mode = plot.ColorSeries.Mode;
            clone.Config = plot.Config;
            clone.DataSeries.AddRange(plot.DataSeries.ToList());
            // A plot with no data series gets a full placeholder setup: one stub series (two for
            // gauges), plus stub category and series groupings that replace the copied ones.
            if (clone.DataSeries.Count == 0)
            {
                var stubSeries = PlotDesigner.CreateDefaultDataSeries(plot, "Series", STUB_SERIES_FIELDNAME, 0);
                // For bubble, radar bubble and radar area plots, the stub series, its marker and
                // the marker border are all set to 0.7 opacity.
                if (plot.Type == PlotType.Bubble || plot.Type == PlotType.RadarBubble ||
                    plot.Type == PlotType.RadarArea)
                {
                    stubSeries.Opacity = 0.7;
                    stubSeries.Marker.Opacity = 0.7;
                    stubSeries.Marker.BorderOpacity = 0.7;
                }

                clone.DataSeries.Add(stubSeries);
                // Gauges get a second stub series at index 1.
                if (plot.Type == PlotType.Gauge)
                {
                    var secondStubSeries = PlotDesigner.CreateDefaultDataSeries(plot, "Series", STUB_SERIES_FIELDNAME, 1);
                    clone.DataSeries.Add(secondStubSeries);
                }

                // The copied groupings are cleared so that only the stub groupings added below
                // remain.
                clone.CategoryGroupings.Clear();
                clone.SeriesGroupings.Clear();
                // A single category grouping on the stub category expression is added only for
                // types that have categories.
                if(PlotDesigner.HasCategories(plot.Type))
                {
                    var categoryGrouping = new CategoryGrouping();
                    categoryGrouping.Grouping.GroupExpressions.Add(STUB_CATEGORYGROUP_FIELDNAME);
                    clone.CategoryGroupings.Add(categoryGrouping);
                }
                // A stacked arrangement adds a series grouping even for types without series
                // groups. Color and shape fields are set only inside this branch.
                if(PlotDesigner.HasSeriesGroups(plot.Type) || plot.Config.SeriesArrangement == Arrangement.Stack)
                {
                    var serieGrouping = new SeriesGrouping();
                    serieGrouping.Grouping.GroupExpressions.Add(STUB_SERIESGROUP_FIELDNAME);
                    clone.SeriesGroupings.Add(serieGrouping);
                    if (plot.SupportedLegends.Contains(LegendType.Color))
                    {
                        clone.ColorSeries.Field = STUB_COLOR_FIELDNAME;
                    }

                    if (plot.SupportedLegends.Contains(LegendType.Shape))
                    {
                        clone.ShapeSeries.Field = !plot.ShapeSeries.Field.IsNullOrEmpty()? STUB_SHAPE_FIELDNAME: plot.ShapeSeries.Field;
                    }
                }

                // The size field is changed only when the plot supports a size legend; the
                // branches choose between the stub size expression and an existing field.
                if (plot.SupportedLegends.Contains(LegendType.Size))
                {
                    if (plot.Type == PlotType.Bubble || plot.Type == PlotType.RadarBubble)
                    {
                        clone.SizeSeries.Field = plot.SizeSeries.Field.IsNullOrEmpty() ? STUB_SIZE_FIELDNAME : plot.ShapeSeries.Field;
                    }
                    else
                    {
                        clone.SizeSeries.Field = plot.SizeSeries.Field.IsNullOrEmpty() ? plot.ShapeSeries.Field : STUB_SIZE_FIELDNAME;
                    }
                }
            }
            else
            {
                // When there are real data series, the color and shape fields are copied as they
                // are. A size field that is set is replaced by the stub size expression.
                if (plot.SupportedLegends.Contains(LegendType.Color))
                {
                    clone.ColorSeries.Field = plot.ColorSeries.Field;
                }

                if (plot.SupportedLegends.Contains(LegendType.Shape))
                {
                    clone.ShapeSeries.Field = plot.ShapeSeries.Field;
                }

                if (plot.SupportedLegends.Contains(LegendType.Size) && !plot.SizeSeries.Field.IsNullOrEmpty())
                {
                    clone.SizeSeries.Field = STUB_SIZE_FIELDNAME;
                }
            }

            // A plot with no size ranges gets four default ranges ending at 5, 10, 15 and 20.
            // Otherwise the original ranges are added to the clone's list.
            if (plot.SupportedLegends.Contains(LegendType.Size))
            {
                clone.SizeSeries.IconColor = plot.SizeSeries.IconColor;
                if (plot.SizeSeries.RangeOptions.Count == 0)
                {
                    clone.SizeSeries.RangeOptions.Add(new LegendRangeOption(){Title = "0-5", To = 5});
                    clone.SizeSeries.RangeOptions.Add(new LegendRangeOption() {Title = "5-10", To = 10 });
                    clone.SizeSeries.RangeOptions.Add(new LegendRangeOption() { Title = "10-15", To = 15 });
                    clone.SizeSeries.RangeOptions.Add(new LegendRangeOption() { Title = "15-20", To = 20 });
                }
                else
                {
                    clone.SizeSeries.RangeOptions.AddRange(plot.SizeSeries.RangeOptions);
                }
                if (clone.SizeSeries.Mode == LegendMode.None)
                {
                    clone.SizeSeries.Mode = LegendMode.Custom;
                }
            }

            // A color legend in None mode becomes Custom, except for gauges, which keep None.
            if (plot.SupportedLegends.Contains(LegendType.Color) && clone.ColorSeries.Mode == LegendMode.None)
            {
                if (plot.Type == PlotType.Gauge)
                {
                    clone.ColorSeries.Mode = LegendMode.None;
                }
                else
                {
                    clone.ColorSeries.Mode = LegendMode.Custom;
                }
            }
            // A shape legend in None mode becomes Custom for every plot type.
            if (plot.SupportedLegends.Contains(LegendType.Shape) && clone.ShapeSeries.Mode == LegendMode.None)
            {
                clone.ShapeSeries.Mode = LegendMode.Custom;
            }

            return clone;
        }

        /// <summary>
        /// Copies the display settings of a legend series. Field, IconColor and RangeOptions are
        /// not copied here; ClonePlot sets them itself.
        /// </summary>
        private void Copy(LegendSeries source, LegendSeries target)
        {
            target.Title = source.Title;
            target.TitleStyle = source.TitleStyle;
            target.TextStyle = source.TextStyle;
            target.Style = source.Style;
            target.Mode = source.Mode;
            target.Hidden = source.Hidden;
            target.MaxWidth = source.MaxWidth;
            target.MaxHeight = source.MaxHeight;
            target.Position = source.Position;
            target.Orientation = source.Orientation;
            target.Action = source.Action;
        }

        public PlotType Type => Definition.Type;

        public string Name => Definition.Name;

        public IPlotConfig Config { get; }

        public IPointCollection<IPlotDataPoint> DataPointCollection { get; }
        
        public ILegendSeries ColorLegend { get; }
        
        public ILegendSeries SizeLegend { get; }

        public ILegendSeries ShapeLegend { get; }

        /// <summary>
        /// Counts the series groupings whose expressions are all non-empty expressions. If there is
        /// any such grouping, the data series count is multiplied by that count and by 2: for
        /// example, 3 data series and 1 grouping give 6. A result of 0 is reported as 1.
        /// </summary>
        public int SeriesCount
        {
            get
            {
                var groupingCount = Definition.SeriesGroupings.Count(a =>
                    a.Grouping.GroupExpressions.Count > 0 && a.Grouping.GroupExpressions.All(b => b.IsExpression && !b.IsEmptyString));
                var valuesCount = Definition.DataSeries.Count;
                if (groupingCount > 0)
                    valuesCount = valuesCount * groupingCount * 2;
                if (valuesCount == 0)
                    return 1;
                return valuesCount;
            }
        }

        public int CategoriesCount
        {
            get
            {
                // Scatter, bubble, radar scatter, radar bubble, high-low-close,
                // high-low-open-close and candlestick plots report one category. So does any plot
                // without a category grouping made only of non-empty expressions. Every other plot
                // gets the per-type count from StubDataPoint.
                if (Type == PlotType.RadarBubble || Type == PlotType.RadarScatter || Type == PlotType.Bubble
                    || Type == PlotType.Scatter || Type == PlotType.HighLowClose || Type == PlotType.HighLowOpenClose
                    || Type == PlotType.Candlestick || !Definition.CategoryGroupings.Any(a =>
                    a.Grouping.GroupExpressions.Count > 0 && a.Grouping.GroupExpressions.All(b => b.IsExpression && !b.IsEmptyString)))
                {
                    return 1;
                }
                return StubDataPoint.GetCategoriesCount(Type);
            }
        }

        public Plot Definition { get; }

        /// <summary>
        /// The stub plot produces no data output: its names are empty and its output is NoOutput.
        /// </summary>
        public string DataCollectionName => string.Empty;

        public DataElementOutput DataElementOutput => DataElementOutput.NoOutput;

        public string DataElementName => string.Empty;
	}
}
