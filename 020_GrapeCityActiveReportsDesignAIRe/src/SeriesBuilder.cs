/*
 * Configures series on a chart plot. CreateSeriesGrouping checks its arguments, then SetGrouping
 * names and labels a grouping after the group-by field and adds one group expression. That
 * expression is date-formatted when the matching source field has a date type. SetLayoutType picks
 * the plot's series arrangement from the chart type and the layout type.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using System;
using System.Linq;
using ChartType = GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder.ChartType;
using LayoutType = GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder.LayoutType;
using SeriesGrouping = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.SeriesGrouping;


namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts;

internal static class SeriesBuilder
{
    /// <summary>
    /// Throws ArgumentNullException; when both arguments are null, it names seriesSettings.
    /// </summary>
    internal static SeriesGrouping CreateSeriesGrouping(Plot plot, SeriesSettings seriesSettings, ConverterSettings converterSettings)
    {
        if (seriesSettings == null || plot == null)
            throw new ArgumentNullException(seriesSettings == null ? nameof(seriesSettings) : nameof(plot));
        var seriesGrouping = new SeriesGrouping();
        SetGrouping(seriesGrouping, seriesSettings, converterSettings);
        return seriesGrouping;
    }

    private static void SetGrouping(
        SeriesGrouping seriesGrouping,
        SeriesSettings seriesSettings,
        ConverterSettings converterSettings)
    {
        if (seriesSettings == null)
            return;
        // A missing group-by field throws instead of producing an empty grouping.
        if (seriesSettings.GroupBy == null)
            throw new ArgumentNullException(nameof(seriesSettings.GroupBy));
        var label = CaptionConverter.Convert(seriesSettings.GroupBy.FieldName);
        seriesGrouping.Grouping = new PageReportModel.Grouping
        {
            Label = label,
            Name = seriesSettings.GroupBy.FieldName
        };
        // Matches the group-by field against the source fields by exact name, so converterSettings
        // must be non-null. With no match, the plain expression at the end is used.
        var sourceField = converterSettings.SourceFields.FirstOrDefault(x => x.FieldName == seriesSettings.GroupBy.FieldName);
        if (sourceField != null && FieldTypeChecks.IsDateFieldType(sourceField.FieldType))
        {
            // For date-typed fields the expression is built with a date format; returning here
            // keeps the grouping at exactly one group expression.
            var by = StyleExpressions.CreateFormatExpression(FormatType.Date);
            seriesGrouping.Grouping.GroupExpressions.Add(ExpressionHelper.CreateDefaultFormatExpression(seriesSettings.GroupBy.FieldName, true, by));
            return;
        }
        seriesGrouping.Grouping.GroupExpressions.Add(ExpressionHelper.CreateDefaultExpression(seriesSettings.GroupBy.FieldName, true));
    }

    private static bool IsStackedArrangementType(ChartType plotType)
    {
        return plotType == ChartType.BarMultiStacked || plotType == ChartType.XPercentBarMultiStacked || plotType == ChartType.ColumnMultiStacked || plotType == ChartType.YPercentColumnMultiStacked;
    }

    private static bool IsNoneArrangementType(ChartType plotType)
    {
        return plotType == ChartType.Pie || plotType == ChartType.Funnel || plotType == ChartType.Doughnut || plotType == ChartType.HighLowClose || plotType == ChartType.Bubble || plotType == ChartType.Gauge || plotType == ChartType.RangeColumn || plotType == ChartType.RangeBar || plotType == ChartType.HighLowOpenClose || plotType == ChartType.WideBubble || plotType == ChartType.Range || plotType == ChartType.Candlestick;
    }

    public static void SetLayoutType(Plot plot, ChartDefinition chartWizardModel)
    {
        // A null definition is treated as Auto, which is in neither list. With no series settings
        // it then returns without touching the plot.
        var plotType = chartWizardModel?.ChartType ?? ChartType.Auto;
        if (IsStackedArrangementType(plotType))
        {
            // The four multi-stacked types always stack, whatever the layout type says.
            plot.Config.SeriesArrangement = Arrangement.Stack;
            return;
        }
        // The arrangement is left as it is when there are no series settings, when the layout is
        // None, or when the type is in the no-arrangement list. For example, Column with Cluster
        // gives Cluster, but Pie with Cluster changes nothing.
        if (chartWizardModel?.SeriesSettings == null || chartWizardModel.SeriesSettings.LayoutType == LayoutType.None || IsNoneArrangementType(plotType))
            return;
        plot.Config.SeriesArrangement = chartWizardModel.SeriesSettings.LayoutType == LayoutType.Cluster ? Arrangement.Cluster : Arrangement.Stack;
    }
}
