/*
 * Builds vector path data for chart shapes: rectangles and donut segments with optional per-corner
 * rounding, plus two-contour ring versions of rectangles, donut segments and funnels. Each shape
 * method collects PathCommand objects from the shared default command builder into a list and
 * turns them into PathData through the default path builder. The rectangle and donut ring methods
 * reuse the single-shape methods. They build two paths, serialise each to a path expression
 * string, concatenate the strings and parse the result back into one PathData. Corner radii become
 * lengths through PixelConverter, with one ratio per shape.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Conversion
{
    /// <summary>
    /// Holds only static methods and no state, so callers may use them in any order.
    /// </summary>
    class ChartShapePathBuilder
    {
        /// <summary>
        /// Produces one path that holds the inner rectangle followed by the outer one, and both get
        /// the same borderRadius object. The two contours are not joined. Whether the area between
        /// them renders as a band depends on how the consumer fills overlapping subpaths.
        /// </summary>
        public static PathData _buildRectangleRingWithBorderRadius(BoundingBox outerRect, BoundingBox innerRect, BorderRadius borderRadius)
        {
            var innerPath = _buildRectangleWithBorderRadius(innerRect.left, innerRect.top, innerRect.width, innerRect.height, borderRadius);
            var outerPath = _buildRectangleWithBorderRadius(outerRect.left, outerRect.top, outerRect.width, outerRect.height, borderRadius);
            // Concatenating the two expression strings places both closed subpaths in a single
            // expression, inner first, which is then parsed back into PathData.
            var pathText = PathExpressions._getPathExpression(innerPath) + PathExpressions._getPathExpression(outerPath);
            return PathFactory._defaultPathBuilder._buildPathFromExpression(pathText);
        }

        /// <summary>
        /// Traces the rectangle from the top-left corner along the top, right, bottom and left
        /// edges, then closes. When rounded, each corner is cut back by its horizontal and vertical
        /// lengths and bridged by a quadratic curve. That curve's control point is the sharp corner
        /// itself.
        /// </summary>
        public static PathData _buildRectangleWithBorderRadius(double x, double y, double width, double height, BorderRadius borderRadius)
        {
            List<PathCommand> commands = new List<PathCommand>();
            var pathCommandBuilder = PathBuilderDefaults._defaultPathCommandBuilder;
            // Because && binds tighter than ||, the sharp rectangle is used when borderRadius is
            // null or when both its horizontal and vertical parts are empty. If only one part is
            // empty, the rounded branch runs and that part's corners are passed on as null.
            if (borderRadius == null || BorderRadiusHelper._isBorderRadiusValueOptionEmpty(borderRadius.horizontalRadius) && BorderRadiusHelper._isBorderRadiusValueOptionEmpty(borderRadius.verticalRadius))
            {
                CollectionHelper.push(commands, pathCommandBuilder._buildMoveToPathCommand(x, y));
                CollectionHelper.push(commands, pathCommandBuilder._buildLineToPathCommand(x + width, y));
                CollectionHelper.push(commands, pathCommandBuilder._buildLineToPathCommand(x + width, y + height));
                CollectionHelper.push(commands, pathCommandBuilder._buildLineToPathCommand(x, y + height));
                CollectionHelper.push(commands, pathCommandBuilder._buildClosePathCommand());
            }
            else
            {
                // One ratio is computed from the whole radius set and the box size. It is then
                // passed unchanged to all eight corner conversions below.
                var ratio = PixelConverter._ratioOfConvertPercentageToPixel(borderRadius, width, height);
                var topLeftRadiusWidth = ((borderRadius.horizontalRadius != null) ? borderRadius.horizontalRadius.topLeft : null);
                var topRightRadiusWidth = ((borderRadius.horizontalRadius != null) ? borderRadius.horizontalRadius.topRight : null);
                var bottomLeftRadiusWidth = ((borderRadius.horizontalRadius != null) ? borderRadius.horizontalRadius.bottomLeft : null);
                var bottomRightRadiusWidth = ((borderRadius.horizontalRadius != null) ? borderRadius.horizontalRadius.bottomRight : null);
                var topLeftRadiusHeight = ((borderRadius.verticalRadius != null) ? borderRadius.verticalRadius.topLeft : null);
                var topRightRadiusHeight = ((borderRadius.verticalRadius != null) ? borderRadius.verticalRadius.topRight : null);
                var bottomLeftRadiusHeight = ((borderRadius.verticalRadius != null) ? borderRadius.verticalRadius.bottomLeft : null);
                var bottomRightRadiusHeight = ((borderRadius.verticalRadius != null) ? borderRadius.verticalRadius.bottomRight : null);
                // Horizontal radii are resolved against width and vertical radii against height.
                // This gives each corner an x extent and a y extent that need not be equal.
                var topLeftWidthCssPixelValue = PixelConverter._getCssPixelValueWithRatio(topLeftRadiusWidth, width, ratio);
                var topLeftHeightCssPixelValue = PixelConverter._getCssPixelValueWithRatio(topLeftRadiusHeight, height, ratio);
                var topRightWidthCssPixelValue = PixelConverter._getCssPixelValueWithRatio(topRightRadiusWidth, width, ratio);
                var topRightHeightCssPixelValue = PixelConverter._getCssPixelValueWithRatio(topRightRadiusHeight, height, ratio);
                var bottomRightWidthCssPixelValue = PixelConverter._getCssPixelValueWithRatio(bottomRightRadiusWidth, width, ratio);
                var bottomRightHeightCssPixelValue = PixelConverter._getCssPixelValueWithRatio(bottomRightRadiusHeight, height, ratio);
                var bottomLeftWidthCssPixelValue = PixelConverter._getCssPixelValueWithRatio(bottomLeftRadiusWidth, width, ratio);
                var bottomLeftHeightCssPixelValue = PixelConverter._getCssPixelValueWithRatio(bottomLeftRadiusHeight, height, ratio);
                // Example: x=0, y=0, width=100, height=50, and corners resolving to top-left 10×5
                // and top-right 20×8. The path starts at (10,0), runs to (80,0), then curves with
                // control point (100,0) to (100,8).
                CollectionHelper.push(commands, pathCommandBuilder._buildMoveToPathCommand(x + topLeftWidthCssPixelValue, y));
                CollectionHelper.push(commands, pathCommandBuilder._buildLineToPathCommand(x + width - topRightWidthCssPixelValue, y));
                CollectionHelper.push(commands, pathCommandBuilder._buildQuadraticCurveToPathCommand(x + width, y, x + width, y + topRightHeightCssPixelValue));
                CollectionHelper.push(commands, pathCommandBuilder._buildLineToPathCommand(x + width, y + height - bottomRightHeightCssPixelValue));
                CollectionHelper.push(commands, pathCommandBuilder._buildQuadraticCurveToPathCommand(x + width, y + height, x + width - bottomRightWidthCssPixelValue, y + height));
                CollectionHelper.push(commands, pathCommandBuilder._buildLineToPathCommand(x + bottomLeftWidthCssPixelValue, y + height));
                CollectionHelper.push(commands, pathCommandBuilder._buildQuadraticCurveToPathCommand(x, y + height, x, y + height - bottomLeftHeightCssPixelValue));
                CollectionHelper.push(commands, pathCommandBuilder._buildLineToPathCommand(x, y + topLeftHeightCssPixelValue));
                // The last curve ends exactly on the move-to point (x + top-left width, y), so the
                // close command adds no visible segment.
                CollectionHelper.push(commands, pathCommandBuilder._buildQuadraticCurveToPathCommand(x, y, x + topLeftWidthCssPixelValue, y));
                CollectionHelper.push(commands, pathCommandBuilder._buildClosePathCommand());
            }
            // The PathData is built straight from the command list, without the string round trip
            // used by the ring methods.
            return PathFactory._defaultPathBuilder._buildPath(commands);
        }

        /// <summary>
        /// Follows the same two-contour pattern as the rectangle ring. Both segments share centre,
        /// start angle, range and borderRadius and differ only in their radii, and the first
        /// segment's expression comes before the second's.
        /// </summary>
        public static PathData _buildDonutSegmentRingWithBorderRadius(double cx, double cy, double firstOuterRadius, double firstInnerRadius, double secondOuterRadius, double secondInnerRadius, double startAngle, double range, BorderRadius borderRadius)
        {
            var firstPath = _buildDonutSegmentWithBorderRadius(cx, cy, firstOuterRadius, firstInnerRadius, startAngle, range, borderRadius);
            var secondPath = _buildDonutSegmentWithBorderRadius(cx, cy, secondOuterRadius, secondInnerRadius, startAngle, range, borderRadius);
            var pathText = PathExpressions._getPathExpression(firstPath) + PathExpressions._getPathExpression(secondPath);
            return PathFactory._defaultPathBuilder._buildPathFromExpression(pathText);
        }

        /// <summary>
        /// Draws an annular sector around (cx, cy) from startAngle to startAngle + range, with the
        /// angles fed to MathHelper.cos and sin. In the rounded branch, "top" names the end-angle
        /// edge and "bottom" the start-angle edge. "Left" names the outer circle and "right" the
        /// inner circle, so rectangle corner names map onto the bent shape.
        /// </summary>
        public static PathData _buildDonutSegmentWithBorderRadius(double cx, double cy, double outerRadius, double innerRadius, double startAngle, double range, BorderRadius borderRadius)
        {
            List<PathCommand> commands = new List<PathCommand>();
            var pathCommandBuilder = PathBuilderDefaults._defaultPathCommandBuilder;
            // Uses the same null-or-both-empty test as the rectangle method.
            if (borderRadius == null || BorderRadiusHelper._isBorderRadiusValueOptionEmpty(borderRadius.horizontalRadius) && BorderRadiusHelper._isBorderRadiusValueOptionEmpty(borderRadius.verticalRadius))
            {
                var endAngle = startAngle + range;
                var moveToPoint = GeometryFactory.buildPoint(cx, cy);
                // The sharp outline starts on the inner circle at the end angle and goes out along
                // that radius. It follows the outer circle back to the start angle, comes in along
                // the start radius, and follows the inner circle forward to the end angle.
                moveToPoint.x += innerRadius * MathHelper.cos(endAngle);
                moveToPoint.y += innerRadius * MathHelper.sin(endAngle);
                CollectionHelper.push(commands, pathCommandBuilder._buildMoveToPathCommand(moveToPoint.x, moveToPoint.y));
                var lineToPoint = GeometryFactory.buildPoint(cx, cy);
                lineToPoint.x += outerRadius * MathHelper.cos(endAngle);
                lineToPoint.y += outerRadius * MathHelper.sin(endAngle);
                CollectionHelper.push(commands, pathCommandBuilder._buildLineToPathCommand(lineToPoint.x, lineToPoint.y));
                // innerRadialText holds outerRadius. Its arc starts at endAngle with sweep
                // startAngle - endAngle, which is -range, so the flag is 1 whenever range is
                // positive.
                var innerRadialText = outerRadius;
                // A zero radius skips the arc entirely, and the next line command then runs
                // straight to the following point.
                if (innerRadialText != 0)
                {
                    var angleDiff_1 = startAngle - endAngle;
                    var isCounterClock_1  = angleDiff_1 < 0 ? 1 : 0 ;
                    CollectionHelper.push(commands, pathCommandBuilder._buildCanvasArcToPathCommand(innerRadialText, innerRadialText, 0, cx, cy, endAngle, angleDiff_1, isCounterClock_1 ));
                }
                var outerCirclePoint = GeometryFactory.buildPoint(cx, cy);
                outerCirclePoint.x += innerRadius * MathHelper.cos(startAngle);
                outerCirclePoint.y += innerRadius * MathHelper.sin(startAngle);
                CollectionHelper.push(commands, pathCommandBuilder._buildLineToPathCommand(outerCirclePoint.x, outerCirclePoint.y));
                // outerRadialText holds innerRadius. With innerRadius 0 (a pie slice), the move-to
                // point and the start-radius line both sit at the centre, so the outline closes
                // through (cx, cy).
                var outerRadialText = innerRadius;
                if (outerRadialText != 0)
                {
                    // The sweep is +range here, opposite to the first arc, because this contour
                    // runs back toward the end angle.
                    var angleDiff_2 = endAngle - startAngle;
                    var isCounterClock_2  = angleDiff_2 < 0 ? 1 : 0 ;
                    CollectionHelper.push(commands, pathCommandBuilder._buildCanvasArcToPathCommand(outerRadialText, outerRadialText, 0, cx, cy, startAngle, angleDiff_2, isCounterClock_2 ));
                }
                CollectionHelper.push(commands, pathCommandBuilder._buildClosePathCommand());
            } else {
                // Corner sizes are resolved as if the segment were a rectangle ringWidth wide
                // (radially) and arcLength tall (along the mean circle). Here arcLength =
                // meanRadius * range is the arc-length formula for an angle in radians. Example:
                // outer 100, inner 60 and range 0.5 give meanRadius 80, ringWidth 40 and arcLength
                // 40.
                var meanRadius = (outerRadius + innerRadius) * 0.5;
                var arcLength = meanRadius * range;
                var ringWidth = outerRadius - innerRadius;
                var ratio = PixelConverter._ratioOfConvertPercentageToPixel(borderRadius, ringWidth, arcLength);
                var topLeftRadiusWidth = ((borderRadius.horizontalRadius != null) ? borderRadius.horizontalRadius.topLeft : null);
                var topRightRadiusWidth = ((borderRadius.horizontalRadius != null) ? borderRadius.horizontalRadius.topRight : null);
                var bottomLeftRadiusWidth = ((borderRadius.horizontalRadius != null) ? borderRadius.horizontalRadius.bottomLeft : null);
                var bottomRightRadiusWidth = ((borderRadius.horizontalRadius != null) ? borderRadius.horizontalRadius.bottomRight : null);
                var topLeftRadiusHeight = ((borderRadius.verticalRadius != null) ? borderRadius.verticalRadius.topLeft : null);
                var topRightRadiusHeight = ((borderRadius.verticalRadius != null) ? borderRadius.verticalRadius.topRight : null);
                var bottomLeftRadiusHeight = ((borderRadius.verticalRadius != null) ? borderRadius.verticalRadius.bottomLeft : null);
                var bottomRightRadiusHeight = ((borderRadius.verticalRadius != null) ? borderRadius.verticalRadius.bottomRight : null);
                var topLeftWidthCssPixelValue = PixelConverter._getCssPixelValueWithRatio(topLeftRadiusWidth, ringWidth, ratio);
                var topLeftHeightCssPixelValue = PixelConverter._getCssPixelValueWithRatio(topLeftRadiusHeight, arcLength, ratio);
                var topRightWidthCssPixelValue = PixelConverter._getCssPixelValueWithRatio(topRightRadiusWidth, ringWidth, ratio);
                var topRightHeightCssPixelValue = PixelConverter._getCssPixelValueWithRatio(topRightRadiusHeight, arcLength, ratio);
                var bottomRightWidthCssPixelValue = PixelConverter._getCssPixelValueWithRatio(bottomRightRadiusWidth, ringWidth, ratio);
                var bottomRightHeightCssPixelValue = PixelConverter._getCssPixelValueWithRatio(bottomRightRadiusHeight, arcLength, ratio);
                var bottomLeftWidthCssPixelValue = PixelConverter._getCssPixelValueWithRatio(bottomLeftRadiusWidth, ringWidth, ratio);
                var bottomLeftHeightCssPixelValue = PixelConverter._getCssPixelValueWithRatio(bottomLeftRadiusHeight, arcLength, ratio);

                // Height lengths become angular offsets by dividing by meanRadius. End-edge
                // corners are measured back from the end, and start-edge corners forward from the
                // start. With top-left and bottom-left heights of 10 in the example, topLeftAngle
                // = startAngle + 30/80 = startAngle + 0.375 and bottomLeftAngle = startAngle +
                // 0.125. The same divisor serves corners on both circles.
                var endAngle = startAngle + range;
                var topLeftAngle = startAngle + (arcLength - topLeftHeightCssPixelValue) / meanRadius;
                var topRightAngle = startAngle + (arcLength - topRightHeightCssPixelValue) / meanRadius;
                var bottomLeftAngle = startAngle + bottomLeftHeightCssPixelValue / meanRadius;
                var bottomRightAngle = startAngle + bottomRightHeightCssPixelValue / meanRadius;

                // Width lengths shift points radially. Outer-side corners step inward from
                // outerRadius and inner-side corners step outward from innerRadius. The path
                // starts on the end-angle edge, just inside the outer circle.
                var topLeftPoint = GeometryFactory.buildPoint(cx, cy);
                topLeftPoint.x += (outerRadius - topLeftWidthCssPixelValue) * MathHelper.cos(endAngle);
                topLeftPoint.y += (outerRadius - topLeftWidthCssPixelValue) * MathHelper.sin(endAngle);
                CollectionHelper.push(commands, pathCommandBuilder._buildMoveToPathCommand(topLeftPoint.x, topLeftPoint.y));

                var topRightPoint = GeometryFactory.buildPoint(cx, cy);
                topRightPoint.x += (innerRadius + topRightWidthCssPixelValue) * MathHelper.cos(endAngle);
                topRightPoint.y += (innerRadius + topRightWidthCssPixelValue) * MathHelper.sin(endAngle);
                CollectionHelper.push(commands, pathCommandBuilder._buildLineToPathCommand(topRightPoint.x, topRightPoint.y));

                // The control point is the sharp inner corner on the end-angle edge. The quadratic
                // curve therefore bends around that corner and lands on the inner circle at
                // topRightAngle.
                var topRightControlPoint = GeometryFactory.buildPoint(cx, cy);
                topRightControlPoint.x += innerRadius * MathHelper.cos(endAngle);
                topRightControlPoint.y += innerRadius * MathHelper.sin(endAngle);

                var topRightEndPoint = GeometryFactory.buildPoint(cx, cy);
                topRightEndPoint.x += innerRadius * MathHelper.cos(topRightAngle);
                topRightEndPoint.y += innerRadius * MathHelper.sin(topRightAngle);
                CollectionHelper.push(commands, pathCommandBuilder._buildQuadraticCurveToPathCommand(topRightControlPoint.x, topRightControlPoint.y, topRightEndPoint.x, topRightEndPoint.y));

                var innerArcRadius = innerRadius;
                if (innerArcRadius != 0)
                {
                    // Sweeps the inner circle from topRightAngle to bottomRightAngle. The
                    // difference is (topRightHeight + bottomRightHeight - arcLength) / meanRadius,
                    // which is negative and sets the flag to 1 when the two heights together are
                    // less than arcLength. The arc is skipped when innerRadius is 0.
                    var innerAngleDiff = bottomRightAngle - topRightAngle;
                    var isInnerCounterClock = innerAngleDiff < 0 ? 1 : 0;
                    CollectionHelper.push(commands, pathCommandBuilder._buildCanvasArcToPathCommand(innerArcRadius, innerArcRadius, 0, cx, cy, topRightAngle, innerAngleDiff, isInnerCounterClock));
                }

                // The control point is the sharp inner corner on the start-angle edge. The curve
                // ends on that edge at innerRadius plus the bottom-right width.
                var bottomRightControlPoint = GeometryFactory.buildPoint(cx, cy);
                bottomRightControlPoint.x += innerRadius * MathHelper.cos(startAngle);
                bottomRightControlPoint.y += innerRadius * MathHelper.sin(startAngle);

                var bottomRightPoint = GeometryFactory.buildPoint(cx, cy);
                bottomRightPoint.x += (innerRadius + bottomRightWidthCssPixelValue) * MathHelper.cos(startAngle);
                bottomRightPoint.y += (innerRadius + bottomRightWidthCssPixelValue) * MathHelper.sin(startAngle);
                CollectionHelper.push(commands, pathCommandBuilder._buildQuadraticCurveToPathCommand(bottomRightControlPoint.x, bottomRightControlPoint.y, bottomRightPoint.x, bottomRightPoint.y));

                // Runs out along the start-angle edge and stops short of the outer circle by the
                // bottom-left width.
                var bottomLeftPoint = GeometryFactory.buildPoint(cx, cy);
                bottomLeftPoint.x += (outerRadius - bottomLeftWidthCssPixelValue) * MathHelper.cos(startAngle);
                bottomLeftPoint.y += (outerRadius - bottomLeftWidthCssPixelValue) * MathHelper.sin(startAngle);
                CollectionHelper.push(commands, pathCommandBuilder._buildLineToPathCommand(bottomLeftPoint.x, bottomLeftPoint.y));

                // Curves around the sharp outer start-angle corner and lands on the outer circle
                // at bottomLeftAngle.
                var bottomLeftControlPoint = GeometryFactory.buildPoint(cx, cy);
                bottomLeftControlPoint.x += outerRadius * MathHelper.cos(startAngle);
                bottomLeftControlPoint.y += outerRadius * MathHelper.sin(startAngle);

                var bottomLeftEndPoint = GeometryFactory.buildPoint(cx, cy);
                bottomLeftEndPoint.x += outerRadius * MathHelper.cos(bottomLeftAngle);
                bottomLeftEndPoint.y += outerRadius * MathHelper.sin(bottomLeftAngle);
                CollectionHelper.push(commands, pathCommandBuilder._buildQuadraticCurveToPathCommand(bottomLeftControlPoint.x, bottomLeftControlPoint.y, bottomLeftEndPoint.x, bottomLeftEndPoint.y));

                var outerArcRadius = outerRadius;
                if (outerArcRadius != 0)
                {
                    // The outer arc runs forward from bottomLeftAngle to topLeftAngle. The
                    // difference (arcLength - topLeftHeight - bottomLeftHeight) / meanRadius gives
                    // 0.25 in the example, so the flag is 0.
                    var outerAngleDiff = topLeftAngle - bottomLeftAngle;
                    var isOuterCounterClock = outerAngleDiff < 0 ? 1 : 0;
                    CollectionHelper.push(commands, pathCommandBuilder._buildCanvasArcToPathCommand(outerArcRadius, outerArcRadius, 0, cx, cy, bottomLeftAngle, outerAngleDiff, isOuterCounterClock));
                }

                // The final curve bends around the sharp outer end-angle corner back to
                // topLeftPoint, the move-to point. The outline is therefore already closed before
                // the close command.
                var topLeftControlPoint = GeometryFactory.buildPoint(cx, cy);
                topLeftControlPoint.x += outerRadius * MathHelper.cos(endAngle);
                topLeftControlPoint.y += outerRadius * MathHelper.sin(endAngle);
                CollectionHelper.push(commands, pathCommandBuilder._buildQuadraticCurveToPathCommand(topLeftControlPoint.x, topLeftControlPoint.y, topLeftPoint.x, topLeftPoint.y));
                CollectionHelper.push(commands, pathCommandBuilder._buildClosePathCommand());
            }
            return PathFactory._defaultPathBuilder._buildPath(commands);
        }

        /// <summary>
        /// Builds two closed six-point contours in one command list, outer first and then inner,
        /// with no rounding. Both funnels are traced in the same point order: top left, top right,
        /// right neck, right bottom, left bottom, left neck, and back to top left.
        /// </summary>
        public static PathData _buildFunnelRingWithBorderRadius(FunnelShape innerFunnel, FunnelShape outerFunnel)
        {
            var pathCommandBuilder = PathBuilderDefaults._defaultPathCommandBuilder;
            List<PathCommand> commands = new List<PathCommand>();
            CollectionHelper.push(commands, pathCommandBuilder._buildMoveToPathCommand(outerFunnel.leftTop.x, outerFunnel.leftTop.y));
            CollectionHelper.push(commands, pathCommandBuilder._buildLineToPathCommand(outerFunnel.rightTop.x, outerFunnel.rightTop.y));
            CollectionHelper.push(commands, pathCommandBuilder._buildLineToPathCommand(outerFunnel.rightNeck.x, outerFunnel.rightNeck.y));
            CollectionHelper.push(commands, pathCommandBuilder._buildLineToPathCommand(outerFunnel.rightBottom.x, outerFunnel.rightBottom.y));
            CollectionHelper.push(commands, pathCommandBuilder._buildLineToPathCommand(outerFunnel.leftBottom.x, outerFunnel.leftBottom.y));
            CollectionHelper.push(commands, pathCommandBuilder._buildLineToPathCommand(outerFunnel.leftNeck.x, outerFunnel.leftNeck.y));
            // Returning explicitly to leftTop before the close command ends the contour on its own
            // start point.
            CollectionHelper.push(commands, pathCommandBuilder._buildLineToPathCommand(outerFunnel.leftTop.x, outerFunnel.leftTop.y));
            CollectionHelper.push(commands, pathCommandBuilder._buildClosePathCommand());
            // A second move-to starts a separate subpath, so the inner outline is never joined to
            // the outer one by a line.
            CollectionHelper.push(commands, pathCommandBuilder._buildMoveToPathCommand(innerFunnel.leftTop.x, innerFunnel.leftTop.y));
            CollectionHelper.push(commands, pathCommandBuilder._buildLineToPathCommand(innerFunnel.rightTop.x, innerFunnel.rightTop.y));
            CollectionHelper.push(commands, pathCommandBuilder._buildLineToPathCommand(innerFunnel.rightNeck.x, innerFunnel.rightNeck.y));
            CollectionHelper.push(commands, pathCommandBuilder._buildLineToPathCommand(innerFunnel.rightBottom.x, innerFunnel.rightBottom.y));
            CollectionHelper.push(commands, pathCommandBuilder._buildLineToPathCommand(innerFunnel.leftBottom.x, innerFunnel.leftBottom.y));
            CollectionHelper.push(commands, pathCommandBuilder._buildLineToPathCommand(innerFunnel.leftNeck.x, innerFunnel.leftNeck.y));
            CollectionHelper.push(commands, pathCommandBuilder._buildLineToPathCommand(innerFunnel.leftTop.x, innerFunnel.leftTop.y));
            CollectionHelper.push(commands, pathCommandBuilder._buildClosePathCommand());
            // Unlike the other ring methods, this one builds its PathData directly from commands,
            // without parsing concatenated expression strings.
            return PathFactory._defaultPathBuilder._buildPath(commands);
        }
    }
}
