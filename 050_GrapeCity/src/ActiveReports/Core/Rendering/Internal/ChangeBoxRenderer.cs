/*
 * Draws reversal boxes: TrendRenderer splits a series into up and down segments and calls
 * CreateTrendShape for each, and this override wraps each segment's points in a flat ThickLine3D.
 * That shape is filled with the backdrop for the segment's direction. The constructor passes true
 * as the base class's drawBackToFront flag.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class ChangeBoxRenderer : TrendRenderer
	{
		public ChangeBoxRenderer() : base(true) { }

		protected override ChartDrawable CreateTrendShape(PointF[] points, Direction direction, ChartSeries2 style)
        {
			ReversalBoxStyle priceDirectionSeriesStyle = style.Style as ReversalBoxStyle;
			// The pen and backdrop are picked by direction; when the style leaves either null,
			// downswings fall back to blue and upswings to coral.
			Pen2 lineStyle = (direction == Direction.Downtrend) ? priceDirectionSeriesStyle.DownswingLine : priceDirectionSeriesStyle.UpswingLine;
			ChartBackdrop fillStyle = (direction == Direction.Downtrend) ? priceDirectionSeriesStyle.BoxDownswingBackdrop : priceDirectionSeriesStyle.BoxUpswingBackdrop;
			if (lineStyle == null)
			{
				lineStyle = ((direction == Direction.Downtrend) ? new Pen2(Color.Blue) : new Pen2(Color.Coral));
			}
			if (fillStyle == null)
			{
				fillStyle = ((direction == Direction.Downtrend) ? new ChartBackdrop(Color.Blue) : new ChartBackdrop(Color.Coral));
			}

			// The box width is the style's Width capped at the product of Layer.pxj and Layer.pxk.
			return new BoxShape(lineStyle, fillStyle, Math.Min(base.Layer.pxj * base.Layer.pxk, priceDirectionSeriesStyle.Width), points);
		}

		/// <summary>
		/// Wraps the thick line and reports the centre of the polygon's bounding box through
		/// ICenteredItem.
		/// </summary>
		private class BoxShape : ChartDrawable, ICenteredItem
		{
			private ChartDrawable shape;

			private PointF center;

			public PointF Center
			{
				get
				{
					return this.center;
				}
			}

            public BoxShape(Pen2 lineStyle, ChartBackdrop fillStyle, float width, PointF[] points)
            {
                RectangleF polygonBounds = GraphicsHelper.GetPolygonBounds(points);
                this.shape = new ThickLine3D(lineStyle, fillStyle, width, 0f, points);
                // The centre is the middle of the bounds; X 10 with width 20 gives a centre X of
                // 20.
                this.center = new PointF(polygonBounds.X + polygonBounds.Width / 2f, polygonBounds.Y + polygonBounds.Height / 2f);
            }

            protected override void Paint(Graphics3DBase device)
            {
                device.Draw(this.shape);
            }
        }
	}
}
