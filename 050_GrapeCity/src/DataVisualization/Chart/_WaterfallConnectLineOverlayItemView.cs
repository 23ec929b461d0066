/*
 * Draws short connector segments between neighbouring bars of each series in a waterfall chart.
 * _drawView clips to the plot region and applies the overlay's default stroke, then the user's
 * line style option. It then walks every cartesian group view and its series, and passes each
 * visible adjacent pair of viewport point views to _drawLine. _drawLine uses axis reversal,
 * swapped axes and the direction of each bar's value against its previous value to pick which
 * rectangle edges to join.
 */
using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// The view model of WaterfallConnectLineOverlayItemView.
    /// </summary>
    public class _WaterfallConnectLineOverlayItemView : _CartesianOverlayItemView<IWaterfallConnectLineOverlayView>, IWaterfallConnectLineOverlayItemView
    {
        /// public ctor ///
        public _WaterfallConnectLineOverlayItemView(IWaterfallConnectLineOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView)
            :base(overlayView, overlayGroupView)
        {
        }

        #region internal methods

        /// <summary>
        /// _WaterfallConnectLineOverlayView
        /// </summary>
        public IWaterfallConnectLineOverlayView _WaterfallConnectLineOverlayView()
        {
            // Returns the overlay view that owns this item, which is where the definition and
            // default style come from.
            return this._ownerView;
        }

        /// <summary>
        /// _layoutContent
        /// </summary>
        protected override void _layoutContent(IRender render, IRenderContext context)
        {
        }

        /// <summary>
        /// _isNegative
        /// </summary>
        protected bool _isNegative(ICartesianPointView pointView)
        {
            // The display value carries both the bar's own value and the value of the previous
            // step.
            var data = pointView._getDisplayValue();
            double? current = null;
            double? previous = null;

            if (data != null)
            {
                current = data.value;
                previous = data.previous;

                double? v = current;
                double? pv = previous;
                // A missing value or previous value is compared as 0.
                if (current == null)
                {
                    v = default(double);
                }

                if (previous == null)
                {
                    pv = default(double);
                }

                // A drop below the previous value gives false. For value 3 and previous 5 the
                // result is false, and for value 5 and previous 2 it is true.
                if (v < pv)
                {
                    return false;
                }
            }
            // Equal values, rises and points without a display value all give true.
            return true;
        }

        /// <summary>
        /// _xor
        /// </summary>
        protected bool _xor(bool a, bool b)
        {
            // Returns true exactly when the two flags differ, so a reversed axis flips the edge
            // choice that the value direction alone would make.
            if (a == b)
            {
                return false;
            }
            // Here exactly one of the flags is true, so this always yields true.
            return a || b;
        }

        /// <summary>
        /// _drawLine
        /// </summary>
        protected virtual void _drawLine(IRender render, IPointView view, IPointView nextView)
        {
            double x;
            IPoint start = null;
            IPoint end = null;

            // When an axis is reversed, the bar edge that faces the neighbouring bar is mirrored
            // along that axis.
            var cartesianGroupView = _overlayGroupView._getCartesianGroupView();
            var hReversed = cartesianGroupView._horizontalAxisView()._scaleModel._getReversed();
            var vReversed = cartesianGroupView._verticalAxisView()._scaleModel._getReversed();

            if (view is _BarXyCartesianPointView && nextView is _BarXyCartesianPointView)
            {
                // With swapped axes the bars lie horizontally, so the joined edges are left or
                // right and the line runs from one bar's bottom to the next bar's top, unless the
                // vertical axis is reversed.
                if (_swapAxes())
                {
                    // With the horizontal axis not reversed and a value at or above its previous
                    // value, the line starts at the bar's right edge.
                    if (_xor(hReversed, this._isNegative(view as _BarXyCartesianPointView)))
                    {
                        x = (view as _BarXyCartesianPointView)._rectangle().right;
                    }
                    else
                    {
                        x = (view as _BarXyCartesianPointView)._rectangle().left;
                    }
                    // The start sits on the bottom edge, or on the top edge when the vertical axis
                    // is reversed.
                    start = new Point(x, vReversed ? (view as _BarXyCartesianPointView)._rectangle().top : (view as _BarXyCartesianPointView)._rectangle().bottom);

                    if (_xor(hReversed, this._isNegative(nextView as _BarXyCartesianPointView)))
                    {
                        x = (nextView as _BarXyCartesianPointView)._rectangle().left;
                    }
                    else
                    {
                        x = (nextView as _BarXyCartesianPointView)._rectangle().right;
                    }
                    end = new Point(x, vReversed ? (nextView as _BarXyCartesianPointView)._rectangle().bottom : (nextView as _BarXyCartesianPointView)._rectangle().top);
                }
                else
                {
                    // Vertical bars: the line starts at the left edge of this bar and ends at the
                    // right edge of the next bar, mirrored when the horizontal axis is reversed.
                    var height = (view as _BarXyCartesianPointView)._rectangle().top;
                    var y = height;
                    // Example with no reversal: value 5 over previous 2 gives true, so the line
                    // starts at the top of the bar; a drop starts it at the bottom.
                    if (_xor(vReversed, this._isNegative(view as _BarXyCartesianPointView)))
                    {
                        y = height;
                    }
                    else
                    {
                        y = (view as _BarXyCartesianPointView)._rectangle().bottom;
                    }

                    // The x position of the start depends only on horizontal reversal.
                    start = new Point(hReversed ? (view as _BarXyCartesianPointView)._rectangle().right : (view as _BarXyCartesianPointView)._rectangle().left, y);

                    // For the next bar the choice is inverted: a true result ends the line at its
                    // bottom, a false one at its top.
                    if (_xor(vReversed, this._isNegative(nextView as _BarXyCartesianPointView)))
                    {
                        y = (nextView as _BarXyCartesianPointView)._rectangle().bottom;
                    }
                    else
                    {
                        y = (nextView as _BarXyCartesianPointView)._rectangle().top;
                    }
                    end = new Point(hReversed ? (nextView as _BarXyCartesianPointView)._rectangle().left : (nextView as _BarXyCartesianPointView)._rectangle().right, y);
                }

                // Pairs that are not both bar point views skip this block, so no segment is drawn
                // for them.
                if (start != null && end != null)
                {
                    render.drawLine(start.x, start.y, end.x, end.y, null, null);
                }
            }
        }

        /// <summary>
        /// _drawView
        /// </summary>
        protected override void _drawView(IRender render, IRenderContext context)
        {
            var cartesianGroupView = _overlayGroupView._getCartesianGroupView();
            var plotView = cartesianGroupView._getCartesianPlotView() as IBarCartesianPlotView;

            // Connector lines belong to the shape pass and are not drawn again during the label
            // pass.
            if (context._renderLabel)
                return;

            // The transform is saved here and restored after the group is drawn.
            render.beginTransform();
            var region = cartesianGroupView._getCartesianPlotView()._getClippingRegion();
            // Clipping to the plot's region keeps segments from bars that are partly outside the
            // viewport from spilling past the plot area.
            render.drawGroup(null, region, null, (r) =>
            {
                var o = this._ownerView._waterfallConnectLineOverlayDefinition();
                // The default style is applied first, so any settings in the user's line style
                // option override it.
                _StyleUtility._applyStyle(r, this._ownerView._getDefaultStyle());
                _OptionUtility._applyLineStyleOption(r, o._option);

                ((ICartesianPlotView)plotView)._traverseCartesianGroupView<ITraverseContext>((groupView, traverseContext) =>
                {
                    foreach (var si in groupView._getCartesianSeriesViews())
                    {
                        var cpvs = si._viewportPointViews();
                        var len = cpvs.Count;
                        var i = 0;
                        while (i < len)
                        {
                            var leftPointView = cpvs[i];
                            // The last point has no right neighbour, so it only ends the previous
                            // pair. Four points give three segments at most.
                            var rightPointView = (i + 1) == cpvs.Count ? null : cpvs[i + 1];
                            // A hidden or missing point breaks the chain: no segment is drawn into
                            // it or out of it.
                            if (leftPointView != null && rightPointView != null && leftPointView._isVisible() && rightPointView._isVisible())
                            {
                                this._drawLine(r, leftPointView, rightPointView);
                            }
                            i++;
                        }
                    }
                }, null);
            });
            // Restores the transform saved by beginTransform above.
            render.restoreTransform();
        }

        #endregion
    }
}
