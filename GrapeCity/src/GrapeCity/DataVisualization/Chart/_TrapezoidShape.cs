/*
 * Models a trapezoid as four mutable corner points, for use as a chart shape. CreateFromCenter
 * places a horizontal long base at the bottom and a shorter top edge whose position follows the
 * bottom-left angle. _inverse and _rotate then change the corners in place and return the same
 * instance, so calls can be chained. _points gives the corners in the fixed order left top, right
 * top, right bottom, left bottom, and _rotate, _contains and polygon drawing all rely on that
 * order.
 */
namespace GrapeCity.DataVisualization.Chart;
#nullable enable
public class _TrapezoidShape : GrapeCity.DataVisualization.Chart._BaseShape
{
    /// <summary>
    /// The corners are point objects that _inverse changes in place, so any list obtained from
    /// _points sees those changes.
    /// </summary>
    GrapeCity.DataVisualization.Chart.IPoint _leftTop;
    
    GrapeCity.DataVisualization.Chart.IPoint _rightTop;
    
    GrapeCity.DataVisualization.Chart.IPoint _rightBottom;
    
    GrapeCity.DataVisualization.Chart.IPoint _leftBottom;
    
    public static GrapeCity.DataVisualization.Chart._TrapezoidShape CreateFromCenter(
                    GrapeCity.DataVisualization.Chart.IPoint center, 
                    double maxBaseline, 
                    double minBaseline, 
                    double height, 
                    double leftBottomDegree)
    {
        // The top edge gets the smaller y, y1, and the bottom edge gets y2. The bottom base of
        // length maxBaseline is centered on center.x, while the top edge is not centered but
        // placed from the angle.
        double y1 = ((double)(center.y - ((double)(height / 2))));
        double y2 = ((double)(center.y + ((double)(height / 2))));
        double xLeft = ((double)(center.x - ((double)(maxBaseline / 2))));
        GrapeCity.DataVisualization.Chart.Point leftBottomPoint = new GrapeCity.DataVisualization.Chart.Point(xLeft, y2);
        GrapeCity.DataVisualization.Chart.Point rightBottomPoint = new GrapeCity.DataVisualization.Chart.Point(((double)(xLeft + maxBaseline)), y2);
        GrapeCity.DataVisualization.Chart.IPoint leftTopPoint = new GrapeCity.DataVisualization.Chart.Point(0, 0);
        GrapeCity.DataVisualization.Chart.IPoint rightTopPoint = new GrapeCity.DataVisualization.Chart.Point(0, 0);
        leftTopPoint.y = y1;
        rightTopPoint.y = y1;
        // Angles below 90 lean the left side to the right: the top starts height / tan(angle) to
        // the right of the bottom-left corner. Example: height 10 at 45 degrees gives an offset of
        // 10.
        if (((leftBottomDegree > 0) && (leftBottomDegree < 90)))
        {
            double offset = ((double)(height / GrapeCity.DataVisualization.TypeScript.Math.tan(((double)(((double)(leftBottomDegree * GrapeCity.DataVisualization.TypeScript.Math.PI)) / 180)))));
            leftTopPoint.x = ((double)(xLeft + offset));
            rightTopPoint.x = ((double)(((double)(xLeft + offset)) + minBaseline));
        }
        else if ((leftBottomDegree == 90))
        {
            // At exactly 90 degrees the left side is upright, so the top edge starts at xLeft.
            leftTopPoint.x = xLeft;
            rightTopPoint.x = ((double)(xLeft + minBaseline));
        }
        else if (((leftBottomDegree > 90) && (leftBottomDegree < 180)))
        {
            // Above 90 degrees the left side leans left by height * tan(angle - 90). Example: at
            // 135 degrees with height 10, the top starts 10 to the left of xLeft.
            double offset2 = ((double)(height * GrapeCity.DataVisualization.TypeScript.Math.tan(((double)(((double)(((double)(leftBottomDegree - 90)) * GrapeCity.DataVisualization.TypeScript.Math.PI)) / 180)))));
            leftTopPoint.x = ((double)(xLeft - offset2));
            rightTopPoint.x = ((double)(((double)(xLeft - offset2)) + minBaseline));
        }
        else
        {
            // Angles of 0 or less, angles of 180 or more, and NaN all reach this branch and are
            // rejected.
            throw new GrapeCity.DataVisualization.Chart.RuntimeError(GrapeCity.DataVisualization.Chart.ErrorCode.UnexpectedValue);
        }
        return new GrapeCity.DataVisualization.Chart._TrapezoidShape(leftTopPoint, rightTopPoint, rightBottomPoint, leftBottomPoint);
    }
    
    public _TrapezoidShape(
                GrapeCity.DataVisualization.Chart.IPoint leftTop, 
                GrapeCity.DataVisualization.Chart.IPoint rightTop, 
                GrapeCity.DataVisualization.Chart.IPoint rightBottom, 
                GrapeCity.DataVisualization.Chart.IPoint leftBottom)
    {
        this._leftTop = leftTop;
        this._rightTop = rightTop;
        this._rightBottom = rightBottom;
        this._leftBottom = leftBottom;
    }
    
    public override string type
    {
        get
        {
            return "Trapezoid";
        }
    }
    
    public System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IPoint> _points()
    {
        return new System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IPoint>() {
                this._leftTop,
                this._rightTop,
                this._rightBottom,
                this._leftBottom};
    }
    
    private GrapeCity.DataVisualization.Chart.IPoint _center()
    {
        // x is the midpoint of the top edge and y is the midpoint of the left side. For the legend
        // icon after _inverse, the top edge spans the full width, so this point matches the
        // rectangle's center.
        return new GrapeCity.DataVisualization.Chart.Point(((double)((double)(this._leftTop.x + this._rightTop.x)) / 2), ((double)((double)(this._leftTop.y + this._leftBottom.y)) / 2));
    }
    
    public GrapeCity.DataVisualization.Chart._TrapezoidShape _inverse()
    {
        // Swapping the x values of each side's top and bottom corners, with y left alone, mirrors
        // the shape across its horizontal midline; for example, a narrow top becomes a narrow
        // bottom.
        double temp = this._leftTop.x;
        this._leftTop.x = this._leftBottom.x;
        this._leftBottom.x = temp;
        temp=this._rightTop.x;
        this._rightTop.x = this._rightBottom.x;
        this._rightBottom.x = temp;
        return this;
    }
    
    public GrapeCity.DataVisualization.Chart._TrapezoidShape _rotate(double degree)
    {
        System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IPoint> points;
        GrapeCity.DataVisualization.Chart.Matrix matrix = new GrapeCity.DataVisualization.Chart.Matrix(null);
        // Degrees are converted to radians for the matrix, and the pivot is _center, so the shape
        // turns in place.
        matrix.rotate(((double)((double)(degree * GrapeCity.DataVisualization.TypeScript.Math.PI)) / 180), this._center());
        points = GrapeCity.DataVisualization.Chart._MatrixUtility._transformPoints(matrix, this._points());
        // The transformed points are read back by index in the order _points gave them.
        this._leftTop = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<GrapeCity.DataVisualization.Chart.IPoint>(points, 0);
        this._rightTop = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<GrapeCity.DataVisualization.Chart.IPoint>(points, 1);
        this._rightBottom = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<GrapeCity.DataVisualization.Chart.IPoint>(points, 2);
        this._leftBottom = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<GrapeCity.DataVisualization.Chart.IPoint>(points, 3);
        return this;
    }
    
    public override bool _contains(GrapeCity.DataVisualization.Chart.IPoint point)
    {
        System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IPoint> points = this._points();
        // Treats the shape as convex. Walking the edges in corner order, with the last edge
        // wrapping back to the first corner, a point is rejected as soon as its cross product with
        // an edge is negative. A zero result does not reject the point, and the outcome depends on
        // the winding of the four corners.
        for (int i = 0; (i < points.Count); ++i)
        {
            GrapeCity.DataVisualization.Chart.IPoint currentPoint = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<GrapeCity.DataVisualization.Chart.IPoint>(points, i);
            GrapeCity.DataVisualization.Chart.IPoint nextPoint = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<GrapeCity.DataVisualization.Chart.IPoint>(points, ((i + 1) % points.Count));
            GrapeCity.DataVisualization.Chart.Vector2d v1 = new GrapeCity.DataVisualization.Chart.Vector2d(((double)(nextPoint.x - currentPoint.x)), ((double)(nextPoint.y - currentPoint.y)));
            GrapeCity.DataVisualization.Chart.Vector2d v2 = new GrapeCity.DataVisualization.Chart.Vector2d(((double)(point.x - currentPoint.x)), ((double)(point.y - currentPoint.y)));
            if ((((double)(v1.cross(v2)) < 0)))
            {
                return false;
            }
        }
        return true;
    }
    
    public override bool equalsWith(GrapeCity.DataVisualization.Chart.IShape? other)
    {
        System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IPoint> points1;
        System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IPoint> points2;
        // Null or another shape type gives false; the same instance gives true without comparing
        // any points.
        if ((other == null))
        {
            return false;
        }
        if ((((object)this) == ((object)(other))))
        {
            return true;
        }
        if ((!(((object)(other)) is GrapeCity.DataVisualization.Chart._TrapezoidShape)))
        {
            return false;
        }
        GrapeCity.DataVisualization.Chart._TrapezoidShape otherShape = (GrapeCity.DataVisualization.Chart._TrapezoidShape)(object)other;
        points1 = new System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IPoint>() {
                this._leftTop,
                this._rightTop,
                this._rightBottom,
                this._leftBottom};
        points2 = new System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IPoint>() {
                otherShape._leftTop,
                otherShape._rightTop,
                otherShape._rightBottom,
                otherShape._leftBottom};
        // Both lists are handed over in the same corner order, so corners are compared position by
        // position.
        return GrapeCity.DataVisualization.Chart._PointEqualityComparer._pointArrayEqualityComparer._equalsWith(points1, points2);
    }
    
    public override GrapeCity.DataVisualization.Chart.IShape clone()
    {
        // Built from clones of the four corner points, so that later in-place changes by _inverse
        // act on the copy's own points.
        return new GrapeCity.DataVisualization.Chart._TrapezoidShape(this._leftTop.clone(), this._rightTop.clone(), this._rightBottom.clone(), this._leftBottom.clone());
    }
}
