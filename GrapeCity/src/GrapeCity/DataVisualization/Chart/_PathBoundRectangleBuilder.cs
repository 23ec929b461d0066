/*
 * Computes the axis-aligned bounding rectangle of a path by walking its commands once and growing
 * a single rectangle. A current point and a subpath start are carried across commands. MoveTo and
 * LineTo add their target points. Cubic and quadratic curves add their end points plus any
 * interior extremum found from the curve's derivative. Arcs add points of a transformed circle
 * through ExtendRectangleByArc, and Close only moves the current point back to the subpath start.
 * The two public builders differ only in how they get each arc's transform, and a path with no
 * commands yields null.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Holds no per-path state apart from the fixed tolerance, so one instance can serve many
    /// paths.
    /// </summary>
    public class _PathBoundRectangleBuilder : IPathBoundRectangleBuilder
    {
        public _PathBoundRectangleBuilder()
        {
            // Fixes the band that IsNearZero and IsNotNearZero use when deciding whether a
            // derivative coefficient or discriminant counts as zero.
            this.tolerance = 1e-8;
        }
        #region IPathBoundRectangleBuilder

        /// <summary>
        /// Same walk as _buildPathBoundRectangle, except that each Arc command takes its transform
        /// from matrixList instead of building one from the arc's own radii, rotation and centre.
        /// matrixList is consumed in order, one entry per Arc command, so the caller must supply
        /// the matrices in the same order as the arcs appear in the path.
        /// </summary>
        public IRectangle _buildPathBoundRectangleByMatrix(IPath path, List<IMatrix> matrixList)
        {
            var commands = path.commands;
            IRectangle result = null;
            // The current point starts at the origin, so a curve or arc appearing before any
            // MoveTo is measured from (0, 0).
            double currentX = 0, currentY = 0, startX = 0, startY = 0;
            // Created once per call and reused by every cubic command of the path, so entries from
            // an earlier curve can remain in them.
            List<double> bcrs = new List<double>(), bcrt = new List<double>();
            foreach (var cmd in commands)
            {
                switch (cmd.Type)
                {
                    case PathCommandType.MoveTo:
                        {
                            var moveTo = (IMoveToPathCommand)cmd;
                            var moveX = moveTo.TargetX;
                            var moveY = moveTo.TargetY;
                            // With no rectangle yet this creates a zero-size one at the point;
                            // otherwise the existing rectangle is widened in place.
                            result = this.ExtendRectangle(result, moveX, moveY);
                            // The subpath start is remembered so that a later Close can return the
                            // current point here.
                            currentX = startX = moveX;
                            currentY = startY = moveY;
                            break;
                        }
                    case PathCommandType.LineTo:
                        {
                            var lineTo = (ILineToPathCommand)cmd;
                            var lineX = lineTo.TargetX;
                            var lineY = lineTo.TargetY;
                            // A straight segment's bounds are set by its two ends, and the start
                            // end was already added by the previous command, so only the target is
                            // added.
                            result = this.ExtendRectangle(result, lineX, lineY);
                            currentX = lineX;
                            currentY = lineY;
                            break;
                        }
                    case PathCommandType.CurveTo:
                        {
                            var curveTo = (ICurveToPathCommand)cmd;
                            var control1X = curveTo.cpx1;
                            var control1Y = curveTo.cpy1;
                            var control2X = curveTo.cpx2;
                            var control2Y = curveTo.cpy2;
                            var endX = curveTo.x;
                            var endY = curveTo.y;
                            // The infinities are neutral values for the min and max below, so a
                            // curve with no interior extremum in range leaves its bounds at the
                            // two end points.
                            var minX = double.PositiveInfinity;
                            var maxX = double.NegativeInfinity;
                            // bcrs and bcrt belong to this call; only the first count entries
                            // written by it are read back.
                            var rootCountX = this.FindCubicExtremaParameters(currentX, control1X, control2X, endX, bcrs);
                            // Each parameter in [0, 1] where the x derivative vanishes is
                            // evaluated to find the curve's x extremes. For example, start 0,
                            // controls 1 and 1 and end 0 give one root at t = 0.5, and the curve
                            // value there is 0.75.
                            for (var r = 0; r < rootCountX; r++)
                            {
                                var value = this.EvaluateCubicBezier(currentX, control1X, control2X, endX, ArrayExtension.get<double>(bcrs, r));
                                minX = Math.Min(value, minX);
                                maxX = Math.Max(value, maxX);
                            }
                            var minY = double.PositiveInfinity;
                            var maxY = double.NegativeInfinity;
                            var rootCountY = this.FindCubicExtremaParameters(currentY, control1Y, control2Y, endY, bcrt);
                            for (var r = 0; r < rootCountY; r++)
                            {
                                var value = this.EvaluateCubicBezier(currentY, control1Y, control2Y, endY, ArrayExtension.get<double>(bcrt, r));
                                minY = Math.Min(value, minY);
                                maxY = Math.Max(value, maxY);
                            }
                            // The control points are not included, because a cubic curve only
                            // touches them in degenerate cases; the box is spanned by the two end
                            // points and the interior extremes.
                            var left = Math.min(currentX, endX, minX);
                            var top = Math.min(currentY, endY, minY);
                            var width = Math.max(currentX, endX, maxX) - left;
                            var height = Math.max(currentY, endY, maxY) - top;
                            var curveBounds = new Rect(left, top, width, height);
                            // The first drawing command with no preceding MoveTo starts the result
                            // directly from the curve's box.
                            result = result == null ? curveBounds : _RectangleUtility._unionOfRectangles(new IRectangle[] { curveBounds, result });
                            currentX = endX;
                            currentY = endY;
                            break;
                        }
                    case PathCommandType.QuadraticCurveTo:
                        {
                            var quadraticTo = (IQuadraticCurveToPathCommand)cmd;
                            var controlX = quadraticTo.ControlPointX;
                            var controlY = quadraticTo.ControlPointY;
                            var endX = quadraticTo.EndPointX;
                            var endY = quadraticTo.EndPointY;
                            // The parameter is clamped to [0, 1], so an extremum lying outside the
                            // segment falls back to an end point. For example, start 0, control 1
                            // and end 3 give a parameter of -1, which is clamped to 0, and the
                            // extremum becomes the start value 0, adding nothing.
                            var parameterX = Math.Max(Math.Min(this.GetQuadraticExtremumParameter(currentX, controlX, endX), 1), 0);
                            var parameterY = Math.Max(Math.Min(this.GetQuadraticExtremumParameter(currentY, controlY, endY), 1), 0);
                            // One parameter per axis is enough, because a quadratic has at most
                            // one turning point in each coordinate.
                            var extremumX = this.EvaluateQuadraticBezier(currentX, controlX, endX, parameterX);
                            var extremumY = this.EvaluateQuadraticBezier(currentY, controlY, endY, parameterY);
                            var left = Math.min(currentX, endX, extremumX);
                            var top = Math.min(currentY, endY, extremumY);
                            var width = Math.max(currentX, endX, extremumX) - left;
                            var height = Math.max(currentY, endY, extremumY) - top;
                            var curveBounds = new Rect(left, top, width, height);
                            result = result == null ? curveBounds : _RectangleUtility._unionOfRectangles(new IRectangle[] { curveBounds, result });
                            currentX = endX;
                            currentY = endY;
                            break;
                        }
                    case PathCommandType.Arc:
                        {
                            var arc = (IArcPathCommand)cmd;
                            // Each arc consumes the next matrix even if its angles later prove
                            // unusable, which keeps the following arcs paired with their own
                            // matrices.
                            var matrix = ArrayExtension.shift<IMatrix>(matrixList);
                            // Without a matrix the arc adds nothing to the bounds, but the current
                            // point still advances to the arc's end below.
                            if (matrix != null)
                            {
                                var canvasArc = _PathCommandUtility._toCanvasArcPathCommand(arc, currentX, currentY);
                                var radiusX = canvasArc.rx;
                                var radiusY = canvasArc.ry;
                                // Using the larger radius gives a circle that the matrix is
                                // expected to map onto the arc's ellipse.
                                var radius = radiusX > radiusY ? radiusX : radiusY;
                                // Only a counterclockwise flag equal to exactly 1 is treated as
                                // counterclockwise; any other value means clockwise.
                                var clockwise = canvasArc.counterclockwise != 1;
                                var startAngle = canvasArc.startAngle;
                                var endAngle = canvasArc.startAngle + canvasArc.sweepAngle;
                                if (!Functions.isNaN(radius) && !Functions.isNaN(startAngle) && !Functions.isNaN(endAngle))
                                {
                                    // Swapping the angles describes the same set of points traced
                                    // the other way, so ExtendRectangleByArc only has to handle a
                                    // single direction.
                                    if (!clockwise)
                                    {
                                        var swap = startAngle;
                                        startAngle = endAngle;
                                        endAngle = swap;
                                    }
                                    result = this.ExtendRectangleByArc(radius, startAngle, endAngle, matrix, result);
                                }
                            }
                            // The current point comes from the arc command's own end point, not
                            // from the canvas conversion, and it is updated even when the arc was
                            // skipped.
                            currentX = _PathCommandUtility._getCommandEndPointXCoordinate(arc, null).Value;
                            currentY = _PathCommandUtility._getCommandEndPointYCoordinate(arc, null).Value;
                            break;
                        }
                    // Close adds no point, because the subpath start was already added by its
                    // MoveTo; it only resets the current point so that following segments begin
                    // there.
                    case PathCommandType.Close:
                        {
                            currentX = startX;
                            currentY = startY;
                            break;
                        }
                }
            }
            return result;
        }

        /// <summary>
        /// Bounds a path in its own coordinates. Arcs are placed by a matrix built from each arc's
        /// radii, rotation and centre, and every other command is handled as in
        /// _buildPathBoundRectangleByMatrix.
        /// </summary>
        public IRectangle _buildPathBoundRectangle(IPath path)
        {
            var commands = path.commands;
            IRectangle result = null;
            double currentX = 0, currentY = 0, startX = 0, startY = 0;
            List<double> bcrs = new List<double>(), bcrt = new List<double>();
            foreach (var cmd in commands)
            {
                switch (cmd.Type)
                {
                    case PathCommandType.MoveTo:
                        {
                            var moveTo = (IMoveToPathCommand)cmd;
                            var moveX = moveTo.TargetX;
                            var moveY = moveTo.TargetY;
                            result = this.ExtendRectangle(result, moveX, moveY);
                            currentX = startX = moveX;
                            currentY = startY = moveY;
                            break;
                        }
                    case PathCommandType.LineTo:
                        {
                            var lineTo = (ILineToPathCommand)cmd;
                            var lineX = lineTo.TargetX;
                            var lineY = lineTo.TargetY;
                            result = this.ExtendRectangle(result, lineX, lineY);
                            currentX = lineX;
                            currentY = lineY;
                            break;
                        }
                    case PathCommandType.CurveTo:
                        {
                            var curveTo = (ICurveToPathCommand)cmd;
                            var control1X = curveTo.cpx1;
                            var control1Y = curveTo.cpy1;
                            var control2X = curveTo.cpx2;
                            var control2Y = curveTo.cpy2;
                            var endX = curveTo.x;
                            var endY = curveTo.y;
                            var minX = double.PositiveInfinity;
                            var maxX = double.NegativeInfinity;
                            // The count returned here, and not the list length, decides how many
                            // entries are read, because bcrs may still hold roots from an earlier
                            // curve.
                            var rootCountX = this.FindCubicExtremaParameters(currentX, control1X, control2X, endX, bcrs);
                            for (var r = 0; r < rootCountX; r++)
                            {
                                var value = this.EvaluateCubicBezier(currentX, control1X, control2X, endX, ArrayExtension.get<double>(bcrs, r));
                                minX = Math.Min(value, minX);
                                maxX = Math.Max(value, maxX);
                            }
                            var minY = double.PositiveInfinity;
                            var maxY = double.NegativeInfinity;
                            var rootCountY = this.FindCubicExtremaParameters(currentY, control1Y, control2Y, endY, bcrt);
                            for (var r = 0; r < rootCountY; r++)
                            {
                                var value = this.EvaluateCubicBezier(currentY, control1Y, control2Y, endY, ArrayExtension.get<double>(bcrt, r));
                                minY = Math.Min(value, minY);
                                maxY = Math.Max(value, maxY);
                            }
                            var left = Math.min(currentX, endX, minX);
                            var top = Math.min(currentY, endY, minY);
                            var width = Math.max(currentX, endX, maxX) - left;
                            var height = Math.max(currentY, endY, maxY) - top;
                            var curveBounds = new Rect(left, top, width, height);
                            result = result == null ? curveBounds : _RectangleUtility._unionOfRectangles(new IRectangle[] { curveBounds, result });
                            currentX = endX;
                            currentY = endY;
                            break;
                        }
                    case PathCommandType.QuadraticCurveTo:
                        {
                            var quadraticTo = (IQuadraticCurveToPathCommand)cmd;
                            var controlX = quadraticTo.ControlPointX;
                            var controlY = quadraticTo.ControlPointY;
                            var endX = quadraticTo.EndPointX;
                            var endY = quadraticTo.EndPointY;
                            // The clamp to [0, 1] keeps the evaluated point on the segment itself.
                            var parameterX = Math.Max(Math.Min(this.GetQuadraticExtremumParameter(currentX, controlX, endX), 1), 0);
                            var parameterY = Math.Max(Math.Min(this.GetQuadraticExtremumParameter(currentY, controlY, endY), 1), 0);
                            var extremumX = this.EvaluateQuadraticBezier(currentX, controlX, endX, parameterX);
                            var extremumY = this.EvaluateQuadraticBezier(currentY, controlY, endY, parameterY);
                            var left = Math.min(currentX, endX, extremumX);
                            var top = Math.min(currentY, endY, extremumY);
                            var width = Math.max(currentX, endX, extremumX) - left;
                            var height = Math.max(currentY, endY, extremumY) - top;
                            var curveBounds = new Rect(left, top, width, height);
                            result = result == null ? curveBounds : _RectangleUtility._unionOfRectangles(new IRectangle[] { curveBounds, result });
                            currentX = endX;
                            currentY = endY;
                            break;
                        }
                    case PathCommandType.Arc:
                        {
                            var arc = (IArcPathCommand)cmd;
                            var rotation = arc.rotation;
                            var radiusX = arc.rx;
                            var radiusY = arc.ry;
                            // The larger radius stays at scale 1 and the smaller axis is shrunk
                            // relative to it. For example, rx 10 and ry 5 give scaleX 1 and scaleY
                            // 0.5, so a circle of radius 10 becomes a 10 by 5 ellipse.
                            var scaleX = radiusX < radiusY ? radiusX / radiusY : 1;
                            var scaleY = radiusX > radiusY ? radiusY / radiusX : 1;
                            var canvasArc = _PathCommandUtility._toCanvasArcPathCommand(arc, currentX, currentY);
                            var radius = radiusX > radiusY ? radiusX : radiusY;
                            var clockwise = canvasArc.counterclockwise != 1;
                            var startAngle = canvasArc.startAngle;
                            var endAngle = canvasArc.startAngle + canvasArc.sweepAngle;
                            // Any NaN among the scales, the rotation or the centre skips the arc's
                            // bounds entirely, so no matrix is built from unusable values.
                            if (!Functions.isNaN(scaleX) && !Functions.isNaN(scaleY) && !Functions.isNaN(rotation) && !Functions.isNaN(canvasArc.cx) && !Functions.isNaN(canvasArc.cy))
                            {
                                // The matrix is assembled as scale, then rotation, then
                                // translation to the arc centre, turning points on the
                                // origin-centred circle into points on the placed ellipse.
                                IMatrix matrix = new Matrix(null);
                                matrix.scale(scaleX, scaleY);
                                matrix.rotate(rotation);
                                matrix.translate(canvasArc.cx, canvasArc.cy);
                                if (!Functions.isNaN(radius) && !Functions.isNaN(startAngle) && !Functions.isNaN(endAngle))
                                {
                                    if (!clockwise)
                                    {
                                        var swap = startAngle;
                                        startAngle = endAngle;
                                        endAngle = swap;
                                    }
                                    result = this.ExtendRectangleByArc(radius, startAngle, endAngle, matrix, result);
                                }
                            }
                            // As in the matrix variant, the current point moves to the arc's end
                            // whether or not the arc contributed to the bounds.
                            currentX = _PathCommandUtility._getCommandEndPointXCoordinate(arc, null).Value;
                            currentY = _PathCommandUtility._getCommandEndPointYCoordinate(arc, null).Value;
                            break;
                        }
                    case PathCommandType.Close:
                        {
                            currentX = startX;
                            currentY = startY;
                            break;
                        }
                }
            }
            return result;
        }
        /// <summary>
        /// Returns a new zero-size rectangle when none is given. Otherwise it mutates the given
        /// rectangle and returns that same object, so callers must reassign the result to catch the
        /// null case.
        /// </summary>
        private IRectangle ExtendRectangle(IRectangle rectangle, double x, double y)
        {
            if (rectangle == null)
            {
                return new Rect(x, y, 0, 0);
            }
            // right is read before left is changed so that the width can be recomputed against the
            // old right edge. For example, a box with left 2 and width 3 extended by x = 0 gets
            // left 0 and width 5.
            if (x < rectangle.left)
            {
                var right = rectangle.right;
                rectangle.left = x;
                rectangle.width = right - x;
            }
            else
            {
                if (x > rectangle.right)
                {
                    // Growing only the width keeps left fixed and moves the right edge out to x.
                    rectangle.width += x - rectangle.right;
                }
            }
            // The vertical axis follows the same rule as the horizontal one, with top and bottom
            // in place of left and right.
            if (y < rectangle.top)
            {
                var bottom = rectangle.bottom;
                rectangle.top = y;
                rectangle.height = bottom - y;
            }
            else
            {
                if (y > rectangle.bottom)
                {
                    rectangle.height += y - rectangle.bottom;
                }
            }
            return rectangle;
        }
        #endregion

        #region functions
        /// <summary>
        /// The three coefficients are those of the cubic's derivative, quadratic·t² + linear·t +
        /// constant, so its roots are the parameters where the coordinate stops rising or falling.
        /// Roots within [0, 1] are written into roots from index 0, and the number written is
        /// returned.
        /// </summary>
        private double FindCubicExtremaParameters(double start, double control1, double control2, double end, List<double> roots)
        {
            double linear = 6 * control2 - 12 * control1 + 6 * start, quadratic = 9 * control1 + 3 * end - 3 * start - 9 * control2, constant = 3 * control1 - 3 * start;
            var count = 0;
            // A near-zero leading coefficient leaves a linear equation with a single root.
            if (this.IsNearZero(quadratic))
            {
                // When both leading coefficients are near zero, the derivative is nearly constant
                // and no root is recorded.
                if (this.IsNotNearZero(linear))
                {
                    var root = -constant / linear;
                    if (root >= 0 && root <= 1)
                    {
                        _Utility._assignValueToArray<double>(roots, count++, root, double.NaN);
                    }
                }
            }
            else
            {
                // A negative discriminant means the derivative never vanishes, so the coordinate
                // is monotonic and no root is recorded.
                var discriminant = linear * linear - 4 * quadratic * constant;
                if (this.IsNearZero(discriminant))
                {
                    // This root is written at index 0 without advancing count, so a caller reading
                    // only the first count entries does not read it.
                    _Utility._assignValueToArray<double>(roots, 0, -linear / (2 * quadratic), double.NaN);
                }
                else if (discriminant > 0)
                {
                    // The two roots are checked against [0, 1] separately, so zero, one or two of
                    // them may be recorded.
                    var squareRoot = Math.sqrt(discriminant);
                    var root1 = (-linear + squareRoot) / (2 * quadratic);
                    var root2 = (-linear - squareRoot) / (2 * quadratic);
                    if (root1 >= 0 && root1 <= 1)
                    {
                        _Utility._assignValueToArray<double>(roots, count++, root1, double.NaN);
                    }
                    if (root2 >= 0 && root2 <= 1)
                    {
                        _Utility._assignValueToArray<double>(roots, count++, root2, double.NaN);
                    }
                }
            }
            return count;
        }
        /// <summary>
        /// Evaluates one coordinate of a cubic Bézier curve at parameter t in Bernstein form,
        /// grouped so that (1 - t) and t are each computed once.
        /// </summary>
        private double EvaluateCubicBezier(double start, double control1, double control2, double end, double t)
        {
            var u = 1 - t;
            // For example, start 0, controls 1 and 1, end 0 and t = 0.5 give 0.25 · 1.5 + 0.25 ·
            // 1.5 = 0.75.
            return u * u * (u * start + 3 * t * control1) + t * t * (t * end + 3 * u * control2);
        }
        /// <summary>
        /// The band is open, so a value exactly equal to ±tolerance is not treated as near zero.
        /// </summary>
        private bool IsNearZero(double value)
        {
            if (value > -this.tolerance && value < this.tolerance)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// A value exactly equal to ±tolerance also fails this test, so at that boundary both
        /// helpers return false.
        /// </summary>
        private bool IsNotNearZero(double value)
        {
            if (value > this.tolerance || value < -this.tolerance)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Solves the zero of the quadratic's derivative, giving t = (start - control) / (start -
        /// 2·control + end). For example, start 0, control 2 and end 0 give t = 0.5.
        /// </summary>
        private double GetQuadraticExtremumParameter(double start, double control, double end)
        {
            var denominator = start + end - 2 * control;
            // A zero denominator means the control point lies midway between the ends, so the
            // curve is straight in this coordinate. The midpoint parameter returned then evaluates
            // to a value between the ends and adds nothing.
            if (denominator == 0)
            {
                return 0.5;
            }
            else
            {
                return (start - control) / denominator;
            }
        }
        private double EvaluateQuadraticBezier(double start, double control, double end, double t)
        {
            // For example, start 0, control 2, end 0 and t = 0.5 give 0.5 · 2 = 1, the peak of
            // that curve.
            return (1 - t) * ((1 - t) * start + 2 * t * control) + t * t * end;
        }
        /// <summary>
        /// Works on a circle of the given radius centred at the origin. It adds the transformed
        /// start and end points of the arc, plus those of the four axis points (0°, 90°, 180°,
        /// 270°) that the arc is judged to pass. The arc is expected to run from startAngle to
        /// endAngle in one direction, which the callers arrange by swapping the angles for
        /// counterclockwise arcs.
        /// </summary>
        private IRectangle ExtendRectangleByArc(double radius, double startAngle, double endAngle, IMatrix matrix, IRectangle rectangle)
        {
            // Angles are in radians, as consumed by cos and sin.
            var start = new Point(radius * Math.cos(startAngle), radius * Math.sin(startAngle));
            var end = new Point(radius * Math.cos(endAngle), radius * Math.sin(endAngle));
            var at90 = new Point(0, radius);
            var at180 = new Point(-radius, 0);
            var at270 = new Point(0, -radius);
            var at0 = new Point(radius, 0);
            // All six candidate points are transformed up front, although only some of them may be
            // added below.
            var transformedStart = matrix.transformPoint(start.x, start.y);
            var transformedEnd = matrix.transformPoint(end.x, end.y);
            var transformedAt90 = matrix.transformPoint(at90.x, at90.y);
            var transformedAt180 = matrix.transformPoint(at180.x, at180.y);
            var transformedAt270 = matrix.transformPoint(at270.x, at270.y);
            var transformedAt0 = matrix.transformPoint(at0.x, at0.y);
            // The arc's own ends always belong to its bounds, whichever axis points are crossed.
            rectangle = this.ExtendRectangle(rectangle, transformedStart.x, transformedStart.y);
            rectangle = this.ExtendRectangle(rectangle, transformedEnd.x, transformedEnd.y);
            // Each branch is chosen by the quadrant holding the start point, and the end point's
            // position then decides which axis points are included. For example, radius 10, start
            // angle 0 and end angle π give start (10, 0) and end (-10, ~0). In this branch only
            // the 90° point (0, 10) is added, which is the top of that half circle.
            if (start.x > 0 && start.y >= 0)
            {
                if (end.x <= 0 || end.y < start.y)
                {
                    rectangle = this.ExtendRectangle(rectangle, transformedAt90.x, transformedAt90.y);
                }
                if (end.y <= 0 || end.x > start.x && end.y >= 0)
                {
                    rectangle = this.ExtendRectangle(rectangle, transformedAt180.x, transformedAt180.y);
                }
                if (end.x >= 0 && end.y <= 0 || end.x > start.x && end.y >= 0)
                {
                    rectangle = this.ExtendRectangle(rectangle, transformedAt270.x, transformedAt270.y);
                }
                if (end.x > start.x && end.y >= 0)
                {
                    rectangle = this.ExtendRectangle(rectangle, transformedAt0.x, transformedAt0.y);
                }
            }
            else if (start.x <= 0 && start.y > 0)
            {
                // This branch applies when the start point lies in the quadrant running from 90°
                // to 180°, including the positive y axis.
                if (end.x <= 0 && end.x > start.x && end.y >= 0)
                {
                    rectangle = this.ExtendRectangle(rectangle, transformedAt90.x, transformedAt90.y);
                }
                if (end.y <= 0 || end.x > start.x && end.y >= 0)
                {
                    rectangle = this.ExtendRectangle(rectangle, transformedAt180.x, transformedAt180.y);
                }
                if (end.x >= 0 || end.x > start.x && end.y >= 0)
                {
                    rectangle = this.ExtendRectangle(rectangle, transformedAt270.x, transformedAt270.y);
                }
                if (end.x >= 0 && end.y >= 0 || end.x > start.x && end.y >= 0)
                {
                    rectangle = this.ExtendRectangle(rectangle, transformedAt0.x, transformedAt0.y);
                }
            }
            else if (start.x < 0 && start.y <= 0)
            {
                // This branch applies when the start point lies in the quadrant running from 180°
                // to 270°, including the negative x axis.
                if (end.x <= 0 && end.y > start.y)
                {
                    rectangle = this.ExtendRectangle(rectangle, transformedAt90.x, transformedAt90.y);
                }
                if (end.y <= 0 && end.x < start.x)
                {
                    rectangle = this.ExtendRectangle(rectangle, transformedAt180.x, transformedAt180.y);
                }
                if (end.x >= 0 || end.x <= 0 && end.y > start.y)
                {
                    rectangle = this.ExtendRectangle(rectangle, transformedAt270.x, transformedAt270.y);
                }
                if (end.y >= 0 || end.y <= 0 && end.x < start.x)
                {
                    rectangle = this.ExtendRectangle(rectangle, transformedAt0.x, transformedAt0.y);
                }
            }
            else if (start.x >= 0 && start.y < 0)
            {
                // This branch applies when the start point lies in the quadrant running from 270°
                // to 360°, including the negative y axis.
                if (end.x <= 0 || end.y < 0 && end.x < start.x)
                {
                    rectangle = this.ExtendRectangle(rectangle, transformedAt90.x, transformedAt90.y);
                }
                if (end.y <= 0 && end.x < start.x)
                {
                    rectangle = this.ExtendRectangle(rectangle, transformedAt180.x, transformedAt180.y);
                }
                if (end.x >= 0 && end.y < start.y)
                {
                    rectangle = this.ExtendRectangle(rectangle, transformedAt270.x, transformedAt270.y);
                }
                if (end.y >= 0 || end.y < 0 && end.x < start.x)
                {
                    rectangle = this.ExtendRectangle(rectangle, transformedAt0.x, transformedAt0.y);
                }
            }
            // With radius 0 and all six points at the centre, only the centre is added, as a
            // zero-size extent.
            return rectangle;
        }
        /// <summary>
        /// Set once in the constructor and only read by the near-zero tests.
        /// </summary>
        private readonly double tolerance;
        /// <summary>
        /// Shared default instance; each call uses its own root lists, so calls on several threads
        /// do not mix their roots.
        /// </summary>
        public static readonly IPathBoundRectangleBuilder _defaultPathBoundRectangleBuilder = new _PathBoundRectangleBuilder();
        #endregion
    }
}
