/*
 * Computes waterfall display values for a cartesian plot. `_cluster` keeps a running total within
 * each series. `_stack` first sums values per x index across series, then shifts each point by the
 * sums of all lower x indices. `buildPlotLayout` supplies this layout only for waterfall plot
 * views.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _WaterfallPlotLayout : _CartesianPlotLayout, ICartesianPlotLayoutBuilder, IQueryInterface
    {

        /// <summary>
        /// Running total per series. With values 10, -3 and then a "Total" point of 7: the first
        /// point gets previous null and display 10, and the second gets previous 10 and display 7.
        /// The Total point resets, so it gets previous null and display 7, measured from zero.
        /// </summary>
        protected override void _cluster(List<ICartesianSeriesView> seriesViews, string cluster, string previous)
        {
            foreach (var series in seriesViews)
            {
                double? prev = null;
                var points = series._filterPointViews();

                foreach (var point in points)
                {
                    var y = point._value();

                    if (point._getWaterfallPointType() == "Total")
                    {
                        prev = null;
                    }

                    // The previous value is null for the first point and for each "Total" point.
                    // After that it is set to 0 before the running sum continues.
                    point._setPreviousDisplayValue(prev);

                    if (prev == null)
                    {
                        prev = 0;
                    }

                    prev += y ?? 0;

                    point._setDisplayValue(prev);
                }
            }
        }

        /// <summary>
        /// Example with two series, where x index 0 has values 5 and 3 and x index 1 has values 2
        /// and 4. The first pass gives index 0 the display values 5, then 5→8, and gives index 1
        /// the values 2, then 2→6. The second pass adds 8 to every index 1 point, giving 8→10 and
        /// 10→14.
        /// </summary>
        protected override void _stack(List<ICartesianSeriesView> seriesViews, string stack, string previous)
        {
            var yValues = new List<double?>().initialize(seriesViews.Count);
            var xValuesIndexToBarStackSum = new _Map<double?, double?>();

            seriesViews.forEach((series, i) =>
            {
                var points = series._filterPointViews();
                foreach (var point in points)
                {
                    var id = point._getXValueIndex();
                    var y = point._value();
                    if (y == null)
                    {
                        y = 0;
                    }
                    yValues.set(i, (yValues.get(i) ?? 0) + y);
                    // The map holds the running stack sum for each x index. The first series at an
                    // index starts the stack, and later series record that sum as their previous
                    // value.
                    var previousStackSum = xValuesIndexToBarStackSum._get(id);
                    if (previousStackSum != null)
                    {
                        point._setPreviousDisplayValue(previousStackSum);
                        xValuesIndexToBarStackSum._set(id, previousStackSum + y);
                    }
                    else
                    {
                        xValuesIndexToBarStackSum._set(id, y);
                    }
                    point._setDisplayValue(xValuesIndexToBarStackSum._get(id));
                }
            });

            foreach (var series in seriesViews)
            {
                var points = series._filterPointViews();
                foreach (var point in points)
                {
                    var id = point._getXValueIndex();
                    double? previousValue = null;
                    double? stackSum = null;
                    var valueTemp = point._getDisplayValue();
                    if (valueTemp != null)
                    {
                        previousValue = valueTemp.previous;
                        // The bottom point of a stack has no previous value set, so it starts from
                        // 0 before the offset is added.
                        if (previousValue == null)
                        {
                            previousValue = 0;
                        }
                        stackSum = valueTemp.value;
                    }
                    var delta = 0.0;
                    // A point without an x value index gets no offset.
                    if (id != null)
                    {
                        // The loop runs down to index 0, so every earlier stack adds into the
                        // offset.
                        for (var j = id.Value - 1; j >= 0; j--)
                        {
                            var previousBarStackSum = xValuesIndexToBarStackSum._get(j);
                            if (previousBarStackSum != null)
                            {
                                delta += (double)previousBarStackSum;
                            }
                        }
                    }
                    previousValue = (previousValue ?? 0) + delta;
                    stackSum = (stackSum ?? 0) + delta;
                    point._setPreviousDisplayValue(previousValue);
                    point._setDisplayValue(stackSum);
                }
            }
        }

        /// <summary>
        /// Percentage layout does nothing in this override, so display values remain as set by
        /// `_cluster` or `_stack`.
        /// </summary>
        protected override void _percentage(List<ICartesianSeriesView> seriesViews, string percentage, string previous)
        {
        }

        /// <summary>
        /// Returns this layout only for waterfall plot views and null for any other plot view.
        /// </summary>
        public override ICartesianPlotLayout buildPlotLayout(ICartesianPlotView plotView, List<Options.IConfigPluginOption> pluginOptions)
        {
            if (plotView is IWaterfallPlotView)
            {
                return this;
            }
            return null;
        }
    }
}
