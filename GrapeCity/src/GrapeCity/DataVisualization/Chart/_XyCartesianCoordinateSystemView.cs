/*
 * Lays out and draws the plot area of an X-Y Cartesian chart. Layout runs the layout policy, may
 * re-run it once when the view size policy reports a new virtual view size, fills the horizontal
 * and vertical axis containers with axes that have a scale, and lays those containers out. It then
 * passes axis line positions to the grid lines and hands the plot rectangle to the base class.
 * `_plotRect` holds the logical plot rectangle; the view size policy and the background and border
 * rendering read it. Scrolling moves the plot list and both axis containers together.
 */
using System;
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    public class _XyCartesianCoordinateSystemView : _CartesianCoordinateSystemView, IXyCartesianCoordinateSystemView
    {
        private IRectangle _plotRect;
        public _XyCartesianCoordinateSystemView(ILayoutView ownerView, ICoordinateSystemDefinition coordinateSystemDefinition) : base(ownerView, coordinateSystemDefinition)
        {
        }
        /// <summary>
        /// Asks the default built-in view size policy for new view sizes from the previous sizes
        /// and `_plotRect`, so `_plotRect` must already be set. It stores both sizes and returns
        /// true only when at least one is nonzero and differs from its previous value. For example,
        /// previous 500 by 300 and a policy result of 800 by 0 stores 800 and 0 and returns true.
        /// It returns false when there is no policy.
        /// </summary>
        bool _getCoordinateSize()
        {
            double preHorizontalViewSize = _horizontalViewSize;
            double preVerticalViewSize = _verticalViewSize;
            IViewSizePolicy viewSizePolicy = _BuildInViewSizeBuilderCollection._defaultBuildInViewSizeBuilders()._viewSizePolicy(_getLayoutView(), null, _definition._pluginCollection);
            if (viewSizePolicy != null)
            {
                double h = viewSizePolicy.horizontalViewSize(preHorizontalViewSize, _getLayoutView(), _plotRect.width);
                double v = viewSizePolicy.verticalViewSize(preVerticalViewSize, _getLayoutView(), _plotRect.height);
                // A zero result counts as no change. When the other axis changes, though, the zero
                // is still stored.
                if ((h != 0d && h != preHorizontalViewSize) || (v != 0d && v != preVerticalViewSize))
                {
                    _horizontalViewSize = h;
                    _verticalViewSize = v;
                    return true;
                }
                return false;
            }
            else
            {
                return false;
            }
        }
        protected override ICoordinateSystemViewLayoutPolicy _createDefaultLayoutPolicy()
        {
            return new _DefaultXyCartesianCoordinateSystemViewLayoutPolicy();
        }
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            ICoordinateSystemViewLayoutPolicy layoutPolicy = _getLayoutPolicy();
            // The whole content rectangle is the fallback plot rectangle when the layout result
            // has no `_plotRect`.
            IRectangle plotRect = rectangle.clone();
            ICoordinateSystemLayoutResult layoutResult = layoutPolicy._layoutCoordinateSystem(render, rectangle, context, this);
            // The logical rectangle is kept for the view size policy and rendering. The local
            // `plotRect` is what goes to the base layout.
            _plotRect = layoutResult._plotLogicRect;
            // A changed view size makes the previous layout stale, so layout runs once more. There
            // is only ever one extra pass.
            if (_getCoordinateSize())
            {
                layoutResult = layoutPolicy._layoutCoordinateSystem(render, rectangle, context, this);
                _plotRect = layoutResult._plotLogicRect;
            }
            if (layoutResult._plotRect != null)
            {
                plotRect = layoutResult._plotRect;
            }
            _AxesView horizontalAxesView = _horizontalAxesView();
            _AxesView verticalAxesView = _verticalAxesView();
            // The containers are cleared so that repeated layouts don't add the same axes twice.
            horizontalAxesView._clear();
            verticalAxesView._clear();
            foreach (IAxisView axis in TypeScript.ArrayExtension.filter(_getHorizontalAxisViews(), axisView => axisView._scaleModel._hasScale()))
            {
                horizontalAxesView._add(axis);
            }
            foreach (IAxisView axis in TypeScript.ArrayExtension.filter(_getVerticalAxisViews(), axisView => axisView._scaleModel._hasScale()))
            {
                verticalAxesView._add(axis);
            }
            // When scrolling, vertical axes get a band that starts above the plot top by the
            // largest top margin of the vertical line axes. For example, plot top 40 and height
            // 300 with margins 6 and 10 gives top 30 and height 310. Horizontal axes get the full
            // height but only the plot's left edge and width.
            if (_canScroll())
            {
                double scrollOffset = 0d;
                foreach (IAxisView axis in TypeScript.ArrayExtension.filter(_getVerticalAxisViews(), axisView => axisView._scaleModel._hasScale()))
                {
                    ILineAxisView lineAxis = axis as ILineAxisView;
                    if (lineAxis != null)
                    {
                        scrollOffset = TypeScript.Math.Max(scrollOffset, lineAxis._getTopMargin());
                    }
                }
                IRectangle outerRect = rectangle.clone();
                outerRect.top = plotRect.top - scrollOffset;
                outerRect.height = plotRect.height + scrollOffset;
                verticalAxesView._layout(render, outerRect, context);
                IRectangle innerRect = rectangle.clone();
                innerRect.left = plotRect.left;
                innerRect.width = plotRect.width;
                horizontalAxesView._layout(render, innerRect, context);
            }
            else
            {
                // Without scrolling, each container gets its own copy of the full rectangle.
                verticalAxesView._layout(render, rectangle.clone(), context);
                horizontalAxesView._layout(render, rectangle.clone(), context);
            }
            // This runs after the axes are laid out, because it reads axis line positions through
            // `render`.
            _initializeGridLineViewCoordinateX(render);
            base._layoutContent(render, plotRect, context);
        }
        /// <summary>
        /// Collects the line position of each axis, skipping axes that report none. Each horizontal
        /// axis's major and minor grid lines receive the vertical axes' positions, and each
        /// vertical axis's grid lines receive the horizontal axes' positions.
        /// </summary>
        void _initializeGridLineViewCoordinateX(IRender render)
        {
            List<double> horizontalPositions = new List<double>();
            List<double> verticalPositions = new List<double>();
            List<ILineAxisView> horizontalAxes = TypeScript.ArrayExtension.asArray<ILineAxisView>(_getHorizontalAxisViews());
            List<ILineAxisView> verticalAxes = TypeScript.ArrayExtension.asArray<ILineAxisView>(_getVerticalAxisViews());
            foreach (ILineAxisView axis in horizontalAxes)
            {
                double? position = axis._getAxisLinePosition(render);
                if (position.HasValue)
                {
                    TypeScript.ArrayExtension.push(horizontalPositions, position.Value);
                }
            }
            foreach (ILineAxisView axis in verticalAxes)
            {
                double? position = axis._getAxisLinePosition(render);
                if (position.HasValue)
                {
                    TypeScript.ArrayExtension.push(verticalPositions, position.Value);
                }
            }
            TypeScript.ArrayExtension.forEach(horizontalAxes, axis =>
            {
                TypeScript.ArrayExtension.forEach(axis._majorGridLineViews(), gridLine => gridLine._unvisualizeGridline(verticalPositions));
                TypeScript.ArrayExtension.forEach(axis._minorGridLineViews(), gridLine => gridLine._unvisualizeGridline(verticalPositions));
            });
            TypeScript.ArrayExtension.forEach(verticalAxes, axis =>
            {
                TypeScript.ArrayExtension.forEach(axis._majorGridLineViews(), gridLine => gridLine._unvisualizeGridline(horizontalPositions));
                TypeScript.ArrayExtension.forEach(axis._minorGridLineViews(), gridLine => gridLine._unvisualizeGridline(horizontalPositions));
            });
        }
        public override void _renderCartesianSystem(IRender render, IRenderContext context)
        {
            // Nothing is drawn during the label pass.
            if (context._renderLabel)
            {
                return;
            }
            render.beginTransform();
            IRectangle plotRect = this._plotRect;
            if (plotRect != null)
            {
                // A zero stroke width keeps the background rectangle from being outlined. The fill
                // rectangle is drawn only if the background fill isn't transparent.
                render.strokeWidth = 0d;
                this._applyBackgroundStyle(render);
                if (!_ColorUtility._isTransparent(render.fill))
                {
                    render.drawRect(plotRect.left, plotRect.top, plotRect.width, plotRect.height);
                }
                // Clearing the fill makes the border rectangle draw only its stroke. The border is
                // drawn only if the inner border style sets a positive width.
                _StyleUtility._applyFill(render, _CssColor.NoneColor());
                this._applyInnerBorderStyle(render);
                double? lineWidth = render.strokeWidth;
                if (lineWidth.HasValue && lineWidth.Value > 0d)
                {
                    render.drawRect(plotRect.left, plotRect.top, plotRect.width, plotRect.height);
                }
            }
            // This pairs with `beginTransform` above, so style changes made here stay inside the
            // transform.
            render.restoreTransform();
        }
        public IRectangle plotRect { get { return this._plotRect; } }
        /// <summary>
        /// Widens the plot list rectangle to the right edge of the vertical axes and extends it to
        /// the bottom of the horizontal axes. For example, a plot right edge of 500 and an axes
        /// right edge of 540 adds 40 to the width.
        /// </summary>
        protected override IRectangle _scrollRect()
        {
            IRectangle rect = _plotListView._getRectangle();
            _AxesView horizontalAxesView = _horizontalAxesView();
            _AxesView verticalAxesView = _verticalAxesView();
            rect = new Rect(rect.left, rect.top, rect.width + (verticalAxesView._getRectangle().right - rect.right), rect.height + (horizontalAxesView._getRectangle().bottom - rect.bottom));
            return rect;
        }
        /// <summary>
        /// Derived views may override this identifier.
        /// </summary>
        public virtual string _getLayoutType()
        {
            return "Xy";
        }
        /// <summary>
        /// An axis view that isn't an `ILineAxisView` reaches the callback as null.
        /// </summary>
        public void _traverseHorizontalAxisView<TContext>(ITraverseViewCallBack<ILineAxisView, TContext> callback, TContext context)
        {
            foreach (IAxisView axisView in _getHorizontalAxisViews())
            {
                callback(axisView as ILineAxisView, context);
            }
        }
        public void _traverseVerticalAxisView<TContext>(ITraverseViewCallBack<ILineAxisView, TContext> callback, TContext context)
        {
            foreach (IAxisView axisView in _getVerticalAxisViews())
            {
                callback(axisView as ILineAxisView, context);
            }
        }
        /// <summary>
        /// Horizontal axes follow only x and vertical axes follow only y, so each axis stays
        /// aligned with the scrolled plot.
        /// </summary>
        public override void _scrollTo(double x, double y)
        {
            _plotListView._scrollTo(x, y);
            _horizontalAxesView()._scrollTo(x, 0d);
            _verticalAxesView()._scrollTo(0d, y);
        }
    }
}
