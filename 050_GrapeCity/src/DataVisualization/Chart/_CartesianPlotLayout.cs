/*
 * Works out where the points of a Cartesian plot are drawn by stacking the values of series that
 * share a stack group and by rescaling them to fractions for percentage charts. Both public passes
 * start with groupSeriesViews, which collects the unfiltered series views into groups keyed by
 * value definition, detail definition and group view. _layout resets each point's layout and then
 * stacks or clusters each group. _percentagewise then divides the display values that the points
 * already hold by their per-x-index total. The class answers as its own builder and layout through
 * buildPlotLayout and queryInterface.
 */
using System.Collections.Generic;
using System.Linq;
namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianPlotLayout : ICartesianPlotLayout, IQueryInterface, ICartesianPlotLayoutBuilder
    {
        /// <summary>
        /// Groups are matched by reference identity on all three keys, so two definitions that are
        /// equal but are different objects form separate groups. Groups keep the order in which
        /// they first appear, and series keep their plot order within a group.
        /// </summary>
        private List<_ICartesianGroupedSeriesViews> groupSeriesViews(ICartesianPlotView plotView)
        {
            var groups = new List<_ICartesianGroupedSeriesViews>();
            foreach (var groupView in plotView._getCartesianGroupViews())
            {
                foreach (var seriesView in groupView._getCartesianSeriesViews())
                {
                    // Filtered series are skipped entirely, so they never add to stack totals or
                    // percentage sums.
                    if (!seriesView._isFiltered())
                    {
                        var valueDefinition = seriesView._getCartesianSeriesDataModel()._valueDefinition();
                        var detailValue = seriesView._getCartesianSeriesDataModel()._detailValue();
                        // Stays null when the series has no detail value, and null is then a valid
                        // grouping key of its own.
                        ISingleDataFieldDetailEncodingDefinition detailDefinition = null;
                        if (detailValue != null)
                        {
                            detailDefinition = detailValue._definition();
                        }
                        // Compares the h, g and e results of each existing group by reference
                        // against the value definition, the detail definition and the current
                        // group view.
                        var matches = groups.Where(g => (object) g.h() == (object) valueDefinition && (object) g.g() == (object) detailDefinition && (object) g.e() == (object) groupView).ToList();
                        _ICartesianGroupedSeriesViews group;
                        if (matches.Count == 0)
                        {
                            var groupedSeriesViews = new List<ICartesianSeriesView>();
                            group = new _ICartesianGroupedSeriesViews(valueDefinition, detailDefinition, groupedSeriesViews, groupView);
                            groups.AddRange(new[] {group});
                        }
                        else
                        {
                            group = matches[0];
                        }
                        // Appends the series view to the list returned by f() of the matched or
                        // newly created group.
                        group.f().AddRange(new[] {seriesView});
                    }
                }
            }
            return groups;
        }
        public virtual  void _layout(ICartesianPlotView plotView)
        {
            foreach (var group in this.groupSeriesViews(plotView))
            {
                foreach (var seriesView in group.f())
                {
                    foreach (var pointView in seriesView._getCartesianPointViews())
                    {
                        // Layout is reset for every point of every grouped series before any
                        // stacking, so values left over from an earlier pass don't leak into this
                        // one.
                        pointView._resetLayout();
                    }
                }
                // Only a detail definition that is an IStackGroupDetailEncodingDefintion stacks
                // its series. A null detail definition fails this test and goes to _cluster.
                if (group.g() is IStackGroupDetailEncodingDefintion)
                {
                    _stack(group.f(), "stack", "previous");
                }
                else
                {
                    _cluster(group.f(), "cluster", "previous");
                }
            }
        }
        protected virtual  void _cluster(List<ICartesianSeriesView> seriesViews, string cluster, string previous)
        {
        }
        /// <summary>
        /// Keeps a running total per x index across the series, in series order. For example,
        /// values 3 then 5 at one index give the first point no previous value and a display of 3,
        /// and the second point a previous value of 3 and a display of 8.
        /// </summary>
        protected virtual  void _stack(List<ICartesianSeriesView> seriesViews, string stack, string previous)
        {
            var totals = new _Map<double?, double?>();
            foreach (var seriesView in seriesViews)
            {
                foreach (var pointView in seriesView._filterPointViews())
                {
                    var xIndex = pointView._getXValueIndex();
                    var previousTotal = totals._get(xIndex);
                    var currentValue = pointView._value();
                    // A missing value is counted as 0, so the point still gets a display value
                    // equal to the running total.
                    if (!currentValue.HasValue)
                    {
                        currentValue = 0d;
                    }
                    // A range point with no earlier total gets 0 instead of an absent value as its
                    // base.
                    if (pointView._isRangePointView() && !previousTotal.HasValue)
                    {
                        previousTotal = 0d;
                    }
                    pointView._setPreviousDisplayValue(previousTotal);
                    var total = totals._get(xIndex);
                    if (!total.HasValue)
                    {
                        totals._set(xIndex, currentValue);
                    }
                    else
                    {
                        totals._set(xIndex, total.Value + currentValue.Value);
                    }
                    pointView._setDisplayValue(totals._get(xIndex));
                }
            }
        }
        /// <summary>
        /// Reads whatever display values the points already hold, so running it after _layout turns
        /// the stacked values into fractions of the column total.
        /// </summary>
        public void _percentagewise(ICartesianPlotView plotView)
        {
            foreach (var group in this.groupSeriesViews(plotView))
            {
                _percentage(group.f(), "percentage", "previous");
            }
        }
        protected virtual  void _percentage(List<ICartesianSeriesView> seriesViews, string percentage, string previous)
        {
            var sums = new _Map<double?, double?>();
            foreach (var seriesView in seriesViews)
            {
                foreach (var pointView in seriesView._filterPointViews())
                {
                    var xIndex = pointView._getXValueIndex();
                    var previousValue = 0d;
                    var currentValue = 0d;
                    var displayValue = pointView._getDisplayValue();
                    if (displayValue != null)
                    {
                        if (displayValue.value.HasValue)
                        {
                            currentValue = displayValue.value.Value;
                        }
                        if (displayValue.previous.HasValue)
                        {
                            previousValue = displayValue.previous.Value;
                        }
                    }
                    // Each point adds the size of its own segment, |value - previous|. For the
                    // stacked 3 and 8 above, with the first previous read as 0, the heights are 3
                    // and 5 and the sum is 8.
                    var height = GrapeCity.DataVisualization.TypeScript.Math.abs(currentValue - previousValue);
                    var sum = sums._get(xIndex);
                    if (sum.HasValue)
                    {
                        sums._set(xIndex, sum + height);
                    }
                    else
                    {
                        sums._set(xIndex, height);
                    }
                }
            }
            foreach (var seriesView in seriesViews)
            {
                foreach (var pointView in seriesView._filterPointViews())
                {
                    var total = sums._get(pointView._getXValueIndex());
                    // Points whose index total is missing or zero are left unchanged, which avoids
                    // a division by zero.
                    if (total.HasValue && total.Value != 0)
                    {
                        var currentValue = 0d;
                        var displayValue = pointView._getDisplayValue();
                        if (displayValue != null)
                        {
                            if (displayValue.value.HasValue)
                            {
                                currentValue = displayValue.value.Value;
                            }
                            if (displayValue.previous.HasValue)
                            {
                                // Continuing the example, the second point's previous value
                                // becomes 3/8 = 0.375 and its value 8/8 = 1. The first point's
                                // value becomes 0.375, and its previous value stays absent.
                                pointView._setPreviousDisplayValue(displayValue.previous.Value / total.Value);
                            }
                        }
                        // A point without a display value is set to 0 here.
                        pointView._setDisplayValue(currentValue / total.Value);
                    }
                }
            }
        }
        /// <summary>
        /// Returns this same instance for any non-null plot view. The plugin options are not read.
        /// </summary>
        public  virtual ICartesianPlotLayout buildPlotLayout(ICartesianPlotView plotView, List<GrapeCity.DataVisualization.Options.IConfigPluginOption> pluginOptions)
        {
            if (plotView != null)
            {
                return this;
            }
            return null;
        }
        public IQueryInterface queryInterface(string name)
        {
            // Names must match exactly, and any other name yields null.
            if (name == "ICartesianPlotLayoutBuilder" || name == "ICartesianPlotLayout")
            {
                return this;
            }
            return null;
        }
    }
}
