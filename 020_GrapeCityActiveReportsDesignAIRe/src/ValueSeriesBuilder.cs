/*
 * Builds series for plain value chart settings. Most chart types get one series per setting, each
 * holding a single expression value. Multi-value types such as range, high-low and bubble instead
 * put every setting's value into one shared series, named by joining the captions with commas. For
 * bubble types the last setting is left out.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using System.Collections.Generic;
using System.Linq;
using ChartType = GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder.ChartType;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts;

internal sealed class ValueSeriesBuilder : DataSeriesBuilderBase
{
    /// <summary>
    /// This is the same list the base class holds, kept here because the base field is private.
    /// </summary>
    private readonly IList<ChartValue> _valuesSettings;

    private readonly ChartType _type;

    public ValueSeriesBuilder(IList<ChartValue> valuesSettings, ChartType type) : base(valuesSettings)
    {
        _valuesSettings = valuesSettings;
        _type = type;
    }

    internal override IEnumerable<DataSeries> CreateValues()
    {
        List<DataSeries> list = new List<DataSeries>();
        // An empty list yields no series, even for multi-value types.
        if (_valuesSettings.Count <= 0)
            return list;
        DataSeries dataSeries = null;
        // For Bubble and WideBubble the last setting is left out of both the loop and the joined
        // name; for example, three settings give num = 2.
        var num = ContainsSizeValue() ? _valuesSettings.Count - 1 : _valuesSettings.Count;
        if (IsComplexChartValues())
            dataSeries = new DataSeries
            {
                Name = string.Join(", ", _valuesSettings.Select(x => x.Caption).Take(num).ToArray())
            };
        for (var index = 0; index < num; ++index)
        {
            var settings = _valuesSettings[index];
            // With a shared series, values are appended to it and the returned object is not
            // added. An invalid setting then returns a new empty series, which is dropped.
            var dataSeries1 = CreateDataSeries(settings, dataSeries);
            if (dataSeries == null)
                list.Add(dataSeries1);
        }
        if (dataSeries != null)
            list.Add(dataSeries);
        return list;
    }

    private bool ContainsSizeValue()
    {
        return _type == ChartType.Bubble || _type == ChartType.WideBubble;
    }

    private bool IsComplexChartValues()
    {
        return _type == ChartType.HighLowOpenClose || _type == ChartType.Range || _type == ChartType.Bubble || _type == ChartType.Candlestick || _type == ChartType.HighLowClose || _type == ChartType.WideBubble || _type == ChartType.RangeBar || _type == ChartType.RangeColumn;
    }

    internal static string GetExpressionValue(ChartValue simpleSettings)
    {
        if (simpleSettings == null)
            return string.Empty;
        return GetExpressionValue(simpleSettings.Aggregation, simpleSettings.Start.FieldName);
    }

    /// <summary>
    /// A blank field name gives an empty string. With an aggregate, the result is "=" plus the
    /// aggregation expression; otherwise it is the default field expression.
    /// </summary>
    internal static string GetExpressionValue(ChartAggregateType aggregateType, string fieldName)
    {
        if (string.IsNullOrWhiteSpace(fieldName))
            return string.Empty;
        return aggregateType != ChartAggregateType.None ? "=" + ExpressionHelper.CreateAggregationExpression(ExpressionHelper.GetAggregationMethodName(aggregateType), fieldName, "") : ExpressionHelper.CreateDefaultExpression(fieldName, true);
    }

    protected override DataSeries CreateDataSeries(ChartValue settings, DataSeries dataSeries = null)
    {
        var name = settings != null && !string.IsNullOrWhiteSpace(settings.Caption) ? settings.Caption : string.Empty;
        // Settings that are null, not of value type, or without a start field yield a series that
        // has a name but no values.
        if (settings == null || settings.ValueType != ValueType.Value || string.IsNullOrWhiteSpace(settings.Start?.FieldName))
            return new DataSeries
            {
                Name = name
            };
        // Reuses the shared series when one is given, so values build up there in setting order.
        var dataSeries1 = dataSeries ?? new DataSeries { Name = name };
        var simpleExpressionValue = GetExpressionValue(settings);
        dataSeries1.Values.Add(new DataValue
        {
            Caption = name,
            Value = simpleExpressionValue
        });
        return dataSeries1;
    }
}
