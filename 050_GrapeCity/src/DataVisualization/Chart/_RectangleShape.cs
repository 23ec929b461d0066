/*
 * Models a rectangle by its center, width, height and rotation in radians, and derives its four
 * rotated corners only when they are first needed, for bounds, containment and intersection tests.
 * The constructor stores center, size and angle and marks the corner cache dirty. The corner
 * getters and points call updateVertices only while that flag is set, and _translate moves the
 * center in place and sets the flag again. Four static factories place the center from a point on
 * one edge plus a direction angle, and snap near-horizontal and near-vertical directions to fixed
 * angles. Containment and rotated intersection hand the corners to _PolygonShape and _ShapeUtil,
 * while two unrotated rectangles are tested as plain Rects.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 用顶点(leftTop)和宽高表示的长方形
    /// </summary>
    public class _RectangleShape : _BaseShape, IRectangleShape
    {
        /// <summary>
        /// 中心点
        /// </summary>
        private readonly IPoint centerPoint;

        /// <summary>
        /// 长宽属性
        /// </summary>
        private readonly ISize sizeValue;

        /// <summary>
        /// 长方形旋转的角度
        /// </summary>
        private readonly double angleValue;

        /// <summary>
        /// 记录图形位置是否轻动过的标志
        /// </summary>
        private bool isDirty;

        /// <summary>
        /// 经过变换后的左上角的顶点坐标
        /// </summary>
        private IPoint leftTopPoint;

        /// <summary>
        /// 经过变换后的右上角的顶点坐标
        /// </summary>
        private IPoint rightTopPoint;

        /// <summary>
        /// 经过变换后的左下角的顶点坐标
        /// </summary>
        private IPoint leftBottomPoint;

        /// <summary>
        /// 经过变换后的右下角的顶点坐标
        /// </summary>
        private IPoint rightBottomPoint;

        /// <summary>
        /// 经过变换后的四个顶点坐标
        /// </summary>
        private List<IPoint> vertexList;

        /// <summary>
        /// 基于中心位置构建长方形
        /// </summary>
        /// <param name="centerx">x坐标</param>
        /// <param name="centery">y坐标</param>
        /// <param name="width">长</param>
        /// <param name="height">宽</param>
        /// <param name="angle">长方形占据矩形区域左边的底边与x轴夹角的弧度</param>
        public _RectangleShape(double centerx, double centery, double width, double height, double angle)
        {
            // Starts dirty so the first read of any corner or of points runs updateVertices; no
            // corner is computed before then.
            isDirty = true;
            // The center is a new Point owned by this shape; _translate later mutates this object
            // in place rather than replacing it.
            this.centerPoint = new Point(centerx, centery);
            this.sizeValue = new Size(width, height);
            this.angleValue = angle;
        }

        /// <summary>
        /// 根据左连接点及长方形宽高、连接方向构建长方形
        /// </summary>
        /// <param name="connectingPoint">左连接点</param>
        /// <param name="size">长方形的宽高属性</param>
        /// <param name="angle">连接方向的弧度</param>
        /// <returns>长方形</returns>
        public static _RectangleShape _fromLeftConnectingPoint(IPoint connectingPoint, ISize size, double angle)
        {
            // A sine within 0.01 of zero counts as horizontal: the point is the middle of the left
            // edge, and the center lies half a width to its right with angle 0, whatever the sign
            // of the cosine. Example: point (10,20) and size 40x10 give center (30,20).
            double sina = Math.sin(angle);
            if (Math.abs(sina) < 0.01)
            {
                return new _RectangleShape(connectingPoint.x + size.width / 2, connectingPoint.y, size.width,
                    size.height, 0);
            }

            // Reached only when the sine is not near zero; a cosine within 0.01 counts as
            // vertical, and the angle snaps to π/2 or 3π/2 by the sign of the sine.
            double cosa = Math.cos(angle);
            if (Math.abs(cosa) < 0.01)
            {
                if (sina > 0)
                {
                    // In both vertical cases the center x moves right by half the height and y
                    // stays at the connecting point.
                    return new _RectangleShape(connectingPoint.x + size.height / 2, connectingPoint.y, size.width,
                        size.height, Math.PI * 0.5);
                }

                return new _RectangleShape(connectingPoint.x + size.height / 2, connectingPoint.y, size.width,
                    size.height, Math.PI * 1.5);
            }

            // General case: step half a width along (cos, sin), then half a height sideways; which
            // perpendicular is used depends on the sign of the sine.
            if (sina > 0)
            {
                // Example: point (0,0), size 4x2, angle π/6 (cos≈0.866, sin=0.5) gives (1.732, 1)
                // here, and the next step gives center (2.232, 0.134).
                Point tempp = new Point(connectingPoint.x + size.width * 0.5 * cosa,
                    connectingPoint.y + size.width * 0.5 * sina);
                Point tempp2 = new Point(tempp.x + size.height * 0.5 * sina,
                    tempp.y - size.height * 0.5 * cosa);
                return new _RectangleShape(tempp2.x, tempp2.y, size.width, size.height, angle);
            }

            // Negative sine: same step along the direction, but the half-height offset uses (-sin,
            // cos), the opposite perpendicular from the branch above.
            Point tempp3 = new Point(connectingPoint.x + size.width * 0.5 * cosa,
                connectingPoint.y + size.width * 0.5 * sina);
            Point tempp4 = new Point(tempp3.x - size.height * 0.5 * sina,
                tempp3.y + size.height * 0.5 * cosa);
            return new _RectangleShape(tempp4.x, tempp4.y, size.width, size.height, angle);
        }

        /// <summary>
        /// 根据右连接点及长方形宽高、连接方向构建长方形
        /// </summary>
        /// <param name="connectingPoint">右连接点</param>
        /// <param name="size">长方形的宽高属性</param>
        /// <param name="angle">连接方向的弧度</param>
        /// <returns>长方形</returns>
        public static _RectangleShape _fromRightConnectingPoint(IPoint connectingPoint, ISize size, double angle)
        {
            // The point is on the right edge, so a horizontal direction puts the center half a
            // width to its left, with angle 0.
            double sina = Math.sin(angle);
            if (Math.abs(sina) < 0.01)
            {
                return new _RectangleShape(connectingPoint.x - size.width / 2, connectingPoint.y, size.width,
                    size.height, 0);
            }

            double cosa = Math.cos(angle);
            if (Math.abs(cosa) < 0.01)
            {
                if (sina > 0)
                {
                    // Vertical cases shift the center x left by half the height and keep y.
                    return new _RectangleShape(connectingPoint.x - size.height / 2, connectingPoint.y, size.width,
                        size.height, Math.PI * 0.5);
                }

                return new _RectangleShape(connectingPoint.x - size.height / 2, connectingPoint.y, size.width,
                    size.height, Math.PI * 1.5);
            }

            // Steps half a width back against the direction; for positive sine the sideways offset
            // is half the height along (-sin, cos).
            if (sina > 0)
            {
                // Example: point (0,0), size 4x2, angle π/6 gives (-1.732, -1) here and center
                // (-2.232, -0.134) after the next step.
                Point tempp = new Point(connectingPoint.x - size.width * 0.5 * cosa,
                    connectingPoint.y - size.width * 0.5 * sina);
                Point tempp2 = new Point(tempp.x - size.height * 0.5 * sina,
                    tempp.y + size.height * 0.5 * cosa);
                return new _RectangleShape(tempp2.x, tempp2.y, size.width, size.height, angle);
            }

            // Negative sine uses the opposite perpendicular, (sin, -cos).
            Point tempp3 = new Point(connectingPoint.x - size.width * 0.5 * cosa,
                connectingPoint.y - size.width * 0.5 * sina);
            Point tempp4 = new Point(tempp3.x + size.height * 0.5 * sina,
                tempp3.y - size.height * 0.5 * cosa);
            return new _RectangleShape(tempp4.x, tempp4.y, size.width, size.height, angle);
        }

        /// <summary>
        /// 根据上连接点及长方形宽高、连接方向构建长方形
        /// </summary>
        /// <param name="connectingPoint">上连接点</param>
        /// <param name="size">长方形的宽高属性</param>
        /// <param name="angle">连接方向的弧度</param>
        /// <returns>长方形</returns>
        public static _RectangleShape _fromTopConnectingPoint(IPoint connectingPoint, ISize size, double angle)
        {
            // The point is on the top edge: a horizontal direction places the center half a height
            // below it (larger y), with angle 0.
            double sina = Math.sin(angle);
            if (Math.abs(sina) < 0.01)
            {
                return new _RectangleShape(connectingPoint.x, connectingPoint.y + size.height / 2, size.width,
                    size.height, 0);
            }

            double cosa = Math.cos(angle);
            if (Math.abs(cosa) < 0.01)
            {
                if (sina > 0)
                {
                    // Vertical cases keep x and move y down by half the width.
                    return new _RectangleShape(connectingPoint.x, connectingPoint.y + size.width / 2, size.width,
                        size.height, Math.PI * 0.5);
                }

                return new _RectangleShape(connectingPoint.x, connectingPoint.y + size.width / 2, size.width,
                    size.height, Math.PI * 1.5);
            }

            // Positive sine steps half a width forward along the direction; both this branch and
            // the negative-sine one then add half a height along (-sin, cos).
            if (sina > 0)
            {
                Point tempp = new Point(connectingPoint.x + size.width * 0.5 * cosa,
                    connectingPoint.y + size.width * 0.5 * sina);
                Point tempp2 = new Point(tempp.x - size.height * 0.5 * sina,
                    tempp.y + size.height * 0.5 * cosa);
                return new _RectangleShape(tempp2.x, tempp2.y, size.width, size.height, angle);
            }

            // Negative sine steps half a width backward instead of forward.
            Point tempp3 = new Point(connectingPoint.x - size.width * 0.5 * cosa,
                connectingPoint.y - size.width * 0.5 * sina);
            Point tempp4 = new Point(tempp3.x - size.height * 0.5 * sina,
                tempp3.y + size.height * 0.5 * cosa);
            return new _RectangleShape(tempp4.x, tempp4.y, size.width, size.height, angle);
        }

        /// <summary>
        /// 根据下连接点及长方形宽高、连接方向构建长方形
        /// </summary>
        /// <param name="connectingPoint">下连接点</param>
        /// <param name="size">长方形的宽高属性</param>
        /// <param name="angle">连接方向的弧度</param>
        /// <returns>长方形</returns>
        public static _RectangleShape _fromBottomConnectingPoint(IPoint connectingPoint, ISize size, double angle)
        {
            // The point is on the bottom edge: a horizontal direction places the center half a
            // height above it (smaller y), with angle 0.
            double sina = Math.sin(angle);
            if (Math.abs(sina) < 0.01)
            {
                return new _RectangleShape(connectingPoint.x, connectingPoint.y - size.height / 2, size.width,
                    size.height, 0);
            }

            double cosa = Math.cos(angle);
            if (Math.abs(cosa) < 0.01)
            {
                if (sina > 0)
                {
                    // Vertical cases keep x and move y up by half the width.
                    return new _RectangleShape(connectingPoint.x, connectingPoint.y - size.width / 2, size.width,
                        size.height, Math.PI * 0.5);
                }

                return new _RectangleShape(connectingPoint.x, connectingPoint.y - size.width / 2, size.width,
                    size.height, Math.PI * 1.5);
            }

            // Positive sine steps half a width backward and negative sine steps forward; both then
            // add half a height along (sin, -cos).
            if (sina > 0)
            {
                Point tempp = new Point(connectingPoint.x - size.width * 0.5 * cosa,
                    connectingPoint.y - size.width * 0.5 * sina);
                Point tempp2 = new Point(tempp.x + size.height * 0.5 * sina,
                    tempp.y - size.height * 0.5 * cosa);
                return new _RectangleShape(tempp2.x, tempp2.y, size.width, size.height, angle);
            }

            Point tempp3 = new Point(connectingPoint.x + size.width * 0.5 * cosa,
                connectingPoint.y + size.width * 0.5 * sina);
            Point tempp4 = new Point(tempp3.x + size.height * 0.5 * sina,
                tempp3.y - size.height * 0.5 * cosa);
            return new _RectangleShape(tempp4.x, tempp4.y, size.width, size.height, angle);
        }

        /// <summary>
        /// 经过变换后的中心点
        /// </summary>
        public IPoint center
        {
            get
            {
                // Returns the stored point itself, not a copy. Only a move through _translate also
                // marks the corners dirty; writing its x or y directly leaves the cached corners
                // as they were.
                return centerPoint;
            }
        }

        /// <summary>
        /// 长宽属性
        /// </summary>
        public ISize size
        {
            get
            {
                return this.sizeValue;
            }
        }

        /// <summary>
        /// 长方形水平方向估算的旋转角度
        /// </summary>
        public double angle
        {
            get
            {
                // Radians, fixed at construction; a factory may have snapped it to 0, π/2 or 3π/2.
                return this.angleValue;
            }
        }

        /// <summary>
        /// 经过变换后的左上角顶点坐标
        /// </summary>
        public IPoint leftTop
        {
            get
            {
                // Any corner getter refreshes all four corners and the list together, so the other
                // getters are current afterwards as well.
                if (this.isDirty)
                {
                    this.updateVertices();
                }

                return this.leftTopPoint;
            }
        }

        /// <summary>
        /// 经过变换后的右上角顶点坐标
        /// </summary>
        public IPoint rightTop
        {
            get
            {
                if (this.isDirty)
                {
                    this.updateVertices();
                }

                return this.rightTopPoint;
            }
        }

        /// <summary>
        /// 经过变换后的左下角顶点坐标
        /// </summary>
        public IPoint leftBottom
        {
            get
            {
                if (this.isDirty)
                {
                    this.updateVertices();
                }

                return this.leftBottomPoint;
            }
        }

        /// <summary>
        /// 经过变换后的右下角顶点坐标
        /// </summary>
        public IPoint rightBottom
        {
            get
            {
                if (this.isDirty)
                {
                    this.updateVertices();
                }

                return this.rightBottomPoint;
            }
        }

        /// <summary>
        /// 经过变换后的四个顶点坐标
        /// </summary>
        public List<IPoint> points
        {
            get
            {
                if (this.isDirty)
                {
                    this.updateVertices();
                }

                // Returns the cached list itself, ordered leftTop, rightTop, rightBottom,
                // leftBottom; a later refresh builds a new list rather than editing this one.
                return this.vertexList;
            }
        }

        /// <summary>
        /// 获取能包围该多边形的最小矩形区域
        /// </summary>
        /// <returns>最小矩形区域</returns>
        public IRectangle getBoundRectangle()
        {
            var ret = new
            {
                arrx = new List<double>(),
                arry = new List<double>()
            };
            // Reading points refreshes a dirty cache before the corner coordinates are collected.
            points.forEach(v =>
            {
                ArrayExtension.push(ret.arrx, v.x);
                ArrayExtension.push(ret.arry, v.y);
            });
            // Axis-aligned bounds come from the corner extremes. Example: center (30,20), size
            // 40x10, angle 0 gives Rect(10,15,40,10); at angle π/2 the bound's width and height
            // swap.
            var x1 = Math.min(ret.arrx.toArray());
            var y1 = Math.min(ret.arry.toArray());
            var x2 = Math.max(ret.arrx.toArray());
            var y2 = Math.max(ret.arry.toArray());
            return new Rect(x1, y1, x2 - x1, y2 - y1);
        }

        /// <summary>
        /// 点在多边形内或边界上则返回true
        /// </summary>
        /// <param name="point">要判断的点对象</param>
        /// <returns>是否包含</returns>
        public override bool _contains(IPoint point)
        {
            // Corners are passed in boundary order, so the result is whatever
            // _PolygonShape._contains gives for that four-sided outline.
            _PolygonShape ploy = new _PolygonShape(new List<IPoint>() { this.leftTop, this.rightTop, this.rightBottom, this.leftBottom });
            return ploy._contains(point);
        }

        /// <summary>
        /// 与other图形是否相交或接触
        /// </summary>
        /// <param name="other">other图形</param>
        /// <returns>是否相交</returns>
        public override bool _intersectsWith(IShape other)
        {
            // Fast path: when both angles are within 0.01 of zero, both shapes are treated as
            // unrotated and compared as plain Rects built from center minus half size, without
            // computing corners. An angle of exactly 2π is not caught here and goes to the polygon
            // test.
            if (other is _RectangleShape && Math.abs(((_RectangleShape)other).angle) < 0.01 && Math.abs(this.angle) < 0.01)
            {
                IRectangle rect1 = new Rect(this.center.x - this.size.width / 2, this.center.y - this.size.height / 2, this.size.width, this.size.height);
                IRectangle rect2 = new Rect(((_RectangleShape)other).center.x - ((_RectangleShape)other).size.width / 2, ((_RectangleShape)other).center.y - ((_RectangleShape)other).size.height / 2, ((_RectangleShape)other).size.width, ((_RectangleShape)other).size.height);
                return rect1.intersectsWith(rect2);
            }
            else if (other is _RectangleShape)
            {
                // Any other rectangle pair is compared as two four-corner polygons through
                // _ShapeUtil._whetherIntersect.
                _PolygonShape of = new _PolygonShape(new List<IPoint>() { this.leftTop, this.rightTop, this.rightBottom, this.leftBottom });
                _PolygonShape ot = new _PolygonShape(new List<IPoint>() { ((_RectangleShape)other).leftTop, ((_RectangleShape)other).rightTop, ((_RectangleShape)other).rightBottom, ((_RectangleShape)other).leftBottom });
                return _ShapeUtil._whetherIntersect(of, ot);
            }
            else
            {
                // Any shape that is not a _RectangleShape is reported as not intersecting.
                return false;
            }
        }

        /// <summary>
        /// 按dx,dy移动图形
        /// </summary>
        /// <param name="dx">x变化量</param>
        /// <param name="dy">y变化量</param>
        public void _translate(double dx, double dy)
        {
            // Setting the flag makes the next corner read recompute from the moved center; size
            // and angle are unaffected.
            this.isDirty = true;
            this.movePoint(this.centerPoint, dx, dy);
        }

        private void movePoint(IPoint point, double dx, double dy)
        {
            // Mutates the point object in place, so anyone holding the reference returned by
            // center sees the move.
            point.x += dx;
            point.y += dy;
        }

        /// <summary>
        /// 根据中心点、宽高和旋转角度重新计算四个顶点
        /// </summary>
        private void updateVertices()
        {
            // Cleared first; the steps below read only center, size and angle, never the corner
            // getters, so the refresh does not call back into itself.
            this.isDirty = false;
            // Affine matrix with identity scale and a translation to the center; after rotate,
            // corners given as offsets from the center are rotated and moved into place.
            Matrix matrix = new Matrix(new List<double>() { 1, 0, 0, 1, this.center.x, this.center.y });

            matrix.rotate(this.angle);
            // Top corners use negative y, so y grows downward. Example at angle 0 with center
            // (30,20) and size 40x10: rightTop (50,15), leftTop (10,15), leftBottom (10,25),
            // rightBottom (50,25).
            this.rightTopPoint = matrix.transformPoint(this.size.width / 2, -this.size.height / 2);
            this.leftTopPoint = matrix.transformPoint(-this.size.width / 2, -this.size.height / 2);
            this.leftBottomPoint = matrix.transformPoint(-this.size.width / 2, this.size.height / 2);
            this.rightBottomPoint = matrix.transformPoint(this.size.width / 2, this.size.height / 2);
            // The same order that _contains and _intersectsWith pass to _PolygonShape.
            this.vertexList = new List<IPoint>() { this.leftTopPoint, this.rightTopPoint, this.rightBottomPoint, this.leftBottomPoint };
        }

        /// <summary>
        /// 获取当前对象类型
        /// </summary>
        public override string type
        {
            get
            {
                // The same tag for every instance, whatever its angle.
                return "Rectangle";
            }
        }

        /// <summary>
        /// 根据名称获取当前对象的接口指针。如果名称是者合法接口，则获取实现那个接口的当前对象的组件，否则回向此对象的语义子孙进行查询.转成实现了此接口的基类的对象再来进行,这样查找效率高一些。
        /// </summary>
        /// <param name="name">接口名称</param>
        /// <returns>接口实现</returns>
        public override IQueryInterface queryInterface(string name)
        {
            // Only the exact name IRectangleShape resolves here; every other name goes to
            // _BaseShape.
            if (name == "IRectangleShape")
            {
                return this;
            }

            return base.queryInterface(name);
        }

        /// <summary>
        /// 判断自己和other是否相等
        /// </summary>
        /// <param name="other">要比较的图形对象</param>
        /// <returns>返回是否相等</returns>
        public override bool equalsWith(IShape other)
        {
            if (other == null)
            {
                return false;
            }

            if (this == other)
            {
                return true;
            }

            if (other is _RectangleShape)
            {
                var other1 = (_RectangleShape)other;
                // Center and size are compared with their own equalsWith methods.
                if (!other1.center.equalsWith(this.center))
                {
                    return false;
                }

                if (!other1.size.equalsWith(this.size))
                {
                    return false;
                }

                // The angle is compared with exact ==, so angles that differ by a full turn or by
                // rounding are unequal, unlike the 0.01 tolerance used for intersection.
                return other1.angle == this.angle;
            }

            // Other shape types never equal a rectangle, even if they have the same corners.
            return false;
        }

        /// <summary>
        /// 克隆出一个图形对象
        /// </summary>
        /// <returns>克隆后的图形</returns>
        public override IShape clone()
        {
            // The constructor builds a new center Point, so translating the clone leaves this
            // shape untouched; the clone starts dirty and computes its own corners.
            return new _RectangleShape(this.center.x, this.center.y, this.size.width, this.size.height, this.angle);
        }
    }
}
