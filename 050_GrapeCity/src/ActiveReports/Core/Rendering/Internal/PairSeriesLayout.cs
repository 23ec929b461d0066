/*
 * Two financial and bubble-style renderers. PairSeriesLayout feeds a bubble renderer from exactly
 * two data series, with a generated X range. CandlestickLayout draws one candle per point from
 * four series. Its BeginSeries caches the series set and a shared CandlestickBar, each
 * ComputePoint reuses them, and EndSeries clears them again, so ComputePoint is only valid between
 * those two calls.
 */
#nullable disable
using System;
using System.Drawing;
using System.Globalization;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class PairSeriesLayout : BubbleSeriesRenderer
	{
		protected override void GetBubbleSeries(ChartSeries2 series, out DataSeriesWrapper range, out DataSeriesWrapper xs, out DataSeriesWrapper ys)
		{
			// Needs at least as many series as SeriesIndex reports for Count, which is 2.
			if (series.SeriesSet.Count < SeriesIndex(SeriesIndexes.Count))
			{
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "You should specify at least {0} series in the series view for this chart type", SeriesIndex(SeriesIndexes.Count)));
			}
			// The range is a generated arithmetic series from 0.5 to AxisX.Max + 0.5; X and Y come
			// from the first two series.
			range = new DataSeriesWrapper(new ArithmeticSeries(0.5, AxisX.Max + 0.5));
			xs = series.SeriesSet[0];
			ys = series.SeriesSet[1];
		}

		protected override void GetPointRange(ChartSeries2 series, out int start, out int end)
		{
			// Start is the axis minimum floored at 0; end is the axis maximum less one, capped at
			// the series length.
			start = Math.Max((int)AxisX.Min, 0);
			end = Math.Min((int)AxisX.Max - 1, series.Series.Count);
		}

		public override int SeriesIndex(SeriesIndexes idx)
		{
			int index = -1;
			switch (idx)
			{
			case SeriesIndexes.Count:
				index = 2;
				break;
			case SeriesIndexes.Value:
			case SeriesIndexes.YValue:
				index = 1;
				break;
			}
			return index;
		}
	}
    internal class CandlestickLayout: SeriesLayoutBase
	{
		private DataSeriesCollection seriesSet;

		private CandlestickBar candle;

		private ChartSeries2 seriesView;

		protected override void BeginSeries(Graphics3DBase device, ChartSeries2 view)
		{
			this.seriesSet = view.SeriesSet;
			this.candle = new CandlestickBar();
			this.candle.DrawStyle = view.Style as CandleStyle;
			// Bodies take 0.8 of an X-axis cell, centered on the point.
			this.candle.DrawStyle.BodyWidth = Layer.AxisX.CellWidth * 0.4f * 2f;
			this.seriesView = view;
		}

		protected override void EndSeries(Graphics3DBase device, ChartSeries2 view)
		{
			this.seriesSet = null;
			this.candle = null;
			this.seriesView = null;
		}

		protected override void ComputePoint(Graphics3DBase device, float x, int pointIdx, out PointF markPos)
		{
			// A point missing any of the four values draws nothing and reports an empty marker
			// position.
			if (this.seriesSet[0].IsNull(pointIdx) || this.seriesSet[1].IsNull(pointIdx) || this.seriesSet[2].IsNull(pointIdx) || this.seriesSet[3].IsNull(pointIdx))
			{
				markPos = PointF.Empty;
			}
			else
			{
				double first = this.Layer.AxisY.ToWorldFromValue(this.seriesSet[0][pointIdx]);
				double hi = this.Layer.AxisY.ToWorldFromValue(this.seriesSet[1][pointIdx]);
				double low = this.Layer.AxisY.ToWorldFromValue(this.seriesSet[2][pointIdx]);
				double close = this.Layer.AxisY.ToWorldFromValue(this.seriesSet[3][pointIdx]);
				this.Layer.AxisY.ToWorldFromValue(first);
				this.candle.SetValues(x, first, hi, low, close);
				this.candle.Draw(device);
				markPos = new PointF(x, (float)first);
			}
		}

		public override int SeriesIndex(SeriesIndexes idx)
		{
			if (idx != SeriesIndexes.X)
			{
				return base.SeriesIndex(idx);
			}
			// Only the X index is overridden, as series 4; other kinds use the base mapping.
			return 4;
		}

		public override global::LegendItem2[] CreateLegendItems(ChartSeries2 seriesView)
		{
			global::LegendItem2 legend = new CandlestickLegendItem(seriesView);
			return new global::LegendItem2[]
			{
				legend
			};
		}
	}
}
