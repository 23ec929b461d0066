/*
 * Builds a two-value DataSeries for each range setting. The series takes the setting's caption as
 * its name. Its values are the default aggregate expressions of the start field and then the end
 * field, each captioned with the camel-case field name.
 */
using GrapeCity.ActiveReports.Core.Data;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.CamelCaseConverter;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Core.ChartPlots
{
	internal sealed class RangeChartPlotValues : ChartPlotValues
	{
		public RangeChartPlotValues(IList<ChartValueBaseModel> valuesSettings)
			: base(valuesSettings) { }

		protected override DataSeries CreateDataSeries(ChartValueBaseModel settings, DataSeries dataSeries = null)
		{
			// Settings that are not of Range type, or are not a ChartStartEndValueModel, still
			// yield an empty DataSeries, so the output keeps one series per setting.
			if (settings.ValueType != ChartValueType.Range || !(settings is ChartStartEndValueModel cvmdl))
				return new DataSeries();

			var newSeries = new DataSeries()
			{
				Name = cvmdl.Caption
			};
			newSeries.Values.Add(new DataValue() { Caption = CamelCaseConverter.CamelCaseConverter.Convert(cvmdl.StartField.Name), Value = AggregationFactoryBase.CreateDefaultExpression(cvmdl.StartField.Name, true) });
			newSeries.Values.Add(new DataValue() { Caption = CamelCaseConverter.CamelCaseConverter.Convert(cvmdl.EndField.Name), Value = AggregationFactoryBase.CreateDefaultExpression(cvmdl.EndField.Name, true) });

			return newSeries;
		}
	}
}
