/*
 * Computes the axis-aligned bounding rectangle of a path by walking its commands in order while
 * tracking the current point and the start of the current subpath. Move and line targets widen the
 * bounds point by point through ExtendByPoint. Cubic and quadratic curves are bounded by their end
 * points plus the curve values where the derivative of each coordinate vanishes. Arcs are bounded
 * by ExtendByArc from points on an origin-centred circle mapped through a matrix. The two public
 * build methods share all of this and differ only in where that arc matrix comes from. The result
 * is null when no command adds a point, for example for an empty path.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents path bound rectangle builder.
    /// </summary>
    public class _PathBoundRectangleBuilder : IPathBoundRectangleBuilder
    {
        /// <summary>
        /// Scratch lists of extremum parameters. Each build method declares its own lists of the
        /// same names for every call, so concurrent builds on different threads keep their
        /// parameters apart.
        /// </summary>
        private static readonly List<double> _xExtremumParameters = new List<double>();
        private static readonly List<double> _yExtremumParameters = new List<double>();
        /// <summary>
        /// Represents the instance of _PathBoundRectangleBuilder class.
        /// </summary>
        public static readonly IPathBoundRectangleBuilder _defaultPathBoundRectangleBuilder = new _PathBoundRectangleBuilder();
        /// <summary>
        /// Band around zero used by IsZero and IsNonZero, so cubic-derivative coefficients and
        /// discriminants within 1e-8 of zero are treated as zero when solving for extremum
        /// parameters.
        /// </summary>
        private readonly double _tolerance = 1e-8;
        /// <summary>
        /// Initializes the instance of _PathBoundRectangleBuilder class.
        /// </summary>
        public _PathBoundRectangleBuilder() { }

        /// <summary>
        /// Builds paint bound rectangle by matrix list.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="matrixList">The matrix list.</param>
        /// <returns>The paint bound rectangle.</returns>
        public IRectangle _buildPathBoundRectangleByMatrix(IPath path, List<IMatrix> matrixList)
        {
            // Stays null until the first command that contributes a point; ExtendByPoint then
            // creates the rectangle, and later calls widen that same object in place.
            IRectangle rectangle = null;
            List<double> _xExtremumParameters = new List<double>();
            List<double> _yExtremumParameters = new List<double>();
            // Current point, which every curve and arc command reads as its start; it begins at
            // the origin, so a curve before any MoveTo starts from (0, 0).
            double x = 0;
            double y = 0;
            // Start of the current subpath, set by each MoveTo and restored as the current point
            // by Close.
            double startX = 0;
            double startY = 0;
            // Commands must be handled strictly in order, because each curve and arc reads the
            // current point left by the command before it.
            foreach (IPathCommand command in path.commands)
            {
                if (command.type == PathCommandType.MoveTo)
                {
                    IMoveToPathCommand moveTo = command as IMoveToPathCommand;
                    double moveX = moveTo.x;
                    double moveY = moveTo.y;
                    rectangle = ExtendByPoint(rectangle, moveX, moveY);
                    x = startX = moveX;
                    y = startY = moveY;
                }
                else if (command.type == PathCommandType.LineTo)
                {
                    ILineToPathCommand lineTo = command as ILineToPathCommand;
                    double lineX = lineTo.x;
                    double lineY = lineTo.y;
                    rectangle = ExtendByPoint(rectangle, lineX, lineY);
                    x = lineX;
                    y = lineY;
                }
                else if (command.type == PathCommandType.CurveTo)
                {
                    ICurveToPathCommand curve = command as ICurveToPathCommand;
                    double cpx1 = curve.cpx1;
                    double cpy1 = curve.cpy1;
                    double cpx2 = curve.cpx2;
                    double cpy2 = curve.cpy2;
                    double endX = curve.x;
                    double endY = curve.y;
                    // minX and maxX begin at the infinities so that, when no extremum parameter
                    // lies in [0, 1], they drop out of the Math.min and Math.max below and the box
                    // comes from the end points alone.
                    double minX = double.PositiveInfinity;
                    double maxX = double.NegativeInfinity;
                    // Only parameters in [0, 1] are counted, so the loop reads just the valid
                    // entries this call wrote into the list.
                    double countX = GetCubicExtremumParameters(x, cpx1, cpx2, endX, _xExtremumParameters);
                    for (int i = 0; i < countX; i++)
                    {
                        // Example: for x values 0, 1, 1, 0 the solver yields t = 0.5, and
                        // GetCubicValue gives 0.75, which widens maxX beyond both end points.
                        double value = GetCubicValue(x, cpx1, cpx2, endX, ArrayExtension.get(_xExtremumParameters, i));
                        minX = Math.min(value, minX);
                        maxX = Math.max(value, maxX);
                    }
                    double minY = double.PositiveInfinity;
                    double maxY = double.NegativeInfinity;
                    // The y axis is solved separately with its own list, so the x and y extrema
                    // can fall at different parameters.
                    double countY = GetCubicExtremumParameters(y, cpy1, cpy2, endY, _yExtremumParameters);
                    for (int i = 0; i < countY; i++)
                    {
                        double value = GetCubicValue(y, cpy1, cpy2, endY, ArrayExtension.get(_yExtremumParameters, i));
                        minY = Math.min(value, minY);
                        maxY = Math.max(value, maxY);
                    }
                    // Control points are not added themselves; only the end points and the
                    // interior extrema are used, so control points lying off the curve do not
                    // widen the box.
                    double left = Math.min(x, endX, minX);
                    double top = Math.min(y, endY, minY);
                    double width = Math.max(x, endX, maxX) - left;
                    double height = Math.max(y, endY, maxY) - top;
                    Rect curveBounds = new Rect(left, top, width, height);
                    // The first bounded command may be a curve, in which case its box becomes the
                    // running rectangle directly instead of being merged.
                    if (rectangle == null)
                    {
                        rectangle = curveBounds;
                    }
                    else
                    {
                        rectangle = _RectangleUtility._unionOfRectangles(curveBounds, rectangle);
                    }
                    x = endX;
                    y = endY;
                }
                else if (command.type == PathCommandType.QuadraticCurveTo)
                {
                    IQuadraticCurveToPathCommand quadraticCurve = command as IQuadraticCurveToPathCommand;
                    double cpx = quadraticCurve.cpx;
                    double cpy = quadraticCurve.cpy;
                    double endX = quadraticCurve.x;
                    double endY = quadraticCurve.y;
                    // The quadratic's single stationary parameter is clamped to [0, 1]. When it
                    // lies outside that range, clamping moves it to an end point whose value is
                    // already counted, so the box is unchanged. Example: x values 0, 1, 3 give t =
                    // -1, clamped to 0, value 0. Values 0, 2, 0 give t = 0.5, value 1.
                    double parameterX = Math.max(Math.min(GetQuadraticExtremumParameter(x, cpx, endX), 1), 0);
                    double parameterY = Math.max(Math.min(GetQuadraticExtremumParameter(y, cpy, endY), 1), 0);
                    double extremeX = GetQuadraticValue(x, cpx, endX, parameterX);
                    double extremeY = GetQuadraticValue(y, cpy, endY, parameterY);
                    double left = Math.min(x, endX, extremeX);
                    double top = Math.min(y, endY, extremeY);
                    double width = Math.max(x, endX, extremeX) - left;
                    double height = Math.max(y, endY, extremeY) - top;
                    Rect quadraticBounds = new Rect(left, top, width, height);
                    if (rectangle == null)
                    {
                        rectangle = quadraticBounds;
                    }
                    else
                    {
                        rectangle = _RectangleUtility._unionOfRectangles(quadraticBounds, rectangle);
                    }
                    x = endX;
                    y = endY;
                }
                else if (command.type == PathCommandType.Arc)
                {
                    IArcPathCommand arc = command as IArcPathCommand;
                    // The arc's transform is taken from matrixList through ArrayExtension.shift.
                    // When that yields null, the arc adds nothing to the bounds, but its end point
                    // still becomes the current point below.
                    IMatrix matrix = ArrayExtension.shift(matrixList);
                    if (matrix != null)
                    {
                        // Converts the arc, which starts at the current point, to centre-and-angle
                        // form. Only its radii, angles and direction are read here; placement
                        // comes from the supplied matrix, which ExtendByArc applies to points on
                        // an origin-centred circle.
                        ICanvasArcPathCommand canvasArc = _PathCommandUtility._toCanvasArcPathCommand(arc, x, y);
                        double radiusX = canvasArc.rx;
                        double radiusY = canvasArc.ry;
                        // The larger radius is used, so ExtendByArc always works on a circle and
                        // any elliptical shape has to come from the matrix.
                        double radius = radiusX > radiusY ? radiusX : radiusY;
                        bool clockwise = !(canvasArc.counterclockwise == 1);
                        double startAngle = canvasArc.startAngle;
                        double endAngle = canvasArc.startAngle + canvasArc.sweepAngle;
                        // A NaN radius or angle skips the bounds update for this arc and leaves
                        // the rectangle as it was.
                        if (!Functions.isNaN(radius) && !Functions.isNaN(startAngle) && !Functions.isNaN(endAngle))
                        {
                            // ExtendByArc reads the sweep as running from startAngle to endAngle
                            // in one direction. For a counterclockwise arc the two angles are
                            // exchanged, so the same set of angles is covered starting from the
                            // other end.
                            if (!clockwise)
                            {
                                double swap = startAngle;
                                startAngle = endAngle;
                                endAngle = swap;
                            }
                            rectangle = ExtendByArc(radius, startAngle, endAngle, matrix, rectangle);
                        }
                    }
                    double? endPoint = null;
                    // The current point moves to the arc's end point, taken from the command
                    // itself, whether or not the arc widened the bounds.
                    endPoint = _PathCommandUtility._getCommandEndPointXCoordinate(arc, endPoint);
                    x = endPoint.Value;
                    endPoint = null;
                    endPoint = _PathCommandUtility._getCommandEndPointYCoordinate(arc, endPoint);
                    y = endPoint.Value;
                }
                else if (command.type == PathCommandType.Close)
                {
                    // Close only returns the current point to the subpath start; that point was
                    // already added by its MoveTo, so the bounds need no update.
                    x = startX;
                    y = startY;
                }
            }
            return rectangle;
        }

        /// <summary>
        /// Builds paint bound rectangle by path.
        /// </summary>
        public IRectangle _buildPathBoundRectangle(IPath path)
        {
            // Move, line and curve handling matches _buildPathBoundRectangleByMatrix step for
            // step, so a change to one of them belongs in both.
            IRectangle rectangle = null;
            List<double> _xExtremumParameters = new List<double>();
            List<double> _yExtremumParameters = new List<double>();
            double x = 0;
            double y = 0;
            double startX = 0;
            double startY = 0;
            foreach (IPathCommand command in path.commands)
            {
                if (command.type == PathCommandType.MoveTo)
                {
                    IMoveToPathCommand moveTo = command as IMoveToPathCommand;
                    double moveX = moveTo.x;
                    double moveY = moveTo.y;
                    rectangle = ExtendByPoint(rectangle, moveX, moveY);
                    x = startX = moveX;
                    y = startY = moveY;
                }
                else if (command.type == PathCommandType.LineTo)
                {
                    ILineToPathCommand lineTo = command as ILineToPathCommand;
                    double lineX = lineTo.x;
                    double lineY = lineTo.y;
                    rectangle = ExtendByPoint(rectangle, lineX, lineY);
                    x = lineX;
                    y = lineY;
                }
                else if (command.type == PathCommandType.CurveTo)
                {
                    ICurveToPathCommand curve = command as ICurveToPathCommand;
                    double cpx1 = curve.cpx1;
                    double cpy1 = curve.cpy1;
                    double cpx2 = curve.cpx2;
                    double cpy2 = curve.cpy2;
                    double endX = curve.x;
                    double endY = curve.y;
                    double minX = double.PositiveInfinity;
                    double maxX = double.NegativeInfinity;
                    double countX = GetCubicExtremumParameters(x, cpx1, cpx2, endX, _xExtremumParameters);
                    for (int i = 0; i < countX; i++)
                    {
                        double value = GetCubicValue(x, cpx1, cpx2, endX, ArrayExtension.get(_xExtremumParameters, i));
                        minX = Math.min(value, minX);
                        maxX = Math.max(value, maxX);
                    }
                    double minY = double.PositiveInfinity;
                    double maxY = double.NegativeInfinity;
                    double countY = GetCubicExtremumParameters(y, cpy1, cpy2, endY, _yExtremumParameters);
                    for (int i = 0; i < countY; i++)
                    {
                        double value = GetCubicValue(y, cpy1, cpy2, endY, ArrayExtension.get(_yExtremumParameters, i));
                        minY = Math.min(value, minY);
                        maxY = Math.max(value, maxY);
                    }
                    double left = Math.min(x, endX, minX);
                    double top = Math.min(y, endY, minY);
                    double width = Math.max(x, endX, maxX) - left;
                    double height = Math.max(y, endY, maxY) - top;
                    Rect curveBounds = new Rect(left, top, width, height);
                    if (rectangle == null)
                    {
                        rectangle = curveBounds;
                    }
                    else
                    {
                        rectangle = _RectangleUtility._unionOfRectangles(curveBounds, rectangle);
                    }
                    x = endX;
                    y = endY;
                }
                else if (command.type == PathCommandType.QuadraticCurveTo)
                {
                    IQuadraticCurveToPathCommand quadraticCurve = command as IQuadraticCurveToPathCommand;
                    double cpx = quadraticCurve.cpx;
                    double cpy = quadraticCurve.cpy;
                    double endX = quadraticCurve.x;
                    double endY = quadraticCurve.y;
                    double parameterX = Math.max(Math.min(GetQuadraticExtremumParameter(x, cpx, endX), 1), 0);
                    double parameterY = Math.max(Math.min(GetQuadraticExtremumParameter(y, cpy, endY), 1), 0);
                    double extremeX = GetQuadraticValue(x, cpx, endX, parameterX);
                    double extremeY = GetQuadraticValue(y, cpy, endY, parameterY);
                    double left = Math.min(x, endX, extremeX);
                    double top = Math.min(y, endY, extremeY);
                    double width = Math.max(x, endX, extremeX) - left;
                    double height = Math.max(y, endY, extremeY) - top;
                    Rect quadraticBounds = new Rect(left, top, width, height);
                    if (rectangle == null)
                    {
                        rectangle = quadraticBounds;
                    }
                    else
                    {
                        rectangle = _RectangleUtility._unionOfRectangles(quadraticBounds, rectangle);
                    }
                    x = endX;
                    y = endY;
                }
                else if (command.type == PathCommandType.Arc)
                {
                    IArcPathCommand arc = command as IArcPathCommand;
                    double rotation = arc.rotation;
                    double radiusX = arc.rx;
                    double radiusY = arc.ry;
                    // The shorter radius becomes a scale factor against the longer one, so a
                    // circle of the longer radius scaled by (scaleX, scaleY) has the arc's two
                    // radii. Example: rx = 10, ry = 5 gives scaleX = 1, scaleY = 0.5 and radius
                    // 10; equal radii give 1 and 1.
                    double scaleX = radiusX < radiusY ? radiusX / radiusY : 1.0;
                    double scaleY = radiusX > radiusY ? radiusY / radiusX : 1.0;
                    ICanvasArcPathCommand canvasArc = _PathCommandUtility._toCanvasArcPathCommand(arc, x, y);
                    double radius = radiusX > radiusY ? radiusX : radiusY;
                    bool clockwise = !(canvasArc.counterclockwise == 1);
                    double startAngle = canvasArc.startAngle;
                    double endAngle = canvasArc.startAngle + canvasArc.sweepAngle;
                    // A NaN scale, rotation or centre skips the arc's bounds entirely; the
                    // end-point update after this block still runs.
                    if (!Functions.isNaN(scaleX) && !Functions.isNaN(scaleY) && !Functions.isNaN(rotation) && !Functions.isNaN(canvasArc.cx) && !Functions.isNaN(canvasArc.cy))
                    {
                        // Combines the radius scale, the arc rotation and a translation to the
                        // canvas centre. ExtendByArc applies this matrix to points on an
                        // origin-centred circle of the larger radius.
                        IMatrix matrix = new Matrix(null);
                        matrix.scale(scaleX, scaleY);
                        matrix.rotate(rotation, null);
                        matrix.translate(canvasArc.cx, canvasArc.cy);
                        if (!Functions.isNaN(radius) && !Functions.isNaN(startAngle) && !Functions.isNaN(endAngle))
                        {
                            if (!clockwise)
                            {
                                double swap = startAngle;
                                startAngle = endAngle;
                                endAngle = swap;
                            }
                            rectangle = ExtendByArc(radius, startAngle, endAngle, matrix, rectangle);
                        }
                    }
                    double? endPoint = null;
                    endPoint = _PathCommandUtility._getCommandEndPointXCoordinate(arc, endPoint);
                    x = endPoint.Value;
                    endPoint = null;
                    endPoint = _PathCommandUtility._getCommandEndPointYCoordinate(arc, endPoint);
                    y = endPoint.Value;
                }
                else if (command.type == PathCommandType.Close)
                {
                    x = startX;
                    y = startY;
                }
            }
            return rectangle;
        }

        /// <summary>
        /// Grows rectangle in place to include (x, y) and returns it; a null rectangle yields a new
        /// zero-size Rect at the point. Example: a rectangle with left 0 and width 10 given x = -5
        /// becomes left -5, width 15; given x = 12 instead, its width becomes 12.
        /// </summary>
        private IRectangle ExtendByPoint(IRectangle rectangle, double x, double y)
        {
            if (rectangle == null)
            {
                return new Rect(x, y, 0, 0);
            }
            if (x < rectangle.left)
            {
                // The old right edge is read before left moves, so the new width keeps that edge
                // fixed.
                double right = rectangle.right;
                rectangle.left = x;
                rectangle.width = right - x;
            }
            else if (x > rectangle.right)
            {
                rectangle.width += x - rectangle.right;
            }
            if (y < rectangle.top)
            {
                double bottom = rectangle.bottom;
                rectangle.top = y;
                rectangle.height = bottom - y;
            }
            else if (y > rectangle.bottom)
            {
                rectangle.height += y - rectangle.bottom;
            }
            return rectangle;
        }

        /// <summary>
        /// Solves a t^2 + b t + c = 0, the derivative of a cubic Bezier coordinate with end values
        /// p0, p3 and control values p1, p2. Roots in [0, 1] are written into parameters from index
        /// 0, and the return value is how many were written. The list is not cleared, so entries
        /// past that count may hold values from earlier commands.
        /// </summary>
        private double GetCubicExtremumParameters(double p0, double p1, double p2, double p3, List<double> parameters)
        {
            // a, b and c come from expanding 3[(p1 - p0)(1 - t)^2 + 2(p2 - p1)(1 - t)t + (p3 -
            // p2)t^2] in powers of t.
            double b = 6 * p2 - 12 * p1 + 6 * p0;
            double a = 9 * p1 + 3 * p3 - 3 * p0 - 9 * p2;
            double c = 3 * p1 - 3 * p0;
            int count = 0;
            // A near-zero a leaves the linear equation b t + c = 0; if b is also near zero, no
            // parameter is returned. Example: p = 0, 1, 1, 0 gives a = 0, b = -6, c = 3, so t =
            // 0.5.
            if (IsZero(a))
            {
                if (IsNonZero(b))
                {
                    double t = -c / b;
                    if (t >= 0 && t <= 1)
                    {
                        _Utility._assignValueToArray(parameters, count++, t, double.NaN);
                    }
                }
                return count;
            }
            double discriminant = b * b - 4 * a * c;
            if (IsZero(discriminant))
            {
                _Utility._assignValueToArray(parameters, 0, -b / (2 * a), double.NaN);
                return count;
            }
            // Two real roots, each kept only if it falls in [0, 1], so zero, one or two are
            // written; a negative discriminant writes nothing and returns zero.
            if (discriminant > 0)
            {
                double root = Math.sqrt(discriminant);
                double t1 = (-b + root) / (2 * a);
                double t2 = (-b - root) / (2 * a);
                if (t1 >= 0 && t1 <= 1)
                {
                    _Utility._assignValueToArray(parameters, count++, t1, double.NaN);
                }
                if (t2 >= 0 && t2 <= 1)
                {
                    _Utility._assignValueToArray(parameters, count++, t2, double.NaN);
                }
            }
            return count;
        }

        /// <summary>
        /// Factored Bernstein form of (1-t)^3 p0 + 3(1-t)^2 t p1 + 3(1-t) t^2 p2 + t^3 p3; t = 0
        /// gives p0 and t = 1 gives p3.
        /// </summary>
        private double GetCubicValue(double p0, double p1, double p2, double p3, double t)
        {
            double f = 1 - t;
            return f * f * (f * p0 + 3 * t * p1) + t * t * (t * p3 + 3 * f * p2);
        }

        /// <summary>
        /// True strictly inside (-_tolerance, _tolerance); a value exactly equal to plus or minus
        /// _tolerance is neither zero here nor non-zero in IsNonZero.
        /// </summary>
        private bool IsZero(double value)
        {
            return value > -_tolerance && value < _tolerance;
        }

        private bool IsNonZero(double value)
        {
            return value > _tolerance || value < -_tolerance;
        }

        /// <summary>
        /// Stationary parameter of a quadratic Bezier coordinate, found by setting 2[(p1 - p0)(1 -
        /// t) + (p2 - p1)t] to zero. The result may lie outside [0, 1], and callers clamp it. When
        /// p0 + p2 = 2 p1 the coordinate is linear in t, and 0.5 is returned; its value lies
        /// between the end points.
        /// </summary>
        private double GetQuadraticExtremumParameter(double p0, double p1, double p2)
        {
            var d = p0 + p2 - 2 * p1;
            if (d == 0)
            {
                return 0.5;
            }
            return (p0 - p1) / d;
        }

        /// <summary>
        /// Evaluates (1-t)^2 p0 + 2(1-t)t p1 + t^2 p2.
        /// </summary>
        private double GetQuadraticValue(double p0, double p1, double p2, double t)
        {
            return (1 - t) * ((1 - t) * p0 + 2 * t * p1) + t * t * p2;
        }

        /// <summary>
        /// Bounds an arc of a circle of the given radius around the origin after mapping it through
        /// matrix. Both end points are always added. The four axis points at 0, 90, 180 and 270
        /// degrees are added when the quadrant tests below judge them to lie within the sweep from
        /// startAngle to endAngle.
        /// </summary>
        private IRectangle ExtendByArc(double radius, double startAngle, double endAngle, IMatrix matrix, IRectangle rectangle)
        {
            Point start = new Point(radius * Math.cos(startAngle), radius * Math.sin(startAngle));
            Point end = new Point(radius * Math.cos(endAngle), radius * Math.sin(endAngle));
            Point pointAt90 = new Point(0, radius);
            Point pointAt180 = new Point(-radius, 0);
            Point pointAt270 = new Point(0, -radius);
            Point pointAt0 = new Point(radius, 0);
            IPoint transformedStart = matrix.transformPoint(start.x, start.y, null);
            IPoint transformedEnd = matrix.transformPoint(end.x, end.y, null);
            IPoint transformedAt90 = matrix.transformPoint(pointAt90.x, pointAt90.y, null);
            IPoint transformedAt180 = matrix.transformPoint(pointAt180.x, pointAt180.y, null);
            IPoint transformedAt270 = matrix.transformPoint(pointAt270.x, pointAt270.y, null);
            IPoint transformedAt0 = matrix.transformPoint(pointAt0.x, pointAt0.y, null);
            rectangle = ExtendByPoint(rectangle, transformedStart.x, transformedStart.y);
            rectangle = ExtendByPoint(rectangle, transformedEnd.x, transformedEnd.y);
            // Each branch picks the quadrant of the start point (this one: positive x,
            // non-negative y) and compares the end point with it to decide which axis points the
            // sweep passes. Example: start at 45 degrees and end at 135 degrees give end.x below
            // zero, so only the 90-degree point (0, r) is added besides the two end points.
            if (start.x > 0 && start.y >= 0)
            {
                if (end.x <= 0 || end.y < start.y)
                {
                    rectangle = ExtendByPoint(rectangle, transformedAt90.x, transformedAt90.y);
                }
                if (end.y <= 0 || end.x > start.x && end.y >= 0)
                {
                    rectangle = ExtendByPoint(rectangle, transformedAt180.x, transformedAt180.y);
                }
                if (end.x >= 0 && end.y <= 0 || end.x > start.x && end.y >= 0)
                {
                    rectangle = ExtendByPoint(rectangle, transformedAt270.x, transformedAt270.y);
                }
                // An end point in the same quadrant with larger x, such as start at 45 degrees and
                // end at 30 degrees, reads as a sweep round nearly the full circle; that case
                // meets the tests above and this one, so all four axis points are added.
                if (end.x > start.x && end.y >= 0)
                {
                    rectangle = ExtendByPoint(rectangle, transformedAt0.x, transformedAt0.y);
                }
            }
            else if (start.x <= 0 && start.y > 0)
            {
                if (end.x > start.x && end.y >= 0)
                {
                    rectangle = ExtendByPoint(rectangle, transformedAt90.x, transformedAt90.y);
                }
                if (end.y <= 0 || end.x > start.x && end.y >= 0)
                {
                    rectangle = ExtendByPoint(rectangle, transformedAt180.x, transformedAt180.y);
                }
                if (end.x >= 0 || end.x > start.x && end.y >= 0)
                {
                    rectangle = ExtendByPoint(rectangle, transformedAt270.x, transformedAt270.y);
                }
                if (end.x >= 0 && end.y >= 0 || end.x > start.x && end.y >= 0)
                {
                    rectangle = ExtendByPoint(rectangle, transformedAt0.x, transformedAt0.y);
                }
            }
            else if (start.x < 0 && start.y <= 0)
            {
                if (end.x <= 0 && end.y > start.y)
                {
                    rectangle = ExtendByPoint(rectangle, transformedAt90.x, transformedAt90.y);
                }
                if (end.y <= 0 && end.x < start.x)
                {
                    rectangle = ExtendByPoint(rectangle, transformedAt180.x, transformedAt180.y);
                }
                if (end.x >= 0 || end.x <= 0 && end.y > start.y)
                {
                    rectangle = ExtendByPoint(rectangle, transformedAt270.x, transformedAt270.y);
                }
                if (end.y >= 0 || end.y <= 0 && end.x < start.x)
                {
                    rectangle = ExtendByPoint(rectangle, transformedAt0.x, transformedAt0.y);
                }
            }
            else if (start.x >= 0 && start.y < 0)
            {
                if (end.x <= 0 || end.y < 0 && end.x < start.x)
                {
                    rectangle = ExtendByPoint(rectangle, transformedAt90.x, transformedAt90.y);
                }
                if (end.y <= 0 && end.x < start.x)
                {
                    rectangle = ExtendByPoint(rectangle, transformedAt180.x, transformedAt180.y);
                }
                if (end.x >= 0 && end.y < start.y)
                {
                    rectangle = ExtendByPoint(rectangle, transformedAt270.x, transformedAt270.y);
                }
                if (end.y >= 0 || end.y < 0 && end.x < start.x)
                {
                    rectangle = ExtendByPoint(rectangle, transformedAt0.x, transformedAt0.y);
                }
            }
            // The returned rectangle is the input object widened in place, or a new one when the
            // input was null.
            return rectangle;
        }
    }
}
