/*
 * Keeps anchor-related transform state for a chart element: a connection point, a junction point
 * and a left/top/width/height box, on top of the matrix state held by the base class. Each
 * override calls into the base so the matrix part and these fields move together: init resets,
 * assign copies, lerp builds the in-between state at parameter t, equalsWith compares, and clone
 * builds a fresh instance and assigns into it. Points are copied through their own clone, so a
 * copy holds its own point objects rather than sharing them with its source.
 */
using System.Linq;

namespace GrapeCity.DataVisualization.Chart
{
    public class _AnchoredTransformInfo : _MatrixTransformInfo
    {
        /// <summary>
        /// May be null. Only this point is moved by translate, and lerp yields null for it when
        /// either side lacks one.
        /// </summary>
        private IPoint _connectionPoint;
        private IPoint _junctionPoint;
        private double _left;
        private double _top;
        private double _width;
        private double _height;
        public _AnchoredTransformInfo()
            : base()
        {
            this._connectionPoint = null;
            this._junctionPoint = null;
            this._left = 0;
            this._top = 0;
            this._width = 0;
            this._height = 0;
        }
        public IPoint connectionPoint
        {
            get
            {
                return this._connectionPoint;
            }
            set
            {
                this._connectionPoint = value;
            }
        }
        public IPoint junctionPoint
        {
            get
            {
                return this._junctionPoint;
            }
            set
            {
                this._junctionPoint = value;
            }
        }
        public double left
        {
            get
            {
                return this._left;
            }
            set
            {
                this._left = value;
            }
        }
        public double top
        {
            get
            {
                return this._top;
            }
            set
            {
                this._top = value;
            }
        }
        public double width
        {
            get
            {
                return this._width;
            }
            set
            {
                this._width = value;
            }
        }
        public double height
        {
            get
            {
                return this._height;
            }
            set
            {
                this._height = value;
            }
        }
        /// <summary>
        /// Moves only the connection point, in place on the point object. The junction point and
        /// the left/top box stay where they are. For example, a connection point at (5, 5) becomes
        /// (7, 4) after translate(2, -1). With no connection point, nothing happens.
        /// </summary>
        public void translate(double dx, double dy)
        {
            if (this.connectionPoint != null)
            {
                this.connectionPoint.x += dx;
                this.connectionPoint.y += dy;
            }
        }
        /// <summary>
        /// Restores the same defaults the constructor sets, after base.init has reset the matrix
        /// part.
        /// </summary>
        public override void init()
        {
            base.init();
            this.connectionPoint = null;
            this.junctionPoint = null;
            this.width = 0;
            this.height = 0;
            this.left = 0;
            this.top = 0;
        }
        /// <summary>
        /// Expects info to be an _AnchoredTransformInfo. A null point on the source leaves this
        /// instance's current point as it is rather than clearing it.
        /// </summary>
        public override void assign(ITransformInfo info)
        {
            base.assign(info);
            var rhs = info as _AnchoredTransformInfo;
            if (rhs.connectionPoint != null)
            {
                this.connectionPoint = rhs.connectionPoint.clone();
            }
            if (rhs.junctionPoint != null)
            {
                this.junctionPoint = rhs.junctionPoint.clone();
            }
            this.width = rhs.width;
            this.height = rhs.height;
            this.left = rhs.left;
            this.top = rhs.top;
        }
        /// <summary>
        /// Both start and end must be _AnchoredTransformInfo. Each number is blended with
        /// _LerpUtil.lerp at t, and each point goes through _lerpPoint.
        /// </summary>
        public override void lerp(ITransformInfo start, ITransformInfo end, double t)
        {
            base.lerp(start, end, t);
            var from = start as _AnchoredTransformInfo;
            var to = end as _AnchoredTransformInfo;
            this.connectionPoint = this._lerpPoint(from.connectionPoint, to.connectionPoint, t);
            this.junctionPoint = this._lerpPoint(from.junctionPoint, to.junctionPoint, t);
            this.width = _LerpUtil.lerp(from.width, to.width, t);
            this.height = _LerpUtil.lerp(from.height, to.height, t);
            this.left = _LerpUtil.lerp(from.left, to.left, t);
            this.top = _LerpUtil.lerp(from.top, to.top, t);
        }
        /// <summary>
        /// Blends x and y separately into a new Point. If either endpoint is missing, the result is
        /// null rather than a partial point.
        /// </summary>
        private IPoint _lerpPoint(IPoint a, IPoint b, double c)
        {
            if (a == null || b == null)
            {
                return null;
            }
            return new Point(_LerpUtil.lerp(a.x, b.x, c), _LerpUtil.lerp(a.y, b.y, c));
        }
        public override bool equalsWith(ITransformInfo other)
        {
            if (!(other is _AnchoredTransformInfo))
            {
                return false;
            }
            var rhs = other as _AnchoredTransformInfo;
            // Rejects a point that is present on one side but absent on the other first, so the
            // equalsWith calls below only run when both points exist.
            if ((this.connectionPoint == null && rhs.connectionPoint != null) ||
                (this.junctionPoint == null && rhs.junctionPoint != null) ||
                (this.connectionPoint != null && rhs.connectionPoint == null) ||
                (this.junctionPoint != null && rhs.junctionPoint == null))
            {
                return false;
            }
            // After the check above, either both points are null, which skips this test, or both
            // exist, so this call cannot reach a null point.
            if (!(this.connectionPoint == null && rhs.connectionPoint == null) &&
                !this.connectionPoint.equalsWith(rhs.connectionPoint))
            {
                return false;
            }
            if (!(this.junctionPoint == null && rhs.junctionPoint == null) &&
                !this.junctionPoint.equalsWith(rhs.junctionPoint))
            {
                return false;
            }
            // Uses exact double comparison, so values that differ only by rounding count as
            // different.
            if (this.width != rhs.width)
            {
                return false;
            }
            if (this.height != rhs.height)
            {
                return false;
            }
            if (this.left != rhs.left)
            {
                return false;
            }
            if (this.top != rhs.top)
            {
                return false;
            }
            // Compares the matrix state in the base class only after every anchor field has
            // matched.
            return base.equalsWith(rhs);
        }

        /// <summary>
        /// Builds the copy through assign, so the clone gets its own copies of both points.
        /// </summary>
        public override ITransformInfo clone()
        {
            var info = new _AnchoredTransformInfo();
            info.assign(this);
            return info;
        }
    }
}
