/*
 * Renders a layer of series one behind another along Z, turning each run of non-null values into
 * an area polygon and a line. DrawLayer calls PrepareStacking first, which saves the device plane
 * and spaces the series across the layer depth. For each visible series, AdvanceStack then moves
 * the plane before its points are walked and handed to the DrawAreaFill and DrawArea hooks. At the
 * end RestorePlane sets the saved plane back. Subclasses supply the hooks and GetSeriesWidth, and
 * marker positions go into a MarkerLayer that is added to the render context.
 */
using System;
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	/// <summary>
	/// Base for area layers that stack series along the depth of the layer
	/// </summary>
	internal abstract class AreaLayerBase : ChartSeriesRenderer
	{
		/// <summary>
		/// Plane origin from before stacking; RestorePlane sets it back, so PrepareStacking must
		/// run first.
		/// </summary>
		private Vector3d savedOrigin;
		/// <summary>
		/// Origin of the plane for the series being drawn; only its Z is changed as the stack
		/// advances.
		/// </summary>
		private Vector3d currentOrigin;
		private float scaleFactor;
		private float seriesGap;
		private readonly bool reversed;
		/// <summary>
		/// NaN unless set. DrawLayer passes it through BarSeriesViewBase.getHoleValue to get the
		/// baseline value that each area is closed down to.
		/// </summary>
		private double holeValue = double.NaN;

		protected AreaLayerBase( SeriesView layer ) : base( layer )
		{
		}

		protected AreaLayerBase( SeriesView layer, bool reversed ) : this( layer )
		{
			this.reversed = reversed;
		}

		protected float ScaleFactor
		{
			get { return scaleFactor; }
		}

		public double HoleValue
		{
			get { return holeValue; }
			set { holeValue = value; }
		}

		protected bool IsReversed
		{
			get { return reversed; }
		}

		protected sealed override void DrawLayer( ProjectionRenderer device, ref RenderContext layerDrawContext )
		{
			PrepareStacking( device );
			MarkerLayer markerLayer = new MarkerLayer( this.Layer, layerDrawContext.zPos, layerDrawContext.zScale, reversed );
			markerLayer.InitMarkerPositions( seriesCount, pointCount );
			// When reversed, views are visited last to first and marker indexes count down from
			// seriesCount - 1; invisible views use up no index.
			int seriesViewIndex = reversed ? seriesCount - 1 : 0;
			int viewCount = this.Layer.SeriesViews.Count;
			double hole = BarSeriesViewBase.getHoleValue( HoleValue, this.Layer.AxisX, this.Layer.AxisY );
			for( int v = 0; v < viewCount; v++ )
			{
				ChartSeries2 seriesView = this.Layer.SeriesViews[ reversed ? viewCount - v - 1 : v ];
				if( seriesView.Visible )
				{
					AdvanceStack( device, seriesView, seriesViewIndex );
					if( seriesView.ControlMouseHandler != null )
						device.EndRender();

					AggregatableSeriesData data = seriesView.Series;
					ArrayList linePoints = new ArrayList( data.Count );
					ArrayList areaPoints = new ArrayList( data.Count + 2 );
					PointF pt = PointF.Empty;
					bool newSegment = true;
					// The loop runs one step past the last point, so that n == pointCount flushes
					// the open segment before the break.
					for( int n = 0; n <= pointCount; n++ )
					{
						int index = startIndex + n;
						if( !newSegment )
						{
							if( n == pointCount || data.IsNull( index ) )
							{
								// Closes the area down to the baseline at the last X unless the
								// last value already lies on it. With hole 0 and values 3, null,
								// 5, 6, the first segment's area is (x0,0),(x0,3),(x0,0) and its
								// line is only (x0,3); the second area is
								// (x2,0),(x2,5),(x3,6),(x3,0).
								if( hole != data[ index - 1 ] )
									areaPoints.Add( new PointF( pt.X, this.Layer.AxisY.ToWorldFromValue( hole ) ) );
								// An exception from either hook is caught and discarded, so later
								// segments and series are still drawn.
								try
								{
									DrawAreaFill( device, areaPoints, seriesView );
									DrawArea( device, linePoints, seriesView );
								}
								catch( Exception )
								{
								}
								newSegment = true;
								// Both point lists are cleared, so later segments of the series
								// include only their own points.
								linePoints.Clear();
								areaPoints.Clear();
							}
						}
						if( n == pointCount )
							break;
						if( !data.IsNull( index ) )
						{
							double value = data[ index ];
							float x1, x2;
							this.Layer.AxisX.GetPointBounds( index, out x1, out x2 );
							pt = new PointF( ( x1 + x2 ) / 2, this.Layer.AxisY.ToWorldFromValue( value ) );
							if( newSegment )
							{
								// A segment opens with a baseline point under its first value,
								// unless that value equals the baseline.
								if( value != hole )
									areaPoints.Add( new PointF( pt.X, this.Layer.AxisY.ToWorldFromValue( hole ) ) );
								newSegment = false;
							}
							markerLayer.PutMarkerPosition( seriesViewIndex, n, pt );
							areaPoints.Add( pt );
							linePoints.Add( pt );
						}
					}
					if( seriesView.ControlMouseHandler != null )
						device.RegisterMouseHandler( seriesView.ControlMouseHandler, new DrawParams( -1, this.Layer.AxisX ) );
					FinishSeries( device, seriesView, seriesViewIndex );
					markerLayer.AddSeriesView( seriesView );
					seriesViewIndex += reversed ? -1 : 1;
				}
			}
			layerDrawContext.MarkerLayers.Add( markerLayer );
			RestorePlane( device );
		}

		protected void PrepareStacking( ProjectionRenderer device )
		{
			savedOrigin = device.PlaneOrigin;
			float totalWidth = 0f;
			foreach( ChartSeries2 seriesView in this.Layer.SeriesViews )
				totalWidth += GetSeriesWidth( seriesView );
			// The layer depth is layerZScale * layerZPos, and the widths of all series views,
			// visible or not, are summed. Widths larger than the depth are scaled to fit with no
			// gaps: depth 3 and widths 2+2+2 give scale 0.5. Otherwise the free depth is split
			// into count + 1 gaps: depth 10 and the same widths give gap 1.
			float freeSpace = this.Layer.layerZScale * this.Layer.layerZPos - totalWidth;
			if( freeSpace < 0f )
			{
				scaleFactor = this.Layer.layerZScale * this.Layer.layerZPos / totalWidth;
				seriesGap = 0f;
			}
			else
			{
				scaleFactor = 1f;
				seriesGap = freeSpace / ( this.Layer.SeriesViews.Count + 1 );
			}
			currentOrigin = savedOrigin;
			// The stack starts half the depth below the saved Z, and each AdvanceStack adds one
			// gap and one scaled width. With depth 10, gap 1 and widths 2, the planes sit at -2, 1
			// and 4 relative to the saved origin.
			currentOrigin.Z -= this.Layer.layerZScale * this.Layer.layerZPos / 2;
			device.SetPlane( currentOrigin, this.Layer.AxisX.AxisWorldVector, this.Layer.AxisY.AxisWorldVector );
		}

		protected void RestorePlane( ProjectionRenderer device )
		{
			device.SetPlane( savedOrigin, this.Layer.AxisX.AxisWorldVector, this.Layer.AxisY.AxisWorldVector );
		}

		protected void AdvanceStack( ProjectionRenderer device, ChartSeries2 seriesView, int seriesViewIndex )
		{
			currentOrigin.Z += seriesGap + scaleFactor * GetSeriesWidth( seriesView );
			device.SetPlane( currentOrigin, this.Layer.AxisX.AxisWorldVector, this.Layer.AxisY.AxisWorldVector );
		}

		protected void FinishSeries( ProjectionRenderer device, ChartSeries2 seriesView, int seriesViewIndex )
		{
		}

		/// <summary>
		/// Zero by default, so stacking is spaced by gaps alone unless a subclass reports widths.
		/// </summary>
		protected virtual float GetSeriesWidth( ChartSeries2 seriesView )
		{
			return 0f;
		}

		protected virtual void DrawArea( ProjectionRenderer device, ArrayList points, ChartSeries2 seriesView )
		{
		}

		protected virtual void DrawAreaFill( ProjectionRenderer device, ArrayList points, ChartSeries2 seriesView )
		{
		}
	}
}
