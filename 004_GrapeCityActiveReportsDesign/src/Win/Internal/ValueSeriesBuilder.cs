/*
 * Base for value series builders. CreateValues lazily yields one series per value setting, in list
 * order, each made by the subclass's CreateDataSeries.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal abstract class ValueSeriesBuilder
    {
        private IList<ChartValue> _valuesSettings;

        internal virtual IEnumerable<DataSeries> CreateValues()
        {
            // The list and its Count are read during enumeration, not when the builder is
            // constructed. Each enumeration calls CreateDataSeries again and produces new series.
            for (var index = 0; index < _valuesSettings.Count; index++)
            {
                var setting = _valuesSettings[index];
                DataSeries dataSeries = CreateDataSeries(setting);
                yield return dataSeries;
            }
        }

        protected abstract DataSeries CreateDataSeries(ChartValue settings, DataSeries dataSeries = null);

        protected ValueSeriesBuilder(IList<ChartValue> valuesSettings) { _valuesSettings = valuesSettings; }
    }
}
