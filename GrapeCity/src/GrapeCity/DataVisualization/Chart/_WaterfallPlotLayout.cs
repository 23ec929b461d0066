/*
 * Computes the display values for waterfall plots, where each point is drawn from a previous
 * display value up to its display value. In cluster layout each series keeps its own running
 * total, which restarts at points of type "Total". In stack layout, values are first summed across
 * series at each x index. Every point is then shifted by the totals of all earlier x indexes, so
 * the stacks follow one another. buildPlotLayout hands out this layout only for waterfall plot
 * views.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart 
{
    /// @internal
    /// </summary>
    public class _WaterfallPlotLayout : _CartesianPlotLayout, ICartesianPlotLayoutBuilder
    {
        protected override void _cluster(List<ICartesianSeriesView> seriesViews, string cluster, string previous)
        {
            double? accuml = null;
            foreach (var seriesView in seriesViews)
            {
                accuml = null;
                foreach (var pointView in seriesView._filterPointViews())
                {
                    var value = pointView._value();
                    // A Total point restarts the running sum, so it gets no previous value and its
                    // display value is its own value. For example, values 5, -2, then a Total of
                    // 10 give display values 5, 3, 10 with previous values null, 5, null.
                    if (pointView._getWaterfallPointType() == "Total")
                    {
                        accuml = null;
                    }
                    pointView._setPreviousDisplayValue(accuml);
                    if (!accuml.HasValue)
                    {
                        accuml = 0;
                    }
                    accuml += !value.HasValue ? 0 : value;
                    pointView._setDisplayValue(accuml);
                }
            }
        }

        protected override void _stack(List<ICartesianSeriesView> seriesViews, string stack, string previous)
        {
            var previousMap = new List<double?>().initialize(seriesViews.Count);

            // Maps each x index to the sum of the values already stacked at that index, taken
            // across series in series order.
            var previouses = new _Map<double?, double?>();

            seriesViews.forEach((seriesView, index) =>
            {
                foreach (var pointView in seriesView._filterPointViews())
                {
                    var i = pointView._getXValueIndex();
                    var value = pointView._value();
                    if (!value.HasValue)
                    {
                        value = 0;
                    }
                    if (previousMap.get(index).HasValue)
                    {
                        previousMap.set(index, previousMap.get(index).Value + value.Value);
                    }
                    else
                    {
                        previousMap.set(index, value);
                    }
                    var previousValue = previouses._get(i);
                    // Only a point stacked above an earlier series at the same x index is given a
                    // previous display value here; the first point at an index is not.
                    if (previousValue.HasValue)
                    {
                        pointView._setPreviousDisplayValue(previousValue);
                        previouses._set(i, previousValue.Value + value.Value);
                    }
                    else
                    {
                        previouses._set(i, value);
                    }
                    pointView._setDisplayValue(previouses._get(i));
                }
            });

            // This second pass runs after every series has been added to previouses, so the
            // offsets use the final totals. For example, with values 2 and 3 at index 0 and values
            // 1 and 4 at index 1, the second series' point at index 1 moves from 1..5 to 6..10.
            foreach (var seriesView in seriesViews)
            {
                foreach (var pointView in seriesView._filterPointViews())
                {
                    var i = pointView._getXValueIndex();
                    double? preDisplayValue = null, displayValue = null;
                    var nv = pointView._getDisplayValue();
                    if (null != nv)
                    {
                        preDisplayValue = nv.previous;
                        // A missing previous value means the point starts at 0 within its own
                        // stack.
                        if (!preDisplayValue.HasValue)
                        {
                            preDisplayValue = 0;
                        }
                        displayValue = nv.value;
                    }

                    double delta = 0;
                    // The loop runs down to index 0, so every earlier stack adds to the offset. For
                    // example, totals 4, 6, 2 at indexes 0..2 give index 2 an offset of 10.
                    for (var j = i - 1; j >= 0; j--)
                    {
                        double? previousValue = previouses._get(j);
                        if (!previousValue.HasValue)
                        {
                            continue;
                        }
                        delta += previousValue.Value;
                    }
                    preDisplayValue = (!preDisplayValue.HasValue ? 0 : preDisplayValue) + delta;
                    displayValue = (!displayValue.HasValue ? 0 : displayValue) + delta;

                    pointView._setPreviousDisplayValue(preDisplayValue);
                    pointView._setDisplayValue(displayValue);

                }
            }
        }

        protected override void _percentage(List<ICartesianSeriesView> seriesViews, string percentage, string previous)
        {
        }

        public override ICartesianPlotLayout buildPlotLayout(ICartesianPlotView plotView,List<IConfigPluginOption>pluginOptions)
        {
            // Any other plot view gets null, so this builder supplies a layout only for waterfall
            // plots.
            if (plotView is IWaterfallPlotView)
            {
                return this;
            }

            return null;
        }
    }
}
