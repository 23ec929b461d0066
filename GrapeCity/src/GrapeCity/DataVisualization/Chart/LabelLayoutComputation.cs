/*
 * Four mutable data holders for label layout values, each wrapping private fields in get/set
 * properties with no validation, clamping or unit conversion. A property returns exactly what was
 * last assigned, and until it is set it returns 0 for doubles or null for references. The classes
 * do not reference each other, keep no shared state and need no particular order of calls.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Six double settings, each starting at 0; a reader gets 0 from any of them that was never
    /// assigned, so values such as the steps should be set before use.
    /// </summary>
    public class _LabelLayoutInfo
    {
        double _angleStep;
        public double angleStep
        {
            get { return _angleStep; }
            set { _angleStep = value; }
        }
        double _pushAngleStep;
        public double pushAngleStep
        {
            get { return _pushAngleStep; }
            set { _pushAngleStep = value; }
        }
        double _angleRange;
        public double angleRange
        {
            get { return _angleRange; }
            set { _angleRange = value; }
        }
        double _radiusStep;
        public double radiusStep
        {
            get { return _radiusStep; }
            set { _radiusStep = value; }
        }
        double _pointNormalizeUnit;
        public double pointNormalizeUnit
        {
            get { return _pointNormalizeUnit; }
            set { _pointNormalizeUnit = value; }
        }

        double _horizontalLineWidth;
        public double horizontalLineWidth
        {
            get { return _horizontalLineWidth; }
            set { _horizontalLineWidth = value; }
        }
    }

    /// <summary>
    /// Groups a rectangle, a list of points, a single point, a radius and an angle for one label.
    /// </summary>
    public class _LabelPositionInformation
    {
        _RectangleShape _rotatedRectangle;
        public _RectangleShape rotatedRectangle
        {
            get { return _rotatedRectangle; }
            set { _rotatedRectangle = value; }
        }

        /// <summary>
        /// The setter keeps the list reference itself, so changes the caller makes to that list
        /// later also show up here.
        /// </summary>
        List<IPoint> _linePoints;
        public List<IPoint> linePoints
        {
            get { return _linePoints; }
            set { _linePoints = value; }
        }

        /// <summary>
        /// Holds the point reference as given; null until set.
        /// </summary>
        IPoint _connectionPoint;
        public IPoint connectionPoint
        {
            get { return _connectionPoint; }
            set { _connectionPoint = value; }
        }

        double _radius;
        public double radius
        {
            get { return _radius; }
            set { _radius = value; }
        }

        double _angle;
        public double angle
        {
            get { return _angle; }
            set { _angle = value; }
        }
    }
    /// <summary>
    /// A point paired with a radius and an angle; nothing here keeps the three consistent with each
    /// other.
    /// </summary>
    public class _Location
    {
        IPoint _point;
        public IPoint point
        {
            get { return _point; }
            set { _point = value; }
        }

        double _radius;
        public double radius
        {
            get { return _radius; }
            set { _radius = value; }
        }

        double _angle;
        public double angle
        {
            get { return _angle; }
            set { _angle = value; }
        }
    }

    /// <summary>
    /// Six per-label values for a pie: start angle, sweep, angle, size, radius and offset, stored
    /// independently with no range checks.
    /// </summary>
    public class _PieLabelInformation
    {
        double _startAngle;
        public double startAngle
        {
            get { return _startAngle; }
            set { _startAngle = value; }
        }

        double _sweep;
        public double sweep
        {
            get { return _sweep; }
            set { _sweep = value; }
        }

        double _angle;
        public double angle
        {
            get { return _angle; }
            set { _angle = value; }
        }

        /// <summary>
        /// A reference typed by the ISize interface; null until set.
        /// </summary>
        ISize _size;
        public ISize size
        {
            get { return _size; }
            set { _size = value; }
        }

        double _radius;
        public double radius
        {
            get { return _radius; }
            set { _radius = value; }
        }

        double _offset;
        public double offset
        {
            get { return _offset; }
            set { _offset = value; }
        }
    }
}
