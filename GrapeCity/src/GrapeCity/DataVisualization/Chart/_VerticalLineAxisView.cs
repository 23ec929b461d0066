/*
 * Lays out a vertical axis of a cartesian chart by letting each layout step (line, ticks, labels,
 * group labels, unit label) call its base step and then take its width from the shared rectangle,
 * so the next step receives only the space left over. When the axis or its labels sit on the far
 * side, the rectangle's left edge also moves right past the consumed width. It builds category
 * value views as horizontal bands across the plot area, one per data tick, each holding the point
 * views whose x-scale value equals that tick. The clip rectangle covers the rotated label bounds,
 * the unit label and the top and bottom margins recorded by _setMargin.
 */
#pragma warning disable CS0436
#pragma warning disable CS8669
#nullable enable
namespace GrapeCity.DataVisualization.Chart {
    using GrapeCity.DataVisualization.TypeScript;
    using GrapeCity.DataVisualization.Options;

    public class _VerticalLineAxisView<TCoordinateSystemView> : _BaseLineAxisView<TCoordinateSystemView> where TCoordinateSystemView : ICoordinateSystemView {
        public _VerticalLineAxisView(TCoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition): base(coordinateSystemView, axisDefinition) { }

        protected override string _createIdentityContent() {
            // Inside a cartesian view the identity is a hash of "vertical" plus this axis's index
            // among the vertical axis views, so the second vertical axis hashes "vertical1"; any
            // other owner uses the base identity.
            if ((object)_ownerView is ICartesianCoordinateSystemView cartesianView) {
                var index = cartesianView._getVerticalAxisViews().indexOf(this).toString();
                return _Util.HashCode(("vertical" + index));
            }
            return base._createIdentityContent();
        }

        protected override IGridLineView _createGridLineView(double tick, bool isMajor, IPoint startPoint, IPoint endPoint) {
            // A vertical axis draws its grid lines horizontally across the plot.
            return new _HorizontalLineGridLineView(this, tick, isMajor, startPoint, endPoint);
        }

        public override IShape _shape() {
            var layoutRectangle = this._rectangle();
            return new _RectangleShape(layoutRectangle.center.x, layoutRectangle.center.y, layoutRectangle.width, layoutRectangle.height, 0);
        }

        protected override void _layoutLineView(IRender render, IRectangle rectangle, IRenderContext context) {
            base._layoutLineView(render, rectangle, context);
            // Without a line view the rectangle stays unchanged.
            if (_lineView == null) {
                return;
            }
            var width = _lineView._getWidth();
            rectangle.width -= width;
            if (_position() == AxisPosition.Far) {
                rectangle.left += width;
            }
        }

        protected override void _layoutTickViews(IRender render, IRectangle rectangle, IRenderContext context) {
            base._layoutTickViews(render, rectangle, context);
            var width = _measureTicks(render, rectangle.size);
            rectangle.width -= width;
            if (_position() == AxisPosition.Far) {
                rectangle.left += width;
            }
        }

        protected override void _layoutLabelViews(IRender render, IRectangle rectangle, IRenderContext context) {
            base._layoutLabelViews(render, rectangle, context);
            // Labels count as near only when the axis is Near and the label setting is not Far; a
            // Far label setting puts them on the far side wherever the axis is.
            var isNearPosition = _position() == AxisPosition.Near;
            var labels = _labels();
            if (labels == AxisPosition.Far) {
                isNearPosition = false;
            }
            // The last entry in the list holds the tick-label extent; the earlier entries belong
            // to group labels. Although named heights, these values are taken from the rectangle's
            // width here.
            var labelHeight = _axisLabelHeightList.get(_axisLabelHeightList.Count - 1);
            rectangle.width -= labelHeight;
            if (!isNearPosition) {
                rectangle.left += labelHeight;
            }
        }

        protected override void _layoutGroupLabelViews(IRender render, IRectangle rectangle, IRenderContext context) {
            base._layoutGroupLabelViews(render, rectangle, context);
            var isNearPosition = _position() == AxisPosition.Near;
            var labels = _labels();
            if (labels == AxisPosition.Far) {
                isNearPosition = false;
            }
            var accHeight = 0d;
            // Sums every entry except the last, so heights [10, 12, 20] give 22 for the group
            // labels, while the 20 is used by _layoutLabelViews.
            for (var labelCount = 0; labelCount < _axisLabelHeightList.Count - 1; labelCount++) {
                accHeight += _axisLabelHeightList.get(labelCount);
            }
            rectangle.width -= accHeight;
            if (!isNearPosition) {
                rectangle.left += accHeight;
            }
        }

        protected override void _layoutUnitLabelView(IRender render, IRectangle rectangle, IRenderContext context) {
            var unitLabelView = this._unitLabelView();
            if (unitLabelView == null) {
                return;
            }
            // The unit label sits at the right edge when labels are near, and at the left edge
            // otherwise.
            var rightAlign = _position() == AxisPosition.Near;
            var labels = _labels();
            if (labels == AxisPosition.Far) {
                rightAlign = false;
            }
            // Works on a copy, so the shared rectangle changes only through the explicit width
            // deduction below.
            var rectUnit = rectangle.clone();
            var unitSize = unitLabelView._measure(render, rectUnit.size).Size;
            if (rightAlign) {
                // For example, right 80 and a unit width of 15 place the label at left 65 with
                // width 15.
                rectUnit.left = rectUnit.right - unitSize.width;
            }
            rectUnit.width = unitSize.width;
            unitLabelView._layout(render, rectUnit, context);
            rectangle.width -= unitSize.width;
            if (!rightAlign) {
                rectangle.left += unitSize.width;
            }
        }

        protected override IRectangle _setMargin() {
            var margin = base._setMargin();
            // Any overhang of the base margin above or below this axis's rectangle is stored, and
            // _getClipRectangle later adds it. For example, a margin top of 5 with the rectangle
            // top at 20 stores a top margin of 15.
            if (margin.top < _rectangle().top) {
                _setTopMargin(_rectangle().top - margin.top);
            }
            if (margin.bottom > _rectangle().bottom) {
                _setBottomMargin(margin.bottom - _rectangle().bottom);
            }
            return margin;
        }

        protected override global::System.Collections.Generic.List<ICategoryValueView> _createCategoryValueViews(IOrdinalAxisScale scale) {
            var categoryValueViews = new global::System.Collections.Generic.List<ICategoryValueView>();
            var plotRect = _plotRect();
            // Without a plot rectangle there is nothing to size the bands from, so the list comes
            // back empty.
            if (plotRect == null) {
                return categoryValueViews;
            }
            var range = scale.niceMax() - scale.niceMin();
            // A zero or negative nice range falls back to the number of data ticks; with no ticks
            // the list is empty.
            if (range <= 0) {
                if (scale._dataTicks().Count <= 0) {
                    return categoryValueViews;
                }
                range = scale._dataTicks().Count;
            }
            var axisLeft = plotRect.left;
            var bandWidth = plotRect.width;
            foreach (var tick in scale._dataTicks()) {
                var catLocationValue = scale.value(tick);
                // Ticks with no scale value or a NaN value get no band.
                if (!catLocationValue.HasValue || Functions.isNaN(catLocationValue)) {
                    continue;
                }
                // The plot height is shared evenly across the range, so a height of 300 over a
                // range of 6 gives 50-unit bands centred on the tick's scale value.
                var catBandHeight = plotRect.height / range;
                var catLocationY = catLocationValue.Value - catBandHeight / 2;
                var itemValueType = _itemValue(tick);
                var pointViews = new global::System.Collections.Generic.List<IPointView>();
                var allPlotViews = _getCoordinateSystemView()._getPlotViews();
                if (allPlotViews != null && allPlotViews.Length != 0) {
                    foreach (var plotView in allPlotViews) {
                        // Walks every point view of every plot and keeps the cartesian ones whose
                        // group's x-scale value equals this tick.
                        plotView._traversePointView<ITraverseContext>((pointView, traverseContext) => {
                            if (pointView is ICartesianPointView cartesianPointView && cartesianPointView._getCartesianSeriesView()._getCartesianGroupView()._getXScaleValue(cartesianPointView) == tick) {
                                pointViews.push(pointView);
                            }
                        }, null);
                    }
                }
                // Clips the band to the axis rectangle. For example, a band starting at 10 with
                // height 50 and an axis top of 20 becomes 40 high starting at 20; the bottom is
                // then cut at top plus height.
                if (catLocationY < _rectangle().top) {
                    catBandHeight -= _rectangle().top - catLocationY;
                    catLocationY = _rectangle().top;
                }
                var axisBottom = _rectangle().top + _rectangle().height;
                if (catLocationY + catBandHeight > axisBottom) {
                    catBandHeight = axisBottom - catLocationY;
                }
                var catLocationRectangle = new _RectangleShape(axisLeft + bandWidth / 2, catLocationY + catBandHeight / 2, bandWidth, catBandHeight, 0);
                var verticalCategoryValueView = new _VerticalCartesianCategoryValueView(itemValueType, this, pointViews, catLocationRectangle, scale.value(tick).Value) as ICategoryValueView;
                verticalCategoryValueView._setTick(tick);
                categoryValueViews.push(verticalCategoryValueView);
            }
            return categoryValueViews;
        }

        /// <summary>
        /// Re-lays out existing views using the view count, not the scale range, for the band
        /// height, and does not clip bands to the axis rectangle; views whose tick has no value are
        /// left as they were.
        /// </summary>
        protected override void _layoutCategoryValueView() {
            if (___categoryValueViews == null) {
                return;
            }
            if (___categoryValueViews.Count <= 0) {
                return;
            }
            var axisScaleModel = _scaleModel;
            var axisLeft = _plotRect().left;
            var bandWidth = _plotRect().width;
            var bandHeight = _plotRect().height / ___categoryValueViews.Count;
            foreach (var categoryValueView in ___categoryValueViews) {
                var axisValue = axisScaleModel._value(categoryValueView._getTick());
                if (!axisValue.HasValue || Functions.isNaN(axisValue)) {
                    continue;
                }
                var catLocationY = axisValue.Value - bandHeight / 2;
                var catLocationRectangle = new _RectangleShape(axisLeft + bandWidth / 2, catLocationY + bandHeight / 2, bandWidth, bandHeight, 0);
                categoryValueView._layout(catLocationRectangle);
            }
        }

        protected override IRectangle _getClipRectangle() {
            var clipRectangle = base._getClipRectangle();
            var actualOrigin = _getAcutalOrigin();
            var viewPosition = getViewPosition();
            var labelPosition = getLabelPosition();
            // Label bounds are skipped only when there is no actual origin or labels are hidden,
            // and the view and label positions also match.
            var skipLabels = (!actualOrigin.HasValue || _labels() == AxisPosition.None) && viewPosition == labelPosition;
            if (!skipLabels) {
                foreach (var axisLabelView in _labelViews()) {
                    if (!axisLabelView._isVisible()) {
                        continue;
                    }
                    if (_labels() == AxisPosition.None) {
                        continue;
                    }
                    var rotated = axisLabelView._getRotatedRectangle();
                    // Turns the rotated label's four corners into their axis-aligned bounding box
                    // before merging it into the clip area.
                    var rectX = Math.Min(rotated.leftTop.x, rotated.rightTop.x, rotated.rightBottom.x, rotated.leftBottom.x);
                    var right = Math.Max(rotated.leftTop.x, rotated.rightTop.x, rotated.rightBottom.x, rotated.leftBottom.x);
                    var top = Math.Min(rotated.leftTop.y, rotated.rightTop.y, rotated.rightBottom.y, rotated.leftBottom.y);
                    var bottom = Math.Max(rotated.leftTop.y, rotated.rightTop.y, rotated.rightBottom.y, rotated.leftBottom.y);
                    var rect_ = new Rect(rectX, top, right - rectX, bottom - top);
                    clipRectangle = _RectangleUtility._unionOfRectangles(clipRectangle, rect_);
                }
                var unitLabelView = this._unitLabelView();
                if (unitLabelView != null && unitLabelView._isVisible()) {
                    var padding = unitLabelView._getOption().textStyle.padding;
                    var rotated = unitLabelView._getRotatedRectangle();
                    var rectX = Math.Min(rotated.leftTop.x, rotated.rightTop.x, rotated.rightBottom.x, rotated.leftBottom.x);
                    var right = Math.Max(rotated.leftTop.x, rotated.rightTop.x, rotated.rightBottom.x, rotated.leftBottom.x);
                    var top = Math.Min(rotated.leftTop.y, rotated.rightTop.y, rotated.rightBottom.y, rotated.leftBottom.y);
                    var bottom = Math.Max(rotated.leftTop.y, rotated.rightTop.y, rotated.rightBottom.y, rotated.leftBottom.y);
                    var rect_ = new Rect(rectX, top, right - rectX, bottom - top);
                    // Padding widens the unit label's box along the orientation: horizontal
                    // padding when vertical, vertical padding when horizontal. A null padding adds
                    // nothing.
                    if (_orientation() == Orientation.Vertical) {
                        rect_.left -= padding == null ? 0 : padding.left.value;
                        rect_.width += padding == null ? 0 : padding.left.value + padding.right.value;
                    } else if (_orientation() == Orientation.Horizontal) {
                        rect_.top -= padding == null ? 0 : padding.top.value;
                        rect_.height += padding == null ? 0 : padding.top.value + padding.bottom.value;
                    }
                    clipRectangle = _RectangleUtility._unionOfRectangles(clipRectangle, rect_);
                }
            }
            // Extends the clip area up by the stored top margin and down by the bottom margin, the
            // overhangs recorded in _setMargin.
            clipRectangle.top -= _getTopMargin();
            clipRectangle.height += _getTopMargin() + _getBottomMargin();
            return clipRectangle;
        }
    }
}
#nullable restore
#pragma warning restore CS0436
#pragma warning restore CS8669
