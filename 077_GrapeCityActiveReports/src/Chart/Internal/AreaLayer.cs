/*
 * Draws an area series as one thick 3D line per run of points, and builds its legend entries with
 * an area marker. AreaLayerBase's stacking loop calls DrawArea with the data points of one
 * segment. The line width is multiplied by ScaleFactor, and GetSeriesWidth reports the style's
 * width so the base class can space the series in depth.
 */
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	/// <summary>
	/// Area layer drawn as thick lines along the points
	/// </summary>
	internal sealed class AreaLayer : AreaLayerBase
	{
		public AreaLayer( SeriesView layer ) : base( layer )
		{
		}

		public override LegendItemBase[] CreateLegendItems( ChartSeries2 seriesView )
		{
			return CreateLegendItemsWithMarker( seriesView, StdLegendMarkers.Area );
		}

		/// <summary>
		/// An ExtendedLineStyle supplies the item's backdrop, border and line; any other style
		/// leaves only the marker style, text and marker set.
		/// </summary>
		public override LegendItemBase CreateLegendItem( StdLegendMarkers markerStyle, StyleBase seriesStyle, string text, SeriesMarker marker )
		{
			LegendItem2 item = new LegendItem2();
			item.Style = markerStyle;
			item.Text = text;
			item.Marker = marker;
			ExtendedLineStyle style = seriesStyle as ExtendedLineStyle;
			if( style != null )
			{
				item.Backdrop = style.LineBackdrop;
				item.Border = new LineElement( style.BorderLine, 0 );
				item.Line = style.Line;
			}
			return new LegendItem3( item );
		}

		protected override void DrawArea( ProjectionRenderer device, ArrayList points, ChartSeries2 seriesView )
		{
			ExtendedLineStyle style = seriesView.Style as ExtendedLineStyle;
			if( style == null )
				return;
			if( points.Count < 2 )
				return;

			// An end point is dropped when its X equals its neighbour's. For example, X values
			// 0,0,1,2,2 give count 3 and start 1, so points 1 to 3 with X 0,1,2 are copied.
			int count = points.Count;
			int start = 0;
			if( ( (PointF)points[ count - 1 ] ).X == ( (PointF)points[ count - 2 ] ).X )
				count--;
			if( ( (PointF)points[ 0 ] ).X == ( (PointF)points[ 1 ] ).X )
			{
				count--;
				start = 1;
			}
			if( count < 2 )
				return;

			PointF[] pointData = new PointF[ count ];
			for( int i = 0; i < count; i++ )
				pointData[ i ] = (PointF)points[ i + start ];

			// LineBackdrop is used as the fill when present, otherwise Backdrop.
			Backdrop fillStyle = null;
			if( style.LineBackdrop != null )
				fillStyle = style.LineBackdrop.GraphicsBackdrop;
			else if( style.Backdrop != null )
				fillStyle = style.Backdrop.GraphicsBackdrop;

			ThickLine3D line = new ThickLine3D( style.Line, fillStyle, ScaleFactor * style.Width, style.Thickness, pointData );
			// A zero-weight outline is removed, and the item is added only if an outline or a fill
			// is left.
			if( line.LineStyle != null && line.LineStyle.Weight == 0 )
				line.LineStyle = null;
			if( line.LineStyle != null || line.FillStyle != null )
				device.AddItem( line );
		}

		protected override float GetSeriesWidth( ChartSeries2 seriesView )
		{
			ExtendedLineStyle style = seriesView.Style as ExtendedLineStyle;
			if( style != null )
				return style.Width;
			return base.GetSeriesWidth( seriesView );
		}
	}
}
