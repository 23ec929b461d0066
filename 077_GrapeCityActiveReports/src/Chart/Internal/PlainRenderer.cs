/*
 * Draws an area-based layer whose legend items come from the shared builder with no standard
 * legend marker.
 */
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class PlainRenderer : AreaLayerBase
	{	
		public PlainRenderer(SeriesView layer) : base(layer)
		{
		}

		#region Base Class Overrides
		public override LegendItemBase[] CreateLegendItems(ChartSeries2 seriesView)
		{			
			return CreateLegendItemsWithMarker(seriesView, StdLegendMarkers.None);
		}


		#endregion

	}
}
