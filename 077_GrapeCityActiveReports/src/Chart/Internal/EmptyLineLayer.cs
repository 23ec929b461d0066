/*
 * Draws a line series with markers but no lines. Both DrawPolyline overloads do nothing, so
 * LineLayer.DrawSeries still records marker positions but adds no line items, and the legend entry
 * gets no line marker.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using LineJoin = GrapeCity.ActiveReports.Drawing.LineJoin;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	#region EmptyLineLayer

	/// <summary>
	/// Line layer that draws only markers
	/// </summary>
	internal sealed class EmptyLineLayer : LineLayer
	{
		public EmptyLineLayer( SeriesView layer )
			: base( layer )
		{
		}

		protected override void DrawPolyline( ProjectionRenderer device, SceneItem item, PointF[] points )
		{
		}

		protected override void DrawPolyline( ProjectionRenderer device, SceneItem item, PointF[] points, LineJoin lineJoin )
		{
		}

		public override LegendItemBase[] CreateLegendItems( ChartSeries2 seriesView )
		{
			return CreateLegendItemsWithMarker( seriesView, StdLegendMarkers.None );
		}
	}

	#endregion //EmptyLineLayer
}
