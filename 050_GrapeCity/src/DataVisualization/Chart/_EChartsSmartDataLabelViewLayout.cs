/*
 * Lays out pie or donut-style data labels on a radial bar plot, each joined to its slice by a
 * three-point leader line (start, elbow, end). Labels are first filtered and given fresh overlap
 * flags, then get line points from the slice geometry and a rectangle placed beside the line end.
 * They are then stacked per side so they stay inside the plot rectangle, with the elbows moved to
 * match, and optionally hidden where they still collide. The plot center and the radius read at
 * construction are shared by every step, and each step relies on line points written by the one
 * before it.
 */
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
/** @ignore */
public class _EChartsSmartDataLabelViewLayout : IPlotDataLabelViewListLayoutPolicy
    {
        /// <summary>
        /// Radial length added to maxRadius to put each elbow outside the slices; defaults to 15
        /// when the option has no connecting line.
        /// </summary>
        private readonly double connectingLineLength;
        /// <summary>
        /// Length of the horizontal segment from elbow to end point, also 15 by default.
        /// </summary>
        private readonly double connectingLineLength2;
        private readonly bool hideOverlap;
        private readonly IPoint center;
        private readonly double maxRadius;
        private readonly IBarCartesianPlotView plotView;

        public _EChartsSmartDataLabelViewLayout(IBarCartesianPlotView plotView, GrapeCity.DataVisualization.Options.IBelrovanRadialPlotSmartDataLabelOption option)
        {
            connectingLineLength = option.connectingLine != null ? option.connectingLine.length : 15;
            connectingLineLength2 = option.connectingLine != null ? option.connectingLine.length2 : 15;
            hideOverlap = option.hideOverlap;
            this.center = plotView._getCenter();
            this.maxRadius = this.getMaxRadius(plotView);
            this.plotView = plotView;
        }

        /// <summary>
        /// Points at or right of the center x count as right side, and so do points less than 0.01
        /// to its left.
        /// </summary>
        private bool isRightSide(IPoint point)
        {
            if (point.x >= this.center.x)
            {
                return true;
            }
            if (this.center.x - point.x < 0.01)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// With no point space policy, every radial point view's radius is folded into the result
        /// through Math.b, starting from 0; otherwise only the first point view's radius is read.
        /// </summary>
        private double getMaxRadius(IBarCartesianPlotView view)
        {
            var radius = 0.0;
            if (view._getPointSpacePolicy() == null)
            {
                foreach (var pointView in view._getCartesianPointViews())
                {
                    if (pointView is IBarRadialCartesianPointView)
                    {
                        radius = GrapeCity.DataVisualization.TypeScript.Math.b(radius, (pointView as IBarRadialCartesianPointView)._getRadius());
                    }
                }
            }
            else
            {
                radius = ((view._getCartesianPointViews()[0] as IBarRadialCartesianPointView)._getRadius());
            }
            return radius;
        }

        /// <summary>
        /// The order of steps matters: line points must exist before labels are placed, and
        /// arrangement reads those rectangles. Overlap hiding runs last so it sees final positions.
        /// With no plot center nothing is laid out.
        /// </summary>
        public void _layoutDataLabelViewList(IRender render, List<IDataLabelView> labels, IRenderContext context)
        {
            if (this.center == null)
            {
                return;
            }
            var chartsLabels = this.filterLabels(labels);
            this.resetOverlap(chartsLabels);
            var placedLabels = this.placeLabels(render, context, chartsLabels);
            this.arrangeLabels(render, context, placedLabels);
            if (hideOverlap)
            {
                this.hideOverlappedLabels(placedLabels);
            }
        }

        /// <summary>
        /// Labels of any other view type are dropped and never positioned by this layout.
        /// </summary>
        private List<IEChartsDataLabelView> filterLabels(List<IDataLabelView> labels)
        {
            var result = new List<IEChartsDataLabelView>();
            foreach (var label in labels)
            {
                if (label is IEChartsDataLabelView)
                {
                    result.push(label as IEChartsDataLabelView);
                }
            }
            return result;
        }

        /// <summary>
        /// Clears flags from an earlier pass so hideOverlappedLabels starts fresh.
        /// </summary>
        private void resetOverlap(List<IEChartsDataLabelView> labels)
        {
            foreach (var label in labels)
            {
                label._setOverlap(false);
            }
        }

        /// <summary>
        /// Greedy pass in list order: an earlier visible label wins, and any later visible label
        /// intersecting it is flagged. Labels already flagged are never used to flag others.
        /// </summary>
        private void hideOverlappedLabels(List<IEChartsDataLabelView> labels)
        {
            for (var i = 0; i < labels.Count; i++)
            {
                if (labels[i]._getOverlap())
                {
                    continue;
                }
                for (var j = i + 1; j < labels.Count; j++)
                {
                    if (labels[j]._getOverlap())
                    {
                        continue;
                    }
                    if (labels[i]._getRectangle().intersectsWith(labels[j]._getRectangle()))
                    {
                        labels[j]._setOverlap(true);
                    }
                }
            }
        }

        /// <summary>
        /// Labels without a radial bar point view are skipped; only the returned labels are
        /// arranged and checked for overlap.
        /// </summary>
        private List<IEChartsDataLabelView> placeLabels(IRender render, IRenderContext context, List<IEChartsDataLabelView> labels)
        {
            var result = new List<IEChartsDataLabelView>();
            foreach (var label in labels)
            {
                var pointView = label._radialBarPointView();
                if (pointView == null) continue;
                result.push(label);
                this.calculateLinePoints(label, pointView);
                this.placeLabel(render, context, label);
            }
            return result;
        }

        /// <summary>
        /// The leader line leaves the slice's outer edge at its middle angle. Example: start angle
        /// 0 and sweep 1 give angle 0.5 radians. The elbow lies on a circle of radius maxRadius
        /// plus connectingLineLength around the plot center, and the end runs horizontally outward
        /// by connectingLineLength2.
        /// </summary>
        private void calculateLinePoints(IEChartsDataLabelView label, IBarRadialCartesianPointView pointView)
        {
            var shape = pointView._calculateDonutShapeInfo(pointView._getCenter().x, pointView._getCenter().y, pointView._getRadius(), pointView._getInnerRadius(), pointView._getStartAngle(), pointView._getSweep());
            var angle = shape.startAngle + shape.sweepAngle / 2;
            var shapeCenter = shape.center;
            var shapeRadius = shape.radius;
            var start = new Point(shapeCenter.x + GrapeCity.DataVisualization.TypeScript.Math.cos(angle) * shapeRadius, shapeCenter.y + GrapeCity.DataVisualization.TypeScript.Math.sin(angle) * shapeRadius);
            var elbow = new Point(this.center.x + GrapeCity.DataVisualization.TypeScript.Math.cos(angle) * (this.maxRadius + connectingLineLength), this.center.y + GrapeCity.DataVisualization.TypeScript.Math.sin(angle) * (this.maxRadius + connectingLineLength));
            Point end;
            if (this.isRightSide(start))
            {
                end = new Point(elbow.x + connectingLineLength2, elbow.y);
            }
            else
            {
                end = new Point(elbow.x - connectingLineLength2, elbow.y);
            }
            var last = end;
            label.linePoints = new List<IPoint>() { start, elbow, last };
        }

        /// <summary>
        /// The refresh comes first so the size read below is current. The label is set beside the
        /// end point on the outer side and centered on its y.
        /// </summary>
        private void placeLabel(IRender render, IRenderContext context, IEChartsDataLabelView label)
        {
            label._refresh(render);
            if (label.linePoints == null || label.linePoints.Count != 3)
            {
                return;
            }
            var rect = label._getRectangle();
            var size = label._getSize();
            var target = rect;
            var left = this.isRightSide(label.linePoints[0]) ? label.linePoints[2].x : label.linePoints[2].x - size.width;
            target.left = left;
            rect.top = label.linePoints[2].y - size.height / 2;
            rect.width = size.width;
            rect.height = size.height;
        }

        /// <summary>
        /// Labels are split by which side their start point lies on, because each side is stacked
        /// on its own. When Math.b over all label heights reaches the plot rectangle height, no
        /// stacking is tried and the positions from placeLabel stand.
        /// </summary>
        private void arrangeLabels(IRender render, IRenderContext context, List<IEChartsDataLabelView> labels)
        {
            var maxHeight = 0.0;
            foreach (var label in labels)
            {
                maxHeight = GrapeCity.DataVisualization.TypeScript.Math.b(label._getSize().height, maxHeight);
            }
            if (maxHeight >= this.plotView._rectangle().height)
            {
                return;
            }
            var leftLabels = new List<IEChartsDataLabelView>();
            var rightLabels = new List<IEChartsDataLabelView>();
            foreach (var label in labels)
            {
                if (this.isRightSide(label.linePoints[0]))
                {
                    rightLabels.push(label);
                }
                else
                {
                    leftLabels.push(label);
                }
            }
            this.arrangeSide(render, context, rightLabels);
            this.arrangeSide(render, context, leftLabels);
        }

        /// <summary>
        /// Labels are sorted top to bottom by elbow y, and each rectangle is then pushed down so it
        /// starts no higher than the previous bottom. The first one starts at the plot top.
        /// totalShift records how far labels were pushed down.
        /// </summary>
        private void arrangeSide(IRender render, IRenderContext context, List<IEChartsDataLabelView> labels)
        {
            if (labels.Count == 0)
            {
                return;
            }
            var isRight = this.isRightSide(labels[0].linePoints[0]);
            ArrayExtension.sort<IEChartsDataLabelView>(labels, (x, y) => x.linePoints[1].y - y.linePoints[1].y);
            var currentBottom = this.plotView._rectangle().top;
            var totalShift = 0.0;
            for (var i = 0; i < labels.Count; i++)
            {
                var rect = labels[i]._getRectangle();
                if (rect.top < currentBottom)
                {
                    totalShift += currentBottom - rect.top;
                    rect.top = currentBottom;
                }
                currentBottom = rect.bottom;
            }
            // If the stack runs past the plot bottom, the overflow is absorbed from the free space
            // above and between labels when there is enough of it. Otherwise labels are packed
            // from the top with equal overlaps.
            var overflow = labels[labels.Count - 1]._getRectangle().bottom - this.plotView._rectangle().bottom;
            if (overflow > 0)
            {
                var gaps = new List<double>();
                var totalGap = 0.0;
                {
                    // The gap list pairs index i with the space above label i. The first entry is
                    // measured from the plot top, and later entries run between consecutive
                    // labels, using 0 where they touch or overlap.
                    var firstGap = labels[0]._getRectangle().top - this.plotView._rectangle().top;
                    gaps.push(firstGap);
                    totalGap += firstGap;
                }
                for (var i = 0; i < labels.Count - 1; i++)
                {
                    var current = labels[i]._getRectangle();
                    var next = labels[i + 1]._getRectangle();
                    if (next.top > current.bottom)
                    {
                        var gap = next.top - current.bottom;
                        gaps.push(gap);
                        totalGap += gap;
                    }
                    else
                    {
                        gaps.push(0.0);
                    }
                }
                if (totalGap > 0 && overflow <= totalGap)
                {
                    // Every gap shrinks by the same factor. Example: totalGap 40 and overflow 10
                    // give ratio 0.75, so the gaps sum to 30 and the last bottom rises by 10.
                    var ratio = 1 - (overflow / totalGap);
                    var top = this.plotView._rectangle().top;
                    for (var i = 0; i < labels.Count; i++)
                    {
                        labels[i]._getRectangle().top = top + (gaps[i] * ratio);
                        top = labels[i]._getRectangle().bottom;
                    }
                }
                else
                {
                    // The shortfall is shared among the label joins. Example: overflow 30,
                    // totalGap 10 and three labels give overlap 10, so each label starts 10 above
                    // the previous bottom.
                    var overlap = (overflow - totalGap) / (labels.Count - 1);
                    labels[0]._getRectangle().top = this.plotView._rectangle().top;
                    for (var i = 1; i < labels.Count; i++)
                    {
                        labels[i]._getRectangle().top = labels[i - 1]._getRectangle().bottom - overlap;
                    }
                }
            }
            // The line end is moved to the rectangle's inner edge at its vertical middle. The
            // elbow keeps its signed horizontal distance from the end and sits at the same y, so
            // the last segment stays horizontal.
            foreach (var label in labels)
            {
                var rect = label._getRectangle();
                var segmentLength = label.linePoints[2].x - label.linePoints[1].x;
                if (isRight)
                {
                    label.linePoints[2].x = rect.left;
                }
                else
                {
                    label.linePoints[2].x = rect.right;
                }
                label.linePoints[2].y = rect.top + rect.height / 2;
                label.linePoints[1].x = label.linePoints[2].x - segmentLength;
                label.linePoints[1].y = label.linePoints[2].y;
            }
            // After any downward push, the elbows are bent back toward the slices separately above
            // and below the center, because each half is curved against its own extreme label.
            if (totalShift > 0)
            {
                var upperLabels = new List<IEChartsDataLabelView>();
                var lowerLabels = new List<IEChartsDataLabelView>();
                foreach (var label in labels)
                {
                    if (label.linePoints[1].y < this.center.y)
                    {
                        upperLabels.push(label);
                    }
                    else
                    {
                        lowerLabels.push(label);
                    }
                }
                this.adjustLinePoints(upperLabels);
                this.adjustLinePoints(lowerLabels);
            }
            // Rectangles are re-derived from the final end points, which overrides the left that
            // adjustLinePoints sets for left-side labels.
            foreach (var label in labels)
            {
                if (isRight)
                {
                    label._getRectangle().left = label.linePoints[2].x;
                }
                else
                {
                    label._getRectangle().left = label.linePoints[2].x - label._getRectangle().width;
                }
                label._getRectangle().top = label.linePoints[2].y - label._getRectangle().height / 2;
            }
        }

        /// <summary>
        /// Expects labels ordered top to bottom, as arrangeSide sorts them, so the first elbow is
        /// the highest and the last the lowest.
        /// </summary>
        private void adjustLinePoints(List<IEChartsDataLabelView> labels)
        {
            if (labels.Count == 0)
            {
                return;
            }
            var first = labels[0].linePoints[1];
            var last = labels[labels.Count - 1].linePoints[1];
            var isUpper = labels[0].linePoints[1].y < this.center.y;
            var isRight = this.isRightSide(labels[0].linePoints[0]);
            var radius = this.maxRadius + connectingLineLength;
            double verticalRadius;
            // Upper groups measure from the center up to the first elbow and lower groups from the
            // center down to the last, each combined with radius through Math.b.
            if (isUpper)
            {
                verticalRadius = GrapeCity.DataVisualization.TypeScript.Math.b(this.center.y - first.y, radius);
            }
            else
            {
                verticalRadius = GrapeCity.DataVisualization.TypeScript.Math.b(last.y - this.center.y, radius);
            }
            // Elbows are kept from going past the group's outermost elbow, above it in the upper
            // group or below it in the lower group.
            if (isUpper)
            {
                var minY = first.y;
                for (var i = 0; i < labels.Count; i++)
                {
                    if (labels[i].linePoints[1].y < minY)
                    {
                        labels[i].linePoints[1].y = minY;
                    }
                }
            }
            else
            {
                var maxY = last.y;
                for (var i = 0; i < labels.Count; i++)
                {
                    if (labels[i].linePoints[1].y > maxY)
                    {
                        labels[i].linePoints[1].y = maxY;
                    }
                }
            }
            for (var i = 0; i < labels.Count; i++)
            {
                var label = labels[i];
                var offsetY = this.center.y - label.linePoints[1].y;
                // The elbow is put on an ellipse with horizontal semi-axis radius and vertical
                // semi-axis verticalRadius. Example: radius 100, verticalRadius 125 and offsetY 75
                // give 1 - 5625/15625 = 0.64, and 0.64 × 10000 = 6400, so offsetX is 80.
                double offsetX = GrapeCity.DataVisualization.TypeScript.Math.sqrt((1 - offsetY * offsetY / (verticalRadius * verticalRadius)) * radius * radius);
                var segmentLength = label.linePoints[2].x - label.linePoints[1].x;
                if (isRight)
                {
                    label.linePoints[1].x = this.center.x + offsetX;
                }
                else
                {
                    label.linePoints[1].x = this.center.x - offsetX;
                }
                // The outermost label of the group is the topmost when upper and the bottommost
                // when lower. Its elbow is not allowed to cross back inside its start point's x.
                var isEdge = isUpper ? i == 0 : i == labels.Count - 1;
                if (isEdge)
                {
                    if (isRight)
                    {
                        if (label.linePoints[1].x < label.linePoints[0].x)
                        {
                            label.linePoints[1].x = label.linePoints[0].x;
                        }
                    }
                    else
                    {
                        if (label.linePoints[1].x > label.linePoints[0].x)
                        {
                            label.linePoints[1].x = label.linePoints[0].x;
                        }
                    }
                }
                // The end keeps its original horizontal offset from the elbow, and the rectangle's
                // left follows it.
                label.linePoints[2].x = label.linePoints[1].x + segmentLength;
                label._getRectangle().left = label.linePoints[2].x;
            }
        }
    }
}
