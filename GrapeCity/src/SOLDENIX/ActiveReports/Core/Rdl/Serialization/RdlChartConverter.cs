/*
 * Converts an RDL chart definition into a DV chart: palette, common report-item properties, title,
 * one or more plots, a plot area with one category and one value axis, per-type legends and a
 * global legend. ConvertToDV drives the whole process and returns null when the chart has an
 * unsupported series or any step throws. Each plot is built from its first series; later series in
 * the same group only add value encodings. The first data point of a series supplies that plot's
 * style, marker, tooltip and label settings. Plots must exist before ConvertPlotArea runs, because
 * both axes list every plot by name.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Axis = GrapeCity.ActiveReports.PageReportModel.DV.Axis;
using PlotArea = GrapeCity.ActiveReports.PageReportModel.DV.PlotArea;
using ClippingMode = GrapeCity.DataVisualization.Options.ClippingMode;
using AxisMode = GrapeCity.DataVisualization.Options.AxisMode;
using ShowNulls = GrapeCity.DataVisualization.Options.ShowNulls;
using LineAspect = GrapeCity.DataVisualization.Options.LineAspect;
using TextPosition = GrapeCity.DataVisualization.Options.TextPosition;
using AxisType = GrapeCity.DataVisualization.Options.AxisType;
using TickMark = GrapeCity.DataVisualization.Options.TickMark;
using AxisPosition = GrapeCity.DataVisualization.Options.AxisPosition;
using ValueScaleType = GrapeCity.DataVisualization.Options.ValueScaleType;
using HAlign = GrapeCity.DataVisualization.Options.HAlign;
using LegendType = GrapeCity.DataVisualization.Options.LegendType;
using Orientation = GrapeCity.DataVisualization.Chart.Orientation;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	using Border = GrapeCity.ActiveReports.PageReportModel.Border;
    /// <summary>
    /// Stateless converter; every method works only on the RDL and DV objects passed to it.
    /// </summary>
    internal static class RdlChartConverter
    {
        /// <summary>
        /// Returns null rather than throwing, because the catch block also swallows the exception
        /// thrown for unsupported charts. Callers must treat null as "cannot convert".
        /// </summary>
        public static global::GrapeCity.ActiveReports.PageReportModel.DV.Chart ConvertToDV(ChartDefinition chart)
        {
            try
            {
                // Checks the whole series collection first, so no DV object is built for a chart
                // that cannot be converted.
                if (!CanConvertRdlChartToRdlxChart(chart))
                    throw new Exception("Current RDL Chart cannot be converted to RDLX chart");
                // The order of the following steps matters: plots are added before
                // ConvertPlotArea, which reads dvChart.Plots to attach plot names to the axes.
                var dvChart = new GrapeCity.ActiveReports.PageReportModel.DV.Chart();
                ConvertPalette(dvChart, chart);
                ConvertCommonProperties(dvChart, chart);
                ConvertTitle(dvChart, chart);
                // Gives the plot names Plot0, Plot1, and so on. In the single-plot path it stays
                // at 0.
                int plotNumber = 0;
                // When every series maps to a "one figure" chart type, all series share one plot,
                // and each series after the first adds another value encoding to it.
                if (chart.ChartData.ChartSeriesCollection.All(series => ChartTypeMapper.IsOneFigure(ChartTypeMapper.GetInfo(series.Type, series.Subtype))))
                {
                    var plot = ConvertSeriesToPlot(chart, chart.ChartData.ChartSeriesCollection, plotNumber);
                    // Two or more series in one plot need their value columns unpivoted into rows,
                    // except for Gantt plots. For example, three Line series give UnpivotData =
                    // true, and a single series gives false.
                    bool dataArrayWillBeMerged = chart.ChartData.ChartSeriesCollection.Count() > 1 &&
                                                 plot.PlotChartType != PlotChartType.Gantt;
                    plot.Config.UnpivotData = dataArrayWillBeMerged;
                    dvChart.Plots.Add(plot);
                }
                else
                {
                    // The LINQ query is lazy and is only enumerated by the second foreach. It
                    // groups the series whose subtype contains "Stacked" by their Type, despite
                    // the variable name.
                    var nonStackableSeriesGroups = chart.ChartData.ChartSeriesCollection.Where(series => series.Subtype.Contains("Stacked")).GroupBy(series => series.Type);
                    // Series without "Stacked" in the subtype get one plot per distinct Type, and
                    // these plots come before the stacked groups. For example, Column, Line and
                    // StackedColumn series give Plot0 (Column), Plot1 (Line) and Plot2
                    // (StackedColumn), assuming each subtype string matches its name.
                    foreach (var group in chart.ChartData.ChartSeriesCollection.Where(series => !series.Subtype.Contains("Stacked")).GroupBy(series => series.Type))
                    {
                        var plot = ConvertSeriesToPlot(chart, group, plotNumber);
                        dvChart.Plots.Add(plot);
                        plotNumber++;
                    }
                    // Each stacked group becomes one plot. Unpivoting is switched on only when the
                    // group holds more than one series, so the values stack within the plot.
                    foreach (var group in nonStackableSeriesGroups)
                    {
                        bool dataArrayWillBeMerged = group.Count() > 1;
                        var plot = ConvertSeriesToPlot(chart, group, plotNumber);
                        plot.Config.UnpivotData = dataArrayWillBeMerged;
                        dvChart.Plots.Add(plot);
                        plotNumber++;
                    }
                }
                // Must follow plot creation: ConvertPlotArea attaches every current plot name to
                // both axes.
                dvChart.PlotArea = ConvertPlotArea(dvChart, chart);
                dvChart.PlotArea.Legends.AddRange(ConvertLegends(dvChart, chart));
                // Only the first RDL legend is used for the global legend. When the chart has
                // none, ConvertLegend receives null and produces a hidden legend.
                dvChart.Legend = ConvertLegend(chart.Legends.FirstOrDefault());
                return dvChart;
            }
            catch
            {
                return null;
            }

        }
        /// <summary>
        /// Chart is not convertible when any of series uses figure not supported by both rdl and dv
        /// </summary>
        private static bool CanConvertRdlChartToRdlxChart(ChartDefinition by)
        {
            // Starts as true and is only ever set to false, so a single unsupported series makes
            // the whole chart unconvertible.
            bool canConvert = true;
            foreach (var series in by.ChartData.ChartSeriesCollection)
            {
                // Cases that "continue" leave the series accepted. Only a "break" out of the
                // switch reaches the assignment below the switch.
                switch (series.Subtype)
                {
                    case "Smooth":
                    case "Column":
                    case "Plain":
                    case "":
                        {
                            // The Smooth, Column, Plain and empty subtypes are fine for every type
                            // except Range. A Range series with one of these subtypes breaks out
                            // and is rejected.
                            if (series.Type != "Range")
                                continue;
                            break;
                        }
                    // These subtypes are always rejected, whatever the series Type is.
                    case "Sunburst":
                    case "ErrorBar":
                    case "TreeMap":
                    case "Map":
                        {
                            canConvert = false;
                            continue;
                        }
                    default:
                        continue;
                }
                // Reached only from the break for a Range series with a Smooth, Column, Plain or
                // empty subtype.
                canConvert = false;
            }
            return canConvert;
        }

        /// <summary>
        /// Converts Series to DynamicVisuals Plot, uses first series as "base" for all general properties
        /// </summary>
        public static Plot ConvertSeriesToPlot(ChartDefinition chart, IEnumerable<ChartSeries2> series, int plotNumber)
        {
            // Stays null when the series sequence is empty, so callers get null for an empty
            // group.
            Plot plot = null;
            foreach (var singleSeries in series)
            {
                // Config, category, details, color and size all come from the first series. Later
                // series contribute value encodings only.
                if (plot == null)
                {
                    plot = ConvertSingleSeries(chart, singleSeries, plotNumber);
                }
                else
                {
                    // Appends to the existing Values collection, so value encodings appear in
                    // series order.
                    plot.Encodings.Values.AddRange(GetValueEncodings(chart, singleSeries));
                }
            }
            return plot;
        }

        /// <summary>
        /// Builds a complete plot from one series. The plot type, the encodings it supports and its
        /// config all derive from the ChartTypeInfo that matches the series type and subtype.
        /// </summary>
        private static Plot ConvertSingleSeries(ChartDefinition by, ChartSeries2 series, int plotNumber)
        {
            // The type/subtype pair selects the DV chart type. Its Supports* checks decide whether
            // category, details and color encodings are filled or left empty.
            var seriesInfo = ChartTypeMapper.GetInfo(series.Type, series.Subtype);
            var plot = new Plot()
            {
                Config = GetPlotConfig(by, series, seriesInfo),
                Encodings =
                {
                    Values = GetValueEncodings(by, series),
                    Category =
                        seriesInfo.SupportsCategoryEncoding() ?
                        GetCategoryEncoding(by) :
                        new ValueAggregateEncoding.CategoryEncoding(),
                    Details =
                        seriesInfo.SupportsDetailsEncoding() ?
                        GetSeriesHierarchy(by, seriesInfo) :
                        new Collection<ValueAggregateEncoding.DetailEncoding>()
                },
                Name = $"Plot{plotNumber}",
                Type = seriesInfo.Type,
                PlotChartType = seriesInfo.PlotChartType,
                PlotChartSubtype = seriesInfo.PlotChartSubType
            };
            // Runs after the config is created, because it writes into the BarOption object owned
            // by plot.Config.
            ApplyBarOptionsFromSubtype(plot.Config.Bar, series.Subtype);
            //Color and Size series
            if (seriesInfo.SupportsColorEncoding())
            {
                // Without a details encoding, color is driven by the VALUESNAME field with no
                // aggregation.
                string colorField = "VALUESNAME";
                AggregateType aggregationType = AggregateType.None;
                // When a details encoding exists, color uses the first item of the first detail
                // field as an expression string, with List aggregation. This casts the item Value
                // to string.
                if (plot.Encodings.Details.Any() && plot.Encodings.Details[0].Field.Items.Any())
                {
                    colorField = (string)plot.Encodings.Details[0].Field.Items[0].Value;
                    aggregationType = AggregateType.List;
                }
                plot.Encodings.Color = new ValueAggregateEncoding.AggregateEncoding()
                {
                    Aggregate = aggregationType,
                    Field = new SimpleField()
                    {
                        Items = new Collection<FieldItem>()
                        {
                            new FieldItem(ExpressionInfo.Parse(colorField))
                        }
                    }
                };
            }
            // Bubble plots size their points by the Size value of the first data point. A series
            // with no data points would throw here, and ConvertToDV would then return null.
            if (series.Subtype == "Bubble")
            {
                plot.Encodings.Size = new ValueAggregateEncoding.AggregateEncoding()
                {
                    Field = new SimpleField()
                    {
                        Items = new Collection<FieldItem>()
                        {
                            new FieldItem(series.DataPoints[0].ChartDataPointValues.Size),
                        }
                    }
                };
            }
            // Applied last so that chart-type defaults see the fully populated plot.
            PlotStyleDefaults.CorrectPlotDefaults(plot);
            return plot;
        }

        /// <summary>
        /// Fixed defaults come first. The first data point, when present, acts as the template for
        /// style, markers, tooltip and labels for the whole plot.
        /// </summary>
        private static PlotConfig GetPlotConfig(ChartDefinition by, ChartSeries2 series, ChartTypeInfo seriesInfo)
        {
            string type = series.Type;
            string seriesSubtype = series.Subtype;

            // Subtype substrings control pie shape: "ExplodedDoughnut" matches both checks and
            // gives Offset 0.2 with InnerRadius 0.5, while "Pie" gives 0 and 0. The sweep is
            // always a full 360 degrees starting at angle 0.
            var result = new PlotConfig
            {
                ClippingMode = ClippingMode.Clip,
                Offset = seriesSubtype.Contains("Exploded") ? 0.2 : 0,
                InnerRadius = seriesSubtype.Contains("Doughnut") ? 0.5 : 0,
                AxisMode = seriesInfo.IsRadial() ? AxisMode.Radial : AxisMode.Polygonal,
                ShowNulls = ShowNulls.Gaps,
                StartAngle = 0,
                SwapAxes = UseSwappedAxes(seriesInfo),
                Sweep =360,
            };
            // With no data points, the plot keeps only the defaults above, with no style, symbols,
            // tooltip or text config.
            if (series.DataPoints.Count > 0)
            {
                result.Action = series.DataPoints[0].Action;
                result.Style = series.DataPoints[0].Style;
                result.Style.BackgroundColor = series.DataPoints[0].Style.Color;
                // Symbols are shown for any marker type except the literal "None".
                result.Symbols = series.DataPoints[0].Marker.Type != (ExpressionInfo)"None";
                // Maps RDL marker names to DV shapes. Square and Auto both become Box, Circle
                // becomes the DV Auto shape, and any unlisted name also falls back to Auto.
                switch (series.DataPoints[0].Marker.Type.ToString())
                {
                    case "Square":
                    case "Auto":
                        result.SymbolShape = SymbolShape.Box;
                        break;
                    case "Circle":
                        result.SymbolShape = SymbolShape.Auto;
                        break;
                    case "Diamond":
                        result.SymbolShape = SymbolShape.Diamond;
                        break;
                    case "Triangle":
                        result.SymbolShape = SymbolShape.Triangle;
                        break;
                    case "Cross":
                        result.SymbolShape = SymbolShape.X;
                        break;
                    default:
                        result.SymbolShape = SymbolShape.Auto;
                        break;
                }
                result.SymbolStyle = series.DataPoints[0].Marker.Style;
                result.SymbolStyle.BorderStyle.Default = ExpressionInfo.Parse("Solid");
                result.SymbolStyle.BorderWidth.Default = series.DataPoints[0].Marker.Style.Border.Width;
                result.SymbolStyle.BackgroundColor = series.DataPoints[0].Marker.Style.Color;
                // A spline line aspect needs both the Line type and the Smooth subtype. A Smooth
                // Area series stays Default.
                bool isSpline = seriesSubtype == "Smooth" && type == "Line";
                result.LineAspect = isSpline ? LineAspect.Spline : LineAspect.Default;
                // Any non-empty tooltip turns the DV tooltip on. The template shows the value
                // field, not the RDL tooltip expression.
                if (!series.DataPoints[0].ToolTip.IsEmptyString)
                {
                    result.Tooltip = new TooltipConfig()
                    {
                        Template = "{valueField.value}"
                    };
                }
                // A text config is created whenever a data label object exists, even one that is
                // invisible. In that case the template stays empty, so no text is printed.
                if (series.DataPoints[0].ChartDataLabel != null)
                {
                    string template = "";
                    // Labels print the value only when the label has a value and Visible parses as
                    // true. A Visible expression such as "=Fields!..." falls back to false.
                    if (!series.DataPoints[0].ChartDataLabel.Value.IsEmptyString &&
                        ToBool(series.DataPoints[0].ChartDataLabel.Visible, false))
                    {
                        template = "{valueField.value}";
                    }
                    // The connecting line is a 1pt black solid border for Pie/Doughnut subtypes
                    // and has border style None for all others.
                    result.Text = new TextConfig
                    {
                        Style = series.DataPoints[0].ChartDataLabel.Style,
                        Template = template,
                        TextPosition = TextPosition.Auto,
                        ConnectingLine = new Style()
                        {
                            Border = new Border()
                            {
                                Color = ExpressionInfo.Parse("Black"),
                                Width = ExpressionInfo.Parse("1pt"),
                                Style = seriesSubtype.Contains("Pie") || seriesSubtype.Contains("Doughnut")
                                    ? ExpressionInfo.Parse("Solid")
                                    : ExpressionInfo.Parse("None")
                            }
                        }
                    };
                }
            }
            return result;
        }
        /// <summary>
        /// Returns true for radar, Gantt and Bar plot types, whose DV axes are swapped relative to
        /// the default orientation.
        /// </summary>
        public static bool UseSwappedAxes(ChartTypeInfo seriesInfo)
        {
            return (seriesInfo.PlotChartType == PlotChartType.RadarArea ||
                   seriesInfo.PlotChartType == PlotChartType.RadarLine ||
                   seriesInfo.PlotChartType == PlotChartType.Gantt ||
                   seriesInfo.PlotChartType == PlotChartType.Bar);
        }
        /// <summary>
        /// Sets the width geometry of the bar option from the subtype. Pyramid narrows from 0.9 at
        /// the bottom to 0 at the top, and Funnel goes from 0.9 at the top to 0.3 at the bottom.
        /// </summary>
        private static void ApplyBarOptionsFromSubtype(BarOption barOption, string seriesSubtype)
        {
            switch (seriesSubtype)
            {
                case "Pyramid":
                    barOption.BottomWidth = 0.9;
                    barOption.NeckHeight = 0;
                    barOption.Overlap = 0;
                    barOption.TopWidth = 0;
                    barOption.Width = 0;
                    break;
                case "Funnel":
                    barOption.BottomWidth = 0.3;
                    barOption.NeckHeight = 0;
                    barOption.Overlap = 0;
                    barOption.TopWidth = 0.9;
                    barOption.Width = 0.9;
                    break;
                // Pie-like subtypes only set Width to 1 and leave the other bar fields untouched.
                case "Pie":
                case "Doughnut":
                case "ExplodedDoughnut":
                case "ExplodedPie":
                    barOption.Width = 1;
                    break;
                // Every other subtype gets a uniform width of 0.55 with NeckHeight 1.
                default:
                    barOption.BottomWidth = 0.55;
                    barOption.NeckHeight = 1;
                    barOption.Overlap = 0;
                    barOption.TopWidth = 0.55;
                    barOption.Width = 0.55;
                    break;
            }
        }
        #region Plot Area
        /// <summary>
        /// Builds the axes from the first chart area's first category axis and first value axis.
        /// Any other chart areas or axes are ignored.
        /// </summary>
        private static PlotArea ConvertPlotArea(GrapeCity.ActiveReports.PageReportModel.DV.Chart by, ChartDefinition cb)
        {
            // Any series with a Percent, Pie or Doughnut subtype switches the value axis to a
            // percentage scale with a "p0" default format.
            bool containsBarChart = cb.ChartData.ChartSeriesCollection.Where(series => series.Subtype.Contains("Percent") || series.Subtype.Contains("Pie") || series.Subtype.Contains("Doughnut")).Any();

            var plotArea = new GrapeCity.ActiveReports.PageReportModel.DV.PlotArea();
            plotArea.SetDefault();
            // The category axis never receives the percentage flag, so it can never get the
            // percentage scale.
            var categoryAxis = ConvertAxis(by, cb, cb.ChartAreas[0].CategoryAxes[0], true, false);
            // Each axis lists every plot name, so all plots share the same pair of axes.
            categoryAxis.Plots.AddRange(by.Plots.Select(_ => _.Name));
            plotArea.Axes.Add(categoryAxis);
            var valueAxis = ConvertAxis(by, cb, cb.ChartAreas[0].ValueAxes[0], false, containsBarChart);
            valueAxis.Plots.AddRange(by.Plots.Select(_ => _.Name));
            plotArea.Axes.Add(valueAxis);
            plotArea.Style = cb.ChartAreas[0].Style;
            return plotArea;
        }

        /// <summary>
        /// Builds the DV axis from the chart's default axis and then overwrites it field by field.
        /// Unparseable RDL text falls back to fixed defaults instead of failing.
        /// </summary>
        private static Axis ConvertAxis(GrapeCity.ActiveReports.PageReportModel.DV.Chart by, ChartDefinition cb, ChartAxis axiscb, bool isCategory, bool containsBarChart)
        {
            ExpressionInfo formatString = ReadAxisFormatString(axiscb.Style.Format);
            // A percentage value axis with no explicit format gets "p0". An explicit format such
            // as "n2" is kept as is.
            ExpressionInfo formatStringWithPercent = containsBarChart && !isCategory && formatString.IsEmptyString ? ExpressionInfo.Parse("p0") : (ExpressionInfo)formatString;

            var result = by.CreateAxis();
            result.Type = isCategory ? AxisType.X : AxisType.Y;
            result.AxisLine = ToBool(axiscb.Visible, true);
            result.Format = formatStringWithPercent;
            result.LabelStyle = new Style();
            result.Labels = !ToBool(axiscb.HideLabels, false) && ToBool(axiscb.Visible, true);
            // Text that does not parse falls back to a log base of 10 and a label angle of 0.
            result.LogBase = double.TryParse((string)axiscb.LogBase, out double logBase) ? logBase : 10;
            result.LabelAngle = int.TryParse((string)axiscb.LabelsAngle, out int labelsAngle) ? labelsAngle : 0;
            result.MajorGrid = ToBool(axiscb.MajorGridLines.Enabled, true);
            result.MajorGridStyle = axiscb.MajorGridLines.Style;
            result.MajorTicks = Enum.TryParse((string)axiscb.MajorTickMarks.Type, out TickMark majorTickType) ? majorTickType : TickMark.Outside;
            // Enabled grid lines replace their border with the default line style, based on the
            // RDL border.
            if (result.MajorGrid) result.MajorGridStyle.Border = PlotStyleDefaults.GetDefaultLineStyle(result.MajorGridStyle.Border);
            // Tick lengths are read as whole points. For example "5" becomes "5pt", while "5pt" or
            // an empty value fails int parsing and gives 4pt (major) or 2pt (minor).
            result.MajorTickSize = int.TryParse((string)axiscb.MajorTickMarks.Length, out int axisMajorTicksLength) ? ExpressionInfo.Parse(axisMajorTicksLength + "pt") : ExpressionInfo.Parse("4pt");
            result.MajorTickStyle = axiscb.MajorTickMarks.Style;
            // An RDL value of "NaN" means "not set", so the DV axis default stays. Null also
            // counts as set here and is copied through.
            result.MajorUnit = IsNaN(axiscb.Interval) ? result.MajorUnit : axiscb.Interval;
            result.Max = IsNaN(axiscb.Max) ? result.Max : axiscb.Max;
            result.MinorGrid = ToBool(axiscb.MinorGridLines.Enabled, false);
            result.MinorGridStyle = axiscb.MinorGridLines.Style;
            result.MinorTicks = Enum.TryParse((string)axiscb.MinorTickMarks.Type, out TickMark minorTickType) ? minorTickType : TickMark.Outside;
            if (result.MinorGrid) result.MinorGridStyle.Border = PlotStyleDefaults.GetDefaultLineStyle(result.MinorGridStyle.Border);
            result.MinorTickSize = int.TryParse((string)axiscb.MinorTickMarks.Length, out int axisMinorTicksLength) ? ExpressionInfo.Parse(axisMinorTicksLength + "pt") : ExpressionInfo.Parse("2pt");
            result.MinorTickStyle = axiscb.MinorTickMarks.Style;
            result.MinorUnit = axiscb.MinorGridLines.Interval;
            result.Min = IsNaN(axiscb.Min) ? result.Min : axiscb.Min;
            result.Origin = IsNaN(axiscb.CrossAt) ? result.Origin : axiscb.CrossAt;
            result.Reversed = ToBool(axiscb.Reverse, false);
            // Any non-empty Location gives AxisPosition.None. Only an empty location keeps the
            // axis at Near.
            result.Position = string.IsNullOrEmpty(axiscb.Location) ? AxisPosition.Near : AxisPosition.None;
            result.Style = axiscb.Style;
            result.Title = axiscb.Title.Caption;
            result.TitleStyle = axiscb.Title.Style;
            result.LineStyle.Border = axiscb.Style.Border;
            // Parses the string form of the tick-mark object itself. When that succeeds, it
            // overrides the Type-based value set above.
            if (Enum.TryParse(axiscb.MajorTickMarks.ToString(), out TickMark majorTick))
            {
                result.MajorTicks = majorTick;
            }
            if (Enum.TryParse(axiscb.MinorTickMarks.ToString(), out TickMark minorTick))
            {
                result.MinorTicks = minorTick;
            }
            // Priority order: a log scale wins, then the category axis is ordinal, then a value
            // axis in a percentage chart, and otherwise linear.
            if (ToBool(axiscb.LogScale, false))
            {
                result.Scale = ValueScaleType.Logarithmic;
            }
            else if (isCategory)
            {
                result.Scale = ValueScaleType.Ordinal;
            }
            else if (!isCategory && containsBarChart)
            {
                result.Scale = ValueScaleType.Percentage;
            }
            else
            {
                result.Scale = ValueScaleType.Linear;
            }
            // Copies only the font and text properties of the axis style into the text and label
            // styles.
            ApplyStylesToFonts(result.TextStyle, axiscb.Style);
            ApplyStylesToFonts(result.LabelStyle, axiscb.Style);
            return result;
        }
        #endregion
        #region Palette
        /// <summary>
        /// A palette value of "Custom" copies the custom colors in order. Any other value is
        /// matched case-insensitively against the ChartPalette names, and an unknown name leaves
        /// the DV default palette in place.
        /// </summary>
        public static void ConvertPalette(GrapeCity.ActiveReports.PageReportModel.DV.Chart dvChart, ChartDefinition chart)
        {
            if (chart.Palette == (ExpressionInfo)"Custom")
            {
                dvChart.Palette = ChartPalette.Custom;
                dvChart.CustomPalette = new ExpressionInfoCollection();
                chart.CustomPaletteColors.ForEach(rdlColor =>
                {
                    dvChart.CustomPalette.Add(rdlColor);
                });
            }
            else
            {
                if (Enum.TryParse((string)chart.Palette, true, out ChartPalette cp))
                {
                    dvChart.Palette = cp;
                }
            }
        }
        #endregion
        #region Chart layout settings
        /// <summary>
        /// Copies report-item properties directly and maps the single RDL break location onto the
        /// two DV page-break flags.
        /// </summary>
        private static void ConvertCommonProperties(GrapeCity.ActiveReports.PageReportModel.DV.Chart by, ChartDefinition cb)
        {
            by.Bookmark = cb.Bookmark;
            by.DataElementName = cb.DataElementName;
            by.DataElementOutput = cb.DataElementOutput;
            by.Height = cb.Height;
            by.Label = cb.Label;
            by.Left = cb.Left;
            by.Name = cb.Name;
            by.Style = cb.Style;
            by.ToolTip = cb.ToolTip;
            by.Top = cb.Top;
            by.Visibility = cb.Visibility;
            by.Width = cb.Width;
            by.ZIndex =
           cb.ZIndex;
            by.DataSetName = cb.DataSetName;
            by.PageBreakAtStart = cb.PageBreak.BreakLocation == global::GrapeCity.ActiveReports.PageReportModel.BreakLocation.Start;
            by.PageBreakAtEnd =
                                  cb.PageBreak.BreakLocation == global::GrapeCity.ActiveReports.PageReportModel.BreakLocation.End;
            // StartAndEnd matches neither comparison above, so both flags are set explicitly here.
            if (cb.PageBreak.BreakLocation == global::GrapeCity.ActiveReports.PageReportModel.BreakLocation.StartAndEnd)
            {
                by.PageBreakAtStart = by.PageBreakAtEnd = true;
            }
            by.NoRows = cb.ChartNoDataMessage.Caption;
            // Only the no-data message's font properties go onto the chart style, overwriting the
            // text properties copied from the chart style above.
            ApplyStylesToFonts(by.Style, cb.ChartNoDataMessage.Style);
        }

        /// <summary>
        /// Creates the header from the RDL title caption and style, and derives its horizontal
        /// alignment from the position text.
        /// </summary>
        private static void ConvertTitle(GrapeCity.ActiveReports.PageReportModel.DV.Chart by, ChartDefinition cb)
        {
            var header = by.CreateHeader();
            header.Title = cb.Title.Caption;
            header.Style = cb.Title.Style;
            
            // Checks Center first, then Left, and treats everything else as Right. For example
            // "TopLeft" gives Left, "BottomCenter" gives Center, and "TopRight" gives Right.
            header.HAlign = !cb.Title.Position.ToString().Contains("Center") ?
                !cb.Title.Position.ToString().Contains("Left") ? HAlign.Right : HAlign.Left
                : HAlign.Center;

            ApplyStylesToFonts(header.TextStyle, cb.Title.Style);
            by.Header = header;
        }
        #endregion
        #region Value and Category encodings
        /// <summary>
        /// Returns at most one value encoding, built from the first data point's value expressions.
        /// The field shape depends on the series type, and DataPoints must be non-empty.
        /// </summary>
        private static Collection<ValueAggregateEncoding> GetValueEncodings(ChartDefinition by, ChartSeries2 cb)
        {
            var results = new Collection<ValueAggregateEncoding>();
            var result = new ValueAggregateEncoding();
            switch (cb.Type)
            {
                // Financial Range subtypes map Low, High, Start and End onto low, high, open and
                // close. A missing value becomes an empty expression.
                case "Range":
                    if (cb.Subtype == "Stock" || cb.Subtype == "BoxPlot" || cb.Subtype == "Candlestick")
                    {
                        var dict = new Dictionary<string, FieldItem>() {
                                { "low", new FieldItem(cb.DataPoints[0].ChartDataPointValues.Low ?? ExpressionInfo.EmptyString) },
                                { "high", new FieldItem(cb.DataPoints[0].ChartDataPointValues.High ?? ExpressionInfo.EmptyString) },
                                { "open", new FieldItem(cb.DataPoints[0].ChartDataPointValues.Start ?? ExpressionInfo.EmptyString) },
                                { "close", new FieldItem(cb.DataPoints[0].ChartDataPointValues.End ?? ExpressionInfo.EmptyString) }
                            };
                        result.Field = new ComplexField()
                        {
                            Items = dict
                        };
                    }
                    // Range Bar uses a lower/upper pair. Any other Range subtype still adds an
                    // encoding, but with no field assigned here.
                    if (cb.Subtype == "Bar")
                    {
                        result.Field = new ComplexField()
                        {
                            Items =
                            {
                                { "lower", new FieldItem(cb.DataPoints[0].ChartDataPointValues.Low ?? ExpressionInfo.EmptyString) },
                                { "upper", new FieldItem(cb.DataPoints[0].ChartDataPointValues.High ?? ExpressionInfo.EmptyString) }
                            }
                        };
                    }
                    // Added for every Range subtype, whichever branch set the field.
                    results.Add(result);
                    break;
                // Scatter keeps X and Y as two items of one simple field, in that order.
                case "Scatter":
                    result.Field = new SimpleField()
                    {
                        Items = new Collection<FieldItem>()
                        {
                                new FieldItem(cb.DataPoints[0].ChartDataPointValues.X ?? ExpressionInfo.EmptyString),
                                new FieldItem(cb.DataPoints[0].ChartDataPointValues.Y ?? ExpressionInfo.EmptyString),
                        }
                    };
                    results.Add(result);
                    break;
                // Polar uses only the Y value.
                case "Polar":
                    result.Field = new SimpleField()
                    {
                        Items = new Collection<FieldItem>()
                        {
                                new FieldItem(cb.DataPoints[0].ChartDataPointValues.Y ?? ExpressionInfo.EmptyString),
                        }
                    };
                    results.Add(result);
                    break;
                // For any other type, a null Y value leaves the collection empty, so the plot gets
                // no value encoding for that series.
                default:
                    if (cb.DataPoints[0].ChartDataPointValues.Y != null)
                    {
                        result.Field = new SimpleField()
                        {
                            Items = new Collection<FieldItem>()
                            {
                                    new FieldItem(cb.DataPoints[0].ChartDataPointValues.Y ?? ExpressionInfo.EmptyString),
                            }
                        };
                        results.Add(result);
                    }
                    break;
            }
            return results;
        }

        /// <summary>
        /// Builds detail encodings from the grouping expressions. Category-capable chart types get
        /// one detail per series group expression. Other chart types get a single detail that
        /// merges series and category groups.
        /// </summary>
        private static Collection<ValueAggregateEncoding.DetailEncoding> GetSeriesHierarchy(ChartDefinition by, ChartTypeInfo dvChartType)
        {
            var result = new Collection<ValueAggregateEncoding.DetailEncoding>();

            // This branch tolerates a missing hierarchy or grouping through null checks. The else
            // branch below does not.
            if (dvChartType.SupportsCategoryEncoding())
            {
                by.ChartSeriesHierarchy?.ChartMembers?.ForEach(series =>
                {
                    // All detail encodings of one series member share that member's first sort
                    // expression. Without one, sorting is None.
                    var sorting = series.SortExpressions.FirstOrDefault();
                    series.Grouping?.GroupExpressions.ForEach(_ =>
                    {
                        result.Add(new ValueAggregateEncoding.DetailEncoding()
                        {
                            Field = new SimpleField() { Items = new Collection<FieldItem>().AddRange(new FieldItem[] { new FieldItem(_) }) },
                            Group = dvChartType.DetailGroupType,
                            SortingField = sorting?.Value ?? ExpressionInfo.EmptyString,
                            Sort = sorting != null ? SortDirectionMapper.SortByDirectionToDVSortType[sorting.Direction] : SortType.None,
                            SortingAggregate = sorting != null ? GetAggregateType(sorting.Value.ToString()) : AggregateType.None
                        }
                        ); //add all fields with same information, as they should be on the same level but grouped separately for some reason
                    });
                });
            }
            else
            {
                // Series group expressions come first, then category group expressions, all in one
                // field. For example, series group Region and category group Year give the items
                // [Region, Year].
                var fields = new Collection<FieldItem>().AddRange(
                    by.ChartSeriesHierarchy.ChartMembers.SelectMany(series => series.Grouping.GroupExpressions.Select(_ => new FieldItem(_)))
                    .Concat(by.ChartCategoryHierarchy.ChartMembers.SelectMany(category => category.Grouping.GroupExpressions.Select(_ => new FieldItem(_)))));
                var sortExpressions = by.ChartSeriesHierarchy.ChartMembers.SelectMany(series => series.SortExpressions)
                    .Concat(by.ChartCategoryHierarchy.ChartMembers.SelectMany(category => category.SortExpressions));
                // An empty merged field adds no detail. The sort falls back to the chart type's
                // default when there are no sort expressions.
                if (fields.Count > 0)
                    result.Add(new ValueAggregateEncoding.DetailEncoding()
                    {
                        Field = new SimpleField() { Items = fields },
                        Group = dvChartType.DetailGroupType,
                        SortingField = sortExpressions.Any() ? sortExpressions.First().Value : ExpressionInfo.EmptyString,
                        Sort = sortExpressions.Any() ? SortDirectionMapper.SortByDirectionToDVSortType[sortExpressions.First().Direction] : dvChartType.DefaultSortType,
                        SortingAggregate = sortExpressions.Any() ? GetAggregateType(sortExpressions.First().Value.ToString()) : AggregateType.None
                    });
            }
            return result;

        }

        /// <summary>
        /// Collects category group expressions level by level and takes sorting from the first
        /// top-level member that has any sort expression.
        /// </summary>
        private static ValueAggregateEncoding.CategoryEncoding GetCategoryEncoding(ChartDefinition by)
        {
            var encoding = new ValueAggregateEncoding.CategoryEncoding();
            // Fields are appended to the encoding, which the method created empty just above.
            PopulateEncoding(encoding, by.ChartCategoryHierarchy.ChartMembers);
            // Only top-level members are searched, so sort expressions on nested members are
            // ignored.
            var hierarchyMemberWithSortingExpression =
                by.ChartCategoryHierarchy.ChartMembers.FirstOrDefault(_ => _.SortExpressions != null && _.SortExpressions.Count > 0);
            if (hierarchyMemberWithSortingExpression != null)
            {
                encoding.SortingField = hierarchyMemberWithSortingExpression.SortExpressions[0].Value;
                encoding.Sort = SortDirectionMapper.SortByDirectionToDVSortType[hierarchyMemberWithSortingExpression.SortExpressions[0].Direction];
                encoding.SortingAggregate = GetAggregateType(hierarchyMemberWithSortingExpression.SortExpressions[0].Value.ToString());
            }
            return encoding;
        }
        /// <summary>
        /// Infers the aggregate from the leading function name of a sort expression. Anything
        /// unrecognised, including "Sum(...)", gives Sum.
        /// </summary>
        private static AggregateType GetAggregateType(string parameter)
        {
            // Strips surrounding whitespace and '=' characters, so " =Max(Fields!A.Value)" gives
            // Max.
            parameter = parameter.Trim().Trim('=');
            if (parameter.StartsWith("Fields!"))
                return AggregateType.None;
            // Longer names are tested before their prefixes: CountDistinct before Count, StDevP
            // before StDev, VarP before Var. Reversing an order would, for example, map
            // "VarP(...)" to Variance.
            if (parameter.StartsWith("CountDistinct"))
                return AggregateType.CountDistinct;
            if (parameter.StartsWith("Count"))
                return AggregateType.Count;
            if (parameter.StartsWith("Min"))
                return AggregateType.Min;
            if (parameter.StartsWith("Max"))
                return AggregateType.Max;
            if (parameter.StartsWith("Avg"))
                return AggregateType.Average;
            if (parameter.StartsWith("StDevP"))
                return AggregateType.PopulationStandardDeviation;
            if (parameter.StartsWith("StDev"))
                return AggregateType.StandardDeviation;
            if (parameter.StartsWith("VarP"))
                return AggregateType.PopulationVariance;
            if (parameter.StartsWith("Var"))
                return AggregateType.Variance;
            // Any other expression, such as "Sum(...)" or "First(...)", ends up as Sum.
            return AggregateType.Sum;
        }

        /// <summary>
        /// Appends the group expressions of every member at this level, then recurses only into the
        /// first member's children. Sibling subtrees below the top level are skipped.
        /// </summary>
        public static void PopulateEncoding(
            ValueAggregateEncoding.CategoryEncoding categoryEncoding,
            Collection<ChartMember> chartMembers)
        {
            // An empty level ends the recursion. An empty top level leaves Field unset.
            if (chartMembers.Count == 0)
            {
                return;
            }

            // Field is created once on the first call. Deeper calls then append to the same items.
            if (categoryEncoding.Field == null)
            {
                categoryEncoding.Field = new SimpleField();
            }

            var fields = new Collection<FieldItem>().AddRange(chartMembers.SelectMany(_ =>
                _.Grouping.GroupExpressions.Select(e => new FieldItem((ExpressionInfo)e))));
            categoryEncoding.Field.Items.AddRange(fields);
            // For example, top members A(Year) and B(Region) with A's child C(Month) give [Year,
            // Region, Month], and any children of B are never read.
            PopulateEncoding(categoryEncoding, chartMembers.FirstOrDefault().ChartMembers);
        }
        #endregion
        #region Legends
        /// <summary>
        /// Null defaults to Right. Checks run in the order Top, Bottom, Right, Left, so "TopRight"
        /// and "RightTop" both give Top.
        /// </summary>
        public static Position ConvertLegendPosition(string rdlPosition)
        {
            var position = rdlPosition ?? "Right";
            if (position.Contains("Top")) return Position.Top;
            if (position.Contains("Bottom")) return Position.Bottom;
            if (position.Contains("Right")) return Position.Right;
            if (position.Contains("Left")) return Position.Left;
            return Position.Right;
        }
        /// <summary>
        /// Creates one DV legend per distinct legend type supported by any series. All of these
        /// legends share the first RDL legend's style, title, position and hidden flag.
        /// </summary>
        private static IEnumerable<LegendOption> ConvertLegends(GrapeCity.ActiveReports.PageReportModel.DV.Chart by, ChartDefinition cb)
        {
            // Distinct keeps the first occurrence of each type, so legend order follows series
            // order.
            List<LegendType> dvTypes = new List<LegendType>();
            foreach (var series in cb.ChartData.ChartSeriesCollection)
            {
                var seriesInfo = ChartTypeMapper.GetInfo(series.Type, series.Subtype);
                dvTypes.AddRange(seriesInfo.SupportedLegends());
                dvTypes = dvTypes.Distinct().ToList();
            }
            var rdlLegend = cb.Legends.FirstOrDefault();
            // A chart without an RDL legend still gets its legends, but they are marked hidden.
            bool hidden = rdlLegend == null || ToBool(rdlLegend.Hidden, false);
            var position = ConvertLegendPosition(rdlLegend?.Position?.ToString());
            var result = new List<LegendOption>();
            for (int i = 0; i < dvTypes.Count(); i++)
            {
                // Names run Legend1, Legend2, and so on, in the order of the collected types.
                var legendOption = by.CreateLegend($"Legend{i + 1}");
                legendOption.Type = dvTypes[i];
                if (rdlLegend != null)
                {
                    legendOption.Style = rdlLegend.Style;
                    legendOption.Title = rdlLegend.Title.Caption;
                }
                legendOption.Orientation = Orientation.Vertical;
                legendOption.Position = position;
                legendOption.Hidden = hidden;
                result.Add(legendOption);
            }
            // Font properties are applied after every legend exists, from the RDL legend style and
            // its title style.
            if (rdlLegend != null)
            {
                foreach (var res in result)
                {
                    ApplyStylesToFonts(res.TextStyle, rdlLegend.Style);
                    ApplyStylesToFonts(res.TitleStyle, rdlLegend.Title.Style);

                }
            }
            return result;
        }

        /// <summary>
        /// Builds the chart-wide legend with the same hidden and position rules as ConvertLegends,
        /// always vertical.
        /// </summary>
        private static GlobalLegendOption ConvertLegend(ChartLegend2 rdlLegend)
        {
            bool hidden = rdlLegend == null || ToBool(rdlLegend.Hidden, false);
            var position = ConvertLegendPosition(rdlLegend?.Position?.ToString());
            var result = new GlobalLegendOption
            {
                Hidden = hidden,
                Position = position,
                Orientation = Orientation.Vertical,
            };
            if (rdlLegend != null)
            {
                result.Style = rdlLegend.Style;
                ApplyStylesToFonts(result.TextStyle, rdlLegend.Style);
                ApplyStylesToFonts(result.TitleStyle, rdlLegend.Title.Style);
            }
            return result;
        }
        #endregion
        #region Common helper getters/converters

        /// <summary>
        /// Treats null, empty, "inherit" and "inherited" (in any case) as no format. This lets
        /// ConvertAxis apply its own percentage default.
        /// </summary>
        private static ExpressionInfo ReadAxisFormatString(ExpressionInfo axisFormat)
        {
            if (string.IsNullOrEmpty((string)axisFormat) ||
                string.Equals((string)axisFormat, "inherit", StringComparison.OrdinalIgnoreCase) ||
                string.Equals((string)axisFormat, "inherited", StringComparison.OrdinalIgnoreCase))
                return ExpressionInfo.EmptyString;
            return axisFormat;
        }
        /// <summary>
        /// Copies only color, font and text layout properties. Background, border and other style
        /// properties of the target are left unchanged.
        /// </summary>
        private static void ApplyStylesToFonts(Style to, Style from)
        {
            to.Color = from.Color;
            to.FontFamily = from.FontFamily;
            to.FontSize = from.FontSize;
            to.FontStyle = from.FontStyle;
            to.FontWeight = from.FontWeight;
            to.TextAlign = from.TextAlign;
            to.TextDecoration = from.TextDecoration;
            to.TextIndent = from.TextIndent;
            to.TextJustify = from.TextJustify;
        }
        /// <summary>
        /// Only the exact text "NaN" counts as not set. A null expression returns false.
        /// </summary>
        private static bool IsNaN(ExpressionInfo a)
        {
            return a?.ToString() == "NaN";
        }
        /// <summary>
        /// Only literal boolean text parses. An expression such as "=Parameters!Show.Value" returns
        /// the default instead of being evaluated.
        /// </summary>
        private static bool ToBool(ExpressionInfo exp, bool defaultValue)
        {
            if (bool.TryParse((string)exp, out bool result))
                return result;
            return defaultValue;
        }

        #endregion

    }
}
