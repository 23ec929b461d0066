/*
 * Creates the legends that a chart template's plot supports and picks how each one groups its
 * entries. AddLegends walks Plot.SupportedLegends and hands each legend type to CreateLegend,
 * which builds the series through ChartElementsFactory and sets its mode from the model's plot
 * type and its value and series settings. Color legends group by series groups only when the plot
 * type allows it and a series grouping exists, size legends group by values for bubble plots, and
 * shape legends always group by series groups. A template without a plot gets no legends.
 */
using System;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using ChartTemplateContext = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.TemplateManager.ChartTemplateContext;
    internal static class ChartLegendBuilder
    {
        public static void AddLegends(ChartTemplateContext template, ChartDataRegion model, ChartElementsFactory chartElementsFactory)
        {
            // Only template.Plot is checked for null here; the template itself must not be null.
            if (template.Plot == null)
                return;

            foreach (LegendType item in template.Plot.SupportedLegends)
            {
                CreateLegend(template.Plot, item, model, chartElementsFactory);
            }
        }

        /// <summary>
        /// Returns true for a null model. It also returns true when the plot type is one of the
        /// listed types and the model has at least one value plus a series grouping; RadarLine and
        /// RadarArea need exactly one value instead. Any other type, such as Gauge, gives false.
        /// For example, a Line plot with two values grouped by series returns true, while a
        /// RadarLine plot with the same settings returns false.
        /// </summary>
        private static bool AllowedSeriesGroupsLegends(ChartDataRegion model)
        {
            if (model == null || (model.PlotType == DvChartTemplateType.Pie && HasValueAndSeriesGrouping(model) || model.PlotType == DvChartTemplateType.PieStacked && HasValueAndSeriesGrouping(model)
                   || model.PlotType == DvChartTemplateType.Doughnut && HasValueAndSeriesGrouping(model) 
                   || model.PlotType == DvChartTemplateType.DoughnutStacked && HasValueAndSeriesGrouping(model) 
                   || model.PlotType == DvChartTemplateType.Scatter && HasValueAndSeriesGrouping(model) 
                   || model.PlotType == DvChartTemplateType.Bubble && HasValueAndSeriesGrouping(model) 
                   || model.PlotType == DvChartTemplateType.RadarBubble && HasValueAndSeriesGrouping(model)
                   || model.PlotType == DvChartTemplateType.Column && HasValueAndSeriesGrouping(model)  
                   || model.PlotType == DvChartTemplateType.Bar && HasValueAndSeriesGrouping(model)
                   || model.PlotType == DvChartTemplateType.Area && HasValueAndSeriesGrouping(model) 
                   || model.PlotType == DvChartTemplateType.Line && HasValueAndSeriesGrouping(model) 
                   || model.PlotType == DvChartTemplateType.RangeArea && HasValueAndSeriesGrouping(model)
                   || model.PlotType == DvChartTemplateType.RangeBar && HasValueAndSeriesGrouping(model)
                   || model.PlotType == DvChartTemplateType.RangeColumn && HasValueAndSeriesGrouping(model)
                   || model.PlotType == DvChartTemplateType.Funnel && HasValueAndSeriesGrouping(model)
                   || model.PlotType == DvChartTemplateType.FunnelStacked && HasValueAndSeriesGrouping(model)
                   || model.PlotType == DvChartTemplateType.Pyramid && HasValueAndSeriesGrouping(model)
                   || model.PlotType == DvChartTemplateType.PyramidStacked && HasValueAndSeriesGrouping(model)
                   || model.PlotType == DvChartTemplateType.Gantt && HasValueAndSeriesGrouping(model)
                   || model.PlotType == DvChartTemplateType.Spiral && HasValueAndSeriesGrouping(model)
                   || model.PlotType == DvChartTemplateType.SpiralPercent && HasValueAndSeriesGrouping(model) 
                   || model.PlotType == DvChartTemplateType.SpiralStacked && HasValueAndSeriesGrouping(model) 
                   || model.PlotType == DvChartTemplateType.Polar && HasValueAndSeriesGrouping(model) 
                   || model.PlotType == DvChartTemplateType.PolarStacked && HasValueAndSeriesGrouping(model) 
                   || model.PlotType == DvChartTemplateType.PolarPercent && HasValueAndSeriesGrouping(model) 
                   || model.PlotType == DvChartTemplateType.RadarScatter && HasValueAndSeriesGrouping(model) 
                   || model.PlotType == DvChartTemplateType.RadarLine && HasOneValueAndSeriesGrouping(model)
                   || model.PlotType == DvChartTemplateType.RadarArea && HasOneValueAndSeriesGrouping(model)
                   ))
                return true;
            return false;
        }

        private static bool ContainsBubbleSizeSeriesGroupsLegends(DvChartTemplateType plotType) => plotType == DvChartTemplateType.Bubble || plotType == DvChartTemplateType.RadarBubble;

        /// <summary>
        /// Bubble plots take the bubble size from the last value. That value is cast to
        /// AggregateChartValue, and its field name becomes the legend field through
        /// AggregationExpressionBuilder2.
        /// </summary>
        private static void ConfigureSizeSeriesGroupsLegend(ChartDataRegion model, SizeLegendSeries legend)
        {
            if (model == null || model.PlotType != DvChartTemplateType.Bubble && model.PlotType != DvChartTemplateType.RadarBubble)
                return;

            var rightValue = model.ValuesSettings.Values.Last();
            var valueName = ((AggregateChartValue)rightValue).Field.Name;

            legend.Field = AggregationExpressionBuilder2.CreateDefaultExpression(valueName, true);
        }

        /// <summary>
        /// Requires a non-null model with ValuesSettings. It is true only when there is at least
        /// one value and a series GroupBy is set.
        /// </summary>
        private static bool HasValueAndSeriesGrouping(ChartDataRegion model)
        {
            if (model.ValuesSettings.Values.Any())
            {
                return model?.SeriesSettings?.GroupBy != null;
            }

            return false;
        }

        /// <summary>
        /// Works like HasValueAndSeriesGrouping but demands exactly one value, so two values with a
        /// series grouping give false.
        /// </summary>
        private static bool HasOneValueAndSeriesGrouping(ChartDataRegion model)
        {
            if (model.ValuesSettings.Values.Count() == 1)
                return model?.SeriesSettings?.GroupBy != null;
            return false;
        }

        private static bool HasHiddenColorLegend(DvChartTemplateType plotType)
        {
            return plotType == DvChartTemplateType.Gauge;
        }

        private static void CreateLegend(Plot plot, LegendType legendType, ChartDataRegion model, ChartElementsFactory chartElementsFactory)
        {
            // Without a model the plot type falls back to Column, which gives size legends the
            // bySeriesGroups mode.
            var plotType = model?.PlotType ?? DvChartTemplateType.Column;
            
            switch (legendType)
            {
                case LegendType.size:
                    plot.SizeSeries = chartElementsFactory.CreateSizeLegendSeries();
                    // Bubble and RadarBubble size legends list values, and every other plot type
                    // lists series groups; the legend field is then set only for the bubble types.
                    plot.SizeSeries.Mode = !ContainsBubbleSizeSeriesGroupsLegends(plotType) ? LegendMode.bySeriesGroups : LegendMode.byValues;
                    ConfigureSizeSeriesGroupsLegend(model, plot.SizeSeries);
                    break;
                    
                case LegendType.color:
                    plot.ColorSeries = chartElementsFactory.CreateColorLegendSeries();
                    // After these two steps the mode is always bySeriesGroups or automatic: any
                    // mode the factory left is replaced by automatic unless the series groups rule
                    // applied. For example, a Pie with one value and no series grouping ends up
                    // automatic.
                    if(AllowedSeriesGroupsLegends(model))
                        plot.ColorSeries.Mode = LegendMode.bySeriesGroups;
                    plot.ColorSeries.Mode = plot.ColorSeries.Mode != LegendMode.bySeriesGroups ? LegendMode.automatic : plot.ColorSeries.Mode;
                    // Gauge plots still get a color series, but it is marked hidden.
                    if (HasHiddenColorLegend(plotType)) {
                        plot.ColorSeries.Hidden = true;
                        return;
                    }
                    break;
                    
                case LegendType.shape:
                    plot.ShapeSeries = chartElementsFactory.CreateShapeLegendSeries();
                    // Shape legends always group by series groups, whatever the plot type.
                    plot.ShapeSeries.Mode = LegendMode.bySeriesGroups;
                    break;
            }
        }
    }
}
