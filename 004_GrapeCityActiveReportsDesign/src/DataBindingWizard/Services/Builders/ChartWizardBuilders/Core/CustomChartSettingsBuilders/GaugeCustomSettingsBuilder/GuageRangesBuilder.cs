using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using WizardModel = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.ChartWizardModel;
using RangeSettings = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.GaugeChart.SettingsModel.RangeSettings;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.CamelCaseConverter;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Core.ChartPlots;
using DataSeries = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.DataSeries;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Core.CustomChartSettingsBuilders.GaugeCustomSettingsBuilder
{
	/// <summary>Provides `gauge` ranges building, that returns built `ranges`.</summary>
	internal class GuageRangesBuilder
	{
		private readonly WizardModel _wizardModel;

		/// <summary>
		/// Initializes a new instance of the <see cref="GuageRangesBuilder"/> class.
		/// </summary>
		/// <param name="model">The `wizard` model.</param>
		public GuageRangesBuilder(WizardModel model)
		{
			_wizardModel = model;
		}

		/// <summary>Builds the Ranges for gauge chart.</summary>
		/// <returns>The <see cref="IEnumerable{DataSeries}"/> instance that contains designed ranges.</returns>
		internal IEnumerable<DataSeries> BuildRanges()
		{
			// The sequence is lazy, so ranges are only built as the caller enumerates them; each
			// configured range yields exactly one series holding one aggregated value.
			foreach (RangeSettings setting in _wizardModel.ChartRangesSettings.Ranges)
			{
				DataValue value = new DataValue
				{
					Value = SimpleChartPlotValues.GetExpressionValue(setting.Aggregate, setting.SchemaField.Name)
				};
				DataSeries range = new DataSeries
				{
					Name = CamelCaseConverter.CamelCaseConverter.Convert( setting.Name)
				};
				// When no colour is chosen, Style is left unset rather than given an empty
				// background.
				if (setting.Color != null)
				{
					range.Style = new PageReportModel.Style
					{
						BackgroundColor = setting.Color.Value.Name,
					};
				}
				range.Values.Add(value);
				// Settings are read at enumeration time, so changes to the model before
				// enumeration show up in the output.
				yield return range;
			}
		}
	}
}
