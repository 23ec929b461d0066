/*
 * Declares a parameterless builder that produces a chart template context, a type brought in
 * through the static import of the template manager.
 */
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.Definition.TemplateManager;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Core.ChartPlots.ChartSettingsBuilders
{
	internal interface IChartSettingsBuilder
	{
		ChartTemplateContext Build();
	}
}
