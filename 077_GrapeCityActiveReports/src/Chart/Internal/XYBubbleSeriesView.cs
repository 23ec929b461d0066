/*
 * A bubble variant in which X is not a series: points sit at positions generated from the X axis
 * range, Y comes from the first series and size from the second.
 */
using System;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class XYBubbleSeriesView : BubbleSeriesView
	{
		public XYBubbleSeriesView(SeriesView layer)
			: base(layer)
		{
		}
		protected override void GetSeriesValues(ChartSeries2 p, out AggregatableSeriesData xs, out AggregatableSeriesData ys, out AggregatableSeriesData bs)
		{
			if (p.SeriesSet.Count < this.SeriesIndex(SeriesIndexes.Count))
			{
				throw new System.InvalidOperationException(string.Format(
					System.Globalization.CultureInfo.CurrentCulture,
					"You should specify at least {0} series in the series view for this chart type",
					3));
			}
			// X values come from a RangeSeriesData over 0.5 to AxisX.Max + 0.5, so only two real
			// series are needed.
			xs = new AggregatableSeriesData(new RangeSeriesData(0.5, Layer.AxisX.Max + 0.5));
			ys = p.SeriesSet[0];
			bs = p.SeriesSet[1];
		}
		protected override void GetPointRange(ChartSeries2 p, out int start, out int end)
		{
			// Only categories inside the axis range are drawn: Min 0, Max 5 and 10 points give
			// indexes 0 through 4.
			start = Math.Max((int)Layer.AxisX.Min, 0);
			end = Math.Min((int)Layer.AxisX.Max - 1, p.Series.Count);
		}
		public override int SeriesIndex(SeriesIndexes idx)
		{
			int rc = -1;
			switch (idx)
			{
				case SeriesIndexes.Count:
					rc = 2;
					break;
				case SeriesIndexes.Value:
					rc = 1;
					break;
				case SeriesIndexes.YValue:
					rc = 0;
					break;
			}
			return rc;
		}
	}
}
