/*
 * Base class for turning a list of value settings into chart DataSeries: CreateValues walks the
 * list in order and yields whatever the subclass's CreateDataSeries returns for each entry, so
 * there is one series per setting.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Core.ChartPlots
{
	internal abstract class ChartPlotValues
	{
		private IList<ChartValueBaseModel> _valuesSettings;

		protected ChartPlotValues(IList<ChartValueBaseModel> valuesSettings)
		{
			_valuesSettings = valuesSettings;
		}

		/// <summary>
		/// This method is deferred: nothing is built until the result is enumerated, and the list
		/// is read at that time.
		/// </summary>
		internal virtual IEnumerable<DataSeries> CreateValues()
		{
			for (var i = 0; i < _valuesSettings.Count; i++)
			{
				var valueSetting = _valuesSettings[i];

				var value = CreateDataSeries(valueSetting);
                yield return value;
			}
		}

		protected abstract DataSeries CreateDataSeries(ChartValueBaseModel settings, DataSeries dataSeries = null);
	}
}
