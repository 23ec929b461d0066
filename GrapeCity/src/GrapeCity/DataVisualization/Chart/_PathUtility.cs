/*
 * Turns chart shape descriptions into path objects and flattens paths back into sampled points.
 * Most builders collect IPathCommand values from _PathCommandBuilder._defaultPathCommandBuilder
 * into a list and hand it to _PathBuilder._defaultPathBuilder._buildPath. The two rounded builders
 * first resolve eight corner radii through _BorderRadiusExtension, and they return null when there
 * is nothing to round or no size to round. _createPtsFromPath replays a path's commands while
 * tracking the current point and the start of the subpath. It gets a chop size for each command
 * from _getChopSizes, which scores commands through _getWeights, then interpolates each segment
 * into parallel x and y lists wrapped in a _Polyline, using _chopArc for arcs. The class has no
 * fields, so calls share no state of their own.
 */
using System;
using System.Collections.Generic;
using Math = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Only static methods; each call fetches the default command builder and the default path
    /// builder itself.
    /// </summary>
    public class _PathUtility
    {
        /// <summary>
        /// Builds a closed rectangle outline from its top-left corner (x, y) and its size w by h,
        /// with each corner cut by a quadratic curve sized from borderRadius. When no rounding
        /// applies it returns null rather than a path, so callers must handle null.
        /// </summary>
        public static IPath _buildRectangleWithBorderRadius(double x, double y, double w, double h, GrapeCity.DataVisualization.Options.IBorderRadiusOption borderRadius)
        {
            // A null option, two empty radius sets, or a zero width or height each give null
            // rather than a square-cornered path.
            if (borderRadius == null)
            {
                return null;
            }
            // Null comes back only when both sets are empty; one non-empty set is enough to go on
            // to the corner lookups below.
            if (_BorderRadiusExtension._isValueEmpty(borderRadius.horizontalRadius))
            {
                if (_BorderRadiusExtension._isValueEmpty(borderRadius.verticalRadius))
                {
                    return null;
                }
            }
            // Only an exact zero is rejected here; negative sizes go on to the radius lookups.
            if (w == 0 || h == 0)
            {
                return null;
            }
            // A single ratio is computed from the whole option and the box size, and all eight
            // lookups share it. Each horizontal value is resolved against w and each vertical
            // value against h.
            double ratio = _BorderRadiusExtension._ratioOfConvertPercentageToPixel(borderRadius, w, h);
            double borderRadiusTopLeftHRadius = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.horizontalRadius.topLeft, w, ratio);
            double borderRadiusTopLeftVRadius = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.verticalRadius.topLeft, h, ratio);
            double borderRadiusTopRightHRadius = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.horizontalRadius.topRight, w, ratio);
            double borderRadiusTopRightVRadius = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.verticalRadius.topRight, h, ratio);
            double borderRadiusBottomRightHRadius = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.horizontalRadius.bottomRight, w, ratio);
            double borderRadiusBottomRightVRadius = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.verticalRadius.bottomRight, h, ratio);
            double borderRadiusBottomLeftHRadius = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.horizontalRadius.bottomLeft, w, ratio);
            double borderRadiusBottomLeftVRadius = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.verticalRadius.bottomLeft, h, ratio);
            IPathCommandBuilder builder = _PathCommandBuilder._defaultPathCommandBuilder;
            List<IPathCommand> commands = new List<IPathCommand>();

            // The outline runs clockwise on a y-down screen, starting where the top-left curve
            // ends. With x 0, y 0 and a top-left horizontal radius of 10, the path starts at (10,
            // 0), and the top edge runs to w minus the top-right horizontal radius.
            global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildMoveToPathCommand(x + borderRadiusTopLeftHRadius, y));
            global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildLineToPathCommand(x + w - borderRadiusTopRightHRadius, y));
            // Each corner is one quadratic curve whose control point is the sharp corner itself,
            // ending where the next straight edge begins. With x 0, y 0, w 100 and a top-right
            // pair of 10 and 5, the curve goes from (90, 0) to (100, 5) with control point (100,
            // 0).
            global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildQuadraticCurveToPathCommand((x + w), y, (x + w), (y + borderRadiusTopRightVRadius)));
            global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildLineToPathCommand((x + w), (y + h) - borderRadiusBottomRightVRadius));
            global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildQuadraticCurveToPathCommand((x + w), (y + h), (x + w) - borderRadiusBottomRightHRadius, (y + h)));
            global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildLineToPathCommand(x + borderRadiusBottomLeftHRadius, (y + h)));
            global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildQuadraticCurveToPathCommand(x, y + h, x, (y + h) - borderRadiusBottomLeftVRadius));
            global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildLineToPathCommand(x, y + borderRadiusTopLeftVRadius));
            // This last curve ends exactly on the move-to point, so the close command adds no
            // visible segment.
            global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildQuadraticCurveToPathCommand(x, y, x + borderRadiusTopLeftHRadius, y));
            global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildClosePathCommand());
            return _PathBuilder._defaultPathBuilder._buildPath(commands);
        }

        /// <summary>
        /// Builds a ring segment between innerRadius and radius around (cx, cy), from startAngle
        /// over sweepAngle in radians as passed to cos and sin, with its four corners rounded by
        /// quadratic curves. It returns null in the same cases as the rectangle version, and also
        /// when the thickness or the arc length is zero.
        /// </summary>
        public static IPath _buildDonutSegmentWithBorderRadius(double cx, double cy, double radius, double innerRadius, double startAngle, double sweepAngle, GrapeCity.DataVisualization.Options.IBorderRadiusOption borderRadius)
        {
            // angleSize is the mean of the two radii, and arcLength is the length of the arc along
            // the middle circle. Radius 100, inner radius 50 and sweep pi / 2 give 75 and about
            // 117.8.
            double angleSize = (radius + innerRadius) * 0.5;
            double arcLength = angleSize * sweepAngle;
            // radiusDiff is the ring thickness; with those numbers it is 50.
            double radiusDiff = radius - innerRadius;
            if (borderRadius == null)
            {
                return null;
            }
            if (_BorderRadiusExtension._isValueEmpty(borderRadius.horizontalRadius))
            {
                if (_BorderRadiusExtension._isValueEmpty(borderRadius.verticalRadius))
                {
                    return null;
                }
            }
            // Zero thickness, or zero arc length such as from a zero sweep, leaves no area to
            // round, so null is returned.
            if (radiusDiff == 0)
            {
                return null;
            }
            if (arcLength == 0)
            {
                return null;
            }
            // The ring is treated like a rectangle whose width is the thickness and whose height
            // is the middle arc length. Horizontal radii are resolved against radiusDiff, which
            // runs radially, and vertical radii against arcLength, which runs along the arc.
            double ratio = _BorderRadiusExtension._ratioOfConvertPercentageToPixel(borderRadius, radiusDiff, arcLength);
            double borderRadiusTopLeftHRadius = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.horizontalRadius.topLeft, radiusDiff, ratio);
            double borderRadiusTopLeftVRadius = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.verticalRadius.topLeft, arcLength, ratio);
            double borderRadiusTopRightHRadius = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.horizontalRadius.topRight, radiusDiff, ratio);
            double borderRadiusTopRightVRadius = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.verticalRadius.topRight, arcLength, ratio);
            double borderRadiusBottomRightHRadius = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.horizontalRadius.bottomRight, radiusDiff, ratio);
            double borderRadiusBottomRightVRadius = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.verticalRadius.bottomRight, arcLength, ratio);
            double borderRadiusBottomLeftHRadius = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.horizontalRadius.bottomLeft, radiusDiff, ratio);
            double borderRadiusBottomLeftVRadius = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.verticalRadius.bottomLeft, arcLength, ratio);

            // Corner names map onto the segment as follows: top is the endAngle edge, bottom the
            // startAngle edge, left the outer circle and right the inner circle.
            double endAngle = startAngle + sweepAngle;
            // Vertical radii are lengths along the arc, so dividing them by the mean radius turns
            // them into angle offsets. With the numbers above and a top-left vertical radius of
            // 15, this angle lies 15 / 75 = 0.2 radians before endAngle.
            double innerTopLeftEndAngle = startAngle + (arcLength - borderRadiusTopLeftVRadius) / angleSize;
            double innerTopRightEndAngle = startAngle + (arcLength - borderRadiusTopRightVRadius) / angleSize;
            // The startAngle side works the same way from the other end: these angles lie the
            // bottom corners' vertical radii, divided by the mean radius, past startAngle.
            double innerBottomLeftStartAngle = startAngle + borderRadiusBottomLeftVRadius / angleSize;
            double innerBottomRightStartAngle = startAngle + borderRadiusBottomRightVRadius / angleSize;

            IPathCommandBuilder builder = _PathCommandBuilder._defaultPathCommandBuilder;
            List<IPathCommand> commands = new List<IPathCommand>();

            // The path starts on the endAngle edge, the top-left horizontal radius in from the
            // outer circle, and first runs inward along that radial edge.
            Point startPt1 = new Point(cx, cy);
            startPt1.x += (radius - borderRadiusTopLeftHRadius) * Math.cos(endAngle);
            startPt1.y += (radius - borderRadiusTopLeftHRadius) * Math.sin(endAngle);
            global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildMoveToPathCommand(startPt1.x, startPt1.y));

            // The straight radial edge stops the top-right horizontal radius short of the inner
            // circle.
            Point endPt2 = new Point(cx, cy);
            endPt2.x += (innerRadius + borderRadiusTopRightHRadius) * Math.cos(endAngle);
            endPt2.y += (innerRadius + borderRadiusTopRightHRadius) * Math.sin(endAngle);
            global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildLineToPathCommand(endPt2.x, endPt2.y));

            // The top-right corner curve uses the sharp inner corner on endAngle as its control
            // point and lands on the inner circle at innerTopRightEndAngle.
            Point centerPt1 = new Point(cx, cy);
            centerPt1.x += innerRadius * Math.cos(endAngle);
            centerPt1.y += innerRadius * Math.sin(endAngle);
            Point centerPt2 = new Point(cx, cy);
            centerPt2.x += innerRadius * Math.cos(innerTopRightEndAngle);
            centerPt2.y += innerRadius * Math.sin(innerTopRightEndAngle);
            global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildQuadraticCurveToPathCommand(centerPt1.x, centerPt1.y, centerPt2.x, centerPt2.y));

            // With a zero inner radius, as in a pie slice, no inner arc is emitted, and the inner
            // corner points on both edges then all sit at (cx, cy).
            double radiusOfInnerArc = innerRadius;
            if (radiusOfInnerArc != 0)
            {
                // The inner arc runs back from the endAngle side to the startAngle side. So when
                // the corner angles do not cross, a positive sweep gives a negative inner sweep
                // and the flag is 1; for example, going from 1.2 to 0.2 radians gives a sweep of
                // -1.0.
                double innerSweepAngle = innerBottomRightStartAngle - innerTopRightEndAngle;
                int innerCounterclockwise = innerSweepAngle < 0 ? 1 : 0;
                // The arc starts at innerTopRightEndAngle, exactly where the preceding corner
                // curve ended, and uses equal radii around (cx, cy).
                global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildCanvasArcToPathCommand(radiusOfInnerArc, radiusOfInnerArc, 0, cx, cy, innerTopRightEndAngle, innerSweepAngle, innerCounterclockwise));
            }

            // Bottom-right corner: the control point is the sharp inner corner on startAngle, and
            // the curve ends the bottom-right horizontal radius out from the inner circle.
            Point centerPt3 = new Point(cx, cy);
            centerPt3.x += innerRadius * Math.cos(startAngle);
            centerPt3.y += innerRadius * Math.sin(startAngle);
            Point endPt3 = new Point(cx, cy);
            endPt3.x += (innerRadius + borderRadiusBottomRightHRadius) * Math.cos(startAngle);
            endPt3.y += (innerRadius + borderRadiusBottomRightHRadius) * Math.sin(startAngle);
            global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildQuadraticCurveToPathCommand(centerPt3.x, centerPt3.y, endPt3.x, endPt3.y));

            // A straight radial edge along startAngle runs out to the bottom-left horizontal
            // radius short of the outer circle.
            Point endPt4 = new Point(cx, cy);
            endPt4.x += (radius - borderRadiusBottomLeftHRadius) * Math.cos(startAngle);
            endPt4.y += (radius - borderRadiusBottomLeftHRadius) * Math.sin(startAngle);
            global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildLineToPathCommand(endPt4.x, endPt4.y));

            // Bottom-left corner: the control point is the sharp outer corner on startAngle, and
            // the curve ends on the outer circle at innerBottomLeftStartAngle.
            Point centerPt4 = new Point(cx, cy);
            centerPt4.x += radius * Math.cos(startAngle);
            centerPt4.y += radius * Math.sin(startAngle);
            Point centerPt5 = new Point(cx, cy);
            centerPt5.x += radius * Math.cos(innerBottomLeftStartAngle);
            centerPt5.y += radius * Math.sin(innerBottomLeftStartAngle);
            global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildQuadraticCurveToPathCommand(centerPt4.x, centerPt4.y, centerPt5.x, centerPt5.y));

            // The outer arc runs forward from the startAngle side to the endAngle side, so its
            // flag stays 0 unless the two corner angles cross.
            double radiusOfOuterArc = radius;
            if (radiusOfOuterArc != 0)
            {
                double outerSweepAngle = innerTopLeftEndAngle - innerBottomLeftStartAngle;
                int outerCounterclockwise = outerSweepAngle < 0 ? 1 : 0;
                // It begins at innerBottomLeftStartAngle, where the bottom-left curve ended, and
                // stops at innerTopLeftEndAngle.
                global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildCanvasArcToPathCommand(radiusOfOuterArc, radiusOfOuterArc, 0, cx, cy, innerBottomLeftStartAngle, outerSweepAngle, outerCounterclockwise));
            }

            // The top-left corner closes the loop, with its control point at the sharp outer
            // corner on endAngle and its end at startPt1, the first point of the path.
            Point centerPt6 = new Point(cx, cy);
            centerPt6.x += radius * Math.cos(endAngle);
            centerPt6.y += radius * Math.sin(endAngle);
            global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildQuadraticCurveToPathCommand(centerPt6.x, centerPt6.y, startPt1.x, startPt1.y));

            global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildClosePathCommand());
            return _PathBuilder._defaultPathBuilder._buildPath(commands);
        }

        /// <summary>
        /// Builds a plain closed rectangle from a center and a size. Center (50, 20) and size 40 by
        /// 10 give corners from (30, 15) to (70, 25). No size check is made, so a zero size still
        /// produces commands.
        /// </summary>
        public static IPath _buildRectangleShape(IRectangleShape rectangleShape)
        {
            double x = rectangleShape.center.x - rectangleShape.size.width / 2;
            double y = rectangleShape.center.y - rectangleShape.size.height / 2;
            double width = rectangleShape.size.width;
            double height = rectangleShape.size.height;

            IPathCommandBuilder builder = _PathCommandBuilder._defaultPathCommandBuilder;
            List<IPathCommand> commands = new List<IPathCommand>();
            global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildMoveToPathCommand(x, y));
            global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildLineToPathCommand(x + width, y));
            global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildLineToPathCommand(x + width, y + height));
            global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildLineToPathCommand(x, y + height));
            global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildClosePathCommand());

            return _PathBuilder._defaultPathBuilder._buildPath(commands);
        }

        /// <summary>
        /// Turns each polyline into its own closed subpath within a single path: a move-to at the
        /// first point, a line-to for each later point, and a close. An empty list, or polylines
        /// with no points, give a path built from an empty command list.
        /// </summary>
        public static IPath _buildLineShapes(List<IPolylineShape> lineShapes)
        {
            IPathCommandBuilder builder = _PathCommandBuilder._defaultPathCommandBuilder;
            List<IPathCommand> commands = new List<IPathCommand>();

            foreach (var lineShape in lineShapes)
            {
                List<IPoint> points = lineShape.points;
                int i = 0;
                while (true)
                {
                    if (i >= points.Count)
                    {
                        break;
                    }
                    var pt = points[i];
                    if (i == 0)
                    {
                        global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildMoveToPathCommand(pt.x, pt.y));
                    }
                    else
                    {
                        global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildLineToPathCommand(pt.x, pt.y));
                    }
                    i += 1;
                }
                // The close is added only after a move-to was made, so a polyline with no points
                // contributes no commands.
                if (points.Count > 0)
                {
                    global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildClosePathCommand());
                }
            }
            return _PathBuilder._defaultPathBuilder._buildPath(commands);
        }

        /// <summary>
        /// Uses the same point walk as _buildLineShapes for a single polygon, giving one closed
        /// subpath, or an empty command list when there are no points.
        /// </summary>
        public static IPath _buildPolygonShape(IPolygonShape polygonShape)
        {
            IPathCommandBuilder builder = _PathCommandBuilder._defaultPathCommandBuilder;
            List<IPathCommand> commands = new List<IPathCommand>();
            List<IPoint> points = polygonShape.points;
            int i = 0;
            while (true)
            {
                if (i >= points.Count)
                {
                    break;
                }
                var pt = points[i];
                if (i == 0)
                {
                    global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildMoveToPathCommand(pt.x, pt.y));
                }
                else
                {
                    global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildLineToPathCommand(pt.x, pt.y));
                }
                i += 1;
            }
            if (points.Count > 0)
            {
                global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPathCommand>(commands, builder._buildClosePathCommand());
            }
            return _PathBuilder._defaultPathBuilder._buildPath(commands);
        }

        /// <summary>
        /// Only circular arcs are built, through _buildArc with xRadius as the radius. When the two
        /// radii differ, null is passed to _buildPath in place of a command list.
        /// </summary>
        public static IPath _buildArcShape(IArcShape arcShape)
        {
            if (arcShape.xRadius == arcShape.yRadius)
            {
                return _PathBuilder._defaultPathBuilder._buildArc(arcShape.center.x, arcShape.center.y, arcShape.xRadius, arcShape.startAngle, arcShape.sweepAngle);
            }
            return _PathBuilder._defaultPathBuilder._buildPath(null);
        }

        /// <summary>
        /// Flattens a path into sampled points, giving each drawing command the chop size computed
        /// for its index. Move-to and close add no points. The points of all subpaths are joined
        /// into one x list and one y list with no break between them. The current point starts at
        /// (0, 0), so a path whose first command draws rather than moves is sampled from the
        /// origin.
        /// </summary>
        public static IPolyline _createPtsFromPath(IPath path, int size, _Map<PathCommandType, double> pathCommandTypeWeights)
        {
            List<double> xsr = new List<double>();
            List<double> ysr = new List<double>();
            List<IPathCommand> cmds = path.commands;
            // chopSizes is read by command index below, so it must hold one entry per command.
            List<double> chopSizes = _getChopSizes(cmds, size, pathCommandTypeWeights);
            double curX = 0;
            double curY = 0;
            double firstX = 0;
            double firstY = 0;
            for (int i = 0; i < cmds.Count; i++)
            {
                IPathCommand c = cmds[i];
                double chopSize = chopSizes[i];

                // A move-to samples nothing; it only sets the current point and records it as the
                // subpath start for a later close.
                if (c is IMoveToPathCommand)
                {
                    IMoveToPathCommand move = c as IMoveToPathCommand;
                    double mvX = move.TargetX;
                    double mvY = move.TargetY;

                    curX = firstX = mvX;
                    curY = firstY = mvY;
                }
                else if (c is ILineToPathCommand)
                {
                    ILineToPathCommand lt = c as ILineToPathCommand;
                    double x2 = lt.TargetX;
                    double y2 = lt.TargetY;
                    // Each axis is interpolated separately from the current point to the target,
                    // with the same chop size used for x and for y.
                    _LinearCurveLerp x2Lerp = new _LinearCurveLerp(curX, x2);
                    _LinearCurveLerp y2Lerp = new _LinearCurveLerp(curY, y2);

                    global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<double>(xsr, global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.toArray<double>(_CurveLerp._lerpBy(x2Lerp, chopSize)));
                    global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<double>(ysr, global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.toArray<double>(_CurveLerp._lerpBy(y2Lerp, chopSize)));

                    curX = x2;
                    curY = y2;
                }
                else if (c is ICurveToPathCommand)
                {
                    ICurveToPathCommand ccp = c as ICurveToPathCommand;
                    double cpx1 = ccp.cpx1;
                    double cpy1 = ccp.cpy1;
                    double cpx2 = ccp.cpx2;
                    double cpy2 = ccp.cpy2;
                    double cccx = ccp.x;
                    double cccy = ccp.y;
                    // A cubic curve starts at the current point and passes through both control
                    // points. Its x and y coordinates are interpolated with separate
                    // one-dimensional lerps.
                    _CubicBezierCurveLerp cpxLerp = new _CubicBezierCurveLerp(curX, cpx1, cpx2, cccx);
                    _CubicBezierCurveLerp cpyLerp = new _CubicBezierCurveLerp(curY, cpy1, cpy2, cccy);

                    global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<double>(xsr, global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.toArray<double>(_CurveLerp._lerpBy(cpxLerp, chopSize)));
                    global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<double>(ysr, global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.toArray<double>(_CurveLerp._lerpBy(cpyLerp, chopSize)));

                    curX = cccx;
                    curY = cccy;
                }
                else if (c is IQuadraticCurveToPathCommand)
                {
                    IQuadraticCurveToPathCommand qc = c as IQuadraticCurveToPathCommand;
                    double cpx = qc.ControlPointX;
                    double cpy = qc.ControlPointY;
                    double qcx = qc.EndPointX;
                    double qcy = qc.EndPointY;
                    // A quadratic curve is interpolated from the current point, through its single
                    // control point, to its end point.
                    _QuadBezierCurveLerp qcxLerp = new _QuadBezierCurveLerp(curX, cpx, qcx);
                    _QuadBezierCurveLerp qcyLerp = new _QuadBezierCurveLerp(curY, cpy, qcy);

                    global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<double>(xsr, global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.toArray<double>(_CurveLerp._lerpBy(qcxLerp, chopSize)));
                    global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<double>(ysr, global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.toArray<double>(_CurveLerp._lerpBy(qcyLerp, chopSize)));

                    curX = qcx;
                    curY = qcy;
                }
                else if (c is IArcPathCommand)
                {
                    // Arcs are first converted to canvas form, with a center, radii, a start angle
                    // and a sweep. The current point is passed in because an arc given by its end
                    // point needs its start point to locate its center.
                    ICanvasArcPathCommand arc = _PathCommandUtility._toCanvasArcPathCommand(c as IArcPathCommand, curX, curY);
                    double x = arc.cx;
                    double y = arc.cy;
                    double rx = arc.rx;
                    double ry = arc.ry;
                    double counterclockwise = arc.counterclockwise;
                    double startAngle = arc.startAngle;
                    double sweepAngle = arc.sweepAngle;
                    double endAngle = startAngle + sweepAngle;
                    List<double> xs = new List<double>();
                    List<double> ys = new List<double>();

                    // _chopArc appends into the fresh xs and ys lists, which are then concatenated
                    // onto the running results.
                    _chopArc(
                        chopSize,
                        xs,
                        ys,
                        x,
                        y,
                        rx,
                        ry,
                        startAngle,
                        endAngle,
                        counterclockwise
                    );

                    xsr = global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.concat<double>(xsr, xs);
                    ysr = global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.concat<double>(ysr, ys);

                    // The current point moves to the command's own end point, not to one
                    // recomputed from the canvas form. .Value requires the utility to return a
                    // value for arc commands.
                    curX = _PathCommandUtility._getCommandEndPointXCoordinate(c, default(double?)).Value;
                    curY = _PathCommandUtility._getCommandEndPointYCoordinate(c, default(double?)).Value;
                }
                else if (c is IClosePathCommand)
                {
                    // Close only moves the current point back to the subpath start; the closing
                    // segment itself gets no samples, which matches its zero weight in
                    // _getWeights.
                    curX = firstX;
                    curY = firstY;
                }
            }
            // The x and y values stay in separate lists and are paired by index in the _Polyline.
            return new _Polyline(xsr, ysr);
        }

        // Different path commands have different chop sizes.
        static List<double> _getChopSizes(List<IPathCommand> cmds, int size, _Map<PathCommandType, double> pathCommandTypeWeights)
        {
            // _getWeights gives one weight per command. _CurveLerp._getAppropriateLerpSizes then
            // turns the total budget size and those weights into the per-command chop sizes.
            List<double> weights = _getWeights(cmds, pathCommandTypeWeights);
            return _CurveLerp._getAppropriateLerpSizes(size, weights);
        }

        /// <summary>
        /// Scores each command by the squared straight-line distance from the current point to its
        /// end point, times the caller's weight for its command type. It replays the current point
        /// and subpath start the same way _createPtsFromPath does. Each handled branch pushes
        /// exactly one weight, which keeps the list aligned with commands index by index.
        /// </summary>
        static List<double> _getWeights(List<IPathCommand> commands, _Map<PathCommandType, double> pathCommandTypeWeights)
        {
            List<double> weights = new List<double>();
            int size = commands.Count;
            double curX = 0;
            double curY = 0;
            double firstX = 0;
            double firstY = 0;

            for (int i = 0; i < size; i++)
            {
                IPathCommand command = commands[i];
                // The type weight is looked up for every command, including move-to and close,
                // which do not use it.
                double typeWeight = pathCommandTypeWeights._get(command.Type);

                if (command is IMoveToPathCommand)
                {
                    IMoveToPathCommand moveTo = command as IMoveToPathCommand;
                    double mx = moveTo.TargetX;
                    double my = moveTo.TargetY;
                    // Move-to gets weight 0, so it receives no share of the sample budget.
                    global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<double>(weights, 0);
                    curX = firstX = mx;
                    curY = firstY = my;
                }
                else if (command is ILineToPathCommand)
                {
                    ILineToPathCommand lineTo = command as ILineToPathCommand;
                    double lx = lineTo.TargetX;
                    double ly = lineTo.TargetY;
                    // This is the squared length, not the length. A line from (0, 0) to (3, 4)
                    // with type weight 2 scores 25 * 2 = 50, so a segment's weight grows with the
                    // square of its length.
                    double distance = (Math.pow(lx - curX, 2)) + (Math.pow(ly - curY, 2));
                    global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<double>(weights, distance * typeWeight);
                    curX = lx;
                    curY = ly;
                }
                else if (command is ICurveToPathCommand)
                {
                    ICurveToPathCommand cp = command as ICurveToPathCommand;
                    double cpx = cp.x;
                    double cpy = cp.y;
                    // Curves are scored only by the chord from their start point to their end
                    // point, and control points are ignored. A strongly bent curve whose ends are
                    // close together therefore scores low.
                    double cpDistance = (Math.pow(cpx - curX, 2)) + (Math.pow(cpy - curY, 2));
                    global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<double>(weights, cpDistance * typeWeight);
                    curX = cpx;
                    curY = cpy;
                }
                else if (command is IQuadraticCurveToPathCommand)
                {
                    IQuadraticCurveToPathCommand qc = command as IQuadraticCurveToPathCommand;
                    double qcx = qc.EndPointX;
                    double qcy = qc.EndPointY;
                    double qcDistance = (Math.pow(qcx - curX, 2)) + (Math.pow(qcy - curY, 2));
                    global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<double>(weights, qcDistance * typeWeight);
                    curX = qcx;
                    curY = qcy;
                }
                else if (command is ISvgArcPathCommand)
                {
                    // An SVG-style arc already carries its end point, so it is scored like a line
                    // to that point.
                    ISvgArcPathCommand a1 = command as ISvgArcPathCommand;
                    double ax = a1.x;
                    double ay = a1.y;
                    double pDistance = (Math.pow(ax - curX, 2)) + (Math.pow(ay - curY, 2));
                    global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<double>(weights, pDistance * typeWeight);
                    curX = ax;
                    curY = ay;
                }
                else if (command is ICanvasArcPathCommand)
                {
                    ICanvasArcPathCommand arc = command as ICanvasArcPathCommand;
                    double cx = arc.cx;
                    double cy = arc.cy;
                    double rx = arc.rx;
                    double ry = arc.ry;
                    // A canvas-style arc's end point is computed from its center and radii at
                    // startAngle plus sweepAngle.
                    double endAngle = arc.startAngle + arc.sweepAngle;
                    double px = cx + rx * Math.cos(endAngle);
                    double py = cy + ry * Math.sin(endAngle);
                    double distance2 = (Math.pow(px - curX, 2)) + (Math.pow(py - curY, 2));
                    global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<double>(weights, distance2 * typeWeight);
                    curX = px;
                    curY = py;
                }
                else if (command is IClosePathCommand)
                {
                    // Close scores 0 and resets to the subpath start, matching _createPtsFromPath,
                    // which samples nothing for it.
                    global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<double>(weights, 0);
                    curX = firstX;
                    curY = firstY;
                }
            }
            return weights;
        }

        /// <summary>
        /// Samples an ellipse around (cx, cy) with radii rx and ry between two angles, appending to
        /// xs and ys. It aims for about aim points, counting the end point, ordered from startAngle
        /// toward endAngle.
        /// </summary>
        static void _chopArc(double aim, List<double> xs, List<double> ys, double cx, double cy, double rx, double ry, double startAngle, double endAngle, double counterclockwise)
        {
            // An aim below 1 adds no points at all, not even the end point.
            if (aim < 1)
            {
                return;
            }
            // One of the aim points is reserved for the end point appended after the loop. With
            // aim 1 this becomes 0, and dividing a nonzero span by 0 gives an infinite step, so
            // the loop emits only fromAngle before the end point.
            aim--;

            // The loop always walks angles upward. With the flag 0 it goes from startAngle to
            // endAngle; otherwise it goes from endAngle to startAngle. If fromAngle is not below
            // toAngle, the loop adds nothing and only the end point is appended.
            double fromAngle = counterclockwise == 0 ? startAngle : endAngle;
            double toAngle = counterclockwise == 0 ? endAngle : startAngle;
            // The loop covers the span with about aim steps. For example, aim 9 becomes 8, and a
            // span of pi gives a step of pi / 8, so the loop yields 8 points before the end point
            // is added.
            double delta = Math.abs(toAngle - fromAngle) / aim;
            if (delta != 0)
            {
                // If delta is too small to change fromAngle in floating point, the loop would
                // never advance. The step is therefore grown tenfold until adding it changes the
                // value.
                while (fromAngle + delta == fromAngle)
                {
                    delta *= 10;
                }
            }

            // A loop angle within 1e-10 of toAngle is skipped, so the end point is not added both
            // by the loop and by the final push.
            double tolerance = 1E-10;
            double x;
            double y;
            for (double angle = fromAngle; angle < toAngle; angle += delta)
            {
                if (Math.abs(angle - toAngle) < tolerance)
                {
                    break;
                }
                x = (Math.cos(angle) * rx) + cx;
                y = (Math.sin(angle) * ry) + cy;
                global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<double>(xs, x);
                global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<double>(ys, y);
            }

            // The exact end angle is appended in every call that passes the aim check, even when
            // the step size leaves the loop short of it.
            x = cx + rx * Math.cos(toAngle);
            y = cy + ry * Math.sin(toAngle);
            global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<double>(xs, x);
            global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<double>(ys, y);

            // With the flag 1, the points were produced from endAngle toward startAngle, so both
            // lists are reversed to run from the arc's start. A single point needs no reversal.
            if (counterclockwise == 1)
            {
                if (xs.Count > 1)
                {
                    if (ys.Count > 1)
                    {
                        global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.reverse<double>(xs);
                        global::GrapeCity.DataVisualization.TypeScript.ArrayExtension.reverse<double>(ys);
                    }
                }
            }
        }
    }
}
