/*
 * Upgrades the legacy report items inside a page report in place, and returns a log of which items
 * changed type and which failed. The static Transform entry creates one transformer per report. It
 * walks each section body, or the single Body, and swaps every item for the result of the private
 * Transform, which dispatches by runtime type. Classic charts are rebuilt as DV charts with plots,
 * encodings, axes and legends, and matrices are rebuilt as tablixes. Containers, lists, fixed
 * pages, tables, tablixes and banded lists are recursed into so nested items are upgraded too.
 * Wherever one object must appear in several places, a serialized copy is made and renamed through
 * a NameProvider shared by the whole run, which is seeded with every name already in the report.
 * Sizes of containers, tables, tablixes and bodies are then recomputed from their contents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using DV = GrapeCity.ActiveReports.PageReportModel.DV;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;
using LegendType = GrapeCity.DataVisualization.Options.LegendType;
using AxisPosition = GrapeCity.DataVisualization.Options.AxisPosition;
using ClippingMode = GrapeCity.DataVisualization.Options.ClippingMode;
using AxisMode = GrapeCity.DataVisualization.Options.AxisMode;
using ShowNulls = GrapeCity.DataVisualization.Options.ShowNulls;
using LineAspect = GrapeCity.DataVisualization.Options.LineAspect;
using AxisType = GrapeCity.DataVisualization.Options.AxisType;
using TickMark = GrapeCity.DataVisualization.Options.TickMark;
using ValueScaleType = GrapeCity.DataVisualization.Options.ValueScaleType;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rdl.Tools.ReportUpgrade
{
    using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
    using Chart = GrapeCity.ActiveReports.PageReportModel.Chart;
    using ChartExtensions2 = GrapeCity.ActiveReports.Core.Rdl.Serialization.ChartExtensions2;
    using Border = GrapeCity.ActiveReports.PageReportModel.Border;
    /// <summary>
    /// Transforms legacy <see cref="ReportItem"/> instances 
    /// (such as Matrix or classic Chart) 
    /// into their current counterparts.
    /// </summary>
    public class ReportItemsTransformer
    {
        #region Fields

        /// <summary>
        /// The report being upgraded. ProcessReport reads its section count to decide whether
        /// section bodies or the top-level Body are walked.
        /// </summary>
        private readonly Report report;
        /// <summary>
        /// Shared by this class and the copier, so every name generated for a copy is checked
        /// against the original report's names and against all names generated earlier in the same
        /// run.
        /// </summary>
        private readonly NameProvider nameProvider;
        /// <summary>
        /// Built over the report being upgraded. The copier asks it for the serializer that matches
        /// a component's runtime type.
        /// </summary>
        private readonly IComponentSerializationProvider serializationProvider;
        /// <summary>
        /// Performs the serialize and deserialize deep copies that the matrix conversion needs when
        /// one source cell, row, column or member must appear in several places.
        /// </summary>
        private readonly ReportComponentCopier reportComponentCopier;
        /// <summary>
        /// Collects one entry per type change or failure for the whole run. GetTransformationInfo
        /// returns a snapshot of it at the end.
        /// </summary>
        private readonly TransformationInfo transformationInfo;

        #endregion

        #region Lists for charts

        /// <summary>
        /// Maps each DV legend type to the plot chart types that can show it. CreatePlotLegends
        /// builds one legend for each key whose list shares a type with the chart's plots. For
        /// example, a chart with only Line plots matches Color, Shape and Size, giving three
        /// legends, while a Pie-only chart matches Color alone and gets one.
        /// </summary>
        private static readonly Dictionary<LegendType, List<DV.PlotChartType>> supportedPlotTypes = new Dictionary<LegendType, List<DV.PlotChartType>>
        {
            {
                // Color Types
                LegendType.Color, new List<DV.PlotChartType>
                {
                    DV.PlotChartType.Bar,
                    DV.PlotChartType.Column,
                    DV.PlotChartType.Area,
                    DV.PlotChartType.Bubble,
                    DV.PlotChartType.Funnel,
                    DV.PlotChartType.Gantt,
                    DV.PlotChartType.Pie,
                    DV.PlotChartType.Pyramid,
                    DV.PlotChartType.Line,
                    DV.PlotChartType.Scatter,
                    DV.PlotChartType.PolarBar,
                    DV.PlotChartType.PolarColumn,
                }
            },
            {
                // Shape Types
                LegendType.Shape, new List<DV.PlotChartType> { DV.PlotChartType.Line, DV.PlotChartType.Scatter }
            },
            {
                // Size Types
                LegendType.Size, new List<DV.PlotChartType> { DV.PlotChartType.Line, DV.PlotChartType.Bubble }
            }
        };

        #endregion

        #region Transformation of chart

        /// <summary>
        /// Maps a classic chart to the DV model. Each series becomes a plot named Plot0, Plot1 and
        /// so on. The plot-to-value-axis pairs collected here are used to attach plots to axes.
        /// </summary>
        private ReportItem TransformChart(Chart chart)
        {
            // Runs before any DV object is built, so a rejected chart produces no partial result.
            // The exception reaches Transform, which logs it and keeps the classic chart in place.
            CheckPreconditions(chart);

            // Each entry of ChartData is a ChartSeries. The loop below turns each one into one
            // plot.
            var chartData = chart.ChartData;
            var dvChart = new DV.Chart();

            // Only a custom palette is carried over, together with its colour expressions. For any
            // other classic palette, the DV chart keeps its own default palette.
            if (chart.Palette == ChartPalette.Custom)
            {
                dvChart.Palette = ChartPalette.Custom;
                dvChart.CustomPalette = new ExpressionInfoCollection().AddRange(chart.ChartCustomPaletteColors);
            }

            // Gives the DV chart the classic chart's name, position, size, style, data set,
            // filters and page-break settings, so it can take the classic chart's slot in the
            // parent collection.
            CopyDataRegionProperties(dvChart, chart);
            dvChart.Header = CreateChartTitle(dvChart, chart);

            // Sets chart-wide Bar geometry from the classic chart type. PointWidth is read only
            // for types that have no fixed case.
            SetDefaultBarSettings(dvChart, chart);

            // Each pair holds a generated plot name and the ValueAxisName of its source series.
            // CreatePlotArea uses these pairs to decide which value axis lists which plot.
            var plots = new List<Tuple<string, string>>();
            foreach (var series in chartData)
            {
                // plots.Count is read before the Add, so it serves as a zero-based running index:
                // the first series gets 0, the second 1, and so on.
                var p = CreatePlot(chart, series, plots.Count);
                dvChart.Plots.Add(p);
                plots.Add(Tuple.Create(p.Name, series.ValueAxisName));
            }

            // Must run after every plot exists, because the axes list plot names. The plot legends
            // on the next line also depend on dvChart.Plots being filled, since they intersect
            // with the plots' chart types.
            dvChart.PlotArea = CreatePlotArea(dvChart, chart, plots);
            dvChart.PlotArea.Legends.AddRange(CreatePlotLegends(dvChart, chart.Legend));
            // Besides the per-type plot legends, a single global legend carries the classic
            // legend's visibility, position, layout and text style.
            dvChart.Legend = CreateGlobalLegend(chart.Legend);

            return dvChart;
        }

        /// <summary>
        /// Rejects chart types that have no DV counterpart. Every other type passes without change.
        /// </summary>
        private void CheckPreconditions(Chart chart)
        {
            if (chart == null)
                throw new ArgumentNullException(nameof(chart));
            // A Stock chart is rejected unless its subtype has a DV mapping, and gauge-like types
            // throw. Transform catches these exceptions and logs them as conversion errors.
            if (chart.Type == ChartType.Stock &&
                !ChartTypeMappings.StockChartSubTypeToDVPlotChartType.ContainsKey(chart.Subtype))
                throw new Exception($"Chart type '{chart.Type}' and subtype '{chart.Subtype}' are incompatible.");
            // Gauge, linear gauge, radial gauge and indicator charts throw with a
            // resource-formatted message that names the chart type.
            switch (chart.Type)
            {
                case ChartType.Gauge:
                case ChartType.LinealGauge:
                case ChartType.RadialGauge:
                case ChartType.Indicator:
                    throw new Exception(string.Format(Resources.ChartWithGaugesNotSupported_Error, chart.Type));
            }
        }

        /// <summary>
        /// Writes to dvChart.Bar only. Pie, Pyramid, Funnel and Doughnut get fixed values, and
        /// every other type takes its width from the classic PointWidth.
        /// </summary>
        private void SetDefaultBarSettings(DV.Chart dvChart, Chart chart)
        {
            switch (chart.Type)
            {
                case ChartType.Pie:
                    // bar width 100%
                    dvChart.Bar.Width = 1;
                    break;
                // Besides the Overlap and NeckHeight values named in the comments below, this case
                // also sets BottomWidth 0.9, TopWidth 0 and Width 0.
                case ChartType.Pyramid:
                    // change default NeckHeight to 0
                    // change default Overlap to 0
                    dvChart.Bar.BottomWidth = 0.9;
                    dvChart.Bar.NeckHeight = 0;
                    dvChart.Bar.Overlap = 0;
                    dvChart.Bar.TopWidth = 0;
                    dvChart.Bar.Width = 0;
                    break;
                case ChartType.Funnel:
                    // change default Width to 90%
                    // change default NeckWidth to 30%
                    // change default NeckHeight to 0%
                    // change default Overlap to 0
                    // change default TopWidth to 90%
                    dvChart.Bar.BottomWidth = 0.3;
                    dvChart.Bar.NeckHeight = 0;
                    dvChart.Bar.Overlap = 0;
                    dvChart.Bar.TopWidth = 0.9;
                    dvChart.Bar.Width = 0.9;
                    break;
                case ChartType.Doughnut:
                    // bar width 100%, 50% for ring size
                    dvChart.Bar.Width = 1;
                    break;
                default:
                    // PointWidth for Classic chart changes the width of bars
                    if (chart.PointWidth.HasValue && chart.PointWidth.Value > 0)
                    {
                        // allowed width from 1 (100%) to 0 (0%)
                        var width = Math.Min(chart.PointWidth.Value / 100.0, 1);
                        // For example, PointWidth 80 gives 0.8 for both Width and BottomWidth, and
                        // 250 is capped at 1. A null or zero PointWidth leaves the DV defaults
                        // untouched.
                        dvChart.Bar.Width = width;
                        dvChart.Bar.BottomWidth = width;
                    }
                    break;
            }
        }

        /// <summary>
        /// The classic legend's single Style is used three times: for the legend box and for both
        /// its item text and title text.
        /// </summary>
        private DV.GlobalLegendOption CreateGlobalLegend(Legend classicLegend)
        {
            var dvGlobalLegend = new DV.GlobalLegendOption();
            dvGlobalLegend.Hidden = !classicLegend.Visible;
            dvGlobalLegend.Style = classicLegend.Style;
            // Position and orientation are translated through ChartTypeMappings lookups keyed by
            // the classic enum values.
            var dvLocation = ChartTypeMappings.LegendPositionToDvPosition[classicLegend.Position];
            dvGlobalLegend.Position = dvLocation;
            dvGlobalLegend.Orientation = ChartTypeMappings.ClassicLegendLayoutToDvOrientation[classicLegend.Layout];
            CopyTextStyle(dvGlobalLegend.TextStyle, classicLegend.Style);
            CopyTextStyle(dvGlobalLegend.TitleStyle, classicLegend.Style);
            return dvGlobalLegend;
        }

        private DV.HeaderFooterOption CreateChartTitle(DV.Chart dvChart, Chart chart)
        {
            // The header object comes from the DV chart's own factory method rather than a
            // constructor. Its caption, style and text style then come from the classic title.
            var dvTitle = dvChart.CreateHeader();
            dvTitle.Title = chart.Title.Caption;
            dvTitle.Style = chart.Title.Style;
            // The classic title position maps to a horizontal alignment for the header.
            dvTitle.HAlign = ChartTypeMappings.TitlePositionToPadding[chart.Title.Position];
            CopyTextStyle(dvTitle.TextStyle, chart.Title.Style);
            return dvTitle;
        }

        private DV.Plot CreatePlot(Chart chart, ChartSeries field, int count)
        {
            // A valid chart subtype means each series uses its own type and subtype. Otherwise
            // every series takes the chart type with a Plain subtype.
            var data = ChartTypeMappings.GetChartTypeInfo(
                ChartExtensions2.HasValidSubtype(chart) ? field.Type : chart.Type,
                ChartExtensions2.HasValidSubtype(chart) ? field.Subtype : ChartSubtype.Plain);

            // Category and Details are set only when the resolved chart type supports them, and
            // are null otherwise. The name takes the running index from TransformChart.
            var dvPlot = new DV.Plot
            {
                Config = CreatePlotConfig(chart, field),
                Encodings =
                {
                    Values = CreateValueEncodings(chart, field),
                    Category = !data.SupportsCategoryEncoding() ? null : CreateCategoryEncoding(chart),
                    Details = !data.SupportsDetailsEncoding() ? null : CreateDetailsEncoding(chart, data)
                },
                Name = $"Plot{count}",
                Type = data.Type,
                PlotChartType = data.PlotChartType,
                PlotChartSubtype = data.PlotChartSubType,
            };

            // Colour encoding is added only for chart types that support it. Its field is decided
            // by the Details encoding built just above.
            if (data.SupportsColorEncoding())
            {
                var fieldName = "VALUESNAME";
                var aggregatetype = DV.AggregateType.None;
                // Colour follows the first detail field when one exists, aggregated as List.
                // Otherwise it uses the literal field name VALUESNAME with no aggregate.
                if (dvPlot.Encodings.Details.Any() && dvPlot.Encodings.Details[0].Field.Items.Any())
                {
                    // The first detail item's value is cast to string and then parsed again as an
                    // expression below. The colour therefore follows the same expression as the
                    // first series group.
                    fieldName = (string)dvPlot.Encodings.Details[0].Field.Items[0].Value;
                    aggregatetype= DV.AggregateType.List;
                }
                dvPlot.Encodings.Color = new DV.ValueAggregateEncoding.AggregateEncoding
                {
                    Aggregate = aggregatetype,
                    Field = new DV.SimpleField
                    {
                        Items = new Collection<DV.FieldItem>
                        {
                            new DV.FieldItem(ExpressionInfo.Parse(fieldName))
                        }
                    }
                };
            }

            // The check uses the chart-level type, not the per-series type. Size reads the third
            // data value (index 2) of the first data point, and GetDataValue returns an empty item
            // when fewer than three values exist.
            if (chart.Type == ChartType.Bubble)
            {
                dvPlot.Encodings.Size = new DV.ValueAggregateEncoding.AggregateEncoding
                {
                    Field = new DV.SimpleField
                    {
                        Items = new Collection<DV.FieldItem>
                        {
                            GetDataValue(field,2)
                        }
                    }
                };
            }
            return dvPlot;
        }

        /// <summary>
        /// Always returns exactly one value encoding. The layout of its field depends on the
        /// resolved chart type, as listed below.
        /// </summary>
        private Collection<DV.ValueAggregateEncoding> CreateValueEncodings(Chart chart, ChartSeries field)
        {
            // Line, Bar, Column, Area, Pie, Doughnut, Pyramid, Funnel, Polar, Radar:
            // <DataElementName|SimpleField|Items|Item|Field>[<value-expression>]</value-expression></Field> 

            // Gantt: 
            // <DataElementName|SimpleField|Items|Item|Field[type=lower]><value-expression>Fields!Lower.Value</value-expression></Field> 
            // <DataElementName|SimpleField|Items|Item|Field[type=upper]><value-expression>Fields!Upper.Value</value-expression></Field>

            // Stock: 
            // <DataElementName|ComplexField|Items|Item[type=low]|Field><value-expression>Fields!Low.Value</value-expression></Field> 
            // <DataElementName|ComplexField|Items|Item[type=high]|Field><value-expression>Fields!High.Value</value-expression></Field>  
            // <DataElementName|ComplexField|Items|Item[type=open]|Field><value-expression>Fields!Open.Value</value-expression></Field> (optional) 
            // <DataElementName|ComplexField|Items|Item[type=close]|Field><value-expression>Fields!Close.Value</value-expression></Field> 

            // Bubble:
            // <DataElementName|SimpleField|Items|Item|Field[type=x]><value-expression>Fields!X.Value</value-expression></Field> 
            // <DataElementName|SimpleField|Items|Item|Field[type=y]><value-expression>Fields!Y.Value</value-expression></Field> 

            // Scatter:
            // <DataElementName|SimpleField|Items|Item|Field[type=x]><value-expression>Fields!X.Value</value-expression></Field> 
            // <DataElementName|SimpleField|Items|Item|Field[type=y]><value-expression>Fields!Y.Value</value-expression></Field> 
            if (field.DataPoints.Count == 0)
                return new Collection<DV.ValueAggregateEncoding> {
                    new DV.ValueAggregateEncoding {
                        // A series with no data points still gets a value encoding, but its single
                        // field item is an empty string.
                        Field = new DV.SimpleField {
                            Items = new Collection<DV.FieldItem>{new DV.FieldItem(string.Empty)}
                        }
                    }
                };
            // Only one ValueAggregateEncoding is added to the result, whatever the type.
            var result = new Collection<DV.ValueAggregateEncoding>();
            var item = new DV.ValueAggregateEncoding();
            // The type is resolved the same way as in CreatePlot: per series when the chart
            // subtype is valid, otherwise the chart's own type.
            switch (ChartExtensions2.HasValidSubtype(chart) ? field.Type : chart.Type)
            {
                // Scatter and Bubble put data values 0 and 1 into one SimpleField as x and y.
                // Bubble's size value is handled separately in CreatePlot.
                case ChartType.Scatter:
                case ChartType.Bubble:
                    item.Field = new DV.SimpleField
                    {
                        Items = new Collection<DV.FieldItem>
                        {
                            GetDataValue(field, 0),
                            GetDataValue(field, 1)
                        }
                    };
                    break;
                // Gantt uses a ComplexField keyed by role, with value 0 as lower and value 1 as
                // upper.
                case ChartType.Gantt:
                    item.Field = new DV.ComplexField()
                    {
                        Items =
                        {
                            {"lower", GetDataValue(field,0)},
                            {"upper", GetDataValue(field,1)}
                        }
                    };
                    break;
                case ChartType.Stock:
                    // The empty dictionary created here is always replaced by one of the two
                    // branches below.
                    var dictionary = new Dictionary<string, DV.FieldItem>();
                    // Index order differs by subtype. OHLC and Candlestick read low, high, open,
                    // close from values 0 to 3, while the other subtypes read high, low, close
                    // from 0 to 2.
                    if (field.Subtype == ChartSubtype.OpenHighLowClose ||
                        field.Subtype == ChartSubtype.Candlestick)
                        dictionary = new Dictionary<string, DV.FieldItem>
                        {
                            {"low",GetDataValue(field, 0)},
                            {"high",GetDataValue(field, 1)},
                            {"open",GetDataValue(field, 2)},
                            {"close",GetDataValue(field, 3)}
                        };
                    else
                        dictionary = new Dictionary<string, DV.FieldItem>
                        {
                            {"high",GetDataValue(field, 0)},
                            {"low", GetDataValue(field,1)},
                            {"close", GetDataValue(field,2)}
                        };
                    item.Field = new DV.ComplexField
                    {
                        Items = dictionary
                    };
                    break;
                // All other types use only the first data value of the first data point.
                default:
                    item.Field = new DV.SimpleField()
                    {
                        Items = new Collection<DV.FieldItem>
                        {
                            GetDataValue(field,0)
                        }
                    };
                    break;
            }
            result.Add(item);
            return result;
        }

        /// <summary>
        /// Flattens the group expressions of every category grouping, in grouping order, into one
        /// field. Only one sort is carried over.
        /// </summary>
        private DV.ValueAggregateEncoding.CategoryEncoding CreateCategoryEncoding(Chart chart)
        {
            // Line, Bar, Column, Area, Polar, Radar:
            // <CategoryGroupings|CategoryGrouping|DynamicCategories|Grouping|GroupExpressions|GroupExpression><<expression>
            var item = new DV.ValueAggregateEncoding.CategoryEncoding
            {
                Field = new DV.SimpleField
                {
                    Items = new Collection<DV.FieldItem>()
                        .AddRange(
                            chart.CategoryGroupings.SelectMany(c =>
                                c.DynamicCategories.Grouping.GroupExpressions.Select(x => new DV.FieldItem(x)))
                        )
                }
            };
            // <CategoryGroupings|CategoryGrouping|DynamicCategories|Sorting|SortExpression><SortExpression>
            var gs = chart.CategoryGroupings.FirstOrDefault(
                c => c.DynamicCategories.Sorting != null && c.DynamicCategories.Sorting.Count > 0);
            // Only the first grouping that has any sorting is used, and only its first sort
            // expression. For example, groupings Year (unsorted) and Month (sorted descending)
            // produce a Month sort with the descending direction mapped to the DV sort type.
            if (gs != null)
            {
                item.SortingField = gs.DynamicCategories.Sorting[0].SortExpression;
                item.Sort = ChartTypeMappings.SortByDirectionToDVSortType[gs.DynamicCategories.Sorting[0].Direction];
            }
            return item;
        }

        /// <summary>
        /// Funnel and pyramid charts get a single combined detail encoding. All other types get one
        /// detail encoding per series group expression, and category groupings are not read in that
        /// path.
        /// </summary>
        private Collection<DV.ValueAggregateEncoding.DetailEncoding> CreateDetailsEncoding(Chart chart, ChartTypeInfo dvChartType)
        {
            // Line, Bar, Column, Area, Pie, Doughnut, Pyramid, Funnel, Bubble, Scatter, Polar, Radar:
            // <SeriesGroupings|SeriesGrouping|DynamicSeries|Grouping|GroupExpressions|GroupExpression>[<DataElementName|SimpleField|Items|Item|Field|groupExpression>]</groupExpression> 
            // <CategoryGroupings|CategoryGrouping|DynamicCategories|Grouping|GroupExpressions|GroupExpression>[<DataElementName|SimpleField|Items|Item|Field|groupExpression>]</groupExpression> 

            if (ChartExtensions2.IsFunnelOrPyramid(chart))
            {
                // Funnel and pyramid charts merge every series and category group expression into
                // one detail encoding, taking the first sort found across both.
                var fields = new Collection<DV.FieldItem>().AddRange(
                    chart.SeriesGroupings.SelectMany(s =>
                        s.DynamicSeries.Grouping.GroupExpressions.Select(x => new DV.FieldItem(x))).Concat(
                            chart.CategoryGroupings.SelectMany(s =>
                                s.DynamicCategories.Grouping.GroupExpressions.Select(x => new DV.FieldItem(x)))));

                // The sequence is lazy and is enumerated by Any and First below. Series sorts come
                // first, so a series sort wins over any category sort.
                var sortings = chart.SeriesGroupings.SelectMany(s => s.DynamicSeries.Sorting).Concat(
                    chart.CategoryGroupings.SelectMany(s => s.DynamicCategories.Sorting));
                return new Collection<DV.ValueAggregateEncoding.DetailEncoding>
                    {
                        new DV.ValueAggregateEncoding.DetailEncoding
                        {
                            // The detail group type comes from the resolved chart type info. When
                            // no sort exists, the chart type's default sort type is used instead
                            // of Unsorted.
                            Field = new DV.SimpleField {Items = fields},
                            Group = dvChartType.DetailGroupType,
                            SortingField = sortings.Any()? sortings.First().SortExpression: ExpressionInfo.EmptyString,
                            Sort = sortings.Any()? ChartTypeMappings.SortByDirectionToDVSortType[sortings.First().Direction]: dvChartType.DefaultSortType,
                            SortingAggregate = DV.AggregateType.None
                        }
                    };
            }


            // Non-funnel path. For example, one series grouping with two group expressions and one
            // sort yields two detail encodings that share that sort's expression and direction. A
            // grouping with no sort yields Unsorted with an empty sorting field.
            var result = new Collection<DV.ValueAggregateEncoding.DetailEncoding>();
            chart.SeriesGroupings.ForEach(seriesGrouping =>
            {
                // Only the first sort of each series grouping is used, and it applies to every
                // expression in that grouping.
                var sorting = seriesGrouping.DynamicSeries.Sorting.FirstOrDefault();
                seriesGrouping.DynamicSeries.Grouping.GroupExpressions.ForEach(groupExpression =>
                {
                    result.Add(new DV.ValueAggregateEncoding.DetailEncoding
                    {
                        Field = new DV.SimpleField
                        {
                            Items = new Collection<DV.FieldItem>().AddRange(
                                new[] { new DV.FieldItem(groupExpression) }
                            )
                        },
                        Group = dvChartType.DetailGroupType,
                        SortingField = sorting?.SortExpression ?? ExpressionInfo.EmptyString,
                        Sort = sorting != null ? ChartTypeMappings.SortByDirectionToDVSortType[sorting.Direction] : DV.SortType.Unsorted,
                    });
                });
            });
            return result;
        }

        /// <summary>
        /// Reads only the first data point of the series. Index i selects which of its data values
        /// to use.
        /// </summary>
        private DV.FieldItem GetDataValue(ChartSeries field, int i)
        {
            // A missing data point or a value index past the end yields an empty field item
            // instead of throwing.
            if (field.DataPoints.Count == 0 || field.DataPoints[0].DataValues.Count <= i)
                return new DV.FieldItem(string.Empty);
            // The data value expression is wrapped in a new field item.
            return new DV.FieldItem(field.DataPoints[0].DataValues[i].Value);
        }

        /// <summary>
        /// Builds the per-plot options. Some settings are read from the chart as a whole, and
        /// others from the series' first data point.
        /// </summary>
        private DV.PlotConfig CreatePlotConfig(Chart chart, ChartSeries field)
        {
            // Pie, Doughnut, Pyramid, Funnel: 
            // <Offset|>[<floating-value>]</Offset> 
            // <InnerRadius|>[<floating-value>]</InnerRadius> 
            // <StartAngle|>[<signed-integer>]</StartAngle> 
            // <Sweep|>[<unsigned-integer>]</Sweep>
            // <ClippingMode|Clip> 
            // <AxisMode|Independent> | <AxisMode|Common>
            // <ShowNulls|Gaps> | <ShowNulls|Connected> | <ShowNulls|Zero>
            // <SwapAxes> 
            // <BarLines> 

            var data = ChartExtensions2.HasValidSubtype(chart) ? field.Type : chart.Type;
            var sub = ChartExtensions2.HasValidSubtype(chart) ? field.Subtype : ChartSubtype.Plain;
            // Every plot starts clipped, with gaps for nulls, a start angle of 0 and a full 360
            // degree sweep. An exploded chart subtype gives a 0.2 offset, and a doughnut gives a
            // 0.5 inner radius.
            var dvPlotConfig = new DV.PlotConfig
            {
                ClippingMode = ClippingMode.Clip,
                Offset = chart.Subtype == ChartSubtype.Exploded ? 0.2 : 0,
                InnerRadius = chart.Type == ChartType.Doughnut ? 0.5 : 0,
                AxisMode = ChartExtensions2.IsPieOrDoughnut(chart) ? AxisMode.Radial : AxisMode.Cartesian,
                ShowNulls = ShowNulls.Gaps,
                StartAngle = 0,
                SwapAxes = ChartExtensions2.IsBarOrGantt(chart),
                Sweep = 360,
                BarLines =
                    chart.PlotArea.SeriesLineStyle.BorderStyle.Default != "Inherit" &&
                    chart.PlotArea.SeriesLineStyle.BorderStyle.Default != "None"
            };

            // With no data points, the plot keeps the defaults above: no action, style, symbols,
            // tooltip or data labels.
            if (field.DataPoints.Count > 0)
            {
                // Action and Style are taken from the first data point only. Later points of the
                // series do not affect the plot config.
                dvPlotConfig.Action = field.DataPoints[0].Action;
                dvPlotConfig.Style = field.DataPoints[0].Style;

                // A freshly built Style serves only as a reference for the default border style
                // value.
                var defaultStyle = new Style();
                // Line and stock plots whose border style equals the default style get a Solid
                // border, so the line stays visible.
                if ((data == ChartType.Line || data == ChartType.Stock) && dvPlotConfig.Style.Border.Style == defaultStyle.Border.Style)
                {
                    dvPlotConfig.Style.BorderStyle.Default = "Solid";
                }

                // The marker type is mapped to a DV symbol shape. Symbols are shown only when the
                // marker type is something other than None.
                dvPlotConfig.SymbolShape = ChartTypeMappings.MarkerTypeToDVSymbolType[field.DataPoints[0].Marker.Type];
                if (field.DataPoints[0].Marker.Type != MarkerType.None)
                    dvPlotConfig.Symbols = true;

                // For example, a Line series with subtype Smooth or SmoothLine becomes a Spline.
                // An Area series with Smooth stays Line, because the type must be Line.
                var lineaspect = (sub == ChartSubtype.Smooth || sub == ChartSubtype.SmoothLine) &&
                                 data == ChartType.Line;
                dvPlotConfig.LineAspect = lineaspect ? LineAspect.Spline : LineAspect.Line;

                // The classic tooltip expression itself is not carried over. Any non-empty tooltip
                // turns on a fixed template that shows the value field.
                if (field.DataPoints[0].ToolTip != ExpressionInfo.EmptyString)
                {
                    dvPlotConfig.Tooltip = new DV.TooltipConfig
                    {
                        Template = @"{valueField.value}"
                    };
                }

                // A data label that exists but is not visible still creates a Text config, with an
                // empty template. Its position is mapped from the classic label position.
                if (field.DataPoints[0].DataLabel != null)
                {
                    dvPlotConfig.Text = new DV.TextConfig
                    {
                        Style = field.DataPoints[0].DataLabel.Style,
                        Template = field.DataPoints[0].DataLabel.Visible ? "{valueField.value}" : "",
                        TextPosition = ChartTypeMappings.ClassicLabelPositionToDvLabelPosition[field.DataPoints[0].DataLabel.Position],
                        ConnectingLine = new Style
                        {
                            Border = new Border
                            {
                                Color = ExpressionInfo.Parse("Black"),
                                Style = data == ChartType.Pie || data == ChartType.Doughnut
                                    ? ExpressionInfo.Parse("Solid")
                                    : ExpressionInfo.Parse("None"),
                                Width = ExpressionInfo.Parse("1pt")
                            }
                        }
                    };
                }
            }
            return dvPlotConfig;
        }

        /// <summary>
        /// The category axis lists every plot. Each value axis lists only the plots whose series
        /// named that axis, so a plot whose ValueAxisName matches no axis is attached to no value
        /// axis.
        /// </summary>
        private DV.PlotArea CreatePlotArea(DV.Chart dvChart, Chart chart, List<Tuple<string, string>> plotMapping)
        {
            var dvPlotArea = new DV.PlotArea();
            dvPlotArea.SetDefault();

            // category axis
            var defaultCatAxis = CreateChartAxis(dvChart, chart, chart.CategoryAxis.Axis, true);
            defaultCatAxis.Plots.AddRange(plotMapping.Select(x => x.Item1));
            dvPlotArea.Axes.Add(defaultCatAxis);

            // there could be several .ChartValueAxes (several Y axes)
            for (var i = 0; i < chart.ChartValueAxes.Count(); i++)
            {
                // check if plot is mapped to value axis
                var plotNames = plotMapping
                    .FindAll(r => r.Item2 == chart.ChartValueAxes[i].Axis.Name).Select(s => s.Item1);

                var chartAxis = CreateChartAxis(dvChart, chart, chart.ChartValueAxes[i].Axis, false);
                chartAxis.Plots.AddRange(plotNames);

                dvPlotArea.Axes.Add(chartAxis);
            }
            // The classic plot area style is assigned, and then its background colour is set to
            // Inherit.
            dvPlotArea.Style = chart.PlotArea.Style;
            dvPlotArea.Style.BackgroundColor = "Inherit";

            return dvPlotArea;
        }

        /// <summary>
        /// Copies the classic axis settings onto an axis created by the DV chart. isAxisX chooses
        /// between X and Y for the axis type, default format, position and scale.
        /// </summary>
        private DV.Axis CreateChartAxis(DV.Chart dvChart, Chart chart, Axis axis, bool isAxisX)
        {
            // For example, a value axis on a percent-stacked chart whose format is "inherit" is
            // cleared here and then given p0. An explicit format such as "n2" is kept.
            var cuttedAxisExpr = CutInherited(axis.Style.Format);
            // Percent-stacked and funnel value axes that have no explicit format get p0.
            var format = ChartExtensions2.IsPercentStackedOrFunnel(chart) && !isAxisX && cuttedAxisExpr.IsEmptyString
                ? ExpressionInfo.Parse("p0")
                : cuttedAxisExpr;

            var dvAxis = dvChart.CreateAxis();
            dvAxis.Type = isAxisX ? AxisType.X : AxisType.Y;
            // Axis line and labels both follow the classic Visible flag.
            dvAxis.AxisLine = axis.Visible;
            dvAxis.Format = format;
            dvAxis.LabelStyle = new Style();
            dvAxis.Labels = axis.Visible;
            // A plain integer angle such as "45" is used as is. Anything that does not parse as an
            // integer, such as an empty value or an expression, falls back to the angle derived
            // from the labels' text orientation.
            dvAxis.LabelAngle = int.TryParse((string)axis.Style.Angle, out int angle)
                                      ? angle
                                      : ChartTypeMappings.LabelTextOrientationToAngle[axis.LabelsTextOrientation];
            dvAxis.MajorGrid = axis.MajorGridLines.ShowGridLines;
            dvAxis.MajorGridStyle = axis.MajorGridLines.Style;
            // Tick sizes are taken from the grid line border widths, with inherited or empty
            // values cleared to an empty expression.
            dvAxis.MajorTickSize = CutInherited(axis.MajorGridLines.Style.Border.Width);
            dvAxis.MajorTickStyle = axis.MajorGridLines.Style;
            dvAxis.MajorUnit = axis.MajorInterval;
            dvAxis.Max = axis.Max;
            dvAxis.MinorGrid = axis.MinorGridLines.ShowGridLines;
            dvAxis.MinorGridStyle = axis.MinorGridLines.Style;
            dvAxis.MinorTickSize = CutInherited(axis.MinorGridLines.Style.Border.Width);
            dvAxis.MinorTickStyle = axis.MinorGridLines.Style;
            dvAxis.MinorUnit = axis.MinorInterval;
            dvAxis.Min = axis.Min;
            dvAxis.Origin = axis.CrossAt;
            dvAxis.Reversed = axis.Reverse;
            // Funnel and pyramid charts get no axis position on either axis.
            if (ChartExtensions2.IsFunnelOrPyramid(chart))
            {
                dvAxis.Position = AxisPosition.None;
            }
            else if (isAxisX)
            {
                // X-axis placement depends on whether the first value axis is reversed, so the
                // chart must have at least one value axis.
                dvAxis.Position = GetXAxisPosition(chart.ChartValueAxes[0].Axis.Reverse);
            }
            else
            {
                // The Y axis position combines the category axis Reverse flag with this axis's own
                // Location, as shown in GetYAxisPosition.
                dvAxis.Position = GetYAxisPosition(chart.CategoryAxis.Axis.Reverse, axis.Location);
            }
            dvAxis.Style = axis.Style;
            dvAxis.Title = axis.Title.Caption;
            dvAxis.TitleStyle = axis.Title.Style;
            dvAxis.LineStyle.Border = axis.Style.Border;
            // Tick marks are converted by enum name. A classic value whose name does not exist in
            // TickMark leaves the DV default in place.
            if (Enum.TryParse(axis.MajorTickMarks.ToString(), out TickMark majorTick)) dvAxis.MajorTicks = majorTick;
            if (Enum.TryParse(axis.MinorTickMarks.ToString(), out TickMark minorTick)) dvAxis.MinorTicks = minorTick;
            // The scales are checked in priority order: logarithmic first, then ordinal for a
            // scalar X axis, then percentage for a value axis on a percent-stacked or funnel
            // chart. Otherwise the DV default scale stays.
            if (axis.LogScale)
            {
                dvAxis.Scale = ValueScaleType.Logarithmic;
            }
            else if (axis.Scalar && isAxisX)
            {
                dvAxis.Scale = ValueScaleType.Ordinal;
            }
            else if (!isAxisX && ChartExtensions2.IsPercentStackedOrFunnel(chart))
            {
                dvAxis.Scale = ValueScaleType.Percentage;
            }
            
            // Font and text settings of the axis style are copied to both the axis text and the
            // label text. LabelStyle was set to a fresh Style earlier so it can receive them.
            CopyTextStyle(dvAxis.TextStyle, axis.Style);
            CopyTextStyle(dvAxis.LabelStyle, axis.Style);
            return dvAxis;
        }

        /// <summary>
        /// For example, a reversed first value axis puts the X axis at Far, and a non-reversed one
        /// puts it at Near.
        /// </summary>
        private AxisPosition GetXAxisPosition(bool isFirstYAxisfromClassicReversed)
        {
            return isFirstYAxisfromClassicReversed
                ? AxisPosition.Far
                : AxisPosition.Near;
        }

        /// <summary>
        /// With the category axis reversed, Near and Far are swapped relative to the Opposite
        /// location.
        /// </summary>
        private AxisPosition GetYAxisPosition(bool XReversed, Axis.AxisLocation YLocation)
        {
            // For example, with the category axis not reversed, a Left value axis goes to Far and
            // a Right one to Near. With it reversed, Left goes to Near and Right to Far.
            if (XReversed)
            {
                return YLocation != Axis.AxisLocation.Right ? AxisPosition.Near : AxisPosition.Far;
            }
            else
            {
                return YLocation != Axis.AxisLocation.Right ? AxisPosition.Far : AxisPosition.Near;
            }
        }

        /// <summary>
        /// Every plot legend shares the classic legend's style, orientation, position and
        /// visibility. Only the legend type and the generated name differ.
        /// </summary>
        private IEnumerable<DV.LegendOption> CreatePlotLegends(DV.Chart dvChart, Legend classicLegend)
        {
            var orientation = ChartTypeMappings.ClassicLegendLayoutToDvOrientation[classicLegend.Layout];
            var position = ChartTypeMappings.LegendPositionToDvPosition[classicLegend.Position];

            // One legend is created per legend type whose supported plot types intersect the
            // chart's plots. Names are numbered in the order of the dictionary.
            var dvPlotLegends = supportedPlotTypes
                .Where(x => x.Value.Intersect(dvChart.Plots.Select(y => y.PlotChartType).ToList()).Any()).Select(
                    (z, i) =>
                    {
                        var dvPlotLegend = dvChart.CreateLegend($"Legend{i + 1}");
                        dvPlotLegend.Type = z.Key;
                        dvPlotLegend.Style = classicLegend.Style;
                        dvPlotLegend.Orientation = orientation;
                        dvPlotLegend.Position = position;
                        dvPlotLegend.Hidden = !classicLegend.Visible;
                        return dvPlotLegend;
                    }).ToList();
            // ToList above materialized the legends once. These style copies therefore reach the
            // same objects that are returned, instead of new ones that a second enumeration would
            // create through CreateLegend.
            foreach (var item in dvPlotLegends)
            {
                CopyTextStyle(item.TextStyle, classicLegend.Style);
                CopyTextStyle(item.TitleStyle, classicLegend.Style);

            }
            return dvPlotLegends;
        }



        #endregion

        #region Transformation of matrix

        /// <summary>
        /// Rebuilds a Matrix as a Tablix. It builds the corner, then the column and row member
        /// hierarchies, then expands the body cells, rows and columns to match the leaves, and
        /// finally sizes the result.
        /// </summary>
        private ReportItem TransformMatrix(Matrix matrix)
        {
            if (matrix == null)
                throw new ArgumentNullException(nameof(matrix));

            var tablix = new Tablix();

            // Name, position, size, style, data set and filters come from the matrix, so the
            // tablix can replace it in the parent collection.
            CopyDataRegionProperties(tablix, matrix);

            tablix.GroupsBeforeRowHeaders = matrix.GroupsBeforeRowHeaders;
            tablix.LayoutDirection = matrix.LayoutDirection;

            // Row and column headers are set to repeat for every converted matrix.
            tablix.RepeatColumnHeaders = true;
            tablix.RepeatRowHeaders = true;

            // The corner is cleared here and set again once the grouping counts are known.
            tablix.TablixCorner = null;

            var columnHierarchy = tablix.TablixColumnHierarchy;
            // The new tablix's hierarchies and body are emptied, so they hold only the members,
            // rows and columns built below.
            columnHierarchy.TablixMembers.Clear();

            var rowHierarchy = tablix.TablixRowHierarchy;
            rowHierarchy.TablixMembers.Clear();

            var body = tablix.TablixBody;
            body.TablixColumns.Clear();
            body.TablixRows.Clear();

            // The corner must cover the header area, so its size comes from the number of
            // groupings on each axis.
            int cornerRowSpan = matrix.RowGroupings.Count;
            // For example, 2 column groupings and 3 row groupings give a corner of 2 rows by 3
            // cells, whose first cell spans all of it.
            int cornerColSpan = matrix.ColumnGroupings.Count;
            tablix.TablixCorner = MakeTablixCorner(matrix.Corner, cornerColSpan, cornerRowSpan);

            // Each call returns the leaf members of its hierarchy and outputs the members of its
            // last static level. The body expansion needs both for columns and for rows.
            IList<TablixMember> columnHierarchyStatics = null;
            var columnHierarchyLeaves = ProcessColumnGroupings(matrix.ColumnGroupings, columnHierarchy, out columnHierarchyStatics);

            IList<TablixMember> rowHierarchyStatics = null;
            var rowHierarchyLeaves = ProcessRowGroupings(matrix.RowGroupings, rowHierarchy, out rowHierarchyStatics);

            // Throws for matrices without rows or columns, or with a structure that the scheme
            // builder cannot map. Transform then logs the failure and keeps the original matrix.
            ProcessMatrixRowsColumns(matrix.MatrixRows, matrix.MatrixColumns, body, rowHierarchyStatics, rowHierarchyLeaves, columnHierarchyStatics, columnHierarchyLeaves);

            // Width and height are computed from the header level sizes and the body columns and
            // rows.
            AdjustSizes(tablix);

            return tablix;
        }

        /// <summary>
        /// The parameter names are swapped relative to the call site. The call passes the
        /// column-group count as cornerRowSpan and the row-group count as cornerColSpan. Only the
        /// first corner cell holds content and spans the whole corner, while the rest are
        /// placeholders with null contents. Null is returned when there is no corner or either
        /// count is zero.
        /// </summary>
        private TablixCorner MakeTablixCorner(Corner matrixCorner, int cornerRowSpan, int cornerColSpan)
        {
            if (matrixCorner == null || cornerColSpan <= 0 || cornerRowSpan <= 0)
            {
                return null;
            }
            var corner = new TablixCorner();
            corner.TablixCornerRows.Clear();
            // Only the first report item of the corner is transformed and placed. Any further
            // corner items are not carried over.
            Enumerable.Range(0, cornerRowSpan).ForEach(rowIndex =>
            {
                var row = new TablixCornerRow();
                row.TablixCornerCell.Clear();
                Enumerable.Range(0, cornerColSpan).ForEach(cellIndex =>
                {
                    row.TablixCornerCell.Add(rowIndex == 0 && cellIndex == 0
                        ? new TablixCornerCell
                        {
                            CellContents = new CellContents
                            {
                                ColSpan = cornerColSpan,
                                RowSpan = cornerRowSpan,
                                ReportItem = Transform(matrixCorner.ReportItems[0])
                            }
                        }
                        : new TablixCornerCell { CellContents = null });
                });
                corner.TablixCornerRows.Add(row);
            });
            return corner;
        }

        /// <summary>
        /// Each column grouping is one level of the column hierarchy. Its Height becomes the size
        /// of that level's headers, since column headers stack vertically.
        /// </summary>
        private IList<TablixMember> ProcessColumnGroupings(IEnumerable<ColumnGrouping> columnGroupings, TablixHierarchy columnHierarchy, out IList<TablixMember> columnHierarchyStatics)
        {
            var dynamicsList = new List<DynamicColumnsRows>();
            var staticsList = new List<IEnumerable<StaticRowColumn>>();
            var levelSizes = new List<Length>();
            columnGroupings.ForEach(cg =>
            {
                dynamicsList.Add(cg.DynamicColumns);
                staticsList.Add(cg.StaticColumns);
                levelSizes.Add(cg.Height);
            });

            return ProcessColumnRowGroupings(dynamicsList, staticsList, levelSizes, columnHierarchy, out columnHierarchyStatics, true);
        }

        /// <summary>
        /// Each row grouping is one level of the row hierarchy. Its Width becomes the size of that
        /// level's headers, since row headers stack horizontally.
        /// </summary>
        private IList<TablixMember> ProcessRowGroupings(IEnumerable<RowGrouping> rowGroupings, TablixHierarchy rowHierarchy, out IList<TablixMember> rowHierarchyStatics)
        {
            var dynamicsList = new List<DynamicColumnsRows>();
            var staticsList = new List<IEnumerable<StaticRowColumn>>();
            var levelSizes = new List<Length>();
            rowGroupings.ForEach(rg =>
            {
                dynamicsList.Add(rg.DynamicRows);
                staticsList.Add(rg.StaticRows);
                levelSizes.Add(rg.Width);
            });

            return ProcessColumnRowGroupings(dynamicsList, staticsList, levelSizes, rowHierarchy, out rowHierarchyStatics, false);
        }

        /// <summary>
        /// Builds one hierarchy level per grouping level, walking from the outermost level inward.
        /// Each level hangs new members under the leaves produced by the previous level. It returns
        /// the final leaves and outputs the members of the last static level, which are used when
        /// laying out body cells. A level with neither dynamic nor static content throws.
        /// </summary>
        private IList<TablixMember> ProcessColumnRowGroupings(
            IList<DynamicColumnsRows> dynamicColumnsRowsList,
            IList<IEnumerable<StaticRowColumn>> staticRowsColumnsList, 
            IList<Length> levelSizes, 
            TablixHierarchy hierarchy, 
            out IList<TablixMember> hierarchyStatics,
            bool isColumnHierarchy)
        {
            IEnumerable<TablixMember> staticLevelMembers = null;
            var rootMembers = new List<TablixMember>();
            // previousLevelMembers starts as the root list itself. For the first level, AddRange
            // fills rootMembers directly, and that is what later becomes hierarchy.TablixMembers.
            var previousLevelMembers = rootMembers;
            Enumerable.Range(0, levelSizes.Count()).ForEach(index =>
            {
                // Zero only on the first level. Every level that does not throw adds at least one
                // member, so each later level has leaves to attach to.
                var previousLevelSize = previousLevelMembers.Count();
                var currentLevelMembers = new List<TablixMember>();
                var hasDynamicGroupings = dynamicColumnsRowsList[index] != null 
                    && dynamicColumnsRowsList[index].ReportItems.Any();
                var hasStaticGroupings = staticRowsColumnsList[index] != null 
                    && staticRowsColumnsList[index].Any();
                if (hasDynamicGroupings)
                {
                    // MECHModel/ParagonRDS: 
                    // Level (RowDynamicColumnsList|ColumnDynamicColumnsList) shall have DynamicRectangles and/or StaticRectangles

                    // RowDynamicColumnsList(Corner)
                    //  DynamicColumns:(type=MECHModel.DynamicRectangles)
                    //    Rectangle
                    //    TablixProperties(DynamicRowHeadings|DynamicColumnHeadings)
                    //      Obligatory3: HeadingCell type=MECHMOdel.HeadingCell 
                    //        | HeadingCell(value) type=MECHMOdel.FreestyleHeadingCell
                    //      Exact labels properties are not significant, so omatted
                    // OR
                    // RowDynamicColumnsList:(Corner type=MECHModel.Corner)
                    //   DynamicColumnsRowsList:(type=MECHModel.DynamicRowColumnsList)
                    //     StaticRowsColumns:(DynamicRowColumns type=MECHModel.DynamicRowColumns)
                    //       DynamicRowColumnMembers
                    //       Rectangle 
                    //       TablixProperties(DynamicRowHeadings|DynamicColumnHeadings)
                    //         Obligatory3: HeadingCell type=MECHMOdel.HeadingCell 
                    //           | HeadingCell(value) type=MECHMOdel.FreestyleHeadingCell
                    //         Exact labels properties are not significant, so omatted
                    //   Subtotals? This level also can define subtotal
                    //     SubTotals:(DynamicRows|DynamicColumns)
                    //       DynamicsColumns|DynamicsColumn:(type=MECHModel.DynamicsColumn)
                    //         Position
                    //         Rectangle
                    //         TablixProperties(DynamicRowHeadings|DynamicColumnHeadings)
                    //           HeadingCell: type=MECHMOdel.HeadingCell 
                    //             | HeadingCell(value) type=MECHMOdel.FreestyleHeadingCell      
                    // Result:
                    // TablixMember       
                    //   TablixHeader .Item3
                    //     CellContents .Item3
                    //       ReportItem Item3
                    //     Size 
                    //   TablixMembers
                    var dynamicRow = dynamicColumnsRowsList[index];
                    // The header shows only the first report item of the dynamic definition. Patch
                    // fills in a missing page break on the grouping before it is attached.
                    var tablixMember = new TablixMember
                    {
                        TablixHeader = new TablixHeader
                        {
                            Size = levelSizes[index],
                            CellContents = new CellContents
                            {
                                ReportItem = Transform(dynamicRow.ReportItems[0])
                            }
                        },
                        Grouping = Patch(dynamicRow.Grouping),
                        Visibility = dynamicRow.Visibility
                    };
                    // The member's default sorting is replaced by the dynamic definition's
                    // sorting.
                    tablixMember.Sorting.Clear();
                    tablixMember.Sorting.AddRange(dynamicRow.Sorting);
                    var subtotal = dynamicRow.Subtotal;
                    // A subtotal counts only when it has report items. An empty subtotal produces
                    // no member.
                    var hasSubtotal = subtotal != null && subtotal.ReportItems.Count > 0;
                    var subtotalPosition = default(SubtotalPosition?);
                    if (hasSubtotal)
                    {
                        subtotalPosition = subtotal.Position;
                    }
                    // The subtotal member has no grouping, so it becomes a static sibling of the
                    // group member with the same header size. Its data element name and output
                    // come from the subtotal.
                    var subtotalMember = !hasSubtotal
                            ? null
                            : new TablixMember
                            {
                                TablixHeader = new TablixHeader
                                {
                                    Size = levelSizes[index],
                                    CellContents = new CellContents
                                    {
                                        ReportItem = Transform(subtotal.ReportItems[0])
                                    }
                                },
                                Grouping = null,
                                DataElementName = subtotal.DataElementName,
                                DataElementOutput = subtotal.DataElementOutput,
                            };
                    // On the first level, new members go straight into the root list, which
                    // previousLevelMembers still references.
                    if (previousLevelSize == 0)
                    {
                        // When there is no subtotal, the position is ignored, so the default value
                        // is harmless here.
                        var membersToAdd = GetMembersToAdd(hasSubtotal, subtotalPosition.GetValueOrDefault(), tablixMember, subtotalMember);
                        previousLevelMembers.AddRange(membersToAdd);
                        currentLevelMembers.AddRange(membersToAdd);
                    }
                    else
                    {
                        // Only members that carry a grouping receive the new dynamic level. If the
                        // previous level has no dynamic member, the targets fall back to members
                        // whose parent is dynamic, or that have no TablixMember parent.
                        var memberIndices = previousLevelMembers
                            .FindAll(m => m.Grouping != null)
                            .Select(m => previousLevelMembers.IndexOf(m))
                            .ToArray();
                        var overrideMemberIndices = memberIndices.Count() > 0
                            ? memberIndices
                            : previousLevelMembers
                                .FindAll(m => m.Parent is TablixMember ? (m.Parent as TablixMember).Grouping != null : true)
                                .Select(m => previousLevelMembers.IndexOf(m))
                                .ToArray();
                        Array.Sort(overrideMemberIndices);
                        // For example, a previous level [G, S] where only G has a grouping gives
                        // targets {0}. G receives the new member and subtotal, while S absorbs
                        // this level's size and stays a leaf.
                        Enumerable.Range(0, previousLevelSize).ForEach(leafIndex => 
                        {
                            if (overrideMemberIndices.Contains(leafIndex))
                            {
                                // The first target keeps the original member and every other
                                // target receives a serialized copy. This keeps one object from
                                // ever being attached under two parents. The subtotal follows the
                                // same rule through GetSubtotalMember.
                                var memberToAdd =
                                    leafIndex != overrideMemberIndices[0]
                                        ? Copy(tablixMember)
                                        : tablixMember;
                                var subtotalToAdd =
                                    GetSubtotalMember(hasSubtotal,
                                        leafIndex == overrideMemberIndices[0],
                                        subtotalMember);
                                var membersToAdd =
                                    GetMembersToAdd(hasSubtotal, subtotalPosition.GetValueOrDefault(), memberToAdd, subtotalToAdd);
                                AddChildren(previousLevelMembers[leafIndex],
                                    membersToAdd);
                                currentLevelMembers.AddRange(membersToAdd);
                            }
                            else
                            {
                                // Leaves that get no child at this level absorb the level's size
                                // into their own header instead. This keeps header widths aligned
                                // across sibling branches, since SumLevelSizes follows only the
                                // first branch.
                                previousLevelMembers[leafIndex].TablixHeader.Size = 
                                    Length.Add(
                                        previousLevelMembers[leafIndex].TablixHeader.Size, 
                                        levelSizes[index]);
                                // An absorbing leaf is carried into the current level unchanged,
                                // so deeper levels still see it as a leaf.
                                currentLevelMembers.Add(previousLevelMembers[leafIndex]);
                            }
                        });
                    }
                }
                else if (hasStaticGroupings)
                {
                    // MECHModel: 
                    // Level (RowDynamicColumnsList|ColumnDynamicColumnsList) shall have DynamicRectangles and/or StaticRectangles

                    // RowDynamicColumnsList(Corner)
                    //   Rectangle
                    //   TablixProperties(StaticRowHeadings | StaticColumnHeadings)
                    //      TablixRow
                    //              TablixCell
                    //              TablixCell
                    //      TablixRow
                    //              TablixCell
                    //              TablixCell

                    var membersDscr = staticRowsColumnsList[index];
                    // Each static definition becomes one member without a grouping that shows its
                    // first report item. The members keep the order of the definitions.
                    var staticMembers = new List<TablixMember>();
                    membersDscr.ForEach(s =>
                    {
                        staticMembers.Add(new TablixMember
                        {
                            TablixHeader = new TablixHeader
                            {
                                Size = levelSizes[index],
                                CellContents = new CellContents
                                {
                                    ReportItem = Transform(s.ReportItems[0])
                                }
                            },
                            Grouping = null
                        });
                    });
                    // On the first level, the static members become root members.
                    if (previousLevelSize == 0)
                    {
                        previousLevelMembers.AddRange(staticMembers);
                        currentLevelMembers.AddRange(staticMembers);
                    }
                    else
                    {
                        var dynamicMemberIndices = previousLevelMembers
                            .FindAll(m => m.Grouping != null)
                            .Select(m => previousLevelMembers.IndexOf(m))
                            .ToArray();
                        // A static level below dynamic members needs exactly one grouped member in
                        // the previous level. That member keeps the originals, and every other
                        // previous member gets copies.
                        if (dynamicMemberIndices.Count() != 1)
                        {
                            // A static level placed under zero or several grouped members cannot
                            // be laid out, so the conversion stops here and Transform logs the
                            // failure.
                            throw new Exception(
                                "Invalid Matrix structure.");
                        }
                        // Unlike the dynamic path, every previous member receives the full set of
                        // static members here. For example, a previous level [S1, G, S2] gives
                        // originals to G and copies to S1 and S2.
                        for (var i = 0; i < previousLevelSize; i++)
                        {
                            var memberToAdd = staticMembers.Select(m => i == dynamicMemberIndices[0]
                                        ? m
                                        : Copy(m)).ToArray();
                            AddChildren(previousLevelMembers[i],
                                memberToAdd);
                            currentLevelMembers.AddRange(memberToAdd);
                        }
                    }
                    // Holds only the most recent static level. If static levels occur more than
                    // once, the earlier ones are replaced.
                    staticLevelMembers = currentLevelMembers;
                }
                else
                {
                    // A grouping level with neither kind of content stops the conversion. The
                    // message names the row or column variant.
                    throw new Exception($"{(isColumnHierarchy ? "Column" : "Row")}Grouping must have either Dynamic{(isColumnHierarchy ? "Column" : "Row")}s or Static{(isColumnHierarchy ? "Column" : "Row")}s.");
                }
                // The members built at this level become the targets for the next level. After the
                // last level they are the leaves returned below.
                previousLevelMembers = currentLevelMembers;
            });
            // The hierarchy is rewritten from rootMembers, which holds only the first level.
            // Deeper members hang beneath them as children.
            hierarchy.TablixMembers.Clear();
            hierarchy.TablixMembers.AddRange(rootMembers);
            // Without any static level the output is an empty list. BuildRowsCellsScheme then
            // expects a single source cell or row.
            hierarchyStatics = new List<TablixMember>(staticLevelMembers ?? Enumerable.Empty<TablixMember>());
            return previousLevelMembers;
        }

        /// <summary>
        /// Appends the children to the member's TablixMembers. Null arguments throw rather than
        /// being skipped.
        /// </summary>
        private void AddChildren(TablixMember member, IEnumerable<TablixMember> children)
        {
            if (member == null)
            {
                throw new ArgumentNullException(nameof(member));
            }
            if (children == null)
            {
                throw new ArgumentNullException(nameof(children));
            }
            member.TablixMembers.AddRange(children);
        }

        /// <summary>
        /// Returns null when there is no subtotal, the original subtotal member for the first
        /// target, and a serialized copy for every other target.
        /// </summary>
        private TablixMember GetSubtotalMember(bool hasSubtotal, bool isOriginal, TablixMember original)
        {
            if (!hasSubtotal)
            {
                return null;
            }
            return isOriginal
                ? original
                : Copy(original);
        }

        private IEnumerable<TablixMember> GetMembersToAdd(bool hasSubtotal, SubtotalPosition position, TablixMember tablixMember, TablixMember subtotalMember)
        {
            if (!hasSubtotal)
            {
                return new[]{ tablixMember };
            }
            // Placement depends only on whether the position equals the enum's default value. At
            // the default, the subtotal follows the group member. Any other value puts the
            // subtotal first.
            return position != default(SubtotalPosition)
                ? new[]{ subtotalMember, tablixMember}
                : new[]{ tablixMember, subtotalMember};
        }

        /// <summary>
        /// Expands the matrix cells into the tablix body so that there is one body column per
        /// column leaf and one body row per row leaf. Unused source cells, rows and columns are
        /// replaced by copies.
        /// </summary>
        private void ProcessMatrixRowsColumns(
            IEnumerable<MatrixRow> matrixRows, IEnumerable<MatrixColumn> matrixColumns,
            TablixBody body, 
            IList<TablixMember> rowHierarchyStatics,
            IList<TablixMember> rowHierarchyLeaves,
            IList<TablixMember> columnHierarchyStatics,
            IList<TablixMember> columnHierarchyLeaves)
        {
            // The later indexing into initialRows[0] and the hierarchy leaves relies on these
            // checks.
            if (matrixRows == null || !matrixRows.Any())
            {
                throw new Exception("Matrix has no rows.");
            }
            if (matrixColumns == null || !matrixColumns.Any())
            {
                throw new Exception("Matrix has no columns.");
            }
            if (rowHierarchyStatics == null)
            {
                throw new ArgumentNullException(nameof(rowHierarchyStatics));
            }
            if (rowHierarchyLeaves == null || !rowHierarchyLeaves.Any())
            {
                throw new ArgumentException(nameof(rowHierarchyLeaves));
            }
            if (columnHierarchyStatics == null)
            {
                throw new ArgumentNullException(nameof(columnHierarchyStatics));
            }
            if (columnHierarchyLeaves == null || !columnHierarchyLeaves.Any())
            {
                throw new ArgumentException(nameof(columnHierarchyLeaves));
            }

            var initialRows = new List<TablixRow>();
            matrixRows.ForEach(row =>
            {
                // Each matrix row becomes a tablix row of the same height. Each cell shows only
                // its first report item after it is transformed.
                var tablixRow = new TablixRow
                {
                    Height = row.Height
                };
                var cells = row.MatrixCells.Select(cell => new TablixCell
                {
                    CellContents = new CellContents
                    {
                        ColSpan = 1,
                        RowSpan = 1,
                        ReportItem = Transform(cell.ReportItems[0])
                    }
                }).ToArray();
                tablixRow.TablixCells.Clear();
                tablixRow.TablixCells.AddRange(cells);
                initialRows.Add(tablixRow);
            });

            // Source column widths are kept in order. The column scheme below indexes into this
            // list.
            var initialColumns = matrixColumns.Select(column => new TablixColumn
            {
                Width = column.Width
            }).ToList();

            var resultRows = new List<TablixRow>();
            var resultColumns = new List<TablixColumn>();

            // Columns are expanded first, cell by cell within each source row. The rows are then
            // expanded from those already-widened rows, so the cells of copied rows come out in
            // the final column layout.
            var cellsScheme = BuildRowsCellsScheme(columnHierarchyStatics, columnHierarchyLeaves, 
                initialRows[0].TablixCells.Count);

            // creating columns
            initialRows.ForEach(row =>
            {
                var resultRow = new TablixRow
                {
                    Height = row.Height
                };
                // Each row is assumed to have at least as many cells as the first row, since the
                // scheme was built from that count. For example, the scheme
                // (0,false),(0,true),(0,false) turns a one-cell row into copy, original, copy.
                var cells = cellsScheme
                    .Select(desc => new { desc, initialCell = row.TablixCells[desc.Key] })
                    .Select(by => by.desc.Value
                                      ? by.initialCell
                                      : Copy(by.initialCell))
                    .ToArray();
                resultRow.TablixCells.Clear();
                resultRow.TablixCells.AddRange(cells);
                resultRows.Add(resultRow);
            });

            // Columns follow the same scheme as the cells. Copies come from the TablixColumn
            // overload, which builds a new column with the same width.
            cellsScheme.ForEach(desc => 
            {
                resultColumns.Add(
                    desc.Value
                            ? initialColumns[desc.Key]
                            : Copy(initialColumns[desc.Key])
                );
            });
            
            // The widened rows become the input for the row stage, so every copied row already has
            // the final cell count.
            initialRows = resultRows;
            resultRows = new List<TablixRow>();
            // creating rows
            BuildRowsCellsScheme(rowHierarchyStatics, rowHierarchyLeaves, initialRows.Count)
                .ForEach(desc =>
                {
                    resultRows.Add(desc.Value
                                      ? initialRows[desc.Key]
                                      : Copy(initialRows[desc.Key]));
                });
            
            // The body's rows and columns are replaced by the expanded sets.
            body.TablixRows.Clear();
            body.TablixRows.AddRange(resultRows);
            body.TablixColumns.Clear();
            body.TablixColumns.AddRange(resultColumns);
        }

        /// <summary>
        /// Produces one entry per output row or column, as a pair of the source cell or row index
        /// and a flag telling whether to reuse the original object (true) or a copy (false).
        /// Exactly one entry per source index is flagged true, so each original object is placed
        /// only once.
        /// </summary>
        private IEnumerable<KeyValuePair<int, bool>> BuildRowsCellsScheme(IList<TablixMember> hierarchyStatics, IList<TablixMember> hierarchyLeaves, int initialRowsCellsCount)
        {
            var rowsCellsScheme = new List<KeyValuePair<int, bool>>();
            // Without static members the matrix must hold a single cell or row. It is repeated
            // once per leaf, and the original goes to the single dynamic leaf. For example, three
            // leaves with the dynamic one in the middle give (0,false),(0,true),(0,false).
            if (hierarchyStatics.Count() == 0)
            {
                if (initialRowsCellsCount != 1)
                {
                    throw new Exception("Invalid Matrix structure.");
                }
                // Exactly one grouped leaf may exist here. Zero or several cannot say where the
                // single source cell or row belongs.
                TablixMember[] dynamicLeaf = hierarchyLeaves.Where(m => m.Grouping != null).ToArray();
                if (dynamicLeaf.Length != 1)
                {
                    throw new Exception("Invalid Matrix structure.");
                }
                var dynamicLeafIndex = hierarchyLeaves.IndexOf(dynamicLeaf[0]);
                Enumerable.Range(0, hierarchyLeaves.Count).ForEach(i =>
                    {
                        rowsCellsScheme.Add(new KeyValuePair<int, bool>(0, i == dynamicLeafIndex));
                    });
            }
            else
            {
                // Statics are grouped by parent, so each group is one set of static siblings. A
                // group with a non-grouped TablixMember parent is handled differently from one
                // under a grouped member or under the hierarchy root.
                var members = hierarchyStatics
                    .GroupBy(m => m.Parent)
                    .ToArray();
                var initialRowCellsIndices = Enumerable.Range(0, initialRowsCellsCount);
                members.ForEach(groupByParent =>
                {
                    var parent = groupByParent.Key as TablixMember;
                    // When statics are nested under another static member, every one of them must
                    // be a leaf. Each source index is then added once, as a copy.
                    if (parent != null && parent.Grouping == null)
                    {
                        if (groupByParent.Any(m => !hierarchyLeaves.Contains(m)))
                        {
                            throw new Exception("Invalid Matrix structure.");
                        }
                        // Static leaves under a non-grouped parent map to every source index as
                        // copies.
                        initialRowCellsIndices.ForEach(i => rowsCellsScheme.Add(new KeyValuePair<int, bool>(i, false)));
                    }
                    else
                    {
                        // note that .count may be 0, parent == null
                        var staticMembersInGroup = groupByParent.ToArray();
                        // Each leaf is assigned to the static sibling it descends from. Leaves
                        // outside this sibling group have no ancestor among its members and are
                        // dropped.
                        var leavesByStatics = hierarchyLeaves
                            .GroupBy(m => GetAncestor(m, staticMembersInGroup))
                            .Where(groupByStatic => groupByStatic.Key != null)
                            .ToList();

                        // leaf groups size must be equals
                        if (!leavesByStatics.All(x => x.Count() == leavesByStatics[0].Count()))
                        {
                            throw new Exception("Invalid Matrix structure.");
                        }
                        // For example, statics [A, B] whose leaf groups are [D, T] and [D', T'],
                        // with D and D' grouped, give (0,true),(0,false),(1,true),(1,false).
                        // Source index 0 serves A's branch and index 1 serves B's branch.
                        Enumerable.Range(0, leavesByStatics.Count).ForEach(leafGroupIndex =>
                            {
                                // initial row should include at least one dynamic
                                var  curLeavesByStatics = leavesByStatics[leafGroupIndex].ToList();
                                var dynamics = curLeavesByStatics.FindAll(l => l.Grouping != null);

                                var dynamicCount = dynamics.Count;
                                // A leaf group without any grouped leaf must consist of the static
                                // member alone.
                                if (dynamicCount == 0)
                                {
                                    // it should be statics only
                                    // and they should be properly placed
                                    if (
                                        curLeavesByStatics.Count != 1
                                        || curLeavesByStatics[0] != leavesByStatics[leafGroupIndex].Key)
                                    {
                                        throw new Exception(
                                            "Invalid Matrix structure.");
                                    }
                                    // In this branch the source index is the position of the
                                    // static group, not of the leaf.
                                    rowsCellsScheme.Add(new KeyValuePair<int, bool>(leafGroupIndex, true));
                                }
                                else if (dynamicCount == 1)
                                {
                                    var dynamicLeafIndex =
                                        curLeavesByStatics.IndexOf(dynamics[0]);
                                    Enumerable.Range(0, curLeavesByStatics.Count)
                                        .ForEach(leafIndex =>
                                        {
                                            rowsCellsScheme.Add(new KeyValuePair<int, bool>(leafGroupIndex, leafIndex == dynamicLeafIndex));
                                        });
                                }
                                else
                                {
                                    throw new Exception("Invalid Matrix structure.");
                                }
                            });
                    }
                });
            }
            return rowsCellsScheme;
        }

        /// <summary>
        /// Walks up from the member itself through TablixMember parents and returns the first
        /// member found in the candidate set. It stops with null at the first parent that is not a
        /// TablixMember.
        /// </summary>
        private TablixMember GetAncestor(TablixMember member, IEnumerable<TablixMember> possibleAncestors)
        {
            for (var result = member; result != null; result = result.Parent as TablixMember)
            {
                if (possibleAncestors.Contains(result))
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// The overloads below pass their argument to the copier, except TablixColumn, which is
        /// copied directly without the serializer or any renaming.
        /// </summary>
        private ReportItem Copy(ReportItem reportItem)
        {
            return reportComponentCopier.Copy(reportItem);
        }

        private TablixMember Copy(TablixMember tablixMember)
        {
            return reportComponentCopier.Copy(tablixMember);
        }

        private TablixRow Copy(TablixRow tablixRow)
        {
            return reportComponentCopier.Copy(tablixRow);
        }

        private TablixCell Copy(TablixCell tablixCell)
        {
            return reportComponentCopier.Copy(tablixCell);
        }

        private TablixColumn Copy(TablixColumn tablixColumn)
        {
            if (tablixColumn == null)
            {
                throw new ArgumentNullException(nameof(tablixColumn));
            }
          
            // Only Width is carried over to the new column.
            return new TablixColumn
            {
                Width = tablixColumn.Width  
            };
        }

        #endregion

        #region 'Public' part

        /// <summary>
        /// Each call gets a fresh transformer, so the name registry and the log cover one report
        /// only. The report is changed in place, and the returned entries describe what happened.
        /// </summary>
        public static TransformationInfoEntry[] Transform(Report pageReport)
        {
            if (pageReport == null)
                throw new ArgumentNullException(nameof(pageReport));

            var transformer = new ReportItemsTransformer(pageReport);
            return transformer.TransformReport();
        }

        #endregion

        #region Initialization

        private ReportItemsTransformer(Report pageReport)
        {
            if (pageReport == null)
                throw new ArgumentNullException(nameof(pageReport));

            report = pageReport;
            // The NameProvider must exist before the copier, which takes it as a dependency. It
            // reads the report's names at this point, before any transformation.
            nameProvider = new NameProvider(pageReport);
            // The provider is given a function that returns the report, rather than the report
            // itself.
            serializationProvider = new DesignerSerializationProvider(() => pageReport);
            reportComponentCopier = new ReportComponentCopier(nameProvider, serializationProvider);
            transformationInfo = new TransformationInfo();
        }

        /// <summary>
        /// Keeps two separate sets, one for report item names and one for grouping names, so an
        /// item and a group may share a name. All stored names are lower-cased.
        /// </summary>
        private class NameProvider
        {
            #region Fields

            private readonly HashSet<string> reportItemNames;
            private readonly HashSet<string> groupNames;

            #endregion

            #region Initialization

            public NameProvider(Report report)
            {
                if (report == null)
                    throw new ArgumentNullException(nameof(report));

                reportItemNames = new HashSet<string>();
                groupNames = new HashSet<string>();

                CollectNames(report);
            }

            #endregion

            #region Private methods

            /// <summary>
            /// Seeds the sets with every existing item and group name in the report, so any name
            /// generated later cannot clash with one already present.
            /// </summary>
            private void CollectNames(IReportComponent component)
            {
                // Visits every component of the report and reads its Name and Grouping properties
                // by name. Values that are not a string or a Grouping are ignored.
                ComponentTraversal.Traverse(component, c =>
                {
                    if (c == null)
                        return;

                    var name = c.GetProperty("Name") as string;
                    Add(reportItemNames, name);

                    var grouping = c.GetProperty("Grouping") as Grouping;
                    if (grouping != null)
                        Add(groupNames, grouping.Name);
                });
            }

            #endregion

            #region 'Public' API

            /// <summary>
            /// A null item is ignored. Without a template, the runtime type's short name plus a
            /// counter is used, and the new name is registered at once so the next call cannot
            /// reuse it.
            /// </summary>
            public void SetName(ReportItem reportItem, string template = null)
            {
                if (reportItem == null)
                    return;

                var name = GenerateName(reportItemNames, string.IsNullOrEmpty(template) ? reportItem.GetType().Name : template);

                reportItem.Name = name;
                Add(reportItemNames, name);
            }

            /// <summary>
            /// Groupings use "Group" as the default template, which gives Group1, Group2 and so on
            /// against the grouping set.
            /// </summary>
            public void SetName(Grouping grouping, string template = null)
            {
                if (grouping == null)
                    return;

                var name = GenerateName(groupNames, string.IsNullOrEmpty(template) ? "Group" : template);

                grouping.Name = name;
                Add(groupNames, name);
            }

            /// <summary>
            /// Always appends a counter starting at 1, even when the bare template is free. For
            /// example, "Textbox" gives "Textbox1", or "Textbox2" if "textbox1" is already taken.
            /// Matching is case-insensitive because names are stored lower-cased.
            /// </summary>
            private string GenerateName(ICollection<string> existingNames, string template = null)
            {
                var proposedName = string.IsNullOrEmpty(template) ? "Item" : template;

                int index = 0;
                var name = proposedName;

                // The loop ends at the first suffixed name that is not taken. Because the counter
                // starts at 1, the plain template is never returned.
                do
                {
                    index++;
                    name = $"{proposedName}{index}";
                } while (Contains(existingNames, name));

                return name;
            }

            private bool Contains(ICollection<string> existingNames, string name)
            {
                // Stored names are lower-cased in Add, so the lookup must lower-case too. Null or
                // empty names are passed through unchanged and are never stored.
                return existingNames.Contains(string.IsNullOrEmpty(name) ? name : name.ToLower());
            }

            /// <summary>
            /// Null or empty names are skipped, so they never occupy a slot.
            /// </summary>
            private void Add(ICollection<string> existingNames, string name)
            {
                if (string.IsNullOrEmpty(name))
                    return;

                existingNames.Add(name.ToLower());
            }

            #endregion
        }

        /// <summary>
        /// Produces deep copies with fresh names. The TablixMember, TablixRow and TablixCell
        /// overloads wrap their argument in a dummy Tablix and reuse the ReportItem overload.
        /// </summary>
        private class ReportComponentCopier
        {
            #region Fields

            private readonly NameProvider nameProvider;
            private readonly IComponentSerializationProvider serializationProvider;

            #endregion

            #region Initialization

            public ReportComponentCopier(NameProvider _nameProvider, IComponentSerializationProvider serializationProvider)
            {
                if (_nameProvider == null)
                    throw new ArgumentNullException(nameof(_nameProvider));
                if (serializationProvider == null)
                    throw new ArgumentNullException(nameof(serializationProvider));

                nameProvider = _nameProvider;
                this.serializationProvider = serializationProvider;
            }

            #endregion

            #region Private methods

            private void SetName(ReportItem reportItem, string template = null)
            {
                nameProvider.SetName(reportItem, template);
            }

            private void SetName(Grouping grouping, string template = null)
            {
                nameProvider.SetName(grouping, template);
            }

            #endregion

            #region 'Public' API

            /// <summary>
            /// Deep copy through a serialize and deserialize round trip using the designer
            /// serializer. Every ReportItem in the copy is then renamed, and so is every named
            /// Grouping, so names stay unique across the report. Copies are registered in the
            /// shared NameProvider.
            /// </summary>
            public ReportItem Copy(ReportItem reportItem)
            {
                if (reportItem == null)
                {
                    return null;
                }

                var type = reportItem.GetType();
                // The serializer is picked by the item's runtime type. A provider result that does
                // not implement IComponentSerializationService counts as missing.
                var serializer = serializationProvider.GetSerializer(type) as IComponentSerializationService;
                if (serializer == null)
                {
                    throw new Exception($"Cannot get serializer for {type.FullName}.");
                }

                var serializedReportItemText = string.Empty;
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                {
                    serializer.Serialize(reportItem, ms);
                    // The serialized bytes are decoded as UTF-8 text and encoded again for the
                    // deserializer. Empty text is treated as a serialization failure.
                    serializedReportItemText = System.Text.Encoding.UTF8.GetString(ms.ToArray());
                }
                if (string.IsNullOrEmpty(serializedReportItemText))
                {
                    throw new Exception($"Cannot serialize {type.FullName}.");
                }
                var copy = serializer.Deserialize(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(serializedReportItemText))) as ReportItem;
                if (copy == null)
                {
                    throw new Exception($"Cannot deserialize {type.FullName}.");
                }

                // The traversal renames every report item in the copy, the copied root included,
                // so a copy never keeps its source's name.
                ComponentTraversal.Traverse(copy, c =>
                {
                    if (c == null)
                    {
                        return;
                    }
                    var itemData = c as ReportItem;
                    if (itemData != null)
                    {
                        SetName(itemData, null);
                    }
                    // in MECHModel TablixHeadersData there was Grouping property, now they are moved to TablixMember
                    // in the current api
                    var grouping = c.GetProperty("Grouping") as Grouping;
                    // Unnamed groupings are left unnamed. Only groupings that already had a name
                    // receive a fresh unique one, so the copy cannot collide with the original's
                    // group name.
                    if (grouping != null && !string.IsNullOrEmpty(grouping.Name))
                    {
                        SetName(grouping); // there is no template
                    }
                });
                return copy;
            }

            /// <summary>
            /// The serializer copies whole report items only, so the member is wrapped in a
            /// throwaway Tablix, copied, and unwrapped again. Adding the member to the dummy
            /// hierarchy re-parents it, and the saved parent is restored afterwards so the original
            /// stays attached to its real tree.
            /// </summary>
            public TablixMember Copy(TablixMember member)
            {
                if (member == null)
                {
                    throw new ArgumentNullException(nameof(member));
                }
                var parent = member.Parent;
                var container = new Tablix
                {
                    Name = "DummyForCopyingTablixMember"
                };
                container.TablixColumnHierarchy.TablixMembers.Clear();
                container.TablixColumnHierarchy.TablixMembers.Add(member);

                // The dummy Tablix passes through the ReportItem copy, so it is renamed as well,
                // and its generated name is registered in the shared NameProvider.
                var result = Copy(container) as Tablix;
                if (result == null
                    || result.TablixColumnHierarchy == null
                    || result.TablixColumnHierarchy.TablixMembers == null
                    || result.TablixColumnHierarchy.TablixMembers.Count != 1
                    || result.TablixColumnHierarchy.TablixMembers[0] == null)
                {
                    throw new Exception($"Cannot copy {container.GetType().FullName}.");
                }

                // This must run after the copy. Without it the original member would keep pointing
                // at the discarded dummy Tablix, and later Parent-based checks such as GroupBy(m
                // => m.Parent) or GetAncestor would misbehave.
                member.Parent = parent;
                return result.TablixColumnHierarchy.TablixMembers[0];
            }

            /// <summary>
            /// Same wrap, copy and unwrap scheme as for TablixMember, with the row placed in the
            /// dummy body. The original row's parent is restored after the copy.
            /// </summary>
            public TablixRow Copy(TablixRow row)
            {
                if (row == null)
                {
                    throw new ArgumentNullException(nameof(row));
                }

                var parent = row.Parent;
                var container = new Tablix
                {
                    Name = "DummyForCopyingTablixRow"
                };
                container.TablixBody.TablixRows.Clear();
                container.TablixBody.TablixRows.Add(row);

                var result = Copy(container) as Tablix;
                if (result == null
                    || result.TablixBody == null
                    || result.TablixBody.TablixRows == null
                    || result.TablixBody.TablixRows.Count != 1
                    || result.TablixBody.TablixRows[0] == null)
                {
                    throw new Exception($"Cannot copy {container.GetType().FullName}.");
                }

                row.Parent = parent;
                return result.TablixBody.TablixRows[0];
            }

            /// <summary>
            /// The cell needs a row and a body to be serializable, so a one-row dummy with a fixed
            /// height is built around it. Only the copied cell is returned, and the original cell's
            /// parent is restored.
            /// </summary>
            public TablixCell Copy(TablixCell cell)
            {
                if (cell == null)
                {
                    throw new ArgumentNullException(nameof(cell));
                }

                var parent = cell.Parent;
                var container = new Tablix
                {
                    Name = "DummyForCopyingTablixCell"
                };
                // The fixed row height exists only so the dummy body has a sized row. Only the
                // copied cell is returned.
                var containerRow = new TablixRow
                {
                    Height = (Length)"0.25in"
                };
                containerRow.TablixCells.Clear();
                containerRow.TablixCells.Add(cell);
                container.TablixBody.TablixRows.Clear();
                container.TablixBody.TablixRows.Add(containerRow);

                var result = Copy(container) as Tablix;
                if (result == null
                    || result.TablixBody == null
                    || result.TablixBody.TablixRows == null
                    || result.TablixBody.TablixRows.Count != 1
                    || result.TablixBody.TablixRows[0] == null
                    || result.TablixBody.TablixRows[0].TablixCells == null
                    || result.TablixBody.TablixRows[0].TablixCells.Count != 1
                    || result.TablixBody.TablixRows[0].TablixCells[0] == null)
                {
                    throw new Exception($"Cannot copy {container.GetType().FullName}.");
                }

                cell.Parent = parent;
                return result.TablixBody.TablixRows[0].TablixCells[0];
            }

            #endregion
        }

        /// <summary>
        /// Append-only log of transformation entries for one run.
        /// </summary>
        private class TransformationInfo
        {
            #region Fields

            private readonly List<TransformationInfoEntry> info;

            #endregion

            #region Initialization

            public TransformationInfo()
            {
                info = new List<TransformationInfoEntry>();
            }

            #endregion

            #region 'Public' API

            public TransformationInfoEntry[] GetEntries()
            {
                // Returns a snapshot array. Entries logged later do not appear in it.
                return info.ToArray();
            }

            /// <summary>
            /// Name, source type and result type must all be non-empty, or ArgumentException is
            /// thrown.
            /// </summary>
            public void Log(string name, string sourceType, string resultType, IEnumerable<Exception> errors)
            {
                if (string.IsNullOrEmpty(name))
                    throw new ArgumentException(nameof(name));
                if (string.IsNullOrEmpty(sourceType))
                    throw new ArgumentException(nameof(sourceType));
                if (string.IsNullOrEmpty(resultType))
                    throw new ArgumentException(nameof(resultType));

                // Errors is null when there are none, so successful entries carry null rather than
                // an empty array.
                var transformationErrors = errors != null && errors.Any()
                                               ? errors.Select(e => new TransformationError(e))
                                               : null;

                info.Add(new TransformationInfoEntry
                {
                    Name = name,
                    SourceType = sourceType,
                    ResultType = resultType,
                    Errors = transformationErrors != null ? transformationErrors.ToArray() : null
                });
            }

            #endregion
        }

        #endregion

        #region 'Common' routines

        /// <summary>
        /// Cases are tested in order and the first match wins. Types without a case are returned
        /// unchanged, and Transform then logs nothing for them because the type did not change.
        /// </summary>
        private ReportItem TransformReportItem(ReportItem reportItem)
        {
            if (reportItem == null)
                throw new ArgumentNullException(nameof(reportItem));

            switch (reportItem)
            {
                // Only the BandedList custom type is handled. Other custom items fall through and
                // are returned unchanged.
                case CustomReportItem customReportItem:
                    switch (customReportItem.Type)
                    {
                        case "BandedList":
                            return TransformBandedList(customReportItem);
                    }
                    break;
                case Container container:
                    return TransformContainer(container);
                case FixedPage fixedPage:
                    return TransformFixedPage(fixedPage);
                case List list:
                    return TransformList(list);
                case Matrix matrix:
                    return TransformMatrix(matrix);
                case Table table:
                    return TransformTable(table);
                case Tablix tablix:
                    return TransformTablix(tablix);
                case Chart chart:
                    return TransformChart(chart);
            }

            // Also reached by custom items whose Type is anything other than BandedList.
            return reportItem;
        }

        /// <summary>
        /// Shared by bodies, containers, lists and fixed pages. Every direct child goes through
        /// Transform, which recurses into nested items.
        /// </summary>
        private void ProcessIRdlContainer(IRdlContainer container)
        {
            if (container == null)
                throw new ArgumentNullException(nameof(container));

            // Materialized before Clear, because the lazy Select would otherwise read from a
            // collection that had just been emptied.
            var reportItems = container.ReportItems
                .Select(ri => Transform(ri))
                .ToArray();

            container.ReportItems.Clear();
            container.ReportItems.AddRange(reportItems);
        }

        /// <summary>
        /// Both results start at zero, so an empty collection yields a 0 by 0 size. The extents are
        /// measured from the container origin as Left plus Width and Top plus Height.
        /// </summary>
        private Tuple<Length, Length> GetBoundingRectangleSizes(IEnumerable<ReportItem> reportItems)
        {
            // For example, items at Left 1in with Width 2in and at Left 0.5in with Width 1in give
            // a width of 3in.
            var resultWidth = Length.Zero;
            var resultHeight = Length.Zero;
            reportItems.ForEach(ri =>
            {
                var w = ri.Left + ri.Width;
                var h = ri.Top + ri.Height;
                if (resultWidth < w)
                    resultWidth = w;
                if (resultHeight < h)
                    resultHeight = h;
            });
            return new Tuple<Length, Length>(resultWidth, resultHeight);
        }

        /// <summary>
        /// Containers are only grown to fit their children. An invalid Width or Height is left as
        /// is.
        /// </summary>
        private void AdjustContainerSize<T>(T container) where T : ReportItem, IRdlContainer
        {
            // Must run after the children are transformed, since a converted child such as a
            // tablix may have a new size.
            if (container == null)
                throw new ArgumentNullException(nameof(container));

            var boundingRectSize = GetBoundingRectangleSizes(container.ReportItems);
            if (container.Width.IsValid && container.Width < boundingRectSize.Item1)
                container.Width = boundingRectSize.Item1;
            if (container.Height.IsValid && container.Height < boundingRectSize.Item2)
                container.Height = boundingRectSize.Item2;
        }

        /// <summary>
        /// Children are transformed first, and then the container is grown to fit them.
        /// </summary>
        private ReportItem TransformContainer(Container container)
        {
            if (container == null)
                throw new ArgumentNullException(nameof(container));

            ProcessIRdlContainer(container);
            AdjustContainerSize(container);

            return container;
        }

        private ReportItem TransformBandedList(CustomReportItem bList)
        {
            // Row groupings are processed first, then column groupings. Only their nested report
            // items change, and the banded list itself is returned as is.
            var dataGrouping = bList.CustomData.DataRowGroupings.Concat(bList.CustomData.DataColumnGroupings);
            foreach (var grouping in dataGrouping)
                TransformDataGrouping(grouping);

            return bList;
        }

        /// <summary>
        /// Depth-first: nested groupings are transformed before this grouping's own items.
        /// </summary>
        private void TransformDataGrouping(DataGrouping dataGrouping)
        {
            foreach (var nestedDataGrouping in dataGrouping.DataGroupings)
                TransformDataGrouping(nestedDataGrouping);

            // Items are replaced in place by index, because Transform may return a different
            // object.
            for (int i = 0; i < dataGrouping.ReportItems.Count; i++)
                dataGrouping.ReportItems[i] = Transform(dataGrouping.ReportItems[i]);
        }

        /// <summary>
        /// Each page is processed as a container. Unlike containers and lists, the fixed page is
        /// not resized.
        /// </summary>
        private ReportItem TransformFixedPage(FixedPage fixedPage)
        {
            if (fixedPage == null)
                throw new ArgumentNullException(nameof(fixedPage));

            fixedPage.Pages.ForEach(page => ProcessIRdlContainer(page));
            return fixedPage;
        }

        /// <summary>
        /// Like TransformContainer, a list is grown to fit its transformed children but never
        /// shrunk.
        /// </summary>
        private ReportItem TransformList(List list)
        {
            if (list == null)
                throw new ArgumentNullException(nameof(list));

            ProcessIRdlContainer(list);
            AdjustContainerSize(list);

            return list;
        }

        /// <summary>
        /// Name is copied as well, so the converted item keeps the source item's name. The Style
        /// object is assigned rather than rebuilt.
        /// </summary>
        private void CopyReportItemProperties(ReportItem target, ReportItem source)
        {
            target.Action = source.Action;
            target.Bookmark = source.Bookmark;
            target.Custom = source.Custom;
            target.DataElementName = source.DataElementName;
            target.DataElementOutput = source.DataElementOutput;
            target.Height = source.Height;
            target.KeepTogether = source.KeepTogether;
            target.Label = source.Label;
            target.LayerName = source.LayerName;
            target.Left = source.Left;
            target.LinkToChild = source.LinkToChild;
            target.Name = source.Name;
            target.Style = source.Style;
            target.ToolTip = source.ToolTip;
            target.Top = source.Top;
            target.Visibility = source.Visibility;
            target.Width = source.Width;
            target.ZIndex = source.ZIndex;
        }

        /// <summary>
        /// DataSetParameters are appended to whatever the target already holds, while Filters are
        /// cleared first and then filled from the source.
        /// </summary>
        private void CopyDataRegionProperties(DataRegion target, DataRegion source)
        {
            CopyReportItemProperties(target, source);
            target.DataSetName = source.DataSetName;
            target.DataSetParameters.AddRange(source.DataSetParameters);
            target.Filters.Clear();
            source.Filters.ForEach(f => target.Filters.Add(f));
            target.FixedHeight = source.FixedHeight;
            target.FixedWidth = source.FixedWidth;
            target.NewSection = source.NewSection;
            target.NoRows = source.NoRows;
            target.OverflowName = source.OverflowName;
            target.PageBreakAtEnd = source.PageBreakAtEnd;
            target.PageBreakAtStart = source.PageBreakAtStart;
        }

        /// <summary>
        /// Empty, "inherit" and "inherited", compared case-insensitively, are all treated as unset.
        /// </summary>
        ExpressionInfo CutInherited(ExpressionInfo expr)
        {
            // The expression is compared through its string form.
            if (string.IsNullOrEmpty((string)expr) ||
                string.Equals((string)expr, "inherit", StringComparison.OrdinalIgnoreCase) ||
                string.Equals((string)expr, "inherited", StringComparison.OrdinalIgnoreCase))
            {
                return ExpressionInfo.EmptyString;
            }
            return expr;
        }

        /// <summary>
        /// Copies only font and text properties. Background, border and padding of the target are
        /// left as they were.
        /// </summary>
        private void CopyTextStyle(Style target, Style source)
        {
            target.Color = source.Color;
            target.FontFamily = source.FontFamily;
            target.FontSize = source.FontSize;
            target.FontStyle = source.FontStyle;
            target.FontWeight = source.FontWeight;
            target.TextAlign = source.TextAlign;
            target.TextDecoration = source.TextDecoration;
            target.TextIndent = source.TextIndent;
            target.TextJustify = source.TextJustify;
        }

        /// <summary>
        /// Mutates and returns the same grouping. A null grouping passes through as null.
        /// </summary>
        private Grouping Patch(Grouping grouping)
        {
            if (grouping == null)
            {
                return null;
            }
            // Reads BreakLocation before the null check on PageBreak. A null PageBreak yields
            // the default BreakLocation, which the following null branch then uses.
            var breakLocation = (grouping.PageBreak?.BreakLocation).GetValueOrDefault();
            // A grouping without a PageBreak receives a new one, so every converted dynamic member
            // has a page-break object.
            if (grouping.PageBreak == null)
            {
                grouping.PageBreak = new PageBreak {
                    BreakLocation = breakLocation
                };
            }
            else if (grouping.PageBreak.BreakLocation == 0)
            {
                grouping.PageBreak.BreakLocation = breakLocation;
            }
            return grouping;
        }
        /// <summary>
        /// Transforms nested items in the header, footer, details and group rows. The table's size
        /// is then recomputed from its columns and rows.
        /// </summary>
        private ReportItem TransformTable(Table table)
        {
            if (table == null)
                throw new ArgumentNullException(nameof(table));

            TransformHeaderFooter(table.Header);
            TransformHeaderFooter(table.Footer);

            if (table.Details != null)
            {
                table.Details.TableRows.ForEach(row =>
                    {
                        row.TableCells.ForEach(cell =>
                            {
                                // Results are gathered into an array before Clear, as in
                                // ProcessIRdlContainer, so the cell keeps its items in their
                                // original order.
                                var reportItems = cell.ReportItems.Select(i => Transform(i)).ToArray();
                                cell.ReportItems.Clear();
                                cell.ReportItems.AddRange(reportItems);
                            }
                        );
                    }
                );
            }

            table.TableGroups.ForEach(tableGroup =>
                {
                    TransformHeaderFooter(tableGroup.Header);
                    TransformHeaderFooter(tableGroup.Footer);
                }
            );

            // The stored size is replaced outright, so unlike containers a table can shrink here.
            table.Width = GetTableWidth(table);
            table.Height = GetTableHeight(table);

            return table;
        }

        /// <summary>
        /// The width is the sum of all column widths. No columns give zero.
        /// </summary>
        private static Length GetTableWidth(Table table)
        {
            var width = Length.Zero;
            table.TableColumns.ForEach(column => { width = Length.Add(width, column.Width); });
            return width;
        }

        /// <summary>
        /// For example, a 0.25in header, two 0.2in detail rows and one group with a 0.25in header
        /// and no footer give 0.9in.
        /// </summary>
        private static Length GetTableHeight(Table table)
        {
            var height = Length.Zero;
            height = Length.Add(height, GetTableHeaderFooterHeight(table.Header));
            height = Length.Add(height, GetTableHeaderFooterHeight(table.Footer));
            if (table.Details != null)
            {
                table.Details.TableRows.ForEach(row =>
                {
                    height = Length.Add(height, row.Height);
                });
            }
            table.TableGroups.ForEach(tableGroup =>
            {
                height = Length.Add(height, GetTableHeaderFooterHeight(tableGroup.Header));
                height = Length.Add(height, GetTableHeaderFooterHeight(tableGroup.Footer));
            });
            return height;
        }

        private static Length GetTableHeaderFooterHeight(HeaderFooter headerFooter)
        {
            var height = Length.Zero;
            // A missing header or footer contributes zero height.
            IEnumerable<TableRow> rows = headerFooter?.TableRows;
            (rows ?? Enumerable.Empty<TableRow>()).ForEach(row =>
            {
                height = Length.Add(height, row.Height);
            });
            return height;
        }

        /// <summary>
        /// Upgrades items nested in an existing tablix: corner cells, header cells in both
        /// hierarchies, and body cells. Cells without contents are skipped, and the size is
        /// recomputed at the end.
        /// </summary>
        private ReportItem TransformTablix(Tablix tablix)
        {
            if (tablix == null)
                throw new ArgumentNullException(nameof(tablix));

            var corner = tablix.TablixCorner;
            if (corner != null)
            {
                corner.TablixCornerRows.ForEach(row =>
                    {
                        row.TablixCornerCell.ForEach(cell =>
                            {
                                if (cell.CellContents != null)
                                {
                                    cell.CellContents.ReportItem = Transform(cell.CellContents.ReportItem);
                                }
                            }
                        );
                    }
                );
            }

            ProcessHierarchy(tablix.TablixColumnHierarchy);
            ProcessHierarchy(tablix.TablixRowHierarchy);

            tablix.TablixBody.TablixRows.ForEach(row =>
                {
                    row.TablixCells.ForEach(cell =>
                        {
                            if (cell.CellContents != null)
                            {
                                cell.CellContents.ReportItem = Transform(cell.CellContents.ReportItem);
                            }
                        }
                    );
                }
            );

            AdjustSizes(tablix);

            return tablix;
        }

        private void ProcessHierarchy(TablixHierarchy hierarchy)
        {
            ProcessTablixMembers(hierarchy.TablixMembers);
        }

        /// <summary>
        /// Recurses through nested members, so header items at every level are transformed.
        /// </summary>
        private void ProcessTablixMembers(IEnumerable<TablixMember> members)
        {
            if (members == null)
                return;

            members.ForEach(m =>
            {
                if (m.TablixHeader != null && m.TablixHeader.CellContents != null)
                {
                    m.TablixHeader.CellContents.ReportItem = Transform(m.TablixHeader.CellContents.ReportItem);
                }
                ProcessTablixMembers(m.TablixMembers);
            });
        }

        private static void AdjustSizes(Tablix tablix)
        {
            if (tablix == null)
                throw new ArgumentNullException(nameof(tablix));

            AdjustInternalSizes(tablix);
            // Width and height are overwritten from the header level sizes and the body, replacing
            // any stored values.
            tablix.Width = CalculateWidth(tablix);
            tablix.Height = CalculateHeight(tablix);
        }

        private static void AdjustInternalSizes(Tablix tablix)
        {
            if (tablix == null)
                throw new ArgumentNullException(nameof(tablix));
        }

        /// <summary>
        /// The width is the row-header depth plus the body columns. The height mirrors this with
        /// the column headers plus the body rows.
        /// </summary>
        internal static Length CalculateWidth(Tablix tablix)
        {
            if (tablix == null)
                throw new ArgumentNullException(nameof(tablix));

            var width = Length.Zero;
            // For example, row header levels of 1in and 0.5in plus body columns of 2in and 2in
            // give 5.5in.
            width = Length.Add(width, SumLevelSizes(tablix.TablixRowHierarchy.TablixMembers));
            tablix.TablixBody.TablixColumns.ForEach(c => { width = Length.Add(width, c.Width); });

            return width;
        }

        internal static Length CalculateHeight(Tablix tablix)
        {
            if (tablix == null)
                throw new ArgumentNullException(nameof(tablix));

            var height = Length.Zero;
            height = Length.Add(height, SumLevelSizes(tablix.TablixColumnHierarchy.TablixMembers));
            tablix.TablixBody.TablixRows.ForEach(r => { height = Length.Add(height, r.Height); });

            return height;
        }

        /// <summary>
        /// Follows only the first member at each level. This is valid because leaves that are
        /// skipped at a level absorb that level's size, as done in ProcessColumnRowGroupings.
        /// </summary>
        private static Length SumLevelSizes(IEnumerable<TablixMember> members)
        {
            // For example, a root member with a 0.3in header whose first child has a 0.2in header
            // and no children gives 0.5in.
            if (members == null || !members.Any())
                return Length.Zero;

            var seed = members.ElementAt(0);
            // A member without a header adds zero at its level but still recurses into its
            // children.
            return Length.Add(seed.TablixHeader != null ? seed.TablixHeader.Size : Length.Zero, SumLevelSizes(seed.TablixMembers));
        }

        #endregion

        #region Transformation info

        private TransformationInfoEntry[] GetTransformationInfo()
        {
            return transformationInfo.GetEntries();
        }

        private void LogTransformationInfo(string name, string sourceType, string resultType, IEnumerable<Exception> errors = null)
        {
            transformationInfo.Log(name, sourceType, resultType, errors);
        }

        #endregion

        #region Nested types

        /// <summary>
        /// Processing must finish before the snapshot, since entries are logged while items are
        /// transformed.
        /// </summary>
        private TransformationInfoEntry[] TransformReport()
        {
            ProcessReport(report);
            return GetTransformationInfo();
        }

        /// <summary>
        /// The section count is read from the field while the bodies come from the parameter.
        /// TransformReport passes the same object for both.
        /// </summary>
        private void ProcessReport(Report report)
        {
            if (report == null)
            {
                throw new ArgumentNullException(nameof(report));
            }

            // Reports without sections use the legacy single Body. Otherwise each section's body
            // is processed and the top-level Body is ignored.
            if (this.report.ReportSections.Count == 0)
            {
                ProcessBody(report.Body);
            }
            else
            {
                foreach (ReportSection section in report.ReportSections)
                {
                    ProcessBody(section.Body);
                }
            }
        }

        /// <summary>
        /// Transforms the body's items first, then grows the body height and the owning report's or
        /// section's width to fit them.
        /// </summary>
        private void ProcessBody(Body body)
        {
            if (body == null)
            {
                throw new ArgumentNullException(nameof(body));
            }

            ProcessIRdlContainer(body);

            //adjust body size
            var boundingRectSize = GetBoundingRectangleSizes(body.ReportItems);
            // Only grows a size and never shrinks it. The width goes on the Report or
            // ReportSection, while the height goes on the body itself.
            if (body.Parent is Report report)
            {
                if (report.Width < boundingRectSize.Item1)
                {
                    report.Width = boundingRectSize.Item1;
                }
                if (body.Height < boundingRectSize.Item2)
                {
                    body.Height = boundingRectSize.Item2;
                }
            }
            else if (body.Parent is ReportSection section)
            {
                if (section.Width < boundingRectSize.Item1)
                {
                    section.Width = boundingRectSize.Item1;
                }
                if (body.Height < boundingRectSize.Item2)
                {
                    body.Height = boundingRectSize.Item2;
                }
            }
            else
            {
                // A body attached to any other parent stops the run. This exception is not caught
                // by Transform.
                throw new Exception("Body parent must be Report or ReportSection");
            }
        }

        /// <summary>
        /// Central entry for every nested item. A failure inside one item is caught here and logged
        /// with the source type as the result type, and the original item is returned unchanged, so
        /// one bad item never aborts the whole report. A type change is logged only when the
        /// result's type name or namespace differs from the source's, so items that came back as
        /// themselves leave no entry.
        /// </summary>
        private ReportItem Transform(ReportItem reportItem)
        {
            // Name and type are captured before the call, so the log records the source values
            // even if the item is replaced.
            if (reportItem == null)
                throw new ArgumentNullException(nameof(reportItem));

            var name = reportItem.Name;
            var source = reportItem.GetType();

            try
            {
                var result = TransformReportItem(reportItem);

                var result_type = result.GetType();
                // For example, a Matrix that comes back as a Tablix is logged with source Matrix
                // and result Tablix, and a List that comes back as itself is not logged.
                if (source.Name != result_type.Name || source.Namespace != result_type.Namespace)
                    LogTransformationInfo(name, source.Name, result_type.Name);

                return result;
            }
            catch (Exception exc)
            {
                // A failed item is logged with its source type as both source and result, together
                // with the exception.
                LogTransformationInfo(name, source.Name, source.Name, new[] { exc });
                // Returning the untouched input keeps the parent collection intact. Callers
                // replace items with this return value, so returning null would drop the item from
                // the report.
                return reportItem; // the expected behavior as probably far most items will be transformed without errors
            }
        }

        #endregion

        /// <summary>
        /// Nested items in each cell of the header or footer are replaced through Transform. A
        /// missing header or footer is skipped.
        /// </summary>
        void TransformHeaderFooter(HeaderFooter headerFooter)
        {
            if (headerFooter == null)
                return;

            headerFooter.TableRows.ForEach(row =>
            {
                row.TableCells.ForEach(cell =>
                {
                    var reportItems = cell.ReportItems.Select(i => Transform(i)).ToArray();
                    cell.ReportItems.Clear();
                    cell.ReportItems.AddRange(reportItems);
                }
                );
            }
            );
        }
    }
}
