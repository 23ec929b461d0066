/*
 * Lays out and draws a cartesian plot whose points are text labels placed along the horizontal
 * axis. _layoutContent first gathers every series into bands keyed by the group option of its
 * detail value. Within each band it collects point views that share the same x dimension value
 * object. It then measures every label, centres the tallest resulting row vertically in the given
 * rectangle, and places each band's labels at its x position: stacked upward for Stack, side by
 * side with fixed spacing otherwise. _drawView renders all point views under the data label text
 * style, and _initAxis pads the horizontal scale domain.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    public class _TextCartesianPlotView<TOwnerView> : _BaseCartesianPlotView<TOwnerView, ITextCartesianGroupView, ICartesianSeriesView, ICartesianPointView>, ITextCartesianPlotView
        where TOwnerView : IPlotListLayoutView
    {
        /// <summary>
        /// Gap added between neighbouring labels when a non-stack member lays them out side by
        /// side; it counts once per gap, not per label.
        /// </summary>
        private readonly double _pointSpacing = 5.0;
        public _TextCartesianPlotView(TOwnerView layoutView, _TextCartesianPlotDefinition definition, ICartesianPlotDataModel plotData)
          : base(layoutView, definition, plotData)
        {
            // Placeholder until the first successful _layoutContent replaces it with the full
            // layout rectangle.
            this._backgroundRectangle = Rect.ReadOnlyRect;
        }
        /// <summary>
        /// Creates group views of the text-specific type, which is why _groupViews holds
        /// ITextCartesianGroupView entries.
        /// </summary>
        protected override ITextCartesianGroupView _createCartesianGroupView(ICartesianGroupDataModel data)
        {
            return new _TextCartesianGroupView(this, data);
        }
        private IRectangle _backgroundRectangle;
        /// <summary>
        /// Written at the end of _layoutContent with the unshrunk layout rectangle, while the
        /// plot's own rectangle is narrowed to the label band.
        /// </summary>
        public void _setBackgroundRectangle(IRectangle value)
        {
            this._backgroundRectangle = value;
        }
        private double? _xOffset;
        public double? xOffset
        {
            get
            {
                return this._xOffset;
            }
            set
            {
                this._xOffset = value;
            }
        }

        private double? _yOffset;
        public double? yOffset
        {
            get
            {
                return this._yOffset;
            }
            set
            {
                this._yOffset = value;
            }
        }
        /// <summary>
        /// Always reports unswapped axes, so x positions in layout come from the horizontal axis.
        /// </summary>
        public override bool _swapAxes()
        {
            return false;
        }

        /// <summary>
        /// Sets a domain padding of 0.5 at each end of the horizontal scale; nothing happens when
        /// there is no horizontal axis.
        /// </summary>
        public override void _initAxis()
        {
            IAxisView horizontalAxis = _horizontalAxisView();
            if (horizontalAxis != null)
            {
                horizontalAxis._scaleModel._setDomainPadding(new List<double>() {
                                                                                 0.5,
                                                                                 0.5
                                                                                 });
            }
        }
        /// <summary>
        /// Works in three passes over the same data: group point views into bands and members,
        /// measure every label and find the tallest member, then place each label and register it
        /// in _visualViews.
        /// </summary>
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // Cleared first so repeated layouts rebuild the visual list instead of accumulating
            // the same point views again.
            this._visualViews.setLength(0.0);
            ICoordinateSystemView coordinateSystemView = this._getLayoutView()._coordinateSystemView(this._definition.coordinateSystemDefinition);
            // Outside a text-categories coordinate system the method returns early, leaving
            // _visualViews empty and the plot and background rectangles unchanged.
            if (!(coordinateSystemView is ITextCategoriesCoordinateSystemView))
            {
                return;
            }
            IAxisView horizontalAxis = this._horizontalAxisView();
            // One entry per distinct group option, shared across all group views, so series from
            // different group views with the same option end up in one band.
            List<GroupedSeries> groupedSeries = new List<GroupedSeries>();
            List<ITextCartesianGroupView>.Enumerator groupViewsEnumerator = this._groupViews.GetEnumerator();
            try
            {
                while (groupViewsEnumerator.MoveNext())
                {
                    ITextCartesianGroupView groupView = groupViewsEnumerator.Current;
                    List<ICartesianSeriesView>.Enumerator seriesViewsEnumerator = groupView._getCartesianSeriesViews().GetEnumerator();
                    try
                    {
                        while (seriesViewsEnumerator.MoveNext())
                        {
                            ICartesianSeriesView seriesView = seriesViewsEnumerator.Current;
                            GroupMatcher groupMatcher = new GroupMatcher();

                            IDetailValue detailValue = seriesView._getCartesianSeriesDataModel()._detailValue();
                            // A series without a detail value is treated as Cluster.
                            groupMatcher.GroupOption = detailValue != null
                                ? detailValue._definition()._group
                                : GrapeCity.DataVisualization.Options.Group.Cluster;
                            int seriesIndex = _NativeExtension._findIndex<GroupedSeries>(groupedSeries, new System.Predicate<GroupedSeries>(groupMatcher.MatchesGroup));
                            GroupedSeries curBand;
                            if (seriesIndex == -1)
                            {
                                // Each new band gets the minimum spacing from _minWidthInValues,
                                // recomputed per band; the labels start empty and are filled as
                                // points arrive.
                                curBand = new GroupedSeries(_minWidthInValues(), groupMatcher.GroupOption, new List<LabelLayoutData>());
                                groupedSeries.push(new GroupedSeries[1]
                                       {
                                           curBand
                                       });
                            }
                            else
                            {
                                curBand = groupedSeries.get(seriesIndex);
                            }
                            List<ICartesianPointView>.Enumerator pointViewsEnumerator = seriesView._getCartesianPointViews().GetEnumerator();
                            try
                            {
                                while (pointViewsEnumerator.MoveNext())
                                {
                                    XValueMatcher xValueMatcher = new XValueMatcher();
                                    _TextCartesianPointView textPointView = pointViewsEnumerator.Current as _TextCartesianPointView;
                                    xValueMatcher.XValue = textPointView._getXDimensionValue();
                                    // Matching is by object identity (see XValueMatcher), so two
                                    // equal x values held in distinct objects form separate
                                    // members.
                                    int memberIndex = _NativeExtension._findIndex<LabelLayoutData>(curBand.Members, new System.Predicate<LabelLayoutData>(xValueMatcher.MatchesXValue));
                                    if (memberIndex == -1)
                                    {
                                        // A member starts with its first point view and an empty
                                        // size list that the measure pass fills.
                                        LabelLayoutData newMember = new LabelLayoutData(xValueMatcher.XValue, new List<_TextCartesianPointView>() {
                                                                                                    textPointView
                                                                                                    }, new List<ISize>());
                                        curBand.Members.push(new LabelLayoutData[1] {
                                                                    newMember
                                                                    });
                                    }
                                    else
                                    {
                                        LabelLayoutData existingMember = curBand.Members.get(memberIndex);
                                        existingMember.TextPointViews.push(new _TextCartesianPointView[1]
                                                     {
                                                         textPointView
                                                     });
                                    }
                                }
                            }
                            finally { pointViewsEnumerator.Dispose(); }
                        }
                    }
                    finally { seriesViewsEnumerator.Dispose(); }
                }
            }
            finally { groupViewsEnumerator.Dispose(); }

            // Height of the tallest member across all bands, used to size the label band.
            double totalHeight = 0.0;
            List<GroupedSeries>.Enumerator measureEnumerator = groupedSeries.GetEnumerator();
            try
            {
                while (measureEnumerator.MoveNext())
                {
                    GroupedSeries series = measureEnumerator.Current;
                    List<LabelLayoutData>.Enumerator membersEnumerator = series.Members.GetEnumerator();
                    try
                    {
                        while (membersEnumerator.MoveNext())
                        {
                            LabelLayoutData member = membersEnumerator.Current;
                            double memberHeight = 0.0;
                            List<_TextCartesianPointView>.Enumerator textPointViewsEnumerator = member.TextPointViews.GetEnumerator();
                            try
                            {
                                while (textPointViewsEnumerator.MoveNext())
                                {
                                    // Measured against an unbounded size so each label reports its
                                    // natural size.
                                    ISize size = textPointViewsEnumerator.Current._measure(render, new Size(double.MaxValue, double.MaxValue)).Size;
                                    // Stacked labels add their heights, others take the tallest;
                                    // labels of heights 12 and 14 give 26 for Stack and 14
                                    // otherwise.
                                    if (series.Group == GrapeCity.DataVisualization.Options.Group.Stack)
                                    {
                                        memberHeight += size.height;
                                    }
                                    else
                                    {
                                        memberHeight = TypeScript.Math.Max(memberHeight, size.height);
                                    }
                                    // Sizes are appended in the same order as TextPointViews, so
                                    // index i in the placement pass pairs each view with its own
                                    // size.
                                    member.Sizes.push(new ISize[1]
                                                       {
                                                           size
                                                       });
                                }
                            }
                            finally { textPointViewsEnumerator.Dispose(); }
                            // Only the per-member height is compared here; members in different
                            // bands are not summed.
                            totalHeight = TypeScript.Math.Max(totalHeight, memberHeight);
                        }
                    }
                    finally { membersEnumerator.Dispose(); }
                }
            }
            finally { measureEnumerator.Dispose(); }

            // Centres a band of totalHeight in the layout rectangle: top 0 and height 100 with
            // totalHeight 26 give top 37, height 26 and bottom 63.
            IRectangle r1 = rectangle.clone();
            r1.top += (r1.height - totalHeight) / 2.0;
            r1.height = totalHeight;
            // Plot-wide y offset, defaulting to 0; a point view's own yOffset overrides it below.
            double? yOffset = this._getYOffset();
            double defaultYOffset = yOffset.HasValue ? yOffset.Value : 0.0;

            List<GroupedSeries>.Enumerator layoutEnumerator = groupedSeries.GetEnumerator();
            try
            {
                while (layoutEnumerator.MoveNext())
                {
                    GroupedSeries series = layoutEnumerator.Current;
                    List<LabelLayoutData>.Enumerator membersEnumerator = series.Members.GetEnumerator();
                    try
                    {
                        while (membersEnumerator.MoveNext())
                        {
                            LabelLayoutData member = membersEnumerator.Current;
                            List<_TextCartesianPointView> pointViews = member.TextPointViews;
                            // Members without point views are skipped.
                            if (pointViews.Count <= 0)
                            {
                                continue;
                            }
                            _TextCartesianPointView firstPointView = pointViews.get(0);
                            ICartesianGroupView firstGroupView = firstPointView._getCartesianSeriesView()._getCartesianGroupView();
                            // The member's x position comes from its first point view's x scale
                            // value, passed through the horizontal scale model.
                            double? xValue = horizontalAxis._scaleModel._value(firstGroupView._getXScaleValue(firstPointView));
                            // A missing or NaN position skips the member, so its labels are
                            // neither laid out nor added to _visualViews.
                            if (!xValue.HasValue || TypeScript.Functions.isNaN(xValue))
                            {
                                continue;
                            }
                            // Labels are anchored at the band bottom and positioned upward from
                            // there by subtracting heights and offsets from y.
                            IPoint position = new Point((double)xValue.Value, r1.bottom);
                            if (series.Group == GrapeCity.DataVisualization.Options.Group.Stack)
                            {
                                // Each label is centred on x with its bottom at the running
                                // position minus its offset. With bottom 63, heights 12 and 14 and
                                // offset 0, the tops are 51 and 37.
                                for (int i = 0; i < pointViews.Count; i++)
                                {
                                    _TextCartesianPointView pointView = pointViews.get(i);
                                    double? pointYOffset = pointView.yOffset;
                                    double offset = pointYOffset.HasValue ? pointYOffset.Value : defaultYOffset;
                                    ISize size = member.Sizes.get(i);
                                    pointView._layout(render, new Rect(position.x - size.width / 2.0, position.y - size.height - offset, size.width, size.height), context);
                                    // Moves the anchor up by the label's height only, so an offset
                                    // shifts that one label and not the ones stacked above it.
                                    position.y -= size.height;
                                    _visualViews.push(new IView[1]
                                                      {
                                                          pointView
                                                      });
                                }
                            }
                            else
                            {
                                // Total row width is the sum of label widths plus one spacing per
                                // gap: widths 20 and 30 give 55, so the row starts at x minus
                                // 27.5.
                                double width = 0.0;
                                double height = 0.0;
                                for (int i = 0; i < pointViews.Count; i++)
                                {
                                    ISize size = member.Sizes.get(i);
                                    width += size.width;
                                    height = TypeScript.Math.Max(height, size.height);
                                }
                                // With a single label the spacing term is zero and the label is
                                // simply centred on x.
                                width += (pointViews.Count - 1) * _pointSpacing;
                                double left = position.x - width / 2.0;
                                for (int i = 0; i < pointViews.Count; i++)
                                {
                                    _TextCartesianPointView pointView = pointViews.get(i);
                                    double? pointYOffset = pointView.yOffset;
                                    double offset = pointYOffset.HasValue ? pointYOffset.Value : defaultYOffset;
                                    ISize size = member.Sizes.get(i);
                                    // Each label is centred vertically in a row as tall as its
                                    // tallest label, ending at the band bottom. For heights 10 and
                                    // 14 the shorter one sits 2 units below the row top.
                                    pointView._layout(render, new Rect(left, position.y - height + (height - size.height) / 2.0 - offset, size.width, size.height), context);
                                    // Advances past the label and one gap: with widths 20 and 30
                                    // the second label starts at x minus 27.5 plus 25.
                                    left += size.width + _pointSpacing;
                                    _visualViews.push(new IView[1]
                                                      {
                                                          pointView
                                                      });
                                }
                            }
                        }
                    }
                    finally { membersEnumerator.Dispose(); }
                }
            }
            finally { layoutEnumerator.Dispose(); }
            // The plot rectangle becomes the centred label band, while the background keeps the
            // whole rectangle passed in.
            this._updateRectangle(r1);
            this._setBackgroundRectangle(rectangle);
        }
        /// <summary>
        /// Applies the data label text style once, then renders every point view of every series
        /// between beginTransform and restoreTransform. This walks _groupViews directly, so it also
        /// reaches point views that layout skipped for a missing x position.
        /// </summary>
        protected override void _drawView(IRender render, IRenderContext context)
        {
            render.beginTransform();
            GrapeCity.DataVisualization.Chart._OptionUtility._applyTextStyleOption(render, this._dataPointDataLabelOption().textStyle);
            List<ITextCartesianGroupView>.Enumerator groupViewsEnumerator = _groupViews.GetEnumerator();
            try
            {
                while (groupViewsEnumerator.MoveNext())
                {
                    ITextCartesianGroupView groupView = groupViewsEnumerator.Current;

                    List<ICartesianSeriesView>.Enumerator seriesViewsEnumerator = groupView._getCartesianSeriesViews().GetEnumerator();
                    try
                    {
                        while (seriesViewsEnumerator.MoveNext())
                        {
                            ICartesianSeriesView seriesView = seriesViewsEnumerator.Current;
                            List<ICartesianPointView>.Enumerator pointViewsEnumerator = seriesView._getCartesianPointViews().GetEnumerator();
                            try
                            {
                                while (pointViewsEnumerator.MoveNext())
                                {
                                    ICartesianPointView pointView = pointViewsEnumerator.Current;
                                    pointView._render(render, context);
                                }
                            }
                            finally { pointViewsEnumerator.Dispose(); }
                        }
                    }
                    finally { seriesViewsEnumerator.Dispose(); }
                }
            }
            finally { groupViewsEnumerator.Dispose(); }
            render.restoreTransform();
        }
        /// <summary>
        /// Walks all point views in order across groups and series and returns the smallest x scale
        /// distance between consecutive ones, or NaN when no distance was found. The first point
        /// instead uses twice its distance above the axis minimum, and only if it lies above that
        /// minimum. Missing x values count as 0. With minimum 0 and values 1, 3 and 4 the
        /// candidates are 2, 2 and 1, so the result is 1.
        /// </summary>
        protected double _minWidthInValues()
        {
            double minWidth = double.NaN;
            _TextCartesianPointView lastPoint = null;
            List<ITextCartesianGroupView>.Enumerator groupViewsEnumerator = _groupViews.GetEnumerator();
            try
            {
                while (groupViewsEnumerator.MoveNext())
                {
                    ITextCartesianGroupView groupView = groupViewsEnumerator.Current;
                    List<ICartesianSeriesView>.Enumerator seriesViewsEnumerator = groupView._getCartesianSeriesViews().GetEnumerator();
                    try
                    {
                        while (seriesViewsEnumerator.MoveNext())
                        {
                            ICartesianSeriesView seriesView = seriesViewsEnumerator.Current;
                            List<ICartesianPointView>.Enumerator pointViewsEnumerator = seriesView._getCartesianPointViews().GetEnumerator();
                            try
                            {
                                while (pointViewsEnumerator.MoveNext())
                                {
                                    _TextCartesianPointView textPointView = pointViewsEnumerator.Current as _TextCartesianPointView;
                                    double width = double.NaN;
                                    // Reading lastPoint's value further down also goes through the
                                    // current group view, not the group view lastPoint came from.
                                    double? currentXValue = groupView._getXScaleValue(textPointView);
                                    double currentValue = currentXValue.HasValue ? currentXValue.Value : 0.0;

                                    if (lastPoint != null)
                                    {
                                        double? lastXValue = groupView._getXScaleValue(lastPoint);
                                        double lastValue = lastXValue.HasValue ? lastXValue.Value : 0.0;
                                        width = TypeScript.Math.abs(currentValue - lastValue);
                                    }
                                    else
                                    {
                                        // A null axis minimum is treated as 0.
                                        double? minimum = _horizontalAxisView()._scaleModel._minimum;
                                        double minimumValue = minimum.HasValue ? minimum.Value : 0.0;
                                        if (currentValue > minimumValue)
                                        {
                                            width = (currentValue - minimumValue) * 2.0;
                                        }
                                    }
                                    // NaN widths, such as a first point at or below the minimum,
                                    // never replace the running minimum.
                                    if (!TypeScript.Functions.isNaN(width) && (TypeScript.Functions.isNaN(minWidth) || minWidth > width))
                                    {
                                        minWidth = width;
                                    }
                                    // Carried across series and group views, so the distance can
                                    // be measured between points of different series.
                                    lastPoint = textPointView;
                                }
                            }
                            finally { pointViewsEnumerator.Dispose(); }
                        }
                    }
                    finally { seriesViewsEnumerator.Dispose(); }
                }
            }
            finally { groupViewsEnumerator.Dispose(); }
            return minWidth;
        }
        /// <summary>
        /// Returns the group views as an array.
        /// </summary>
        public ITextCartesianGroupView[] _getTextCartesianGroupViews()
        {
            return _groupViews.toArray();
        }
        public IRectangle _getBackgroundRectangle()
        {
            return this._backgroundRectangle;
        }

        /// <summary>
        /// Holds the group option to search for, so its method can be passed as a Predicate to
        /// _findIndex.
        /// </summary>
        private sealed class GroupMatcher
        {
            public GrapeCity.DataVisualization.Options.Group GroupOption;
            internal bool MatchesGroup(GroupedSeries series)
            {
                return series.Group == this.GroupOption;
            }

        }

        /// <summary>
        /// Holds the x dimension value to search for in a band's members, for use as a _findIndex
        /// predicate.
        /// </summary>
        private sealed class XValueMatcher
        {
            public IDimensionValue XValue;
            internal bool MatchesXValue(LabelLayoutData member)
            {
                // The casts to object force reference comparison, so any overloaded equality on
                // the dimension value type is bypassed.
                return (object)member.DimensionValue == (object)this.XValue;
            }

        }
    }
}
