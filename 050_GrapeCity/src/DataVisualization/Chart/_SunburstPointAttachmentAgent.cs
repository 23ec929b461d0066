/*
 * Attaches data labels to sunburst segments by computing a polar point from the segment's center,
 * mid-sweep angle and a radius picked by annotation position. Unlike the cartesian radial agents,
 * it builds the point and both vectors directly from trigonometry rather than from axis or group
 * directions.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Drawing;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SunburstPointAttachmentAgent : _PointAttachmentAgent
    {
        #region view
        private readonly ISunburstPointView __view;
        protected ISunburstPointView _view()
        {
            return __view;
        }
        #endregion

        #region pointAttachmentInfo
        public override GrapeCity.DataVisualization.Chart.PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
        {
            // Returns null when no IAnnotationPosition can be queried from the object.
            var _annoPos = _queryInterface(obj, "IAnnotationPosition") as IAnnotationPosition;
            if ((object)_annoPos != null)
                return _getPointInfo(_view(), _annoPos.position);
            return null;
        }

        #endregion

        #region constructor
        public _SunburstPointAttachmentAgent(ISunburstPointView pointView)
        {
            __view = pointView;
        }

        #endregion

        #region _getPointInfo
        protected GrapeCity.DataVisualization.Chart.PointAttachInfo _getPointInfo(ISunburstPointView view, GrapeCity.DataVisualization.Options.AnnotationPosition position)
        {
            double _angle;
            double _r;
            // Center uses the ring's radial midpoint, Inside the inner radius, and all other
            // positions the outer radius.
            switch (position)
            {
                case Options.AnnotationPosition.Center:
                    _angle = view._getStartAngle() + view._getSweep() / 2;
                    _r = view._getInnerRadius() + (view._getRadius() - view._getInnerRadius()) / 2;
                    break;
                case Options.AnnotationPosition.Inside:
                    _angle = view._getStartAngle() + view._getSweep() / 2;
                    _r = view._getInnerRadius();
                    break;
                default:
                    _angle = (view._getStartAngle() + view._getSweep() / 2);
                    _r = view._getRadius();
                    break;
            }
            // Polar to cartesian: center (200,150), angle 0 and radius 80 give (280,150).
            Point _p = new Point(view._getCenter().x + Math.cos(_angle) * _r, view._getCenter().y + Math.sin(_angle) * _r);
            // Radial unit vector, with its normal a quarter turn ahead; at angle 0 these are (1,0)
            // and about (0,1).
            Vector _dir = new Vector(Math.cos(_angle), Math.sin(_angle));
            Vector _norm = new Vector(Math.cos(_angle + Math.PI / 2), Math.sin(_angle + Math.PI / 2));
            // The normal and radial vectors fill both the inside pair and the direction pair.
            return new PointAttachInfo(_p, _norm, _dir, _norm, _dir);
        }
        #endregion
    }

}
