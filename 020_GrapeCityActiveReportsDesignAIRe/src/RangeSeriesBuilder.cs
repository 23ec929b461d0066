/*
 * Builds range series for time-scale chart values. Each setting becomes one series named by its
 * caption. The series holds two data values, start then end, and each is an expression over that
 * end's field name.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts;

internal sealed class RangeSeriesBuilder : DataSeriesBuilderBase
{
    public RangeSeriesBuilder(IList<ChartValue> valuesSettings) : base(valuesSettings)
    {
    }

    protected override DataSeries CreateDataSeries(ChartValue settings, DataSeries dataSeries = null)
    {
        // A setting of another value type yields an empty, unnamed series rather than being
        // skipped, so the series count still matches the number of settings.
        if (settings.ValueType != ValueType.TimeScale)
            return new DataSeries();
        var dataSeries1 = new DataSeries
        {
            Name = settings.Caption
        };
        dataSeries1.Values.Add(new DataValue
        {
            Caption = CaptionConverter.Convert(settings.Start.FieldName),
            Value = ExpressionHelper.CreateDefaultExpression(settings.Start.FieldName, true)
        });
        dataSeries1.Values.Add(new DataValue
        {
            Caption = CaptionConverter.Convert(settings.End.FieldName),
            Value = ExpressionHelper.CreateDefaultExpression(settings.End.FieldName, true)
        });
        return dataSeries1;
    }
}
