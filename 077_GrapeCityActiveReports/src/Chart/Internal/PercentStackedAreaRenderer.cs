/*
 * Stacked area renderer with stacked100Pct true, enabling per-category rescaling in the base.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{

	internal sealed class PercentStackedAreaRenderer : StackedAreaRenderer
	{
		public PercentStackedAreaRenderer(SeriesView layer)
			: base(layer, true)
		{
		}
	}
}
