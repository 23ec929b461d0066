/*
 * Draws a series as a stepped polyline split into pieces by swing direction, each piece drawn with
 * the style's upswing or downswing line. DrawSeries moves the device plane by half the layer
 * depth, clips the axis range to the data, builds the step curve and calls CreateSwingShape for
 * every finished piece. The pieces are sorted with SortItems and added together under the series'
 * mouse handler. UpDownBoxLayer overrides CreateSwingShape to make boxes instead.
 */
using System;
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	#region UpDownLayer

	/// <summary>
	/// Polyline layer split into upswing and downswing parts
	/// </summary>
	internal class UpDownLayer : UpDownRendererBase
	{
		protected UpDownLayer( SeriesView layer, bool reversed ) : base( layer, reversed )
		{
		}

		/// <summary>
		/// Standard constructor
		/// </summary>
		public UpDownLayer( SeriesView layer ) : this( layer, false )
		{
		}

		protected override void DrawSeries( ProjectionRenderer device, ChartSeries2 seriesView, int seriesViewIndex, ref MarkerLayer markerLayer )
		{
			Vector3d zPlane = device.PlaneOrigin;
			// The plane is moved by half the layer depth and is not moved back in this method.
			zPlane.Z += this.Layer.layerZPos * this.Layer.layerZScale / 2;
			device.SetPlane( zPlane, device.PlaneAxisX, device.PlaneAxisY );

			IDataProvider data = seriesView.Series;
			int ixFrom, cnt;
			this.Layer.AxisX.GetPointsRange( out ixFrom, out cnt );
			// A range that starts before the data is trimmed: ixFrom -2 with cnt 10 becomes 0 with
			// 8. cnt is then capped at the number of points left in the data.
			if( ixFrom < 0 )
			{
				cnt += ixFrom;
				ixFrom = 0;
			}
			cnt = System.Math.Min( cnt, data.Count - ixFrom );
			if( cnt < 2 )
				return;

			ArrayList groupedWalls = new ArrayList();
			ArrayList curveData = new ArrayList();
			float x1, x2;
			this.Layer.AxisX.GetPointBounds( ixFrom, out x1, out x2 );
			x1 = ( x1 + x2 ) / 2;
			double valueOld = data[ ixFrom ];
			PointF pt = new PointF( x1, this.Layer.AxisY.ToWorldFromValue( valueOld ) );
			curveData.Add( pt );
			markerLayer.PutMarkerPosition( seriesViewIndex, 0, pt );

			float fvalue = (float)valueOld;
			float fvalueNew = (float)data[ ixFrom + 1 ];
			// The first pair of values sets the starting direction, and equal values count as an
			// upswing.
			Direction directionSign = Math.Sign( fvalueNew - valueOld ) >= 0 ? Direction.Upswing : Direction.Downswing;
			float min = Math.Min( fvalue, fvalueNew );
			float max = Math.Max( fvalue, fvalueNew );
			for( int i = 1; i < cnt; i++ )
			{
				fvalueNew = (float)data[ ixFrom + i ];
				this.Layer.AxisX.GetPointBounds( ixFrom + i, out x1, out x2 );
				x1 = ( x1 + x2 ) / 2;
				// Each new X first gets a point at the previous value, making a horizontal step,
				// before the vertical move to the new value.
				curveData.Add( new PointF( x1, this.Layer.AxisY.ToWorldFromValue( fvalue ) ) );
				// A new value outside the range of the previous pair closes the current piece at
				// that range's edge and starts the next piece there. Values 1, 3, 2, 5 give one
				// upswing piece (x0,1),(x1,1),(x1,3),(x2,3),(x2,2),(x3,2),(x3,3), then
				// (x3,3),(x3,5).
				if( fvalueNew > max || fvalueNew < min )
				{
					PointF spikeFinish;
					Direction nextDirectionSign;
					if( fvalueNew > max )
					{
						spikeFinish = new PointF( x1, this.Layer.AxisY.ToWorldFromValue( max ) );
						nextDirectionSign = Direction.Upswing;
					}
					else
					{
						spikeFinish = new PointF( x1, this.Layer.AxisY.ToWorldFromValue( min ) );
						nextDirectionSign = Direction.Downswing;
					}
					curveData.Add( spikeFinish );
					SceneItem w2 = CreateSwingShape( (PointF[])curveData.ToArray( typeof( PointF ) ), directionSign, seriesView );
					groupedWalls.Add( w2 );
					curveData.Clear();

					curveData.Add( spikeFinish );
					directionSign = nextDirectionSign;
				}
				pt = new PointF( x1, this.Layer.AxisY.ToWorldFromValue( fvalueNew ) );
				curveData.Add( pt );
				// Marker indexes count from the start of the clipped range, not from the start of
				// the data.
				markerLayer.PutMarkerPosition( seriesViewIndex, i, pt );
				min = Math.Min( fvalue, fvalueNew );
				max = Math.Max( fvalue, fvalueNew );

				fvalue = fvalueNew;
			}
			if( curveData != null )
			{
				SceneItem w3 = CreateSwingShape( (PointF[])curveData.ToArray( typeof( PointF ) ), directionSign, seriesView );
				groupedWalls.Add( w3 );
			}
			SortItems( groupedWalls, device );
			using( new ChartUtilities.MouseHandlerScope( seriesView.ControlMouseHandler, device,
				new DrawParams( -1, this.Layer.AxisX ) ) )
				device.AddItems( groupedWalls );
		}

		protected virtual SceneItem CreateSwingShape( PointF[] curveData, Direction directionSign, ChartSeries2 seriesView )
		{
			StockStyle style = seriesView.Style as StockStyle;
			Line boundLine = directionSign == Direction.Downswing
				? style.DownswingLine
				: style.UpswingLine;
			if( boundLine == null )
				boundLine = CreateDefaultSwingLine( directionSign );
			return new Polyline( boundLine, curveData );
		}

		protected static Line CreateDefaultSwingLine( Direction directionSign )
		{
			// An upswing defaults to coral and a downswing to blue; CreateLegendItems uses the
			// same defaults, so legend and chart match.
			if( directionSign != Direction.Downswing )
				return new Line( Color.Coral );
			return new Line( Color.Blue );
		}

		public override LegendItemBase[] CreateLegendItems( ChartSeries2 seriesView )
		{
			StockStyle style = seriesView.Style as StockStyle;
			return CreateLegendItemsUpDown(
				StdLegendMarkers.Line,
				style.UpswingLine == null ? CreateDefaultSwingLine( Direction.Upswing ) : style.UpswingLine,
				null,
				StdLegendMarkers.Line,
				style.DownswingLine == null ? CreateDefaultSwingLine( Direction.Downswing ) : style.DownswingLine,
				null,
				SeriesRenderer.GetSeriesLabel( seriesView ) );
		}
	}

	#endregion //UpDownLayer
}
