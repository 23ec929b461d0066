/*
 * Computes rectangles for bars that span between two data values per point, and builds a drawable
 * for each bar. ComputeBarBounds maps both values through the Y axis and places the bar within the
 * point's X slot by series index. GetBarShape uses that rectangle and its visibility flag to
 * choose the border and fill.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class BarRendererBase : BarSeriesRendererBase
	{
		// Constructors
		public BarRendererBase() : this(100f)
		{
		}

		public BarRendererBase(float barGapPct) : base(barGapPct)
		{
		}

		// Methods
		public override int SeriesIndex(SeriesIndexes idx)
		{
			// Value and YValue map to slot 0 and Count reports 2 slots; any other index gives -1.
			int result = -1;
			switch(idx)
			{
				case SeriesIndexes.Value:
				case SeriesIndexes.YValue:
					result = 0;
					break;
				case SeriesIndexes.Count:
					result = 2;
					break;
			}
			return result;
		}

		public override int[] SeriesIndexA(SeriesIndexes idx)
		{
			int count = this.SeriesIndex(SeriesIndexes.Count);
			// For Value or YValue the result lists every slot below Count, so with Count 2 it is
			// {0, 1}.
			if (idx == SeriesIndexes.Value || idx == SeriesIndexes.YValue)
			{
				int[] indexes = new int[count];
				for (int i = 0; i < count; i++)
				{
					indexes[i] = i;
				}
				return indexes;
			}
			return base.SeriesIndexA(idx);
		}

		protected override bool ComputeBarBounds(ChartSeries2 series, int seriesIndex, int pointIndex, ref RectangleF bounds, ref PointF center)
		{
			DataSeriesWrapper fromSeries = series.SeriesSet[0];
			DataSeriesWrapper toSeries = series.SeriesSet[1];
			float from = Layer.AxisY.ToWorldFromValue(fromSeries[pointIndex]);
			float to = Layer.AxisY.ToWorldFromValue(toSeries[pointIndex]);
			// Ordering the two ends keeps the rectangle height non-negative whichever value is
			// larger.
			if (from > to)
			{
				float swap = from;
				from = to;
				to = swap;
			}
			float pointStart;
			float pointEnd;
			Layer.AxisX.GetPointBounds(pointIndex, out pointStart, out pointEnd);
			// Bars of successive series sit side by side: pointStart 100, BarWidth 20, seriesIndex
			// 2 and BarMargin 5 start the bar at X 145.
			bounds = new RectangleF((pointStart + (BarWidth * seriesIndex)) + BarMargin, from, BarWidth, to - from);
			center = new PointF(bounds.X + (bounds.Width / 2f), bounds.Y + (bounds.Height / 2f));
			// Reports visible only when both the height and BarWidth are at least 80.
			return !((Math.Abs(bounds.Height) < 80f || BarWidth < 80f));
		}

		protected override void GetBarShape(ChartSeries2 series, int seriesIndex, int pointIndex, out ChartDrawable shape, out PointF center)
		{
			GraphicStyle style = series.Point[pointIndex].SeriesStyle as GraphicStyle;
			var bounds = RectangleF.Empty;
			var barCenter = PointF.Empty;
			bool visible = this.ComputeBarBounds(series, seriesIndex, pointIndex, ref bounds, ref barCenter);
			var hasBorder = style != null && !GraphicsHelper.LineIsNullOrInvisible(style.BorderLine);
			Pen2 border;
			// The border is kept only for a visible bar whose style has a visible border line.
			if (visible && hasBorder)
				border = style.BorderLine;
			else
				border = null;

			ChartBackdrop fill = null;
			// A zero-height bar gets no fill; with no border either, the shape is null and the
			// center empty.
			if (style != null && style.Backdrop != null && bounds.Height > 0f)
			{
				fill = style.Backdrop.GraphicsBackdrop.Clone() as ChartBackdrop;
				fill.NeedsRefresh = true;
				fill.FitToRectangle(bounds);
			}
			if (fill != null || border != null)
			{
				shape = new Rectangle2(border, fill, bounds);
				center = barCenter;
			}
			else
			{
				shape = null;
				center = PointF.Empty;
			}
		}
	}
}
