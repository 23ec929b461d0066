/*
 * Converts a classic page-report chart model into a chart definition built from plots, data
 * series, axes and legends. Convert first copies the report-item properties and title into a new
 * chart. It then walks each series in ChartData. A series either joins an existing plot of the
 * same plot type on the same value axis, or gets a new plot named Plot0, Plot1 and so on. A list
 * of (plot name, value axis name) pairs is filled as plots are created, and CreatePlotArea reads
 * it afterwards to bind plot names to the category axis and to each value axis. Per-type bar
 * settings are applied once all plots exist, and legend styles are copied to every plot last.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Conversion
{
    using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
    using Model = GrapeCity.ActiveReports.PageReportModel;
    using PlotArea = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotArea;

    /// <summary>
    /// Stateless converter. Every member is static, and the only data shared between steps is the
    /// plot-to-axis list that Convert passes around.
    /// </summary>
    internal class ChartConverter
    {
        /// <summary>
        /// Divisor applied to a marker size already truncated to whole twips, using integer
        /// division. For example, 150 twips becomes size 10, and 200 twips becomes 13.
        /// </summary>
        private const int SizeConversionFactore = 15;

        /// <summary>
        /// Returns null for a null chart. Otherwise it builds plots first, then bar settings, then
        /// the plot area, then legends. The plot area and legends both read the finished Plots
        /// collection, so they must come after every series is placed.
        /// </summary>
        public static Chart.Chart Convert(Model.Chart classicChart)
        {
            if(classicChart == null)
                return null;

            var optimalChart = CreateChart(classicChart);
            
            // Each entry pairs a plot name with the value axis name of the series that created it.
            // Its Count is also used as the next plot's number, so names follow creation order.
            var plotsToValueAxisMapping = new List<Tuple<string, string>>();
            // True when the chart is not Stock and some series grouping has group expressions, or
            // when a pie-family chart has a category grouping with group expressions. When true,
            // IsMultipleSeriesChart returns false, so every series gets its own plot.
            bool shouldGenerateSeries = classicChart.Type != ChartType.Stock && 
                (classicChart.SeriesGroupings.Any(g => g.DynamicSeries?.Grouping?.GroupExpressions?.Any() ?? false)
                    || ChartSubtypeValidation.IsPieFamily(classicChart) && classicChart.CategoryGroupings.Any(g => g.DynamicCategories?.Grouping?.GroupExpressions?.Any() ?? false));

            // With no series at all, a single plot is created from the chart type alone. It has no
            // data series and no config from CreatePlotConfig.
            if (!classicChart.ChartData.Any())
            {
                Chart.Plot plot = CreatePlot(classicChart, null, plotsToValueAxisMapping.Count);
                optimalChart.Plots.Add(plot);
            }
            else
            {
                foreach (ChartSeries chartSeries in classicChart.ChartData)
                {
                    Chart.Plot plot = null;
                    // Decides whether this series may share a plot with an earlier one. Only
                    // pie-family charts, and Bar or Column series with Plain or PercentStacked
                    // subtype, qualify, and only when there are at least two series.
                    bool isMultipleSeries = IsMultipleSeriesChart(classicChart, chartSeries.Subtype, classicChart.ChartData.Count, shouldGenerateSeries);
                    if (isMultipleSeries)
                    {
                        // Returns null when no earlier plot has the same plot type and value axis.
                        // In that case the series falls through to the creation branch below.
                        plot = FindSuitablePlot(classicChart, optimalChart.Plots, plotsToValueAxisMapping, chartSeries);
                        plot?.DataSeries.Add(CreateDataSeries(classicChart, chartSeries));
                    }
                    // Reached both when sharing is not allowed and when no suitable plot was
                    // found.
                    if (plot == null)
                    {
                        plot = CreatePlot(classicChart, chartSeries, plotsToValueAxisMapping.Count);
                        optimalChart.Plots.Add(plot);
                        // Only newly created plots are recorded. A series appended to an existing
                        // plot reuses that plot's entry, so each plot name appears once in the
                        // list.
                        plotsToValueAxisMapping.Add(Tuple.Create(plot.Name, chartSeries.ValueAxisName));
                    }
                }
            }
            // Runs after plot creation because it overwrites Config.Bar values on every plot in
            // the collection.
            CompleteChartInitialization(optimalChart, classicChart);
            // Built after the loop so the plot-to-axis list is complete when axes collect their
            // plot names.
            optimalChart.PlotArea = CreatePlotArea(classicChart, plotsToValueAxisMapping);
            foreach (var plot in optimalChart.Plots)
            {
                CopyLegendStyle(plot.ColorSeries, classicChart.Legend);
                CopyLegendStyle(plot.ShapeSeries, classicChart.Legend);
                CopyLegendStyle(plot.SizeSeries, classicChart.Legend);
            }

            return optimalChart;
        }

        /// <summary>
        /// Copies the general report-item properties one to one. The style is passed through Clone,
        /// and the palette, dataset parameters, filters and title are handled separately.
        /// </summary>
        private static Chart.Chart CreateChart(Model.Chart chart)
        {
            Chart.Chart result = new Chart.Chart
            {
                Action = chart.Action,
                AccessibleDescription = chart.AccessibleDescription,
                Bookmark = chart.Bookmark,
                Custom = chart.Custom,
                DataElementName = chart.DataElementName,
                DataElementOutput = chart.DataElementOutput,
                DataSetName = chart.DataSetName,
                FixedHeight = chart.FixedHeight,
                FixedWidth = chart.FixedWidth,
                Height = chart.Height,
                KeepTogether = chart.KeepTogether,
                Label = chart.Label,
                LayerName = chart.LayerName,
                Left = chart.Left,
                LinkToChild = chart.LinkToChild,
                Name = chart.Name,
                NewPage = chart.NewPage,
                NewSection = chart.NewSection,
                NoRows = chart.NoRows,
                OverflowName = chart.OverflowName,
                PageBreakAtEnd = chart.PageBreakAtEnd,
                PageBreakAtStart = chart.PageBreakAtStart,
                PageName = chart.PageName,
                Style = chart.Style.Clone(),
                ToolTip = chart.ToolTip,
                Top = chart.Top,
                Visibility = chart.Visibility,
                Width = chart.Width,
                ZIndex = chart.ZIndex,
            };
            // Colors are copied only for a custom palette. For any other palette value the result
            // keeps its default palette.
            if (chart.Palette == ChartPalette.Custom)
            {
                result.Palette = Chart.ChartPalette.Custom;
                result.CustomPalette.AddRange(chart.ChartCustomPaletteColors);
            }
            result.DataSetParameters.AddRange(chart.DataSetParameters);
            result.Filters.AddRange(chart.Filters);
            // CreateTitle edits the new chart's existing Header and returns that same object,
            // which is then assigned back.
            result.Header = CreateTitle(result, chart);

            return result;
        }

        /// <summary>
        /// Resolves the series' plot type the same way CreatePlot does. When the chart allows
        /// per-series subtypes, the series type and subtype are used. Otherwise the chart type is
        /// used with Vertical. The method returns the first plot whose type matches and whose list
        /// entry names the same value axis as the series.
        /// </summary>
        private static Chart.Plot FindSuitablePlot(Model.Chart chart, 
            IEnumerable<Chart.Plot> existingPlots,
            List<Tuple<string, string>> plotsToValueAxisMapping, 
            ChartSeries field)
        {
            var chartType = ChartSubtypeValidation.HasValidSubtype(chart) ? field.Type : chart.Type;
            var chartSubtype = ChartSubtypeValidation.HasValidSubtype(chart) ? field.Subtype : ChartSubtype.Vertical;
            var dvChartType = ChartTypeMappings.ToPlotType(chartType, chartSubtype);

            return existingPlots.FirstOrDefault(p => p.Type == dvChartType &&
                plotsToValueAxisMapping.Any(m => m.Item1 == p.Name && m.Item2 == field.ValueAxisName));
        }

        /// <summary>
        /// Evaluates as (pie family OR (Bar or Column AND subtype Plain or PercentStacked)) AND
        /// seriesCount &gt;= 2 AND no generated series. For example, a Column chart with three
        /// Plain series and no grouped series gives true, while the same chart with one series
        /// gives false.
        /// </summary>
        private static bool IsMultipleSeriesChart(Model.Chart chart, ChartSubtype subtype, int seriesCount, bool hasMultipleSeriesPerChartAreaData)
        {
            return (ChartSubtypeValidation.IsPieFamily(chart) ||
                    ((chart.Type == PageReportModel.ChartType.Bar || chart.Type == PageReportModel.ChartType.Column))
                    && (subtype == ChartSubtype.Plain || subtype == ChartSubtype.PercentStacked))
                   && seriesCount >= 2 && !hasMultipleSeriesPerChartAreaData;
        }

        /// <summary>
        /// Fills the chart's existing header with the caption, a horizontal alignment looked up
        /// from the title position, and the title text style.
        /// </summary>
        private static Chart.HeaderFooter CreateTitle(Chart.Chart chart, Model.Chart titleSettings)
        {
            Chart.HeaderFooter result = chart.Header;
            result.Title = titleSettings.Title.Caption;
            result.HAlign = ChartTypeMappings.TitlePositionToPadding[titleSettings.Title.Position];
            ChartTextHelpers.CopyTextStyle(result.Style, titleSettings.Title.Style);
            return result;
        }

        /// <summary>
        /// Sets Config.Bar shape values by chart type on every plot. Pie and Doughnut use full
        /// width, while Pyramid and Funnel get fixed bottom, top and neck proportions. Other types
        /// use PointWidth as a percentage.
        /// </summary>
        private static void CompleteChartInitialization(Chart.Chart d2dChart, Model.Chart classicChart)
        {
            foreach (var plot in d2dChart.Plots)
            {
                switch (classicChart.Type == PageReportModel.ChartType.Stock ? PageReportModel.ChartType.Stock : classicChart.Type)
                {
                    case Model.ChartType.Pie:
                        plot.Config.Bar.Width = 1;
                        break;
                    case Model.ChartType.Pyramid:
                        plot.Config.Bar.BottomWidth = 0.9;
                        plot.Config.Bar.NeckHeight = 0;
                        plot.Config.Bar.Overlap = 0;
                        plot.Config.Bar.TopWidth = 0;
                        plot.Config.Bar.Width = 0;
                        break;
                    case Model.ChartType.Funnel:
                        plot.Config.Bar.BottomWidth = 0.3;
                        plot.Config.Bar.NeckHeight = 0;
                        plot.Config.Bar.Overlap = 0;
                        plot.Config.Bar.TopWidth = 0.9;
                        plot.Config.Bar.Width = 0.9;
                        break;
                    case Model.ChartType.Doughnut:
                        plot.Config.Bar.Width = 1;
                        break;
                    default:
                        // continue moves on to the next plot without touching Bar when PointWidth
                        // is absent or not positive, so those plots keep their existing bar width.
                        if (!classicChart.PointWidth.HasValue) continue;
                        if (classicChart.PointWidth.Value <= 0) continue;
                        // Percent to fraction, capped at 1. For example, 80 gives 0.8 and 150
                        // gives 1.0. The same value is used for both the top and bottom width.
                        var width = Math.Min(classicChart.PointWidth.Value / 100.0, 1.0);
                        plot.Config.Bar.Width = width;
                        plot.Config.Bar.BottomWidth = width;
                        break;
                }
            }
        }

        /// <summary>
        /// Creates one plot named from number. It adds a config and the first data series when a
        /// series is given, then copies category and series groupings where the plot type supports
        /// them. Finally it sets the color legend mode, and the size legend for bubble charts.
        /// </summary>
        private static Chart.Plot CreatePlot(Model.Chart classicChart, ChartSeries chartSeries, int number)
        {
            var classicChartType = classicChart.Type;
            var classicChartSubtype = ChartSubtype.Plain;
            // Without a series, the chart type is used with the Plain subtype. With a series but
            // no valid per-series subtype, Vertical is used instead, matching FindSuitablePlot.
            if (chartSeries != null)
            {
                classicChartType = ChartSubtypeValidation.HasValidSubtype(classicChart) ? chartSeries.Type : classicChart.Type;
                classicChartSubtype = ChartSubtypeValidation.HasValidSubtype(classicChart) ? chartSeries.Subtype : ChartSubtype.Vertical;
            }
            var dvChartType = ChartTypeMappings.ToPlotType(classicChartType, classicChartSubtype);

            Chart.Plot plot = new Chart.Plot
            {
                Name = $"Plot{number}",
                Type = dvChartType
            };
            if (chartSeries != null)
            {
                plot.Config = CreatePlotConfig(classicChart, chartSeries);
                plot.DataSeries.Add(CreateDataSeries(classicChart, chartSeries));
            }

            // Pie, Funnel and Pyramid plots get no category groupings. Every other plot type
            // receives one category grouping per classic category grouping, in order.
            if (SupportsCategoryGroupings(plot.Type) && classicChart.CategoryGroupings.Count > 0)
            {
                foreach (var group in classicChart.CategoryGroupings)
                {
                    var d2dGroup = new Chart.CategoryGrouping
                    {
                        Grouping = group.DynamicCategories.Grouping
                    };
                    // Name fallback order is the existing name, then the bound field name of the
                    // first group expression, then a generated name. For example, the third
                    // grouping of Plot0 with neither gets Plot0_CategotyGrouping2.
                    d2dGroup.Grouping.Name = !string.IsNullOrEmpty(d2dGroup.Grouping.Name) ? d2dGroup.Grouping.Name : d2dGroup.Grouping.GroupExpressions?.FirstOrDefault()?.GetBindingFieldName(true) ?? $"{plot.Name}_CategotyGrouping{plot.CategoryGroupings.Count}";
                    // The label is rebuilt from its string form and passed through
                    // CheckShortenedText.
                    d2dGroup.Grouping.Label = ChartTextHelpers.CheckShortenedText((ExpressionInfo)d2dGroup.Grouping.Label.ToString());
                    d2dGroup.Sorting.AddRange(group.DynamicCategories.Sorting);
                    d2dGroup.StaticGroups.AddRange(group.StaticCategories);
                    d2dGroup.Label = ChartTextHelpers.CheckShortenedText((ExpressionInfo)group.DynamicCategories.Label.ToString());
                    plot.CategoryGroupings.Add(d2dGroup);
                }
            }

            if (SupportsSeriesGroupings(plot.Type) && classicChart.SeriesGroupings.Count > 0)
            {
                // Pie-family charts get at most one series grouping. It merges the group
                // expressions and sorting of all series groupings first, then those of all
                // category groupings.
                if (ChartSubtypeValidation.IsPieFamily(classicChart))
                {
                    var groupingExpressions = new Collection<ExpressionInfo>().AddRange(
                        classicChart.SeriesGroupings.SelectMany(g => g.DynamicSeries.Grouping.GroupExpressions)
                        .Concat(classicChart.CategoryGroupings.SelectMany(g => g.DynamicCategories.Grouping.GroupExpressions)));
                    var sorting = classicChart.SeriesGroupings.SelectMany(g => g.DynamicSeries.Sorting)
                        .Concat(classicChart.CategoryGroupings.SelectMany(g => g.DynamicCategories.Sorting));
                    // The label and static groups come from the first series grouping that has
                    // group expressions. This may be null when only category groupings have
                    // expressions.
                    var group = classicChart.SeriesGroupings.FirstOrDefault(g => g.DynamicSeries?.Grouping?.GroupExpressions?.Count > 0);
                    // When no expressions were gathered from either side, no series grouping is
                    // added.
                    if (groupingExpressions.Count > 0)
                    {
                        var d2dGroup = new Chart.SeriesGrouping();
                        d2dGroup.Grouping.GroupExpressions.AddRange(groupingExpressions);
                        // The generated name is Plot0_SeriesGrouping0 when the first expression
                        // has no bound field name; the index is always 0 because only one grouping
                        // is made here.
                        d2dGroup.Grouping.Name = d2dGroup.Grouping.GroupExpressions?.FirstOrDefault()?.GetBindingFieldName(true) ?? plot.Name + "_SeriesGrouping0";
                        d2dGroup.Grouping.Label = ChartTextHelpers.CheckShortenedText((ExpressionInfo)group?.DynamicSeries.Grouping.Label?.ToString());
                        d2dGroup.Sorting.AddRange(sorting);
                        if (group != null)
                            d2dGroup.StaticGroups.AddRange(group.StaticSeries);

                        plot.SeriesGroupings.Add(d2dGroup);
                    }
                }
                else
                {
                    // Other plot types get one series grouping per classic series grouping that
                    // has expressions. Groupings without expressions are skipped, so the generated
                    // index counts only the added ones.
                    foreach (var group in classicChart.SeriesGroupings.Where(g => g.DynamicSeries?.Grouping?.GroupExpressions?.Count > 0))
                    {
                        var d2dGroup = new Chart.SeriesGrouping
                        {
                            Grouping = group.DynamicSeries.Grouping
                        };
                        d2dGroup.Grouping.Name = !string.IsNullOrEmpty(d2dGroup.Grouping.Name)
                            ? d2dGroup.Grouping.Name
                            : d2dGroup.Grouping.GroupExpressions?.FirstOrDefault()?.GetBindingFieldName(true) ??
                              $"{plot.Name}_SeriesGrouping{plot.SeriesGroupings.Count}";
                        d2dGroup.Grouping.Label = ChartTextHelpers.CheckShortenedText((ExpressionInfo)group.DynamicSeries.Grouping.Label.ToString());
                        d2dGroup.Sorting.AddRange(group.DynamicSeries.Sorting);
                        d2dGroup.StaticGroups.AddRange(group.StaticSeries);

                        plot.SeriesGroupings.Add(d2dGroup);
                    }
                }
            }

            // Stock-style plot types (Candlestick and the two high-low types) get no color legend.
            // Others color by series groups when the first series grouping has expressions, and by
            // data values otherwise.
            if (SupportsColorSeries(plot.Type))
            {
                if (plot.SeriesGroupings.Any() && plot.SeriesGroupings[0].Grouping.GroupExpressions.Any())
                {
                    plot.ColorSeries.Mode = Chart.LegendMode.SeriesGroups;
                }
                else
                {
                    plot.ColorSeries.Mode = Chart.LegendMode.DataValues;
                }
            }

            // Bubble plots read DataPoints[0] without checking for an empty list, so each bubble
            // series needs at least one data point.
            if ((classicChart.Type == PageReportModel.ChartType.Bubble) && chartSeries != null)
            {
                // A third data value that is an expression drives a custom size legend. Otherwise
                // the size legend follows series groups when they exist, or is turned off.
                if (chartSeries.DataPoints[0].DataValues.Count > 2 && chartSeries.DataPoints[0].DataValues[2].Value.IsExpression)
                {
                    plot.SizeSeries.Field = chartSeries.DataPoints[0].DataValues[2].Value;
                    plot.SizeSeries.Mode = Chart.LegendMode.Custom;
                }
                else
                {
                    if (plot.SeriesGroupings.Any() && plot.SeriesGroupings[0].Grouping.GroupExpressions.Any())
                    {
                        plot.SizeSeries.Mode = Chart.LegendMode.SeriesGroups;
                    }
                    else
                    {
                        plot.SizeSeries.Mode = Chart.LegendMode.None;
                    }
                }
            }

            return plot;
        }

        /// <summary>
        /// Builds plot settings from the resolved series type and subtype. Chart-level Subtype and
        /// Type still decide the explode offset, inner radius, axis mode and axis swap.
        /// </summary>
        private static Chart.PlotConfig CreatePlotConfig(Model.Chart classicChart, ChartSeries chartSeries)
        {
            var classicChartType = ChartSubtypeValidation.HasValidSubtype(classicChart) ? chartSeries.Type : classicChart.Type;
            var classicChartSubtype = ChartSubtypeValidation.HasValidSubtype(classicChart)
                ? chartSeries.Subtype
                : ChartSubtype.Vertical;
            // Cubic line interpolation is used only for Line series with the Smooth or SmoothLine
            // subtype.
            var smoothLine = (classicChartSubtype == ChartSubtype.Smooth || classicChartSubtype == ChartSubtype.SmoothLine) &&
                             classicChartType == PageReportModel.ChartType.Line;
            // Plain and PercentStacked subtypes stack series, and every other subtype clusters
            // them. The explode offset of 0.2 comes from the chart-level subtype, and Doughnut
            // charts get an inner radius of 0.5.
            var config = new Chart.PlotConfig
            {
                SeriesArrangement = classicChartSubtype == ChartSubtype.Plain || classicChartSubtype == ChartSubtype.PercentStacked
                    ? Chart.Arrangement.Stack
                    : Chart.Arrangement.Cluster, 
                LineAspect = smoothLine ? Chart.LineAspect.Cubic : Chart.LineAspect.Linear,
                ClippingMode = Chart.ClippingMode.Clip,
                Offset = classicChart.Subtype == PageReportModel.ChartSubtype.Exploded ? 0.2 : 0,
                InnerRadius = classicChart.Type == PageReportModel.ChartType.Doughnut ? 0.5 : 0,
                AxisMode = ChartSubtypeValidation.IsPieOrDoughnut(classicChart) ? Chart.AxisMode.Radial : Chart.AxisMode.Cartesian,
                ShowNulls = Chart.ShowNulls.Gaps,
                StartAngle = 0,
                SwapAxes = ChartSubtypeValidation.IsBarOrGantt(classicChart),
                Sweep = 360,
                BarLines = classicChart.PlotArea.SeriesLineStyle.BorderStyle.Default != "Inherit" && classicChart.PlotArea.SeriesLineStyle.BorderStyle.Default != "None",
                BarLineStyle = new Chart.Line() {
                    Color = classicChart.PlotArea.SeriesLineStyle.BorderColor.Default != "Inherit" ?  classicChart.PlotArea.SeriesLineStyle.BorderColor.Default : ExpressionInfo.FromString("Black"),
                    Style = classicChart.PlotArea.SeriesLineStyle.BorderStyle.Default != "Inherit" ?  classicChart.PlotArea.SeriesLineStyle.BorderStyle.Default : ExpressionInfo.FromString("None"),
                    Width = classicChart.PlotArea.SeriesLineStyle.BorderWidth.Default != "Inherit" ?  classicChart.PlotArea.SeriesLineStyle.BorderWidth.Default : ExpressionInfo.FromString("1pt")
                }
            };
            // Bar series are stacked even when their subtype would otherwise cluster them.
            if (classicChartType == PageReportModel.ChartType.Bar && config.SeriesArrangement == Chart.Arrangement.Cluster)
            {
                config.SeriesArrangement = Chart.Arrangement.Stack;
            }

            // Pie, Doughnut, Funnel and Pyramid always stack, whatever their subtype.
            switch (classicChartType)
            {
                case PageReportModel.ChartType.Pie:
                case PageReportModel.ChartType.Doughnut:
                case PageReportModel.ChartType.Funnel:
                case PageReportModel.ChartType.Pyramid:
                    config.SeriesArrangement = Chart.Arrangement.Stack;
                    break;
            }

            return config;
        }

        /// <summary>
        /// Builds one data series from the series' first data point only. It is named Series0
        /// unless static series labels exist. A series with no data points returns just that name
        /// and default settings.
        /// </summary>
        private static Chart.DataSeries CreateDataSeries(Model.Chart classicChart, ChartSeries chartSeries)
        {
            var classicChartType = ChartSubtypeValidation.HasValidSubtype(classicChart) ? chartSeries.Type : classicChart.Type;
            Chart.DataSeries d2dDataSeries = new Chart.DataSeries();
            d2dDataSeries.Name = "Series0";
            if (chartSeries.DataPoints.Count > 0)
            {
                d2dDataSeries.Action = chartSeries.DataPoints[0].Action;
                d2dDataSeries.DataElementName = chartSeries.DataPoints[0].DataElementName;
                d2dDataSeries.DataElementOutput = chartSeries.DataPoints[0].DataElementOutput;
                d2dDataSeries.Style = chartSeries.DataPoints[0].Style.Clone();
                // A fresh Style supplies the default border style to compare against.
                Border border = new Style().Border;
                // For Line and Stock, a border style of None or the default is replaced with Solid
                // so the line is drawn. An inherited border color is cleared to an empty string in
                // that case.
                if (classicChartType == PageReportModel.ChartType.Line || classicChartType == PageReportModel.ChartType.Stock)
                {
                    if (d2dDataSeries.Style.Border.Style == "None" || d2dDataSeries.Style.Border.Style == border.Style)
                    {
                        if (d2dDataSeries.Style.BorderColor.Default.IsInheritedValue())
                            d2dDataSeries.Style.BorderColor.Default = string.Empty;
                        d2dDataSeries.Style.BorderStyle.Default = "Solid";
                    }
                }

                DataPoint d2DDataPoint = chartSeries.DataPoints[0];
                // Scatter, Bubble and Gantt take the first two values in order and need at least
                // two. Stock OHLC and Candlestick swap the first two values and append the third
                // and fourth when present, so [a,b,c,d] becomes [b,a,c,d]. Other Stock subtypes
                // keep order with an optional third value. All remaining types take only the first
                // value.
                switch (classicChartType)
                {
                    case PageReportModel.ChartType.Scatter:
                    case PageReportModel.ChartType.Bubble:
                        d2dDataSeries.Values.Add(new Chart.DataValue { Caption = d2DDataPoint.DataValues[0].Name, Value = d2DDataPoint.DataValues[0].Value });
                        d2dDataSeries.Values.Add(new Chart.DataValue { Caption = d2DDataPoint.DataValues[1].Name, Value = d2DDataPoint.DataValues[1].Value });
                        break;
                    case PageReportModel.ChartType.Gantt:
                        d2dDataSeries.Values.Add(new Chart.DataValue { Caption = d2DDataPoint.DataValues[0].Name, Value = d2DDataPoint.DataValues[0].Value });
                        d2dDataSeries.Values.Add(new Chart.DataValue { Caption = d2DDataPoint.DataValues[1].Name, Value = d2DDataPoint.DataValues[1].Value });
                        break;
                    case PageReportModel.ChartType.Stock:
                        if (chartSeries.Subtype == ChartSubtype.OpenHighLowClose || chartSeries.Subtype == ChartSubtype.Candlestick)
                        {
                            d2dDataSeries.Values.Add(new Chart.DataValue { Caption = d2DDataPoint.DataValues[1].Name, Value = d2DDataPoint.DataValues[1].Value });
                            d2dDataSeries.Values.Add(new Chart.DataValue { Caption = d2DDataPoint.DataValues[0].Name, Value = d2DDataPoint.DataValues[0].Value });
                            if (d2DDataPoint.DataValues.Count > 2)
                                d2dDataSeries.Values.Add(new Chart.DataValue { Caption = d2DDataPoint.DataValues[2].Name, Value = d2DDataPoint.DataValues[2].Value });
                            if (d2DDataPoint.DataValues.Count > 3)
                                d2dDataSeries.Values.Add(new Chart.DataValue { Caption = d2DDataPoint.DataValues[3].Name, Value = d2DDataPoint.DataValues[3].Value });
                        }
                        else
                        {
                            d2dDataSeries.Values.Add(new Chart.DataValue { Caption = d2DDataPoint.DataValues[0].Name, Value = d2DDataPoint.DataValues[0].Value });
                            d2dDataSeries.Values.Add(new Chart.DataValue { Caption = d2DDataPoint.DataValues[1].Name, Value = d2DDataPoint.DataValues[1].Value });
                            if (d2DDataPoint.DataValues.Count > 2)
                                d2dDataSeries.Values.Add(new Chart.DataValue { Caption = d2DDataPoint.DataValues[2].Name, Value = d2DDataPoint.DataValues[2].Value });
                        }
                        break;
                    default:
                        d2dDataSeries.Values.Add(new Chart.DataValue { Caption = d2DDataPoint.DataValues[0].Name, Value = d2DDataPoint.DataValues[0].Value });
                        break;
                }

                // Labels are configured only when visible. Pie and Doughnut get no connecting
                // line, while others get a solid 1pt black line.
                if (chartSeries.DataPoints[0].DataLabel != null && chartSeries.DataPoints[0].DataLabel.Visible)
                {
                    d2dDataSeries.Label.ConnectingLineStyle = new Chart.Line()
                    {
                        Style = classicChartType == PageReportModel.ChartType.Pie ||
                                classicChartType == PageReportModel.ChartType.Doughnut
                            ? ExpressionInfo.FromString("None")
                            : ExpressionInfo.FromString("Solid"), Width = ExpressionInfo.FromString("1pt"), Color = ExpressionInfo.FromString("Black")
                    };
                    d2dDataSeries.Label.TextPosition = ChartTypeMappings.ClassicLabelPositionToDvLabelPosition[chartSeries.DataPoints[0].DataLabel.Position];
                    // An empty label value falls back to the first data value's expression, then
                    // to an empty string.
                    d2dDataSeries.Label.Value = !chartSeries.DataPoints[0].DataLabel.Value.IsEmptyString
                        ? chartSeries.DataPoints[0].DataLabel.Value
                        : d2dDataSeries.Values.FirstOrDefault()?.Value ?? ExpressionInfo.EmptyString;
                    ChartTextHelpers.CopyTextStyle(d2dDataSeries.Label.Style, chartSeries.DataPoints[0].DataLabel.Style);
                }

                // The marker size starts at 0, and the marker is made visible only if a positive
                // size is chosen below.
                if (chartSeries.DataPoints[0].Marker != null)
                {
                    d2dDataSeries.Marker.Shape = ChartTypeMappings.MarkerTypeToDVSymbolType[chartSeries.DataPoints[0].Marker.Type];
                    d2dDataSeries.Marker.Size = 0;
                    d2dDataSeries.Marker.Style = chartSeries.DataPoints[0].Marker.Style.Clone();
                    if (classicChartType == PageReportModel.ChartType.Bubble)
                    {
                        // A constant third value that parses as a float is truncated to an int, so
                        // 12.7 gives 12. Anything else gives 10. This indexes DataValues[2]
                        // directly, so bubble points need three values here.
                        d2dDataSeries.Marker.Size = d2DDataPoint.DataValues[2].Value.IsConstant && float.TryParse(d2DDataPoint.DataValues[2].Value, out var size) ? (int)size : 10;
                    }
                    else 
                    {
                        // A defined, nonzero marker size is converted through twips. Without one,
                        // Scatter and DotPlot default to 10 and other types keep 0, which leaves
                        // the marker hidden.
                        if (!chartSeries.DataPoints[0].Marker.Size.IsUndefined && !chartSeries.DataPoints[0].Marker.Size.IsZero)
                        {
                            d2dDataSeries.Marker.Size = (int)chartSeries.DataPoints[0].Marker.Size.ToTwips() / SizeConversionFactore;
                        }
                        else if (classicChartType == PageReportModel.ChartType.Scatter ||
                                 classicChartType == PageReportModel.ChartType.DotPlot)
                        {
                            d2dDataSeries.Marker.Size = 10;
                        }
                    }

                        if (d2dDataSeries.Marker.Size > 0)
                            d2dDataSeries.Marker.Visible = true;
                }

                // The tooltip is copied only when it differs from the empty string.
                if (chartSeries.DataPoints[0].ToolTip != ExpressionInfo.EmptyString)
                {
                    d2dDataSeries.ToolTip.Value = chartSeries.DataPoints[0].ToolTip;
                }
                // When the first series grouping has static series, this series takes the label at
                // its own index in ChartData. That grouping needs one static entry per series
                // index.
                if (classicChart.SeriesGroupings.Count > 0 && classicChart.SeriesGroupings[0].StaticSeries.Count > 0)
                {
                    d2dDataSeries.Name = classicChart.SeriesGroupings[0].StaticSeries[classicChart.ChartData.IndexOf(chartSeries)].Label.Expression;
                }
            }

            return d2dDataSeries;
        }

        /// <summary>
        /// The category axis lists every plot name in the list. Each value axis lists the plots
        /// whose recorded axis name equals its own name. Axes are added with the category axis
        /// first, then value axes in their original order.
        /// </summary>
        private static PlotArea CreatePlotArea(Model.Chart chart, List<Tuple<string, string>> plotsToValueAxisMapping)
        {
            var plotArea = new Chart.PlotArea();
            Chart.Axis categoryAxis = CreateAxis(chart, chart.CategoryAxis.Axis, true);
            categoryAxis.Plots.AddRange(plotsToValueAxisMapping.Select(pair => pair.Item1));
            plotArea.Axes.Add(categoryAxis);

            for (var i = 0; i < chart.ChartValueAxes.Count(); i++)
            {
                var plotNames = plotsToValueAxisMapping.FindAll(pair => pair.Item2 == chart.ChartValueAxes[i].Axis.Name).Select(pair => pair.Item1);
                Chart.Axis valueAxis = CreateAxis(chart, chart.ChartValueAxes[i].Axis,false);
                valueAxis.Plots.AddRange(plotNames);
                plotArea.Axes.Add(valueAxis);
            }
            plotArea.Style = chart.PlotArea.Style.Clone();

            return plotArea;
        }

        /// <summary>
        /// Converts one classic axis. The subtype used for percent checks comes from the first
        /// series bound to this axis by name, and only when per-series subtypes are valid.
        /// Otherwise Vertical is used.
        /// </summary>
        private static Chart.Axis CreateAxis(Model.Chart chart, Model.Axis classicChartAxis, bool isCategoryAxis)
        {
            var valueAxisSeries = chart.ChartData.FirstOrDefault(e => e.ValueAxisName == classicChartAxis.Name);
            var dvChartSubtype = ChartSubtypeValidation.HasValidSubtype(chart) && valueAxisSeries != null ? valueAxisSeries.Subtype : ChartSubtype.Vertical;
            ExpressionInfo format = RemoveInheritValue(classicChartAxis.Style.Format);
            // A percent-stacked value axis with no format of its own gets "p0". An explicit
            // format, or any category axis, keeps the cleaned format.
            ExpressionInfo specialFormat = ChartSubtypeValidation.AllowsPercentStacked(chart, dvChartSubtype) && !isCategoryAxis && format.IsEmptyString ? ExpressionInfo.FromString("p0") : format;
            var classicAxisStyle = new Chart.Axis
            {
                Type = isCategoryAxis ? Chart.AxisType.X : Chart.AxisType.Y,
                AxisLine = classicChartAxis.Visible,
                Format = specialFormat,
                Labels = classicChartAxis.Visible,
                LabelAngle = int.TryParse(classicChartAxis.Style.Angle, out var angle) ? angle : ChartTypeMappings.LabelTextOrientationToAngle[classicChartAxis.LabelsTextOrientation],
                MajorGrid = classicChartAxis.MajorGridLines.ShowGridLines,
                MajorGridStyle = classicChartAxis.MajorGridLines.Style.Clone(),
                MajorTickSize = RemoveInheritValue(classicChartAxis.MajorGridLines.Style.Border.Width),
                MajorTickStyle = classicChartAxis.MajorGridLines.Style.Clone(),
                MajorUnit = classicChartAxis.MajorInterval,
                MinorGrid = classicChartAxis.MinorGridLines.ShowGridLines,
                MinorGridStyle = classicChartAxis.MinorGridLines.Style.Clone(),
                MinorTickSize = RemoveInheritValue(classicChartAxis.MinorGridLines.Style.Border.Width),
                MinorTickStyle = classicChartAxis.MinorGridLines.Style.Clone(),
                MinorUnit = classicChartAxis.MinorInterval
            };
            // Only value (Y) axes take Max and Min. The category axis keeps its defaults.
            if (classicAxisStyle.Type == Chart.AxisType.Y)
            {
                classicAxisStyle.Max = classicChartAxis.Max;
                classicAxisStyle.Min = classicChartAxis.Min;
            }
            classicAxisStyle.Origin = classicChartAxis.CrossAt;
            classicAxisStyle.Reversed = classicChartAxis.Reverse;
            // Pie-family axes get no position. A category axis goes Far when the first value axis
            // is reversed, which requires at least one value axis. Value axes depend on category
            // reversal and their location.
            if(ChartSubtypeValidation.IsPieFamily(chart))
            {
                classicAxisStyle.Position = Chart.AxisPosition.None;
            }
            else if (isCategoryAxis)
            {
                classicAxisStyle.Position = GetCategoryOrSeriesPosition(chart.ChartValueAxes[0].Axis.Reverse);
            }
            else
            {
                classicAxisStyle.Position = GetValuePosition(chart.CategoryAxis.Axis.Reverse, classicChartAxis.Location);
            }

            classicAxisStyle.Title = classicChartAxis.Title.Caption;
            classicAxisStyle.TitleStyle = classicChartAxis.Title.Style.Clone();
            classicAxisStyle.LineStyle.Border = classicChartAxis.Style.Border;
            // Tick marks are matched by enum name. A name with no match leaves the default tick
            // mark setting.
            if (Enum.TryParse(classicChartAxis.MajorTickMarks.ToString(), out Chart.TickMark majorTicks))
            {
                classicAxisStyle.MajorTicks = majorTicks;
            }
            if (Enum.TryParse(classicChartAxis.MinorTickMarks.ToString(), out Chart.TickMark minorTicks))
            {
                classicAxisStyle.MinorTicks = minorTicks;
            }
            // Checked in order: log scale first, then a Scalar category axis gets Ordinal, then a
            // percent-stacked value axis gets Percentage. Otherwise the default scale remains.
            if (classicChartAxis.LogScale)
            {
                classicAxisStyle.Scale = Chart.ValueScaleType.Logarithmic;
            }
            else if (classicChartAxis.Scalar && isCategoryAxis)
            {
                classicAxisStyle.Scale = Chart.ValueScaleType.Ordinal;
            }
            else if (!isCategoryAxis && ChartSubtypeValidation.AllowsPercentStacked(chart, dvChartSubtype))
            {
                classicAxisStyle.Scale = Chart.ValueScaleType.Percentage;
            }
            ChartTextHelpers.CopyTextStyle(classicAxisStyle.LabelStyle, classicChartAxis.Style);

            return classicAxisStyle;
        }

        /// <summary>
        /// Treats null, empty, "inherit" and "inherited" (any letter case) as unset and returns the
        /// empty expression. Any other value is returned unchanged.
        /// </summary>
        private static ExpressionInfo RemoveInheritValue(ExpressionInfo value)
        {
            if (string.IsNullOrEmpty(value) || 
                string.Equals(value, "inherit", StringComparison.OrdinalIgnoreCase) || 
                string.Equals(value, "inherited", StringComparison.OrdinalIgnoreCase))
            {
                return ExpressionInfo.EmptyString;
            }
            return value;
        }

        /// <summary>
        /// A reversed value axis moves the category axis to the far side.
        /// </summary>
        private static Chart.AxisPosition GetCategoryOrSeriesPosition(bool reverse)
        {
            return reverse ? Chart.AxisPosition.Far : Chart.AxisPosition.Near;
        }

        /// <summary>
        /// Not reversed: Min location goes Far and any other location goes Near. Reversed: Min
        /// location goes Near and any other location goes Far.
        /// </summary>
        private static Chart.AxisPosition GetValuePosition(bool reverse, Model.Axis.AxisLocation location)
        {
            if (reverse)
                return location == Model.Axis.AxisLocation.Min ? Chart.AxisPosition.Near : Chart.AxisPosition.Far;
            return location == Model.Axis.AxisLocation.Min ? Chart.AxisPosition.Far : Chart.AxisPosition.Near;
        }

        /// <summary>
        /// Applies one classic legend to a legend series, with orientation and position taken from
        /// lookup tables. The same classic style is used for both the text and title styles, and
        /// Hidden is the inverse of Visible.
        /// </summary>
        private static void CopyLegendStyle(Chart.LegendSeries d2dLegendSeries, Model.Legend classicChartLegend)
        {
            var orientation = ChartTypeMappings.ClassicLegendLayoutToDvOrientation[classicChartLegend.Layout];
            var position = ChartTypeMappings.LegendPositionToDvPosition[classicChartLegend.Position];
            d2dLegendSeries.Style = classicChartLegend.Style.Clone();
            d2dLegendSeries.Orientation = orientation;
            d2dLegendSeries.Position = position;
            d2dLegendSeries.Hidden = !classicChartLegend.Visible;
            ChartTextHelpers.CopyTextStyle(d2dLegendSeries.TextStyle, classicChartLegend.Style);
            ChartTextHelpers.CopyTextStyle(d2dLegendSeries.TitleStyle, classicChartLegend.Style);
        }

        /// <summary>
        /// False only for Pie, Funnel and Pyramid plot types.
        /// </summary>
        private static bool SupportsCategoryGroupings(Chart.PlotType plotType)
        {
            return plotType != Chart.PlotType.Pie
                   && plotType != Chart.PlotType.Funnel
                   && plotType != Chart.PlotType.Pyramid;
        }

        /// <summary>
        /// Excludes the same three stock-style plot types as SupportsSeriesGroupings.
        /// </summary>
        private static bool SupportsColorSeries(Chart.PlotType plotType)
        {
            return plotType != Chart.PlotType.Candlestick
                   && plotType != Chart.PlotType.HighLowOpenClose
                   && plotType != Chart.PlotType.HighLowClose;
        }

        /// <summary>
        /// False only for Candlestick, HighLowOpenClose and HighLowClose plot types.
        /// </summary>
        private static bool SupportsSeriesGroupings(Chart.PlotType plotType)
        {
            return plotType != Chart.PlotType.Candlestick
                   && plotType != Chart.PlotType.HighLowOpenClose
                   && plotType != Chart.PlotType.HighLowClose;
        }
    }
}
