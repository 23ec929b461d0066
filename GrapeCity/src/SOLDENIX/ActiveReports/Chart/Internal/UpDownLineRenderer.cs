/*
 * Variant of the up-down bar renderer that draws each rising or falling step as a wall marker
 * instead of a rectangle. It picks the backdrop the same way but neither clones nor fits it. The
 * backdrop is wrapped in a shaded wall sized to the bar rectangle.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class UpDownLineRenderer : UpDownBarRenderer2
	{
		public UpDownLineRenderer(LabelLayer model) : base(model, true)
		{
		}

		protected override ShapeBase2 CreateBarShape(RectangleF rect, UpDownRendererBase.Direction direction, ElementStyle style)
		{
			PlotAreaStyle plotStyle = style as PlotAreaStyle;
			Backdrop backdrop;
			if (direction == UpDownRendererBase.Direction.Downswing)
			{
				backdrop = plotStyle.Foreground;
			}
			else
			{
				backdrop = plotStyle.Background;
			}
			if (backdrop == null)
			{
				if (direction != UpDownRendererBase.Direction.Downswing)
				{
					backdrop = new Backdrop(Color.Blue);
				}
				else
				{
					backdrop = new Backdrop(Color.Coral);
				}
			}
			return new UpDownLineRenderer.UpDownMarker(plotStyle.Baseline, backdrop, rect);
		}

		private class UpDownMarker : ShapeBase2, UpDownRendererBase.IPointSource
		{
			public UpDownMarker(GrapeCity.ActiveReports.Chart.Graphics.Line line, Backdrop backdrop, RectangleF rect)
			{
				ShadedWallRenderer wall = new ShadedWallRenderer(line, backdrop, rect);
				wall.bnoa = rect.Width;
				wall.bnob = rect.Width / 2f;
				this.shape = wall;
				// The anchor is the rectangle's centre, and it is the point this marker exposes
				// through IPointSource.
				this.anchor = new PointF(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);
			}

			public PointF Anchor
			{
				get
				{
					return this.anchor;
				}
			}

			/// <summary>
			/// Rendering is passed entirely to the wrapped wall shape.
			/// </summary>
			protected override void ProcessRender(GraphicsStateBase graphics)
			{
				graphics.DrawObject(this.shape);
			}

			readonly ShapeBase2 shape;

			readonly PointF anchor;
		}
	}
}
