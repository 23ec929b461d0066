/*
 * Renders chart series as candlesticks, flat pie wedges and 3D donut segments, and places callout
 * labels for pie points. ChartSeriesRenderer.Draw works out the window of visible points from the
 * X axis and calls DrawLayer only when that window is non-empty. FillRenderer draws the first
 * visible series. It reserves room for outside labels and exploded wedges, derives a radius, and
 * then turns each positive value into a sector sized by its share of the positive sum.
 * DonutRenderer replaces that step with Cylinder3D segments drawn on a shifted plane. Both pass
 * each sector's bisector to PieLabelArranger. LabelManager collects PieLabel callouts, builds
 * their text and three-point lines, and draws only those the arranger places.
 */
using AggregateFunc = GrapeCity.ActiveReports.Rendering.Components.Chart.AggregateFunc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Core;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	using TextAnchor = GrapeCity.ActiveReports.Chart.Graphics.TextAnchor;
	/// <summary>
	/// Draws one candlestick per point from four value series; Initialize must run before
	/// PositionPoint and Reset clears the cached state afterwards.
	/// </summary>
	internal sealed class CandlestickLayer : LayerBase
	{
		/// <summary>
		/// Holds the four value series; PositionPoint reads indexes 0 to 3 at each point.
		/// </summary>
		private SeriesDataCollection seriesSet;
		/// <summary>
		/// A single graphic reused for every point; its values and style are overwritten before
		/// each draw.
		/// </summary>
		private CandlestickGraphic candle;
		private ChartSeries2 series;

		public CandlestickLayer(SeriesView layer)
			: base(layer)
		{ }

		/// <summary>
		/// Caches the series set, a fresh candle graphic and the series view, all of which
		/// PositionPoint dereferences.
		/// </summary>
		protected override void Initialize( ProjectionRenderer device, ChartSeries2 seriesView )
		{
			seriesSet = seriesView.SeriesSet;
			candle = new CandlestickGraphic();
			series = seriesView;
		}

		/// <summary>
		/// Drops the references set by Initialize, so PositionPoint cannot run again until
		/// Initialize does.
		/// </summary>
		protected override void Reset( ProjectionRenderer device, ChartSeries2 seriesView )
		{
			seriesSet = null;
			candle = null;
			series = null;
		}

		/// <summary>
		/// Draws the candle for one point immediately and reports its anchor; x is already in world
		/// units.
		/// </summary>
		protected override void PositionPoint( ProjectionRenderer device, float x, int index, out PointF point )
		{
			// A null in any one of the four series skips the whole candle and yields PointF.Empty.
			if ( seriesSet[ 0 ].IsNull( index ) ||
                seriesSet[ 1 ].IsNull( index ) ||
                seriesSet[ 2 ].IsNull( index ) ||
                seriesSet[ 3 ].IsNull( index ) )
			{
				point = PointF.Empty;
				return;
			}

			ChartAxis axisY = Layer.AxisY;

			// All four values go through the same Y axis, so they share one world scale.
			double y0 = axisY.ToWorldFromValue( seriesSet[ 0 ][ index ] );
			double y1 = axisY.ToWorldFromValue( seriesSet[ 1 ][ index ] );
			double y2 = axisY.ToWorldFromValue( seriesSet[ 2 ][ index ] );
			double y3 = axisY.ToWorldFromValue( seriesSet[ 3 ][ index ] );

			candle.SetValues( x, y0, y1, y2, y3 );
			// The per-point style is looked up at startIndex + index, an offset from the first
			// visible point.
			candle.DrawStyle = series.Point[ startIndex + index ].SeriesStyle as CandleStyle;
			candle.Draw2( device );
			// The anchor sits at the world position of the first series value.
			point = new PointF( x, ( float )y0 );
		}

		/// <summary>
		/// Count reports four value slots; every other query falls back to the base mapping.
		/// </summary>
		public override int SeriesIndex( SeriesIndexes idx )
		{
			if ( idx == SeriesIndexes.Count )
			{
				return 4;
			}

			return base.SeriesIndex( idx );
		}

		public override LegendItemBase[] CreateLegendItems( ChartSeries2 seriesView )
		{
			// A single legend entry, labelled with the series label, stands for the whole
			// candlestick series.
			LegendItemBase item = new CandlestickLegendItem( seriesView, SeriesRenderer.GetSeriesLabel( seriesView ) );
			return new LegendItemBase[] { item };
		}
	}

	#region Wedge base class
	/// <summary>
	/// Base for renderers that draw a window of points along the X axis: Draw fills startIndex,
	/// pointCount and seriesCount, and then DrawLayer reads them.
	/// </summary>
	internal abstract class ChartSeriesRenderer : SeriesRenderer
	{
		#region fields
		/// <summary>
		/// Index of the first shown point, taken from the X axis minimum truncated to an int.
		/// </summary>
		protected int startIndex;
		/// <summary>
		/// Number of points from startIndex up to the smaller of the X axis maximum and the longest
		/// series.
		/// </summary>
		protected int pointCount;
		/// <summary>
		/// Number of series returned by GetFilteredSeriesColl during the latest Draw.
		/// </summary>
		protected int seriesCount;
		#endregion

		#region ctor
		protected ChartSeriesRenderer(SeriesView layer)
			: base(layer)
		{ }
		#endregion

		/// <summary>
		/// Called only after Draw has checked the window, so pointCount is positive here.
		/// </summary>
		protected abstract void DrawLayer( ProjectionRenderer device, ref RenderContext layerDrawContext );

		#region Overrides
		public override void Draw( ProjectionRenderer device, ref RenderContext layerDrawContext )
		{
            int maxCount = 0;
			var mySeriesViews = GetFilteredSeriesColl();

			// Recounted on every call; maxCount tracks the longest filtered series.
			seriesCount = 0;
			foreach ( ChartSeries2 mySeriesView in mySeriesViews )
			{
				seriesCount++;
				maxCount = Math.Max(maxCount, mySeriesView.Series.Count);
			}

            if (seriesCount == 0)
            {
                return;
            }

			ChartAxis axisX = Layer.AxisX;

			// Example: an axis from 2.7 to 10 with a longest series of 8 gives startIndex 2 and
			// pointCount min(10, 8) - 2 = 6.
			startIndex = ( int )axisX.Min;
			pointCount = Math.Min( ( int )axisX.Max, maxCount ) - startIndex;

			// An empty window or an axis whose maximum is not above its minimum draws nothing,
			// though the fields keep the values just computed.
			if ( pointCount <= 0 || axisX.Max <= axisX.Min )
			{
				return;
			}

			DrawLayer( device, ref layerDrawContext );
		}

		/// <summary>
		/// Value and YValue both map to slot 0 and Count reports one slot; any other query gives
		/// -1.
		/// </summary>
		public override int SeriesIndex( SeriesIndexes idx )
		{
			int res = -1;

			switch ( idx )
			{
				case SeriesIndexes.Value:
				case SeriesIndexes.YValue:
					res = 0;
					break;
				case SeriesIndexes.Count:
					res = 1;
					break;
				default:
					break;
			}

			return res;
		}
		#endregion
	}
	#endregion


	#region Pie
	/// <summary>
	/// Draws a flat pie from the first visible series, sizing the radius so exploded wedges and
	/// outside labels fit.
	/// </summary>
	internal class FillRenderer : SeriesRenderer
	{
		#region Public
		#region ctor
		/// <summary>
		/// Initializes a new instance of the <see cref="FillRenderer"/> class.
		/// </summary>
		/// <param name="layer">Layer</param>
		public FillRenderer( SeriesView layer )
			: base( layer )
		{ }
		#endregion


		#region Implemented Overridable Instance Methods
		/// <summary>
		/// Returns the first visible series view.
		/// </summary>
		/// <returns>A collection holding the first visible series view, if any.</returns>
		public override IEnumerable GetFilteredSeriesColl()
		{
			// The loop breaks at the first visible view, so the collection holds at most one
			// entry.
			var filteredColl = new ArrayList();
			foreach ( ChartSeries2 mySeriesView in Layer.SeriesViews )
			{
				if ( mySeriesView.Visible )
				{
					filteredColl.Add( mySeriesView );
					break;
				}
			}
			return filteredColl;
		}

		#region Draw
		/// <summary>
		/// Draws the chart object.
		/// </summary>
		/// <param name="device">GraphDevice object</param>
		/// <param name="layerDrawContext">LayerDrawContext structure</param>
		public override void Draw( ProjectionRenderer device, ref RenderContext layerDrawContext )
		{
			// The axes' world widths define the area the pie must fit in.
			float width = ( float )Layer.AxisX.WorldWidth;
			float height = ( float )Layer.AxisY.WorldWidth;

			ChartSeries2 mySeriesView = null;
			foreach ( ChartSeries2 mySeriesView2 in GetFilteredSeriesColl() )
			{
				mySeriesView = mySeriesView2;
				break;
			}

			if ( mySeriesView == null )
			{
				return;
			}

			SizeF titles;
			SizeF explodePadding;
			// titles holds the space outside labels need; explodePadding holds the extra room for
			// exploded wedges, as fractions of the radius.
			MeasureLabelPadding( device, mySeriesView, out titles, out explodePadding );

			var markerLayer = new MarkerLayer( Layer, layerDrawContext.zPos, layerDrawContext.zScale, false );
			// Marker positions are sized for one series with one slot per point.
			markerLayer.InitMarkerPositions( 1, mySeriesView.Series.Count );
			PointF center = new PointF( width / 2, height / 2 );
			// Each half-extent loses the label space and is divided by 1 plus the padding.
			// Example: 400 by 300 with titles 50 by 10 and padding 0.38 by 0.23 gives
			// min(150/1.38, 140/1.23) ≈ 108.7.
			float radius = Math.Min( ( width / 2 - titles.Width ) / ( 1f + explodePadding.Width ), ( height / 2 - titles.Height ) / ( 1f + explodePadding.Height ) );

			// A radius of 5 or less skips the wedges, but the marker layer is still registered
			// below.
			if ( radius > 5f )
			{
				DrawSeriesData( device, center, radius, mySeriesView, 0, ref markerLayer );
			}

			markerLayer.AddSeriesView( mySeriesView );
			layerDrawContext.MarkerLayers.Add( markerLayer );
		}
		#endregion

		/// <summary>
		/// Unlike the base mapping, only Value maps to slot 0, so YValue returns -1 here.
		/// </summary>
		public override int SeriesIndex( SeriesIndexes idx )
		{
			int res = -1;

			switch ( idx )
			{
				case SeriesIndexes.Value:
					res = 0;
					break;
				case SeriesIndexes.Count:
					res = 1;
					break;
				default:
					break;
			}
			return res;
		}

		public override LegendItemBase[] CreateLegendItems( ChartSeries2 seriesView )
		{
			// Legend items are built with the bar marker shape.
			return BuildLegendItems( seriesView, StdLegendMarkers.Bar );
		}
		#endregion
		#endregion

		#region Non-public methods
		private void MeasureLabelPadding( ProjectionRenderer device, ChartSeries2 seriesView, out SizeF titles, out SizeF explodePadding )
		{
			// Padding starts at zero, so a style other than PieStyle leaves only the fixed 0.03
			// margin.
			float titleWidth = 0f;
			float titleHeight = 0f;
			float explodePaddingWidth = 0f;
			float explodePaddingHeight = 0f;
			var hSeriesStyle = seriesView.Style as PieStyle;
			if ( hSeriesStyle != null )
			{
				float maxExplodeFactor = hSeriesStyle.ExplodeFactor;
				int seriesPointCount = seriesView.Series.Count;
				for ( int i = 0; i < seriesPointCount; i++ )
				{
					SeriesMarker pointMarker = seriesView.Point[ i ].Marker;
					// A label takes space only when outside labels are on and the point has a
					// marker with a label.
					if ( hSeriesStyle.OutsideLabels && pointMarker != null && pointMarker.Label != null )
					{
						DataLabel2 label = pointMarker.Label;
						int labelLineWidth = 0;
						// A visible border widens the label by its weight on each side and adds
						// one weight to its half height.
						if ( label.BorderLine != null && label.BorderLine.Style != LineStyle.None )
						{
							labelLineWidth = label.BorderLine.Weight;
						}
						var textStyle = new TextStyle() { Font = label.Font.SysFont };
						var labelText = new TextLabel( textStyle, PointF.Empty, Layer.GetLabelText( seriesView, i, label.Format ) );
						RectangleF labelBounds = GeometryHelper.GetBoundingRectangle( device.TransformLabel( labelText, false ) );
						titleWidth = Math.Max( titleWidth, labelBounds.Width + labelLineWidth * 2 );
						// Only half of the label height is kept, while the full width plus borders
						// is kept.
						titleHeight = Math.Max( titleHeight, labelBounds.Height / 2f + labelLineWidth );
					}

					// A point style can explode a wedge further than the series style, so the
					// largest factor wins.
					if ( seriesView.Point.IsStyleSpecified( i ) )
					{
						var hPointStyle = seriesView.Point[ i ].SeriesStyle as PieStyle;
						if ( hPointStyle != null )
						{
							maxExplodeFactor = Math.Max( maxExplodeFactor, hPointStyle.ExplodeFactor );
						}
					}
				}

				// The width gets 0.15 more than the height on top of the largest explode factor
				// plus 0.2. Example: factor 0.1 ends at 0.48 wide and 0.33 high once the 0.03
				// below is added.
				explodePaddingWidth += ( maxExplodeFactor + 0.2f ) + 0.15f;
				explodePaddingHeight += ( maxExplodeFactor + 0.2f );
			}

			explodePaddingWidth += 0.03f;
			explodePaddingHeight += 0.03f;
			explodePadding = new SizeF( explodePaddingWidth, explodePaddingHeight );
			titles = new SizeF( titleWidth, titleHeight );
		}

		/// <summary>
		/// The method to draw single series of wedges.
		/// </summary>
		protected virtual void DrawSeriesData( ProjectionRenderer device, PointF center, float radius, ChartSeries2 data, int layer, ref MarkerLayer markerLayerContext )
		{
			// Sectors are gathered and sent to the device in one call after the loop, and outside
			// labels are drawn after them.
			int count = data.Series.Count;

			// Return if no data is present
			double sum = data.Series.CalcAggValue( AggregateFunc.PosSum );
			if ( count <= 0 || sum <= 0 )
			{
				return;
			}

			// Return if neither we have a style or any special point style
			if ( data.Style == null && !data.Point.HasPerPointStyles )
			{
				return;
			}

			const double maxAngle = 2 * Math.PI;
			// The angle per unit is 2π over the sum of positive values, so skipped points leave no
			// gap. Example: values 1, 3 and -2 give sum 4 and sweeps of π/2 and 3π/2.
			float unitAngle = ( float )( maxAngle / sum );
			float startAngle = 0;
			var hSeriesStyle = data.Style as PieStyle;
			if ( hSeriesStyle != null )
			{
				startAngle = hSeriesStyle.StartAngle;
			}

			// Build Pie
			var styles = new List<SceneItem>( count );
			var layoutManager = PieLabelArranger.Create( device, markerLayerContext, data, layer, new RectangleF( 0, 0, Layer.AxisX.WorldWidth, Layer.AxisY.WorldWidth ) );
			for ( int i = 0; i < count; i++ )
			{
				// Despite its name, this is the point's radius in world units: the base radius
				// times the style's Radius factor, or 1 without a PieStyle.
				float explodeFactor = radius * GetRadius( data, i );
				// Compute the segment for the item
				double value = data.Series[ i ];

				// if negative or empty value, just move to the next point
				if ( data.Series.IsEmpty( i ) || value <= 0 )
					continue;

				float angle = ( float )( value * unitAngle );

				// The fill is sized to a square with the point radius as its side.
				var fillBegin = data.GetPointFillStyle( i, new RectangleF( 0, 0, explodeFactor, explodeFactor ), false );

				var pStyle = new RingSector3D( fillBegin, data.GetPointBorderStyle( i ), i, data.ControlMouseHandler );
				bool clockwise = IsClockwise( data, i );
				float holeSize = GetHoleSize( data, i );
				float explodeAmt = GetExplodeAmount( data, i );
				// The hole size is a fraction of the point radius; 0 gives a solid wedge.
				pStyle.InnerRY = pStyle.InnerRX = explodeFactor * holeSize;
				pStyle.OuterRY = pStyle.OuterRX = explodeFactor;
				// midAngle is the sector's bisector, which sets both the explode direction and the
				// label position.
				float midAngle = startAngle + angle / 2f;
				if ( clockwise )
				{
					// A clockwise point mirrors its sector: with start 0 and angle π/2 it begins
					// at 3π/2 and its middle is at 7π/4.
					midAngle = ( float )( maxAngle - ( startAngle + angle ) ) + angle / 2f;
				}

				pStyle.StartAngle = startAngle;
				if ( clockwise )
				{
					pStyle.StartAngle = ( float )( maxAngle - ( startAngle + angle ) );
				}

				pStyle.SweepAngle = angle;
				// Exploded sectors move outward along the bisector by the explode fraction times
				// the point radius.
				var explode = explodeAmt <= 0 ? SizeF.Empty : PolarOffset( explodeFactor * explodeAmt, midAngle );
				pStyle.Center = center + explode;
				styles.Add( pStyle );

				// Only drawn sectors get a label position; skipped points get none.
				layoutManager.PutMarker( i, center, holeSize, explodeAmt, explodeFactor, midAngle );

				// The running angle advances in unmirrored terms even for clockwise points,
				// because their mirrored start is derived from it.
				startAngle += angle;
				// Once past 2π, the angle is wound back by a single full turn.
				if ( startAngle > maxAngle )
				{
					startAngle -= 2 * (float)Math.PI;
				}
			}

			device.AddItems( styles );

			layoutManager.DrawOutsideMarkers();
		}

		/// <summary>
		/// Gets point explode fraction factor.
		/// </summary>
		/// <param name="dataView">Data series view.</param>
		/// <param name="pos">Point position.</param>
		protected float GetExplodeAmount( ChartSeries2 dataView, int pos )
		{
			// Without a PieStyle the point is not exploded.
			var seriesStyle = dataView.Point[ pos ].SeriesStyle as PieStyle;
			if ( seriesStyle == null )
			{
				return 0;
			}
			return seriesStyle.ExplodeFactor;
		}
		/// <summary>
		/// Gets a value indicating wether pie is clockwise.
		/// </summary>
		/// <param name="dataView">Data series view.</param>
		/// <param name="pos">Point position.</param>
		protected bool IsClockwise( ChartSeries2 dataView, int pos )
		{
			// Without a PieStyle the point runs counterclockwise.
			var seriesStyle = dataView.Point[ pos ].SeriesStyle as PieStyle;
			return seriesStyle != null && seriesStyle.Clockwise;
		}
		/// <summary>
		/// Gets hole size fraction of ring type charts.
		/// </summary>
		/// <param name="dataView">Data series view.</param>
		/// <param name="pos">Point position.</param>
		protected float GetHoleSize( ChartSeries2 dataView, int pos )
		{
			// Without a PieStyle the point has no hole.
			var seriesStyle = dataView.Point[ pos ].SeriesStyle as PieStyle;
			if ( seriesStyle == null )
			{
				return 0;
			}
			return seriesStyle.HoleSize;
		}

		/// <summary>
		/// Gets pie radius factor.
		/// </summary>
		/// <param name="dataView">Data series view.</param>
		/// <param name="pos">Point position.</param>
		protected float GetRadius( ChartSeries2 dataView, int pos )
		{
			// Without a PieStyle the point keeps the full base radius.
			var seriesStyle = dataView.Point[ pos ].SeriesStyle as PieStyle;
			if ( seriesStyle == null )
			{
				return 1;
			}
			return seriesStyle.Radius;
		}

		/// <summary>
		/// Converts a distance and an angle in radians to an X/Y offset, where angle 0 points along
		/// +X.
		/// </summary>
		private static SizeF PolarOffset( double distance, double angle )
		{
			var X = ( float )( Math.Cos( angle ) * distance );
			var Y = ( float )( Math.Sin( angle ) * distance );
			return new SizeF( X, Y );
		}
		#endregion
	}
	#endregion //Pie

	#region Donut
	/// <summary>
	/// Draws the pie as 3D cylinder segments whose thickness comes from Depth, reusing the base
	/// sizing and label placement.
	/// </summary>
	internal class DonutRenderer : FillRenderer
	{
		#region Fields
		/// <summary>
		/// Segment thickness as a fraction of each segment's diameter.
		/// </summary>
		private float depth = 0.2f;
		#endregion

		#region Public
		#region ctor
		/// <summary>
		/// Initializes a new instance of the <see cref="DonutRenderer"/> class.
		/// </summary>
		/// <param name="layer">Layer</param>
		public DonutRenderer( SeriesView layer )
			: base( layer )
		{ }
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the Depth fraction (0-1.0f).
		/// </summary>
		public float Depth
		{
			get
			{
				return depth;
			}
			set
			{
				// Clamps the value to 0 to 1; for example, 1.5 becomes 1 and -0.3 becomes 0.
				depth = Math.Max( 0, Math.Min( 1, value ) );
			}
		}
		#endregion
		#endregion

		#region Non-Public

		/// <summary>
		/// The method to draw single series of wedges.
		/// </summary>
		protected override void DrawSeriesData( ProjectionRenderer device, PointF center, float radius, ChartSeries2 data, int layer, ref MarkerLayer markerLayerContext )
		{
			// Uses the same angle and clockwise rules as FillRenderer, but the segments are placed
			// relative to a plane moved to the pie center.
			int count = data.Series.Count;

			// Return if no data is present
			double sum = data.Series.CalcAggValue( AggregateFunc.PosSum );
			if ( count <= 0 || sum <= 0 )
			{
				return;
			}

			// Return if neither we have a style or any special point style
			if ( data.Style == null && !data.Point.HasPerPointStyles )
			{
				return;
			}

			const double maxAngle = 2 * Math.PI;
			float unitAngle = ( float )( maxAngle / sum );
			float startAngle = 0;
			var hSeriesStyle = data.Style as PieStyle;
			if ( hSeriesStyle != null )
			{
				startAngle = hSeriesStyle.StartAngle;
			}

			// Build Pie
			var explodeVectors = new Hashtable( count );
			float depthThickness = 0f;
			var layoutManager = PieLabelArranger.Create( device, markerLayerContext, data, layer, new RectangleF( 0, 0, Layer.AxisX.WorldWidth, Layer.AxisY.WorldWidth ) );
			for ( int i = 0; i < count; i++ )
			{
				float r = radius * GetRadius( data, i );
				// Thickness is the diameter times depth. The largest one, counted before empty
				// points are skipped, sets how far the plane moves back. Example: radius 100 with
				// depth 0.2 gives 40.
				float rz = r * 2 * depth;
				if ( depthThickness < rz )
				{
					depthThickness = rz;
				}

				// Compute the segment for the item
				double value = data.Series[ i ];

				// if negative or empty value, just move to the next point
				if ( data.Series.IsEmpty( i ) || value <= 0 )
					continue;

				var holeSize = GetHoleSize( data, i );
				var explodeFactor = GetExplodeAmount( data, i );
				var clockwise = IsClockwise( data, i );

				float angle = ( float )( value * unitAngle );

				float midAngle = startAngle + angle / 2f;
				if ( clockwise )
				{
					midAngle = ( float )( maxAngle - ( startAngle + angle ) ) + angle / 2f;
				}

				// Holds only the explode offset, the explode fraction times the radius along the
				// bisector; the pie center comes from the shifted plane below.
				var position = new PointF( ( float )Math.Cos( midAngle ) * r * explodeFactor, ( float )Math.Sin( midAngle ) * r * explodeFactor );
				float innerStart = startAngle;
				if ( clockwise )
				{
					innerStart = ( float )( maxAngle - ( startAngle + angle ) );
				}

				Cylinder3D pointStyle = new Cylinder3D( data.GetPointBorderStyle( i ), data.GetPointFillStyle( i, new RectangleF( 0, 0, r, r ), false ),
					position, r, r, rz, innerStart, angle );
				// Hole size is passed as a fraction of the radius.
				pointStyle.InnerFactor = holeSize;
				// Mouse handling and z order are set only when a handler exists.
				if ( data.ControlMouseHandler != null )
				{
					pointStyle.MouseHandler = data.ControlMouseHandler;
					pointStyle.ZOrder = i;
				}

				// Segments are stored by point index; skipped points have no entry.
				explodeVectors[ i ] = pointStyle;

				layoutManager.PutMarker( i, center, holeSize, explodeFactor, r, midAngle );

				startAngle += angle;
				if ( startAngle > maxAngle )
				{
					startAngle -= 2 * (float)Math.PI;
				}
			}

			// The scope restores the device plane after the segments are added.
			using ( new ProjectionRenderer.StateScope( device ) )
			{
				var influenceXByLocation = device.PlaneOrigin;
				var influenceXByX = device.PlaneAxisX;
				var influenceXByY = device.PlaneAxisY;
				var influenceXByZ = device.PlaneNormal;
				// The origin moves to the pie center within the current plane and back along the
				// normal by the largest thickness, and the axes then become unit X and Y.
				influenceXByLocation = influenceXByLocation + (influenceXByX * center.X) + (influenceXByY * center.Y) - (influenceXByZ * depthThickness);
				device.SetPlane( influenceXByLocation, Vector3d.UnitX, Vector3d.UnitY );

				device.AddItems( explodeVectors.Values );
			}

			// Labels are drawn after the scope ends, so they use the restored plane.
			layoutManager.DrawOutsideMarkers();
		}
		#endregion
	}
	#endregion

	#region LabelManager

    /// <summary>
    /// Collects pie callout labels for one device, builds their text and lines, and draws those a
    /// PieLabelArranger places.
    /// </summary>
    internal sealed class LabelManager
    {
        private readonly IList<PieLabel> labels;
        /// <summary>
        /// Tolerance used to treat LabelDistanceFactor as exactly 1.
        /// </summary>
        private const float epsilon = 0.00001f;
        private readonly ProjectionRenderer device;
        /// <summary>
        /// Upper right and bottom bound for clamping labels; it must be set through LayerSize
        /// before Draw.
        /// </summary>
        private SizeF layerSize;

        public LabelManager( ProjectionRenderer device )
        {
            labels = new List<PieLabel>();
            this.device = device;
        }

        /// <summary>
        /// Takes two points on the bisector, at radius times explodeFactor and radius times (1 +
        /// explodeFactor) from the center, and converts them to device space. Example: radius 100,
        /// factor 0.1 and angle 0 give 10 and 110 along +X.
        /// </summary>
        public PieLabel CreateMarkerData( PointF center, float explodeFactor, float radius, float midAngle, int pointIndex )
        {
            PointF pieMarkerPosition = center + ChartUtilities.PolarToDec( radius * explodeFactor, midAngle );
            PointF juncPtMarkerPosition = center + ChartUtilities.PolarToDec( radius * ( 1 + explodeFactor ), midAngle );
            PointF[] points = { pieMarkerPosition, juncPtMarkerPosition };
            PointF[] converted = device.TransformPoints( points );
            var markerData = new PieLabel( converted[ 0 ], converted[ 1 ], pointIndex );
            labels.Add( markerData );
            return markerData;
        }

        public SizeF LayerSize
        {
            set
            {
                layerSize = value;
            }
        }

        public void Draw( ChartSeries2 sv, PieLabelArranger layoutManager )
        {
	        if (labels.Count == 0)
	        {
		        return;
	        }

            // The output region's top-left corner is the lower bound for clamping.
            var offset = new PointF(device.OutputRegion.Left, device.OutputRegion.Top);
            var realSize = new SizeF(layerSize.Width,layerSize.Height);
            // Shapes are built for every label first; only labels returned by Layout are drawn,
            // and each draws only if it is marked placed.
            ChartUtilities.ForEach<PieLabel>( labels, label => label.CreateShapes( sv, device, offset, realSize ) );
            ChartUtilities.ForEach<PieLabel>( layoutManager.Layout( device.OutputRegion ), label => label.Draw( device ) );
        }

        /// <summary>
        /// Adds a label with fixed bounds whose text is the point index; because its text already
        /// exists, CreateShapes leaves it unchanged.
        /// </summary>
        internal void AddLabel( RectangleF bounds, int pointIndex )
        {
            labels.Add( new PieLabel( bounds, pointIndex ) );
        }

        internal IList<PieLabel> Labels
        {
            get
            {
                return labels;
            }
        }

        /// <summary>
        /// One callout made of a text label and a three-point line that starts at the junction
        /// point.
        /// </summary>
        internal sealed class PieLabel
        {
	        public readonly PointF PieCenter;
	        public readonly PointF JuncPoint;
	        public readonly int PointIndex;
	        /// <summary>
	        /// Chooses the text anchor and the direction of the line's horizontal leg.
	        /// </summary>
	        public readonly bool IsLeftSide;

	        /// <summary>
	        /// Set during layout; Draw does nothing while it is false.
	        /// </summary>
	        private bool isPlaced;

	        private TextLabel label;
	        private Polyline line;
			private RectangleF labelBounds;

	        public PieLabel( PointF center, PointF juncPt, int pointIndex )
	        {
		        // Example: a junction at X 40 with the center at X 100 is on the left side.
		        IsLeftSide = juncPt.X < center.X;
		        PieCenter = center;
		        JuncPoint = juncPt;
		        PointIndex = pointIndex;
	        }

	        /// <summary>
	        /// For this constructor PieCenter and JuncPoint stay at their defaults and IsLeftSide
	        /// is false.
	        /// </summary>
	        internal PieLabel( RectangleF bounds, int pointIndex )
	        {
		        PointIndex = pointIndex;
		        label = new TextLabel(new TextStyle(), PointF.Empty, pointIndex.ToString());
		        line = new Polyline( new Line(), new PointF[3] );
		        labelBounds = bounds;
	        }

	        public void CreateShapes( ChartSeries2 sv, ProjectionRenderer device, PointF offset, SizeF layerSize )
	        {
		        // Shapes are built only once; a label that already exists, including any made with
		        // the bounds constructor, is left unchanged.
		        if ( label != null )
		        {
			        return;
		        }

		        // Falls back to the series marker, whose Label must be present here.
		        var pmarker = sv.Point[ PointIndex ].Marker ?? sv.Marker;
		        string str = sv.Layer.GetLabelText( sv, PointIndex, pmarker.Label.Format );

		        var pss = sv.Point[ PointIndex ].SeriesStyle as PieStyle;
		        // Only points without a PieStyle, or with a Radius of 1 or less, are clamped to
		        // the layer.
		        bool restrictPosition = pss == null || pss.Radius <= 1;

		        var juncPoints = new PointF[ 3 ];
		        // The line extends the center-to-junction vector by another 20%, with Y scaled by
		        // LabelDistanceFactor, then runs outward by 15% of its length. Example: a junction
		        // 100 to the right with factor 1 gives steps of 20 and 15.
		        var Diff = new SizeF( JuncPoint - new SizeF( PieCenter ) );
		        float distance = ( float )Math.Sqrt( Diff.Width*Diff.Width + Diff.Height*Diff.Height );
		        float distFactorY = pmarker.LabelDistanceFactor;
		        // A factor of exactly 1 keeps the full horizontal leg; any other factor is halved
		        // for X.
		        float distFactorX = Math.Abs(pmarker.LabelDistanceFactor - 1) < epsilon ? 1 : pmarker.LabelDistanceFactor*0.5f;
		        juncPoints[ 0 ] = JuncPoint;
		        juncPoints[ 1 ] = JuncPoint + new SizeF( Diff.Width*0.2f, distFactorY*Diff.Height*0.2f );
		        juncPoints[ 2 ] = juncPoints[ 1 ] + new SizeF( distFactorX * 0.15f * distance * ( IsLeftSide ? -1 : 1 ), 0 );

		        var textStyle = new TextStyle()
		        {
			        Anchor = IsLeftSide ? TextAnchor.MiddleRight : TextAnchor.MiddleLeft,
			        Color = pmarker.Label.Font.Color,
			        Font = pmarker.Label.Font.SysFont,
			        Angle = pmarker.Label.Font.Angle
		        };
		        var gs = new TextLabel(textStyle, juncPoints[ 2 ], str)
		        {
			        BoundFillStyle = pmarker.Label.Backdrop.GraphicsBackdrop,
			        BoundLineStyle = pmarker.Label.BorderLine
		        };
		        label = gs;
		        line = new Polyline( new Line( pmarker.Label.Font.Color ), juncPoints );
		        // Bounds come from the transformed text, grown by 1 on every side.
		        labelBounds = RectangleF.Inflate( GeometryHelper.GetBoundingRectangle( device.TransformLabel( gs, false ) ), 1, 1 );

                if ( restrictPosition )
		        {
		            PointF shift = new PointF(0, 0);

                    // The left and top overflows are tested first, so a label too large for the
                    // layer is aligned to those edges. Example: bounds X of -5 with offset X 0
                    // give a shift of +5.
                    if (labelBounds.X < offset.X)
                    {
                        shift.X = offset.X - labelBounds.X;
                    }
                    else if (labelBounds.Right > layerSize.Width)
                    {
                        shift.X = layerSize.Width - labelBounds.Right;
                    }

                    if (labelBounds.Y < offset.Y)
                    {
                        shift.Y = offset.Y - labelBounds.Y;
                    }
                    else if (labelBounds.Bottom > layerSize.Height)
                    {
                        shift.Y = layerSize.Height - labelBounds.Bottom;
                    }

                    MoveLabel( new SizeF(shift) );
		        }
	        }

	        public bool IsPlaced
	        {
		        get
		        {
			        return isPlaced;
		        }
		        set
		        {
			        isPlaced = value;
		        }
	        }

			public void MoveLabel( SizeF shift )
			{
				MoveLabel( shift, MoveOption.None );
			}

	        /// <summary>
	        /// Moves the text, its bounds and the line's end by shift; the middle point also moves
	        /// unless KeepCalloutMidPointX holds its X still.
	        /// </summary>
	        public void MoveLabel( SizeF shift, MoveOption option )
	        {
		        SizeF labelPointDist = shift;
		        if ( ( option & MoveOption.KeepCalloutMidPointX ) != 0 )
		        {
			        labelPointDist.Width = 0;
		        }
		        label.AnchorPoint += shift;
		        line.Points[ 1 ] += labelPointDist;
		        line.Points[ 2 ] += shift;
		        // If the middle point leaves the box spanned by both ends, it collapses onto the
		        // first point, leaving a straight line.
		        if ( line.Points[ 1 ].X > Math.Max( line.Points[ 0 ].X, line.Points[ 2 ].X ) ||
		             line.Points[ 1 ].X < Math.Min( line.Points[ 0 ].X, line.Points[ 2 ].X )  ||
		             line.Points[ 1 ].Y > Math.Max( line.Points[ 0 ].Y, line.Points[ 2 ].Y )  ||
		             line.Points[ 1 ].Y < Math.Min( line.Points[ 0 ].Y, line.Points[ 2 ].Y ) )
		        {
			        line.Points[ 1 ] = line.Points[ 0 ];
		        }
		        labelBounds.Offset( shift.ToPointF() );
	        }

	        public RectangleF LabelBounds
	        {
		        get
		        {
			        return labelBounds;
		        }
	        }

	        public void Draw( ProjectionRenderer device )
	        {
		        if ( !IsPlaced )
		        {
			        return;
		        }
		        // The callout line is drawn before the text, so the text sits on top.
		        device.DrawPolylineWithJoin( line.LineStyle, line.Points, line.IsClosed, true, line.LineJoin, false );
		        device.DrawText( label.Style, label.AnchorPoint, label.TextValue, label.BoundLineStyle, label.BoundFillStyle, false );
	        }

			/// <summary>
			/// Flags, so options can be combined; None is zero and sets no option.
			/// </summary>
			[Flags]
	        public enum MoveOption
	        {
		        None,
				KeepCalloutMidPointX
	        }
        }
    }


	#endregion

}
