using System;
using System.Linq;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using static GrapeCity.ActiveReports.Core.Rendering.Internal.GeometryHelper;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Variant of the reversal chart whose segments are filled ribbons with a thickness, and whose
	/// base is built with fillInFirstCandlestick set.
	/// </summary>
	internal sealed class BoxCandlestickRenderer : CandlestickRenderer
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="BoxCandlestickRenderer"/> class.
		/// </summary>
		public BoxCandlestickRenderer() : base(true)
		{
		}

		/// <summary>
		/// Creates graphics for the box.
		/// </summary>
		/// <param name="points">Points that form the box.</param>
		/// <param name="direction">The direction of the box - up or down.</param>
		/// <param name="view">The view of the series that is drawn.</param>
		/// <returns>An object that actually draws the box.</returns>
		protected override Drawable CreateTrendShape(PointF[] points, Direction direction, SeriesView view)
		{
			RenkoStyle style = view.Style as RenkoStyle;
			Pen2 line = direction == Direction.Downtrend ? style.DownswingLine : style.UpswingLine;
			BackdropFill backdrop = direction == Direction.Downtrend ? style.BoxDownswingBackdrop : style.BoxUpswingBackdrop;

			if (line == null)
			{
				line = direction == Direction.Downtrend ?
					new Pen2(Color.Blue) :
					new Pen2(Color.Coral);
			}

			if (backdrop == null)
			{
				backdrop = direction == Direction.Downtrend ?
					new BackdropFill(Color.Blue) :
					new BackdropFill(Color.Coral);
			}

			// The thickness is capped at the layer depth; a Width of 50 in a depth of 30 gives 30.
			return new CandleBoxShape(line, backdrop, Math.Min(Layer.drawWidth * Layer.drawHeight, style.Width), points);
		}

		/// <summary>
		/// Reports its bounding-box center so trend segments can be ordered by position.
		/// </summary>
		private class CandleBoxShape : Drawable, TrendRendererBase.ICenteredItem
		{
			private Drawable innerShape;
			private PointF center;

			public PointF Center
			{
				get { return center; }
			}

			public CandleBoxShape(Pen2 line, BackdropFill backdrop, float thickness, PointF[] points)
			{
				RectangleF rect = GetPolygonBounds(points);
				innerShape = new Ribbon3D(line, backdrop, thickness, 0.0F, points);
				// The center of the points' bounding box; bounds at (10,20) of size 4 by 6 give
				// (12,23).
				center = new PointF(rect.X + rect.Width / 2.0F, rect.Y + rect.Height / 2.0F);
			}

			/// <inheritdoc/>
			protected override void RenderContent(Viewport3D graphics)
			{
				graphics.Draw(innerShape);
			}
		}
	}
}
