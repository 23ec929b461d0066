/*
 * Draws the connector lines of a waterfall chart for one Cartesian overlay group. At draw time it
 * walks every series of the bar plot's group views. For each pair of adjacent visible points in
 * the viewport, it joins an edge of one bar's rectangle to an edge of the next bar's rectangle.
 * Which edges are used depends on whether the axes are swapped, whether each axis is reversed, and
 * whether each bar's value falls below its previous value.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    ///@internal
    ///@ignore
    public class _WaterfallConnectLineOverlayItemView
        : _CartesianOverlayItemView<IWaterfallConnectLineOverlayView>, IWaterfallConnectLineOverlayItemView
    {
        #region interface IWaterfallConnectLineOverlayItemView

        #endregion

        #region constructors

        public _WaterfallConnectLineOverlayItemView(IWaterfallConnectLineOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView) : base(overlayView, overlayGroupView)
        {
        }

        #endregion

        #region public methods
        /// <summary>
        /// Returns the owning overlay view, which supplies the line style option and the default
        /// stroke style used when drawing.
        /// </summary>
        public IWaterfallConnectLineOverlayView _WaterfallConnectLineOverlayView()
        {
            return _ownerView;
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Left empty because the line ends are taken from the bar rectangles at draw time, so
        /// nothing needs laying out here.
        /// </summary>
        protected override void _layoutContent(IRender render, IRenderContext context)
        {
        }

        /// <summary>
        /// Returns true when the display value is missing, or when value is not below previous; a
        /// missing value or previous counts as 0. For example, value 5 with previous 3 gives true,
        /// while value 4 with previous 5 gives false.
        /// </summary>
        protected bool _isNegative(ICartesianPointView pointView)
        {
            var val = pointView._getDisplayValue();
            if (val == null)
            {
                return true;
            }
            double value = val.value ?? 0, previous = val.previous ?? 0;

            return !(value < previous);
        }

        /// <summary>
        /// True when exactly one argument is true; used to flip the chosen bar edge when an axis is
        /// reversed.
        /// </summary>
        protected bool _xor(bool a, bool b)
        {
            if (a == b)
            {
                return false;
            }

            return a || b;
        }

        /// <summary>
        /// Only draws when both views are _BarXyCartesianPointView. The reversal flags come from
        /// the scale models of the group's horizontal and vertical axes.
        /// </summary>
        protected virtual void _drawLine(IRender render, IPointView view, IPointView nextView)
        {
            IPoint from = null, to = null;
            var axis = _overlayGroupView._getCartesianGroupView();
            var reversedX = axis._horizontalAxisView()._scaleModel._getReversed();
            var reversedY = axis._verticalAxisView()._scaleModel._getReversed();

            var barView = view as _BarXyCartesianPointView;
            var nextBarView = nextView as _BarXyCartesianPointView;

            if (barView != null && nextBarView != null)
            {
                double offset_to;
                double offset_from;
                double top;
                double bottom;

                // With swapped axes, the left or right edge is picked from the value test combined
                // with reversedX, and the top or bottom edge from reversedY alone. Without
                // swapping, those roles are exchanged between the two axes.
                if (_swapAxes())
                {
                    if (_xor(reversedX, _isNegative(barView)))
                    {
                        offset_from = barView._rectangle().right;
                    }
                    else
                    {
                        offset_from = barView._rectangle().left;
                    }

                    from = new Point(offset_from,
                        (reversedY ? barView._rectangle().top : barView._rectangle().bottom));

                    if (_xor(reversedX, _isNegative(nextBarView)))
                    {
                        offset_to = nextBarView._rectangle().left;
                    }
                    else
                    {
                        offset_to = nextBarView._rectangle().right;
                    }

                    to = new Point(offset_to,
                        (reversedY ? nextBarView._rectangle().bottom : nextBarView._rectangle().top));
                }
                else
                {
                    // For instance, with no reversal, a bar with value 5 and previous 3 gives
                    // _xor(false, true) = true, so the line starts at that bar's left and top. A
                    // next bar with value 4 and previous 5 gives false, so the line ends at that
                    // bar's right and top.
                    if (_xor(reversedY, _isNegative(barView)))
                    {
                        top = barView._rectangle().top;
                    }
                    else
                    {
                        top = barView._rectangle().bottom;
                    }

                    from = new Point(reversedX ? barView._rectangle().right : barView._rectangle().left, top);

                    if (_xor(reversedY, _isNegative(nextBarView)))
                    {
                        bottom = nextBarView._rectangle().bottom;
                    }
                    else
                    {
                        bottom = nextBarView._rectangle().top;
                    }

                    to = new Point(reversedX ? nextBarView._rectangle().left : nextBarView._rectangle().right, bottom);
                }
            }

            // from and to stay null unless both views are bars, so any other pair is skipped
            // without drawing.
            if(from != null && to != null)
                render.drawLine(from.x, from.y, to.x, to.y);
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            // Nothing is drawn during the label pass.
            if (context._renderLabel == true)
            {
                return;
            }

            {
                var axis = _overlayGroupView._getCartesianGroupView();
                var barChartView = axis._getCartesianPlotView() as IBarCartesianPlotView;

                {
                    // The transform begun here is undone by restoreTransform after the group is
                    // drawn, so the two calls must stay paired.
                    render.beginTransform();

                    var clippingRegion = axis._getCartesianPlotView()._getClippingRegion();
                    // Lines are drawn in a group clipped to the plot's clipping region, so
                    // segments reaching outside the plot area are cut off.
                    render.drawGroup(null, clippingRegion, null, (groupRender) =>
                    {
                        var option = _WaterfallConnectLineOverlayView()._waterfallConnectLineOverlayDefinition();

                        // The default stroke is applied first and the definition's line style
                        // option after it, so the option is the last style set on the group
                        // render.
                        _StyleUtility._applyStyle(groupRender, _WaterfallConnectLineOverlayView()._getDefaultStyle());
                        _OptionUtility._applyLineStyleOption(groupRender, option._option);

                        barChartView._traverseCartesianGroupView<ITraverseContext>((cartesianGroupView, traverseContext) =>
                        {
                            var pointViews = cartesianGroupView._getCartesianSeriesViews().GetEnumerator();
                            while (pointViews.MoveNext())
                            {
                                var viewpointViews = pointViews.Current._viewportPointViews();
                                var viewportCount = viewpointViews.Count;
                                IPointView view = null;
                                // Each visible point is joined only to the point right after it. A
                                // null or hidden neighbour leaves a gap instead of being skipped
                                // over, and no line starts from the last point.
                                for (var i = 0; i < viewportCount; i += 1)
                                {
                                    view = viewpointViews.get(i);
                                    if (view == null || view._isVisible() == false)
                                    {
                                        continue;
                                    }
                                    IPointView nextView = null;
                                    if (i + 1 == viewpointViews.Count)
                                    {
                                        continue;
                                    }

                                    nextView = viewpointViews.get(i + 1);

                                    if (nextView == null || nextView._isVisible() == false)
                                    {
                                        continue;
                                    }

                                    _drawLine(groupRender, view, nextView);
                                }
                            }
                        }, null);
                    });

                    render.restoreTransform();
                }
            }
        }

        #endregion
    }
}
