/*
 * Models a rectangle by its center, size and rotation angle, and derives its four corners only
 * when they are read. The four static factories place a rectangle so that the given point sits on
 * a chosen side, snapping nearly axis-aligned angles to fixed cases. Containment, bounding boxes
 * and intersection tests all work on the corner list, which is cached until `_translate` marks it
 * dirty. Equality compares center, size and angle exactly, with no tolerance.
 */
using System.Collections.Generic;
using ArrayExtension = GrapeCity.DataVisualization.TypeScript.ArrayExtension;

namespace GrapeCity.DataVisualization.Chart {

    /**
     * @hidden
     */
    public class _RectangleShape : _BaseShape, IRectangleShape {
        /// <summary>
        /// Finds the center for a rectangle whose left side touches the connecting point. The
        /// center is reached by stepping half the width along the angle's direction, then half the
        /// height along the perpendicular. For angle π/6, width 10 and height 4 at (0,0), the first
        /// step gives (4.33, 2.5) and the second gives (5.33, 0.77).
        /// </summary>
        public static _RectangleShape _fromLeftConnectingPoint(IPoint connectingPoint, ISize size, double angle) {
            double sinTheta = TypeScript.Math.sin(angle);
            // |sin| below 0.01 covers angles within about 0.01 rad of 0 or π. Both cases return
            // angle 0 with the center to the right of the point, so a near-π angle is not kept.
            if (TypeScript.Math.abs(sinTheta) < 0.01) {
                return new _RectangleShape(connectingPoint.x + size.width / 2, connectingPoint.y, size.width, size.height, 0);
            }
            double cosTheta = TypeScript.Math.cos(angle);
            // For near-vertical angles the center is still offset horizontally, by half the
            // height, and the angle is snapped to exactly π/2 or 3π/2 depending on the sign of
            // sin.
            if (TypeScript.Math.abs(cosTheta) < 0.01) {
                if (sinTheta > 0) {
                    return new _RectangleShape(connectingPoint.x + size.height / 2, connectingPoint.y, size.width, size.height, TypeScript.Math.PI * 0.5);
                }
                return new _RectangleShape(connectingPoint.x + size.height / 2, connectingPoint.y, size.width, size.height, TypeScript.Math.PI * 1.5);
            }
            // The sign of sin picks which way the perpendicular half-height step points, so the
            // two branches differ only in that offset's sign.
            if (sinTheta > 0) {
                IPoint centerPoint = new Point(connectingPoint.x + size.width * 0.5 * cosTheta, connectingPoint.y + size.width * 0.5 * sinTheta);
                IPoint finalCenterPoint = new Point(centerPoint.x + size.height * 0.5 * sinTheta, centerPoint.y - size.height * 0.5 * cosTheta);
                return new _RectangleShape(finalCenterPoint.x, finalCenterPoint.y, size.width, size.height, angle);
            }
            else {
                IPoint centerPoint = new Point(connectingPoint.x + size.width * 0.5 * cosTheta, connectingPoint.y + size.width * 0.5 * sinTheta);
                IPoint finalCenterPoint = new Point(centerPoint.x - size.height * 0.5 * sinTheta, centerPoint.y + size.height * 0.5 * cosTheta);
                return new _RectangleShape(finalCenterPoint.x, finalCenterPoint.y, size.width, size.height, angle);
            }
        }

        /// <summary>
        /// Mirrors the left-side factory. The half-width step goes against the angle's direction,
        /// and the perpendicular half-height step is flipped in each sin branch.
        /// </summary>
        public static _RectangleShape _fromRightConnectingPoint(IPoint connectingPoint, ISize size, double angle) {
            double sinTheta = TypeScript.Math.sin(angle);
            if (TypeScript.Math.abs(sinTheta) < 0.01) {
                return new _RectangleShape(connectingPoint.x - size.width / 2, connectingPoint.y, size.width, size.height, 0);
            }
            double cosTheta = TypeScript.Math.cos(angle);
            if (TypeScript.Math.abs(cosTheta) < 0.01) {
                if (sinTheta > 0) {
                    return new _RectangleShape(connectingPoint.x - size.height / 2, connectingPoint.y, size.width, size.height, TypeScript.Math.PI * 0.5);
                }
                return new _RectangleShape(connectingPoint.x - size.height / 2, connectingPoint.y, size.width, size.height, TypeScript.Math.PI * 1.5);
            }
            if (sinTheta > 0) {
                IPoint centerPoint = new Point(connectingPoint.x - size.width * 0.5 * cosTheta, connectingPoint.y - size.width * 0.5 * sinTheta);
                IPoint finalCenterPoint = new Point(centerPoint.x - size.height * 0.5 * sinTheta, centerPoint.y + size.height * 0.5 * cosTheta);
                return new _RectangleShape(finalCenterPoint.x, finalCenterPoint.y, size.width, size.height, angle);
            }
            else {
                IPoint centerPoint = new Point(connectingPoint.x - size.width * 0.5 * cosTheta, connectingPoint.y - size.width * 0.5 * sinTheta);
                IPoint finalCenterPoint = new Point(centerPoint.x + size.height * 0.5 * sinTheta, centerPoint.y - size.height * 0.5 * cosTheta);
                return new _RectangleShape(finalCenterPoint.x, finalCenterPoint.y, size.width, size.height, angle);
            }
        }

        /// <summary>
        /// Places the rectangle relative to a connecting point on its top side. The unrotated case
        /// moves the center down by half the height; the near-vertical case moves it by half the
        /// width along y.
        /// </summary>
        public static _RectangleShape _fromTopConnectingPoint(IPoint connectingPoint, ISize size, double angle) {
            double sinTheta = TypeScript.Math.sin(angle);
            if (TypeScript.Math.abs(sinTheta) < 0.01) {
                return new _RectangleShape(connectingPoint.x, connectingPoint.y + size.height / 2, size.width, size.height, 0);
            }
            double cosTheta = TypeScript.Math.cos(angle);
            if (TypeScript.Math.abs(cosTheta) < 0.01) {
                if (sinTheta > 0) {
                    return new _RectangleShape(connectingPoint.x, connectingPoint.y + size.width / 2, size.width, size.height, TypeScript.Math.PI * 0.5);
                }
                return new _RectangleShape(connectingPoint.x, connectingPoint.y + size.width / 2, size.width, size.height, TypeScript.Math.PI * 1.5);
            }
            // In both branches the half-height step is (-sin, cos)·h/2. Only the half-width step
            // along (cos, sin) changes sign between them.
            if (sinTheta > 0) {
                IPoint centerPoint = new Point(connectingPoint.x + size.width * 0.5 * cosTheta, connectingPoint.y + size.width * 0.5 * sinTheta);
                IPoint finalCenterPoint = new Point(centerPoint.x - size.height * 0.5 * sinTheta, centerPoint.y + size.height * 0.5 * cosTheta);
                return new _RectangleShape(finalCenterPoint.x, finalCenterPoint.y, size.width, size.height, angle);
            }
            else {
                IPoint centerPoint = new Point(connectingPoint.x - size.width * 0.5 * cosTheta, connectingPoint.y - size.width * 0.5 * sinTheta);
                IPoint finalCenterPoint = new Point(centerPoint.x - size.height * 0.5 * sinTheta, centerPoint.y + size.height * 0.5 * cosTheta);
                return new _RectangleShape(finalCenterPoint.x, finalCenterPoint.y, size.width, size.height, angle);
            }
        }

        /// <summary>
        /// Counterpart of the top-side factory. Near-horizontal and near-vertical centers move up,
        /// and both general branches use the same (sin, -cos)·h/2 perpendicular step while the
        /// half-width step changes sign.
        /// </summary>
        public static _RectangleShape _fromBottomConnectingPoint(IPoint connectingPoint, ISize size, double angle) {
            double sinTheta = TypeScript.Math.sin(angle);
            if (TypeScript.Math.abs(sinTheta) < 0.01) {
                return new _RectangleShape(connectingPoint.x, connectingPoint.y - size.height / 2, size.width, size.height, 0);
            }
            double cosTheta = TypeScript.Math.cos(angle);
            if (TypeScript.Math.abs(cosTheta) < 0.01) {
                if (sinTheta > 0) {
                    return new _RectangleShape(connectingPoint.x, connectingPoint.y - size.width / 2, size.width, size.height, TypeScript.Math.PI * 0.5);
                }
                return new _RectangleShape(connectingPoint.x, connectingPoint.y - size.width / 2, size.width, size.height, TypeScript.Math.PI * 1.5);
            }
            if (sinTheta > 0) {
                IPoint centerPoint = new Point(connectingPoint.x - size.width * 0.5 * cosTheta, connectingPoint.y - size.width * 0.5 * sinTheta);
                IPoint finalCenterPoint = new Point(centerPoint.x + size.height * 0.5 * sinTheta, centerPoint.y - size.height * 0.5 * cosTheta);
                return new _RectangleShape(finalCenterPoint.x, finalCenterPoint.y, size.width, size.height, angle);
            }
            else {
                IPoint centerPoint = new Point(connectingPoint.x + size.width * 0.5 * cosTheta, connectingPoint.y + size.width * 0.5 * sinTheta);
                IPoint finalCenterPoint = new Point(centerPoint.x + size.height * 0.5 * sinTheta, centerPoint.y - size.height * 0.5 * cosTheta);
                return new _RectangleShape(finalCenterPoint.x, finalCenterPoint.y, size.width, size.height, angle);
            }
        }

        /// <summary>
        /// `_center` is only read-only as a reference. `_translate` shifts its coordinates in
        /// place, and the `center` getter returns this same object.
        /// </summary>
        private readonly IPoint _center;
        private readonly ISize _size;
        private readonly double _angle;

        /**
         *@hidden
         */
        public _RectangleShape(double centerx, double centery, double width, double height, double angle = 0) {
            // Starting dirty makes the first corner read build the corner cache through
            // `_updateBasePoints`.
            this._dirty = true;
            this._center = new Point(centerx, centery);
            this._size = new Size(width, height);
            this._angle = angle;
        }

        public override bool _contains(IPoint point) {
            // The corners are listed in perimeter order, so the polygon does not cross itself.
            return new _PolygonShape(new List<IPoint> { this.leftTop, this.rightTop, this.rightBottom, this.leftBottom })._contains(point);
        }

        /// <summary>
        /// Only another `_RectangleShape` can intersect; every other shape type returns false.
        /// </summary>
        public override bool _intersectsWith(IShape other) {
            if (other is _RectangleShape) {
                _RectangleShape otherShape = other as _RectangleShape;
                // The fast path applies only when both raw angles are within 0.01 of zero. An
                // angle such as 2π still takes the polygon path, even though it looks the same.
                if (TypeScript.Math.abs(this.angle) < 0.01 && TypeScript.Math.abs(otherShape.angle) < 0.01) {
                    // Converts each center-based rectangle to a left/top/width/height `Rect` by
                    // subtracting half of each dimension from the center.
                    IRectangle thisRect = new Rect(this.center.x - this.size.width / 2, this.center.y - this.size.height / 2, this.size.width, this.size.height),
                        otherRect = new Rect(otherShape.center.x - otherShape.size.width / 2, otherShape.center.y - otherShape.size.height / 2, otherShape.size.width, otherShape.size.height);
                    return thisRect.intersectsWith(otherRect);
                }
                _PolygonShape polygonShape = new _PolygonShape(new List<IPoint> { this.leftTop, this.rightTop, this.rightBottom, this.leftBottom }),
                    otherPolygonshape = new _PolygonShape(new List<IPoint> { otherShape.leftTop, otherShape.rightTop, otherShape.rightBottom, otherShape.leftBottom });
                return _ShapeUtil._whetherIntersect(polygonShape, otherPolygonshape);
            }
            return false;
        }

        /// <summary>
        /// Moves the center in place and invalidates the cached corners; without resetting
        /// `_dirty`, corner reads would return the pre-move positions.
        /// </summary>
        public void _translate(double dx, double dy) {
            this._transformPoint(this._center, dx, dy);
            this._dirty = true;
        }

        private void _transformPoint(IPoint point, double dx, double dy) {
            point.x += dx;
            point.y += dy;
        }

        /// <summary>
        /// `_dirty` guards the lazily built corner fields below. They stay null until the first
        /// read through a corner property or `points`.
        /// </summary>
        private bool _dirty;
        private IPoint _leftTop;
        private IPoint _rightTop;
        private IPoint _leftBottom;
        private IPoint _rightBottom;
        private List<IPoint> _points;

        /// <summary>
        /// Rebuilds all four corners and the ordered list together, then clears the flag, so
        /// repeated reads reuse the same point objects until the next `_translate`.
        /// </summary>
        private void _updateBasePoints() {
            if (this._dirty) {
                this._dirty = false;

                // The six values are the affine matrix layout a,b,c,d,e,f: identity plus a
                // translation to the center. The rotation is then applied on top, so corners are
                // local offsets from the center.
                Matrix matrix = new Matrix(new List<double> { 1, 0, 0, 1, this.center.x, this.center.y });
                matrix.rotate(this.angle, null);

                // Top corners use a negative y offset, so "top" means smaller y, as in screen
                // coordinates. With angle 0, center (10,20) and size 8×4, leftTop is (6,18) and
                // rightBottom is (14,22).
                this._rightTop = matrix.transformPoint(this.size.width / 2, -this.size.height / 2, null);
                this._leftTop = matrix.transformPoint(-this.size.width / 2, -this.size.height / 2, null);
                this._leftBottom = matrix.transformPoint(-this.size.width / 2, this.size.height / 2, null);
                this._rightBottom = matrix.transformPoint(this.size.width / 2, this.size.height / 2, null);

                // The list follows the same perimeter order used by `_contains` and
                // `_intersectsWith`, so callers can treat it as a polygon outline.
                this._points = new List<IPoint> { this._leftTop, this._rightTop, this._rightBottom, this._leftBottom };
            }
        }

        public override string type {
            get {
                return "Rectangle";
            }
        }

        /// <summary>
        /// Answers for "IRectangleShape" with itself and passes every other name to the base
        /// lookup.
        /// </summary>
        public override IQueryInterface queryInterface(string name) {
            if (name == "IRectangleShape") {
                return this;
            }
            return base.queryInterface(name);
        }

        public override bool equalsWith(IShape other) {
            if (other == null) {
                return false;
            }
            // The casts force a reference comparison, so no user-defined `==` operator is used.
            if ((object)this == (object)other) {
                return true;
            }
            if (!(other is _RectangleShape)) {
                return false;
            }
            _RectangleShape otherShape = other as _RectangleShape;
            if (!otherShape.center.equalsWith(this.center)) {
                return false;
            }
            if (!otherShape.size.equalsWith(this.size)) {
                return false;
            }
            // The angle must match exactly. Two rectangles at 0 and 2π, or differing by rounding,
            // are not equal even though their corners coincide.
            return otherShape.angle == this.angle;
        }

        public override IShape clone() {
            // Builds fresh center and size objects, so translating the clone leaves the original's
            // center unchanged. The clone starts dirty and computes its own corners.
            return new _RectangleShape(this.center.x, this.center.y, this.size.width, this.size.height, this.angle);
        }

        /**
         *@hidden
         */
        public IRectangle getBoundRectangle() {
            // Returns the axis-aligned box around the four rotated corners. An 8×4 rectangle
            // centered at the origin and rotated by π/2 gives the box (-2, -4, 4, 8).
            List<double> xArr = new List<double>();
            List<double> yArr = new List<double>();

            // Reading `points` triggers the lazy corner rebuild, so the box reflects any earlier
            // `_translate`.
            ArrayExtension.forEach<IPoint>(this.points, a => {
                ArrayExtension.push<double>(xArr, new double[] { a.x });
                ArrayExtension.push<double>(yArr, new double[] { a.y });
            });

            double minX = TypeScript.Math.min(ArrayExtension.toArray<double>(xArr));
            double minY = TypeScript.Math.min(ArrayExtension.toArray<double>(yArr));

            // Width and height are the max minus the min of each coordinate list, measured from
            // the minimum corner.
            return new Rect(minX, minY, TypeScript.Math.max(ArrayExtension.toArray<double>(xArr)) - minX, TypeScript.Math.max(ArrayExtension.toArray<double>(yArr)) - minY);
        }

        /**
         *@hidden
         */
        public IPoint center {
            get {
                // This returns the live center object that `_translate` mutates, not a copy.
                return this._center;
            }
        }

        /**
         *@hidden
         */
        public ISize size {
            get {
                return this._size;
            }
        }

        /**
         *@hidden
         */
        public double angle {
            get {
                return this._angle;
            }
        }

        /**
         *@hidden
         */
        public IPoint leftTop {
            get {
                // Each corner getter refreshes the cache first, so corners are computed at most
                // once per change of position.
                this._updateBasePoints();
                return this._leftTop;
            }
        }

        /**
         *@hidden
         */
        public IPoint rightTop {
            get {
                this._updateBasePoints();
                return this._rightTop;
            }
        }

        /**
         *@hidden
         */
        public IPoint leftBottom {
            get {
                this._updateBasePoints();
                return this._leftBottom;
            }
        }

        /**
         *@hidden
         */
        public IPoint rightBottom {
            get {
                this._updateBasePoints();
                return this._rightBottom;
            }
        }

        /**
         *@hidden
         */
        public List<IPoint> points {
            get {
                // Returns the cached list itself. Callers share it, and it is replaced rather than
                // updated after the next translation.
                this._updateBasePoints();
                return this._points;
            }
        }
    }

}
