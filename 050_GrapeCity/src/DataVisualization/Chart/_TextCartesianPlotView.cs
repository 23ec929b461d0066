/*
 * Lays out and draws text labels on a cartesian plot, placing each data point's measured text at
 * its position on the horizontal axis. During layout, point views from every group and series are
 * grouped first by group type and then by x dimension value. Each entry is measured, the tallest
 * entry sets a content band centred vertically in the given rectangle, and labels are then piled
 * upward for the Stack group type or placed side by side with a fixed gap otherwise. Laid-out
 * views collect in _visualViews, the content band goes to _updateRectangle, and the full rectangle
 * is kept as the background rectangle. Drawing applies the data-label text style once and then
 * renders every point view.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _TextCartesianPlotView<TOwnerView> :
        _BaseCartesianPlotView<TOwnerView, ITextCartesianGroupView, ICartesianSeriesView, ICartesianPointView>,
        ITextCartesianPlotView,
        ICartesianPlotView
        where TOwnerView : IPlotListLayoutView
    {
        /// <summary>
        /// Fixes the gap between side-by-side labels at 5, and starts the background rectangle as
        /// Rect.ReadOnlyRect until a layout pass replaces it.
        /// </summary>
        public _TextCartesianPlotView(TOwnerView layoutView, _TextCartesianPlotDefinition definition, ICartesianPlotDataModel plotData)
            : base(layoutView, definition, plotData)
        {
            this.labelGap = 5;
            this.backgroundRectangle = Rect.ReadOnlyRect;
        }
        /// <summary>
        /// Space inserted between adjacent labels of a non-stacked entry; stacked labels share one
        /// x centre, so the gap does not apply to them.
        /// </summary>
        private readonly double labelGap;
        protected override ITextCartesianGroupView _createCartesianGroupView(ICartesianGroupDataModel data)
        {
            return new _TextCartesianGroupView(this, data);
        }

        /// <summary>
        /// Holds the full rectangle from the last completed layout, not the vertically centred
        /// content band; read back through _getBackgroundRectangle.
        /// </summary>
        private IRectangle backgroundRectangle;
        public void _setBackgroundRectangle(IRectangle value)
        {
            this.backgroundRectangle = value;
        }

        /// <summary>
        /// Stored as given with no checks; null means no offset was set. _layoutContent in this
        /// class does not read this property directly.
        /// </summary>
        private System.Nullable<double> xOffsetValue;
        public System.Nullable<double> xOffset
        {
            get
            {
                return this.xOffsetValue;
            }
            set
            {
                this.xOffsetValue = value;
            }
        }

        /// <summary>
        /// Stored as given with no checks; null means no offset was set. Layout here reads the
        /// per-point yOffset and _getYOffset instead.
        /// </summary>
        private System.Nullable<double> yOffsetValue;
        public System.Nullable<double> yOffset
        {
            get
            {
                return this.yOffsetValue;
            }
            set
            {
                this.yOffsetValue = value;
            }
        }

        /// <summary>
        /// Returns false unconditionally, so the axes are never reported as swapped and layout
        /// takes x positions from the horizontal axis.
        /// </summary>
        public override bool _swapAxes()
        {
            return false;
        }

        public override void _initAxis()
        {
            var horizontalAxisView = this._horizontalAxisView();

            // When there is no horizontal axis view, the scale is left without padding.
            switch (horizontalAxisView != null)
            {
                case true:
                    // Pads the scale domain by 0.5 at each end.
                    horizontalAxisView._scaleModel._setDomainPadding(new System.Collections.Generic.List<double>() { 0.5, 0.5 });
                    break;
                case false:
                    break;
            }
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // Cleared first so a repeated layout does not keep views from the previous pass. If
            // the early return below fires, the list stays empty.
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.setLength<IView>(this._visualViews, 0);
            var coordinateSystemView = base._getLayoutView()._coordinateSystemView(this._definition.coordinateSystemDefinition);

            // Requires a text-categories coordinate system. Otherwise nothing is laid out, and
            // neither the content rectangle nor the background rectangle is updated.
            if (coordinateSystemView == null || !(coordinateSystemView is ITextCategoriesCoordinateSystemView))
            {
                return;
            }

            var horizontalAxisView = this._horizontalAxisView();
            // Matching uses the group type only, so every series across all groups with the same
            // type lands in one shared stack.
            var stacks = new System.Collections.Generic.List<l>();

            foreach (ITextCartesianGroupView groupView in this._groupViews)
            {
                foreach (ICartesianSeriesView seriesView in groupView._getCartesianSeriesViews())
                {
                    GroupMatcher groupMatcher = new GroupMatcher();
                    IDetailValue detailValue = seriesView._getCartesianSeriesDataModel()._detailValue();
                    // A series without a detail value is treated as Cluster, so its labels are
                    // placed side by side rather than stacked.
                    groupMatcher.groupType = detailValue == null
                        ? GrapeCity.DataVisualization.Options.Group.Cluster
                        : detailValue._definition()._group;

                    int stackIndex = _NativeExtension._findIndex<l>(stacks, new System.Predicate<l>(groupMatcher.Matches));
                    l stack;

                    if (stackIndex != -1)
                    {
                        stack = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<l>(stacks, stackIndex);
                    }
                    else
                    {
                        // A stack is created the first time a group type appears, and it receives
                        // the current minimum x spacing from _minWidthInValues.
                        stack = new l(this._minWidthInValues(), groupMatcher.groupType, new System.Collections.Generic.List<m>());
                        GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<l>(stacks, new l[] { stack });
                    }

                    foreach (ICartesianPointView pointView in seriesView._getCartesianPointViews())
                    {
                        DimensionMatcher dimensionMatcher = new DimensionMatcher();
                        _TextCartesianPointView textPointView = pointView as _TextCartesianPointView;
                        dimensionMatcher.dimensionValue = textPointView._getXDimensionValue();
                        // Entries match by reference identity of the x dimension value (see
                        // DimensionMatcher), so points sharing one dimension object collect into
                        // one entry in series order.
                        int entryIndex = _NativeExtension._findIndex<m>(stack.d(), new System.Predicate<m>(dimensionMatcher.Matches));

                        if (entryIndex != -1)
                        {
                            var existingEntry = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<m>(stack.d(), entryIndex);
                            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<_TextCartesianPointView>(existingEntry.e(), new _TextCartesianPointView[] { textPointView });
                            continue;
                        }

                        var newEntry = new m(dimensionMatcher.dimensionValue, new System.Collections.Generic.List<_TextCartesianPointView>() { textPointView }, new System.Collections.Generic.List<ISize>());
                        GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<m>(stack.d(), new m[] { newEntry });
                    }
                }
            }

            // First pass: measures every label and finds the tallest entry. Stacked entries add
            // their heights and others take the maximum; for example, heights 10 and 12 give 22
            // when stacked and 12 when clustered.
            double maxHeight = 0;

            foreach (l stack in stacks)
            {
                foreach (m entry in stack.d())
                {
                    double entryHeight = 0;

                    foreach (_TextCartesianPointView textPointView in entry.e())
                    {
                        // Measured against an unbounded size, so each label reports its natural
                        // size.
                        ISize size = textPointView._measure(render, new Size(System.Double.MaxValue, System.Double.MaxValue))._size;

                        if (stack.e() == GrapeCity.DataVisualization.Options.Group.Stack)
                        {
                            entryHeight += size.height;
                        }
                        else
                        {
                            entryHeight = System.Math.Max(entryHeight, size.height);
                        }

                        // Sizes are appended in the same order as the entry's point views are
                        // iterated, so the second pass pairs each view with its own size by index.
                        GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<ISize>(entry.d(), new ISize[] { size });
                    }

                    maxHeight = System.Math.Max(maxHeight, entryHeight);
                }
            }

            // Example: rectangle top 0, height 100 and maxHeight 30 give a content band from 35 to
            // 65, centring all labels vertically as a block.
            IRectangle contentRectangle = rectangle.clone();
            contentRectangle.top += (contentRectangle.height - maxHeight) / 2;
            contentRectangle.height = maxHeight;
            System.Nullable<double> plotYOffset = this._getYOffset();
            // Plot-wide fallback used when a point has no yOffset of its own. Offsets are
            // subtracted from y, so a positive value moves a label upward.
            double defaultYOffset = plotYOffset.HasValue ? plotYOffset.Value : 0;

            foreach (l stack in stacks)
            {
                foreach (m entry in stack.d())
                {
                    var pointViews = entry.e();

                    if (pointViews.Count <= 0)
                    {
                        continue;
                    }

                    var firstPointView = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<_TextCartesianPointView>(pointViews, 0);
                    var firstGroupView = firstPointView._getCartesianSeriesView()._getCartesianGroupView();
                    // The x position comes from the entry's first point only. Entries whose x is
                    // missing or NaN are skipped, and their views are not added to _visualViews.
                    System.Nullable<double> xValue = horizontalAxisView._scaleModel._value(firstGroupView._getXScaleValue(firstPointView));

                    if (!xValue.HasValue || System.Double.IsNaN(xValue.Value))
                    {
                        continue;
                    }

                    // Labels start at the bottom of the content band and grow upward.
                    IPoint position = new Point(xValue.Value, contentRectangle.bottom);

                    if (stack.e() == GrapeCity.DataVisualization.Options.Group.Stack)
                    {
                        // Each label is centred on x and sits on top of the previous one. Example:
                        // bottom 200, heights 10 then 12, yOffset 0; the first label spans 190 to
                        // 200, position.y becomes 190, and the second spans 178 to 190.
                        for (int index = 0; index < pointViews.Count; index++)
                        {
                            var pointView = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<_TextCartesianPointView>(pointViews, index);
                            System.Nullable<double> pointYOffset = pointView.yOffset;
                            double yOffset = pointYOffset.HasValue ? pointYOffset.Value : defaultYOffset;
                            ISize size = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<ISize>(entry.d(), index);
                            pointView._layout(render, new Rect(position.x - size.width / 2, position.y - size.height - yOffset, size.width, size.height), context);
                            // Only the measured height moves the base, so a per-point yOffset
                            // shifts a single label without moving the labels above it.
                            position.y -= size.height;
                            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IView>(this._visualViews, new IView[] { pointView });
                        }
                    }
                    else
                    {
                        double totalWidth = 0;
                        double maxLabelHeight = 0;

                        for (int index = 0; index < pointViews.Count; index++)
                        {
                            ISize size = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<ISize>(entry.d(), index);
                            totalWidth += size.width;
                            maxLabelHeight = System.Math.Max(maxLabelHeight, size.height);
                        }

                        // Example: widths 20 and 30 with gap 5 give totalWidth 55. The row then
                        // runs from x − 27.5 to x + 27.5, and the second label starts at x − 2.5.
                        totalWidth += (pointViews.Count - 1) * this.labelGap;
                        double left = position.x - totalWidth / 2;

                        for (int index = 0; index < pointViews.Count; index++)
                        {
                            var pointView = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<_TextCartesianPointView>(pointViews, index);
                            System.Nullable<double> pointYOffset = pointView.yOffset;
                            double yOffset = pointYOffset.HasValue ? pointYOffset.Value : defaultYOffset;
                            ISize size = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<ISize>(entry.d(), index);
                            // Each label is centred vertically in a band as tall as the tallest
                            // label, resting on the bottom. With bottom 200, band 12 and height 8,
                            // the top is 200 − 12 + 2 = 190, before yOffset is subtracted.
                            pointView._layout(render, new Rect(left, position.y - maxLabelHeight + (maxLabelHeight - size.height) / 2 - yOffset, size.width, size.height), context);
                            left += size.width + this.labelGap;
                            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IView>(this._visualViews, new IView[] { pointView });
                        }
                    }
                }
            }

            // The centred content band, not the full rectangle, becomes this view's rectangle.
            this._updateRectangle(contentRectangle);
            this._setBackgroundRectangle(rectangle);
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            render.beginTransform();
            // Sets the text style once for all labels, after beginTransform and before any point
            // renders. The loop covers every point view of every series, not only those in
            // _visualViews.
            _OptionUtility._applyTextStyleOption(render, this._dataPointDataLabelOption().textStyle);

            foreach (ITextCartesianGroupView groupView in this._groupViews)
            {
                foreach (ICartesianSeriesView seriesView in groupView._getCartesianSeriesViews())
                {
                    foreach (ICartesianPointView pointView in seriesView._getCartesianPointViews())
                    {
                        pointView._render(render, context);
                    }
                }
            }

            render.restoreTransform();
        }
        /// <summary>
        /// Walks all point views in group, series and point order and returns the smallest gap
        /// between consecutive x scale values, or NaN when no gap can be computed. The first point
        /// has no predecessor, so its gap is twice its distance from the axis minimum, counted only
        /// when x is above that minimum. Example: minimum 0 and values 1, 2, 4 give gaps 2, 1, 2,
        /// so the result is 1.
        /// </summary>
        protected double _minWidthInValues()
        {
            double minWidth = System.Double.NaN;
            _TextCartesianPointView previousPointView = null;

            foreach (ITextCartesianGroupView groupView in this._groupViews)
            {
                foreach (ICartesianSeriesView seriesView in groupView._getCartesianSeriesViews())
                {
                    foreach (ICartesianPointView pointView in seriesView._getCartesianPointViews())
                    {
                        var textPointView = pointView as _TextCartesianPointView;
                        double width = System.Double.NaN;
                        System.Nullable<double> xScaleValue = groupView._getXScaleValue(textPointView);
                        // A missing scale value counts as 0, and so does a missing axis minimum
                        // below.
                        double x = xScaleValue.HasValue ? xScaleValue.Value : 0;

                        // previousPointView carries over across series and groups, but its scale
                        // value is read through the current groupView.
                        if (previousPointView != null)
                        {
                            System.Nullable<double> previousScaleValue = groupView._getXScaleValue(previousPointView);
                            double previousX = previousScaleValue.HasValue ? previousScaleValue.Value : 0;
                            width = System.Math.Abs(x - previousX);
                        }
                        else
                        {
                            System.Nullable<double> axisMinimum = this._horizontalAxisView()._scaleModel._minimum;
                            double minimum = axisMinimum.HasValue ? axisMinimum.Value : 0;

                            if (x > minimum)
                            {
                                width = (x - minimum) * 2;
                            }
                        }

                        if (!System.Double.IsNaN(width))
                        {
                            if (System.Double.IsNaN(minWidth) || minWidth > width)
                            {
                                minWidth = width;
                            }
                        }

                        previousPointView = textPointView;
                    }
                }
            }
            return minWidth;
        }

        public ITextCartesianGroupView[] _getTextCartesianGroupViews()
        {
            // Exposes the group views as an array for callers outside the layout code.
            return GrapeCity.DataVisualization.TypeScript.ArrayExtension.toArray<ITextCartesianGroupView>(this._groupViews);
        }

        public IRectangle _getBackgroundRectangle()
        {
            return this.backgroundRectangle;
        }
        /// <summary>
        /// Predicate holder for _findIndex: a stack matches when its group type equals groupType,
        /// which must be set before the predicate is used.
        /// </summary>
        private sealed class GroupMatcher
        {
            public GrapeCity.DataVisualization.Options.Group groupType;
            internal bool Matches(l stack)
            {
                return stack.e() == groupType;
            }
        }
        /// <summary>
        /// Compares by reference through object casts, bypassing any overloaded equality, so only
        /// the same dimension value instance matches.
        /// </summary>
        private sealed class DimensionMatcher
        {
            public IDimensionValue dimensionValue;
            internal bool Matches(m entry)
            {
                return (object)entry.f() == (object)this.dimensionValue;
            }
        }
    }
}
