/*
 * Models a six-point funnel segment (top edge, two neck points, bottom edge) as one polygon that
 * can be scaled about its own centre, measured, hit-tested, compared and deep-copied. The
 * constructor's argument order (leftTop, rightTop, rightNeck, rightBottom, leftBottom, leftNeck)
 * matches the order of the `points` list, so `scale` and `clone` can pass transformed or copied
 * points straight back in by index. The `xs`, `ys`, `_rectangle`, `center` and `contains` members
 * are all derived from `points`, and none of them is cached.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _FunnelPolygon : ICloneable<_FunnelPolygon>
    {
        public _FunnelPolygon(IPoint leftTop, IPoint rightTop, IPoint rightNeck, IPoint rightBottom, IPoint leftBottom, IPoint leftNeck)
        {
            this.leftTop = leftTop;
            this.rightTop = rightTop;
            this.leftNeck = leftNeck;
            this.rightNeck = rightNeck;
            this.leftBottom = leftBottom;
            this.rightBottom = rightBottom;
        }

        private IPoint _leftTop;
        public IPoint leftTop
        {
            get { return this._leftTop; }
            private set { this._leftTop = value; }
        }

        private IPoint _rightTop;
        public IPoint rightTop
        {
            get { return this._rightTop; }
            private set { this._rightTop = value; }
        }

        private IPoint _leftNeck;
        public IPoint leftNeck
        {
            get { return this._leftNeck; }
            private set { this._leftNeck = value; }
        }

        private IPoint _rightNeck;
        public IPoint rightNeck
        {
            get { return this._rightNeck; }
            private set { this._rightNeck = value; }
        }

        private IPoint _leftBottom;
        public IPoint leftBottom
        {
            get { return this._leftBottom; }
            private set { this._leftBottom = value; }
        }

        private IPoint _rightBottom;
        public IPoint rightBottom
        {
            get { return this._rightBottom; }
            private set { this._rightBottom = value; }
        }


        /// <summary>
        /// Returns a new polygon, leaving this one unchanged, or null when either factor is NaN.
        /// The axis runs from the midpoint of the top edge to the midpoint of the bottom edge. The
        /// scale is applied between a rotation by that axis's angle to `Vector.vertical()` and the
        /// reverse rotation, so it acts along the funnel's own axis. Without the two rotations, sx
        /// and sy would act on plain x and y.
        /// </summary>
        public _FunnelPolygon scale(double sx, double sy)
        {
            if (double.IsNaN(sx) || double.IsNaN(sy))
            {
                return null;
            }

            var topCenter = new Point((this.leftTop.x + this.rightTop.x) / 2, (this.leftTop.y + this.rightTop.y) / 2);
            var bottomCenter = new Point((this.leftBottom.x + this.rightBottom.x) / 2, (this.leftBottom.y + this.rightBottom.y) / 2);
            var center = new Point((topCenter.x + bottomCenter.x) / 2, (topCenter.y + bottomCenter.y) / 2);

            var angle = Vector.angle(Vector.pointSub(bottomCenter, topCenter), Vector.vertical());
            var matrix = new Matrix();
            matrix.rotate(angle);
            matrix.scale(sx, sy);
            matrix.rotate(-angle);
            // The rotate-scale-rotate matrix moves the centre point, so the translation below
            // shifts it back. The result then grows or shrinks about the axis midpoint rather than
            // about the origin.
            var transformedCenter = _MatrixUtility._transformPoint(matrix, center);
            matrix.translate(center.x - transformedCenter.x, center.y - transformedCenter.y);

            // `pts` comes back in `points` order, so indices 0 to 5 line up with the constructor's
            // parameter order.
            var pts = _MatrixUtility._transformPoints(matrix, this.points);

            return new _FunnelPolygon(
                pts[0], pts[1], pts[2], pts[3], pts[4], pts[5]
            );
        }


        public double topWidth()
        {
            return _ShapeUtil.DisPointToPoint(this.leftTop, this.rightTop);
        }

        public double bottomWidth()
        {
            return _ShapeUtil.DisPointToPoint(this.leftBottom, this.rightBottom);
        }

        /// <summary>
        /// Traces the outline in order around the shape, so consecutive entries are polygon edges.
        /// `xs`, `ys` and `contains` rely on this order. Each read builds a new list.
        /// </summary>
        public List<IPoint> points
        {
            get
            {
                return new List<IPoint>()
                {
                    this.leftTop, this.rightTop, this.rightNeck, this.rightBottom, this.leftBottom, this.leftNeck
                };
            }
        }

        /// <summary>
        /// Axis-aligned bounding box of all six points. For example, x values ranging from 10 to 50
        /// give l = 10 and w = 40. This is not the axis midpoint that `scale` uses.
        /// </summary>
        public IRectangle _rectangle()
        {
            var l = Math.min(this.xs.toArray());
            var t = Math.min(this.ys.toArray());
            var w = Math.max(this.xs.toArray()) - l;
            var h = Math.max(this.ys.toArray()) - t;

            return new Rect(l, t, w, h);
        }

        public List<double> xs { get { return this.points.map(_ => _.x); } }
        public List<double> ys { get { return this.points.map(_ => _.y); } }

        public IPoint center { get { return this._rectangle().center; } }

        /// <summary>
        /// The point-in-polygon test receives the x and y coordinates in outline order, which
        /// matches the edges of the shape.
        /// </summary>
        public bool contains(IPoint point)
        {
            if (_Util.IsPointInPolygon2(point, this.xs, this.ys))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Reference equality short-circuits. Otherwise the polygons are equal only if all six
        /// corresponding points report `equalsWith`.
        /// </summary>
        public bool equalsWith(_FunnelPolygon shape)
        {
            if ((object)this == (object)shape)
            {
                return true;
            }

            if (this.leftTop.equalsWith(shape.leftTop) &&
                this.rightTop.equalsWith(shape.rightTop) &&
                this.leftNeck.equalsWith(shape.leftNeck) &&
                this.rightNeck.equalsWith(shape.rightNeck) &&
                this.leftBottom.equalsWith(shape.leftBottom) &&
                this.rightBottom.equalsWith(shape.rightBottom))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Deep copy: each point is cloned, and they are passed in the constructor's order, so
        /// every corner keeps its role.
        /// </summary>
        public _FunnelPolygon clone()
        {
            return new _FunnelPolygon(this.leftTop.clone(), this.rightTop.clone(), this.rightNeck.clone(), this.rightBottom.clone(), this.leftBottom.clone(), this.leftNeck.clone());
        }
    }

}
