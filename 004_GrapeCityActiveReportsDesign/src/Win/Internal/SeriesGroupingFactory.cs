/*
 * Builds a chart series grouping from the wizard's series settings, using the same pattern as the
 * category grouping. The grouping comes from the GroupBy field, followed by an optional sort.
 * SetLayoutType separately decides a plot's series arrangement from the chart type and the chosen
 * layout. Two switch helpers split the chart types into those that are always stacked and those
 * whose arrangement is left unchanged.
 */
using System;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using SeriesGrouping = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.SeriesGrouping;
    internal static class SeriesGroupingFactory
    {
        /// <summary>
        /// The plot is only checked for null here; a null plot or null settings throws
        /// ArgumentNullException without a parameter name.
        /// </summary>
        internal static SeriesGrouping CreateSeriesGrouping(Plot plot, SeriesGrouping2 seriesSettings)
        {
            if (seriesSettings == null || plot == null)
            {
                throw new ArgumentNullException();
            }
                    
            var seriesGrouping = new SeriesGrouping();
            // SetGrouping throws on a null GroupBy before SetSorting dereferences GroupBy.Name.
            SetGrouping(seriesGrouping, seriesSettings);
            SetSorting(seriesGrouping, seriesSettings);
            return seriesGrouping;
        }

        private static void SetGrouping(SeriesGrouping seriesGrouping, SeriesGrouping2 seriesSettings)
        {
            if (seriesSettings == null)
                return;
            if (seriesSettings.GroupBy == null)
                throw new ArgumentNullException(nameof(seriesSettings.GroupBy));
            var name = TitleCaseConverter.Convert(seriesSettings.GroupBy.Name);
            seriesGrouping.Grouping = new Grouping { Label = name, Name = seriesSettings.GroupBy.Name };
            // Date fields get a date-formatted group expression; all other fields get the default
            // expression on the field name.
            if (FieldTypeHelper.IsDateFieldType(seriesSettings.GroupBy?.DataType))
            {
                var formatFunc = ColumnFormatting.CreateFormatExpression(FormatType.Date);
                seriesGrouping.Grouping.GroupExpressions.Add(AggregationExpressionBuilder2.CreateDefaultFormatExpression(seriesSettings.GroupBy.Name, formatFunc: formatFunc));
            }
            else
            {
                seriesGrouping.Grouping.GroupExpressions.Add(AggregationExpressionBuilder2.CreateDefaultExpression(seriesSettings.GroupBy.Name));
            }
        }

        /// <summary>
        /// Pie, doughnut, funnel and pyramid types, stacked or not, are forced to Stacked100
        /// whatever layout was chosen.
        /// </summary>
        private static bool IsStackedArrangementType(DvChartTemplateType plotType)
        {
            switch (plotType)
            {
                case DvChartTemplateType.DoughnutStacked:
                case DvChartTemplateType.PieStacked:
                case DvChartTemplateType.Pie:
                case DvChartTemplateType.FunnelStacked:
                case DvChartTemplateType.Funnel:
                case DvChartTemplateType.Pyramid:
                case DvChartTemplateType.PyramidStacked:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// For these types the layout choice is ignored, and the plot's existing arrangement is
        /// kept.
        /// </summary>
        private static bool IsNoneArrangementType(DvChartTemplateType plotType)
        {
            switch (plotType)
            {
                case DvChartTemplateType.Line:
                case DvChartTemplateType.RadarLine:
                case DvChartTemplateType.RadarArea:
                case DvChartTemplateType.RadarScatter:
                case DvChartTemplateType.Bubble:
                case DvChartTemplateType.Gauge:
                case DvChartTemplateType.HighLowOpenClose:
                case DvChartTemplateType.HighLowClose:
                case DvChartTemplateType.Gantt:
                case DvChartTemplateType.RadarBubble:
                case DvChartTemplateType.Scatter:
                case DvChartTemplateType.Candlestick:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Trace: a Pie plot becomes Stacked100 even without series settings. A null model counts
        /// as Column; with no series settings, or a None layout, nothing changes. For a Column
        /// plot, an Adjacent layout gives Clustered, and any other non-None layout gives
        /// Stacked100. The plot must be non-null whenever an arrangement is assigned.
        /// </summary>
        public static void SetLayoutType(Plot plot, ChartDataRegion chartWizardModel)
        {
            var plotType = chartWizardModel?.PlotType ?? DvChartTemplateType.Column;
            if (IsStackedArrangementType(plotType))
            {
                plot.Config.SeriesArrangement = Core.ReportItems.Chart.Definition.Arrangement.Stacked100;
                return;
            }
            if (chartWizardModel?.SeriesSettings == null || LayoutType.None == chartWizardModel.SeriesSettings.LayoutType || IsNoneArrangementType(plotType))
                return;
            plot.Config.SeriesArrangement =  (LayoutType.Adjacent == chartWizardModel.SeriesSettings.LayoutType) ? Core.ReportItems.Chart.Definition.Arrangement.Clustered : Core.ReportItems.Chart.Definition.Arrangement.Stacked100;
        }

        private static void SetSorting(SeriesGrouping seriesGrouping, SeriesGrouping2 seriesSettings)
        {
            // Same rule as for categories: None adds no sort, and otherwise one SortBy keyed by
            // the group field name is added.
            if (seriesSettings == null || Equals(seriesSettings.Sorting, Sorting.None))
                return;
            SortBy sortBy = ColumnSorts.GetSorting(new SortingOption(seriesSettings.Sorting), seriesSettings.GroupBy.Name);
            seriesGrouping.Sorting.Add(sortBy);
        }
    }
}
