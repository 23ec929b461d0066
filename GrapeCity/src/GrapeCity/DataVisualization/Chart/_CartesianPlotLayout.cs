/*
 * Lays out the series of a Cartesian plot by putting them into buckets and then stacking,
 * clustering or rescaling their point values. CollectDefinitions walks each group's unfiltered
 * series and sorts them into CartesianChartDefinition buckets. A bucket's key is the identity of
 * the value encoding, the detail data-field encoding and the group. _layout and _percentagewise
 * both start from that list of buckets. _layout clears every point's layout, then sends each
 * bucket to _stack or to _cluster, depending on its detail encoding. _percentagewise divides the
 * display values already on the points by per-x totals, so its result depends on what stacking
 * left there.
 */
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// One object serves as the layout, its builder and its query target, so buildPlotLayout and
    /// queryInterface both hand back this same instance.
    /// </summary>
    public class _CartesianPlotLayout : ICartesianPlotLayout, IQueryInterface, ICartesianPlotLayoutBuilder
    {
        /// <summary>
        /// Buckets come back in the order their key is first met, and series keep their order
        /// within a bucket; _stack accumulates in that order. The group view is part of the key, so
        /// two groups never share a bucket. An empty plot, or one whose series are all filtered,
        /// gives an empty list.
        /// </summary>
        private System.Collections.Generic.List<CartesianChartDefinition> CollectDefinitions
        (
            ICartesianPlotView plotView
        )
        {
            System.Collections.Generic.List<CartesianChartDefinition> definitions = new System.Collections.Generic.List<CartesianChartDefinition>();
            System.Collections.Generic.List<ICartesianGroupView>.Enumerator groupEnumerator = plotView._getCartesianGroupViews().GetEnumerator();

            try
            {
                while (groupEnumerator.MoveNext())
                {
                    // One context per group is shared by every filter built while walking that
                    // group, so Matches always compares against the group currently being walked.
                    GroupContext context = new GroupContext();
                    context.Group = groupEnumerator.Current;

                    System.Collections.Generic.List<ICartesianSeriesView>.Enumerator seriesEnumerator = context.Group._getCartesianSeriesViews().GetEnumerator();

                    try
                    {
                        while (seriesEnumerator.MoveNext())
                        {
                            ICartesianSeriesView seriesView = seriesEnumerator.Current;
                            StackFilter filter = new StackFilter();
                            filter.Context = context;

                            // A filtered series joins no bucket, so _layout neither resets nor
                            // stacks its points, and _percentage does not rescale them.
                            if (seriesView._isFiltered())
                            {
                                continue;
                            }

                            filter.ValueEncoding = seriesView._getCartesianSeriesDataModel()._valueDefinition();
                            IDetailValue detailValue = seriesView._getCartesianSeriesDataModel()._detailValue();

                            // A series without a detail value gets a null data-field encoding, and
                            // null matches only null. Such series therefore share one bucket per
                            // value encoding and group, and _layout clusters that bucket.
                            ISingleDataFieldDetailEncodingDefinition dataFieldEncoding = null;
                            if (detailValue != null)
                            {
                                dataFieldEncoding = detailValue._definition();
                            }
                            filter.DataFieldEncoding = dataFieldEncoding;

                            // This is a linear scan over the buckets built so far. At most one
                            // bucket can match, because a new one is added only when none does.
                            System.Collections.Generic.List<CartesianChartDefinition> matches =
                                GrapeCity.DataVisualization.TypeScript.ArrayExtension.filter<CartesianChartDefinition>(
                                    definitions,
                                    new System.Func<CartesianChartDefinition, bool>(filter.Matches));

                            CartesianChartDefinition definition;
                            if (matches.Count != 0)
                            {
                                definition = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<CartesianChartDefinition>(matches, 0);
                            }
                            else
                            {
                                // This starts a new bucket keyed by this series' encodings and
                                // group, with an empty series list; the series itself is appended
                                // below, the same way as for a matched bucket.
                                System.Collections.Generic.List<ICartesianSeriesView> seriesViews = new System.Collections.Generic.List<ICartesianSeriesView>();
                                definition = new CartesianChartDefinition(filter.ValueEncoding, filter.DataFieldEncoding, seriesViews, filter.Context.Group);
                                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<CartesianChartDefinition>(definitions, definition);
                            }

                            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<ICartesianSeriesView>(definition.SeriesViews, seriesView);
                        }
                    }
                    finally
                    {
                        seriesEnumerator.Dispose();
                    }
                }
            }
            finally
            {
                groupEnumerator.Dispose();
            }

            return definitions;
        }

        /// <summary>
        /// Each bucket's points are reset just before that bucket is laid out, so display values
        /// from an earlier pass do not carry into this one. The reset covers every point from
        /// _getCartesianPointViews, while _stack only visits _filterPointViews.
        /// </summary>
        public virtual void _layout
        (
            ICartesianPlotView plotView
        )
        {
            System.Collections.Generic.List<CartesianChartDefinition>.Enumerator definitionEnumerator;
            CartesianChartDefinition definition;
            System.Collections.Generic.List<ICartesianSeriesView>.Enumerator seriesEnumerator;
            System.Collections.Generic.List<ICartesianPointView>.Enumerator pointEnumerator;
            definitionEnumerator = this.CollectDefinitions(plotView).GetEnumerator();

            try
            {
                for (; definitionEnumerator.MoveNext();)
                {
                    definition = definitionEnumerator.Current;
                    seriesEnumerator = definition.SeriesViews.GetEnumerator();
                    try
                    {
                        for (; seriesEnumerator.MoveNext();)
                        {
                            pointEnumerator = seriesEnumerator.Current._getCartesianPointViews().GetEnumerator();
                            try
                            {
                                for (; pointEnumerator.MoveNext();)
                                {
                                    pointEnumerator.Current._resetLayout();
                                }
                            }
                            finally
                            {
                                pointEnumerator.Dispose();
                            }
                        }
                    }
                    finally
                    {
                        seriesEnumerator.Dispose();
                    }

                    // A bucket stacks only when its detail encoding is an
                    // IStackGroupDetailEncodingDefintion; a missing detail encoding or any other
                    // kind sends it to _cluster.
                    if (definition.DataFieldEncoding == null)
                    {
                        _cluster(definition.SeriesViews, "cluster", "previous");

                        continue;
                    }
                    if (!(definition.DataFieldEncoding is IStackGroupDetailEncodingDefintion))
                    {
                        _cluster(definition.SeriesViews, "cluster", "previous");

                        continue;
                    }
                    _stack(definition.SeriesViews, "stack", "previous");
                }
            }
            finally
            {
                definitionEnumerator.Dispose();
            }
        }

        protected virtual void _cluster
        (
            System.Collections.Generic.List<ICartesianSeriesView> seriesViews,
            string cluster,
            string previous
        )
        {
        }

        /// <summary>
        /// This works as a running sum per x index. Each point's bottom (previous) is the sum of
        /// the earlier series at that x, and its top (display) is that sum plus its own value.
        /// Example: series A has 3 and series B has 5 at x index 0. A gets previous null and
        /// display 3; B gets previous 3 and display 8.
        /// </summary>
        protected virtual void _stack
        (
            System.Collections.Generic.List<ICartesianSeriesView> seriesViews,
            string stack,
            string previous
        )
        {
            System.Collections.Generic.List<ICartesianPointView>.Enumerator pointEnumerator;
            // Totals are shared across all series of the bucket, and that sharing is what makes
            // each later series start where the earlier ones ended at the same x. Negative values
            // are not kept apart; they simply lower the running sum.
            _Map<double?, double?> totals = new _Map<double?, double?>();

            System.Collections.Generic.List<ICartesianSeriesView>.Enumerator seriesEnumerator = seriesViews.GetEnumerator();

            try
            {
                for (; seriesEnumerator.MoveNext();)
                {
                    pointEnumerator = seriesEnumerator.Current._filterPointViews().GetEnumerator();
                    try
                    {
                        while (pointEnumerator.MoveNext())
                        {
                            ICartesianPointView pointView = pointEnumerator.Current;

                            var xIndex = pointView._getXValueIndex();

                            // This is null when no earlier point in the bucket had this x index,
                            // so the first point at an x has no previous value.
                            double? previousValue = totals._get(xIndex);

                            double? value = pointView._value();

                            // A missing value adds nothing, but the point still gets a display
                            // value equal to the current total.
                            if (value == null)
                            {
                                value = 0;
                            }

                            // A range point always gets a numeric bottom, so the first one at an x
                            // starts from 0 instead of null.
                            if (pointView._isRangePointView() && previousValue == null) previousValue = 0;
                            pointView._setPreviousDisplayValue(previousValue);

                            // This reads the same total as previousValue; nothing has changed it
                            // since.
                            double? total = totals._get(xIndex);

                            if (total == null)
                            {
                                totals._set(xIndex, value);
                            }
                            else
                            {
                                totals._set(xIndex, (double)totals._get(xIndex) + (double)value);
                            }

                            // The value stored is the total after adding this point, e.g. 3 + 5 =
                            // 8 for the second series in the example above.
                            pointView._setDisplayValue(totals._get(xIndex));
                        }
                    }
                    finally
                    {
                        pointEnumerator.Dispose();
                    }
                }
            }
            finally
            {
                seriesEnumerator.Dispose();
            }
        }

        /// <summary>
        /// Each bucket is rescaled on its own, so the percentages of different groups or encodings
        /// are never mixed.
        /// </summary>
        public void _percentagewise
        (
            ICartesianPlotView plotView
        )
        {
            CartesianChartDefinition definition;
            System.Collections.Generic.List<CartesianChartDefinition>.Enumerator definitionEnumerator;
            definitionEnumerator = this.CollectDefinitions(plotView).GetEnumerator();
            try
            {
                for (; definitionEnumerator.MoveNext();)
                {
                    definition = definitionEnumerator.Current;
                    _percentage(definition.SeriesViews, "percentage", "previous");
                }
            }
            finally
            {
                definitionEnumerator.Dispose();
            }
        }

        /// <summary>
        /// Two passes are needed because a point's share is known only after every series at its x
        /// has been summed. The first pass adds the segment heights per x index; the second divides
        /// each point's value and previous by that sum. Example: stacked points (previous null,
        /// value 3) and (previous 3, value 8) give heights 3 and 5, so the total is 8. The first
        /// point becomes 0.375; the second gets previous 0.375 and display 1.
        /// </summary>
        protected virtual void _percentage
        (
            System.Collections.Generic.List<ICartesianSeriesView> seriesViews,
            string percentage,
            string previous
        )
        {
            System.Collections.Generic.List<ICartesianPointView>.Enumerator pointEnumerator;
            System.Collections.Generic.List<ICartesianPointView>.Enumerator pointEnumerator2;
            _Map<double?, double?> totals = new _Map<double?, double?>();

            System.Collections.Generic.List<ICartesianSeriesView>.Enumerator seriesEnumerator = seriesViews.GetEnumerator();

            try
            {
                for (; seriesEnumerator.MoveNext();)
                {
                    pointEnumerator = seriesEnumerator.Current._filterPointViews().GetEnumerator();
                    try
                    {
                        while (pointEnumerator.MoveNext())
                        {
                            ICartesianPointView pointView = pointEnumerator.Current;

                            var xIndex = pointView._getXValueIndex();

                            // A missing display value, or a missing part of one, counts as 0 here,
                            // so that point adds only the other part's magnitude to the total.
                            double previousValue = 0;
                            double value = 0;
                            INumberStackValue displayValue = pointView._getDisplayValue();

                            if (displayValue != null)
                            {
                                if (displayValue.value != null)
                                {
                                    value = (double)displayValue.value;
                                }
                                if (displayValue.previous != null)
                                {
                                    previousValue = (double)displayValue.previous;
                                }
                            }

                            // The height is the absolute gap between top and bottom, so downward
                            // segments also add to the total; e.g. previous 3 and value -1 give 4.
                            double delta = GrapeCity.DataVisualization.TypeScript.Math.abs(value - previousValue);

                            double? total = totals._get(xIndex);

                            if (total == null)
                            {
                                totals._set(xIndex, delta);
                            }
                            else
                            {
                                totals._set(xIndex, (double)total + delta);
                            }
                        }
                    }
                    finally
                    {
                        pointEnumerator.Dispose();
                    }
                }
            }
            finally
            {
                seriesEnumerator.Dispose();
            }

            // The enumerator is fetched again because the first pass ran it to the end and
            // disposed of it.
            seriesEnumerator = seriesViews.GetEnumerator();

            try
            {
                for (; seriesEnumerator.MoveNext();)
                {
                    pointEnumerator2 = seriesEnumerator.Current._filterPointViews().GetEnumerator();
                    try
                    {
                        while (pointEnumerator2.MoveNext())
                        {
                            ICartesianPointView pointView = pointEnumerator2.Current;

                            var xIndex = pointView._getXValueIndex();

                            double? total = totals._get(xIndex);

                            // Points at an x whose segments all have zero height keep their
                            // values, which avoids dividing by zero.
                            if (total == null || total == 0)
                            {
                                continue;
                            }

                            double value = 0;
                            INumberStackValue displayValue = pointView._getDisplayValue();
                            // A point with no display value is given 0, the result of 0 divided by
                            // the total.
                            if (displayValue == null)
                            {
                                pointView._setDisplayValue(value / (double)total);

                                continue;
                            }

                            if (displayValue.value != null)
                            {
                                value = (double)displayValue.value;
                            }

                            // A null previous stays null; only a numeric bottom is scaled.
                            if (displayValue.previous != null)
                            {
                                double previousValue = (double)displayValue.previous;
                                pointView._setPreviousDisplayValue(previousValue / (double)total);
                            }

                            // The value is divided by the same per-x total as its previous, so the
                            // top segment of a stack of non-negative values reaches 1.
                            pointView._setDisplayValue(value / (double)total);
                        }
                    }
                    finally
                    {
                        pointEnumerator2.Dispose();
                    }
                }
            }
            finally
            {
                seriesEnumerator.Dispose();
            }
        }

        /// <summary>
        /// A null plot view gives null; any other plot view gets this same instance, not a new
        /// layout.
        /// </summary>
        public virtual ICartesianPlotLayout buildPlotLayout
        (
            ICartesianPlotView plotView,
            System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IConfigPluginOption> pluginOptions
        )
        {
            if (plotView == null)
            {
                return null;
            }
            return this;
        }

        public IQueryInterface queryInterface
        (
            string name
        )
        {
            string interfaceName = name;

            // Matching is exact and case-sensitive. Any other name, including IQueryInterface or
            // null, falls through and gives null.
            switch (interfaceName)
            {
                case "ICartesianPlotLayout":
                case "ICartesianPlotLayoutBuilder":
                {
                    return this;
                }
            }
            return null;
        }

        /// <summary>
        /// This holds a group by reference so that many StackFilter objects built in one group can
        /// point to the same group.
        /// </summary>
        private sealed class GroupContext
        {
            public ICartesianGroupView Group;
        }

        /// <summary>
        /// It carries one series' key into Matches, because the filter call passes in only the
        /// candidate bucket.
        /// </summary>
        private sealed class StackFilter
        {
            public IValueEncodingDefinition ValueEncoding;
            public ISingleDataFieldDetailEncodingDefinition DataFieldEncoding;
            public GroupContext Context;

            internal bool Matches(CartesianChartDefinition definition)
            {
                // The casts to object force reference comparison, so two distinct encoding objects
                // with equal content still give separate buckets.
                if ((object)definition.ValueEncoding != (object)this.ValueEncoding)
                {
                    return false;
                }
                if ((object)definition.DataFieldEncoding != (object)this.DataFieldEncoding)
                {
                    return false;
                }
                return (object)definition.GroupView == (object)this.Context.Group;
            }
        }
    }
}
