/*
 * Turns the chart wizard's value settings into data series. Range values are handed as one group
 * to the range builder, and default values go to the simple builder together with the plot type.
 * The results are joined with range series first. A null model or null value settings gives an
 * empty list, and values of any other value type are left out.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Core.ChartPlots
{
    internal static class ChartPlotValuesBuilder
    {
        internal static IEnumerable<DataSeries> Build(ChartWizardModel chartWizardModel)
        {
            List<DataSeries> chartValues = new List<DataSeries>();

            if (chartWizardModel == null || chartWizardModel.ValuesSettings == null)
            {
                return chartValues;
            }

            var model = chartWizardModel.ValuesSettings;
            var rangeSeries = model.Values.Where(x => x.ValueType == ChartValueType.Range).ToList();
            if (rangeSeries.Count > 0)
            {
                chartValues.AddRange(new RangeChartPlotValues(rangeSeries).CreateValues());
            }

            var simpleSeries = model.Values.Where(x => x.ValueType == ChartValueType.Default).ToList();
            if (simpleSeries.Count > 0)
            {
                chartValues.AddRange(new SimpleChartPlotValues(simpleSeries, chartWizardModel.PlotType).CreateValues());
            }

            return chartValues;
        }
    }
}
