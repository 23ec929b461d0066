/*
 * Creates the legend series of a chart plot from the chart model. AddLegends walks the plot's
 * supported legend types, and for each one CreateLegend replaces the plot's size, color or shape
 * legend with a fresh one from the factory and sets its mode. The color legend's mode depends on
 * AllowedSeriesGroupsLegends, which checks the chart type against a fixed list and needs chart
 * values plus a series GroupBy. The size legend of bubble charts is bound to the field of the last
 * chart value.
 */
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    /// <summary>
    /// Provides extension method for adding legend objects from model.
    /// </summary>
    internal static class LegendBuilder
    {
        /// <summary>
        /// Adds a legend series to the plot of the context for each legend type that the plot supports.
        /// </summary>
        /// <param name="template">Instance of <see cref="ChartBuildContext"/>.</param>
        /// <param name="model">Instance of <see cref="ChartDefinition"/>.</param>
        /// <param name="chartElementsFactory">Instance of <see cref="ChartElementsFactory"/>.</param>
        public static void AddLegends(this ChartBuildContext template, ChartDefinition model, ChartElementsFactory chartElementsFactory)
        {
            if (template.Plot == null)
            {
                return;
            }

            // Each supported legend type is built once per call, so calling AddLegends again
            // replaces the existing size, color or shape legend rather than adding another.
            foreach (var legend in template.Plot.SupportedLegends)
            {
                CreateLegend(template.Plot, legend, model, chartElementsFactory);
            }
        }

        /// <summary>
        /// Decides whether the color legend keys on series groups. Eighteen chart types pass when
        /// the model has at least one value and a series GroupBy; SparkArea and SparkLine pass only
        /// with exactly one value and a GroupBy. A null model, any other type (Funnel included) or
        /// a missing GroupBy gives false. Example: a Column chart with values [Sales, Profit]
        /// grouped by Region passes, while a SparkLine with those two values does not.
        /// </summary>
        private static bool AllowedSeriesGroupsLegends(ChartDefinition model)
        {
            if (model != null)
            {
                if (model.ChartType == ChartType.BoxPlot && HasValueAndSeriesGrouping(model))
                {
                    return true;
                }

                if (model.ChartType == ChartType.Candlestick && HasValueAndSeriesGrouping(model))
                {
                    return true;
                }

                if (model.ChartType == ChartType.Column && HasValueAndSeriesGrouping(model))
                {
                    return true;
                }

                if (model.ChartType == ChartType.Bubble && HasValueAndSeriesGrouping(model))
                {
                    return true;
                }

                if (model.ChartType == ChartType.BubbleBackground && HasValueAndSeriesGrouping(model))
                {
                    return true;
                }

                if (model.ChartType == ChartType.Area && HasValueAndSeriesGrouping(model))
                {
                    return true;
                }

                if (model.ChartType == ChartType.StackedArea100 && HasValueAndSeriesGrouping(model))
                {
                    return true;
                }

                if (model.ChartType == ChartType.StackedArea && HasValueAndSeriesGrouping(model))
                {
                    return true;
                }

                if (model.ChartType == ChartType.Bar && HasValueAndSeriesGrouping(model))
                {
                    return true;
                }

                if (model.ChartType == ChartType.DotPlot && HasValueAndSeriesGrouping(model))
                {
                    return true;
                }

                if (model.ChartType == ChartType.GanttChart && HasValueAndSeriesGrouping(model))
                {
                    return true;
                }

                if (model.ChartType == ChartType.TimeLine && HasValueAndSeriesGrouping(model))
                {
                    return true;
                }

                if (model.ChartType == ChartType.TimeLineComparative && HasValueAndSeriesGrouping(model))
                {
                    return true;
                }

                if (model.ChartType == ChartType.Pie && HasValueAndSeriesGrouping(model))
                {
                    return true;
                }

                if (model.ChartType == ChartType.KagiChart && HasValueAndSeriesGrouping(model))
                {
                    return true;
                }

                if (model.ChartType == ChartType.RenkoChart && HasValueAndSeriesGrouping(model))
                {
                    return true;
                }

                if (model.ChartType == ChartType.ThreeLineBreakChart && HasValueAndSeriesGrouping(model))
                {
                    return true;
                }

                if (model.ChartType == ChartType.SparkColumn && HasValueAndSeriesGrouping(model))
                {
                    return true;
                }

                // Spark area and spark line charts use the stricter one-value check, so two or
                // more values leave their color legend in Visualization mode.
                if (model.ChartType == ChartType.SparkArea && HasOneValueAndSeriesGrouping(model))
                {
                    return true;
                }

                if (model.ChartType == ChartType.SparkLine && HasOneValueAndSeriesGrouping(model))
                {
                    return true;
                }
            }

            return false;
        }

        private static bool ContainsBubbleSizeSeriesGroupsLegends(ChartType chartType)
        {
            return chartType == ChartType.Bubble || chartType == ChartType.BubbleBackground;
        }

        /// <summary>
        /// Binds a bubble chart's size legend to the Start field of the last chart value, passed
        /// through CreateDefaultExpression(true). For values [X, Y, Volume], the field comes from
        /// Volume. A null model, a non-bubble type, no values, or a null or empty field name leave
        /// the legend's Field untouched.
        /// </summary>
        private static void ConfigureSizeSeriesGroupsLegend(ChartDefinition model, SizeLegendSeries legend)
        {
            if (model == null || (model.ChartType != ChartType.Bubble && model.ChartType != ChartType.BubbleBackground))
            {
                return;
            }

            if (model.ChartValues == null || model.ChartValues.Any() == false)
            {
                return;
            }

            var fieldName = model.ChartValues.Last().Start?.FieldName;
            if (string.IsNullOrEmpty(fieldName))
            {
                return;
            }

            legend.Field = fieldName!.CreateDefaultExpression(true);
        }

        /// <summary>
        /// True when the model has at least one chart value and its series settings carry a
        /// GroupBy; a null ChartValues, SeriesSettings or GroupBy yields false.
        /// </summary>
        private static bool HasValueAndSeriesGrouping(ChartDefinition model)
        {
            if (model.ChartValues?.Any() == true && model?.SeriesSettings?.GroupBy != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same test as HasValueAndSeriesGrouping but needs exactly one chart value; Count()
        /// enumerates the whole sequence.
        /// </summary>
        private static bool HasOneValueAndSeriesGrouping(ChartDefinition model)
        {
            if (model.ChartValues?.Count() == 1 && model?.SeriesSettings?.GroupBy != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Funnel is the only chart type whose color legend is created hidden.
        /// </summary>
        private static bool HasHiddenColorLegend(ChartType chartType)
        {
            return chartType == ChartType.Funnel;
        }

        /// <summary>
        /// Replaces the plot's legend series of the given type with a fresh one from the factory
        /// and sets its mode. Legend types other than Size, Color and Shape fall through the switch
        /// and change nothing.
        /// </summary>
        private static void CreateLegend(Plot plot, LegendType legendType, ChartDefinition model, ChartElementsFactory chartElementsFactory)
        {
            // A null model is treated as an Area chart here, which gives a Values size legend and
            // a visible color legend.
            var type = model?.ChartType ?? ChartType.Area;

            switch (legendType)
            {
                case LegendType.Size:
                    plot.SizeSeries = chartElementsFactory.CreateSizeLegendSeries();
                    // Bubble charts group size by series; every other kind shows size by values.
                    plot.SizeSeries.Mode = ContainsBubbleSizeSeriesGroupsLegends(type) ? LegendMode.SeriesGroups : LegendMode.Values;
                    ConfigureSizeSeriesGroupsLegend(model, plot.SizeSeries);
                    break;

                case LegendType.Color:
                    plot.ColorSeries = chartElementsFactory.CreateColorLegendSeries();
                    // Series-group coloring is used only when AllowedSeriesGroupsLegends agrees;
                    // every other chart gets Visualization mode.
                    plot.ColorSeries.Mode = AllowedSeriesGroupsLegends(model) ? LegendMode.SeriesGroups : LegendMode.Visualization;

                    if (HasHiddenColorLegend(type))
                    {
                        plot.ColorSeries.Hidden = true;
                    }

                    break;

                case LegendType.Shape:
                    plot.ShapeSeries = chartElementsFactory.CreateShapeLegendSeries();
                    plot.ShapeSeries.Mode = LegendMode.SeriesGroups;
                    break;
            }
        }
    }
}
