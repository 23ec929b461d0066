/*
 * Bar-series renderer whose legend entries come from the shared legend builder with the None
 * marker kind.
 */
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class EmptyLegendRenderer : BarSeriesBase2
	{
		public EmptyLegendRenderer(LabelLayer model) : base(model)
		{
		}

		public override LegendMarker[] GetLegendItems(SeriesDescriptor series)
		{
			return this.BuildLegendItems(series, StdLegendMarkers.None);
		}
	}
}
