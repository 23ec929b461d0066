/*
 * Base for chart series builders: it keeps a list of value settings and, by default, turns each
 * one in order into its own series through the subclass's CreateDataSeries.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts;

internal abstract class DataSeriesBuilderBase
{
    private readonly IList<ChartValue> _chartValues;
    /// <summary>
    /// This is a lazy iterator, so nothing is built until the caller enumerates it. The second
    /// argument is left null, so each setting gets a fresh series.
    /// </summary>
    internal virtual IEnumerable<DataSeries> CreateValues()
    {
        int i = 0;
        while (i < _chartValues.Count)
        {
            ChartValue settings = _chartValues[i];
            DataSeries dataValues = CreateDataSeries(settings);
            yield return dataValues;
            int num = i + 1;
            i = num;
        }
    }

    protected abstract DataSeries CreateDataSeries(ChartValue settings, DataSeries dataSeries = null);

    protected DataSeriesBuilderBase(IList<ChartValue> valuesSettings)
    {
        _chartValues = valuesSettings;
    }
}
