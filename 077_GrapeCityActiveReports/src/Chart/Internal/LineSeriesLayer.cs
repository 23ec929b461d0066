using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	#region LineSeriesLayer

	/// <summary>
	/// Stacked line layer
	/// </summary>
	internal sealed class LineSeriesLayer : AreaLayerBase
	{
		/// <summary>
		/// Standard constructor
		/// </summary>
		public LineSeriesLayer( SeriesView layer ) : base( layer )
		{
		}

		public override LegendItemBase[] CreateLegendItems( ChartSeries2 seriesView )
		{
			return CreateLegendItemsWithMarker( seriesView, StdLegendMarkers.Line );
		}

		protected override void DrawArea( ProjectionRenderer device, ArrayList points, ChartSeries2 seriesView )
		{
			LineStyle2 style = seriesView.Style as LineStyle2;
			// This tests Line for a zero weight, the same line that it draws.
			if( style == null || style.Line == null || points.Count < 2 || style.Line.Weight == 0 )
				return;
			device.AddItem( new Polyline( style.Line, (PointF[])points.ToArray( typeof( PointF ) ), style.LineJoin ) );
		}
	}

	#endregion //LineSeriesLayer
}
