/*
 * Chooses how to finish a chart template from the plot type. Pie, doughnut, pyramid and funnel
 * charts go to AxisYHiddenTemplateBuilder, and gauges go to GaugeTemplateBuilder together with the
 * settings. Any other type, or missing settings, returns the context unchanged.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using ChartTemplateContext = global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.TemplateManager.ChartTemplateContext;
	internal class ChartTemplateResolver : ChartTemplateBuilder
	{
		private ChartSettings _settings;

		private ChartTemplateContext _context;

		public ChartTemplateResolver(ChartSettings settings, ChartTemplateContext context)
		{
			_settings = settings;
			_context = context;
		}

		public ChartTemplateContext Build()
		{
			// Stays null unless the plot type matches a case below, which is how unmatched types
			// end up returning _context as is.
			System.Func<ChartTemplateContext> build = null;
			var plotType = _settings?.PlotType;
			if (plotType.HasValue)
			{
				switch (plotType.GetValueOrDefault())
				{
				case DdrDesigner.Designers.DvChart.DvChartTemplateType.Pie:
				case DdrDesigner.Designers.DvChart.DvChartTemplateType.Doughnut:
				case DdrDesigner.Designers.DvChart.DvChartTemplateType.Pyramid:
				case DdrDesigner.Designers.DvChart.DvChartTemplateType.Funnel:
					build = new AxisYHiddenTemplateBuilder(_context).Build;
					break;
				case DdrDesigner.Designers.DvChart.DvChartTemplateType.Gauge:
					build = new GaugeTemplateBuilder(_settings, _context).Build;
					break;
				}
			}
			return build == null ? _context : build();
		}
	}
}
