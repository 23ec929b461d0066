/*
 * Computes where a data label attaches to a radial bar segment drawn as a donut ring, returning a
 * point plus inside and direction vectors. _filter decides whether the agent applies: it accepts
 * only polygonal or radial axis modes with unswapped axes. pointAttachmentInfo reads the requested
 * IAnnotationPosition and dispatches to one of two _getPointInfo overloads. Center positions use
 * the middle of the segment. Other positions use the placement to pick an angular edge or a radial
 * edge, and the choice flips when the relevant axis is reversed.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Drawing;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DonutPointAttachmentAgent : _PointAttachmentAgent
    {
        #region pointView
        /// <summary>
        /// Point view supplied at construction; every geometry query below reads angles and radii
        /// from it.
        /// </summary>
        private readonly GrapeCity.DataVisualization.Chart.IBarRadialCartesianPointView _pointView_1;
        protected GrapeCity.DataVisualization.Chart.IBarRadialCartesianPointView _pointView()
        {
            return _pointView_1;
        }
        #endregion

        #region _filter
        /// <summary>
        /// Returns true only in Polygonal or Radial axis mode when the axes are not swapped, and
        /// false for any other mode. In those two modes this is the exact opposite of the pie
        /// agent's test.
        /// </summary>
        public override bool _filter(IQueryInterface obj)
        {
            // Assumes the plot view is an ICartesianPlotView; the cast result is used without a
            // null check.
            var _plot = _pointView()._getPlotView() as ICartesianPlotView;
            var _mode = _plot._getCartesianPlotDefinition()._getAxisMode();
            switch (_mode)
            {
                case GrapeCity.DataVisualization.Options.AxisMode.Polygonal:
                    return !_plot._swapAxes();
                case GrapeCity.DataVisualization.Options.AxisMode.Radial:
                    return !_plot._swapAxes();
            }
            return false;
        }

        #endregion

        #region pointAttachmentInfo
        public override GrapeCity.DataVisualization.Chart.PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
        {
            // Without an IAnnotationPosition on the queried object there is nothing to place, so
            // null is returned.
            var _annoPos = _queryInterface(obj, "IAnnotationPosition") as IAnnotationPosition;
            if ((object)_annoPos != null)
                return _getPointInfo(_pointView(), _annoPos.placement, _annoPos.position);
            else
                return null;
        }

        #endregion

        #region constructor
        public _DonutPointAttachmentAgent(GrapeCity.DataVisualization.Chart.IBarRadialCartesianPointView pointView)
        {
            _pointView_1 = pointView;
        }

        #endregion

        #region _getPointInfo
        /// <summary>
        /// Center positions are handled here; every other position goes to the placement-based
        /// overload, which does not look at the position.
        /// </summary>
        private GrapeCity.DataVisualization.Chart.PointAttachInfo _getPointInfo(IBarRadialCartesianPointView _view, GrapeCity.DataVisualization.Options.Placement _placement, GrapeCity.DataVisualization.Options.AnnotationPosition _position)
        {
            if (_position != Options.AnnotationPosition.Center)
                return _getPointInfo(_view, _placement);

            Vector _xInside;
            Vector _yInside;
            // Mid-sweep angle: a segment starting at 0 with sweep π/2 gives π/4.
            double _angle = _view._getStartAngle() + _view._getSweep() / 2;
            // The vertical axis view is expected to be an IRadialAxisView; whether it is reversed
            // decides which of the two inside vectors is reversed.
            if ((_view._getCartesianSeriesView()._getCartesianGroupView()._verticalAxisView() as GrapeCity.DataVisualization.Chart.IRadialAxisView)._scaleModel._getReversed())
            {
                _xInside = new Vector(Math.cos(_angle), Math.sin(_angle));
                _yInside = new Vector(Math.cos(_angle + Math.PI / 2), Math.sin(_angle + Math.PI / 2)).reverse();
            }
            else
            {
                _xInside = new Vector(Math.cos(_angle), Math.sin(_angle)).reverse();
                _yInside = new Vector(Math.cos(_angle + Math.PI / 2), Math.sin(_angle + Math.PI / 2));
            }
            // Midway between the inner and outer radius, e.g. inner 40 and outer 100 give 70.
            double _r = _view._getInnerRadius() + (_view._getRadius() - _view._getInnerRadius()) / 2;
            IPoint _p = _view._getPointCoordOnDonutShape(_angle, _r);
            // Direction comes from the group view at the same angle, independent of the inside
            // vectors chosen above.
            _XYDirection _p_xyDir = Chart.AnnotationLib._getXYDirection(_view._getCartesianSeriesView()._getCartesianGroupView(), _angle);
            return new PointAttachInfo(_p, _xInside, _yInside, _p_xyDir.xDir, _p_xyDir.yDir);
        }

        private GrapeCity.DataVisualization.Chart.PointAttachInfo _getPointInfo(IBarRadialCartesianPointView _view, GrapeCity.DataVisualization.Options.Placement _placement)
        {
            Vector _xInside;
            Vector _yInside;
            IPoint _pos;
            double _angle;
            // Auto, Top and Bottom attach at an angular edge of the segment; every other placement
            // attaches at a radial edge in the else branch.
            if (_placement == Options.Placement.Auto || _placement == Options.Placement.Top || _placement == Options.Placement.Bottom)
            {
                bool _isTop = _placement == Options.Placement.Top;
                if (_placement == Options.Placement.Auto)
                {
                    // Auto treats a positive point as Top and any other as Bottom.
                    _isTop = _view._isPositive();
                }
                // The start edge is used when the axis is unreversed and the label goes to the
                // bottom, or reversed and to the top. E.g. Top on an unreversed axis gives true !=
                // true, which is false, so the end edge at start plus sweep is chosen.
                if (!(_view._getCartesianSeriesView()._getCartesianGroupView()._verticalAxisView() as GrapeCity.DataVisualization.Chart.IRadialAxisView)._scaleModel._getReversed() != _isTop)
                {
                    _angle = _view._getStartAngle();
                    _xInside = new Vector(Math.cos(_angle), Math.sin(_angle));
                    _yInside = new Vector(Math.cos(_angle + Math.PI / 2), Math.sin(_angle + Math.PI / 2)).reverse();
                }
                else
                {
                    _angle = _view._getStartAngle() + _view._getSweep();
                    _xInside = new Vector(Math.cos(_angle), Math.sin(_angle)).reverse();
                    _yInside = new Vector(Math.cos(_angle + Math.PI / 2), Math.sin(_angle + Math.PI / 2));
                }
                // Radial midpoint (inner + outer) / 2, the same value the Center case derives.
                _pos = _view._getPointCoordOnDonutShape(_angle, (_view._getInnerRadius() + _view._getRadius()) / 2);
            }
            else
            {
                _angle = _view._getStartAngle() + _view._getSweep() / 2;
                // Any placement other than Right, Left included, takes the non-right path.
                bool _isRight = _placement == Options.Placement.Right;
                double _radius;
                // Uses the horizontal axis's reversal. Unreversed with Right gives true != true,
                // so the inner radius is chosen; unreversed with Left uses the outer radius.
                if (!(_view._getCartesianSeriesView()._getCartesianGroupView()._horizontalAxisView() as GrapeCity.DataVisualization.Chart.IRadialAxisView)._scaleModel._getReversed() != _isRight)
                {
                    _radius = _view._getRadius();
                    _xInside = new Vector(Math.cos(_angle + Math.PI / 2), Math.sin(_angle + Math.PI / 2));
                    _yInside = new Vector(Math.cos(_angle), Math.sin(_angle));
                }
                else
                {
                    _radius = _view._getInnerRadius();
                    _xInside = new Vector(Math.cos(_angle + Math.PI / 2), Math.sin(_angle + Math.PI / 2)).reverse();
                    _yInside = new Vector(Math.cos(_angle), Math.sin(_angle)).reverse();
                }
                _pos = _view._getPointCoordOnDonutShape(_angle, _radius);
            }
            var _xydir = Chart.AnnotationLib._getXYDirection(_view._getCartesianSeriesView()._getCartesianGroupView(), _angle);
            return new PointAttachInfo(_pos, _xInside, _yInside, _xydir.xDir, _xydir.yDir);
        }
        #endregion

    }
}
