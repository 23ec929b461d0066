/*
 * Area renderer with stacked100Pct true, turning on per-category rescaling in the base class.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{

	internal sealed class PercentAreaRenderer : AreaRenderer
	{
		public PercentAreaRenderer(SeriesView layer)
			: base(layer, true)
		{
		}
	}
}
