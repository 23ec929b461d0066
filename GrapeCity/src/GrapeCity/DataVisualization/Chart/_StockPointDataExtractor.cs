/*
 * Turns one overlay slice of stock point views into parallel x, y and point lists, taking each y
 * from the price field named by stockField.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _StockPointDataExtractor
	{
		public static IXyPoints extract(ICartesianPlotView plotView, _CartesianOverlayDataSlice slice, string stockField)
		{
			var points = slice._pointViews().asArray<IStockPointView>();

			// An empty slice yields null rather than an empty point set.
			if (points == null || points.Count == 0)
			{
				return null;
			}

			var xs = new List<double?>();
			var ys = new List<double?>();
			var pointViews = new List<ICartesianPointView>();
			foreach (var p in points)
			{
				// Filtered points and points without a value are skipped together, so the three
				// lists stay aligned index by index.
				if (!p._isFiltered())
				{
					var y = getValue(plotView, p, stockField);
					if (y.HasValue)
					{
						xs.push(_CartesianPointDataExtractor.getAxisXValue(p));
						ys.push(y);
						pointViews.push(p);
					}
				}
			}

			IXyPoints result = new XyPoints();
			result.xs = xs;
			result.ys = ys;
			result.points = pointViews;
			return result;
		}

		private static double? getValue(ICartesianPlotView plotView, IStockPointView point, string stockField)
		{
			double? value = null;
			switch (stockField)
			{
				case "high":
					value = point.high;
					break;
				case "close":
					value = point.close;
					break;
				case "low":
					value = point.low;
					break;
				case "open":
					value = point.open;
					break;
			}

			// A missing value, including one from an unrecognized field name, becomes 0 when the
			// plot shows nulls as zeros; otherwise it stays null and the point is dropped.
			if (value == null && plotView._showNulls() == Options.ShowNulls.Zeros)
			{
				value = 0;
			}
			return value;
		}
	}
}
