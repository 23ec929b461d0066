/*
 * Hides the Y axis of a chart template context by turning off its labels and setting its position
 * to None. Build changes the context it was given and returns that same context.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.TemplateManager;
	using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

	internal sealed class AxisYHiddenTemplateBuilder : ChartTemplateBuilder
	{

		public AxisYHiddenTemplateBuilder(ChartTemplateContext context)
		{
			this.context = context;
		}

		public GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.TemplateManager.ChartTemplateContext Build()
		{
			// A null context or missing Y axis is returned unchanged, so Build does nothing in
			// either case.
			if (this.context?.AxisY == null)
			{
				return this.context;
			}
			this.context.AxisY.Labels = false;
			this.context.AxisY.Position = AxisPosition.None;
			return this.context;
		}

		private ChartTemplateContext context;
	}
}
