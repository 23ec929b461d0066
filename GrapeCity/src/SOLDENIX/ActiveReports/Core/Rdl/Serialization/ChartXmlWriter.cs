using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using ChartType = GrapeCity.ActiveReports.PageReportModel.ChartType;
using SortBy = GrapeCity.ActiveReports.PageReportModel.SortBy;
using SortByDirection = GrapeCity.ActiveReports.PageReportModel.SortByDirection;
using Def = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using Chart = GrapeCity.ActiveReports.PageReportModel.DV.Chart;

    /// <summary>
    /// The RDL writer of the chart definition model (Core.ReportItems.Chart.Definition.Chart, which the RPX importer's
    /// new-chart option and the AI chart builders make; its writer ChartXmlWriter is declared nowhere in the tree,
    /// written here from the report writer's surrogate lookup). The chart is written in the current format, the
    /// DVChart element: its plots, axes, header, footer and legend are handed to the page model's DV chart and written
    /// by DVChartSerializer, which also reads the element back (as the DV chart). It only writes; the AI chart
    /// builders' charts are handed on as the DV chart through ToDV (020's ChartConverter), which the designer, its
    /// serialization and the JSON writer take.
    /// </summary>
    internal sealed class ChartXmlWriter : DataRegionSerializer<Def.Chart>
    {
        public ChartXmlWriter(RdlSerializationContext manager) : base(manager, "DVChart") { }

        protected override void ReadProperties2(RdlXmlReader reader, Def.Chart item)
        {
            throw new NotSupportedException("The chart definition is read back through the DVChart serializer.");
        }

        protected override void WriteProperties2(XmlWriter writer, Def.Chart item)
        {
            Manager2.Surrogates.GetSurrogate(typeof(Chart)).Write(ToDV(item), writer);
        }

        internal static Chart ToDV(Def.Chart definition)
        {
            var chart = new Chart
            {
                Name = definition.Name, Left = definition.Left, Top = definition.Top, Width = definition.Width,
                Height = definition.Height, ZIndex = definition.ZIndex, Style = definition.Style,
                Visibility = definition.Visibility, ToolTip = definition.ToolTip, Bookmark = definition.Bookmark,
                Label = definition.Label, DataElementName = definition.DataElementName, DataSetName = definition.DataSetName,
                NoRows = definition.NoRows, PageName = definition.PageName, KeepTogether = definition.KeepTogether,
                PageBreakAtStart = definition.PageBreakAtStart, PageBreakAtEnd = definition.PageBreakAtEnd,
            };
            chart.Filters.AddRange(definition.Filters);
            chart.DataSetParameters.AddRange(definition.DataSetParameters);
            chart.CustomProperties.AddRange(definition.CustomProperties);
            chart.Palette = definition.Palette;
            foreach (var color in definition.CustomPalette)
                chart.CustomPalette.Add(color);
            SetHeaderFooter(chart.Header, definition.Header);
            SetHeaderFooter(chart.Footer, definition.Footer);
            chart.PlotArea.Style = definition.PlotArea.Style;
            foreach (var from in definition.PlotArea.Axes)
            {
                var axis = chart.CreateAxis();
                axis.Type = As(from.Type, axis.Type);
                axis.Title = from.Title;
                axis.AxisLine = from.AxisLine;
                axis.Labels = from.Labels;
                axis.LabelAngle = from.LabelAngle;
                axis.Min = from.Min;
                axis.Max = from.Max;
                axis.Format = from.Format;
                axis.Scale = As(from.Scale, axis.Scale);
                axis.Position = As(from.Position, axis.Position);
                axis.MajorGrid = from.MajorGrid;
                axis.MinorGrid = from.MinorGrid;
                axis.MajorTicks = As(from.MajorTicks, axis.MajorTicks);
                axis.MinorTicks = As(from.MinorTicks, axis.MinorTicks);
                axis.TitleStyle = from.TitleStyle;
                axis.LineStyle = from.LineStyle;
                axis.LabelStyle = from.LabelStyle;
                axis.MajorGridStyle = from.MajorGridStyle;
                axis.MinorGridStyle = from.MinorGridStyle;
                axis.Plots.AddRange(from.Plots);
                chart.PlotArea.Axes.Add(axis);
            }
            foreach (var from in definition.Plots)
                chart.Plots.Add(ToDV(from));
            var legend = definition.Plots.Select(p => p.ColorSeries).FirstOrDefault();
            if (legend != null)
            {
                chart.Legend.Hidden = legend.Hidden;
                chart.Legend.Position = As(legend.Position, chart.Legend.Position);
                chart.Legend.Orientation = As(legend.Orientation, chart.Legend.Orientation);
                chart.Legend.Style = legend.Style;
                chart.Legend.TitleStyle = legend.TitleStyle;
                chart.Legend.TextStyle = legend.TextStyle;
            }
            return chart;
        }

        private static void SetHeaderFooter(HeaderFooterOption to, Def.HeaderFooter from)
        {
            to.Title = from.Title;
            to.Style = from.Style;
            to.HAlign = As(from.HAlign, to.HAlign);
            to.VAlign = As(from.VAlign, to.VAlign);
        }

        private static Plot ToDV(Def.Plot from)
        {
            var plot = new Plot { Name = from.Name };
            SetType(plot, from.Type);
            if (from.Config.SeriesArrangement == Def.Arrangement.Stacked || from.Config.SeriesArrangement == Def.Arrangement.Stack)
                plot.PlotChartSubtype = PlotChartSubtype.Stacked;
            var config = plot.Config;
            config.ClippingMode = As(from.Config.ClippingMode, config.ClippingMode);
            config.Offset = from.Config.Offset;
            config.InnerRadius = from.Config.InnerRadius;
            config.AxisMode = from.Config.AxisMode == Def.AxisMode.Polygon ? global::GrapeCity.DataVisualization.Options.AxisMode.Polygonal : As(from.Config.AxisMode, config.AxisMode);
            config.ShowNulls = As(from.Config.ShowNulls, config.ShowNulls);
            config.StartAngle = from.Config.StartAngle;
            config.SwapAxes = from.Config.SwapAxes;
            config.Sweep = from.Config.Sweep;
            config.LineAspect = from.Config.LineAspect == Def.LineAspect.Curve ? global::GrapeCity.DataVisualization.Options.LineAspect.Spline : As(from.Config.LineAspect, config.LineAspect);
            config.Bar = new BarOption
            {
                BottomWidth = from.Config.Bar.BottomWidth, NeckHeight = from.Config.Bar.NeckHeight,
                Overlap = from.Config.Bar.Overlap, TopWidth = from.Config.Bar.TopWidth, Width = from.Config.Bar.Width,
            };
            var first = from.DataSeries.FirstOrDefault();
            if (first != null)
            {
                // The DV plot has one style and one symbol setting for all its values: the first series gives them.
                config.Style = first.Style;
                config.Opacity = first.Opacity;
                config.Symbols = first.Marker.Visible;
                config.SymbolShape = As(first.Marker.Shape, config.SymbolShape);
            }
            foreach (var series in from.DataSeries)
            {
                plot.Encodings.Values.Add(new ValueAggregateEncoding
                {
                    Field = Field(series.Values.Select(v => new FieldItem(v.Value, string.IsNullOrEmpty((string)v.Caption) ? series.Name : (string)v.Caption))),
                });
            }
            plot.Encodings.Category.Field = Field(from.CategoryGroupings.SelectMany(g => g.Grouping.GroupExpressions).Select(e => new FieldItem(e)));
            SetSort(plot.Encodings.Category, from.CategoryGroupings.SelectMany(g => g.Sorting));
            foreach (var grouping in from.SeriesGroupings)
            {
                var detail = new ValueAggregateEncoding.DetailEncoding
                {
                    Field = Field(grouping.Grouping.GroupExpressions.Select(e => new FieldItem(e))),
                    Group = plot.PlotChartSubtype == PlotChartSubtype.Stacked ? ValueAggregateEncoding.DetailEncoding.GroupType.Stack : ValueAggregateEncoding.DetailEncoding.GroupType.Cluster,
                };
                SetSort(detail, grouping.Sorting);
                plot.Encodings.Details.Add(detail);
            }
            return plot;
        }

        /// <summary>A grouping's first sort (the wizard sorts a group by one aggregate) is the encoding's sort.</summary>
        private static void SetSort(ValueAggregateEncoding.SortingEncoding to, System.Collections.Generic.IEnumerable<SortBy> sorting)
        {
            var sort = sorting.FirstOrDefault(s => s != null);
            if (sort == null) return;
            to.Sort = sort.Direction == SortByDirection.Desc || sort.Direction == SortByDirection.Descending ? SortType.Descending : SortType.Ascending;
            to.SortingField = sort.SortExpression;
        }

        private static SimpleField Field(System.Collections.Generic.IEnumerable<FieldItem> items) =>
            new SimpleField { Items = new Collection<FieldItem>(items.Where(i => i.Value != null && !i.Value.IsEmptyString).ToList()) };

        /// <summary>
        /// The DV chart engine's plot kinds: bars, columns, pies, funnels and pyramids are its Bar plot, told apart by
        /// PlotChartType (as ChartTypeMapper maps the classic chart); the XY kinds are the plain kinds on value axes.
        /// </summary>
        private static void SetType(Plot plot, Def.PlotType type)
        {
            var name = type.ToString();
            switch (type)
            {
                case Def.PlotType.StackedBar:
                    name = "Bar";
                    break;
                case Def.PlotType.Doughnut:
                    name = "Pie";
                    break;
                case Def.PlotType.Funnel3D:
                    name = "Funnel";
                    break;
                // The template manager's clustered bar is the DV column (a bar when its axes are swapped), its
                // spiral and polar kinds the DV polar column and polar bar.
                case Def.PlotType.ClusteredBar:
                    name = "Column";
                    break;
                case Def.PlotType.Spiral:
                    name = "PolarColumn";
                    break;
                case Def.PlotType.Polar:
                    name = "PolarBar";
                    break;
                case Def.PlotType.XYBubble:
                    name = "Bubble";
                    break;
                default:
                    if (name.StartsWith("XY", StringComparison.Ordinal)) name = name.Substring(2);
                    break;
            }
            plot.PlotChartType = As(name, PlotChartType.Custom);
            switch (plot.PlotChartType)
            {
                case PlotChartType.Column:
                case PlotChartType.Bar:
                case PlotChartType.Pie:
                case PlotChartType.Funnel:
                case PlotChartType.Pyramid:
                    plot.Type = ChartType.Bar;
                    break;
                case PlotChartType.Bubble:
                    plot.Type = ChartType.Scatter;
                    break;
                default:
                    plot.Type = As(name, ChartType.Bar);
                    break;
            }
        }

        /// <summary>
        /// The definition model's enums carry the DV model's value names: a value is taken over by name (by any of its
        /// names where an enum gives a value two).
        /// </summary>
        private static T As<T>(object value, T fallback) where T : struct
        {
            var names = value is Enum ? Enum.GetNames(value.GetType()).Where(n => Equals(Enum.Parse(value.GetType(), n), value)) : new[] { value.ToString() };
            foreach (var name in names)
                if (Enum.TryParse(name, out T result) && Enum.IsDefined(typeof(T), result))
                    return result;
            return fallback;
        }
    }
}
