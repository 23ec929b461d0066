/*
 * Turns chart shapes into vector paths and samples paths back into point lists. The shapes are
 * rounded rectangles, rounded donut segments, plain rectangles, polylines, polygons and circular
 * arcs. Each builder fills a fresh list of path commands from the shared default command builder
 * and hands it to the shared default path builder. `_createPtsFromPath` goes the other way. It
 * first weights each command by its squared chord length times a per-type weight, then spreads a
 * point budget over the commands by those weights, then interpolates each command in turn while
 * tracking the pen position. All methods are static and keep no state of their own between calls.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Every method starts from an empty command list, so calls are independent and the order of
    /// calls does not matter.
    /// </summary>
    public class _PathUtility
    {
        /// <summary>
        /// Traces the outline clockwise in screen coordinates, starting on the top edge just right
        /// of the top-left radius. Each corner is drawn as a quadratic curve whose control point is
        /// the sharp rectangle corner, not as an elliptical arc. Returns null when there is no
        /// radius option, when width or height is zero, or when both radius sets are empty, so
        /// callers must handle a null path.
        /// </summary>
        public static IPath _buildRectangleWithBorderRadius(double x, double y, double w, double h, IBorderRadiusOption borderRadius)
        {
            if (borderRadius == null
                || w == 0
                || h == 0
                || (_BorderRadiusExtension._isValueEmpty(borderRadius.horizontalRadius)
                    && _BorderRadiusExtension._isValueEmpty(borderRadius.verticalRadius)))
            {
                return null;
            }

            // One shared ratio is passed to all eight lookups, so every corner is scaled the same
            // way. Horizontal radii resolve against the width and vertical radii against the
            // height.
            var ratio = _BorderRadiusExtension._ratioOfConvertPercentageToPixel(borderRadius, w, h);
            var toplx = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.horizontalRadius.topLeft, w, ratio);
            var toply = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.verticalRadius.topLeft, h, ratio);

            var toprx = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.horizontalRadius.topRight, w, ratio);
            var topry = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.verticalRadius.topRight, h, ratio);

            var btmrx = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.horizontalRadius.bottomRight, w, ratio);
            var btmry = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.verticalRadius.bottomRight, h, ratio);

            var btmlx = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.horizontalRadius.bottomLeft, w, ratio);
            var btmly = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.verticalRadius.bottomLeft, h, ratio);

            var pathCommandBuilder = _PathCommandBuilder._defaultPathCommandBuilder;

            // Worked example with x=0, y=0, w=100, h=50 and every radius 10. The path moves to
            // (10,0) and lines to (90,0). It curves via (100,0) to (100,10), then lines to
            // (100,40). It curves via (100,50) to (90,50), lines to (10,50), curves via (0,50) to
            // (0,40), lines to (0,10), and curves via (0,0) back to (10,0).
            var pathCommands = new List<IPathCommand>();

            // start
            pathCommands.push(pathCommandBuilder._buildMoveToPathCommand(x + toplx, y, false, 0, 0));

            // head
            pathCommands.push(pathCommandBuilder._buildLineToPathCommand(x + w - toprx, y, false, 0, 0));

            // first corner
            pathCommands.push(pathCommandBuilder._buildQuadraticCurveToPathCommand(x + w, y, x + w, y + topry, false, 0, 0));

            // right edge
            pathCommands.push(pathCommandBuilder._buildLineToPathCommand(x + w, y + h - btmry, false, 0, 0));

            // second corner
            pathCommands.push(pathCommandBuilder._buildQuadraticCurveToPathCommand(x + w, y + h, x + w - btmrx, y + h, false, 0, 0));

            // bottom
            pathCommands.push(pathCommandBuilder._buildLineToPathCommand(x + btmlx, y + h, false, 0, 0));

            // third corner
            pathCommands.push(pathCommandBuilder._buildQuadraticCurveToPathCommand(x, y + h, x, y + h - btmly, false, 0, 0));

            // left edge
            pathCommands.push(pathCommandBuilder._buildLineToPathCommand(x, y + toply, false, 0, 0));

            // fourth corner
            pathCommands.push(pathCommandBuilder._buildQuadraticCurveToPathCommand(x, y, x + toplx, y, false, 0, 0));

            // tail
            pathCommands.push(pathCommandBuilder._buildClosePathCommand());

            // The close command follows the last curve, which already ends on the start point, so
            // no visible closing segment is added.
            return _PathBuilder._defaultPathBuilder._buildPath(pathCommands);
        }

        /// <summary>
        /// Angles are in radians, because they are fed straight to Math.cos and Math.sin. Example:
        /// radius 100, innerRadius 60 and sweep 0.5 give midRadius 80, arcLength 40 along the
        /// middle circle, and a ring thickness of 40.
        /// </summary>
        public static IPath _buildDonutSegmentWithBorderRadius(double cx, double cy, double radius, double innerRadius, double startAngle, double sweepAngle, IBorderRadiusOption borderRadius)
        {
            var midRadius = (radius + innerRadius) * 0.5;
            var arcLength = midRadius * sweepAngle;
            var restRadiusLen = radius - innerRadius;

            // A zero thickness or zero arc length means there is no area to round, so null is
            // returned just as for a missing or empty radius option.
            if (borderRadius == null
                || restRadiusLen == 0
                || arcLength == 0
                || (_BorderRadiusExtension._isValueEmpty(borderRadius.horizontalRadius)
                    && _BorderRadiusExtension._isValueEmpty(borderRadius.verticalRadius)))
            {
                return null;
            }

            // Horizontal radii are resolved against the ring thickness, so they run along the
            // radial direction. Vertical radii are resolved against the middle arc length, so they
            // run along the angular direction.
            var ratio = _BorderRadiusExtension._ratioOfConvertPercentageToPixel(borderRadius, restRadiusLen, arcLength);

            // By its use below, topLeft rounds the corner at the outer radius on the end angle.
            // topRight rounds the inner radius on the end angle, bottomRight the inner radius on
            // the start angle, and bottomLeft the outer radius on the start angle.
            var topInnerCornerRx = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.horizontalRadius.topLeft, restRadiusLen, ratio);
            var topInnerCornerRy = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.verticalRadius.topLeft, arcLength, ratio);

            var topOuterCornerRx = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.horizontalRadius.topRight, restRadiusLen, ratio);
            var topOuterCornerRy = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.verticalRadius.topRight, arcLength, ratio);

            var bottomOuterCornerRx = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.horizontalRadius.bottomRight, restRadiusLen, ratio);
            var bottomOuterCornerRy = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.verticalRadius.bottomRight, arcLength, ratio);

            var bottomInnerCornerRx = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.horizontalRadius.bottomLeft, restRadiusLen, ratio);
            var bottomInnerCornerRy = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.verticalRadius.bottomLeft, arcLength, ratio);

            // This is the segment's end angle, where both radial-edge corners of the top group
            // sit.
            var startAngleOfMaxOuterR = startAngle + sweepAngle;
            // Arc-length radii become angles by dividing by midRadius, even when they are applied
            // on the inner or outer circle. Example: arcLength 40, Ry 8 and midRadius 80 give
            // startAngle + 0.4.
            var outerAngleOfTopR = startAngle + (arcLength - topInnerCornerRy) / midRadius;
            var innerAngleOfTopR = startAngle + (arcLength - topOuterCornerRy) / midRadius;
            // With Ry 8 and midRadius 80, this gives startAngle + 0.1, which is where the
            // start-side corner curves meet the circle.
            var outerAngleOfBottomR = startAngle + bottomInnerCornerRy / midRadius;
            var innerAngleOfBottomR = startAngle + bottomOuterCornerRy / midRadius;

            var pathCommandBuilder = _PathCommandBuilder._defaultPathCommandBuilder;

            var pathCommands = new List<IPathCommand>();

            // start
            var p1 = new Point(cx, cy);
            // p1 lies on the end-angle radial edge, pulled in from the outer circle by the topLeft
            // horizontal radius. The final curve returns to this point.
            p1.x += (radius - topInnerCornerRx) * Math.cos(startAngleOfMaxOuterR);
            p1.y += (radius - topInnerCornerRx) * Math.sin(startAngleOfMaxOuterR);
            pathCommands.push(pathCommandBuilder._buildMoveToPathCommand(p1.x, p1.y, false, 0, 0));

            // This moves down the end-angle edge toward the inner circle and stops short of it by
            // the topRight horizontal radius.
            var p2 = new Point(cx, cy);
            p2.x += (innerRadius + topOuterCornerRx) * Math.cos(startAngleOfMaxOuterR);
            p2.y += (innerRadius + topOuterCornerRx) * Math.sin(startAngleOfMaxOuterR);
            pathCommands.push(pathCommandBuilder._buildLineToPathCommand(p2.x, p2.y, false, 0, 0));

            // inner corner at the end angle
            var p3 = new Point(cx, cy);
            // The sharp inner corner at the end angle is used only as a control point. The curve
            // lands on the inner circle at p4, which is set back in angle by the topRight vertical
            // radius.
            p3.x += innerRadius * Math.cos(startAngleOfMaxOuterR);
            p3.y += innerRadius * Math.sin(startAngleOfMaxOuterR);

            var p4 = new Point(cx, cy);
            p4.x += innerRadius * Math.cos(innerAngleOfTopR);
            p4.y += innerRadius * Math.sin(innerAngleOfTopR);
            pathCommands.push(pathCommandBuilder._buildQuadraticCurveToPathCommand(p3.x, p3.y, p4.x, p4.y, false, 0, 0));

            // inner edge
            if (innerRadius != 0)
            {
                // In the usual case the bottom angle is smaller, so bt is negative and the arc is
                // flagged counterclockwise. Example: 0.1 - 0.4 = -0.3, with flag 1, which runs
                // from the end side back to the start side. With innerRadius 0 the arc is skipped
                // and the nearby inner points all collapse onto the center.
                var bt = innerAngleOfBottomR - innerAngleOfTopR;
                pathCommands.push(pathCommandBuilder._buildCanvasArcToPathCommand(innerRadius, innerRadius, 0, cx, cy, innerAngleOfTopR, bt, bt < 0 ? 1 : 0));
            }

            // inner corner at the start angle
            var p5 = new Point(cx, cy);
            // p5 is the sharp inner corner at the start angle and acts as the control point. p6
            // steps out along the start edge by the bottomRight horizontal radius.
            p5.x += innerRadius * Math.cos(startAngle);
            p5.y += innerRadius * Math.sin(startAngle);
            var p6 = new Point(cx, cy);
            p6.x += (innerRadius + bottomOuterCornerRx) * Math.cos(startAngle);
            p6.y += (innerRadius + bottomOuterCornerRx) * Math.sin(startAngle);
            pathCommands.push(pathCommandBuilder._buildQuadraticCurveToPathCommand(p5.x, p5.y, p6.x, p6.y, false, 0, 0));

            // edge at the start angle
            var p7 = new Point(cx, cy);
            // This runs up the start-angle edge to just inside the outer circle, leaving room for
            // the bottomLeft corner.
            p7.x += (radius - bottomInnerCornerRx) * Math.cos(startAngle);
            p7.y += (radius - bottomInnerCornerRx) * Math.sin(startAngle);
            pathCommands.push(pathCommandBuilder._buildLineToPathCommand(p7.x, p7.y, false, 0, 0));

            // outer corner at the start angle
            var p8 = new Point(cx, cy);
            // The control point is the sharp outer corner at the start angle. p9 is on the outer
            // circle, advanced in angle by the bottomLeft vertical radius.
            p8.x += radius * Math.cos(startAngle);
            p8.y += radius * Math.sin(startAngle);
            var p9 = new Point(cx, cy);
            p9.x += radius * Math.cos(outerAngleOfBottomR);
            p9.y += radius * Math.sin(outerAngleOfBottomR);
            pathCommands.push(pathCommandBuilder._buildQuadraticCurveToPathCommand(p8.x, p8.y, p9.x, p9.y, false, 0, 0));

            // outer edge
            if (radius != 0)
            {
                // Here the direction is reversed relative to the inner edge. Example: 0.4 - 0.1 =
                // 0.3, which is positive, so the flag is 0 and the outer arc runs from the start
                // side toward the end side.
                var ed = outerAngleOfTopR - outerAngleOfBottomR;
                pathCommands.push(pathCommandBuilder._buildCanvasArcToPathCommand(radius, radius, 0, cx, cy, outerAngleOfBottomR, ed, ed < 0 ? 1 : 0));
            }

            // outer corner at the end angle
            var p10 = new Point(cx, cy);
            // The last curve uses the sharp outer end corner as its control point and ends exactly
            // at p1, closing the loop geometrically.
            p10.x += radius * Math.cos(startAngleOfMaxOuterR);
            p10.y += radius * Math.sin(startAngleOfMaxOuterR);
            pathCommands.push(pathCommandBuilder._buildQuadraticCurveToPathCommand(p10.x, p10.y, p1.x, p1.y, false, 0, 0));

            // tail
            pathCommands.push(pathCommandBuilder._buildClosePathCommand());

            return _PathBuilder._defaultPathBuilder._buildPath(pathCommands);
        }

        public static IPath _buildRectangleShape(IRectangleShape rectangleShape)
        {
            // The shape is stored by its center, so the top-left corner is found by subtracting
            // half the size. Example: center (50,20) with size 40x10 gives x=30 and y=15.
            var x = rectangleShape.center.x - rectangleShape.size.width / 2;
            var y = rectangleShape.center.y - rectangleShape.size.height / 2;
            var width = rectangleShape.size.width;
            var height = rectangleShape.size.height;

            var pathCommandBuilder = _PathCommandBuilder._defaultPathCommandBuilder;

            var pathCommands = new List<IPathCommand>();

            // The four corners are emitted clockwise in screen coordinates and then closed. A zero
            // width or height is not rejected here.
            pathCommands.push(pathCommandBuilder._buildMoveToPathCommand(x, y, false, 0, 0));
            pathCommands.push(pathCommandBuilder._buildLineToPathCommand(x + width, y, false, 0, 0));
            pathCommands.push(pathCommandBuilder._buildLineToPathCommand(x + width, y + height, false, 0, 0));
            pathCommands.push(pathCommandBuilder._buildLineToPathCommand(x, y + height, false, 0, 0));
            pathCommands.push(pathCommandBuilder._buildClosePathCommand());

            return _PathBuilder._defaultPathBuilder._buildPath(pathCommands);
        }

        /// <summary>
        /// Each polyline becomes its own subpath that starts with a move-to, so separate lines are
        /// never joined to each other.
        /// </summary>
        public static IPath _buildLineShapes(List<IPolylineShape> lineShapes)
        {
            var pathCommandBuilder = _PathCommandBuilder._defaultPathCommandBuilder;

            var pathCommands = new List<IPathCommand>();

            foreach (var lineShape in lineShapes)
            {
                var points = lineShape.points;
                for (var i = 0; i < points.Count; i++)
                {
                    var point = points.get(i);
                    if (i == 0)
                    {
                        pathCommands.push(pathCommandBuilder._buildMoveToPathCommand(point.x, point.y, false, 0, 0));
                    }
                    else
                    {
                        pathCommands.push(pathCommandBuilder._buildLineToPathCommand(point.x, point.y, false, 0, 0));
                    }
                }

                // Every non-empty polyline is closed, which connects its last point back to its
                // first. An empty one adds no commands at all. A single point yields just a move
                // and a close.
                if (points.Count > 0)
                {
                    pathCommands.push(pathCommandBuilder._buildClosePathCommand());
                }
            }

            return _PathBuilder._defaultPathBuilder._buildPath(pathCommands);
        }

        public static IPath _buildPolygonShape(IPolygonShape polygonShape)
        {
            var pathCommandBuilder = _PathCommandBuilder._defaultPathCommandBuilder;
            
            var pathCommands = new List<IPathCommand>();
            
            var points = polygonShape.points;
            // This uses the same move-then-lines pattern as the polylines, but produces only one
            // subpath.
            for (var i = 0; i < points.Count; i++)
            {
                var point = points.get(i);
                if (i == 0)
                {
                    pathCommands.push(pathCommandBuilder._buildMoveToPathCommand(point.x, point.y, false, 0, 0));
                }
                else
                {
                    pathCommands.push(pathCommandBuilder._buildLineToPathCommand(point.x, point.y, false, 0, 0));
                }
            }

            if (points.Count > 0)
            {
                pathCommands.push(pathCommandBuilder._buildClosePathCommand());
            }
            
            return _PathBuilder._defaultPathBuilder._buildPath(pathCommands);
        }

        public static IPath _buildArcShape(IArcShape arcShape)
        {
            // Only circular arcs are built, from the center, the shared radius and the two angles.
            // When the x and y radii differ, no elliptical arc is drawn, and a null command list
            // is passed to the path builder instead.
            if (arcShape.xRadius == arcShape.yRadius)
            {
                return _PathBuilder._defaultPathBuilder._buildArc(arcShape.center.x, arcShape.center.y, arcShape.xRadius,
                    arcShape.startAngle, arcShape.sweepAngle);
            }

            return _PathBuilder._defaultPathBuilder._buildPath(null);
        }

        /// <summary>
        /// Converts a path into sampled points, with `size` as the total point budget shared across
        /// all commands. cx and cy track the pen position, while startX and startY hold the current
        /// subpath start so that a close can return the pen there. Move and close commands emit no
        /// points.
        /// </summary>
        public static IPolyline _createPtsFromPath(IPath path, int size, _Map<PathCommandType, double> pathCommandTypeWeights)
        {
            var px = new List<double>();
            var py = new List<double>();

            var commands = path.commands;
            // sizes is read by the same index as commands. Each recognised command type adds
            // exactly one weight entry, in command order.
            var sizes = _getSizesWithWeightedPathCommand(commands, size, pathCommandTypeWeights);

            double cx = 0;
            double cy = 0;

            double startX = 0;
            double startY = 0;

            for (var i = 0; i < commands.Count; i++)
            {
                var command = commands.get(i);
                var commandSize = sizes.get(i);

                if (command is IClosePathCommand)
                {
                    // A close only moves the pen back to the subpath start. No points are sampled
                    // along the closing segment.
                    cx = startX;
                    cy = startY;
                }
                else if (command is IArcPathCommand arcPathCommand)
                {
                    // The arc is converted to center-and-angle form using the current pen
                    // position, because the arc's geometry depends on where it starts.
                    var arcCanvasCommand = _PathCommandUtility._toCanvasArcPathCommand(arcPathCommand, cx, cy);

                    var centerX = arcCanvasCommand.cx;
                    var centerY = arcCanvasCommand.cy;
                    var radiusX = arcCanvasCommand.rx;
                    var radiusY = arcCanvasCommand.ry;
                    var counterclockwise = arcCanvasCommand.counterclockwise;
                    var arcStartAngle = arcCanvasCommand.startAngle;
                    var arcSweepAngle = arcCanvasCommand.sweepAngle;
                    var arcEndAngle = arcStartAngle + arcSweepAngle;
                    var sx = new List<double>();
                    var sy = new List<double>();
                    // Points are sampled into temporary lists and then concatenated. This matters
                    // because the sampler may reverse its lists for counterclockwise arcs, and
                    // doing that on px and py directly would also reverse points from earlier
                    // commands.
                    _getPointsFromArcCoords(commandSize, sx, sy, centerX, centerY, radiusX, radiusY, arcStartAngle, arcEndAngle, counterclockwise);
                    px = px.concat(sx);
                    py = py.concat(sy);
                    // The pen moves to the command's own end point rather than the last sampled
                    // point. .Value assumes the end point is present.
                    var commandX = _PathCommandUtility._getCommandEndPointXCoordinate(command, null).Value;
                    var commandY = _PathCommandUtility._getCommandEndPointYCoordinate(command, null).Value;
                    cx = commandX;
                    cy = commandY;
                }
                else if (command is IQuadraticCurveToPathCommand quadraticCurveToPathCommand)
                {
                    var cpx1 = quadraticCurveToPathCommand.cpx;
                    var cpy1 = quadraticCurveToPathCommand.cpy;
                    var x1 = quadraticCurveToPathCommand.x;
                    var y1 = quadraticCurveToPathCommand.y;
                    // x and y are interpolated as two independent one-dimensional curves. Both
                    // start at the current pen and use the same point count, so the results pair
                    // up by index.
                    var curveLerpX = new _QuadBezierCurveLerp(cx, cpx1, x1);
                    var curveLerpY = new _QuadBezierCurveLerp(cy, cpy1, y1);
                    px.push(_CurveLerp._lerpBy(curveLerpX, commandSize).toArray());
                    py.push(_CurveLerp._lerpBy(curveLerpY, commandSize).toArray());
                    cx = x1;
                    cy = y1;
                }
                else if (command is ICurveToPathCommand curveToPathCommand)
                {
                    var cpx1 = curveToPathCommand.cpx1;
                    var cpy1 = curveToPathCommand.cpy1;
                    var cpx2 = curveToPathCommand.cpx2;
                    var cpy2 = curveToPathCommand.cpy2;
                    var x1 = curveToPathCommand.x;
                    var y1 = curveToPathCommand.y;
                    var curveLerpX = new _CubicBezierCurveLerp(cx, cpx1, cpx2, x1);
                    var curveLerpY = new _CubicBezierCurveLerp(cy, cpy1, cpy2, y1);
                    px.push(_CurveLerp._lerpBy(curveLerpX, commandSize).toArray());
                    py.push(_CurveLerp._lerpBy(curveLerpY, commandSize).toArray());
                    cx = x1;
                    cy = y1;
                }
                else if (command is IMoveToPathCommand moveToPathCommand)
                {
                    // A move sets both the pen position and the subpath start that a later close
                    // will return to.
                    var x1 = moveToPathCommand.x;
                    var y1 = moveToPathCommand.y;
                    cx = startX = x1;
                    cy = startY = y1;
                }
                else if (command is ILineToPathCommand lineToPathCommand)
                {
                    var x1 = lineToPathCommand.x;
                    var y1 = lineToPathCommand.y;
                    // A line is sampled as a straight interpolation from the pen to the target.
                    var curveLerpX = new _LinearCurveLerp(cx, x1);
                    var curveLerpY = new _LinearCurveLerp(cy, y1);
                    px.push(_CurveLerp._lerpBy(curveLerpX, commandSize).toArray());
                    py.push(_CurveLerp._lerpBy(curveLerpY, commandSize).toArray());
                    cx = x1;
                    cy = y1;
                }
            }

            // The two parallel coordinate lists form the resulting polyline.
            return new _Polyline(px, py);
        }

        private static List<double> _getSizesWithWeightedPathCommand(List<IPathCommand> pathCommands, int size, _Map<PathCommandType, double> pathCommandTypeWeights)
        {
            // Raw per-command weights are turned into per-command point counts that share the
            // total `size`.
            var weights = _getWeights(pathCommands, pathCommandTypeWeights);
            return _CurveLerp._getAppropriateLerpSizes(size, weights);
        }

        /// <summary>
        /// Each drawing command's weight is the squared distance from the previous end point to its
        /// own end point, times the weight for its type. Example: a line from (0,0) to (3,4) with
        /// type weight 2 gives 25 * 2 = 50. Curves are measured by this chord alone, so their
        /// control points do not change the weight.
        /// </summary>
        private static List<double> _getWeights(List<IPathCommand> pathCommands, _Map<PathCommandType, double> pathCommandTypeWeights)
        {
            var weights = new List<double>();

            var commandSize = pathCommands.Count;
            var startX = 0.0;
            var startY = 0.0;
            var startXForMoveTo = 0.0;
            var startYForMoveTo = 0.0;

            for (var i = 0; i < commandSize; i++)
            {
                var command = pathCommands.get(i);
                // The type weight is looked up for every command, even moves and closes, which
                // ignore it.
                var weight = pathCommandTypeWeights._get(command.type);

                if (command is IMoveToPathCommand moveToPathCommand)
                {
                    var x = moveToPathCommand.x;
                    var y = moveToPathCommand.y;

                    // A move is given a single zero weight so that it receives no points, while
                    // still keeping one entry per command.
                    weights.push(new double[1]);

                    // The move point is kept separately so that a later close can restore it as
                    // the chord start.
                    startX = startXForMoveTo = x;
                    startY = startYForMoveTo = y;

                    continue;
                }

                if (command is ILineToPathCommand lineToPathCommand)
                {
                    var xEndAngle = lineToPathCommand.x;
                    var yEndAngle = lineToPathCommand.y;
                    var p = Math.pow(xEndAngle - startX, 2) + Math.pow(yEndAngle - startY, 2);
                    weights.push(new[] { p * weight });
                    startX = xEndAngle;
                    startY = yEndAngle;

                    continue;
                }

                if (command is ICurveToPathCommand curveToPathCommand)
                {
                    var xEndAngle = curveToPathCommand.x;
                    var yEndAngle = curveToPathCommand.y;
                    var p = Math.pow(xEndAngle - startX, 2) + Math.pow(yEndAngle - startY, 2);
                    weights.push(new[] { p * weight });
                    startX = xEndAngle;
                    startY = yEndAngle;

                    continue;
                }

                if (command is IQuadraticCurveToPathCommand quadraticCurveToPathCommand)
                {
                    var xEndAngle = quadraticCurveToPathCommand.x;
                    var yEndAngle = quadraticCurveToPathCommand.y;
                    var p = Math.pow(xEndAngle - startX, 2) + Math.pow(yEndAngle - startY, 2);
                    weights.push(new[] { p * weight });
                    startX = xEndAngle;
                    startY = yEndAngle;

                    continue;
                }

                if (command is ISvgArcPathCommand svgArcPathCommand)
                {
                    var xEndAngle = svgArcPathCommand.x;
                    var yEndAngle = svgArcPathCommand.y;
                    var p = Math.pow(xEndAngle - startX, 2) + Math.pow(yEndAngle - startY, 2);
                    weights.push(new[] { p * weight });
                    startX = xEndAngle;
                    startY = yEndAngle;

                    continue;
                }

                if (command is ICanvasArcPathCommand canvasArcPathCommand)
                {
                    var endAngle = canvasArcPathCommand.startAngle + canvasArcPathCommand.sweepAngle;
                    // A canvas arc has no explicit end point, so the end is computed from the
                    // center, the two radii and startAngle + sweepAngle.
                    var xEndAngle = canvasArcPathCommand.cx + canvasArcPathCommand.rx * Math.cos(endAngle);
                    var yEndAngle = canvasArcPathCommand.cy + canvasArcPathCommand.ry * Math.sin(endAngle);
                    var p = Math.pow(xEndAngle - startX, 2) + Math.pow(yEndAngle - startY, 2);
                    weights.push(new[] { p * weight });
                    startX = xEndAngle;
                    startY = yEndAngle;

                    continue;
                }

                if (command is IClosePathCommand)
                {
                    // A close gets zero weight, so the closing segment gets no sample points in
                    // `_createPtsFromPath`.
                    weights.push(new double[1]);

                    startX = startXForMoveTo;
                    startY = startYForMoveTo;
                }
            }

            return weights;
        }
        
        /// <summary>
        /// Appends about `size` points along an elliptical arc to the caller's lists. The final
        /// point is always exactly the arc end.
        /// </summary>
        private static void _getPointsFromArcCoords(
            double size,
            List<double> xList,
            List<double> yList,
            double cx,
            double cy,
            double xr,
            double yr,
            double startAngle,
            double endAngle,
            double counterclockwise)
        {
            // A budget below one adds nothing at all, not even the end point.
            if (size < 1)
            {
                return;
            }

            // One point is reserved for the end point that is appended after the loop.
            size--;

            var fromAngle = counterclockwise == 0 ? startAngle : endAngle;
            var toAngle = counterclockwise == 0 ? endAngle : startAngle;
            // The span is divided by the remaining size, so the loop takes roughly size steps.
            // Example: size 9 becomes 8, a sweep of 2 radians gives a step of 0.25, which yields
            // eight loop points plus the end point. When size is 1 the divisor is zero and the
            // step becomes infinity for a nonzero span, or NaN for a zero span.
            var step = Math.abs(toAngle - fromAngle) / size;

            // If the step is too small to change fromAngle in floating point, t would never
            // advance. Multiplying the step by 10 until it does keeps the loop finite.
            if (step != 0)
            {
                while (fromAngle + step == fromAngle)
                {
                    step *= 10;
                }
            }

            // Stopping within 1e-10 of the end keeps the loop from adding a point that nearly
            // duplicates the appended end point.
            var epsilon = 1e-10;
            var t = fromAngle;

            // The loop only advances from a lower angle to a higher one. For counterclockwise arcs
            // the angles were swapped above, so sampling runs from endAngle up to startAngle.
            // Example: start 0.4 and end 0.1 sample 0.1 upward to 0.4. If the angles are not
            // ordered that way, only the end point is added.
            while (t < toAngle && !(Math.abs(t - toAngle) < epsilon))
            {
                var x = Math.cos(t) * xr + cx;
                var y = Math.sin(t) * yr + cy;

                xList.push(x);
                yList.push(y);
                t += step;
            }

            // The end point uses toAngle exactly instead of the last t, so floating-point drift in
            // the stepping does not reach the final point.
            xList.push(cx + xr * Math.cos(toAngle));
            yList.push(cy + yr * Math.sin(toAngle));

            // Counterclockwise samples are reversed so they run from startAngle to endAngle,
            // matching the direction of the path. In the example above they run 0.4 down to 0.1.
            if (counterclockwise == 1 && xList.Count > 1 && yList.Count > 1)
            {
                xList.reverse();
                yList.reverse();
            }
        }
    }
}
