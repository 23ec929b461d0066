/*
 * Lays out a horizontal line axis and builds its category hit areas. Each layout override runs the
 * base step, then subtracts the height that part used from the rectangle it was given, so one
 * rectangle carries the remaining space from the axis line through ticks, group labels, labels and
 * unit label. When the axis position is Near, the used height is also taken off the top by moving
 * it down. Category value views are built one per usable data tick, and each collects the point
 * views that share that tick's x value. Margin and clip overrides widen the axis bounds so that
 * labels running past its left or right edge still fit.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Interaction;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Common;

namespace GrapeCity.DataVisualization.Chart
{
    public class _HorizontalLineAxisView<TCoordinateSystemView> : _BaseLineAxisView<TCoordinateSystemView> where TCoordinateSystemView : ICoordinateSystemView
    {
        public _HorizontalLineAxisView(TCoordinateSystemView coordinateSystemView,IAxisDefinition axisDefinition) : base(coordinateSystemView, axisDefinition) { }

        /// <summary>
        /// In a cartesian owner, the identity is a hash of "horizontal" plus this axis's index
        /// among the owner's horizontal axes, so two horizontal axes in one chart get different
        /// identities; other owners fall back to the base identity.
        /// </summary>
        protected override string _createIdentityContent()
        {
            if (_ownerView is ICartesianCoordinateSystemView)
            {
                var index = (_ownerView as ICartesianCoordinateSystemView)._getHorizontalAxisViews().indexOf(this).toString();
                return _Util.HashCode("horizontal" + index);
            }
            return base._createIdentityContent();
        }

        /// <summary>
        /// A horizontal axis marks positions along x, so each tick's grid line runs vertically from
        /// startPoint to endPoint.
        /// </summary>
        protected override IGridLineView _createGridLineView(double tick, bool isMajor, IPoint startPoint, IPoint endPoint)
        {
            return new _VerticalLineGridLineView(this, tick, isMajor, startPoint, endPoint);
        }

        public override IShape _shape()
        {
            var rectangle = _rectangle();
            // The hit shape is an unrotated rectangle centered on the axis rectangle and the same
            // size as it.
            return new _RectangleShape(rectangle.center.x, rectangle.center.y, rectangle.width, rectangle.height, 0);
        }

        /// <summary>
        /// The line's width is the vertical space it uses. For example, with top 0, height 100,
        /// line width 1 and a Near position, the result is top 1, height 99. Without a line view
        /// the rectangle is left unchanged.
        /// </summary>
        protected override void _layoutLineView(IRender render, IRectangle rectangle, IRenderContext context)
        {
            double size;
            base._layoutLineView(render,rectangle,context);

            if (_lineView != null)
            {
                size = _lineView._getWidth();

                rectangle.height -= size;

                if (_position() == AxisPosition.Near)
                {
                    rectangle.top += size;
                }
            }
        }

        protected override void _layoutTickViews(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layoutTickViews(render,rectangle, context);
            // Ticks are measured against whatever space the earlier steps left in the rectangle.
            var size = _measureTicks(render,rectangle.size);
            rectangle.height -= size;
            if (_position() == AxisPosition.Near)
            {
                rectangle.top += size;
            }
        }

        protected override void _layoutLabelViews(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layoutLabelViews(render,rectangle, context);

            double size;

            var isNear = _position() == AxisPosition.Near;
            var labels = _labels();

            // An explicit Far label setting overrides a Near axis position, so the labels use
            // space from the far side.
            if (labels == AxisPosition.Far)
            {
                isNear = false;
            }

            // The last entry of _axisLabelHeightList is the height of the ordinary label row. The
            // earlier entries belong to group label rows.
            size = _axisLabelHeightList.get(_axisLabelHeightList.Count - 1);
            rectangle.height -= size;

            if (isNear)
            {
                rectangle.top += size;
            }
        }

        protected override void _layoutGroupLabelViews(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layoutGroupLabelViews(render, rectangle, context);

            double size = 0;
            var index = 0;
            var isNear = _position() == AxisPosition.Near;
            var labels = _labels();

            if (labels == AxisPosition.Far)
            {
                isNear = false;
            }

            // Adds up every entry except the last, which the label step uses. With heights [12,
            // 15, 20], the group labels take 27 and the labels take 20.
            while (index < _axisLabelHeightList.Count-1)
            {
                size += _axisLabelHeightList.get(index);
                ++index;
            }

            rectangle.height -= size;

            if (isNear)
            {
                rectangle.top += size;
            }
        }

        protected override void _layoutUnitLabelView(IRender render, IRectangle rectangle, IRenderContext context)
        {
            var unitLabelView = _unitLabelView();

            if (unitLabelView == null)
            {
                return;
            }

            var isNear = _position() == AxisPosition.Near;
            var labels = _labels();

            if (labels == AxisPosition.Far)
            {
                isNear = false;
            }

            // The unit label is measured and laid out in a copy, so its placement does not move
            // the shared rectangle until the end of the method.
            var localRectangle = rectangle.clone();
            var size = unitLabelView._measure(render, localRectangle.size)._size;

            // When not Near, the label sits flush at the bottom. With top 0, bottom 100 and a
            // measured height of 14, the local top becomes 86.
            if (!isNear)
            {
                localRectangle.top = rectangle.bottom - size.height;
            }

            localRectangle.height = size.height;

            unitLabelView._layout(render, localRectangle, context);

            // The unit label's height is removed from the shared rectangle either way. Only a Near
            // placement also moves the top down.
            rectangle.height -= size.height;

            if (isNear)
            {
                rectangle.top += size.height;
            }
        }

        protected override List<ICategoryValueView> _createCategoryValueViews(IOrdinalAxisScale scale)
        {
            List<ICategoryValueView> categoryValues = new List<ICategoryValueView>();
            var plotRect = _plotRect();
            if (plotRect == null)
            {
                return categoryValues;
            }

            // Category width is the plot width divided by the scale's nice span. If that span is
            // zero or negative, the number of data ticks is used instead. With no data ticks as
            // well, the method returns an empty list.
            double max = scale.niceMax() - scale.niceMin();
            if (max <= 0)
            {
                if (scale._dataTicks().Count <= 0)
                {
                    return categoryValues;
                }
                max = scale._dataTicks().Count;
            }

            double plotTop = plotRect.top;
            double plotHeight = plotRect.height;
            foreach (var tick in scale._dataTicks())
            {
                // The scale value is used as the category's center x. Ticks whose value is null or
                // NaN get no view.
                var value = scale.value(tick);
                if (value == null)
                {
                    continue;
                }

                if (double.IsNaN(value.Value))
                {
                    continue;
                }

                // For example, a plot width of 400 and a span of 4 give a width of 100. A value of
                // 50 then puts the left edge at 0.
                double categoryWidth = plotRect.width/max;
                double categoryLeft = value.Value - categoryWidth/2;

                var valueType = _itemValue(tick);

                var pointViews = new List<IPointView>();
                var cartesianCoordinateSystemView = _getCoordinateSystemView();
                var plotViews = cartesianCoordinateSystemView._getPlotViews();
                if (plotViews != null)
                {
                    foreach (var plotView in plotViews)
                    {
                        // Walks every point in every plot view and keeps the cartesian points
                        // whose group reports this tick as their x scale value. Non-cartesian
                        // points are skipped.
                        plotView._traversePointView<ITraverseContext>((pointView, context) =>
                        {
                            var cartesianPointView = pointView as ICartesianPointView;
                            if (cartesianPointView == null)
                            {
                                return;
                            }
                            var xScaleValue = cartesianPointView._getCartesianSeriesView()._getCartesianGroupView()._getXScaleValue(cartesianPointView);
                            if (xScaleValue != tick)
                            {
                                return;
                            }
                            pointViews.push(pointView);
                        }, null);
                    }
                }

                // The category is trimmed to the axis rectangle's horizontal extent. With the axis
                // starting at 0, a left edge of -50 and a width of 100 become a left edge of 0 and
                // a width of 50.
                if (categoryLeft < _rectangle().left)
                {
                    categoryWidth -= _rectangle().left - categoryLeft;
                    categoryLeft = _rectangle().left;
                }

                var right = _rectangle().left + _rectangle().width;
                if (categoryLeft + categoryWidth > right)
                {
                    categoryWidth = right - categoryLeft;
                }

                // The hit rectangle is centered on the trimmed span and covers the full plot
                // height.
                var categoryValueView = new _HorizontalCartesianCategoryValueView(valueType, this, pointViews, new _RectangleShape(categoryLeft + categoryWidth / 2, plotTop + plotHeight / 2, categoryWidth, plotHeight, 0), value.Value);
                categoryValueView._setTick(tick);
                categoryValues.push(categoryValueView);
            }
            return categoryValues;
        }

        /// <summary>
        /// Relayout gives every existing category view an equal share of the plot width, dividing
        /// by the view count rather than by the scale span, and centers it on the tick's current
        /// scale value.
        /// </summary>
        protected override void _layoutCategoryValueView()
        {
            if (___categoryValueViews != null && ___categoryValueViews.Count > 0)
            {
                var scale = _scaleModel;
                double plotTop = _plotRect().top;
                double width = _plotRect().width/___categoryValueViews.Count;
                double height = _plotRect().height;
                foreach (var categoryValue in ___categoryValueViews)
                {
                    var value = scale._value(categoryValue._getTick());
                    if (value == null)
                    {
                        continue;
                    }

                    if (double.IsNaN(value.Value))
                    {
                        continue;
                    }

                    // Subtracting and then adding width / 2 cancels out, so the center x is simply
                    // value.Value.
                    var rect = new _RectangleShape(value.Value - width / 2 + width / 2, plotTop + height / 2, width, height, 0);
                    categoryValue._layout(rect);
                }
            }
        }

        /// <summary>
        /// Any part of the base margin that reaches past the axis rectangle is stored as a positive
        /// overflow distance. For example, a margin left of 5 with an axis left of 20 stores a left
        /// margin of 15.
        /// </summary>
        protected override IRectangle _setMargin()
        {
            var margin = base._setMargin();

            if (margin.left < _rectangle().left)
            {
                _setLeftMargin(_rectangle().left - margin.left);
            }

            if (margin.right > _rectangle().right)
            {
                _setRightMargin(margin.right - _rectangle().right);
            }

            return margin;
        }

        protected override IRectangle _getClipRectangle()
        {
            var clipRect = base._getClipRectangle();
            var origin = _getAcutalOrigin();
            var viewPosition = getViewPosition();
            var labelPosition = getLabelPosition();

            // Labels are left out of the clip only when the view and label positions match and
            // there is either no actual origin or labels are set to None.
            var skipLabels = (origin == null || _labels() == AxisPosition.None) && viewPosition == labelPosition;
            if (!skipLabels)
            {
                foreach (var labelView in _labelViews())
                {
                    if (!labelView._isVisible())
                    {
                        continue;
                    }
                    if (_labels() == AxisPosition.None)
                    {
                        continue;
                    }
                    // Labels may be rotated, so the clip uses the axis-aligned bounding box of the
                    // four corners of the rotated rectangle.
                    var ft = labelView._getRotatedRectangle();
                    var left = Math.min(ft.leftTop.x, ft.rightTop.x, ft.rightBottom.x, ft.leftBottom.x);
                    var right = Math.max(ft.leftTop.x, ft.rightTop.x, ft.rightBottom.x, ft.leftBottom.x);
                    var top = Math.min(ft.leftTop.y, ft.rightTop.y, ft.rightBottom.y, ft.leftBottom.y);
                    var bottom = Math.max(ft.leftTop.y, ft.rightTop.y, ft.rightBottom.y, ft.leftBottom.y);
                    clipRect = _RectangleUtility._unionOfRectangles(clipRect, new Rect(left, top, right - left, bottom - top));
                }

                var unitLabelView = _unitLabelView();
                if (unitLabelView != null && unitLabelView._isVisible())
                {
                    // Text padding is added only along the orientation's cross direction: left and
                    // right padding for Vertical, top and bottom for Horizontal. A null padding
                    // adds nothing.
                    var textStyle = unitLabelView._getOption().textStyle;
                    var textPadding = textStyle.padding;
                    var ft2 = unitLabelView._getRotatedRectangle();
                    var left2 = Math.min(ft2.leftTop.x, ft2.rightTop.x, ft2.rightBottom.x, ft2.leftBottom.x);
                    var right2 = Math.max(ft2.leftTop.x, ft2.rightTop.x, ft2.rightBottom.x, ft2.leftBottom.x);
                    var top2 = Math.min(ft2.leftTop.y, ft2.rightTop.y, ft2.rightBottom.y, ft2.leftBottom.y);
                    var bottom2 = Math.max(ft2.leftTop.y, ft2.rightTop.y, ft2.rightBottom.y, ft2.leftBottom.y);

                    var rect = new Rect(left2, top2, right2 - left2, bottom2 - top2);
                    if (_orientation() == Orientation.Vertical)
                    {
                        rect.left -= textPadding == null ? 0 : textPadding.left.value;
                        rect.width += textPadding == null ? 0 : textPadding.left.value + textPadding.right.value;
                    }
                    else if (_orientation() == Orientation.Horizontal)
                    {
                        rect.top -= textPadding == null ? 0 : textPadding.top.value;
                        rect.height += textPadding == null ? 0 : textPadding.top.value + textPadding.bottom.value;
                    }
                    clipRect = _RectangleUtility._unionOfRectangles(clipRect, rect);
                }
            }

            // Widening by the stored left and right overflow keeps labels that hang past the axis
            // ends inside the clip.
            clipRect.left -= _getLeftMargin();

            clipRect.width += _getLeftMargin() + _getRightMargin();

            return clipRect;
        }
    }
}
