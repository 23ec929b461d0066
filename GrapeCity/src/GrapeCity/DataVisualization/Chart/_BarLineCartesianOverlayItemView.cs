/*
 * Draws connector lines between neighbouring points of each series in a cartesian group. _drawView
 * walks each series' viewport points in order and, for every adjacent pair the series reports as
 * connected, calls _drawLink. _drawLink picks an end point on each shape: rectangle edges for xy
 * bars, angle and radius for radial bars, or polygon corners through _drawFunnelLink for funnels.
 * Which edge is used depends on whether an axis is reversed and whether the bar runs negative,
 * combined by _isFlipped. Layout does nothing; all work happens at draw time.
 */
using System;
using GrapeCity.DataVisualization.TypeScript;
using Math = System.Math;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BarLineCartesianOverlayItemView : _CartesianOverlayItemView<IBarLineCartesianOverlayView>
    {
        public _BarLineCartesianOverlayItemView(IBarLineCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView) : base(overlayView, overlayGroupView)
        {
        }

        /// <summary>
        /// Nothing to lay out: link end points are read from the point views' own geometry while
        /// drawing.
        /// </summary>
        protected override void _layoutContent(IRender render, IRenderContext context)
        {
        }

        /// <summary>
        /// A range point counts as negative when its value is below its previous value, with null
        /// read as 0 on either side. For example, value 3 and previous 5 gives true. Any other
        /// point, or a range point with no display value, uses the inverse of _isPositive.
        /// </summary>
        bool _isNegative(ICartesianPointView pointView)
        {
            var displayValue = pointView._isRangePointView() ? pointView._getDisplayValue() : null;
            return displayValue != null ? (displayValue.value ?? 0) < (displayValue.previous ?? 0) : !pointView._isPositive();
        }

        bool _isFlipped(bool reversed, bool negative)
        {
            // Exclusive or: a reversed axis or a negative bar alone flips the edge, and both
            // together cancel out. For example, reversed true and negative true gives false.
            if ((reversed && !negative) || (!reversed && negative)) { return true; }
            else { return false; };
        }

        void _drawLink(IRender render, IPointView startView, IPointView endView)
        {
            // Both ends stay null when the two views are of different or unhandled kinds, so the
            // null check before drawing skips the pair.
            IPoint start = null, end = null;
            var groupView = _overlayGroupView._getCartesianGroupView();
            var horizontalReversed = groupView._horizontalAxisView()._scaleModel._getReversed();
            var verticalReversed = groupView._verticalAxisView()._scaleModel._getReversed();
            if (startView is _FunnelCartesianPointView && endView is _FunnelCartesianPointView) {
                _drawFunnelLink(render, startView as _FunnelCartesianPointView, endView as _FunnelCartesianPointView);
                return;
            }else if (startView is _BarXyCartesianPointView && endView is _BarXyCartesianPointView) {
                var startBar = startView as _BarXyCartesianPointView;
                var endBar = endView as _BarXyCartesianPointView;
                // With swapped axes, the horizontal reversal together with the sign picks the left
                // or right edge of each bar. The start takes the top edge and the end the bottom
                // edge, and the two trade places when the vertical axis is reversed.
                if (_swapAxes()) {
                    if (_isFlipped(horizontalReversed, _isNegative(startBar))) { start = new Point(startBar._rectangle().left, verticalReversed ? startBar._rectangle().bottom : startBar._rectangle().top); }
                    else { start = new Point(startBar._rectangle().right, verticalReversed ? startBar._rectangle().bottom : startBar._rectangle().top); }
                    if (_isFlipped(horizontalReversed, _isNegative(endBar))) { end = new Point(endBar._rectangle().left, verticalReversed ? endBar._rectangle().top : endBar._rectangle().bottom); }
                    else { end = new Point(endBar._rectangle().right, verticalReversed ? endBar._rectangle().top : endBar._rectangle().bottom); }
                }
                else {
                    // Without swapping, the sign and vertical reversal choose the top or bottom
                    // for each end. x runs from the start's right edge to the end's left edge,
                    // mirrored when the horizontal axis is reversed.
                    double y;
                    if (_isFlipped(verticalReversed, _isNegative(startBar))) { y = startBar._rectangle().bottom; }
                    else { y = startBar._rectangle().top; }
                    start = new Point(horizontalReversed ? startBar._rectangle().left : startBar._rectangle().right, y);
                    if (_isFlipped(verticalReversed, _isNegative(endBar))) { y = endBar._rectangle().bottom; }
                    else { y = endBar._rectangle().top; }
                    end = new Point(horizontalReversed ? endBar._rectangle().right : endBar._rectangle().left, y);
                }
            } else if (startView is IBarRadialCartesianPointView && endView is IBarRadialCartesianPointView) {
                var startRadial = startView as IBarRadialCartesianPointView; var endRadial = endView as IBarRadialCartesianPointView;
                double angle;
                if (_swapAxes()) {
                    // The radial case mirrors the bar case. The flip selects the sector's start
                    // angle or its end (start plus sweep), and the other axis's reversal trades
                    // the outer and inner radius between the two ends.
                    angle = _isFlipped(horizontalReversed, _isNegative(startRadial)) ? startRadial._getStartAngle() : startRadial._getStartAngle() + startRadial._getSweep();
                    start = startRadial._getPointCoordOnDonutShape(angle, verticalReversed ? startRadial._getInnerRadius() : startRadial._getRadius());
                    angle = _isFlipped(horizontalReversed, _isNegative(endRadial)) ? endRadial._getStartAngle() : endRadial._getStartAngle() + endRadial._getSweep();
                    end = endRadial._getPointCoordOnDonutShape(angle, verticalReversed ? endRadial._getRadius() : endRadial._getInnerRadius());
                }
                else {
                    angle = _isFlipped(verticalReversed, _isNegative(startRadial)) ? startRadial._getStartAngle() : startRadial._getStartAngle() + startRadial._getSweep();
                    start = startRadial._getPointCoordOnDonutShape(angle, horizontalReversed ? startRadial._getInnerRadius() : startRadial._getRadius());
                    angle = _isFlipped(verticalReversed, _isNegative(endRadial)) ? endRadial._getStartAngle() : endRadial._getStartAngle() + endRadial._getSweep();
                    end = endRadial._getPointCoordOnDonutShape(angle, horizontalReversed ? endRadial._getRadius() : endRadial._getInnerRadius());
                };
            }
            if (start == null || end == null) { return; }
            render.drawLine(start.x, start.y, end.x, end.y, null, null);
        }

        void _drawFunnelLink(IRender render, _FunnelCartesianPointView startView, _FunnelCartesianPointView endView)
        {
            IPoint start = null, end = null;
            // A funnel link runs from the start polygon's top right corner to the end polygon's
            // top left corner. Nothing is drawn if either polygon or either corner is null.
            if (startView._getFunnelPolygon() != null && endView._getFunnelPolygon() != null) {
                start = startView._getFunnelPolygon().rightTop;
                end = endView._getFunnelPolygon().leftTop;
                if (start != null && end != null) {
                    render.drawLine(start.x, start.y, end.x, end.y, null, null);
                }
            } else {
                return;
            };
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            // Links are drawn only on the non-label pass. The transform begun here is restored at
            // the end of the same branch.
            if (!context._renderLabel) {render.beginTransform();
                ICartesianGroupView groupView = _overlayGroupView._getCartesianGroupView();
                IRegion clippingRegion = groupView._getCartesianPlotView()._getClippingRegion();
                {
                    // Drawing happens inside a group clipped to the plot view's clipping region,
                    // so links are cut at the plot bounds.
                    render.drawGroup(null, clippingRegion, null, groupRender =>
                    {
                        {
                            // The owner's bar-line style is cloned before it is applied to the
                            // group render.
                            IStyle style = _StyleCloneMaker._styleCloneMaker._cloneOf(_ownerView._getBarLineStyle());
                            _StyleUtility._applyStyle(groupRender, style);
                            foreach (var seriesView in groupView._getCartesianSeriesViews()) {
                                {
                                    var pointViews = seriesView._viewportPointViews();
                                    var count = pointViews.Count;
                                    // The loop stops at count - 1 so each index pairs with its
                                    // successor. A series with zero or one viewport point draws
                                    // nothing.
                                    for (var index = 0; index < count - 1; index++) {
                                        var startView = pointViews.@get(index);
                                        var endView = pointViews.@get(index + 1);
                                        // The series decides whether a pair is linked, and
                                        // unconnected pairs are skipped.
                                        if (seriesView._getConnectedStatus(startView, endView)) {
                                            _drawLink(groupRender, startView, endView);
                                        }
                                    }
                                }
                            }
                        }
                    });
                };
                render.restoreTransform();
            }
        }
    }

}
