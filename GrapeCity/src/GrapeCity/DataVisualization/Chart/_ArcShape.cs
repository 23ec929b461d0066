/*
 * Describes an elliptical arc by its center, two radii, stroke width, start angle and sweep angle,
 * all fixed at construction and read through read-only properties. It plugs into the base shape
 * protocol by reporting type "Arc", answering "IArcShape" interface queries itself, comparing
 * field by field and cloning into a new instance with the same values. Containment and
 * intersection checks return false for every input.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ArcShape : _BaseShape, IArcShape
    {
        private readonly IPoint _center;
        private readonly double _xRadius, _yRadius, _strokeWidth, _startAngle, _sweepAngle;

        public IPoint center
        {
            get { return _center; }
        }

        public double xRadius
        {
            get { return _xRadius; }
        }

        public double yRadius
        {
            get { return _yRadius; }
        }

        /// <summary>
        /// Returns only the horizontal radius, so with xRadius 10 and yRadius 5 it reports 10.
        /// </summary>
        [Obsolete("The \"IArcShape.radius\" has been deprecated.")]
        public double radius
        {
            get { return _xRadius; }
        }

        [Obsolete("The \"IArcShape.width\" has been deprecated; please use \"strokeWidth\" instead.")]
        public double width
        {
            get { return _strokeWidth; }
        }

        public double strokeWidth
        {
            get { return _strokeWidth; }
        }

        public double startAngle
        {
            get { return _startAngle; }
        }

        public double sweepAngle
        {
            get { return _sweepAngle; }
        }

        /// <summary>
        /// The center reference is stored as passed, and clone hands the same reference on, so
        /// copies share one center object.
        /// </summary>
        public _ArcShape(IPoint center, double xRadius, double yRadius, double strokeWidth, double startAngle, double sweepAngle)
        {
            this._center = center;
            this._xRadius = xRadius;
            this._yRadius = yRadius;
            this._strokeWidth = strokeWidth;
            this._startAngle = startAngle;
            this._sweepAngle = sweepAngle;
        }

        public override bool _contains(IPoint point)
        {
            return false;
        }

        public override bool _intersectsWith(IShape other)
        {
            return false;
        }

        public override string type
        {
            get { return "Arc"; }
        }

        public override IQueryInterface queryInterface(string name)
        {
            // The match is exact and case-sensitive; any other name is handed to the base class.
            if (name == "IArcShape")
            {
                return this;
            }

            return base.queryInterface(name);
        }

        public override bool equalsWith(IShape other)
        {
            if (other == null) return false;
            if ((object)this == (object)other) return true;
            // Only _ArcShape instances, or subclasses of it, can compare equal, even if another
            // shape holds the same values.
            if (!(other is _ArcShape)) return false;
            _ArcShape o = other as _ArcShape;
            if (!o.center.equalsWith(center)) return false;
            // Radii and angles use exact double comparison, so two separate arcs holding NaN never
            // compare equal.
            if (o.xRadius != this.xRadius) return false;
            if (o.yRadius != this.yRadius) return false;
            if (o.strokeWidth != this.strokeWidth) return false;
            if (o.startAngle != this.startAngle) return false;
            if (o.sweepAngle != this.sweepAngle) return false;
            return true;
        }

        public override IShape clone()
        {
            return new _ArcShape(center, xRadius, yRadius, strokeWidth, startAngle, sweepAngle);
        }
    }
}
