/*
 * Adds a set gap between chart points. Tree map cells shrink by half the gap on each side that is
 * not on the parent's edge. Donut and pie slices are cut so their two straight edges run parallel
 * to the slice's radial bounds, moved inward by half the gap. Those moved edges meet at an apex on
 * the slice bisector, at distance space / 2 / sin(sweep / 2) from the center, and most donut
 * methods work from that distance. When there is no gap or the rounded shape has no size,
 * _buildDonutSegmentWithSpace returns null and _buildDonutSegmentWithFallback tries plainer
 * builders in turn.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Holds one gap width, fixed at construction, and derives every tree map and donut adjustment
    /// from it.
    /// </summary>
    public class _BELROVANPointSpacePolicy : IPointSpacePolicy
    {
        /// <summary>
        /// Full gap between neighbouring points. A value of zero turns off all donut spacing: the
        /// builders return null and the shape transforms return their input unchanged.
        /// </summary>
        private readonly double _space;

        public _BELROVANPointSpacePolicy(IPointSpacePolicyPluginArgumentsOption option)
        {
            // A missing option gives a gap of zero rather than failing.
            this._space = option == null ? 0 : option.space;
        }

        public double _getSpace()
        {
            return this._space;
        }

        /// <summary>
        /// Insets a tree map cell by half the gap on each side that does not touch the matching
        /// edge of its parent. Two neighbours that share an edge each give up half, so together
        /// they leave the full gap, while edges on the parent's border stay flush. Example: space 4
        /// gives d = 2; a cell at left 0 in a parent at left 0 keeps its left, but with right 50 in
        /// a parent ending at 100 it loses 2 of width. With no parent, the same rect object is
        /// returned, not a copy.
        /// </summary>
        public IRectangle _calcTreeMapPointLayoutRectangleWithSpace(IRectangle rect, IRectangle parentRect)
        {
            if (null != (parentRect))
            {
                // Works on a clone so the caller's rectangle is not changed.
                var tempRect = rect.clone();
                var d = this._space / 2;
                var l = parentRect.left;
                var t = parentRect.top;
                var r = parentRect.right;
                var b = parentRect.bottom;
                // Edges count as touching within 0.01, so small floating point drift does not add
                // a gap on the parent border.
                var eps = 0.01;
                // Moving the left edge right needs both a width cut and a left shift, so the right
                // edge stays where it was.
                if (!this._isNear(rect.left, l, eps))
                {
                    tempRect.width -= d;
                    tempRect.left += d;
                }
                if (!this._isNear(tempRect.top, t, eps))
                {
                    tempRect.height -= d;
                    tempRect.top += d;
                }
                // Only the width shrinks here, pulling the right edge in while the left stays put;
                // the bottom check below does the same for height.
                if (!this._isNear(tempRect.right, r, eps))
                {
                    tempRect.width -= d;
                }
                if (!this._isNear(tempRect.bottom, b, eps))
                {
                    tempRect.height -= d;
                }
                return tempRect;
            }

            return rect;
        }

        /// <summary>
        /// Picks the slice path builder for a spaced slice. It returns null when the gap is zero,
        /// so callers can fall back to an unspaced builder. The rounded-corner builder is used only
        /// when a border radius is given with a non-empty horizontal or vertical part.
        /// </summary>
        public IPath _buildDonutSegmentWithSpace(double cx, double cy, double radius, double innerRadius, double startAngle, double sweep, IBorderRadiusOption borderRadius)
        {
            if (this._space == 0)
            {
                return null;
            }

            if (borderRadius != null && (!_BorderRadiusExtension._isValueEmpty(borderRadius.horizontalRadius) || !_BorderRadiusExtension._isValueEmpty(borderRadius.verticalRadius)))
            {
                return this._buildDonutSegmentWithBorderRadius(cx, cy, radius, innerRadius, startAngle, sweep, borderRadius);
            }

            return this._buildDonutSegment(cx, cy, radius, innerRadius, startAngle, sweep);
        }

        /// <summary>
        /// Builds the inside and outside slices on their own, each with the fallback chain. It then
        /// joins their path expressions into one path, so both rings are drawn as a single shape.
        /// </summary>
        public IPath _buildDonutSegmentRingWithSpace(double cx, double cy, double insideRadius, double insideInnerRadius, double outsideRadius, double outsideInnerRadius, double startAngle, double sweep, IBorderRadiusOption borderRadius)
        {
            var insideDonut = this._buildDonutSegmentWithFallback(cx, cy, insideRadius, insideInnerRadius, startAngle, sweep, borderRadius);
            var outsideDonut = this._buildDonutSegmentWithFallback(cx, cy, outsideRadius, outsideInnerRadius, startAngle, sweep, borderRadius);
            var insidePathExpression = _PathCommandUtility._getPathExpression(insideDonut, false);
            var outsidePathExpression = _PathCommandUtility._getPathExpression(outsideDonut, false);
            return _PathBuilder._defaultPathBuilder._buildPathFromExpression(insidePathExpression + outsidePathExpression);
        }

        /// <summary>
        /// Grows a slice so that, once the gap is cut out, its visible part matches the given
        /// shape; _calculateDonutShapeInfoAfterSpace reverses it for the same sweep. Radii grow by
        /// the apex distance and the center moves that far against the bisector, the opposite of
        /// the apex direction. Example: space 10, sweep pi/2 gives 5 / sin(pi/4), about 7.07. A
        /// zero inner radius stays zero, so a pie stays a pie.
        /// </summary>
        public IDonutShape _calculateDonutShapeInfoBeforeSpace(double shapeCenterX, double shapeCenterY, double shapeRadius, double shapeInnerRadius, double shapeStartAngle, double shapeSweepAngle)
        {
            // With no gap or no sweep, the apex distance would be zero or divide by sin(0), so the
            // shape is passed through.
            if (this._space == 0 || shapeSweepAngle == 0)
            {
                return new _DonutShape(new Point(shapeCenterX, shapeCenterY), shapeRadius, shapeInnerRadius, shapeStartAngle, shapeSweepAngle);
            }

            var outsideSpaceRadius = this._space / 2.0 / Math.sin(shapeSweepAngle / 2);
            var distanceToCenter = shapeRadius + outsideSpaceRadius;
            var newRadius = distanceToCenter;
            var newInnerRadius = shapeInnerRadius == 0 ? 0 : shapeInnerRadius + outsideSpaceRadius;
            var newStartAngle = shapeStartAngle;
            var newSweepAngle = shapeSweepAngle;
            var newShapeCenterX = shapeCenterX + outsideSpaceRadius * Math.cos(shapeStartAngle + shapeSweepAngle / 2 + Math.PI);
            var newShapeCenterY = shapeCenterY + outsideSpaceRadius * Math.sin(shapeStartAngle + shapeSweepAngle / 2 + Math.PI);
            return new _DonutShape(new Point(newShapeCenterX, newShapeCenterY), newRadius, newInnerRadius, newStartAngle, newSweepAngle);
        }

        /// <summary>
        /// Shrinks radii by the apex distance and moves the center that far along the bisector
        /// toward the apex. This is the inverse of _calculateDonutShapeInfoBeforeSpace for the same
        /// sweep, and a zero inner radius is kept at zero.
        /// </summary>
        public IDonutShape _calculateDonutShapeInfoAfterSpace(double viewCenterX, double viewCenterY, double viewRadius, double viewInnerRadius, double viewStartAngle, double viewSweepAngle)
        {
            if (this._space == 0 || viewSweepAngle == 0)
            {
                return new _DonutShape(new Point(viewCenterX, viewCenterY), viewRadius, viewInnerRadius, viewStartAngle, viewSweepAngle);
            }

            var outsideSpaceRadius = this._space / 2.0 / Math.sin(viewSweepAngle / 2);
            var distanceToCenter = viewRadius - outsideSpaceRadius;
            var newRadius = distanceToCenter;
            var newInnerRadius = viewInnerRadius == 0 ? 0 : viewInnerRadius - outsideSpaceRadius;
            var newStartAngle = viewStartAngle;
            var newSweepAngle = viewSweepAngle;
            var newViewCenterX = viewCenterX + outsideSpaceRadius * Math.cos(viewStartAngle + viewSweepAngle / 2);
            var newViewCenterY = viewCenterY + outsideSpaceRadius * Math.sin(viewStartAngle + viewSweepAngle / 2);
            return new _DonutShape(new Point(newViewCenterX, newViewCenterY), newRadius, newInnerRadius, newStartAngle, newSweepAngle);
        }

        /// <summary>
        /// Maps a point given in the unspaced slice onto the spaced slice. The radius is scaled
        /// from [innerRadius, radius] onto [max(innerRadius, apex distance), radius], so labels
        /// stay inside the cut shape. A point lying exactly on a straight edge has its angle moved
        /// inward onto the offset edge. The result is null when there is no gap, the segment is
        /// invalid, or the outer radius does not reach past the apex.
        /// </summary>
        public IPoint _getPointCoordOnDonutShapeWithSpace(double pointAngle, double pointRadius, double cx, double cy, double radius, double innerRadius, double startAngle, double sweep)
        {
            if (this._space == 0)
            {
                return null;
            }

            if (!this._isValidDonutSegment(cx, cy, radius, innerRadius, startAngle, sweep))
            {
                return null;
            }

            var outsideSpaceRadius = this._space / 2.0 / Math.sin(sweep / 2);
            // If the apex sits at or beyond the outer circle, the offset edges meet outside the
            // slice and nothing is left to place a point on.
            if (!(radius > outsideSpaceRadius))
            {
                return null;
            }

            double newRadius;
            var ratio = (pointRadius - innerRadius) / (radius - innerRadius);
            // When the inner circle lies beyond the apex, the inner radius is the lower bound;
            // otherwise the shape narrows to the apex, which becomes the lower bound.
            if (innerRadius > outsideSpaceRadius)
            {
                newRadius = innerRadius + (radius - innerRadius) * ratio;
            }
            else
            {
                newRadius = outsideSpaceRadius + (radius - outsideSpaceRadius) * ratio;
            }

            var angleOffset = this._getAngleOffset(outsideSpaceRadius, newRadius, sweep);
            var angle = pointAngle;
            // Exact equality is tested, so only points placed exactly on a start or end edge are
            // moved onto the offset edge.
            if (pointAngle == startAngle)
            {
                angle = startAngle + angleOffset;
            }
            else if (pointAngle == startAngle + sweep)
            {
                angle = startAngle + sweep - angleOffset;
            }

            var pointCoordX = cx + newRadius * Math.cos(angle);
            var pointCoordY = cy + newRadius * Math.sin(angle);
            return new Point(pointCoordX, pointCoordY);
        }

        /// <summary>
        /// Rejects a segment if any value is NaN, the outer radius is not positive, the inner
        /// radius is negative, or the sweep is zero. Checking sweep first also keeps callers from
        /// dividing by sin(0) when they find the apex distance.
        /// </summary>
        private bool _isValidDonutSegment(double cx, double cy, double radius, double innerRadius, double startAngle, double sweep)
        {
            if ((Functions.isNaN(cx)) || ((Functions.isNaN(cy)) || ((Functions.isNaN(radius)) || ((Functions.isNaN(innerRadius)) || ((Functions.isNaN(startAngle)) || ((Functions.isNaN(sweep))))))))
            {
                return false;
            }
            if (radius <= 0)
            {
                return false;
            }
            if (innerRadius < 0)
            {
                return false;
            }
            return sweep != 0;
        }

        private bool _isNear(double a, double b, double eps)
        {
            return Math.abs(a - b) < eps;
        }

        /// <summary>
        /// Returns the angle, measured from the nearest radial bound, at which an edge offset by
        /// half the gap crosses a circle of the given radius. In the triangle center–apex–crossing,
        /// the apex angle is pi - sweep / 2. The law of sines then gives this asin, which reduces
        /// to asin(space / 2 / radius) because spaceRadius * sin(sweep / 2) is half the gap.
        /// Example: space 10, radius 100 gives asin(0.05), about 0.05 radians.
        /// </summary>
        private double _getAngleOffset(double spaceRadius, double radius, double sweep)
        {
            var newCurve = Math.PI - sweep / 2;
            return Math.asin(spaceRadius * Math.sin(newCurve) / radius);
        }

        /// <summary>
        /// Builds the sharp-cornered spaced slice. It starts at the outer arc's start, arcs across
        /// the shortened outer sweep, and draws a line to the inner arc's end, or to the apex when
        /// there is no usable inner circle. It then arcs back along the inner circle and closes.
        /// Invalid segments give an empty path rather than null, so callers do not fall back in
        /// that case.
        /// </summary>
        private IPath _buildDonutSegment(double cx, double cy, double radius, double innerRadius, double startAngle, double sweep)
        {
            var commandBuilder = _PathCommandBuilder._defaultPathCommandBuilder;
            var commands = new List<IPathCommand>();
            if (!this._isValidDonutSegment(cx, cy, radius, innerRadius, startAngle, sweep))
            {
                return _PathBuilder._defaultPathBuilder._buildPath(commands);
            }

            var outsideSpaceRadius = this._space / 2.0 / Math.sin(sweep / 2);
            if (!(radius > outsideSpaceRadius))
            {
                return _PathBuilder._defaultPathBuilder._buildPath(commands);
            }

            // An inner circle inside the apex distance is never reached by the offset edges, so
            // the slice becomes a wedge ending at the apex.
            var hasInner = innerRadius > 0 && innerRadius > outsideSpaceRadius;
            var outerAngle = this._getAngleOffset(outsideSpaceRadius, radius, sweep);
            var innerAngle = hasInner ? this._getAngleOffset(outsideSpaceRadius, innerRadius, sweep) : 0;
            var outerStartAngle = startAngle + outerAngle;
            // The arc loses the offset at both ends; the inner arc is trimmed the same way with
            // its own, larger offset.
            var outerSweepAngle = sweep - outerAngle * 2;
            var innerStartAngle = startAngle + innerAngle;
            var innerSweepAngle = sweep - innerAngle * 2;
            var apexX = cx + outsideSpaceRadius * Math.cos(startAngle + sweep / 2);
            var apexY = cy + outsideSpaceRadius * Math.sin(startAngle + sweep / 2);
            var x1 = cx + radius * Math.cos(outerStartAngle);
            var y1 = cy + radius * Math.sin(outerStartAngle);
            var x2 = hasInner ? cx + innerRadius * Math.cos(innerStartAngle + innerSweepAngle) : apexX;
            var y2 = hasInner ? cy + innerRadius * Math.sin(innerStartAngle + innerSweepAngle) : apexY;

            ArrayExtension.push<IPathCommand>(commands, new IPathCommand[]{commandBuilder._buildMoveToPathCommand(x1, y1, false, 0, 0)});
            // The flag passed is 1 for a negative sweep and 0 otherwise, so the arc is drawn in
            // the direction of the sweep sign.
            var clockwise = outerSweepAngle < 0 ? 1 : 0;
            ArrayExtension.push<IPathCommand>(commands, new IPathCommand[]{commandBuilder._buildCanvasArcToPathCommand(radius, radius, 0, cx, cy, outerStartAngle, outerSweepAngle, clockwise)});
            ArrayExtension.push<IPathCommand>(commands, new IPathCommand[]{commandBuilder._buildLineToPathCommand(x2, y2, false, 0, 0)});
            if (hasInner)
            {
                var innerClockwise = -innerSweepAngle < 0 ? 1 : 0;
                // The inner arc runs from the end angle back to the start, the reverse of the
                // outer arc, so the outline stays a single closed loop.
                ArrayExtension.push<IPathCommand>(commands, new IPathCommand[]{commandBuilder._buildCanvasArcToPathCommand(innerRadius, innerRadius, 0, cx, cy, innerStartAngle + innerSweepAngle, -innerSweepAngle, innerClockwise)});
            }
            ArrayExtension.push<IPathCommand>(commands, new IPathCommand[]{commandBuilder._buildClosePathCommand()});
            return _PathBuilder._defaultPathBuilder._buildPath(commands);
        }

        /// <summary>
        /// Builds a spaced slice with rounded corners. Horizontal radii are measured along the
        /// radial edges (thickness) and vertical radii along the arcs (arc lengths). topLeft and
        /// bottomLeft are the outer corners at the end and start angles; topRight and bottomRight
        /// are the inner ones. Each corner is a quadratic curve whose control point is the sharp
        /// corner. It returns null when thickness or an arc length is zero, which makes
        /// _buildDonutSegmentWithFallback try another builder.
        /// </summary>
        private IPath _buildDonutSegmentWithBorderRadius(double cx, double cy, double radius, double innerRadius, double startAngle, double sweep, IBorderRadiusOption borderRadius)
        {
            var commandBuilder = _PathCommandBuilder._defaultPathCommandBuilder;
            var commands = new List<IPathCommand>();
            if (!this._isValidDonutSegment(cx, cy, radius, innerRadius, startAngle, sweep))
            {
                return _PathBuilder._defaultPathBuilder._buildPath(commands);
            }

            var outsideSpaceRadius = this._space / 2.0 / Math.sin(sweep / 2);
            if (!(radius > outsideSpaceRadius))
            {
                return _PathBuilder._defaultPathBuilder._buildPath(commands);
            }

            var hasInner = innerRadius > 0 && innerRadius > outsideSpaceRadius;
            var outerAngle = this._getAngleOffset(outsideSpaceRadius, radius, sweep);
            var innerAngle = hasInner ? this._getAngleOffset(outsideSpaceRadius, innerRadius, sweep) : 0;
            // For a pie (inner radius zero), the radial edge runs from the apex to the outer
            // circle, so thickness is measured from the apex.
            var thickness = innerRadius == 0 ? radius - outsideSpaceRadius : radius - innerRadius;
            var outerLength = radius * (sweep - 2 * outerAngle);
            // Without a usable inner circle, the outer length is used again so that the inner
            // corner values still have a nonzero base.
            var innerLength = hasInner ? innerRadius * (sweep - 2 * innerAngle) : outerLength;
            if (thickness == 0 || outerLength == 0 || innerLength == 0)
            {
                return null;
            }

            // Separate ratios are taken for the outer and inner arcs because their lengths differ
            // while the thickness is shared.
            var outerRatio = _BorderRadiusExtension._ratioOfConvertPercentageToPixel(borderRadius, thickness, outerLength);
            var innerRatio = _BorderRadiusExtension._ratioOfConvertPercentageToPixel(borderRadius, thickness, innerLength);
            var topLeftOuterX = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.horizontalRadius.topLeft, thickness, outerRatio);
            var topLeftOuterY = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.verticalRadius.topLeft, outerLength, outerRatio);
            var topRightInnerX = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.horizontalRadius.topRight, thickness, innerRatio);
            var topRightInnerY = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.verticalRadius.topRight, innerLength, innerRatio);
            var bottomRightInnerX = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.horizontalRadius.bottomRight, thickness, innerRatio);
            var bottomRightInnerY = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.verticalRadius.bottomRight, innerLength, innerRatio);
            var bottomLeftOuterX = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.horizontalRadius.bottomLeft, thickness, outerRatio);
            var bottomLeftOuterY = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.verticalRadius.bottomLeft, outerLength, outerRatio);

            // Corner sizes along the arc are lengths, so dividing by the radius turns them into
            // angles (s = r theta) and trims the arc ends past the rounded corners.
            var outerArcEnd = startAngle + sweep - outerAngle - topLeftOuterY / radius;
            var innerArcStart = startAngle + sweep - innerAngle - topRightInnerY / (hasInner ? innerRadius : radius);
            var outerArcStart = startAngle + outerAngle + bottomLeftOuterY / radius;
            var innerArcEnd = startAngle + innerAngle + bottomRightInnerY / (hasInner ? innerRadius : radius);
            var apexX = cx + outsideSpaceRadius * Math.cos(startAngle + sweep / 2);
            var apexY = cy + outsideSpaceRadius * Math.sin(startAngle + sweep / 2);

            // The outline starts on the end edge, the topLeft radius in from the outer circle. The
            // end offset at that radius keeps the point on the offset edge, not the radial bound.
            var startRadius = radius - topLeftOuterX;
            var startPointAngle = startAngle + sweep - this._getAngleOffset(outsideSpaceRadius, startRadius, sweep);
            var startX = cx + startRadius * Math.cos(startPointAngle);
            var startY = cy + startRadius * Math.sin(startPointAngle);
            ArrayExtension.push<IPathCommand>(commands, new IPathCommand[]{commandBuilder._buildMoveToPathCommand(startX, startY, false, 0, 0)});

            var topRightRadius = innerRadius + topRightInnerX;
            var topRightAngle = startAngle + sweep - this._getAngleOffset(outsideSpaceRadius, topRightRadius, sweep);
            var topRightX = hasInner ? cx + topRightRadius * Math.cos(topRightAngle) : apexX;
            var topRightY = hasInner ? cy + topRightRadius * Math.sin(topRightAngle) : apexY;
            // Runs down the end edge to just outside the inner corner, or straight to the apex for
            // a wedge.
            ArrayExtension.push<IPathCommand>(commands, new IPathCommand[]{commandBuilder._buildLineToPathCommand(topRightX, topRightY, false, 0, 0)});

            var innerEndCornerAngle = startAngle + sweep - innerAngle;
            var innerEndCornerX = hasInner ? cx + innerRadius * Math.cos(innerEndCornerAngle) : apexX;
            var innerEndCornerY = hasInner ? cy + innerRadius * Math.sin(innerEndCornerAngle) : apexY;
            var innerArcStartX = hasInner ? cx + innerRadius * Math.cos(innerArcStart) : apexX;
            var innerArcStartY = hasInner ? cy + innerRadius * Math.sin(innerArcStart) : apexY;
            // Rounds the inner end corner. For a wedge, all three points are the apex, so the
            // curve has no length.
            ArrayExtension.push<IPathCommand>(commands, new IPathCommand[]{commandBuilder._buildQuadraticCurveToPathCommand(innerEndCornerX, innerEndCornerY, innerArcStartX, innerArcStartY, false, 0, 0)});

            if (hasInner)
            {
                var innerSweep = innerArcEnd - innerArcStart;
                // The inner arc goes from the end side back toward the start side, so its sweep
                // usually has the sign opposite to the slice's.
                ArrayExtension.push<IPathCommand>(commands, new IPathCommand[]{commandBuilder._buildCanvasArcToPathCommand(innerRadius, innerRadius, 0, cx, cy, innerArcStart, innerSweep, innerSweep < 0 ? 1 : 0)});
            }

            var innerStartCornerAngle = startAngle + innerAngle;
            var innerStartCornerX = hasInner ? cx + innerRadius * Math.cos(innerStartCornerAngle) : apexX;
            var innerStartCornerY = hasInner ? cy + innerRadius * Math.sin(innerStartCornerAngle) : apexY;
            var bottomRightRadius = innerRadius + bottomRightInnerX;
            var bottomRightAngle = startAngle + this._getAngleOffset(outsideSpaceRadius, bottomRightRadius, sweep);
            var bottomRightX = hasInner ? cx + bottomRightRadius * Math.cos(bottomRightAngle) : apexX;
            var bottomRightY = hasInner ? cy + bottomRightRadius * Math.sin(bottomRightAngle) : apexY;
            // Rounds the inner start corner and lands on the start edge, the bottomRight radius
            // out from the inner circle.
            ArrayExtension.push<IPathCommand>(commands, new IPathCommand[]{commandBuilder._buildQuadraticCurveToPathCommand(innerStartCornerX, innerStartCornerY, bottomRightX, bottomRightY, false, 0, 0)});

            var bottomLeftRadius = radius - bottomLeftOuterX;
            var bottomLeftAngle = startAngle + this._getAngleOffset(outsideSpaceRadius, bottomLeftRadius, sweep);
            var bottomLeftX = cx + bottomLeftRadius * Math.cos(bottomLeftAngle);
            var bottomLeftY = cy + bottomLeftRadius * Math.sin(bottomLeftAngle);
            // Runs up the start edge to just inside the outer start corner.
            ArrayExtension.push<IPathCommand>(commands, new IPathCommand[]{commandBuilder._buildLineToPathCommand(bottomLeftX, bottomLeftY, false, 0, 0)});

            var outerStartCornerAngle = startAngle + outerAngle;
            var outerStartCornerX = cx + radius * Math.cos(outerStartCornerAngle);
            var outerStartCornerY = cy + radius * Math.sin(outerStartCornerAngle);
            var outerArcStartX = cx + radius * Math.cos(outerArcStart);
            var outerArcStartY = cy + radius * Math.sin(outerArcStart);
            // Rounds the outer start corner onto the trimmed outer arc.
            ArrayExtension.push<IPathCommand>(commands, new IPathCommand[]{commandBuilder._buildQuadraticCurveToPathCommand(outerStartCornerX, outerStartCornerY, outerArcStartX, outerArcStartY, false, 0, 0)});

            var outerSweep = outerArcEnd - outerArcStart;
            ArrayExtension.push<IPathCommand>(commands, new IPathCommand[]{commandBuilder._buildCanvasArcToPathCommand(radius, radius, 0, cx, cy, outerArcStart, outerSweep, outerSweep < 0 ? 1 : 0)});

            var outerEndCornerAngle = startAngle + sweep - outerAngle;
            var outerEndCornerX = cx + radius * Math.cos(outerEndCornerAngle);
            var outerEndCornerY = cy + radius * Math.sin(outerEndCornerAngle);
            // Rounds the outer end corner back to the first point, closing the outline where it
            // began.
            ArrayExtension.push<IPathCommand>(commands, new IPathCommand[]{commandBuilder._buildQuadraticCurveToPathCommand(outerEndCornerX, outerEndCornerY, startX, startY, false, 0, 0)});
            ArrayExtension.push<IPathCommand>(commands, new IPathCommand[]{commandBuilder._buildClosePathCommand()});
            return _PathBuilder._defaultPathBuilder._buildPath(commands);
        }

        /// <summary>
        /// Tries three builders in order and stops at the first non-null result: the spaced
        /// builder, then the shared border-radius builder, then the default plain builder. A zero
        /// gap or a rounded slice with no size still yields some shape.
        /// </summary>
        private IPath _buildDonutSegmentWithFallback(double cx, double cy, double radius, double innerRadius, double startAngle, double sweep, IBorderRadiusOption borderRadius)
        {
            var path = this._buildDonutSegmentWithSpace(cx, cy, radius, innerRadius, startAngle, sweep, borderRadius);
            if (path == null)
            {
                path = _PathUtility._buildDonutSegmentWithBorderRadius(cx, cy, radius, innerRadius, startAngle, sweep, borderRadius);
            }
            if (path == null)
            {
                path = _PathBuilder._defaultPathBuilder._buildDonutSegment(cx, cy, radius, innerRadius, startAngle, sweep);
            }
            return path;
        }
    }
}
