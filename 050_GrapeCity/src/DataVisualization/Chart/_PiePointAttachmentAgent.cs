/*
 * Attaches data labels to a radial bar segment drawn as a pie slice, and applies only when the
 * axes are swapped in polygonal or radial mode. pointAttachmentInfo reads the requested annotation
 * position. _pointAttachmentInfo turns that position into a radius at the segment's mid-sweep
 * angle and converts it to a point with the view's donut-shape coordinate helper. The inside and
 * direction vector pairs of the result both come from the same group direction at that angle.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Drawing;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PiePointAttachmentAgent : _PointAttachmentAgent
    {
        #region pointView
        private readonly GrapeCity.DataVisualization.Chart.IBarRadialCartesianPointView _pointView_3;
        protected GrapeCity.DataVisualization.Chart.IBarRadialCartesianPointView _pointView()
        {
            return _pointView_3;
        }
        #endregion

        #region _filter
        /// <summary>
        /// True only for Polygonal or Radial mode with swapped axes, the complement of the donut
        /// agent in those modes; every other mode returns false.
        /// </summary>
        public override bool _filter(IQueryInterface obj)
        {
            var _plot = _pointView()._getPlotView() as ICartesianPlotView;
            var _mode = _plot._getCartesianPlotDefinition()._getAxisMode();
            switch (_mode)
            {
                case GrapeCity.DataVisualization.Options.AxisMode.Polygonal:
                    return _plot._swapAxes();
                case GrapeCity.DataVisualization.Options.AxisMode.Radial:
                    return _plot._swapAxes();
                default:
                    return false;
            }
        }

        #endregion

        #region pointAttachmentInfo
        public override GrapeCity.DataVisualization.Chart.PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
        {
            var _annoPos = _queryInterface(obj, "IAnnotationPosition") as IAnnotationPosition;
            // Null when the object carries no IAnnotationPosition; only the position is used here,
            // never the placement.
            if ((object)_annoPos != null)
                return _pointAttachmentInfo(_pointView(), _annoPos.position);
            return null;
        }

        #endregion

        #region constructor
        public _PiePointAttachmentAgent(GrapeCity.DataVisualization.Chart.IBarRadialCartesianPointView pointView)
        {
            _pointView_3 = pointView;
        }

        #endregion

        #region _pointAttachmentInfo
        private GrapeCity.DataVisualization.Chart.PointAttachInfo _pointAttachmentInfo(IBarRadialCartesianPointView _view, GrapeCity.DataVisualization.Options.AnnotationPosition _position)
        {
            double _r;
            double _angle;
            // The angle is mid-sweep in every case and only the radius varies. With inner 0 and
            // outer 100, Center gives 50, Inside gives 0 and every other position gives 100.
            switch (_position)
            {
                case Options.AnnotationPosition.Center:
                    _angle = _view._getStartAngle() + _view._getSweep() / 2;
                    _r = _view._getInnerRadius() + (_view._getRadius() - _view._getInnerRadius()) / 2;
                    break;
                case Options.AnnotationPosition.Inside:
                    _angle = _view._getStartAngle() + _view._getSweep() / 2;
                    _r = _view._getInnerRadius();
                    break;
                default:
                    _angle = (_view._getStartAngle() + _view._getSweep() / 2);
                    _r = _view._getRadius();
                    break;
            }
            IPoint _p = _view._getPointCoordOnDonutShape(_angle, _r);
            _XYDirection _p_xyDir = Chart.AnnotationLib._getXYDirection(_view._getCartesianSeriesView()._getCartesianGroupView(), _angle);
            // The group's x and y directions are passed twice, once as the inside vectors and once
            // as the direction vectors.
            return new PointAttachInfo(_p, _p_xyDir.xDir, _p_xyDir.yDir, _p_xyDir.xDir, _p_xyDir.yDir);
        }
        #endregion
    }

}
