/*
 * Lays out mirrored radial and polygonal Cartesian coordinate systems by adjusting the base radial
 * layout. A view is accepted only when its definition type is one of the two mirror types and at
 * least one vertical axis is mirrored; otherwise null is returned. Mirrored vertical axes are
 * centred on their start angle and span half the sweep, while other vertical axes fall back to the
 * horizontal-axis range.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DefaultMirrorRadialCartesianCoordinateSystemViewLayoutPolicy : _DefaultRadialCartesianCoordinateSystemViewLayoutPolicy
    {

        protected override IRadialCartesianCoordinateSystemView _convertCoordinateSystemView(ICoordinateSystemView view)
        {
            var cartesianCoordinateSystemView = null as IRadialCartesianCoordinateSystemView;
            var type = view._getDefinition()._type;
            if (view is ICartesianCoordinateSystemView && view is IRadialCartesianCoordinateSystemView && (type == "MirrorCartesianRadial" || type == "MirrorCartesianPolygonal"))
            {
                cartesianCoordinateSystemView = view as IRadialCartesianCoordinateSystemView;
                if (cartesianCoordinateSystemView._getVerticalAxisViews().some(_a => _a._isMirror()))
                {
                    return cartesianCoordinateSystemView;
                }
            }
            return null;
        }

        protected override double _getStartAngle(IRadialAxisView verticalAxisView)
        {
            // Centres the sweep on the axis start angle: a start of 90 with a sweep of 180 begins
            // at 0.
            return verticalAxisView._startAngle() - verticalAxisView._sweep * 0.5;
        }

        protected override void _setVerticalAxisRange(IRadialAxisView verticalAxisView, double startAngle, double sweep)
        {
            if (verticalAxisView._isMirror())
            {
                var forwardDirection = verticalAxisView._getIsForwardDirection();
                if (forwardDirection == true)
                {
                    // A forward axis covers half the sweep in the positive direction, so a start
                    // of 0 with a sweep of 180 gives [0, 90].
                    verticalAxisView._scaleModel._setRange(new List<double> { startAngle, startAngle + sweep * 0.5 });
                    return;
                }
                // A reverse axis covers the same half sweep in the negative direction, so a start
                // of 0 with a sweep of 180 gives [0, -90].
                verticalAxisView._scaleModel._setRange(new List<double> { startAngle, startAngle - sweep * 0.5 });
                return;
            }
            // A non-mirrored vertical axis gets the horizontal-axis range over the full sweep.
            this._setHorizontalAxisRange(verticalAxisView, startAngle, sweep);
        }

        protected override double _layoutVerticalAxisView(IRadialAxisView axisView, IRender render, IRenderContext context, IRectangle coordinateSystemRect, double radius, IPoint center, double verticalAxisRadiusCount, double verticalAxisHeight, double verticalAxisTitleHeight)
        {
            if (axisView._isMirror())
            {
                _layoutAxisView(axisView, render, context, coordinateSystemRect, radius, center);
                // The count comes back unchanged, so a mirrored axis takes no radial slot from
                // later vertical axes.
                return verticalAxisRadiusCount;
            }
            return base._layoutVerticalAxisView(axisView, render, context, coordinateSystemRect, radius, center, verticalAxisRadiusCount, verticalAxisHeight, verticalAxisTitleHeight);
        }
    }
}
