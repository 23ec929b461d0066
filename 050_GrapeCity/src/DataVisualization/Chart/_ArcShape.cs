/*
 * Holds an immutable elliptical arc: a center point, separate horizontal and vertical radii, a
 * stroke width, and start and sweep angles, all set once by the constructor and exposed through
 * read-only properties. Point and shape hit tests always answer false. queryInterface returns the
 * instance itself for "IArcShape" and defers other names to the base class. equalsWith compares
 * every stored value, and clone builds a new arc from them.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _ArcShape : _BaseShape, IArcShape
    {
        private readonly IPoint _center;
        private readonly double _xRadius;
        private readonly double _yRadius;
        private readonly double _strokeWidth;
        private readonly double _startAngle;
        private readonly double _sweepAngle;
        public IPoint center
        {
            get
            {
                return this._center;
            }
        }
        public double xRadius
        {
            get
            {
                return this._xRadius;
            }
        }
        public double yRadius
        {
            get
            {
                return this._yRadius;
            }
        }
        /// <summary>
        /// Returns only the horizontal radius, so an arc with xRadius 40 and yRadius 20 reports 40
        /// here.
        /// </summary>
        [System.Obsolete("The \"IArcShape.radius\" has been deprecated.")]
        public double radius
        {
            get
            {
                return this._xRadius;
            }
        }
        /// <summary>
        /// Reads the same field as strokeWidth, so the two properties always agree.
        /// </summary>
        [System.Obsolete("The \"IArcShape.width\" has been deprecated; please use \"strokeWidth\" instead.")]
        public double width
        {
            get
            {
                return this._strokeWidth;
            }
        }
        public double strokeWidth
        {
            get
            {
                return this._strokeWidth;
            }
        }
        public double startAngle
        {
            get
            {
                return this._startAngle;
            }
        }
        public double sweepAngle
        {
            get
            {
                return this._sweepAngle;
            }
        }
        public _ArcShape(IPoint center, double xRadius, double yRadius, double strokeWidth, double startAngle, double sweepAngle)
        {
            this._center = center;
            this._xRadius = xRadius;
            this._yRadius = yRadius;
            this._strokeWidth = strokeWidth;
            this._startAngle = startAngle;
            this._sweepAngle = sweepAngle;
        }
        /// <summary>
        /// Ignores the point entirely and reports no hit, even for the arc's own center.
        /// </summary>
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
        /// <summary>
        /// The match is an exact, case-sensitive string comparison, so "iarcshape" falls through to
        /// the base class.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IArcShape")
            {
                return this;
            }
            else
            {
                return base.queryInterface(name);
            }
        }
        /// <summary>
        /// Reference identity is checked first, then null, then type; the type test uses "is", so a
        /// subclass instance can pass. The doubles are compared with "!=", so a NaN field makes an
        /// arc unequal to its clone, though still equal to itself.
        /// </summary>
        public override bool equalsWith(IShape other)
        {
            if((object)this == (object)other)
            {
                return true;
            }
            if(other == null)
            {
                return false;
            }
            if(!(other is _ArcShape))
            {
                return false;
            }
            _ArcShape that = (_ArcShape)other;
            if (!that.center.equalsWith(this.center))
            {
                return false;
            }
            if (that.xRadius != this.xRadius)
            {
                return false;
            }
            if (that.yRadius != this.yRadius)
            {
                return false;
            }
            if (that.strokeWidth != this.strokeWidth)
            {
                return false;
            }
            if (that.startAngle != this.startAngle)
            {
                return false;
            }
            if (that.sweepAngle != this.sweepAngle)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// The copy receives the same center reference rather than a new point.
        /// </summary>
        public override IShape clone()
        {
            return new _ArcShape(this.center, this.xRadius, this.yRadius, this.strokeWidth, this.startAngle, this.sweepAngle);
        }
    }
}
