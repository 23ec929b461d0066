/*
 * Hides the Y axis of a pie or doughnut template by turning its labels off and setting its
 * position to None. It changes the template passed to its constructor directly and runs no base
 * builder first.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.Definition.TemplateManager;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Core.ChartPlots.ChartSettingsBuilders;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Core.CustomChartSettingsBuilders.LabelsCustomSettingsBuilder
{
	internal sealed class PieDoughnutLabelsBuilder : IChartSettingsBuilder
	{
		private ChartTemplateContext _template;

		public PieDoughnutLabelsBuilder(ChartTemplateContext template)
		{
			_template = template;
		}

		public ChartTemplateContext Build()
		{
			// A null template, or one without a Y axis, is returned unchanged.
			if (_template?.AxisY == null) return _template;
			_template.AxisY.Labels = false;
			_template.AxisY.Position = AxisPosition.None;
			return _template;
		}
	}
}
