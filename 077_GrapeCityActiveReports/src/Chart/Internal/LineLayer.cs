/*
 * Draws line series in which each point takes its X from the first data series and its Y from the
 * second. Draw sizes a MarkerLayer from the filtered series. DrawSeries then walks each series,
 * splitting it into polylines wherever either value is null and recording a marker position for
 * every non-null point. CreateLineItem and DrawPolyline are the hooks that subclasses replace to
 * change what a segment becomes.
 */
using System;
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using LineJoin = GrapeCity.ActiveReports.Drawing.LineJoin;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	/// <summary>
	/// Line layer where each point has its own X and Y value
	/// </summary>
	internal class LineLayer : SeriesRenderer
	{
		public LineLayer( SeriesView layer ) : base( layer )
		{
		}

		public override void Draw( ProjectionRenderer device, ref RenderContext layerDrawContext )
		{
			int seriesCount = 0;
			int pointCount = 0;
			// Marker storage is sized for the longest series, and each series' index follows the
			// order in which the filtered collection is enumerated.
			foreach( ChartSeries2 seriesView in GetFilteredSeriesColl() )
			{
				pointCount = Math.Max( pointCount, seriesView.Series.Count );
				seriesCount++;
			}
			MarkerLayer markerLayer = new MarkerLayer( this.Layer, layerDrawContext.zPos, layerDrawContext.zScale, false );
			markerLayer.InitMarkerPositions( seriesCount, pointCount );
			int seriesViewIndex = 0;
			foreach( ChartSeries2 seriesView in GetFilteredSeriesColl() )
			{
				DrawSeries( device, seriesView, seriesViewIndex++, markerLayer );
			}
			markerLayer.FillSeriesColl( GetFilteredSeriesColl() );
			layerDrawContext.MarkerLayers.Add( markerLayer );
		}

		protected void DrawSeries( ProjectionRenderer device, ChartSeries2 seriesView, int seriesViewIndex, MarkerLayer markerLayer )
		{
			int count = seriesView.Series.Count;
			if( count <= 0 )
				return;
			// This check comes after the empty-series return, so an empty series never throws.
			if( seriesView.SeriesSet.Count < 2 )
			{
				throw new InvalidOperationException( "You should specify at least two series in the series view for this chart type" );
			}

			AggregatableSeriesData xData = seriesView.SeriesSet[ 0 ];
			AggregatableSeriesData yData = seriesView.SeriesSet[ 1 ];
			ArrayList points = new ArrayList();
			// One line item serves every segment of the series; DrawPolyline replaces its points
			// each time.
			SceneItem line = CreateLineItem( seriesView.Style );
			LineJoin lineJoin = GetLineJoin( seriesView.Style );
			for( int i = 0; i < count; i++ )
			{
				// A null X or Y ends the current segment. Values A, B, null, C draw A to B, then C
				// alone, which DrawPolyline skips because it has one point, though C still gets a
				// marker.
				if( xData.IsNull( i ) || yData.IsNull( i ) )
				{
					if( points.Count > 0 )
					{
						using( new ChartUtilities.MouseHandlerScope( seriesView.ControlMouseHandler, device ) )
							DrawPolyline( device, line, (PointF[])points.ToArray( typeof( PointF ) ), lineJoin );
					}
					points.Clear();
				}
				else
				{
					PointF pt = new PointF(
						this.Layer.AxisX.ToWorldFromValue( xData[ i ] ),
						this.Layer.AxisY.ToWorldFromValue( yData[ i ] ) );
					markerLayer.PutMarkerPosition( seriesViewIndex, i, pt );
					points.Add( pt );
				}
			}
			if( points.Count > 0 )
			{
				using( new ChartUtilities.MouseHandlerScope( seriesView.ControlMouseHandler, device ) )
					DrawPolyline( device, line, (PointF[])points.ToArray( typeof( PointF ) ), lineJoin );
			}
		}

		private static LineJoin GetLineJoin( StyleBase seriesStyle )
		{
			LineStyle2 style = seriesStyle as LineStyle2;
			// Miter unless the style is a LineStyle2.
			LineJoin lineJoin = LineJoin.Miter;
			if( style != null )
				lineJoin = style.LineJoin;
			return lineJoin;
		}

		protected virtual SceneItem CreateLineItem( StyleBase seriesStyle )
		{
			LineStyle2 style = seriesStyle as LineStyle2;
			Polyline line = new Polyline();
			if( style != null )
				line.LineStyle = style.Line;
			return line;
		}

		protected virtual void DrawPolyline( ProjectionRenderer device, SceneItem item, PointF[] points )
		{
			DrawPolyline( device, item, points, LineJoin.Miter );
		}

		protected virtual void DrawPolyline( ProjectionRenderer device, SceneItem item, PointF[] points, LineJoin lineJoin )
		{
			Polyline line = item as Polyline;
			line.LineJoin = lineJoin;
			// A segment is added only with two or more points and a line style. A style that is
			// not a LineStyle2 leaves LineStyle null, so nothing is drawn.
			if( points.Length > 1 )
			{
				if( line.LineStyle != null )
				{
					line.Points = points;
					device.AddItem( line );
				}
			}
		}

		public override int SeriesIndex( SeriesIndexes idx )
		{
			// X comes from slot 0, and both Value and Y come from slot 1, out of two slots in all;
			// any other index gives -1.
			int res = -1;
			switch( idx )
			{
				case SeriesIndexes.Count:
					res = 2;
					break;
				case SeriesIndexes.Value:
					res = 1;
					break;
				case SeriesIndexes.XValue:
					res = 0;
					break;
				case SeriesIndexes.YValue:
					res = 1;
					break;
			}
			return res;
		}

		public override LegendItemBase[] CreateLegendItems( ChartSeries2 seriesView )
		{
			return CreateLegendItemsWithMarker( seriesView, StdLegendMarkers.Line );
		}
	}
}
