/*
 * Adds gauge pointers and one custom label to the plot configuration of the given template
 * context. ChartPointerBuilder builds both from the chart settings. The context is changed in
 * place and returned, and each call appends again. A missing context or plot is returned
 * untouched.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class GaugeTemplateBuilder : ChartTemplateBuilder
	{
		private ChartSettings _settings;

		private ChartTemplateContext _context;

		public GaugeTemplateBuilder(ChartSettings settings, ChartTemplateContext context)
		{
			_settings = settings;
			_context = context;
		}

		public ChartTemplateContext Build()
		{
			if (_context?.Plot == null)
			{
				return _context;
			}
			ChartPointerBuilder pointerBuilder = new ChartPointerBuilder(_settings);
			// Materialised to a list so the loop enumerates BuildPointers only once.
			System.Collections.Generic.IEnumerable<GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Pointer> pointers = Enumerable.ToList<GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Pointer>(pointerBuilder.BuildPointers());
			for (int i = 0; i < Enumerable.Count(pointers); i++)
			{
				GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Pointer pointer = Enumerable.ElementAt(pointers, i);
				_context.Plot.Config.Pointers.Add(pointer);
			}
			GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.CustomLabel item = pointerBuilder.BuildLabel();
			_context.Plot.Config.CustomLabels.Add(item);
			return _context;
		}
	}
}
