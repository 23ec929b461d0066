/*
 * Computes the stacked and percentage display values for bar plots at each x index. _stack keeps
 * separate running totals for positive and negative values, so bars grow away from zero on each
 * side. It stores each point's base as its previous display value and its running total as its
 * display value. _percentage reads the display values already on the points, finds the lowest and
 * highest base or top at each x index, and divides by that span. buildPlotLayout offers this
 * layout only for bar plot views.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _BarPlotLayout : _CartesianPlotLayout, ICartesianPlotLayoutBuilder, IQueryInterface
	{
		protected override void _stack(List<ICartesianSeriesView> seriesViews, string stack, string previous)
		{
			var maxPositiveValues = new _Map<double?, double?>();
			var minNegativeValues = new _Map<double?, double?>();
			foreach (var seriesView in seriesViews)
			{
				foreach (var pv in seriesView._filterPointViews())
				{
					var xValueIndex = pv._getXValueIndex();
					double? previousValue = null;
					// A missing value counts as 0 and so joins the positive stack.
					double? value = pv._value() ?? 0;

					// accumulate positive and negative values separately
					if (value >= 0)
					{
						// Example at one x index with values 3, -2, 4: the positive totals become
						// 3 then 7 with previous null then 3, and the negative total becomes -2
						// with previous null.
						previousValue = maxPositiveValues._get(xValueIndex);
						// A range point that opens a stack gets an explicit base of 0, while other
						// first points keep a null previous value.
						if (pv._isRangePointView() && previousValue == null)
						{
							previousValue = 0;
						}
						value = value + (previousValue ?? 0);
						maxPositiveValues._set(xValueIndex, value);
					}
					else
					{
						previousValue = minNegativeValues._get(xValueIndex);
						if (pv._isRangePointView() && previousValue == null)
						{
							previousValue = 0;
						}
						value = value + (previousValue ?? 0);
						minNegativeValues._set(xValueIndex, value);
					}

					// assign current display value 
					pv._setPreviousDisplayValue(previousValue);
					pv._setDisplayValue(value);
				}
			}
		}

		protected override void _percentage(List<ICartesianSeriesView> seriesViews, string percentage, string previous)
		{
			var maxPvValues = new _Map<double?, double?>();
			var minPvValues = new _Map<double?, double?>();
			foreach (var seriesView in seriesViews)
			{
				foreach (var pv in seriesView._filterPointViews())
				{
					var xValueIndex = pv._getXValueIndex();
					// Holds the point's base and top, or nothing when the point has no display
					// value.
					var stackValues = new List<double>();
					var displayValue = pv._getDisplayValue();
					if (displayValue != null)
					{
						double previousValue = 0;
						double value = 0;
						if (displayValue.value != null)
						{
							value = displayValue.value.Value;
						}
						if (displayValue.previous != null)
						{
							previousValue = displayValue.previous.Value;
						}
						ArrayExtension.push(stackValues, new[] { previousValue });
						ArrayExtension.push(stackValues, new[] { value });
					}

					// Widens the per-x maximum and minimum so that both bases and tops count
					// toward the span.
					foreach (var v in stackValues)
					{
						var maxPvValue = maxPvValues._get(xValueIndex);
						var minPvValue = minPvValues._get(xValueIndex);
						if (maxPvValue == null || maxPvValue.Value < v)
						{
							maxPvValues._set(xValueIndex, v);
						}
						if (minPvValue == null || minPvValue.Value > v)
						{
							minPvValues._set(xValueIndex, v);
						}
					}
				}
			}

			foreach (var seriesView in seriesViews)
			{
				foreach (var pv in seriesView._filterPointViews())
				{
					var xValueIndex = pv._getXValueIndex();
					var maxPvValue = maxPvValues._get(xValueIndex);
					var minPvValue = minPvValues._get(xValueIndex);
					// Example: bases and tops spread from -2 to 7 give a range of 9, so a top of 7
					// becomes about 0.78.
					var range = (maxPvValue ?? 0) - (minPvValue ?? 0);
					// A zero span would mean dividing by zero, so such points keep their unscaled
					// display values.
					if (range == 0)
					{
						continue;
					}

					double number = 0;
					var displayValue = pv._getDisplayValue();
					if (displayValue != null)
					{
						if (displayValue.value != null)
						{
							number = displayValue.value.Value;
						}
						// A null base stays as it is, and only the display value is rescaled.
						if (displayValue.previous != null)
						{
							pv._setPreviousDisplayValue(displayValue.previous.Value / range);
						}
					}

					var display = number / range;
					pv._setDisplayValue(display);
				}
			}
		}

		public override ICartesianPlotLayout buildPlotLayout(ICartesianPlotView plotView, List<Options.IConfigPluginOption> pluginOptions)
		{
			// Any other plot view gets null.
			if (plotView is IBarCartesianPlotView)
			{
				return this;
			}
			return null;
		}
	}
}
