/*
 * Turns a chart definition's value settings into chart series. Time-scale values go to the range
 * builder and plain values go to the value builder. The two results are concatenated with the
 * time-scale series first; settings of any other value type produce nothing.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts;

internal static class DataSeriesFactory
{
    internal static IEnumerable<DataSeries> Build(this ChartDefinition chartWizardModel)
    {
        List<DataSeries> list = new List<DataSeries>();
        // A null definition or a null value list gives an empty list, not null.
        if (chartWizardModel == null || chartWizardModel.ChartValues == null)
            return list;
        List<ChartValue> timeScaleValues = chartWizardModel.ChartValues.Where(x => x.ValueType == ValueType.TimeScale).ToList();
        if (timeScaleValues.Count > 0)
            list.AddRange(new RangeSeriesBuilder(timeScaleValues).CreateValues());
        var half = chartWizardModel.ChartValues.Where(x => x.ValueType == ValueType.Value).ToList();
        if (half.Count > 0)
            list.AddRange(new ValueSeriesBuilder(half, chartWizardModel.ChartType).CreateValues());
        return list;
    }
}
