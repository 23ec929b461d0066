/*
 * Lays out and draws a text-category chart area that keeps only horizontal axes. Data layout
 * builds each horizontal axis scale, then lets every plot view set up its axes. Content layout
 * sets the axis scale ranges from the rectangle, lays out the plots through the base class, then
 * places each axis above or below the plots and gathers the positioned axes in one lazily created
 * axes view. Rendering draws point backgrounds first, then draws axes and plots in one group,
 * shifted by an alignment transform taken from the bounding box of points, overlays and visible
 * axis labels. Hit testing and scrolling try plots before axes.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// The horizontal axis list below is shared state: `_attachAxisView` fills it, and layout, box
    /// measuring and the axes view all read it.
    /// </summary>
    public class _TextCategoriesCoordinateSystemView : _BaseCoordinateSystemView<ILayoutView, ICoordinateSystemDefinition
        , ITextCategoriesPlotListView>, ITextCategoriesCoordinateSystemView
    {
        public _TextCategoriesCoordinateSystemView(ILayoutView ownerView, ICoordinateSystemDefinition coordinateSystemDefinition)
            : base(ownerView, coordinateSystemDefinition)
        {
        }
		
        /// <summary>
        /// Filled only by `_attachAxisView`, in attach order. The first entry serves as the default
        /// horizontal axis.
        /// </summary>
        private readonly List<IAxisView> _horizontalAxisViews_0 = new List<IAxisView>();
        public List<IAxisView> _horizontalAxisViews()
        {
            return _horizontalAxisViews_0;
        }

        /// <summary>
        /// Returns the first attached horizontal axis. `_attachAxisView` falls back to it when an
        /// axis definition has no option.
        /// </summary>
        public IAxisView _horizontalAxisView()
        {
            return ArrayExtension.get(_horizontalAxisViews(), 0);
        }

        /// <summary>
        /// Created on the first call to `_horizontalAxesView`. Later calls return the same
        /// instance, which `_layoutContent` clears and refills on each layout.
        /// </summary>
        private _AxesView _horizontalAxesView_0;
        protected _AxesView _horizontalAxesView()
        {
            if (_horizontalAxesView_0 == null)
            {
                _horizontalAxesView_0 = _createAxesView(Orientation.Horizontal);
            }
            return _horizontalAxesView_0;
        }

        public void _renderCartesianSystem(IRender render, IRenderContext context)
        {
        }

        /// <summary>
        /// Base data layout runs first. Axis scales are created next, before the plots call
        /// `_initAxis`, so each plot starts from a scale that already exists.
        /// </summary>
        public override void _layoutData()
        {
            base._layoutData();
            ArrayExtension.forEach(_horizontalAxisViews(), a => a._createAxisScale());
            foreach (var plotView in _getPlotViews())
            {
                (plotView as ITextCartesianPlotView)._initAxis();
            }
        }

        /// <summary>
        /// Finds the definition whose option equals `axisOption`, and throws if there is none. For
        /// a horizontal definition, an existing view with the same option is reused. Otherwise a
        /// definition with an option gets a new view, which is stored only if it is horizontal. A
        /// horizontal definition without an option gets the first stored view. A non-horizontal
        /// definition without an option yields null.
        /// </summary>
        public IAxisView _attachAxisView(Options.IAxisOption axisOption, IPlotDefinition plotDefinition)
        {
            List<IAxisView> axisViews = null;
            IAxisView axisView = null;
            IAxisDefinition axisDefinition = this._findAxisDefinition(this._getDefinition()._axisDefinitions, plotDefinition, axisOption);
            if (axisDefinition == null)
            {
                throw new RuntimeError(ErrorCode.UnexpectedNullValue);
            }
            // Starts empty so that non-horizontal definitions skip the reuse check and go straight
            // to creation.
            axisViews = new List<IAxisView>();
            if (axisDefinition._orientation == Orientation.Horizontal)
            {
                axisViews = ArrayExtension.filter(_horizontalAxisViews(), (a) =>
                {
                    return a._getDefinition()._option == axisDefinition._option;
                });
            }
            if (axisViews.Count > 0)
            {
                return ArrayExtension.get(axisViews, 0);
            }
            if (axisDefinition._option != null)
            {
                axisView = _createAxisView(this, axisDefinition);
                if (axisView != null && axisDefinition._orientation == Orientation.Horizontal)
                {
                    ArrayExtension.push(_horizontalAxisViews_0, axisView);
                }
            }
            else if (axisDefinition._orientation == Orientation.Horizontal)
            {
                axisView = _horizontalAxisView();
            }
            return axisView;
        }

        /// <summary>
        /// Takes the first definition whose option is `==` to `axisOption`. The plot definition is
        /// not used in the match.
        /// </summary>
        protected IAxisDefinition _findAxisDefinition(List<IAxisDefinition> axisDefinitions, IPlotDefinition plotDefinition, Options.IAxisOption axisOption)
        {
            return _Util.find(axisDefinitions, a => a._option == axisOption);
        }

        protected IAxisView _createAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition)
        {
            // A definition that does not expose an `IAxisViewBuilder` yields null here, and
            // `_attachAxisView` then stores nothing.
            IAxisViewBuilder builder = axisDefinition.queryInterface("IAxisViewBuilder") as IAxisViewBuilder;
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
        /// Unions the rectangles of text point views, of their overlay items that are
        /// `IBoxBounded`, and of the visible horizontal axis labels. Returns null when none of them
        /// contributes.
        /// </summary>
        public IRectangle _getBox()
        {
            IRectangle boxUnionRect = null;
            foreach (var plotView in _getPlotViews())
            {
                foreach (var pv in plotView._getPointViews())
                {
                    if (pv is _TextCartesianPointView)
                    {
                        var pointView = (pv as _TextCartesianPointView)._rectangle();
                        if (pointView != null)
                        {
                            // The first rectangle found seeds the union. Each later one is merged
                            // with the running result.
                            boxUnionRect = boxUnionRect == null ? pointView : _RectangleUtility._unionOfRectangles(new IRectangle[] {boxUnionRect, pointView});
                        }
                        foreach (var item in (pv as _TextCartesianPointView)._overlayItemViews())
                        {
                            var boxBounded = item.queryInterface("IBoxBounded") as IBoxBounded;
                            if (boxBounded != null)
                            {
                                var overleyRect = boxBounded.CloneRectangle();
                                if (overleyRect != null)
                                {
                                    boxUnionRect = boxUnionRect == null ? overleyRect : _RectangleUtility._unionOfRectangles(new IRectangle[] {boxUnionRect, overleyRect});
                                }
                            }
                        }
                    }
                }
            }

            foreach (var axisView in _horizontalAxisViews())
            {
                foreach (var axisLabelView in axisView._labelViews())
                {
                    if (axisLabelView._isVisible())
                    {
                        // Rotated labels are reduced to the axis-aligned box of their four
                        // corners. For example, corners (0,0), (10,5), (7,11) and (-3,6) give minX
                        // -3, maxX 10, minY 0 and maxY 11, so the result is Rect(-3, 0, 13, 11).
                        Rect labelRect;
                        _RectangleShape rotatedRect = axisLabelView._getRotatedRectangle();
                        var minX = GrapeCity.DataVisualization.TypeScript.Math.Min(rotatedRect.leftTop.x, rotatedRect.rightTop.x, rotatedRect.rightBottom.x, rotatedRect.leftBottom.x);
                        var maxX = GrapeCity.DataVisualization.TypeScript.Math.Max(rotatedRect.leftTop.x, rotatedRect.rightTop.x, rotatedRect.rightBottom.x, rotatedRect.leftBottom.x);
                        var minY = GrapeCity.DataVisualization.TypeScript.Math.Min(rotatedRect.leftTop.y, rotatedRect.rightTop.y, rotatedRect.rightBottom.y, rotatedRect.leftBottom.y);
                        var maxY = GrapeCity.DataVisualization.TypeScript.Math.Max(rotatedRect.leftTop.y, rotatedRect.rightTop.y, rotatedRect.rightBottom.y, rotatedRect.leftBottom.y);
                        labelRect = new Rect(minX, minY, maxX - minX, maxY - minY);
                        boxUnionRect = boxUnionRect == null ? labelRect : _RectangleUtility._unionOfRectangles(new IRectangle[] {boxUnionRect, labelRect});
                    }
                }
            }
            return boxUnionRect;
        }

        /// <summary>
        /// Computes a translation that moves the content box to the side of the view rectangle
        /// named by the definition's alignment. For example, Left alignment with a view left of 50
        /// and a box left of 20 gives translateX 30. Returns null when there is no box or both
        /// offsets are zero, so the render group is then drawn unshifted.
        /// </summary>
        private IMatrix _getTransform()
        {
            double translateX = 0, translateY = 0;
            Options.VAlign? vAlign;
            IRectangle boxRect = _getBox();

            if (boxRect != null)
            {
                switch (_definition._hAlign)
                {
                    case Options.HAlign.Left:
                        translateX = _rectangle().left - boxRect.left;
                        break;
                    case Options.HAlign.Center:
                        // With Center alignment, a view center x of 200 and a box center x of 180
                        // give a shift of 20.
                        translateX = _rectangle().center.x - boxRect.center.x;
                        break;
                    case Options.HAlign.Right:
                        translateX = _rectangle().right - boxRect.right;
                        break;
                    default:
                        translateX = 0;
                        break;
                }

                switch (vAlign = _definition._vAlign)
                {
                    case Options.VAlign.Top:
                        translateY = _rectangle().top - boxRect.top;
                        break;
                    case Options.VAlign.Middle:
                        translateY = _rectangle().center.y - boxRect.center.y;
                        break;
                    case Options.VAlign.Bottom:
                        translateY = _rectangle().bottom - boxRect.bottom;
                        break;
                    default:
                        translateY = 0;
                        break;
                }

                if (translateX != 0 || translateY != 0)
                {
                    Matrix transform = new Matrix(null);
                    ((IMatrix)transform).translate(translateX, translateY);
                    return transform;
                }
            }
            return null;
        }

        /// <summary>
        /// The order of steps matters. Scale ranges must be set before the base layout positions
        /// the plots, and the axes are placed only after the plot rectangles exist.
        /// </summary>
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            _AxesView horizontalAxesView = null;
            var self = this;
            self._updateRectangle(rectangle);
            horizontalAxesView = _horizontalAxesView();
            // When the axes can scroll, the scale spans only a fraction of the width. For example,
            // left 100, width 400 and view size 2 give the range [100, 300]. Without scrolling the
            // divisor is 1, giving [100, 500].
            double rectHorizontalViewSize = 1;
            if (horizontalAxesView._canScroll())
            {
                rectHorizontalViewSize = self._horizontalViewSize;
            }
            foreach (var axisView in _horizontalAxisViews())
            {
                axisView._scaleModel._setRange(new List<double>()
                {
                    rectangle.left, rectangle.left + rectangle.width / rectHorizontalViewSize
                });
            }
          
            base._layoutContent(render, rectangle, context);

            IRectangle plotsRectangle = null;
            // `plotsRectangle` grows with each plot. The axes are laid out again for every plot,
            // so the last pass uses the union of all plot rectangles.
            foreach (var plotView in _getPlotViews())
            {
                var space = plotView._rectangle().clone();
                plotsRectangle = plotsRectangle == null ? space : _RectangleUtility._unionOfRectangles(new IRectangle[] {plotsRectangle, space});
                foreach (var axisView in _horizontalAxisViews())
                {
                    // The axis is measured against this plot's width and the full height, but only
                    // the measured height is used.
                    var axisSize = axisView._measure(render, new Size(space.width, rectangle.height)).Size;
                    var rect = plotsRectangle.clone();
                    rect.height = axisSize.height;
                    // Far places the axis just above the plots and Near places it just below. Any
                    // other position is not laid out here.
                    switch (axisView.position)
                    {
                        case Options.AxisPosition.Far:
                        {
                            rect.top = plotsRectangle.top - rect.height;
                            // The plot rectangle is exposed through the context only while this
                            // axis lays out, then cleared so later layouts don't see it.
                            context._lineCartesianCoordinateSystemContent = plotsRectangle.clone();
                            axisView._layout(render, rect, context);
                            context._lineCartesianCoordinateSystemContent = null;
                        }
                            break;
                        case Options.AxisPosition.Near:
                        {
                            rect.top = plotsRectangle.bottom;
                            context._lineCartesianCoordinateSystemContent = plotsRectangle.clone();
                            axisView._layout(render, rect, context);
                            context._lineCartesianCoordinateSystemContent = null;
                        }
                            break;
                    }
                }
            }
            
            // The axes view is rebuilt on every layout from the axes whose position is not None,
            // and then laid out over the whole rectangle.
            var axesView = _horizontalAxesView();
            axesView._clear();
            ArrayExtension.forEach(ArrayExtension.filter(_horizontalAxisViews(), _a => _a.position != Options.AxisPosition.None), (a) =>
            {
                axesView._add(a);
            });
            axesView._layout(render, rectangle, context);
        }

        /// <summary>
        /// Views on other z-levels return null at once. Plot hits from the base class take
        /// precedence over axis hits.
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            HitTestResult hitTestResult = null;
            if (_zLevel != currentZLevel)
            {
                return null;
            }
            hitTestResult = base._hitTest(point, currentZLevel, prediction);
            if (hitTestResult != null)
            {
                return hitTestResult;
            }
            hitTestResult = _horizontalAxesView()._hitTest(point, currentZLevel, prediction);
            if (hitTestResult != null)
            {
                return hitTestResult;
            }
            return null;
        }

        protected override void _renderChildren(IRender render, IRenderContext context)
        {
            var self = this;
            // Point backgrounds are skipped during the label pass. Otherwise they are drawn inside
            // their own transform pair, before and outside the aligned group, so axes and plots
            // paint over them and the alignment shift does not apply to them.
            if (!context._renderLabel)
            {
                render.beginTransform();

                foreach (var plotView in _getPlotViews())
                {
                    plotView._traversePointView<ITraverseContext>((x, _) =>
                    {
                        if (x is _TextCartesianPointView)
                        {
                            (x as _TextCartesianPointView)._renderBackground(render, context);
                        }
                    }, null);
                }

                render.restoreTransform();
            }

            var transform = _getTransform();
            // Inside the group, axes are rendered before plots, so plots draw on top of them. Both
            // use the same alignment transform.
            render.drawGroup(null, null, transform, (_render) =>
            {
                self._horizontalAxesView()._render(_render, context);
                self._plotListView._render(_render, context);
            });
        }

        protected _AxesView _createAxesView(Orientation axisOrientation)
        {
            return new _AxesView(this, axisOrientation);
        }

        /// <summary>
        /// Scrolling is possible only when both the plot list and the horizontal axes can scroll.
        /// </summary>
        public bool _canScroll()
        {
            if (!_plotListView._canScroll()) return false;
            if (_horizontalAxesView()._canScroll()) return true;
            return false;
        }

        /// <summary>
        /// The same offsets go to the plots and to the axes so that they stay in step.
        /// </summary>
        public void _scrollTo(double x, double y)
        {
            _plotListView._scrollTo(x, y);
            _horizontalAxesView()._scrollTo(x, y);
        }
    }
}
