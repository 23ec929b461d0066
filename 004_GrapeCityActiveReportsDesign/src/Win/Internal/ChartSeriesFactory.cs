/*
 * Turns a chart wizard model's value settings into DataSeries by splitting them by value type.
 * Range values go to SpanValueSeriesBuilder, and Default values go to ChartValueSeriesBuilder
 * together with the plot type. Range-built series come first in the returned list, followed by the
 * default ones.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class ChartSeriesFactory
    {
        internal static IEnumerable<DataSeries> Build(ChartDataRegion chartWizardModel)
        {
            var seriesCollection = new List<DataSeries>();

            // A null model or null settings gives an empty list rather than null.
            if (chartWizardModel == null || chartWizardModel.ValuesSettings == null)
            {
                return seriesCollection;
            }

            // A value whose type is neither Range nor Default matches neither filter and produces
            // no series. For example, [Range, Default, Default] sends one value to the span
            // builder and two to the value builder.
            var rangeSettings = chartWizardModel.ValuesSettings.Values.Where(x => x.ValueType == ChartValueType.Range).ToList();
            if (rangeSettings.Count > 0)
            {
                seriesCollection.AddRange(new SpanValueSeriesBuilder(rangeSettings).CreateValues());
            }

            var simpleSettings = chartWizardModel.ValuesSettings.Values.Where(x => x.ValueType == ChartValueType.Default).ToList();
            if (simpleSettings.Count > 0)
            {
                seriesCollection.AddRange(new ChartValueSeriesBuilder(simpleSettings, chartWizardModel.PlotType).CreateValues());
            }

            return seriesCollection;
        }
    }
}
