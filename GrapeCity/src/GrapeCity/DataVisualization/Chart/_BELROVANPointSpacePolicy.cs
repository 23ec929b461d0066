/*
 * Insets chart points so that neighbouring points are separated by a configured gap. Treemap
 * rectangles lose half the gap on each side that does not touch their parent. Donut segments have
 * each radial edge moved inward by half the gap: the segment's apex slides along its bisector by d
 * = (space / 2) / sin(sweep / 2), and each arc is trimmed at both ends by the angle from
 * m_calcWidenAngle. The before/after methods convert between a shape and the larger shape whose
 * spaced version it is, and the path builders emit the trimmed outline, optionally with rounded
 * corners. A gap of 0 makes several methods return null or their input unchanged, so callers draw
 * ordinary shapes.
 */
using System.Collections.Generic;
using Functions = GrapeCity.DataVisualization.TypeScript.Functions;
using Math = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart {
    /// <summary>
    /// Holds a single gap width that no method changes after construction; every method derives its
    /// geometry from that value and its arguments.
    /// </summary>
    public class _BELROVANPointSpacePolicy : IPointSpacePolicy {
        /// <summary>
        /// Full gap between two neighbouring points. Methods use half of it because each of the two
        /// neighbours gives up half, so the visible gap totals this value.
        /// </summary>
        private readonly double m_itemSpace;

        public _BELROVANPointSpacePolicy(GrapeCity.DataVisualization.Options.IPointSpacePolicyPluginArgumentsOption option) {
            // A null option gives a gap of 0, which turns spacing off in the donut methods.
            if (option != null) {
                m_itemSpace = option.space;
            } else {
                m_itemSpace = 0;
            }
        }

        public double _getSpace() {
            return m_itemSpace;
        }

        /// <summary>
        /// Shrinks a treemap tile only on the edges it shares with siblings, so outer tiles stay
        /// flush with the parent border while adjacent tiles end up a full gap apart.
        /// </summary>
        public IRectangle _calcTreeMapPointLayoutRectangleWithSpace(IRectangle rect, IRectangle parentRect) {
            // A tile with no parent is returned as the same instance, not a clone.
            if (parentRect == null) {
                return rect;
            }

            var newRect = rect.clone();
            // Example: gap 4 gives halfSpace 2; a tile at left 10 and width 50 inside a parent at
            // left 0 becomes left 12 and width 48.
            var halfSpace = m_itemSpace / 2;
            var parentLeft = parentRect.left;
            var parentTop = parentRect.top;
            var parentRight = parentRect.right;
            var parentBottom = parentRect.bottom;
            // Tolerance for treating an edge as flush with the parent, so a computed edge of
            // 99.999 against a parent edge of 100 is not inset.
            var compareValueForCloseToZero = 0.01;

            // Moving left and shrinking width by the same amount keeps the tile's right side where
            // it was.
            if (!this.m_isAlmostSameNumber(rect.left, parentLeft, compareValueForCloseToZero)) {
                newRect.width -= halfSpace;
                newRect.left += halfSpace;
            }

            if (!this.m_isAlmostSameNumber(newRect.top, parentTop, compareValueForCloseToZero)) {
                newRect.height -= halfSpace;
                newRect.top += halfSpace;
            }

            // Right and bottom edges are inset by shrinking size alone, without moving the origin.
            if (!this.m_isAlmostSameNumber(newRect.right, parentRight, compareValueForCloseToZero)) {
                newRect.width -= halfSpace;
            }

            if (!this.m_isAlmostSameNumber(newRect.bottom, parentBottom, compareValueForCloseToZero)) {
                newRect.height -= halfSpace;
            }

            return newRect;
        }

        /// <summary>
        /// Returns null when the gap is 0, which m_buildDonutSegmentWithBorderRadius takes as a
        /// signal to fall back to unspaced segment builders.
        /// </summary>
        public IPath _buildDonutSegmentWithSpace(double cx, double cy, double radius, double innerRadius, double startAngle, double sweep, GrapeCity.DataVisualization.Options.IBorderRadiusOption borderRadius) {
            if (m_itemSpace == 0) {
                return null;
            }

            if (borderRadius == null) {
                return this.m_buildDonutSegment(cx, cy, radius, innerRadius, startAngle, sweep);
            }

            // Rounded corners are used only if at least one of the two radius groups has a value;
            // a border radius object with both empty gets the plain spaced segment.
            if (!_BorderRadiusExtension._isValueEmpty(borderRadius.horizontalRadius) ||
                !_BorderRadiusExtension._isValueEmpty(borderRadius.verticalRadius)) {
                return this.m_buildDonutSegmentBorderRadius(cx, cy, radius, innerRadius, startAngle, sweep, borderRadius);
            }

            return this.m_buildDonutSegment(cx, cy, radius, innerRadius, startAngle, sweep);
        }

        /// <summary>
        /// Builds two spaced segments sharing a center and angles, one for the inside ring and one
        /// for the outside ring, each through the fallback chain in
        /// m_buildDonutSegmentWithBorderRadius.
        /// </summary>
        public IPath _buildDonutSegmentRingWithSpace(double cx, double cy, double insideRadius, double insideInnerRadius, double outsideRadius, double outsideInnerRadius, double startAngle, double sweep, GrapeCity.DataVisualization.Options.IBorderRadiusOption borderRadius) {
            IPath insidePath = this.m_buildDonutSegmentWithBorderRadius(cx, cy, insideRadius, insideInnerRadius, startAngle, sweep, borderRadius);
            IPath outsidePath = this.m_buildDonutSegmentWithBorderRadius(cx, cy, outsideRadius, outsideInnerRadius, startAngle, sweep, borderRadius);
            string insideExpression =
                _PathCommandUtility._getPathExpression(insidePath, false);
            string outsideExpression =
                _PathCommandUtility._getPathExpression(outsidePath, false);

            // Concatenating the two path expressions and parsing them once yields a single path
            // with two subpaths.
            return _PathBuilder._defaultPathBuilder._buildPathFromExpression(
                insideExpression + outsideExpression
            );
        }

        public IDonutShape _calculateDonutShapeInfoBeforeSpace(
            double shapeCenterX,
            double shapeCenterY,
            double shapeRadius,
            double shapeInnerRadius,
            double shapeStartAngle,
            double shapeSweepAngle) {
            // A zero sweep is excluded here because d divides by sin(sweep / 2).
            if (m_itemSpace == 0 || shapeSweepAngle == 0) {
                return new _DonutShape(
                    new Point(shapeCenterX, shapeCenterY),
                    shapeRadius,
                    shapeInnerRadius,
                    shapeStartAngle,
                    shapeSweepAngle
                );
            }

            // Example: gap 10 and sweep PI/2 give d = 5 / sin(PI/4) ≈ 7.07, so a radius of 100
            // becomes about 107.07.
            double itemHalfSpace = (m_itemSpace / 2) / Math.sin(shapeSweepAngle / 2);
            double newCenterRadius = shapeRadius + itemHalfSpace;
            // An inner radius of 0 stays 0, so a pie segment is not turned into a ring.
            double newInnerRadius = shapeInnerRadius == 0
                    ? 0
                    : shapeInnerRadius + itemHalfSpace;
            // The center moves by d opposite the bisector (angle + PI); passing this result to
            // _calculateDonutShapeInfoAfterSpace with the same gap and sweep moves it back by d
            // and restores the original center and radius.
            var newCenterPoint = new Point(
                shapeCenterX + itemHalfSpace * Math.cos(shapeStartAngle + shapeSweepAngle / 2 + Math.PI),
                shapeCenterY + itemHalfSpace * Math.sin(shapeStartAngle + shapeSweepAngle / 2 + Math.PI)
            );

            return new _DonutShape(
                newCenterPoint,
                newCenterRadius,
                newInnerRadius,
                shapeStartAngle,
                shapeSweepAngle
            );
        }

        public IDonutShape _calculateDonutShapeInfoAfterSpace(
            double viewCenterX,
            double viewCenterY,
            double viewRadius,
            double viewInnerRadius,
            double viewStartAngle,
            double viewSweepAngle) {
            if (m_itemSpace == 0 || viewSweepAngle == 0) {
                return new _DonutShape(
                    new Point(viewCenterX, viewCenterY),
                    viewRadius,
                    viewInnerRadius,
                    viewStartAngle,
                    viewSweepAngle
                );
            }

            // Same d as in the before-space method; with gap 10, sweep PI/2 and radius 100 the
            // drawn radius is about 92.93.
            double itemHalfSpace = (m_itemSpace / 2) / Math.sin(viewSweepAngle / 2);
            double newRadius = viewRadius - itemHalfSpace;
            double newInnerRadius = viewInnerRadius == 0
                    ? 0
                    : viewInnerRadius - itemHalfSpace;
            // The center moves forward along the bisector to the apex where the two inset edges
            // meet.
            var newCenterPoint = new Point(
                viewCenterX + itemHalfSpace * Math.cos(viewStartAngle + viewSweepAngle / 2),
                viewCenterY + itemHalfSpace * Math.sin(viewStartAngle + viewSweepAngle / 2)
            );

            return new _DonutShape(
                newCenterPoint,
                newRadius,
                newInnerRadius,
                viewStartAngle,
                viewSweepAngle
            );
        }

        /// <summary>
        /// Maps a point given in the unspaced segment's polar coordinates onto the inset segment.
        /// Returns null when there is no gap, the arguments are invalid, or the segment is too
        /// small to hold any shape after insetting.
        /// </summary>
        public IPoint _getPointCoordOnDonutShapeWithSpace(
            double pointAngle,
            double pointRadius,
            double cx,
            double cy,
            double radius,
            double innerRadius,
            double startAngle,
            double sweep) {
            if (m_itemSpace == 0) {
                return null;
            }

            if (!this.m_isPointAroundArc(cx, cy, radius, innerRadius, startAngle, sweep)) {
                return null;
            }

            double itemHalfSpace = (m_itemSpace / 2) / Math.sin(sweep / 2);
            // A radius not beyond the apex distance d leaves no area between the apex and the
            // outer arc.
            if (!(radius > itemHalfSpace)) {
                return null;
            }

            // Fraction of the radial span at which the point lies: 0 at the inner radius, 1 at the
            // outer.
            double ratio = (pointRadius - innerRadius) / (radius - innerRadius);
            double widenRadius;
            // When the inner arc lies beyond the apex, the span is unchanged and this equals
            // pointRadius. Otherwise the span is remapped to start at the apex; for example, inner
            // 0, radius 100, d 10 and pointRadius 50 give ratio 0.5 and widenRadius 55.
            if (innerRadius > itemHalfSpace) {
                widenRadius = innerRadius + (radius - innerRadius) * ratio;
            } else {
                widenRadius = itemHalfSpace + (radius - itemHalfSpace) * ratio;
            }

            double widenAngle = this.m_calcWidenAngle(itemHalfSpace, widenRadius, sweep);
            double angle = pointAngle;
            // Only points exactly on the start or end edge (exact equality, no tolerance) are
            // pulled inward by the widen angle; any other angle is kept unchanged.
            if (pointAngle == startAngle) {
                angle = startAngle + widenAngle;
            } else if (pointAngle == startAngle + sweep) {
                angle = startAngle + sweep - widenAngle;
            }

            double x = cx + widenRadius * Math.cos(angle);
            double y = cy + widenRadius * Math.sin(angle);

            return new Point(x, y);
        }

        /**
       * 인자로 받은 값이 유호한 값인지 체크합니다.
       * @param cx 
       * @param cy 
       * @param radius 
       * @param innerRadius 
       * @param startAngle 
       * @param sweep 
       */
        private bool m_isPointAroundArc(double cx,
            double cy,
            double radius,
            double innerRadius,
            double startAngle,
            double sweep) {
            // Rejects NaN in any argument. Infinite values are not checked here.
            if (Functions.isNaN(cx) ||
                Functions.isNaN(cy) ||
                Functions.isNaN(radius) ||
                Functions.isNaN(innerRadius) ||
                Functions.isNaN(startAngle) ||
                Functions.isNaN(sweep))
            {
                return false;
            }

            // The outer radius must be positive and the inner radius non-negative; an inner radius
            // of 0 means a pie segment.
            if (radius <= 0) {
                return false;
            }

            if (innerRadius < 0) {
                return false;
            }

            // A negative sweep passes this check; only a zero sweep is rejected.
            return sweep != 0;
        }

        private bool m_isAlmostSameNumber(
            double firstValue,
            double secondValue,
            double e) {
            // The comparison is strict, so a difference exactly equal to e counts as different.
            if (Math.abs(firstValue - secondValue) < e) {
                return true;
            }

            return false;
        }

        /**
   * Returns the angle by which an edge moved by itemSpace
   * narrows an arc of the given radius at the segment's start.
   */
        private double m_calcWidenAngle(double itemSpace, double arcRadius, double arcAngle) {
            // Triangle of center, apex and the point where the inset edge meets the circle: the
            // angle at the apex is PI - sweep/2, and the law of sines gives the angle at that
            // point, which equals the angular offset from the original edge. Because itemSpace
            // here is d and d·sin(PI - sweep/2) is half the gap, the result is asin(halfGap /
            // arcRadius); for example, gap 10 and radius 100 give asin(0.05) ≈ 0.05 rad.
            double cornerAngle = Math.PI - arcAngle / 2;

            return Math.asin(itemSpace * Math.sin(cornerAngle) / arcRadius);
        }

        /**
   * Returns the new donut segment path with space.
   */
        private IPath m_buildDonutSegment(
            double cx,
            double cy,
            double radius,
            double innerRadius,
            double startAngle,
            double sweep) {
            // Outline: move to the outer arc's trimmed start, arc to its trimmed end, line along
            // the end edge to the inner arc's end or to the apex, arc back along the inner circle,
            // then close along the start edge.
            IPathCommandBuilder builder = _PathCommandBuilder._defaultPathCommandBuilder;
            var commands = new List<IPathCommand>();

            // An invalid or too-small segment yields an empty path rather than null, so callers
            // draw nothing instead of falling back.
            if (!this.m_isPointAroundArc(cx, cy, radius, innerRadius, startAngle, sweep)) {
                return _PathBuilder._defaultPathBuilder._buildPath(commands);
            }

            double itemHalfSpace = (m_itemSpace / 2) / Math.sin(sweep / 2);
            if (!(radius > itemHalfSpace)) {
                return _PathBuilder._defaultPathBuilder._buildPath(commands);
            }

            // An inner arc exists only if the inner circle lies beyond the apex; otherwise the
            // inset edges meet before reaching it and the segment is a wedge with its tip at the
            // apex.
            bool hasInnerArc = innerRadius > 0 && innerRadius > itemHalfSpace;
            double outerWidenAngle = this.m_calcWidenAngle(itemHalfSpace, radius, sweep);
            double innerWidenAngle = hasInnerArc ? this.m_calcWidenAngle(itemHalfSpace, innerRadius, sweep) : 0;
            double outerStartAngle = startAngle + outerWidenAngle;
            // The arc loses the widen angle at both ends; with gap 10, radius 100 and sweep 1 rad
            // the outer sweep is about 1 − 2·0.05 = 0.90 rad.
            double outerSweep = sweep - outerWidenAngle * 2;
            double innerStartAngle = startAngle + innerWidenAngle;
            double innerSweep = sweep - innerWidenAngle * 2;
            // The apex lies on the bisector at distance d from the center.
            double apexX = cx + itemHalfSpace * Math.cos(startAngle + sweep / 2);
            double apexY = cy + itemHalfSpace * Math.sin(startAngle + sweep / 2);
            double outerStartX = cx + radius * Math.cos(outerStartAngle);
            double outerStartY = cy + radius * Math.sin(outerStartAngle);
            double innerEndX = hasInnerArc ? cx + innerRadius * Math.cos(innerStartAngle + innerSweep) : apexX;
            double innerEndY = hasInnerArc ? cy + innerRadius * Math.sin(innerStartAngle + innerSweep) : apexY;

            commands.Add(builder._buildMoveToPathCommand(outerStartX, outerStartY, false, 0, 0));
            commands.Add(builder._buildCanvasArcToPathCommand(
                radius,
                radius,
                0,
                cx,
                cy,
                outerStartAngle,
                outerSweep,
                outerSweep < 0 ? 1 : 0
            ));
            commands.Add(builder._buildLineToPathCommand(innerEndX, innerEndY, false, 0, 0));

            // The inner arc runs from its end angle back to its start with a negated sweep, so the
            // outline is traced in one direction and closes onto the start edge.
            if (hasInnerArc) {
                commands.Add(builder._buildCanvasArcToPathCommand(
                    innerRadius,
                    innerRadius,
                    0,
                    cx,
                    cy,
                    innerStartAngle + innerSweep,
                    -innerSweep,
                    -innerSweep < 0 ? 1 : 0
                ));
            }

            commands.Add(builder._buildClosePathCommand());

            return _PathBuilder._defaultPathBuilder._buildPath(commands);
        }

        /**
   * Returns the new donut segment path with space and rounded corners.
   */
        private IPath m_buildDonutSegmentBorderRadius(
            double cx,
            double cy,
            double radius,
            double innerRadius,
            double startAngle,
            double sweep,
            GrapeCity.DataVisualization.Options.IBorderRadiusOption borderRadius) {
            IPathCommandBuilder builder = _PathCommandBuilder._defaultPathCommandBuilder;
            var commands = new List<IPathCommand>();

            if (!this.m_isPointAroundArc(cx, cy, radius, innerRadius, startAngle, sweep)) {
                return _PathBuilder._defaultPathBuilder._buildPath(commands);
            }

            double itemHalfSpace = (m_itemSpace / 2) / Math.sin(sweep / 2);
            if (!(radius > itemHalfSpace)) {
                return _PathBuilder._defaultPathBuilder._buildPath(commands);
            }

            bool hasInnerArc = innerRadius > 0 && innerRadius > itemHalfSpace;
            double outerWidenAngle = this.m_calcWidenAngle(itemHalfSpace, radius, sweep);
            double innerWidenAngle = hasInnerArc ? this.m_calcWidenAngle(itemHalfSpace, innerRadius, sweep) : 0;

            // Length of a radial side. For a pie it runs from the apex to the outer arc.
            double sideLength = innerRadius == 0 ? radius - itemHalfSpace : radius - innerRadius;
            // Lengths of the trimmed arcs; when there is no inner arc, the outer length stands in
            // for the inner one.
            double outerArcLength = radius * (sweep - 2 * this.m_calcWidenAngle(itemHalfSpace, radius, sweep));
            double innerArcLength = hasInnerArc
                ? innerRadius * (sweep - 2 * this.m_calcWidenAngle(itemHalfSpace, innerRadius, sweep))
                : outerArcLength;

            // A null here also makes _buildDonutSegmentWithSpace return null, so the fallback
            // chain draws the segment another way.
            if (sideLength == 0 || outerArcLength == 0 || innerArcLength == 0) {
                return null;
            }

            // Corners on the outer arc (top-left, bottom-left) are scaled with the outer arc
            // length and those on the inner side (top-right, bottom-right) with the inner arc
            // length. X values are measured along the radial side and Y values along the arc.
            double outerRatio = _BorderRadiusExtension._ratioOfConvertPercentageToPixel(borderRadius, sideLength, outerArcLength);
            double innerRatio = _BorderRadiusExtension._ratioOfConvertPercentageToPixel(borderRadius, sideLength, innerArcLength);
            double topLeftX = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.horizontalRadius.topLeft, sideLength, outerRatio);
            double topLeftY = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.verticalRadius.topLeft, outerArcLength, outerRatio);
            double topRightX = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.horizontalRadius.topRight, sideLength, innerRatio);
            double topRightY = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.verticalRadius.topRight, innerArcLength, innerRatio);
            double bottomRightX = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.horizontalRadius.bottomRight, sideLength, innerRatio);
            double bottomRightY = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.verticalRadius.bottomRight, innerArcLength, innerRatio);
            double bottomLeftX = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.horizontalRadius.bottomLeft, sideLength, outerRatio);
            double bottomLeftY = _BorderRadiusExtension._getCssPixelValueWithRatio(borderRadius.verticalRadius.bottomLeft, outerArcLength, outerRatio);

            // Dividing an arc-length corner size by the radius converts it to an angle. "Top"
            // corners sit at the end edge (startAngle + sweep) and "bottom" corners at the start
            // edge.
            double outerArcEnd = startAngle + sweep - outerWidenAngle - topLeftY / radius;
            double innerArcStart = hasInnerArc
                ? startAngle + sweep - innerWidenAngle - topRightY / innerRadius
                : startAngle + sweep - innerWidenAngle - topRightY / radius;
            double outerArcStart = startAngle + outerWidenAngle + bottomLeftY / radius;
            double innerArcEnd = hasInnerArc
                ? startAngle + innerWidenAngle + bottomRightY / innerRadius
                : startAngle + innerWidenAngle + bottomRightY / radius;
            double apexX = cx + itemHalfSpace * Math.cos(startAngle + sweep / 2);
            double apexY = cy + itemHalfSpace * Math.sin(startAngle + sweep / 2);

            // The path starts on the end edge, topLeftX in from the outer arc, at the angle where
            // the inset edge crosses that smaller radius.
            double startRadius = radius - topLeftX;
            double startPointAngle = startAngle + sweep - this.m_calcWidenAngle(itemHalfSpace, startRadius, sweep);
            double startX = cx + startRadius * Math.cos(startPointAngle);
            double startY = cy + startRadius * Math.sin(startPointAngle);

            commands.Add(builder._buildMoveToPathCommand(startX, startY, false, 0, 0));

            // The end edge runs inward to topRightX beyond the inner radius; for a wedge it runs
            // to the apex.
            double topRightRadius = innerRadius + topRightX;
            double topRightAngle = startAngle + sweep - this.m_calcWidenAngle(itemHalfSpace, topRightRadius, sweep);
            double lineEndX = hasInnerArc ? cx + topRightRadius * Math.cos(topRightAngle) : apexX;
            double lineEndY = hasInnerArc ? cy + topRightRadius * Math.sin(topRightAngle) : apexY;

            commands.Add(builder._buildLineToPathCommand(lineEndX, lineEndY, false, 0, 0));

            // Each rounded corner is a quadratic curve whose control point is the sharp corner of
            // the unrounded inset segment.
            double innerEndCornerAngle = startAngle + sweep - innerWidenAngle;
            double topRightControlX = hasInnerArc ? cx + innerRadius * Math.cos(innerEndCornerAngle) : apexX;
            double topRightControlY = hasInnerArc ? cy + innerRadius * Math.sin(innerEndCornerAngle) : apexY;
            double topRightEndX = hasInnerArc ? cx + innerRadius * Math.cos(innerArcStart) : apexX;
            double topRightEndY = hasInnerArc ? cy + innerRadius * Math.sin(innerArcStart) : apexY;

            // For a wedge, the control and end points both equal the apex, so this curve and the
            // bottom-right one collapse and the tip stays sharp.
            commands.Add(builder._buildQuadraticCurveToPathCommand(topRightControlX, topRightControlY, topRightEndX, topRightEndY, false, 0, 0));

            // The inner arc runs from its end-side point to its start-side point, so its sweep is
            // usually negative and the direction flag becomes 1.
            if (hasInnerArc) {
                double innerSweep = innerArcEnd - innerArcStart;
                commands.Add(builder._buildCanvasArcToPathCommand(
                    innerRadius,
                    innerRadius,
                    0,
                    cx,
                    cy,
                    innerArcStart,
                    innerSweep,
                    innerSweep < 0 ? 1 : 0
                ));
            }

            double innerStartCornerAngle = startAngle + innerWidenAngle;
            double bottomRightControlX = hasInnerArc ? cx + innerRadius * Math.cos(innerStartCornerAngle) : apexX;
            double bottomRightControlY = hasInnerArc ? cy + innerRadius * Math.sin(innerStartCornerAngle) : apexY;
            double bottomRightRadius = innerRadius + bottomRightX;
            double bottomRightAngle = startAngle + this.m_calcWidenAngle(itemHalfSpace, bottomRightRadius, sweep);
            double bottomRightEndX = hasInnerArc ? cx + bottomRightRadius * Math.cos(bottomRightAngle) : apexX;
            double bottomRightEndY = hasInnerArc ? cy + bottomRightRadius * Math.sin(bottomRightAngle) : apexY;

            commands.Add(builder._buildQuadraticCurveToPathCommand(bottomRightControlX, bottomRightControlY, bottomRightEndX, bottomRightEndY, false, 0, 0));

            // The start edge ends bottomLeftX short of the outer arc.
            double bottomLeftRadius = radius - bottomLeftX;
            double bottomLeftAngle = startAngle + this.m_calcWidenAngle(itemHalfSpace, bottomLeftRadius, sweep);
            double bottomLeftPointX = cx + bottomLeftRadius * Math.cos(bottomLeftAngle);
            double bottomLeftPointY = cy + bottomLeftRadius * Math.sin(bottomLeftAngle);

            commands.Add(builder._buildLineToPathCommand(bottomLeftPointX, bottomLeftPointY, false, 0, 0));

            double outerStartCornerAngle = startAngle + outerWidenAngle;
            double bottomLeftControlX = cx + radius * Math.cos(outerStartCornerAngle);
            double bottomLeftControlY = cy + radius * Math.sin(outerStartCornerAngle);
            double outerArcStartX = cx + radius * Math.cos(outerArcStart);
            double outerArcStartY = cy + radius * Math.sin(outerArcStart);

            commands.Add(builder._buildQuadraticCurveToPathCommand(bottomLeftControlX, bottomLeftControlY, outerArcStartX, outerArcStartY, false, 0, 0));

            // Outer arc from the bottom-left rounding to the top-left rounding.
            double outerSweep = outerArcEnd - outerArcStart;

            commands.Add(builder._buildCanvasArcToPathCommand(
                radius,
                radius,
                0,
                cx,
                cy,
                outerArcStart,
                outerSweep,
                outerSweep < 0 ? 1 : 0
            ));

            double outerEndCornerAngle = startAngle + sweep - outerWidenAngle;
            double topLeftControlX = cx + radius * Math.cos(outerEndCornerAngle);
            double topLeftControlY = cy + radius * Math.sin(outerEndCornerAngle);

            // The last curve ends exactly at the starting point, closing the rounded outline.
            commands.Add(builder._buildQuadraticCurveToPathCommand(topLeftControlX, topLeftControlY, startX, startY, false, 0, 0));
            commands.Add(builder._buildClosePathCommand());

            return _PathBuilder._defaultPathBuilder._buildPath(commands);
        }

        /// <summary>
        /// Fallback chain: the spaced segment first, then a rounded unspaced segment, then a plain
        /// donut segment, each used only when the previous one returns null. The empty path from an
        /// invalid spaced segment is not null and ends the chain.
        /// </summary>
        private IPath m_buildDonutSegmentWithBorderRadius(
            double cx,
            double cy,
            double radius,
            double innerRadius,
            double startAngle,
            double angle,
            GrapeCity.DataVisualization.Options.IBorderRadiusOption borderRadius) {
            IPath path = _buildDonutSegmentWithSpace(
                cx,
                cy,
                radius,
                innerRadius,
                startAngle,
                angle,
                borderRadius
            );

            if (path == null) {
                path = _PathUtility._buildDonutSegmentWithBorderRadius(
                    cx,
                    cy,
                    radius,
                    innerRadius,
                    startAngle,
                    angle,
                    borderRadius
                );
            }

            if (path == null) {
                path = _PathBuilder._defaultPathBuilder._buildDonutSegment(
                    cx,
                    cy,
                    radius,
                    innerRadius,
                    startAngle,
                    angle
                );
            }

            return path;
        }
    }
}
