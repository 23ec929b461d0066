/*
 * Turns each upswing or downswing piece from UpDownLayer into a filled box shape, whose depth is
 * the style width capped at the layer depth.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	#region UpDownBoxLayer

	/// <summary>
	/// Upswing and downswing layer drawn as filled boxes
	/// </summary>
	internal sealed class UpDownBoxLayer : UpDownLayer
	{
		/// <summary>
		/// Standard constructor
		/// </summary>
		public UpDownBoxLayer( SeriesView layer ) : base( layer, true )
		{
		}

		/// <summary>
		/// A missing line or fill falls back to blue for a downswing and coral for an upswing.
		/// </summary>
		protected override SceneItem CreateSwingShape( PointF[] curveData, Direction directionSign, ChartSeries2 seriesView )
		{
			StockBoxStyle style = seriesView.Style as StockBoxStyle;
			Line boundLine = directionSign == Direction.Downswing
				? style.DownswingLine
				: style.UpswingLine;
			Backdrop fillStyle = directionSign == Direction.Downswing
				? style.BoxDownswingBackdrop
				: style.BoxUpswingBackdrop;
			if( boundLine == null )
				boundLine = directionSign == Direction.Downswing
					? new Line( Color.Blue )
					: new Line( Color.Coral );
			if( fillStyle == null )
				fillStyle = directionSign == Direction.Downswing
					? new Backdrop( Color.Blue )
					: new Backdrop( Color.Coral );
			// With layer depth 8 and style width 12, the box is 8 deep.
			return new BoxPolygon( boundLine, fillStyle,
				Math.Min( this.Layer.layerZPos * this.Layer.layerZScale, style.Width ), curveData );
		}

		/// <summary>
		/// Wraps a ThickLine3D of zero thickness and reports the centre of the polygon's bounding
		/// box through ICenterPoint. For points spanning X 0 to 4 and Y 2 to 6, the centre is (2,
		/// 4).
		/// </summary>
		private class BoxPolygon : SceneItem, UpDownRendererBase.ICenterPoint
		{
			private SceneItem item;
			private PointF center;

			public PointF Center
			{
				get { return center; }
			}

			public BoxPolygon( Line lineStyle, Backdrop fillStyle, float width, PointF[] points )
			{
				RectangleF bounds = GeometryHelper.GetPolygonBounds( points );
				item = new ThickLine3D( lineStyle, fillStyle, width, 0f, points );
				center = new PointF( bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2 );
			}

			protected override void DrawContent( ProjectionRenderer device )
			{
				device.AddItem( item );
			}
		}
	}

	#endregion //UpDownBoxLayer
}
