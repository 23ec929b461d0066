/*
 * Computes stacked and rescaled display values for bar chart points, and offers itself as the
 * layout for bar plot views. Stacking walks series in list order and keeps running totals per
 * x-value index, with positive and negative values kept apart. It writes each point's previous and
 * display value. The percentage step reads those display values back, finds each category's
 * highest and lowest value, and divides every point by that spread.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    public class _BarPlotLayout : _CartesianPlotLayout, ICartesianPlotLayoutBuilder
    {
        protected override void _stack(List<ICartesianSeriesView> seriesViews, string stack, string previous)
        {
            {
                // Running total of non-negative values per x-value index.
                _Map<double?, double?> map1 = new _Map<double?, double?>();
                // Running total of negative values per x-value index, kept apart so negative bars
                // stack downward from zero instead of cancelling positive ones.
                _Map<double?, double?> map2 = new _Map<double?, double?>();
                // Series order sets stacking order: each later series sits on the totals left by
                // the earlier ones at the same index.
                foreach (var seriesView in seriesViews)
                {
                    foreach (var pointView in seriesView._filterPointViews())
                    {
                        double? xValueIndex = pointView._getXValueIndex();
                        double? previousValue = null;
                        double? value = pointView._value();
                        // A missing value counts as zero, so it lands on the positive side and
                        // leaves that total unchanged.
                        if (!value.HasValue)
                        {
                            value = 0d;
                        }

                        if (value >= 0d)
                        {
                            // positive values stack on the positive total
                            previousValue = map1._get(xValueIndex);
                            // A range point gets an explicit zero base when it is first at its
                            // index, while other first points keep a null previous value.
                            if (pointView._isRangePointView() && !previousValue.HasValue)
                            {
                                previousValue = 0d;
                            }

                            // Example: values 3 then 2 at the same index give the first point
                            // previous null and display 3, and the second previous 3 and display
                            // 5.
                            value = value + (previousValue ?? 0d);
                            map1._set(xValueIndex, value);
                        }
                        else
                        {
                            // negative values stack on the negative total
                            previousValue = map2._get(xValueIndex);
                            if (pointView._isRangePointView() && !previousValue.HasValue)
                            {
                                previousValue = 0d;
                            }

                            value = value + (previousValue ?? 0d);
                            map2._set(xValueIndex, value);
                        }

                        pointView._setPreviousDisplayValue(previousValue);
                        pointView._setDisplayValue(value);
                    }
                }

                return;
            }
        }

        protected override void _percentage(List<ICartesianSeriesView> seriesViews, string percentage, string previous)
        {
            {
                // Highest stacked value seen per x-value index.
                _Map<double?, double?> map1 = new _Map<double?, double?>();
                // Lowest stacked value seen per x-value index.
                _Map<double?, double?> map2 = new _Map<double?, double?>();

                // collect the largest and smallest stacked value per category
                foreach (var seriesView in seriesViews)
                {
                    foreach (var pointView in seriesView._filterPointViews())
                    {
                        double? xValueIndex = pointView._getXValueIndex();
                        List<double> values = new List<double>();
                        // Both the base and the top of each bar enter the range, with missing
                        // parts read as zero, so the zero baseline is always included for points
                        // that have a display value.
                        INumberStackValue stackValue = pointView._getDisplayValue();
                        if (stackValue != null)
                        {
                            double previousValue = 0d;
                            double currentValue = 0d;
                            if (stackValue.value.HasValue)
                            {
                                currentValue = stackValue.value.Value;
                            }

                            if (stackValue.previous.HasValue)
                            {
                                previousValue = stackValue.previous.Value;
                            }

                            values.push(new[] { previousValue });
                            values.push(new[] { currentValue });
                        }

                        foreach (var tempValue in values)
                        {
                            double? maxValue = map1._get(xValueIndex);
                            double? minValue = map2._get(xValueIndex);
                            if (!maxValue.HasValue || maxValue.Value < tempValue)
                            {
                                map1._set(xValueIndex, tempValue);
                            }

                            if (!minValue.HasValue || minValue.Value > tempValue)
                            {
                                map2._set(xValueIndex, tempValue);
                            }
                        }
                    }
                }

                // scale the stacked values to the spread of their category
                foreach (var seriesView in seriesViews)
                {
                    foreach (var pointView in seriesView._filterPointViews())
                    {
                        double? xValueIndex = pointView._getXValueIndex();
                        double? maxValue = map1._get(xValueIndex);
                        double? minValue = map2._get(xValueIndex);
                        // Example: stacks 3 and 5 plus a negative -1 at one index give values 0,
                        // 3, 3, 5, 0, -1, so the max is 5, the min is -1 and the total is 6; the
                        // second point becomes 5/6 over 3/6.
                        double total = (maxValue.HasValue ? maxValue.Value : 0d) - (minValue.HasValue ? minValue.Value : 0d);
                        // A zero spread, such as an all-zero category, leaves the point's values
                        // as they were and avoids dividing by zero.
                        if (total == 0d)
                        {
                            continue;
                        }

                        double value = 0d;
                        INumberStackValue stackValue = pointView._getDisplayValue();
                        if (stackValue != null)
                        {
                            if (stackValue.value.HasValue)
                            {
                                value = stackValue.value.Value;
                            }

                            if (stackValue.previous.HasValue)
                            {
                                pointView._setPreviousDisplayValue(stackValue.previous.Value / total);
                            }
                        }

                        // A point without a display value is set to 0 here.
                        pointView._setDisplayValue(value / total);
                    }
                }

                return;
            }
        }

        public override ICartesianPlotLayout buildPlotLayout(ICartesianPlotView plotView, List<IConfigPluginOption> pluginOptions)
        {
            // Returns this layout for bar plot views and null for any other view.
            if (plotView is IBarCartesianPlotView)
            {
                return this;
            }

            return null;
        }
    }
}
