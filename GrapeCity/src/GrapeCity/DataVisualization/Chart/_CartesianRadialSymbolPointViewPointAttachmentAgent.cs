/*
 * Supplies attachment info for annotations placed on symbol points when the plot is in radial or
 * polygonal axis mode, and _filter rejects every other mode. pointAttachmentInfo needs an
 * annotation position, then takes the symbol's bounding rectangle and builds a direction running
 * from the plot centre through the symbol centre. Along that direction the anchor is set at the
 * symbol centre, or half its height inward or outward. _onAttached adds each attached overlay item
 * to the point view's own list.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianRadialSymbolPointViewPointAttachmentAgent : _PointAttachmentAgent
    {
        readonly ISymbolCartesianPointView pointView;

        protected ISymbolCartesianPointView _pointView()
        {
            return pointView;
        }

        public override bool _filter(IQueryInterface obj)
        {
            var axisMode = this._pointView()._getCartesianSeriesView()._getCartesianGroupView()
                ._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();
            return axisMode == AxisMode.Polygonal || axisMode == AxisMode.Radial;
        }

        public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
        {
            // Without an annotation position no info is produced.
            var annPosition = _queryInterface(obj, "IAnnotationPosition") as IAnnotationPosition;
            if (annPosition != null)
            {
                return this._getPointInfo(this._pointView(), annPosition.position);
            }
            return null;
        }
        public _CartesianRadialSymbolPointViewPointAttachmentAgent(ISymbolCartesianPointView pointView) : base()
        {
            this.pointView = pointView;
        }
        public override void _onAttached(IOverlayItemView overlayItemView)
        {
            this._pointView()._overlayItemViews().push(overlayItemView);
        }
        protected PointAttachInfo _getPointInfo(ICartesianPointView pointView, AnnotationPosition position)
        {
            var overlayInfo = new PointAttachInfo(
                null,
                Vector.horizon(),
                Vector.vertical(),
                Vector.horizon(),
                Vector.vertical()
            );
            // A point view with no bounding rectangle gives null rather than default info.
            var pointViewRect = pointView._boundRectangle();
            if (pointViewRect == null)
                return null;
            var plotView = pointView._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView();
            var axisMode = plotView._getCartesianPlotDefinition()._getAxisMode();
            // In any other axis mode the default horizon/vertical directions are returned with a
            // null point.
            if (axisMode == AxisMode.Radial || axisMode == AxisMode.Polygonal)
            {
                var center = plotView._getCenter();
                var pointPosition = pointViewRect.center;
                Vector vertical;
                Vector horizon;
                // A symbol sitting exactly on the centre would give a zero radial vector, so the
                // mid-sweep angle of the angle axis is used instead.
                if (pointPosition.equalsWith(center))
                {
                    var radialAxis = pointView._getCartesianSeriesView()._getCartesianGroupView()._verticalAxisView() as IRadialAxisView;
                    double angle = radialAxis._startAngle() + radialAxis._sweep / 2d;
                    horizon = new Vector(Math.cos(angle + Math.PI / 2d), Math.sin(angle + Math.PI / 2d));
                    vertical = new Vector(Math.cos(angle), Math.sin(angle));
                }
                else
                {
                    // The radial vector runs from the plot centre to the symbol centre, and
                    // horizon is a perpendicular to it.
                    vertical = new Vector(pointPosition.x - center.x, pointPosition.y - center.y);
                    horizon = Vector.getPerp(vertical, false);
                }
                // Inside and Outside step back or forward along the radial vector by half the
                // rectangle height; any other position leaves the point null.
                switch (position)
                {
                    case AnnotationPosition.Center:
                        overlayInfo.point = pointPosition.clone();
                        break;
                    case AnnotationPosition.Inside:
                        overlayInfo.point = Vector.endPoint(pointPosition, vertical, -pointViewRect.height / 2d);
                        break;
                    case AnnotationPosition.Outside:
                        overlayInfo.point = Vector.endPoint(pointPosition, vertical, pointViewRect.height / 2d);
                        break;
                }
                overlayInfo.xDir = horizon;
                overlayInfo.yDir = vertical;
                // The angle between the radial direction and horizon selects the offset directions
                // from the group view.
                var diffAngle = Vector.angle(vertical, Vector.horizon());
                var dir = AnnotationLib._getXYDirection(pointView._getCartesianSeriesView()._getCartesianGroupView(), diffAngle);
                overlayInfo.xOffsetDir = dir.xDir;
                overlayInfo.yOffsetDir = dir.yDir;
            }
            return overlayInfo;
        }
    }
}
