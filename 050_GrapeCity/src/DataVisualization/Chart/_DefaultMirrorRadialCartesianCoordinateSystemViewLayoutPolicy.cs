/*
 * Adapts the radial Cartesian layout to mirrored coordinate systems, where a mirror vertical axis
 * covers half of the sweep. A view is accepted only when its definition type is a mirror radial or
 * polygonal kind and at least one vertical axis is mirrored; otherwise the conversion returns
 * null. The start angle is moved back by half the sweep. Mirrored axes get a half-sweep range in
 * their own direction, while non-mirrored vertical axes take the horizontal axis range. Mirrored
 * axes are laid out like plain axes and leave the radius count as it was.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DefaultMirrorRadialCartesianCoordinateSystemViewLayoutPolicy : _DefaultRadialCartesianCoordinateSystemViewLayoutPolicy
    {
        protected override IRadialCartesianCoordinateSystemView _convertCoordinateSystemView(ICoordinateSystemView view)
        {
            var radialCartesianView = default(IRadialCartesianCoordinateSystemView);
            var type = view._getDefinition()._type;
            // Both interfaces are required, so a view with a matching type but missing either one
            // still yields null.
            if (view is ICartesianCoordinateSystemView && view is IRadialCartesianCoordinateSystemView)
            {
                switch (type)
                {
                    case "MirrorCartesianRadial":
                    case "MirrorCartesianPolygonal":
                        radialCartesianView = view as IRadialCartesianCoordinateSystemView;
                        var verticalAxisViews = radialCartesianView._getVerticalAxisViews();
                        // A matching type with no mirrored vertical axis breaks out and falls
                        // through to null.
                        if (verticalAxisViews.some(a => a._isMirror()))
                        {
                            return radialCartesianView;
                        }
                        break;
                }
            }
            return null;
        }

        protected override double _getStartAngle(IRadialAxisView verticalAxisView)
        {
            // For example, start angle 90 with sweep 180 gives 0.
            return (verticalAxisView._startAngle() - verticalAxisView._sweep * 0.5);
        }

        protected override void _setVerticalAxisRange(IRadialAxisView verticalAxisView, double startAngle, double sweep)
        {
            if (verticalAxisView._isMirror())
            {
                if (verticalAxisView._getIsForwardDirection() == true)
                {
                    // For example, start 0 and sweep 180 give the range [0, 90].
                    verticalAxisView._scaleModel._setRange(new List<double>
                    {
                        startAngle, startAngle + (sweep * 0.5)
                    });
                }
                else
                {
                    // Counts down instead, so start 0 and sweep 180 give [0, -90].
                    verticalAxisView._scaleModel._setRange(new List<double>
                    {
                        startAngle, startAngle - (sweep * 0.5)
                    });
                }
            }
            else
            {
                _setHorizontalAxisRange(verticalAxisView, startAngle, sweep);
            }
        }

        protected override double _layoutVerticalAxisView(IRadialAxisView axisView, IRender render, IRenderContext context, IRectangle coordinateSystemRect, double radius, IPoint center, double verticalAxisRadiusCount, double verticalAxisHeight, double verticalAxisTitleHeight)
        {
            if (axisView._isMirror())
            {
                _layoutAxisView(axisView, render, context, coordinateSystemRect, radius, center);
                // The incoming count is returned unchanged, so a mirrored axis takes no radius
                // slot from later axes.
                return verticalAxisRadiusCount;
            }
            return base._layoutVerticalAxisView(axisView, render, context, coordinateSystemRect, radius, center, verticalAxisRadiusCount, verticalAxisHeight, verticalAxisTitleHeight);
        }
    }
}
