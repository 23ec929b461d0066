/*
 * Lays out an XY cartesian coordinate system: it turns the configured padding into pixels, shrinks
 * the given rectangle into a plot area, sets every axis scale's pixel range from that area, then
 * measures and places each axis view beside it. `_layoutCoordinateSystemView` drives the process
 * and calls `_calcLayoutRect`, `_setAxisRanges` and the per-axis layout methods in that order.
 * Axis ranges are set before any axis is laid out, because axis origins are mapped to pixels
 * through the base axis's scale. One `_Padding` instance is handed to every axis layout call, and
 * each call reduces the side it occupies so later axes on that side are placed further out.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;
    using System.Collections.Generic;

    /// <summary>
    /// Layout policy for views that are both cartesian and XY cartesian, with the padding options
    /// supplied at construction.
    /// </summary>
    public class _EChartXyCartesianCoordinateSystemViewLayoutPolicy : _BaseCoordinateSystemViewLayoutPolicy<IXyCartesianCoordinateSystemView>
    {
        /// <summary>
        /// Padding source read on every layout; when its padding is null, defaults are built per
        /// call and not stored back.
        /// </summary>
        private readonly ICoordinateSystemLayoutOption _layoutOption;

        public _EChartXyCartesianCoordinateSystemViewLayoutPolicy(ICoordinateSystemLayoutOption layoutOption) {
            this._layoutOption = layoutOption;
        }

        /// <summary>
        /// Accepts the view only when it implements both cartesian interfaces; any other view
        /// yields null.
        /// </summary>
        protected override IXyCartesianCoordinateSystemView _convertCoordinateSystemView(ICoordinateSystemView view) {
            if (view is ICartesianCoordinateSystemView && view is IXyCartesianCoordinateSystemView) {
                return view as IXyCartesianCoordinateSystemView;
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Returns the plot rectangle together with the unscaled layout rectangle, after setting
        /// axis ranges and placing all vertical and then all horizontal axis views.
        /// </summary>
        protected override ICoordinateSystemLayoutResult _layoutCoordinateSystemView(IXyCartesianCoordinateSystemView coordinateSystemView, IRender render, IRenderContext context, IRectangle rectangle) {
            IRectangle layoutRect, plotLogicRect;
            IRectangle plotRect;

            var horizontalViewAxes = ArrayExtension.asArray<ILineAxisView>(coordinateSystemView._getHorizontalAxisViews());
            var verticalViewAxes = ArrayExtension.asArray<ILineAxisView>(coordinateSystemView._getVerticalAxisViews());

            var padding = _layoutOption.padding;

            _Padding layoutPadding;

            // Default padding: 10% of the width on the left and right, 60 pixels on the top and
            // bottom.
            if (padding == null) {
                padding = new _CoordinateSystemPaddingOption(null, false);
                padding.left = _ValueOptionExtension._percentageValueOption(0.1);
                padding.right = _ValueOptionExtension._percentageValueOption(0.1);
                padding.top = _ValueOptionExtension._pixelValueOption(60);
                padding.bottom = _ValueOptionExtension._pixelValueOption(60);
            }

            // Percentage values are fractions of the outer rectangle, so 0.1 on a 500-wide
            // rectangle gives 50; pixel values are used as they are.
            var l = padding.left.type == ValueOptionType.Percentage ? rectangle.width * padding.left.value : padding.left.value;


            layoutPadding = new _Padding(l,
                padding.top.type == ValueOptionType.Percentage ? rectangle.height * padding.top.value : padding.top.value,
                padding.right.type == ValueOptionType.Percentage ? rectangle.width * padding.right.value : padding.right.value,
                padding.bottom.type == ValueOptionType.Percentage ? rectangle.height * padding.bottom.value : padding.bottom.value);

            // The layout rectangle is the area left inside the padding; axis labels are placed
            // outside it, within the padding.
            layoutRect = _calcLayoutRect(rectangle, layoutPadding);

            // For a scrollable view, the plot rect keeps the layout origin but is divided by the
            // view sizes: a 400-wide layout with a horizontal view size of 0.5 gives an 800-wide
            // plot rect, and the axis ranges span that larger rect.
            if (coordinateSystemView._canScroll()) {
                var plotRectSize = new Rect(layoutRect.left, layoutRect.top, layoutRect.width / coordinateSystemView._horizontalViewSize, layoutRect.height / coordinateSystemView._verticalViewSize);

                this._setAxisRanges(coordinateSystemView, rectangle, plotRectSize, render, true);


                plotLogicRect = layoutRect;
                plotRect = plotRectSize;
            }
            else {
                // Without scrolling, the axis ranges and the plot rect are simply the layout
                // rectangle.
                this._setAxisRanges(coordinateSystemView, rectangle, layoutRect, render, true);

                plotLogicRect = layoutRect;
                plotRect = layoutRect;
            }

            // Vertical axes are laid out first and use the first horizontal axis as their origin
            // base; horizontal axes then use the first vertical axis. The seventh argument is the
            // possibly scaled plot rect, received as plotLogicRect.
            foreach (var vAxis in verticalViewAxes) {
                _layoutVerticalAxisView(vAxis, render, rectangle, context, layoutPadding, plotRect, layoutRect, ArrayExtension.get(horizontalViewAxes, 0));
            }

            foreach (var hAxis in horizontalViewAxes) {
                _layoutHorizontalAxisView(hAxis, render, rectangle, context, layoutPadding, plotRect, layoutRect, ArrayExtension.get(verticalViewAxes, 0));
            }

            // The returned result pairs the plot rect with the layout rect, so scrolling can
            // differ between the two.
            var plotRectResult = new _CoordinateSystemLayoutResult(plotRect, plotLogicRect);

            return plotRectResult;
        }

        /// <summary>
        /// The range runs from bottom to top, so the low end of the scale maps to the larger pixel
        /// y value. When scaleDirty is true `_setRange` is used; otherwise `_internalSetRange` is
        /// used.
        /// </summary>
        protected void _setVerticalAxisRange(ILineAxisView verticalAxisView, IRectangle plotLogicRect, bool scaleDirty) {
            if (scaleDirty) {
                verticalAxisView._scaleModel._setRange(new List<double>() { plotLogicRect.bottom, plotLogicRect.top });
            }
            else {
                verticalAxisView._scaleModel._internalSetRange(new List<double>() { plotLogicRect.bottom, plotLogicRect.top });
            }
        }

        /// <summary>
        /// Virtual counterpart for horizontal axes, mapping the scale onto the span from left to
        /// right.
        /// </summary>
        protected virtual void _setHorizontalAxisRange(ILineAxisView horizontalAxisView, IRectangle plotLogicRect, bool scaleDirty) {
            if (scaleDirty) {
                horizontalAxisView._scaleModel._setRange(new List<double>() { plotLogicRect.left, plotLogicRect.right });
            }
            else {
                horizontalAxisView._scaleModel._internalSetRange(new List<double>() { plotLogicRect.left, plotLogicRect.right });
            }
        }

        /// <summary>
        /// Shrinks the rectangle by the padding; when the padding exceeds the available size, the
        /// result collapses to zero size at the centre of the overflow instead of going negative.
        /// </summary>
        protected IRectangle _calcLayoutRect(IRectangle rectangle, IPadding padding) {
            double left = rectangle.left + padding._getLeft();
            double top = rectangle.top + padding._getTop();
            double width = rectangle.width - padding._getLeft() - padding._getRight();
            double height = rectangle.height - padding._getTop() - padding._getBottom();
            // Example: top 0, height 100 and 60 pixels of padding on each side give top 60 and
            // height -20; top moves back by 10 to 50, the rectangle's midpoint, and height becomes
            // 0.
            if (height < 0) {
                top -= -height / 2;
                height = 0;
            }
            if (width < 0) {
                left -= -width / 2;
                width = 0;
            }
            return new Rect(left, top, width, height);
        }

        /// <summary>
        /// Measures the axis, places its view rect above or below the plot, and sets and then
        /// clears the context values the axis layout reads.
        /// </summary>
        protected virtual void _layoutHorizontalAxisView(ILineAxisView axisView, IRender render, IRectangle rectangle, IRenderContext context, _Padding padding, IRectangle plotLogicRect, IRectangle plotRect, ILineAxisView verticalBaseAxisView) {
            // The width follows the plot rect passed in, while the height may use the whole outer
            // rectangle.
            Size availableSize = new Size(plotLogicRect.width, rectangle.height);

            List<double> vMetricsResult = this._getHorizontalAxisViewHeight(axisView, availableSize, render);
            double maxLabelsHeight = ArrayExtension.get(vMetricsResult, 0);
            double forceLabelsheight = ArrayExtension.get(vMetricsResult, 1);

            var origin = axisView._getAcutalOrigin();
            var viewPosition = axisView.getViewPosition();
            var labelsPostion = axisView.getLabelPosition();

            Rect viewRect;
            Rect otherSideRect = null;
            var hasOtherSide = axisView._hasOtherSide();

            // The layout rect is rebuilt from the shared padding, which earlier axes on the same
            // side have already reduced, so this axis sits outside them.
            IRectangle layoutRect = _calcLayoutRect(rectangle, padding);

            double? originValue = null;

            // A fixed origin needs the vertical base axis, whose scale was ranged earlier in this
            // pass and maps the origin value to a pixel y.
            if (origin.HasValue && verticalBaseAxisView != null) {
                originValue = verticalBaseAxisView._scaleModel._value(origin);
            }

            viewRect = new Rect(plotLogicRect.left, 0, plotLogicRect.width, maxLabelsHeight);
            if (hasOtherSide) {
                otherSideRect = new Rect(plotLogicRect.left, 0, plotLogicRect.width, forceLabelsheight);
            }

            // An axis crossing at the origin is drawn against that pixel line, above it for top
            // axes and below it for bottom axes, and it does not use padding.
            if (originValue != null) {
                if (viewPosition == Position.Top) {
                    viewRect.top = (double)originValue - maxLabelsHeight;
                }
                else if (viewPosition == Position.Bottom) {
                    viewRect.top = (double)originValue;
                }
            }
            else {
                if (viewPosition == Position.Top) {
                    viewRect.top = layoutRect.top - maxLabelsHeight;
                    // The axis occupies maxLabelsHeight of the top padding; lowering the padding
                    // moves the next top axis's anchor up by the same amount.
                    padding._top -= maxLabelsHeight;
                }
                else if (viewPosition == Position.Bottom) {
                    viewRect.top = layoutRect.bottom;
                    padding._bottom -= maxLabelsHeight;
                }
            }

            // The other-side labels are always anchored to the layout edge, even when the axis
            // line sits at an origin, and they also use up padding.
            if (otherSideRect != null) {
                if (labelsPostion == Position.Top) {
                    otherSideRect.top = layoutRect.top - forceLabelsheight;
                    padding._top -= forceLabelsheight;
                }
                else if (labelsPostion == Position.Bottom) {
                    otherSideRect.top = layoutRect.bottom;
                    padding._bottom -= forceLabelsheight;
                }
            }

            // The axis reads the content area and the other-side rect from the context only during
            // its own `_layout` call; both are reset afterwards so later axes do not inherit them.
            context._lineCartesianCoordinateSystemContent =
            new Rect(plotLogicRect.left, plotLogicRect.top, plotLogicRect.width, plotRect.height);

            if (hasOtherSide) {
                context._otherSideRect = otherSideRect;
                axisView._layout(render, viewRect, context);
                context._otherSideRect = null;
            }
            else {
                axisView._layout(render, viewRect, context);
            }

            context._lineCartesianCoordinateSystemContent = null;
        }

        /// <summary>
        /// Mirrors the horizontal case along the x axis: it measures widths, anchors to the left or
        /// right edges, reduces the left or right padding, and maps the origin through the
        /// horizontal base axis.
        /// </summary>
        protected virtual void _layoutVerticalAxisView(ILineAxisView axisView, IRender render, IRectangle rectangle, IRenderContext context, _Padding padding, IRectangle plotLogicRect, IRectangle plotRect, ILineAxisView horizontalBaseAxisView) {
            Size availableSize = new Size(rectangle.width, plotLogicRect.height);

            List<double> vMetricsResult = this._getVerticanAxisViewWidth(axisView, availableSize, render);
            double maxLabelsWidth = ArrayExtension.get(vMetricsResult, 0);
            double forceLabelswidth = ArrayExtension.get(vMetricsResult, 1);

            var origin = axisView._getAcutalOrigin();
            var viewPosition = axisView.getViewPosition();
            var labelsPostion = axisView.getLabelPosition();

            Rect viewRect;

            Rect otherSideRect = null;
            var hasOtherSide = axisView._hasOtherSide();

            IRectangle layoutRect = _calcLayoutRect(rectangle, padding);

            double? originValue = null;
            if (origin.HasValue) {
                if (horizontalBaseAxisView != null) {
                    originValue = horizontalBaseAxisView._scaleModel._value(origin);
                }
            }

            viewRect = new Rect(0, plotLogicRect.top, plotLogicRect.height, maxLabelsWidth);

            if (hasOtherSide == true) {
                otherSideRect = new Rect(0, plotLogicRect.top, plotLogicRect.height, forceLabelswidth);
            }

            // An origin value takes the place of the layout edge, so an axis that crosses the plot
            // does not reduce the padding.
            if (originValue != null) {
                if (viewPosition == Position.Left) {
                    viewRect.left = (double)originValue - maxLabelsWidth;
                }
                else if (viewPosition == Position.Right) {
                    viewRect.left = (double)originValue;
                }
            }
            else {
                if (viewPosition == Position.Left) {
                    viewRect.left = layoutRect.left - maxLabelsWidth;
                    // Reducing the left padding by this axis's width pushes the next left-side
                    // axis further out.
                    padding._left -= maxLabelsWidth;
                }
                else if (viewPosition == Position.Right) {
                    viewRect.left = layoutRect.right;
                    padding._right -= maxLabelsWidth;
                }
            }

            if (otherSideRect != null) {
                if (labelsPostion == Position.Left) {
                    otherSideRect.left = layoutRect.left - forceLabelswidth;
                    padding._left -= forceLabelswidth;
                }
                else if (labelsPostion == Position.Right) {
                    otherSideRect.left = layoutRect.right;
                    padding._right -= forceLabelswidth;
                }
            }

            // The content rect combines the plot rect's position and height with the width of the
            // rect passed as plotRect.
            context._lineCartesianCoordinateSystemContent =
                new Rect(plotLogicRect.left, plotLogicRect.top, plotRect.width, plotLogicRect.height);

            if (otherSideRect != null) {
                context._otherSideRect = otherSideRect;
                axisView._layout(render, viewRect, context);
                context._otherSideRect = null;
            }
            else {
                axisView._layout(render, viewRect, context);
            }

            context._lineCartesianCoordinateSystemContent = null;
        }

        /// <summary>
        /// Returns two values: first the height of the main axis band, then the height of the
        /// other-side labels, which is 0 when the axis has no other side.
        /// </summary>
        protected List<double> _getHorizontalAxisViewHeight(ILineAxisView hAxisView, ISize availableSize, IRender render) {
            double maxLabelHeight = 0, forceLabelHeight = 0;

            double? forceHeight = null, forceMaxHeight = null;
            var height = hAxisView._getSuggestHeight(availableSize.height);

            IAxisViewMetricsResult hMetricsResult = hAxisView._measure(render, new Size(availableSize.width, height));

            // With an other side, only the lines part is capped at the suggested height, and the
            // labels height is taken uncapped; without one, the whole measured height is capped.
            if (hAxisView._hasOtherSide()) {
                if (hMetricsResult._linesSize.height > height) {
                    maxLabelHeight = height;
                }
                else {
                    maxLabelHeight = hMetricsResult._linesSize.height;
                }
                forceLabelHeight = hMetricsResult._lablesSize.height;
            }
            else {
                if (hMetricsResult._size.height > height) {
                    maxLabelHeight = height;
                }
                else {
                    maxLabelHeight = hMetricsResult._size.height;
                }
            }

            // A forced height overrides the measured value, and a forced maximum is applied after
            // it, so the maximum still wins. For example, a suggested 40, a measured 55 and a
            // maximum of 30 give 30.
            forceHeight = hAxisView._getForceHeight(availableSize.height);

            if (forceHeight != null) {
                maxLabelHeight = (double)forceHeight;
            }

            forceMaxHeight = hAxisView._getForceMaxHeight(availableSize.height);

            if (forceMaxHeight != null && maxLabelHeight > forceMaxHeight) {
                maxLabelHeight = (double)forceMaxHeight;
            }

            var list = new List<double>() { maxLabelHeight, forceLabelHeight };

            return list;
        }

        /// <summary>
        /// Width version of the height calculation: the measured extent is capped at the suggested
        /// width, then the forced width and forced maximum width are applied in that order. It
        /// returns the main width and then the other-side width.
        /// </summary>
        protected List<double> _getVerticanAxisViewWidth(ILineAxisView vAxisView, ISize availableSize, IRender render) {
            double maxLabelWidth = 0, forceLabelWidth = 0;

            double? forceWidth = null, forceMaxWidth = null;
            var width = vAxisView._getSuggestWidth(availableSize.width);

            IAxisViewMetricsResult vMetricsResult = vAxisView._measure(render, new Size(width, availableSize.height));

            if (vAxisView._hasOtherSide()) {
                if (vMetricsResult._linesSize.height > width) {
                    maxLabelWidth = width;
                }
                else {
                    maxLabelWidth = vMetricsResult._linesSize.height;
                }
                forceLabelWidth = vMetricsResult._lablesSize.height;
            }
            else {
                if (vMetricsResult._size.height > width) {
                    maxLabelWidth = width;
                }
                else {
                    maxLabelWidth = vMetricsResult._size.height;
                }
            }

            forceWidth = vAxisView._getForceWidth(availableSize.width);

            if (forceWidth != null) {
                maxLabelWidth = (double)forceWidth;
            }

            forceMaxWidth = vAxisView._getForceMaxWidth(availableSize.width);

            if (forceMaxWidth != null && maxLabelWidth > forceMaxWidth) {
                maxLabelWidth = (double)forceMaxWidth;
            }

            var list = new List<double>() { maxLabelWidth, forceLabelWidth };

            return list;
        }

        /// <summary>
        /// Ranges every vertical and every horizontal axis against the same plot rect; each axis
        /// view is cast to `ILineAxisView`.
        /// </summary>
        private void _setAxisRanges(IXyCartesianCoordinateSystemView coordinateSystemView, IRectangle rectangle, IRectangle plotRect, IRender render, bool scaleDirty) {
            foreach (var verticalAxis in coordinateSystemView._getVerticalAxisViews()) {
                _setVerticalAxisRange((ILineAxisView)verticalAxis, plotRect, scaleDirty);
            }

            foreach (var horizontalAxis in coordinateSystemView._getHorizontalAxisViews()) {
                _setHorizontalAxisRange((ILineAxisView)horizontalAxis, plotRect, scaleDirty);
            }
        }
    }
}
