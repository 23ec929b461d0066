/*
 * Lays out and draws text-category plots together with their horizontal axes, then shifts the
 * drawn result so that its bounding box lines up with the view rectangle according to the
 * definition's horizontal and vertical alignment. _attachAxisView creates horizontal axis views on
 * demand and reuses one when another plot asks for the same axis option. _layoutData builds the
 * axis scales before each plot initializes its axis. _layoutContent sets each scale's range from
 * the layout rectangle, lets the base class lay out the plots, and places the axes above or below
 * the combined plot area. Positioned axes are then collected into one lazily created _AxesView,
 * through which rendering, hit testing and scrolling reach the axes alongside the plot list view.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Common;
using GrapeCity.DataVisualization.Chart.Components.Rendering;
using GrapeCity.DataVisualization.Chart.Components.Views;
using GrapeCity.DataVisualization.IO;
using GrapeCity.DataVisualization.IO.Models;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Common.Model;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TextCategoriesCoordinateSystemView : _BaseCoordinateSystemView<ILayoutView, ICoordinateSystemDefinition, ITextCategoriesPlotListView>, ITextCategoriesCoordinateSystemView
    {
        /// <summary>
        /// Horizontal axis views in the order they were attached; the first one serves as the
        /// shared default for axis definitions that carry no option.
        /// </summary>
        private readonly List<IAxisView> _horizontalAxisViewList;
        /// <summary>
        /// Created on first use by _horizontalAxesView; its membership is cleared and refilled on
        /// every _layoutContent pass.
        /// </summary>
        private _AxesView _horizontalAxes;

        public _TextCategoriesCoordinateSystemView(ILayoutView ownerView, ICoordinateSystemDefinition coordinateSystemDefinition) : base(ownerView, coordinateSystemDefinition)
        {
            this._horizontalAxisViewList = new List<IAxisView>();
        }

        public List<IAxisView> _horizontalAxisViews()
        {
            return this._horizontalAxisViewList;
        }

        public IAxisView _horizontalAxisView()
        {
            return ArrayExtension.get(this._horizontalAxisViews(), 0);
        }

        protected _AxesView _horizontalAxesView()
        {
            // Lazy creation means every caller shares the same _AxesView instance.
            if (this._horizontalAxes == null)
            {
                this._horizontalAxes = this._createAxesView(Orientation.Horizontal);
            }

            return this._horizontalAxes;
        }

        public void _renderCartesianSystem(IRender render, IRenderContext context)
        {
        }

        public override void _layoutData()
        {
            base._layoutData();

            // Scales are created first so that they already exist when each plot's _initAxis runs
            // in the loop below.
            this._horizontalAxisViews().ForEach(axisView =>
            {
                axisView._createAxisScale();
            });

            var plotViews = this._getPlotViews();
            for (var i = 0; i < plotViews.Length; i++)
            {
                var plotView = plotViews[i];
                (plotView as ITextCartesianPlotView)._initAxis();
            }
        }

        public IAxisView _attachAxisView(IAxisOption axisOption, IPlotDefinition plotDefinition)
        {
            // The lookup compares only the axis option, so plotDefinition does not affect which
            // definition is found.
            var axisDefinition = this._findAxisDefinition(this._getDefinition()._axisDefinitions, plotDefinition, axisOption);
            if (axisDefinition == null)
            {
                // An option with no matching axis definition is treated as an error rather than
                // returning null.
                throw new RuntimeError(ErrorCode.UnexpectedNullValue);
            }

            var attachedAxisViews = new List<IAxisView>();
            // Only horizontal axes are looked up for reuse. A non-horizontal definition that has
            // an option gets a freshly built view that is returned but not stored; one without an
            // option yields null.
            if (axisDefinition._orientation == Orientation.Horizontal)
            {
                // Interfaces cannot overload ==, so this is reference equality: an existing view
                // is reused only for the very same option object.
                attachedAxisViews = ArrayExtension.filter(this._horizontalAxisViews(), axisView => axisView._getDefinition()._option == axisDefinition._option);
            }

            if (attachedAxisViews.Count > 0)
            {
                return ArrayExtension.get(attachedAxisViews, 0);
            }

            IAxisView result = null;
            // A definition with its own option gets a new view from its IAxisViewBuilder. A
            // horizontal definition without an option falls back to the first attached horizontal
            // axis.
            if (axisDefinition._option != null)
            {
                result = this._createAxisView(this, axisDefinition);
                if (result != null && axisDefinition._orientation == Orientation.Horizontal)
                {
                    ArrayExtension.push(this._horizontalAxisViewList, result);
                }
            }
            else if (axisDefinition._orientation == Orientation.Horizontal)
            {
                result = this._horizontalAxisView();
            }

            return result;
        }

        protected IAxisDefinition _findAxisDefinition(List<IAxisDefinition> axisDefinitions, IPlotDefinition plotDefinition, IAxisOption axisOption)
        {
            // The first definition whose option is the same reference wins; any later duplicates
            // are ignored.
            return _Util.find(axisDefinitions, axisDefinition => axisDefinition._option == axisOption);
        }

        protected IAxisView _createAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition)
        {
            // If the definition does not expose IAxisViewBuilder, no view is built and the caller
            // receives null.
            var builder = axisDefinition.queryInterface("IAxisViewBuilder") as IAxisViewBuilder;
            if (builder != null)
            {
                return builder.buildAxisView(coordinateSystemView, axisDefinition);
            }

            return null;
        }

        protected override ITextCategoriesPlotListView _createPlotListView()
        {
            return new _TextCategoriesPlotListView(this);
        }

        /// <summary>
        /// Builds the union of every text point's rectangle, the boxes of its overlay items and the
        /// bounds of each visible horizontal axis label. It returns null when nothing contributes,
        /// which _alignmentMatrix treats as nothing to align.
        /// </summary>
        public IRectangle _getBox()
        {
            IRectangle box = null;
            var plotViews = this._getPlotViews();
            for (var i = 0; i < plotViews.Length; i++)
            {
                var plotView = plotViews[i];
                foreach (var pointView in plotView._getPointViews())
                {
                    if (pointView is _TextCartesianPointView)
                    {
                        var pointRectangle = (pointView as _TextCartesianPointView)._rectangle();
                        if (pointRectangle != null)
                        {
                            box = box == null ? pointRectangle : _RectangleUtility._unionOfRectangles(box, pointRectangle);
                        }

                        foreach (var overlayItemView in (pointView as _TextCartesianPointView)._overlayItemViews())
                        {
                            var boxBounded = overlayItemView.queryInterface("IBoxBounded") as IBoxBounded;
                            if (boxBounded != null)
                            {
                                var itemBox = boxBounded.box();
                                if (itemBox != null)
                                {
                                    box = box == null ? itemBox : _RectangleUtility._unionOfRectangles(box, itemBox);
                                }
                            }
                        }
                    }
                }
            }

            foreach (var axisView in this._horizontalAxisViews())
            {
                foreach (var labelView in axisView._labelViews())
                {
                    if (labelView._isVisible())
                    {
                        // A label may be rotated, so its axis-aligned bounds come from the
                        // extremes of all four corners. For example, corner x values 10, 30, 25
                        // and 5 give minX 5, maxX 30 and a width of 25.
                        var shape = labelView._getRotatedRectangle();
                        var minX = TypeScript.Math.Min(shape.leftTop.x, shape.rightTop.x, shape.rightBottom.x, shape.leftBottom.x);
                        var maxX = TypeScript.Math.Max(shape.leftTop.x, shape.rightTop.x, shape.rightBottom.x, shape.leftBottom.x);
                        var minY = TypeScript.Math.Min(shape.leftTop.y, shape.rightTop.y, shape.rightBottom.y, shape.leftBottom.y);
                        var maxY = TypeScript.Math.Max(shape.leftTop.y, shape.rightTop.y, shape.rightBottom.y, shape.leftBottom.y);
                        var labelRectangle = new Rect(minX, minY, maxX - minX, maxY - minY);
                        box = box == null ? labelRectangle : _RectangleUtility._unionOfRectangles(box, labelRectangle);
                    }
                }
            }

            return box;
        }

        private IMatrix _alignmentMatrix()
        {
            // With no content box there is nothing to measure against, so no transform is
            // produced.
            var box = this._getBox();
            if (box == null)
            {
                return null;
            }

            var offsetX = 0d;
            var offsetY = 0d;
            // The offset moves the content box edge onto the view edge. For example, a view left
            // of 0 and a box left of 12 with HAlign.Left give offsetX -12, which shifts content 12
            // units left. Unlisted enum values leave the offset at 0.
            var hAlign = this._definition._hAlign;
            switch (hAlign)
            {
                case Options.HAlign.Left:
                    {
                        offsetX = this._rectangle().left - box.left;
                        break;
                    }

                case Options.HAlign.Center:
                    {
                        offsetX = this._rectangle().center.x - box.center.x;
                        break;
                    }

                case Options.HAlign.Right:
                    {
                        offsetX = this._rectangle().right - box.right;
                        break;
                    }
            }

            switch (this._definition._vAlign)
            {
                case Options.VAlign.Top:
                    {
                        offsetY = this._rectangle().top - box.top;
                        break;
                    }

                case Options.VAlign.Middle:
                    {
                        offsetY = this._rectangle().center.y - box.center.y;
                        break;
                    }

                case Options.VAlign.Bottom:
                    {
                        offsetY = this._rectangle().bottom - box.bottom;
                        break;
                    }
            }

            // Returning null when both offsets are zero lets drawGroup run without a transform.
            if (offsetX != 0 || offsetY != 0)
            {
                IMatrix matrix = new Matrix(null);
                matrix.translate(offsetX, offsetY);
                return matrix;
            }

            return null;
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            this._updateRectangle(rectangle);
            var axesView = this._horizontalAxesView();
            // When the axes can scroll, only a 1/viewSize slice of the width is mapped onto the
            // scale. For example, left 0, width 600 and viewSize 3 give the range [0, 200];
            // otherwise the full width is used.
            var viewSize = axesView._canScroll() ? this._horizontalViewSize : 1d;
            foreach (var axisView in this._horizontalAxisViews())
            {
                axisView._scaleModel._setRange(new List<double>
                {
                    rectangle.left,
                    rectangle.left + rectangle.width / viewSize
                });
            }

            // The base layout positions the plots, so their rectangles are valid when the axes are
            // placed below.
            base._layoutContent(render, rectangle, context);

            IRectangle plotsRectangle = null;
            var plotViews = this._getPlotViews();
            for (var i = 0; i < plotViews.Length; i++)
            {
                var plotRectangle = plotViews[i]._rectangle().clone();
                plotsRectangle = plotsRectangle == null ? plotRectangle : _RectangleUtility._unionOfRectangles(plotsRectangle, plotRectangle);
                // Axes are measured and laid out once per plot against the running union, so their
                // final placement comes from the last pass, which covers every plot.
                foreach (var axisView in this._horizontalAxisViews())
                {
                    var size = axisView._measure(render, new Size(plotRectangle.width, rectangle.height))._size;
                    var axisRectangle = plotsRectangle.clone();
                    axisRectangle.height = size.height;
                    // A Far axis sits directly above the plots; for example, a plots top of 50 and
                    // an axis height of 20 give an axis top of 30. A Near axis starts at the
                    // plots' bottom. Other positions are not laid out here.
                    if (axisView.position == AxisPosition.Far)
                    {
                        axisRectangle.top = plotsRectangle.top - axisRectangle.height;
                        // The plot area is exposed on the context only while this axis lays out,
                        // and it is cleared afterwards so that later layouts do not see a stale
                        // value.
                        context._lineCartesianCoordinateSystemContent = plotsRectangle.clone();
                        axisView._layout(render, axisRectangle, context);
                        context._lineCartesianCoordinateSystemContent = null;
                    }
                    else if (axisView.position == AxisPosition.Near)
                    {
                        axisRectangle.top = plotsRectangle.bottom;
                        context._lineCartesianCoordinateSystemContent = plotsRectangle.clone();
                        axisView._layout(render, axisRectangle, context);
                        context._lineCartesianCoordinateSystemContent = null;
                    }
                }
            }

            // Membership is rebuilt on every pass; axes with position None are left out, so they
            // are neither laid out nor rendered through the axes view.
            axesView._clear();
            ArrayExtension.filter(this._horizontalAxisViews(), axisView => axisView.position != AxisPosition.None).ForEach(axisView =>
            {
                axesView._add(axisView);
            });
            axesView._layout(render, rectangle, context);
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // Views on another z-level are not tested at all, including their axes.
            if (this._zLevel != currentZLevel)
            {
                return null;
            }

            // Hits from the base view take priority; the axes are only tested when nothing else
            // was hit.
            var result = base._hitTest(point, currentZLevel, prediction);
            if (result != null)
            {
                return result;
            }

            return this._horizontalAxesView()._hitTest(point, currentZLevel, prediction);
        }

        protected override void _renderChildren(IRender render, IRenderContext context)
        {
            // Point backgrounds are drawn in their own transform pass before the aligned group,
            // outside its alignment matrix, and they are skipped entirely when the context is
            // rendering labels.
            if (!context._renderLabel)
            {
                render.beginTransform();
                var plotViews = this._getPlotViews();
                var renderBackground = new ITraverseViewCallBack<IPointView, ITraverseContext>((pointView, traverseContext) =>
                {
                    if (pointView is _TextCartesianPointView)
                    {
                        (pointView as _TextCartesianPointView)._renderBackground(render, context);
                    }
                });
                for (var i = 0; i < plotViews.Length; i++)
                {
                    plotViews[i]._traversePointView<ITraverseContext>(renderBackground, null);
                }

                render.restoreTransform();
            }

            // Axes are rendered before the plots, so the plots paint over them; both are shifted
            // together by the alignment matrix.
            render.drawGroup(null, null, this._alignmentMatrix(), new CallbackGroupContentDraw(groupRender =>
            {
                this._horizontalAxesView()._render(groupRender, context);
                this._plotListView._render(groupRender, context);
            }));
        }

        protected _AxesView _createAxesView(Orientation axisOrientation)
        {
            return new _AxesView(this, axisOrientation);
        }

        public bool _canScroll()
        {
            // Scrolling requires both the plot list and the horizontal axes to support it.
            if (!this._plotListView._canScroll())
                return false;
            if (!this._horizontalAxesView()._canScroll())
                return false;
            return true;
        }

        public void _scrollTo(double x, double y)
        {
            // The same offsets go to both the plots and the axes so that the two stay in step.
            this._plotListView._scrollTo(x, y);
            this._horizontalAxesView()._scrollTo(x, y);
        }
    }
}
