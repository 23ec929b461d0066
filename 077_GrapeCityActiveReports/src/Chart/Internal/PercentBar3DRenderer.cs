/*
 * 3D bar renderer with stacked100Pct true, so the base class rescales each category.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{

	internal sealed class PercentBar3DRenderer : Bar3DRenderer
	{
		public PercentBar3DRenderer(SeriesView layer)
			: base(layer, true)
		{
		}
	}
}
