/*
 * Represents a four-corner polygon with two parallel horizontal edges. It is built from a centre,
 * two edge lengths, a height and a side angle. _points gives the corners as a ring in the fixed
 * order left-top, right-top, right-bottom, left-bottom. That order is what drawing, rotation,
 * containment and equality all rely on. _inverse and _rotate change the instance itself and return
 * it, so calls can be chained after _from.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TrapezoidShape : _BaseShape
    {
        private IPoint _leftTop;
        private IPoint _leftBottom;
        private IPoint _rightBottom;
        private IPoint _rightTop;

        /// <summary>
        /// The wide edge (maxBaseline) lies at centre.y + height/2 and starts at centre.x −
        /// maxBaseline/2. The narrow edge lies at centre.y − height/2, and its start is shifted by
        /// an amount set by leftBottomDegree.
        /// </summary>
        public static _TrapezoidShape _from(IPoint center, double maxBaseline, double minBaseline, double height, double leftBottomDegree)
        {
            double topY = center.y - height / 2;
            double bottomY = center.y + height / 2;

            double leftTopX = center.x - maxBaseline / 2;
            IPoint leftTop = new Point(leftTopX, bottomY);
            IPoint rightTop = new Point(leftTopX + maxBaseline, bottomY);
            IPoint leftBottom = new Point(0, 0), rightBottom = new Point(0, 0);
            leftBottom.y = topY;
            rightBottom.y = topY;
            // For angles between 0 and 90, the narrow edge shifts right by height/tan(angle).
            // Example: height 10 at 45° shifts it by 10.
            if (leftBottomDegree > 0 && leftBottomDegree < 90)
            {
                double xIncrease = height / Math.tan(leftBottomDegree * Math.PI / 180.0);
                leftBottom.x = leftTopX + xIncrease;
                rightBottom.x = leftTopX + xIncrease + minBaseline;
            }
            else if (leftBottomDegree == 90)
            {
                leftBottom.x = leftTopX;
                rightBottom.x = leftTopX + minBaseline;
            }
            else if (leftBottomDegree > 90 && leftBottomDegree < 180)
            {
                double xIncrease = height * Math.tan((leftBottomDegree - 90) * Math.PI / 180.0);
                leftBottom.x = leftTopX - xIncrease;
                rightBottom.x = leftTopX - xIncrease + minBaseline;
            }
            else
            {
                // Angles of 0 or less, or 180 or more, are rejected with an error.
                throw new RuntimeError(ErrorCode.UnexpectedValue);
            }

            // The narrow-edge points are passed as the first two constructor arguments. In the
            // result, _leftTop and _rightTop are therefore the narrow edge and the other two
            // fields are the wide edge.
            return new _TrapezoidShape(leftBottom, rightBottom, rightTop, leftTop);
        }

        public _TrapezoidShape(IPoint leftTop, IPoint rightTop, IPoint rightBottom, IPoint leftBottom)
        {
            this._leftTop = leftTop;
            this._rightTop = rightTop;
            this._rightBottom = rightBottom;
            this._leftBottom = leftBottom;
        }

        public override string type => "Trapezoid";

        public List<IPoint> _points()
        {
            return new List<IPoint>()
            {
                this._leftTop,
                this._rightTop,
                this._rightBottom,
                this._leftBottom
            };
        }

        private IPoint __center()
        {
            // The x value is the midpoint of the left-top and right-top corners, not of all four
            // corners. The y value is the midpoint between the two horizontal edges.
            return new Point((this._leftTop.x + this._rightTop.x) / 2, (this._leftTop.y + this._leftBottom.y) / 2);
        }

        /// <summary>
        /// Swaps the x values of each top/bottom corner pair while keeping their y values, so the
        /// two edges trade widths and the shape is mirrored vertically in place.
        /// </summary>
        public _TrapezoidShape _inverse()
        {
            double temp;

            temp = this._leftTop.x;
            this._leftTop.x = this._leftBottom.x;
            this._leftBottom.x = temp;

            temp = this._rightTop.x;
            this._rightTop.x = this._rightBottom.x;
            this._rightBottom.x = temp;

            return this;
        }

        public _TrapezoidShape _rotate(double degree)
        {
            Matrix matrix = new Matrix();
            // The centre is computed before any point is replaced, so the rotation pivots on the
            // pre-rotation shape.
            matrix.rotate(degree * Math.PI / 180, this.__center());
            var transformed = _MatrixUtility._transformPoints(matrix, this._points());
            this._leftTop = transformed[0];
            this._rightTop = transformed[1];
            this._rightBottom = transformed[2];
            this._leftBottom = transformed[3];

            return this;
        }

        /// <summary>
        /// Walks each edge in ring order and returns false as soon as the point lies on the
        /// negative cross-product side of any edge. A zero cross product does not exclude the
        /// point, so points on an edge count as inside.
        /// </summary>
        public override bool _contains(IPoint point)
        {
            var polygon = this._points();
            for (int index = 0; index < polygon.Count; ++index)
            {
                var a = polygon[index];
                var b = polygon[(index + 1) % polygon.Count];

                var ab = new Vector2d(b.x - a.x, b.y - a.y);
                var ac = new Vector2d(point.x - a.x, point.y - a.y);

                if (ab.cross(ac) < 0)
                {
                    return false;
                }
            }
            return true;
        }

        public override bool equalsWith(IShape other)
        {
            if (other is _TrapezoidShape)
            {
                // An identical reference is equal at once. Otherwise, corners are compared
                // pairwise in ring order, so the same corners listed in a different order do not
                // match.
                if (this == other)
                {
                    return true;
                }
                var p_self_ps = new List<IPoint>()
                {
                    this._leftTop,
                    this._rightTop,
                    this._rightBottom,
                    this._leftBottom
                };
                var p_oth_ps = new List<IPoint>()
                {
                    (other as _TrapezoidShape)._leftTop,
                    (other as _TrapezoidShape)._rightTop,
                    (other as _TrapezoidShape)._rightBottom,
                    (other as _TrapezoidShape)._leftBottom
                };
                return _PointEqualityComparer._pointArrayEqualityComparer._equalsWith(p_self_ps, p_oth_ps);
            }
            else
            {
                return false;
            }
        }

        public override IShape clone()
        {
            // Each point is cloned, so calling _inverse or _rotate on the copy leaves this shape's
            // corners untouched.
            return new _TrapezoidShape(this._leftTop.clone(), this._rightTop.clone(), this._rightBottom.clone(), this._leftBottom.clone());
        }
    }
}
