/*
 * Stacks each x position using absolute point values, so negative values add to the height instead
 * of reducing it.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public  class _ExcelAbsoluteValuesPlotLayout : _BarPlotLayout
	{
		protected override void _stack(List<ICartesianSeriesView> seriesViews, string stack, string previous)
		{
			// Running totals are keyed by x value index and carry over across all series in order.
			var totals = new _Map<double?, double?>();
			foreach (var seriesView in seriesViews)
			{
				foreach (var pointView in seriesView._filterPointViews())
				{
					double? xIndex = pointView._getXValueIndex();
					// With values 3 then -5 at one index, the first point gets previous null and
					// display 3, and the second gets previous 3 and display 8.
					double? previousTotal = totals._get(xIndex);
					double? value = GrapeCity.DataVisualization.TypeScript.Math.abs(pointView._value());
					pointView._setPreviousDisplayValue(previousTotal);
					if (previousTotal.HasValue)
					{
						value = previousTotal.Value + value;
					}
					totals._set(xIndex, value);
					pointView._setDisplayValue(value);
				}
			}
		}
	}
}
