/*
 * Exposes one chart plot to a property grid: PlotDesigner wraps a Plot, registers its name, type,
 * configuration, data collections and legends as grid properties, and builds a child designer for
 * each collection and legend. The constructor calls Initialize first, then keeps the chart
 * designer, which the Type setter and every child designer use. Renaming through Name also renames
 * the plot in each axis that lists it and moves its localized values to the new key.
 * CreateDefaultDataSeries builds a new series whose value slots and styling depend on the plot
 * type, while HasSeriesGroups and HasCategories say which plot types take groupings. Dispose
 * destroys the child designers through the designer host, and NameConverter rejects empty names
 * typed into the grid.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Linq.Expressions;
using DefinitionChart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    using DdrDesigner.Designers.DvChart.Designers.Converters;
    using DdrDesigner.Tools;

    using DesignResources = Resources.Ddr.Resources;

    [System.ComponentModel.TypeConverter(typeof(PlotVisibilityConverter))]
    internal class PlotDesigner : DvChartPartDesigner<Plot>
    {
        /// <summary>
        /// Owning chart designer, assigned after Initialize; the Type setter uses it to reset the
        /// template, and it is handed to every child collection and legend designer.
        /// </summary>
        private DvChartDesigner _chartDesigner;

        public PlotType Type
        {
            get
            {
                return Component.Type;
            }

            set
            {
                // Assigning the current type is a no-op, so the template is reset only on a real
                // change.
                if (Component.Type != value)
                {
                    // The template is set before Component.Type changes, so at that moment the
                    // plot still reports its old type.
                    _chartDesigner.SetDefaultTemplate(value);
                    Component.Type = value;
                }
            }
        }

        public PlotDesigner(
            Plot plot,
            DefinitionChart definitionChart,
            DvChartDesigner designer)
        {
            // The chart designer's verbs are passed on here, and _chartDesigner is set only
            // afterwards, before any child designer is built.
            Initialize(plot, definitionChart, designer.Verbs);
            _chartDesigner = designer;
            AddProperty(this, x => x.Name, Categories.Common, new DescriptionAttribute(Resources.Ddr.Resources.PlotDesigner_Name_Description), new DisplayNameAttribute(Resources.Ddr.Resources.PlotDesigner_Name_DisplayName), new TypeConverterAttribute(typeof(NameConverter)));
            // Unlike Name, Type is registered by property name together with its current value,
            // and its converter limits the choices shown in the grid.
            AddProperty(this, nameof(Type), Type, null, Categories.Config, new TypeConverterAttribute(typeof(PlotTypeConverter)), new DescriptionAttribute(Resources.Ddr.Resources.PlotDesigner_PlotType_Description), new DisplayNameAttribute(Resources.Ddr.Resources.PlotDesigner_PlotType_DisplayName));
            // The config designer is built before the collections, and GrabProperties pulls its
            // properties into this designer's list.
            CreatePlotConfigDesigner(plot, definitionChart);

            // Each collection designer gets the plot, the chart and the chart designer. The
            // attributes hide it from normal grid rows and the code editor, while the editor
            // attribute names the dialog that edits the collection.
            DataSeries = new DataSeriesDesignersCollection(plot.DataSeries, definitionChart, plot, _chartDesigner);
            AddProperty(
                this,
                x => x.DataSeries,
                Categories.Data,
                new EditorAttribute(typeof(DataSeriesCollectionEditor), typeof(UITypeEditor)),
                new EditorBrowsableAttribute(EditorBrowsableState.Never),
                new BrowsableAttribute(false),
                new DisplayNameAttribute(DesignResources.PlotConfigDesigner_DataSeries_DisplayName),
                new DescriptionAttribute(DesignResources.PlotConfigDesigner_DataSeries_Description));

            CategoryGroupings = new CategoryGroupingDesignersCollection(plot.CategoryGroupings, definitionChart, plot, _chartDesigner);
            AddProperty(
                this,
                x => x.CategoryGroupings,
                Categories.Data,
                new EditorAttribute(typeof(CategoryGroupingCollectionEditor), typeof(UITypeEditor)),
                new EditorBrowsableAttribute(EditorBrowsableState.Never),
                new BrowsableAttribute(false),
                new DisplayNameAttribute(DesignResources.PlotConfigDesigner_CategoryGroups_DisplayName),
                new DescriptionAttribute(DesignResources.PlotConfigDesigner_CategoryGroups_Description));

            SeriesGroupings = new SeriesGroupingDesignersCollection(plot.SeriesGroupings, definitionChart, plot, _chartDesigner);
            AddProperty(
                this,
                x => x.SeriesGroupings,
                Categories.Data,
                new EditorAttribute(typeof(SeriesGroupingCollectionEditor), typeof(UITypeEditor)),
                new EditorBrowsableAttribute(EditorBrowsableState.Never),
                new BrowsableAttribute(false),
                new DisplayNameAttribute(DesignResources.PlotConfigDesigner_SeriesGroups_DisplayName),
                new DescriptionAttribute(DesignResources.PlotConfigDesigner_SeriesGroups_Description));

            // The three legend designers wrap the plot's color, shape and size series and share
            // the legends category. GetSupportedLegends picks which of them apply to the plot.
            ColorLegendDesigner = new LegendSeriesDesigner(plot.ColorSeries, definitionChart, plot, _chartDesigner);
            AddProperty(
                this,
                x => x.ColorLegendDesigner,
                new DisplayNameAttribute(DesignResources.PlotConfigDesigner_ColorSeries_DisplayName),
                new CategoryAttribute(DesignResources.LegendsPropertyGridCategoryGroup),
                new DescriptionAttribute(DesignResources.PlotConfigDesigner_ColorSeries_Description));

            ShapeLegendDesigner = new LegendSeriesDesigner(plot.ShapeSeries, definitionChart, plot, _chartDesigner);
            AddProperty(
                this,
                x => x.ShapeLegendDesigner,
                new DisplayNameAttribute(DesignResources.PlotConfigDesigner_ShapeSeries_DisplayName),
                new CategoryAttribute(DesignResources.LegendsPropertyGridCategoryGroup),
                new DescriptionAttribute(DesignResources.PlotConfigDesigner_ShapeSeries_Description));

            SizeLegendDesigner = new LegendSeriesDesigner(plot.SizeSeries, definitionChart, plot, _chartDesigner);
            AddProperty(
                this,
                x => x.SizeLegendDesigner,
                new DisplayNameAttribute(DesignResources.PlotConfigDesigner_SizeSeries_DisplayName),
                new CategoryAttribute(DesignResources.LegendsPropertyGridCategoryGroup),
                new DescriptionAttribute(DesignResources.PlotConfigDesigner_SizeSeries_Description));

            // These remaining properties are forwarded straight to the plot component, and the
            // last two keep their own display names.
            ComponentProperty(x => x.DataCollectionName, Categories.Data, new DisplayNameAttribute(DesignResources.PlotDesigner_DataCollectionName_DisplayName), new DescriptionAttribute(DesignResources.PlotDesigner_DataCollectionName_Description));
            ComponentProperty(x => x.DataElementName, Categories.Data);
            ComponentProperty(x => x.DataElementOutput, Categories.Data);
        }

        /// <summary>
        /// Gets inner collection of <see cref="SeriesGroupingDesigner"/> objects. 
        /// </summary>
        public SeriesGroupingDesignersCollection SeriesGroupings { get; private set; }

        /// <summary>
        /// Gets inner collection of <see cref="CategoryGroupingDesigner"/> objects. 
        /// </summary>
        public CategoryGroupingDesignersCollection CategoryGroupings { get; private set; }

        /// <summary>
        /// Gets inner collection of <see cref="DataSeriesDesigner"/> objects. 
        /// </summary>
        public DataSeriesDesignersCollection DataSeries { get; private set; }

        /// <summary>
        /// Gets inner <see cref="PlotConfigDesigner"/> object. 
        /// </summary>
        public PlotConfigDesigner Config { get; private set; }

        /// <summary>
        /// Gets inner LegendSeriesDesigner for ColorLegend property
        /// </summary>
        public LegendSeriesDesigner ColorLegendDesigner { get; private set; }

        /// <summary>
        /// Gets inner LegendSeriesDesigner for ShapeLegend property
        /// </summary>
        public LegendSeriesDesigner ShapeLegendDesigner { get; private set; }

        /// <summary>
        /// Gets inner LegendSeriesDesigner for SizeLegend property
        /// </summary>
        public LegendSeriesDesigner SizeLegendDesigner { get; private set; }

        /// <summary>
        /// The chart arrives typed as ReportItem. The new Config replaces any earlier one, and its
        /// properties are merged into this designer.
        /// </summary>
        private void CreatePlotConfigDesigner(Plot plot, ReportItem definitionChart)
        {
            Config = new PlotConfigDesigner(plot.Config, definitionChart, plot);
            GrabProperties(Config);
        }

        public string Name
        {
            get
            {
                return Component.Name;
            }

            set
            {
                // Names with leading or trailing spaces are ignored without error: " Plot1"
                // differs from its trimmed form, so the setter returns and the old name stays.
                if (value != value.Trim())
                {
                    return;
                }

                // If the parent is not a chart, the uniqueness check, axis update and localization
                // move are all skipped, and only the name is assigned.
                DefinitionChart chart = Parent as DefinitionChart;
                if (chart != null)
                {
                    // The check runs over every plot of the chart, this one included, so entering
                    // the plot's current name again also throws.
                    if (chart.Plots.Any(x => x.Name == value))
                    {
                        throw new System.Exception(Resources.Ddr.Resources.NotUniquePlotName);
                    }

                    // change name in each axis too
                    foreach (Axis axis in chart.PlotArea.Axes.Where(a => a.Plots.Contains(Component.Name)))
                    {
                        // The Where filter already ensures the old name is present. Only the first
                        // occurrence in each axis list is replaced.
                        int i = axis.Plots.IndexOf(Component.Name);
                        if (i != -1)
                        {
                            axis.Plots[i] = value;
                        }
                    }

                    // update localized values
                    if (chart.Site?.GetService(typeof(IDesignerHost)) is IDesignerHost host &&
                        host.RootComponent is PageReport re)
                    {
                        // Localized values are keyed by "chart.plot" plus a suffix. Renaming Plot1
                        // to Sales in Chart1 moves the three legend titles from "Chart1.Plot1" to
                        // "Chart1.Sales", which works only because Component.Name still holds the
                        // old name here.
                        re.Report.MoveLocalizedValues(chart.Name + "." + Component.Name, chart.Name + "." + value, "Color.Title", "Size.Title", "Shape.Title");
                    }
                }

                // This is assigned last, because the axis and localization steps read
                // Component.Name as the old name.
                Component.Name = value;
            }
        }

        /// <summary>
        /// The series is returned without being added to the plot. Its captions are numbered
        /// against the plot's existing series, and suffixNumber is used only for the financial and
        /// gauge cases.
        /// </summary>
        public static DataSeries CreateDefaultDataSeries(Plot plot, string seriesName, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo valueExpression, int suffixNumber)
        {
            var series = new DataSeries();
            series.Name = seriesName;
            series.Style.BorderStyle.Default = "Solid";

            switch (plot.Type)
            {
                // Line plots get two values, the first an empty DataValue with no expression and
                // the second carrying the expression and a unique caption, plus visible markers.
                case PlotType.Line:
                case PlotType.RadarLine:
                    var value0 = new DataValue();
                    var value1 = new DataValue();
                    value1.Value = valueExpression;
                    value1.Caption = GetValueCaption(plot, valueExpression.GetDisplayName());
                    series.Values.Add(value0);
                    series.Values.Add(value1);
                    series.Marker.Visible = true;
                    series.Style.BorderColor.Default = string.Empty;
                    break;

                // Scatter and bubble kinds use the same two-value layout, and only the bubble
                // kinds get 0.7 opacity on the series, the marker and the marker border.
                case PlotType.Scatter:
                case PlotType.Bubble:
                case PlotType.RadarBubble:
                case PlotType.RadarScatter:
                    var value2 = new DataValue();
                    var value3 = new DataValue();
                    value3.Value = valueExpression;
                    value3.Caption = GetValueCaption(plot, valueExpression.GetDisplayName());
                    series.Marker.Visible = true;
                    series.Values.Add(value2);
                    series.Values.Add(value3);
                    series.Style.BorderColor.Default = string.Empty;
                    if (plot.Type == PlotType.RadarBubble || plot.Type == PlotType.Bubble)
                    {
                        series.Opacity = 0.7;
                        series.Marker.Opacity = 0.7;
                        series.Marker.BorderOpacity = 0.7;
                    }
                    break;

                // Range kinds use the same expression for both bounds. The lower value is added
                // first, and the prefixes are added after the uniqueness check: "Sales" gives
                // "Lower Sales" and "Upper Sales".
                case PlotType.Gantt:
                case PlotType.RangeArea:
                case PlotType.RangeBar:
                case PlotType.RangeColumn:
                    var value4 = new DataValue();
                    value4.Value = valueExpression;
                    value4.Caption = "Upper " + GetValueCaption(plot, valueExpression.GetDisplayName());
                    var value5 = new DataValue();
                    value5.Value = valueExpression;
                    value5.Caption = "Lower " + GetValueCaption(plot, valueExpression.GetDisplayName());
                    series.Values.Add(value5);
                    series.Values.Add(value4);
                    series.Style.BorderColor.Default = string.Empty;
                    series.Style.BorderStyle.Default = "None";
                    break;

                // The suffix is appended only when positive: suffix 2 gives "High2", "Low2",
                // "Close2", and suffix 0 gives "High", "Low", "Close". All three values share one
                // expression.
                case PlotType.HighLowClose:
                    var value6 = new DataValue();
                    value6.Value = valueExpression;
                    value6.Caption = "High" + ((suffixNumber > 0) ? suffixNumber.ToString() : "");
                    var value7 = new DataValue();
                    value7.Value = valueExpression;
                    value7.Caption = "Low" + ((suffixNumber > 0) ? suffixNumber.ToString() : "");
                    var value8 = new DataValue();
                    value8.Value = valueExpression;
                    value8.Caption = "Close" + ((suffixNumber > 0) ? suffixNumber.ToString() : "");
                    series.Values.Add(value6);
                    series.Values.Add(value7);
                    series.Values.Add(value8);
                    series.Style.BorderColor.Default = string.Empty;
                    break;

                // Four values are added in the order High, Low, Open, Close, each with the same
                // expression and suffix rule as above.
                case PlotType.Candlestick:
                case PlotType.HighLowOpenClose:
                    var value9 = new DataValue();
                    value9.Value = valueExpression;
                    value9.Caption = "High" + ((suffixNumber > 0) ? suffixNumber.ToString() : "");
                    var value10 = new DataValue();
                    value10.Value = valueExpression;
                    value10.Caption = "Low" + ((suffixNumber > 0) ? suffixNumber.ToString() : "");
                    var value11 = new DataValue();
                    value11.Value = valueExpression;
                    value11.Caption = "Open" + ((suffixNumber > 0) ? suffixNumber.ToString() : "");
                    var value12 = new DataValue();
                    value12.Value = valueExpression;
                    value12.Caption = "Close" + ((suffixNumber > 0) ? suffixNumber.ToString() : "");
                    series.Values.Add(value9);
                    series.Values.Add(value10);
                    series.Values.Add(value11);
                    series.Values.Add(value12);
                    series.Style.BorderColor.Default = string.Empty;
                    break;

                case PlotType.Gauge:
                    var value13 = new DataValue();
                    value13.Value = valueExpression;
                    // For gauges the suffix is joined to the display name before the uniqueness
                    // check, even when zero: "Sales" with suffix 0 becomes "Sales0".
                    value13.Caption = GetValueCaption(plot, valueExpression.GetDisplayName() + suffixNumber);
                    series.Values.Add(value13);
                    series.Style.BorderColor.Default = string.Empty;
                    series.Style.BorderStyle.Default = "None";
                    break;

                default:
                    // This branch takes every plot type not listed above; RadarArea also gets 0.7
                    // opacity, and all get one value with no border.
                    if (plot.Type == PlotType.RadarArea)
                    {
                        series.Opacity = 0.7;
                    }

                    var value = new DataValue();
                    value.Value = valueExpression;
                    value.Caption = GetValueCaption(plot, valueExpression.GetDisplayName());
                    series.Values.Add(value);
                    series.Style.BorderColor.Default = string.Empty;
                    series.Style.BorderStyle.Default = "None";
                    break;
            }

            return series;
        }

        /// <summary>
        /// The loop runs until no existing caption expression ends with the candidate. If "Sales"
        /// is taken, "Sales 1" is tried, then "Sales 2". Because EndsWith is used, an existing
        /// "Total Sales" also blocks "Sales".
        /// </summary>
        private static string GetValueCaption(Plot plot, string name)
        {
            string caption = name;
            int num = 0;

            while (plot.DataSeries.Any(c => c.Values.Any(e => e.Caption.Expression.EndsWith(caption))))
            {
                caption = string.Format("{0} {1}", name, ++num);
            }

            return caption;
        }

        /// <summary>
        /// Financial plots and gauges take no series groupings, and all other types do.
        /// </summary>
        public static bool HasSeriesGroups(PlotType type)
        {
            switch (type)
            {
                case PlotType.HighLowClose:
                case PlotType.HighLowOpenClose:
                case PlotType.Candlestick:
                case PlotType.Gauge:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Pie, pyramid, funnel and gauge plots take no category groupings, and all other types do.
        /// </summary>
        public static bool HasCategories(PlotType type)
        {
            switch (type)
            {
                case PlotType.Pie:
                case PlotType.Pyramid:
                case PlotType.Funnel:
                case PlotType.Gauge:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Output follows the order of Component.SupportedLegends. Types other than the three
        /// listed yield nothing, and a repeated type yields the same designer again.
        /// </summary>
        public IEnumerable<LegendSeriesDesigner> GetSupportedLegends()
        {
            foreach (var type in Component.SupportedLegends)
            {
                switch (type)
                {
                    case LegendType.ColorLegend:
                        yield return ColorLegendDesigner;
                        break;
                    case LegendType.ShapeLegend:
                        yield return ShapeLegendDesigner;
                        break;
                    case LegendType.SizeLegend:
                        yield return SizeLegendDesigner;
                        break;
                }
            }
        }

        /// <summary>
        /// The name is the localized plot label joined to the plot name, as in "&lt;label&gt; -
        /// Plot1".
        /// </summary>
        internal override string GetDisplayName()
        {
            return Resources.CommonResources.DvChartPlot + " - " + Name;
        }

        public override void Dispose()
        {
            // Child designers are destroyed only when the chart designer's component is sited and
            // offers an IDesignerHost. Otherwise the code goes straight to base.Dispose.
            if (_chartDesigner.Component is { } plotComponent &&
                plotComponent.Site?.GetService(typeof(IDesignerHost)) is IDesignerHost host)
            {
                DataSeries.ForEach(a => host.DestroyComponent(a));
                CategoryGroupings.ForEach(a => host.DestroyComponent(a));
                SeriesGroupings.ForEach(a => host.DestroyComponent(a));
                host.DestroyComponent(ColorLegendDesigner);
                host.DestroyComponent(ShapeLegendDesigner);
                host.DestroyComponent(SizeLegendDesigner);
            }
            
            base.Dispose();
        }
    }

    /// <summary>
    /// A TypeConverter that provides validation for Plot's Name property.
    /// </summary>
    internal class NameConverter : TypeConverter
    {
        /// <summary>
        /// Null, non-string and empty values all throw ArgumentOutOfRangeException. A value of only
        /// spaces passes here, but the Name setter then ignores it, because "   " differs from its
        /// trimmed form.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            string name = value as string;
            if (string.IsNullOrEmpty(value as string))
            {
                throw new System.ArgumentOutOfRangeException(string.Format(Resources.Ddr.Resources.TextEmptyErrorMessage));
            }

            return name;
        }

        /// <summary>
        /// This accepts every source type, so a non-string value reaches ConvertFrom and is
        /// rejected there as if it were empty.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
        {
            return true;
        }

        /// <summary>
        /// Conversion to every destination type is reported as supported, and the base
        /// TypeConverter handles it.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType)
        {
            return true;
        }
    }
}
