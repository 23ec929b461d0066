/*
 * Radial variant of the parallel axis label that also carries a location, a rotation center and an
 * angle in degrees, all set from outside. When drawn, it writes the title as one line of text at
 * the location, styled by the axis label style and rotated by the angle around the center.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _RadialParallelAxisLabelView : _ParallelAxisLabelView, IRadialParallelAxisLabelView
    {
        private IPoint _location;
        private IPoint _center;
        private double _degree;

        public _RadialParallelAxisLabelView(_AxisView axisView, string title, double tick)
            : base(axisView, title, tick)
        {
            // The angle starts at 0 degrees, so a label whose angle is never set draws unrotated.
            _degree = 0;
        }

        public IPoint _getLocation()
        {
            return _location;
        }

        public void _setLocation(IPoint value)
        {
            _location = value;
        }

        public IPoint _getCenter()
        {
            return _center;
        }

        public void _setCenter(IPoint value)
        {
            _center = value;
        }

        public double _getDegree()
        {
            return _degree;
        }

        public void _setDegree(double value)
        {
            _degree = value;
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            IAxisOption axisOption = _axisView()._option();
            IPoint location = _getLocation();

            // Drawing is skipped when the axis hides its labels or when no location has been
            // assigned yet.
            if (axisOption.labels == AxisPosition.None)
            {
                return;
            }

            if (location == null)
            {
                return;
            }

            // Styling and the rotated string are drawn between beginTransform and
            // restoreTransform, a pair that must stay balanced.
            render.beginTransform();
            _OptionUtility._applyTextStyleOption(render, axisOption.labelStyle);
            // Degrees are turned into radians before the rotation matrix is built around the
            // center; for example, 90 degrees becomes about 1.5708 radians.
            var matrix = _MatrixUtility._buildRotateMatrix(_Util.degree2Rad(_getDegree()), _getCenter());
            render.drawSingleLineString(_title(), location.x, location.y, null, matrix);
            render.restoreTransform();
        }
    }
}
