/*
 * Lays out data labels around a radial bar plot, each tied to its bar by a three-point connecting
 * line. The line runs from the middle of the bar's outer arc, out along the same angle to a bend
 * just beyond the largest bar radius, then sideways to an end point where the label sits. Labels
 * are split into left and right sides. Each side is stacked top to bottom inside the plot
 * rectangle and squeezed if it overflows. When stacking moved labels, the bends are redrawn on an
 * ellipse so the lines fan out evenly. Optionally, labels that intersect an earlier kept label are
 * flagged as overlapped.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// The plot center and outer radius are read once in the constructor, so this layout keeps
    /// those values even if the plot's geometry changes later.
    /// </summary>
    public class _EChartsSmartDataLabelViewLayout : IPlotDataLabelViewListLayoutPolicy
    {
        /// <summary>
        /// radialLineLength is how far past outerRadius the bend point sits, and
        /// horizontalLineLength is the length of the sideways segment from bend to end; both
        /// default to 15 when the option has no connectingLine.
        /// </summary>
        private readonly double radialLineLength, horizontalLineLength;
        private readonly bool hideOverlap;
        private readonly IPoint center;
        /// <summary>
        /// Largest bar radius, from GetOuterRadius; every bend point lies on a circle of radius
        /// outerRadius + radialLineLength around center.
        /// </summary>
        private readonly double outerRadius;
        private readonly IBarCartesianPlotView plotView;
        public _EChartsSmartDataLabelViewLayout(IBarCartesianPlotView plotView, Options.IBelrovanRadialPlotSmartDataLabelOption option)
        {
            radialLineLength = option.connectingLine != null ? option
                .connectingLine.length : 15;
            horizontalLineLength = option.connectingLine != null ? option
                .connectingLine.length2 : 15;
            hideOverlap = option.hideOverlap;
            center = plotView._getCenter();
            outerRadius = GetOuterRadius(plotView);
            this.plotView = plotView;
        }
        /// <summary>
        /// A point less than 0.01 left of center still counts as right, so a label at the very top
        /// or bottom, where cos gives a value just under zero, goes right. Example: center.x 100
        /// and point.x 99.995 gives right.
        /// </summary>
        private bool IsOnRightSide(IPoint point)
        {
            if (point.x >= center.x)
            {
                return true;
            }
            else if (center.x - point.x < 0.01)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// With no point space policy, takes the largest radius over the radial point views,
        /// skipping other kinds, and returns 0 if there are none. With a policy, the first point
        /// view's radius is used.
        /// </summary>
        private double GetOuterRadius(IBarCartesianPlotView view)
        {
            double radius = 0;
            var spacePolicy = view._getPointSpacePolicy();
            if (spacePolicy == null)
            {
                foreach (var pointView in view._getCartesianPointViews())
                {
                    if (pointView is IBarRadialCartesianPointView)
                    {
                        var radialPointView = pointView as IBarRadialCartesianPointView;
                        radius = Math.Max(radius, radialPointView._getRadius());
                    }
                }
            }
            else
            {
                radius = (view._getCartesianPointViews()[0] as IBarRadialCartesianPointView)._getRadius();
            }

            return radius;
        }

        /// <summary>
        /// The steps must run in this order: lines and first positions are created before
        /// LayoutLabels reads linePoints, and overlap is tested only on final rectangles. Nothing
        /// happens when the plot has no center.
        /// </summary>
        public void _layoutDataLabelViewList(IRender render, List<IDataLabelView> labels, IRenderContext context)
        {
            List<IEChartsDataLabelView> labelViews;

            if (center == null)
            {
                return;
            }

            // Only IEChartsDataLabelView labels are laid out; other labels are left as they are.
            labelViews = FilterLabelViews(labels);
            // Clears flags from an earlier pass, so HideOverlappedLabels starts with every label
            // visible.
            ResetOverlap(labelViews);

            // Labels without a radial bar point view are dropped from the rest of this pass.
            labelViews = CreateConnectingLines(render, context, labelViews);

            LayoutLabels(render, context, labelViews);

            if (hideOverlap)
            {
                HideOverlappedLabels(labelViews);
            }
        }
        private List<IEChartsDataLabelView> FilterLabelViews(List<IDataLabelView> labels)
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

        private void ResetOverlap(List<IEChartsDataLabelView> labels)
        {
            foreach (var label in labels)
            {
                label._setOverlap(false);
            }
        }
        private List<IEChartsDataLabelView> CreateConnectingLines(IRender render, IRenderContext context, List<IEChartsDataLabelView> labels)
        {
            var result = new List<IEChartsDataLabelView>();

            foreach (var label in labels)
            {
                var pointView = label._radialBarPointView();

                if (pointView == null)
                {
                    continue;
                }
                result.push(label);

                CreateConnectingLine(label, pointView);

                PositionLabel(render, context, label);
            }

            return result;
        }

        private void CreateConnectingLine(IEChartsDataLabelView label, IBarRadialCartesianPointView pointView)
        {
            // Gets the sector geometry of the bar, whose center, radius and angles place the
            // line's start point.
            var shape = pointView._calculateDonutShapeInfo(pointView._getCenter().x, pointView._getCenter().y, pointView._getRadius(), pointView._getInnerRadius(), pointView._getStartAngle(), pointView._getSweep());

            // The mid angle of the sector, in radians as Math.cos and Math.sin expect. Example:
            // center (200,200), outerRadius 100, radialLineLength 15, horizontalLineLength 15 and
            // angle 0 give bend (315,200) and end (330,200).
            var angle = shape.startAngle + shape.sweepAngle / 2;
            var shapeCenter = shape.center;
            var shapeRadius = shape.radius;
            var start = new Point(shapeCenter.x + Math.cos(angle) * shapeRadius, shapeCenter.y + Math.sin(angle) * shapeRadius);
            var bend = new Point(center.x + Math.cos(angle) * (outerRadius + radialLineLength), center.y + Math.sin(angle) * (outerRadius + radialLineLength));
            // The last segment always points away from the center horizontally, so labels never
            // cross the plot.
            var end = IsOnRightSide(start) ? new Point(bend.x + horizontalLineLength, bend.y) : new Point(bend.x - horizontalLineLength, bend.y);
            label.linePoints = new List<IPoint> {start, bend, end};
        }

        /// <summary>
        /// The label is refreshed first so that _getSize returns its measured size. On the right,
        /// the label's left edge sits at the end point; on the left, its right edge does. Either
        /// way it is centered on the end's y. Example: end (330,200) and size 40×12 on the right
        /// give left 330, top 194.
        /// </summary>
        private void PositionLabel(IRender render, IRenderContext context, IEChartsDataLabelView label)
        {
            label._refresh(render);

            if (label.linePoints != null)
            {
                if (label.linePoints.Count == 3)
                {
                    var rectangle = label._getRectangle();
                    var size = label._getSize();

                    if (IsOnRightSide(label.linePoints[0]))
                    {
                        rectangle.left = label.linePoints[2].x;
                    }
                    else
                    {
                        rectangle.left = label.linePoints[2].x - size.width;
                    }

                    rectangle.top = label.linePoints[2].y - size.height / 2;
                    rectangle.width = size.width;
                    rectangle.height = size.height;
                }
            }
        }
        /// <summary>
        /// If the tallest label is at least as tall as the plot, no stacking is done and the labels
        /// keep their first positions. Otherwise each side is laid out on its own, by the side of
        /// the line's start point.
        /// </summary>
        private void LayoutLabels(IRender render, IRenderContext context, List<IEChartsDataLabelView> labels)
        {
            double maxHeight = 0;

            foreach (var label in labels)
            {
                if (label._getSize().height > maxHeight)
                {
                    maxHeight = Math.Max(label._getSize().height, maxHeight);
                }
            }

            if (maxHeight >= plotView._rectangle().height)
            {
                return;
            }

            var leftLabels = new List<IEChartsDataLabelView>();
            var rightLabels = new List<IEChartsDataLabelView>();

            foreach (var label in labels)
            {
                if (IsOnRightSide(label.linePoints[0]))
                {
                    rightLabels.push(label);
                }
                else
                {
                    leftLabels.push(label);
                }
            }

            LayoutSide(render, context, rightLabels);

            LayoutSide(render, context, leftLabels);
        }
        /// <summary>
        /// Handles one side: it sorts by bend y, pushes overlapping labels down, compresses them
        /// into the plot if they overflow, then moves the line ends and bends to the labels.
        /// </summary>
        private void LayoutSide(IRender render, IRenderContext context, List<IEChartsDataLabelView> labels)
        {
            if (labels.Count == 0)
            {
                return;
            }

            // Every label in the list is on the same side, so the first one decides.
            var isRight = IsOnRightSide(labels[0].linePoints[0]);

            labels.sort((x, y) => x.linePoints[1].y - y.linePoints[1].y);

            var plotTop = plotView._rectangle().top;
            var previousBottom = plotTop;
            var totalShift = 0.0;

            // Each label is pushed down to at least the previous bottom. totalShift records how
            // much was moved, and stays 0 if nothing overlapped. Example: tops 10 and 15 with
            // heights 12 move the second to 22, so totalShift is 7.
            for (var i = 0; i < labels.Count; i++)
            {
                var rectangle = labels[i]._getRectangle();
                if (rectangle.top < previousBottom)
                {
                    totalShift += previousBottom - rectangle.top;
                    rectangle.top = previousBottom;
                }
                previousBottom = rectangle.bottom;
            }

            // How far the lowest label's bottom passes the plot bottom.
            var overflow = labels[labels.Count - 1]._getRectangle().bottom - plotView._rectangle().bottom;

            if (overflow > 0)
            {
                var totalGap = 0.0;
                var gaps = new List<double>();

                // gaps has one entry per label: the free space above it, measured from the plot
                // top for the first label and from the previous bottom for the others, or 0 when
                // they touch.
                var firstGap = labels[0]._getRectangle().top - plotTop;
                gaps.push(firstGap);
                totalGap += firstGap;

                for (var j = 0; j < labels.Count - 1; j++)
                {
                    var current = labels[j]._getRectangle();
                    var next = labels[j + 1]._getRectangle();
                    if (next.top > current.bottom)
                    {
                        var gap = next.top - current.bottom;
                        gaps.push(gap);
                        totalGap += gap;
                    }
                    else
                    {
                        gaps.push(0);
                    }
                }

                // When the free space can absorb the overflow, every gap shrinks by the same
                // ratio, which keeps the relative spacing. Example: gaps 20 and 10 with overflow 6
                // give ratio 0.8, so the gaps become 16 and 8.
                if (totalGap > 0 && overflow <= totalGap)
                {
                    var ratio = 1 - overflow / totalGap;
                    var top = plotTop;

                    for (var k = 0; k < labels.Count; k++)
                    {
                        labels[k]._getRectangle().top = top + gaps[k] * ratio;
                        top = labels[k]._getRectangle().bottom;
                    }
                }
                else
                {
                    // Otherwise all gaps are removed and the remaining overflow is spread as equal
                    // overlaps. Example: overflow 30, no gaps and 4 labels give step 10, so each
                    // label starts 10 above the previous bottom.
                    var step = (overflow - totalGap) / (labels.Count - 1);
                    labels[0]._getRectangle().top = plotTop;
                    for (var k = 1; k < labels.Count; k++)
                    {
                        labels[k]._getRectangle().top = labels[k - 1]._getRectangle().bottom - step;
                    }
                }
            }

            foreach (var label in labels)
            {
                var rectangle = label._getRectangle();
                // Signed length of the sideways segment, positive on the right and negative on the
                // left; it is kept while the end and bend move to the label's vertical center.
                var lineLength = label.linePoints[2].x - label.linePoints[1].x;

                if (isRight)
                {
                    label.linePoints[2].x = rectangle.left;
                }
                else
                {
                    label.linePoints[2].x = rectangle.right;
                }

                label.linePoints[2].y = rectangle.top + rectangle.height / 2;
                label.linePoints[1].x = label.linePoints[2].x - lineLength;
                label.linePoints[1].y = label.linePoints[2].y;
            }

            // Only when stacking moved labels are the bends reshaped. Labels are grouped by
            // whether their bend is above or below the center, so each group curves away from the
            // middle.
            if (totalShift > 0)
            {
                var upperLabels = new List<IEChartsDataLabelView>();
                var lowerLabels = new List<IEChartsDataLabelView>();

                foreach (var label in labels)
                {
                    if (label.linePoints[1].y < center.y)
                    {
                        upperLabels.push(label);
                    }
                    else
                    {
                        lowerLabels.push(label);
                    }
                }

                AdjustConnectingLines(upperLabels);
                AdjustConnectingLines(lowerLabels);
            }

            // Rectangles are re-anchored to the final end points, because AdjustConnectingLines
            // can move x and always sets left as if on the right side.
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
        /// The labels arrive in bend-y order, so the first is the topmost and the last the
        /// bottommost. Bends are moved onto an ellipse around the center whose horizontal semi-axis
        /// is radius. Its vertical semi-axis is at least radius, and larger when the outermost bend
        /// lies farther from the center.
        /// </summary>
        private void AdjustConnectingLines(List<IEChartsDataLabelView> labels)
        {
            if (labels.Count == 0)
            {
                return;
            }

            var first = labels[0].linePoints[1];
            var last = labels[labels.Count - 1].linePoints[1];
            var isUpper = labels[0].linePoints[1].y < center.y;
            var isRight = IsOnRightSide(labels[0].linePoints[0]);
            var radius = outerRadius + radialLineLength;

            var verticalRadius = isUpper
                ? Math.Max(center.y - first.y, radius)
                : Math.Max(last.y - center.y, radius);

            // Keeps every bend within the outermost label's y, so its distance from the center
            // never exceeds verticalRadius.
            if (isUpper)
            {
                var limit = first.y;
                for (var i = 0; i < labels.Count; i++)
                {
                    if (labels[i].linePoints[1].y < limit)
                    {
                        labels[i].linePoints[1].y = limit;
                    }
                }
            }
            else
            {
                var limit = last.y;
                for (var i = 0; i < labels.Count; i++)
                {
                    if (labels[i].linePoints[1].y > limit)
                    {
                        labels[i].linePoints[1].y = limit;
                    }
                }
            }

            for (var i = 0; i < labels.Count; i++)
            {
                var label = labels[i];
                var dy = center.y - label.linePoints[1].y;
                // The x offset from the ellipse equation dx²/radius² + dy²/verticalRadius² = 1.
                // Example: radius 115, verticalRadius 115 and dy 69 give dx = √(0.64·13225) = 92.
                var dx = Math.sqrt((1 - dy * dy / (verticalRadius * verticalRadius)) * radius * radius);
                var lineLength = label.linePoints[2].x - label.linePoints[1].x;

                if (isRight)
                {
                    label.linePoints[1].x = center.x + dx;
                }
                else
                {
                    label.linePoints[1].x = center.x - dx;
                }

                // The outermost label's bend may not fall inside its start x, so its radial
                // segment does not turn back past the bar's arc point.
                var isOuterLabel = isUpper ? i == 0 : i == labels.Count - 1;
                if (isOuterLabel)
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

                // The end keeps the signed sideways length; the left set here is replaced by
                // LayoutSide's final loop.
                label.linePoints[2].x = label.linePoints[1].x + lineLength;
                label._getRectangle().left = label.linePoints[2].x;
            }
        }

        /// <summary>
        /// Greedy in list order: a label that is not yet flagged keeps its place, and any later
        /// label intersecting it is flagged. Labels already flagged are skipped on both sides, so a
        /// hidden label never hides another.
        /// </summary>
        private void HideOverlappedLabels(List<IEChartsDataLabelView> labels)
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
    }
}
