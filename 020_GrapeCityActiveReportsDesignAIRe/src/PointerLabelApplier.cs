/*
 * Adds the pointers and one custom label from PointerLabelBuilder to the plot configuration of a
 * chart context. The context is returned unchanged when it, or its plot, is null.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	internal class PointerLabelApplier : IModelFactory
	{
		private ChartDefinition _model;
		private ChartBuildContext _template;
		private ConverterSettings _converterSettings;

		public PointerLabelApplier(ChartDefinition model, ChartBuildContext template, ConverterSettings converterSettings)
		{
			_model = model;
			_template = template;
			_converterSettings = converterSettings;
		}

		public ChartBuildContext Build()
		{
			if (_template?.Plot == null)
			{
				return _template;
			}

			// Pointers come only from Start-type chart values. The label is still added when there
			// are none, and in that case it is an empty CustomLabel.
			var builder = new PointerLabelBuilder(_model, _converterSettings);

			foreach (var expression in builder.BuildPointers())
			{
				_template.Plot.Config.Pointers.Add(expression);
			}

			var label = builder.BuildLabel();
			_template.Plot.Config.CustomLabels.Add(label);

			return _template;
		}
	}
}
