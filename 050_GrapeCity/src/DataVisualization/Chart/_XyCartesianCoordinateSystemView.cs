/*
 * Lays out and draws the plot area of a chart with horizontal and vertical axes. Layout runs the
 * layout policy to get the plot rectangle and lets a view size policy resize the scrollable view,
 * running the policy a second time if the size changed. It then fills the two axes views with the
 * axis views that have a scale, lays them out, hides gridlines that fall on the opposite axes'
 * lines and lays out the base content in the plot rectangle. Rendering draws the background and
 * inner border inside plotRect, so it relies on an earlier layout having set _plotRectangle.
 * Scrolling moves the plot list on both axes and each axes view only along its own direction.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.TypeScript;

    //// Summary: 
    ////   Represents the plot view.
    public class _XyCartesianCoordinateSystemView : _CartesianCoordinateSystemView, IXyCartesianCoordinateSystemView
    {
        /// <summary>
        /// Holds the logic plot rectangle from the latest layout result; it is null until
        /// _layoutContent has run, and both _updateViewSize and plotRect read it.
        /// </summary>
        private IRectangle _plotRectangle;

        public _XyCartesianCoordinateSystemView(ILayoutView ownerView, ICoordinateSystemDefinition coordinateSystemDefinition) : base(ownerView, coordinateSystemDefinition)
        {
        }

        //// Summary: 
        ////   Determines whether to update the view size, and then update it.
        //// Returns:
        ////     true if update the view size, otherwise false.
        private bool _updateViewSize()
        {
            // Must run after _plotRectangle is set, because the policy is given the plot width and
            // height to work out the new sizes.
            double horizontalViewSize = this._horizontalViewSize;
            double verticalViewSize = this._verticalViewSize;
            // The policy comes from the default built-in builders, chosen with the layout view and
            // the definition's plugin collection; a null policy means the view size is never
            // changed.
            IViewSizePolicy viewSizePolicy = _BuildInViewSizeBuilderCollection._defaultBuildInViewSizeBuilders()._viewSizePolicy(this._getLayoutView(), null, this._definition._pluginCollection);
            if (viewSizePolicy == null)
            {
                return false;
            }
            double newHorizontalViewSize = viewSizePolicy.horizontalViewSize(horizontalViewSize, this._getLayoutView(), this._plotRectangle.width);
            double newVerticalViewSize = viewSizePolicy.verticalViewSize(verticalViewSize, this._getLayoutView(), this._plotRectangle.height);
            // A size of 0 from the policy counts as no request, but once either size is nonzero
            // and different, both are assigned. For example, current sizes 0 and 0 with a policy
            // answer of 800 and 0 store 800 and 0 and return true.
            if ((newHorizontalViewSize != 0.0 && newHorizontalViewSize != horizontalViewSize)
                || (newVerticalViewSize != 0.0 && newVerticalViewSize != verticalViewSize))
            {
                this._horizontalViewSize = newHorizontalViewSize;
                this._verticalViewSize = newVerticalViewSize;
                return true;
            }
            return false;
        }

        //// Summary: 
        ////   Creates the default layout policy for the view.
        //// Returns:
        ////     An object that implements the ICoordinateSystemViewLayoutPolicy interface.
        protected override ICoordinateSystemViewLayoutPolicy _createDefaultLayoutPolicy()
        {
            return new _DefaultXyCartesianCoordinateSystemViewLayoutPolicy();
        }

        //// Summary: 
        ////   Layouts the visual element.
        //// Parameters:
        ////   render: 
        ////     The render in which the view is layouted.
        ////
        ////   rectangle: 
        ////     The space in which the view is layouted.
        ////
        ////   context: 
        ////     The context in which the view is layouted.
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            ICoordinateSystemViewLayoutPolicy layoutPolicy = this._getLayoutPolicy();
            // The whole available rectangle is the fallback content area, used when the layout
            // result has no _plotRect.
            IRectangle contentRect = rectangle.clone();
            // The logic plot rectangle must be stored before _updateViewSize, which reads its
            // width and height.
            ICoordinateSystemLayoutResult layoutResult = layoutPolicy._layoutCoordinateSystem(render, rectangle, context, this);
            this._plotRectangle = layoutResult._plotLogicRect;
            if (this._updateViewSize())
            {
                // Only one extra pass is made: its result is kept even if the new plot rectangle
                // would lead the policy to another size.
                layoutResult = layoutPolicy._layoutCoordinateSystem(render, rectangle, context, this);
                this._plotRectangle = layoutResult._plotLogicRect;
            }
            if (layoutResult._plotRect != null)
            {
                contentRect = layoutResult._plotRect;
            }
            _AxesView horizontalAxesView = this._horizontalAxesView();
            _AxesView verticalAxesView = this._verticalAxesView();
            // Clearing first keeps axis views from an earlier layout from building up in the axes
            // views.
            horizontalAxesView._clear();
            verticalAxesView._clear();
            // Axis views whose scale model has no scale are left out of layout and take no space.
            foreach (IAxisView axisView in ArrayExtension.filter<IAxisView>(this._getHorizontalAxisViews(), view => view._scaleModel._hasScale()))
            {
                horizontalAxesView._add(axisView);
            }
            foreach (IAxisView axisView in ArrayExtension.filter<IAxisView>(this._getVerticalAxisViews(), view => view._scaleModel._hasScale()))
            {
                verticalAxesView._add(axisView);
            }
            if (this._canScroll())
            {
                double topMargin = 0.0;
                // When scrolling, the vertical axes need room above the plot for the largest top
                // margin of their line axes, combined with Math.b starting from 0.
                foreach (IAxisView axisView in ArrayExtension.filter<IAxisView>(this._getVerticalAxisViews(), view => view._scaleModel._hasScale()))
                {
                    if (axisView is ILineAxisView lineAxisView)
                    {
                        topMargin = GrapeCity.DataVisualization.TypeScript.Math.b(topMargin, lineAxisView._getTopMargin());
                    }
                }
                IRectangle verticalRect = rectangle.clone();
                // The vertical axes keep the full horizontal extent of the rectangle but span the
                // content height stretched upward by topMargin. For example, with content top 40,
                // height 300 and topMargin 10, they get top 30 and height 310.
                verticalRect.top = contentRect.top - topMargin;
                verticalRect.height = contentRect.height + topMargin;
                verticalAxesView._layout(render, verticalRect, context);
                IRectangle horizontalRect = rectangle.clone();
                // The horizontal axes are narrowed to the content's left edge and width so they
                // scroll in line with the plot.
                horizontalRect.left = contentRect.left;
                horizontalRect.width = contentRect.width;
                horizontalAxesView._layout(render, horizontalRect, context);
            }
            else
            {
                // Without scrolling, each axes view gets its own copy of the full rectangle, so
                // changes one makes to its rectangle do not reach the other.
                verticalAxesView._layout(render, rectangle.clone(), context);
                horizontalAxesView._layout(render, rectangle.clone(), context);
            }
            // Runs after both axes views are laid out so that axis line positions are known.
            this._unvisualizeOverlappedGridlines(render);
            base._layoutContent(render, contentRect, context);
        }

        /// <summary>
        /// Hides gridlines that lie on an axis line of the other direction: gridlines of the
        /// horizontal axes are checked against the positions of the vertical axis lines, and the
        /// reverse. Axes with no axis line position add nothing to the lists.
        /// </summary>
        private void _unvisualizeOverlappedGridlines(IRender render)
        {
            List<double> horizontalAxisLinePositions = new List<double>();
            List<double> verticalAxisLinePositions = new List<double>();
            List<ILineAxisView> horizontalAxisViews = ArrayExtension.asArray<ILineAxisView>(this._getHorizontalAxisViews());
            List<ILineAxisView> verticalAxisViews = ArrayExtension.asArray<ILineAxisView>(this._getVerticalAxisViews());
            foreach (ILineAxisView axisView in horizontalAxisViews)
            {
                double? position = axisView._getAxisLinePosition(render);
                if (position.HasValue)
                {
                    ArrayExtension.push<double>(horizontalAxisLinePositions, new double[] { position.Value });
                }
            }
            foreach (ILineAxisView axisView in verticalAxisViews)
            {
                double? position = axisView._getAxisLinePosition(render);
                if (position.HasValue)
                {
                    ArrayExtension.push<double>(verticalAxisLinePositions, new double[] { position.Value });
                }
            }
            ArrayExtension.forEach<ILineAxisView>(horizontalAxisViews, axisView =>
            {
                ArrayExtension.forEach<IGridLineView>(axisView._majorGridLineViews(), gridLine => gridLine._unvisualizeGridline(verticalAxisLinePositions));
                ArrayExtension.forEach<IGridLineView>(axisView._minorGridLineViews(), gridLine => gridLine._unvisualizeGridline(verticalAxisLinePositions));
            });
            ArrayExtension.forEach<ILineAxisView>(verticalAxisViews, axisView =>
            {
                ArrayExtension.forEach<IGridLineView>(axisView._majorGridLineViews(), gridLine => gridLine._unvisualizeGridline(horizontalAxisLinePositions));
                ArrayExtension.forEach<IGridLineView>(axisView._minorGridLineViews(), gridLine => gridLine._unvisualizeGridline(horizontalAxisLinePositions));
            });
        }

        //// Summary: 
        ////   Renders the plot.
        //// Parameters:
        ////   render: 
        ////     The render in which the plot is rendered.
        ////
        ////   context: 
        ////     The context in which the plot is rendered.
        public override void _renderCartesianSystem(IRender render, IRenderContext context)
        {
            // Nothing of the plot background is drawn in the label pass.
            if (context._renderLabel)
            {
                return;
            }
            // The transform is opened and restored around all drawing so style changes made here
            // stay inside this pair.
            render.beginTransform();
            if (this.plotRect != null)
            {
                // The background rectangle is drawn with no outline; the border is drawn on its
                // own below.
                render.strokeWidth = 0.0;
                this._applyBackgroundStyle(render);
                // A transparent fill would draw nothing, so the rectangle call is skipped.
                if (!_ColorUtility._isTransparent(render.fill))
                {
                    render.drawRect(this.plotRect.left, this.plotRect.top, this.plotRect.width, this.plotRect.height, null, null);
                }
                // Clearing the fill makes the second rectangle a stroke only, so it does not paint
                // over the background.
                _StyleUtility._applyFill(render, _CssColor._none());
                this._applyInnerBorderStyle(render);
                double? strokeWidth = render.strokeWidth;
                // The border is drawn only when the inner border style leaves a positive stroke
                // width.
                if (strokeWidth.HasValue && strokeWidth.Value > 0.0)
                {
                    render.drawRect(this.plotRect.left, this.plotRect.top, this.plotRect.width, this.plotRect.height, null, null);
                }
            }
            render.restoreTransform();
        }

        //// Summary: 
        ////   Gets the plot rectangle.
        //// Returns:
        ////     The plot rectangle.
        public IRectangle plotRect
        {
            get
            {
                // This is the logic plot rectangle, not the _plotRect used as the content area,
                // and it is null before the first layout.
                return this._plotRectangle;
            }
        }

        //// Summary: 
        ////   Gets the scroll rectangle.
        //// Returns:
        ////     The scroll rectangle.
        protected override IRectangle _scrollRect()
        {
            // Extends the plot list rectangle right to the vertical axes' right edge and down to
            // the horizontal axes' bottom edge. For example, a plot of left 50, top 10, width 300,
            // height 200 with axes edges at right 360 and bottom 240 gives width 310 and height
            // 230.
            IRectangle rect = this._plotListView._getRectangle();
            _AxesView horizontalAxesView = this._horizontalAxesView();
            _AxesView verticalAxesView = this._verticalAxesView();
            rect = new Rect(rect.left, rect.top, rect.width + (verticalAxesView._getRectangle().right - rect.right), rect.height + (horizontalAxesView._getRectangle().bottom - rect.bottom));
            return rect;
        }

        //// Summary: 
        ////   Gets the layout type.
        //// Returns:
        ////     The layout type.
        public virtual string _getLayoutType()
        {
            return "Xy";
        }

        //// Summary: 
        ////   Traverses the horizontal axis view.
        //// Parameters:
        ////   callback: 
        ////     The call back for the traversing.
        ////
        ////   context: 
        ////     The context in which the traversing happens.
        ////
        ////<typeparam name="TContext">
        ////     The type of the context.
        ////</typeparam>
        public void _traverseHorizontalAxisView<TContext>(ITraverseViewCallBack<ILineAxisView, TContext> callback, TContext context)
        {
            foreach (var axisView in this._getHorizontalAxisViews())
            {
                // The cast uses `as`, so a view that is not an ILineAxisView reaches the callback
                // as null.
                callback.Invoke(axisView as ILineAxisView, context);
            }
        }

        //// Summary: 
        ////   Traverses the vertical axis view.
        //// Parameters:
        ////   callback: 
        ////     The call back for the traversing.
        ////
        ////   context: 
        ////     The context in which the traversing happens.
        ////
        ////<typeparam name="TContext">
        ////     The type of the context.
        ////</typeparam>
        public void _traverseVerticalAxisView<TContext>(ITraverseViewCallBack<ILineAxisView, TContext> callback, TContext context)
        {
            foreach (var axisView in this._getVerticalAxisViews())
            {
                callback.Invoke(axisView as ILineAxisView, context);
            }
        }

        //// Summary: 
        ////   Scrolls the plot view.
        //// Parameters:
        ////   x: 
        ////     The horizontal offset.
        ////
        ////   y: 
        ////     The vertical offset.
        public override void _scrollTo(double x, double y)
        {
            // The plot list moves on both offsets, while each axes view moves only along its own
            // axis so its labels stay in line with the plot.
            this._plotListView._scrollTo(x, y);
            this._horizontalAxesView()._scrollTo(x, 0.0);
            this._verticalAxesView()._scrollTo(0.0, y);
        }
    }
}
