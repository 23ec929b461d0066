/*
 * Bar renderer with stacked100Pct true, so the base class rescales each category before drawing.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{

	internal sealed class PercentBarRenderer : BarRenderer2
	{


		public PercentBarRenderer(SeriesView layer)
			: base(layer, true)
		{
		}

	}
}
