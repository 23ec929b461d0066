/*
 * Draws up-down bars: for each pair of consecutive values in a series' visible range, a bar spans
 * a tracked low to a tracked high and is coloured by whether the value rose or fell.
 * CreateBarShape, which subclasses override, builds each bar. The bars are sorted and then drawn
 * together inside the series' mouse handler scope, and each bar's centre is stored in the layout.
 */
using System;
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal class UpDownBarRenderer2 : UpDownRendererBase
	{
		public UpDownBarRenderer2(LabelLayer model) : this(model, false)
		{
		}

		protected UpDownBarRenderer2(LabelLayer model, bool variant) : base(model, variant)
		{
		}

		protected override void DrawSeries(GraphicsStateBase graphics, SeriesDescriptor series, int seriesIndex, ref PointLayout layout)
		{
			IGridSource source = series.boro;
			Axis2 axis = this.Model.HorizontalAxis;
			int start;
			int count;
			axis.GetPadding(out start, out count);
			// A negative padding start is clipped and count shrinks with it, so start -2 with
			// count 10 becomes start 0 with count 8.
			if (start < 0)
			{
				count += start;
				start = 0;
			}
			// Keeps start + count within the source so indexing never runs past the last value.
			count = Math.Min(count, source.Count - start);
			// Each bar needs two values, so fewer than two draws nothing and records no layout
			// points.
			if (count < 2)
			{
				return;
			}
			ArrayList shapes = new ArrayList();
			float low;
			// The first value is read at start, the first visible column, so the first step
			// compares against it.
			float high = low = (float)source[start];
			for (int i = 1; i < count; i++)
			{
				float value = (float)source[start + i];
				UpDownRendererBase.Direction direction;
				// An upswing bar runs from the previous high to the new value; otherwise the bar
				// runs from the previous low to the new value. For example, 5 then 8 gives an
				// upswing bar from 5 to 8.
				if (value > high)
				{
					direction = UpDownRendererBase.Direction.Upswing;
					low = high;
					high = value;
				}
				else
				{
					direction = UpDownRendererBase.Direction.Downswing;
					high = low;
					low = value;
				}
				// The bar sits in the slot of the earlier value of the pair: with a slot from 100
				// to 150, left is 105 and width is 40, leaving 10% on each side.
				this.Model.HorizontalAxis.GetOffsets(start + i - 1, out float x1, out float x2);
				float left = x1 + (x2 - x1) * GAP;
				float y = this.Model.VerticalAxis.ValueToPosition((double)low);
				float width = (x2 - x1) * 0.8f;
				float height = this.Model.VerticalAxis.ValueToPosition((double)high) - y;
				RectangleF rect = new RectangleF(left, y, width, height);
				// Bars one pixel wide or narrower are not drawn, but their centre is still
				// recorded below.
				if (width > 1f)
				{
					ShapeBase2 shape = this.CreateBarShape(rect, direction, series.Style);
					if (shape != null)
					{
						shapes.Add(shape);
					}
				}
				PointF center = new PointF(left + width / 2f, y + height / 2f);
				// The centre is stored under index i, the later value of the pair, so index 0 gets
				// no point here.
				layout.SetPoint(seriesIndex, i, center);
			}
			this.SortItems(shapes, graphics);
			using (new ChartHelpers.MouseHandlerScope(series.MouseHandler, graphics, new DrawParams(-1, this.Model.HorizontalAxis)))
			{
				graphics.DrawCollection(shapes);
			}
		}

		protected virtual ShapeBase2 CreateBarShape(RectangleF rect, UpDownRendererBase.Direction direction, ElementStyle style)
		{
			PlotAreaStyle plotStyle = style as PlotAreaStyle;
			Backdrop backdrop;
			// Falling bars use Foreground and rising bars use Background, with blue or coral
			// defaults when these are unset.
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
				backdrop = UpDownBarRenderer2.GetBackdrop(direction);
			}
			else if (rect.Height > 0f)
			{
				// The backdrop is cloned so that fitting it to this bar leaves the style's own
				// backdrop unchanged; fitting is skipped for bars of zero or negative height.
				backdrop = (backdrop.Clone() as Backdrop);
				backdrop.InvertedY = true;
				backdrop.FitToRectangle(rect);
			}
			return new RectanglePath(plotStyle.Baseline, backdrop, rect);
		}

		protected static Backdrop GetBackdrop(UpDownRendererBase.Direction direction)
		{
			if (direction != UpDownRendererBase.Direction.Downswing)
			{
				return new Backdrop(Color.Blue);
			}
			return new Backdrop(Color.Coral);
		}

		public override LegendMarker[] GetLegendItems(SeriesDescriptor series)
		{
			PlotAreaStyle plotStyle = series.Style as PlotAreaStyle;
			// Two bar entries, rising then falling, use the same colour fallbacks as the bars and
			// are listed under the series name.
			return base.CreateLegendEntries(StdLegendMarkers.Bar, plotStyle.Baseline, new BackdropElement(plotStyle.Background ?? UpDownBarRenderer2.GetBackdrop(UpDownRendererBase.Direction.Upswing)), StdLegendMarkers.Bar, plotStyle.Baseline, new BackdropElement(plotStyle.Foreground ?? UpDownBarRenderer2.GetBackdrop(UpDownRendererBase.Direction.Downswing)), SeriesRenderer.GetSeriesName(series));
		}

		/// <summary>
		/// Fraction of the slot width left before each bar.
		/// </summary>
		private const float GAP = 0.1f;
	}
}
