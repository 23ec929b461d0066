/*
 * Moves Cartesian data labels that collide with other labels, axis label shapes or point markers,
 * then calls the supplied draw callback. `_init` must run before `_layout`, because it stores the
 * label frames, their starting positions and the inner plot area. `_layout` first pushes labels
 * off the axis rectangles. It then splits the labels by index into placed and conflicted sets. For
 * each conflicted label it searches both ways along the vertical direction (horizontal when axes
 * are swapped) for the nearest free spot. The search works on rectangles, and the result is
 * applied to each label as a translation; when the option asks for automatic connecting lines,
 * labels that moved get one.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BELROVANCartesianSmartLayouter : IGCESLineSmartLayouter
    {
        private readonly IPlotView _plotView;
        private List<_BELROVANDataLabelFrame> _labels;
        /// <summary>
        /// Positions captured at `_init`, matched to labels by index; `UpdateConnectingLines`
        /// compares against them to decide which labels moved.
        /// </summary>
        private List<IPoint> _originalPositions;
        private readonly IGCESDataLabelOption _option;
        private IRectangle _plotAreaRectangle;
        /// <summary>
        /// Plot view rectangle seen by the last full layout; while it stays equal, `_layout` only
        /// redraws.
        /// </summary>
        private IRectangle _lastRectangle;
        public _BELROVANCartesianSmartLayouter(ICartesianPlotView plotView, IGCESDataLabelOption option)
        {
            _plotView = plotView;
            _option = option;
        }
        /// <summary>
        /// Must be called before `_layout`, and again whenever the label list changes, since both
        /// later methods index these lists in parallel.
        /// </summary>
        public void _init(List<_BELROVANDataLabelFrame> labels, IRenderContext context)
        {
            _labels = labels;
            _originalPositions = labels.map(label => label.position);
            _plotAreaRectangle = context._innerPlotAreaRect;
        }
        public void _layout(ICallback draw, IRenderContext context)
        {
            var plotView = _plotView as ICartesianPlotView;
            var plotRectangle = _plotAreaRectangle;
            // Only a change in the plot view rectangle triggers a new layout; if the rectangle is
            // unchanged, the label positions from the previous run are kept and drawn.
            if (_lastRectangle != null && _lastRectangle.equalsWith(plotView._rectangle()))
            {
                draw();
                return;
            }
            _lastRectangle = plotView._rectangle();
            var labels = _labels;
            // Runs before the split so that labels merely sitting on an axis rectangle are shifted
            // off it rather than counted as conflicted.
            MoveLabelsOffAxes(plotView, labels);
            var pointRectangles = GetPointRectangles(plotView);
            var axisShapes = new List<_RectangleShape>();
            var axisLabels = context._axisLabels;
            if (axisLabels != null)
            {
                foreach (var elem in axisLabels)
                {
                    axisShapes.push(elem);
                }
            }
            // Index 0 holds the conflicted indices and index 1 holds the placed ones; both are
            // stored as doubles and cast back to int below.
            var temp = SplitLabels(labels, axisShapes, pointRectangles);
            var conflicted = temp[0];
            var placed = temp[1];
            var swapAxes = plotView._swapAxes();
            var rectangles = labels.map(frame => frame.box());
            // The clones keep each starting rectangle. The working rectangles are mutated during
            // the search, and the final loop translates each label by the difference between the
            // two centers.
            var originalRectangles = rectangles.map(rect => rect == null ? null : rect.clone());
            foreach (var index in conflicted)
            {
                var i = (int)index;
                var label = labels[i];
                var currLabelRect = rectangles[i];
                if (currLabelRect == null)
                    continue;

                var originalRect = originalRectangles[i];
                var pointView = label._pointView();
                // The search axis is vertical, or horizontal with swapped axes. It is flipped when
                // `yAxisFarDirection` is negative, so the first direction tried depends on the
                // point's side.
                var orientation = Vector.vertical();
                if (swapAxes)
                {
                    orientation = Vector.horizon();
                }
                if (BELROVANLabelUtil.yAxisFarDirection(pointView) < 0)
                {
                    orientation = orientation.reverse();
                }
                // Offsets accumulate because `OffsetRectangle` mutates the rectangle: after three
                // non-fitting steps, the label is 30 px from where it started.
                var step = 10.0;
                var reversed = false;
                IPoint firstCandidate = null;
                IPoint secondCandidate = null;
                for (; ; )
                {
                    OffsetRectangle(currLabelRect, orientation.x * step, orientation.y * step);
                    // On leaving the plot area, the rectangle snaps back to its original center.
                    // In the first direction this reverses the search; in the second it ends the
                    // search with whatever candidate was found.
                    if (IsOutOfBounds(currLabelRect, plotRectangle, swapAxes))
                    {
                        OffsetRectangle(currLabelRect, originalRect.center.x - currLabelRect.center.x, originalRect.center.y - currLabelRect.center.y);
                        if (reversed)
                            break;
                        reversed = true;
                        orientation = orientation.reverse();
                    }

                    var overlapped = false;
                    // Only labels already accepted count as obstacles, so conflicted labels with
                    // lower indices take priority over later ones.
                    foreach (var placedIndex in placed)
                    {
                        if (rectangles[(int)placedIndex].intersectsWith(currLabelRect))
                        {
                            overlapped = true;
                            break;
                        }
                    }

                    if (axisShapes != null && !overlapped)
                    {
                        var shape = _ShapeBuilder._defaultShapeBuilder._BuildRectangleShapeFromRect(currLabelRect);
                        foreach (var axisShape in axisShapes)
                        {
                            if (_ShapeUtil._whetherIntersect(axisShape, shape))
                            {
                                overlapped = true;
                                break;
                            }
                        }

                        // Labels placed inside or centered on their point are not tested against
                        // point markers.
                        if (pointRectangles != null && !overlapped && !IsInsideOrCentered(label))
                        {
                            foreach (var pointRect in pointRectangles)
                            {
                                if (currLabelRect.intersectsWith(pointRect))
                                {
                                    overlapped = true;
                                    break;
                                }
                            }
                        }

                        if (overlapped)
                        {
                            // A collision may be fixed by sliding the label off an axis rectangle.
                            // The slide is kept only if the moved shape then clears every axis
                            // shape; otherwise it is undone and stepping continues.
                            var axisOffset = GetAxisOffset(plotView, currLabelRect);
                            if (axisOffset != null)
                            {
                                OffsetRectangle(currLabelRect, axisOffset[0], axisOffset[1]);
                                var movedShape = _ShapeBuilder._defaultShapeBuilder._BuildRectangleShapeFromRect(currLabelRect);
                                overlapped = axisShapes.some(s => _ShapeUtil._whetherIntersect(s, movedShape));
                                if (overlapped)
                                    OffsetRectangle(currLabelRect, -axisOffset[0], -axisOffset[1]);
                            }
                        }
                    }

                    if (overlapped)
                        continue;

                    // A free spot is recorded and the rectangle is reset to its original center,
                    // so the second direction starts from the same origin as the first.
                    var candidate = currLabelRect.center;
                    OffsetRectangle(currLabelRect, originalRect.center.x - candidate.x, originalRect.center.y - candidate.y);
                    if (reversed)
                    {
                        secondCandidate = candidate;
                        break;
                    }
                    firstCandidate = candidate;
                    reversed = true;
                    orientation = orientation.reverse();
                }

                // The label counts as placed even when no candidate was found, in which case its
                // rectangle is back at its original position.
                placed.push(index);
                if (firstCandidate == null && secondCandidate == null)
                    continue;

                bool useFirst;
                // The candidate nearer to the original center wins; a tie goes to the first
                // direction. For example, squared distances of 400 and 900 choose the first
                // candidate.
                if (firstCandidate != null && secondCandidate != null)
                    useFirst = _ShapeUtil.DisPointToPointSquare(firstCandidate, originalRect.center) <= _ShapeUtil.DisPointToPointSquare(secondCandidate, originalRect.center);
                else
                    useFirst = firstCandidate != null;

                var target = useFirst ? firstCandidate : secondCandidate;
                OffsetRectangle(currLabelRect, target.x - currLabelRect.center.x, target.y - currLabelRect.center.y);
            }

            for (var i = 0; i < labels.Count; i++)
            {
                var current = rectangles[i];
                var original = originalRectangles[i];
                if (current == null)
                    continue;
                // Labels whose box is null are never translated; all others move by the offset of
                // their working rectangle's center, which is zero if they were not moved.
                labels[i]._translate(current.center.x - original.center.x, current.center.y - original.center.y);
            }

            UpdateConnectingLines(labels);
            draw();
        }
        /// <summary>
        /// Shifts the rectangle in place through `left` and `top`, so every holder of this same
        /// object sees the move.
        /// </summary>
        private void OffsetRectangle(IRectangle rectangle, double dx, double dy)
        {
            var rect = rectangle;
            rect.left += dx;
            rect.top += dy;
        }
        /// <summary>
        /// Only the edges along the search axis are checked: left and right when horizontal, top
        /// and bottom otherwise.
        /// </summary>
        private bool IsOutOfBounds(IRectangle rect, IRectangle bounds, bool horizontal)
        {
            if (horizontal)
            {
                if (rect.left < bounds.left)
                {
                    return true;
                }
                return rect.right > bounds.right;
            }
            if (rect.top < bounds.top)
            {
                return true;
            }
            return rect.bottom > bounds.bottom;
        }
        /// <summary>
        /// Collects the rectangles of visible points that are both Cartesian and symbol point
        /// views; no traversal context is passed.
        /// </summary>
        private List<IRectangle> GetPointRectangles(ICartesianPlotView plotView)
        {
            var tempRects = new List<IRectangle>();
            ((IPlotView)plotView)._traversePointView<ITraverseContext>(
                (point, traverseContext) =>
                {
                    if (point._isVisible() && point is ICartesianPointView && point is ISymbolCartesianPointView)
                    {
                        tempRects.push(point._rectangle());
                    }
                },
                null
            );
            return tempRects;
        }

        /// <summary>
        /// Does nothing unless the connecting line type is `Auto`. In that case a line is shown
        /// exactly for labels whose position is non-null and differs from the one stored by
        /// `_init`.
        /// </summary>
        private void UpdateConnectingLines(List<_BELROVANDataLabelFrame> labels)
        {
            if (_option.connectingLineType != ConnectingLineType.Auto)
            {
                return;
            }
            for (var i = 0; i < labels.Count; i++)
            {
                labels[i].showConnectingLine = false;
                var position = labels[i].position;
                if (position == null || position.equalsWith(_originalPositions[i]))
                    continue;
                labels[i].showConnectingLine = true;
            }
        }
        /// <summary>
        /// Returns true for the `Inside` position, or when both the x and y placements are
        /// `Center`.
        /// </summary>
        private bool IsInsideOrCentered(_BELROVANDataLabelFrame label)
        {
            if (label.option.position == BELROVANPosition.Inside)
            {
                return true;
            }
            if (label.option.xPlacement != DataLabelAxisPlacement.Center)
            {
                return false;
            }
            return label.option.yPlacement == DataLabelAxisPlacement.Center;
        }
        /// <summary>
        /// Returns null when the rectangle is null or does not intersect the relevant axis
        /// rectangle. Otherwise it returns [dx, dy] with one component zero, which moves the
        /// rectangle edge-to-edge beside the axis.
        /// </summary>
        private List<double> GetAxisOffset(ICartesianPlotView plotView, IRectangle rect)
        {
            var dx = default(double);
            var dy = default(double);
            var horizontalRect = plotView._horizontalAxisView()._rectangle();
            var verticalRect = plotView._verticalAxisView()._rectangle();
            var plotRect = plotView._rectangle();
            var swapAxes = plotView._swapAxes();
            if (rect == null)
            {
                return null;
            }
            dx = 0;
            dy = 0;
            var comparer = _NumberPixelRoundEqualityComparer._numberPixelRoundEqualityComparer;
            if (swapAxes)
            {
                var isFar = plotView._horizontalAxisView().position == AxisPosition.Far;
                if (rect.intersectsWith(horizontalRect))
                {
                    bool below;
                    // When a far axis touches the plot top, or a near axis touches the plot
                    // bottom, the side is fixed toward the plot. Otherwise the label center
                    // decides. Comparisons use the pixel-rounding equality comparer.
                    if (isFar && comparer._equalsWith(horizontalRect.bottom, plotRect.top))
                        below = true;
                    else if (!isFar && comparer._equalsWith(horizontalRect.top, plotRect.bottom))
                        below = false;
                    else
                        below = rect.center.y > (isFar ? horizontalRect.bottom : horizontalRect.top);

                    // Example: an axis spans top 300 to bottom 320 and the label spans 310 to 330,
                    // pushed above: dy = 300 − 330 = −30, so the label's bottom lands on 300.
                    dy = below ? horizontalRect.bottom - rect.top : horizontalRect.top - rect.bottom;
                }
            }
            else
            {
                var isFar = plotView._verticalAxisView().position == AxisPosition.Far;
                if (rect.intersectsWith(verticalRect))
                {
                    bool right;
                    if (isFar && comparer._equalsWith(verticalRect.left, plotRect.right))
                        right = false;
                    else if (!isFar && comparer._equalsWith(verticalRect.right, plotRect.left))
                        right = true;
                    else
                        right = rect.center.x >= (isFar ? verticalRect.left : verticalRect.right);

                    // Same rule on the x axis: moving right puts the label's left on the axis's
                    // right edge, and moving left puts its right on the axis's left edge.
                    dx = right ? verticalRect.right - rect.left : verticalRect.left - rect.right;
                }
            }
            if (dx == 0 && dy == 0)
            {
                return null;
            }
            return new List<double>
            {
                dx,
                dy
            };
        }
        /// <summary>
        /// Translates each label frame directly, before any conflict detection, using the same
        /// offset rule as the search.
        /// </summary>
        private void MoveLabelsOffAxes(ICartesianPlotView plotView, List<_BELROVANDataLabelFrame> labels)
        {
            foreach (var label in labels)
            {
                var rectangle = label.box();
                var offset = GetAxisOffset(plotView, rectangle);
                if (offset == null)
                    continue;
                label._translate(offset[0], offset[1]);
            }
        }
        /// <summary>
        /// Greedy pass in index order. A label is accepted if it misses earlier accepted labels,
        /// the axis shapes and, unless inside or centered, the point rectangles; otherwise it is
        /// marked conflicted.
        /// </summary>
        private List<List<double>> SplitLabels(List<_BELROVANDataLabelFrame> labels, List<_RectangleShape> axisShapes, List<IRectangle> pointRectangles)
        {
            var conflicted = new List<double>();
            var placed = new List<double>();
            for (var i = 0; i < labels.Count; i++)
            {
                var flag = false;
                var shape = labels[i]._rectangleShape();
                // Labels without a shape go into neither list, so the layout never moves them.
                if (shape == null)
                {
                    continue;
                }
                var box = labels[i].box();
                foreach (var placedIndex in placed)
                {
                    if (_ShapeUtil._whetherIntersect(labels[(int)placedIndex]._rectangleShape(), shape))
                    {
                        flag = true;
                        break;
                    }
                }
                if (axisShapes != null)
                {
                    foreach (var axisShape in axisShapes)
                    {
                        if (_ShapeUtil._whetherIntersect(axisShape, shape))
                        {
                            flag = true;
                            break;
                        }
                    }
                }
                // Point markers are checked against the label's box rather than its shape, and
                // only when no earlier test has flagged it.
                if (!flag && pointRectangles != null && !IsInsideOrCentered(labels[i]))
                {
                    foreach (var rectangle in pointRectangles)
                    {
                        if (box.intersectsWith(rectangle))
                        {
                            flag = true;
                            break;
                        }
                    }
                }
                if (flag)
                {
                    conflicted.push(i);
                    continue;
                }

                placed.push(i);
            }
            return new List<List<double>>
            {
                conflicted,
                placed
            };
        }
    }
}
