/*
 * Adapts a report-model tooltip configuration to ITooltipConfig, exposing only its template
 * string, read from the model on every access.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Component
{
	internal class TooltipConfig : ITooltipConfig
	{
		private readonly PageReportModel.DV.TooltipConfig _plotConfigTooltip;

		public TooltipConfig(PageReportModel.DV.TooltipConfig plotConfigTooltip)
		{
			_plotConfigTooltip = plotConfigTooltip;
		}

		public string Template => _plotConfigTooltip.Template;
	}
}
