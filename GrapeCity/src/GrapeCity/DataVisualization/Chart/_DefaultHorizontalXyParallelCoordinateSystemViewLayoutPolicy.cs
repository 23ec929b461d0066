/*
 * Lays out a horizontal parallel coordinate system, where each axis runs left to right and the
 * axes are stacked top to bottom at equal spacing. _convertCoordinateSystemView accepts only
 * parallel views whose definition type is "HorizontalParallelXy". _layoutCoordinateSystemView
 * collects the axes, reads title position and gap from the parallel axis option, and gets the
 * content area from MeasureContentRectangle. Each axis then gets its own horizontal band, its
 * scale range is set to that band's left and right edges, and its title is given a rectangle
 * beside it.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DefaultHorizontalXyParallelCoordinateSystemViewLayoutPolicy
        : _BaseXyParallelCoordinateSystemViewLayoutPolicy
    {
        private double GetAxisInterval(IRectangle rectangle, List<ILineParallelAxisView> axes)
        {
            // Divides the height by the number of gaps (axes.Count - 1), so the first and last
            // axes sit on the top and bottom edges; height 300 with 4 axes gives 100. Callers
            // reach this only with two or more axes.
            return rectangle.height / (((axes.Count) - (1)) | 0);
        }

        private IRectangle MeasureContentRectangle(IRectangle rectangle, IRender render, List<ILineParallelAxisView> axes, TitlePosition titlePosition, IRectangle plotsMarginRectangle, ISize minSize, double titleGap)
        {
            // The first and last axes are measured against the whole rectangle because only their
            // overhang above the top axis and below the bottom axis is needed, and the interval is
            // not yet known.
            IAxisViewMetricsResult firstMetrics = ArrayExtension.get(axes, 0)._measure(render, new Size(rectangle.width, rectangle.height));
            IAxisViewMetricsResult lastMetrics = ArrayExtension.get(axes, ((axes.Count) - (1)) | 0)._measure(render, new Size(rectangle.width, rectangle.height));
            var content = rectangle.clone();
            var topOffset = firstMetrics._titleSize.height / 2;
            var bottomOffset = Math.Max(lastMetrics._titleSize.height / 2, lastMetrics._lablesSize.height + lastMetrics._linesSize.height);
            content.top += topOffset;
            content.height -= topOffset;
            content.height -= bottomOffset;
            var interval = this.GetAxisInterval(content, axes);
            var titleWidth = 0.0;
            var startLabelWidth = 0.0;
            var endLabelWidth = 0.0;
            foreach (var axis in axes)
            {
                // Each axis is re-measured with the provisional band height, and the widest title
                // across all axes is kept.
                IAxisViewMetricsResult metrics = axis._measure(render, new Size(content.width, interval));

                titleWidth = Math.Max(titleWidth, metrics._titleSize.width);

                var labels = axis._majorTickLabelViews();
                var labelCount = labels.Count;
                // An axis with no major tick labels contributes only its title width.
                if (labelCount <= 0)
                {
                    continue;
                }
                ISize availableSize = new Size(content.width, interval);
                ISize firstLabelSize = axis._measureLabelSize(render, availableSize, ArrayExtension.get(labels, 0));

                // With a single label, that label counts as both the start and the end label.
                ISize lastLabelSize = labelCount > 1 ? axis._measureLabelSize(render, availableSize, ArrayExtension.get(labels, ((labelCount) - (1)) | 0)) : firstLabelSize;

                // On a reversed scale the last label sits at the left start, so first and last are
                // swapped.
                if (axis._scaleModel._getReversed())
                {
                    startLabelWidth = Math.Max(startLabelWidth, lastLabelSize.width);
                    endLabelWidth = Math.Max(endLabelWidth, firstLabelSize.width);
                }
                else
                {
                    startLabelWidth = Math.Max(startLabelWidth, firstLabelSize.width);
                    endLabelWidth = Math.Max(endLabelWidth, lastLabelSize.width);
                }
            }
            // The title side reserves the full title width plus the gap, while the opposite side
            // reserves only half of the widest label at that end. Any other position leaves the
            // width unchanged.
            switch (titlePosition)
            {
                case TitlePosition.Start:
                    {
                        var startOffset = titleWidth + titleGap;
                        var endOffset = endLabelWidth / 2;

                        content.left += startOffset;
                        content.width -= startOffset;
                        content.width -= endOffset;
                    }
                    break;
                case TitlePosition.End:
                    {
                        var startOffset = startLabelWidth / 2;
                        var endOffset = titleWidth + titleGap;

                        content.left += startOffset;
                        content.width -= startOffset;
                        content.width -= endOffset;
                    }
                    break;
                default:
                    break;
            }
            // A plots margin rectangle takes precedence, and the minimum size is applied only when
            // there is no margin.
            if (plotsMarginRectangle != null)
            {
                _applyPlotsMarginRectangle(content, plotsMarginRectangle);
            }
            else if (minSize != null)
            {
                this.ApplyMinSize(content, minSize, rectangle);
            }
            // If the margin or minimum size changed the height, the axes are re-measured so their
            // metrics match the final bands.
            var newInterval = this.GetAxisInterval(content, axes);
            if (newInterval != interval)
            {
                foreach (var axis in axes)
                {
                    ISize availableSize = new Size(content.width, newInterval);
                    axis._measure(render, availableSize);
                }
            }
            return content;
        }

        /// <summary>
        /// Grows the rectangle in place. Width grows rightward into the space up to bounds.right,
        /// and any shortfall moves the left edge; width 80, minimum 100 and 5 free on the right
        /// move left back by 15. Height grows upward with top clamped at bounds.top, so the bottom
        /// can extend instead.
        /// </summary>
        private void ApplyMinSize(IRectangle rectangle, ISize minSize, IRectangle bounds)
        {
            var minWidth = minSize.width;
            if (rectangle.width < minWidth)
            {
                var widthDelta = minWidth - rectangle.width;
                var rightSpace = bounds.right - rectangle.right;
                if (rightSpace >= widthDelta)
                {
                    rectangle.width += widthDelta;
                }
                else
                {
                    rectangle.left -= widthDelta - rightSpace;
                    rectangle.width += widthDelta;
                }
            }
            var minHeight = minSize.height;
            if (rectangle.height < minHeight)
            {
                var heightDelta = minHeight - rectangle.height;
                rectangle.top = Math.Max(bounds.top, rectangle.top - heightDelta);
                rectangle.height += heightDelta;
            }
        }

        /// <summary>
        /// Returns null for non-parallel views and for any other definition type.
        /// </summary>
        protected override IXyParallelCoordinateSystemView _convertCoordinateSystemView(ICoordinateSystemView view)
        {
            if (!(view is IParallelCoordinateSystemView))
            {
                return null;
            }
            if (view._getDefinition()._type != "HorizontalParallelXy")
            {
                return null;
            }
            return view as IXyParallelCoordinateSystemView;
        }

        protected override ICoordinateSystemLayoutResult _layoutCoordinateSystemView(IXyParallelCoordinateSystemView coordinateSystemView, IRender render, IRenderContext context, IRectangle innerRectangle)
        {
            // Traversal order becomes row order, with the first axis on top.
            var axes = new List<ILineParallelAxisView>();
            ((IParallelCoordinateSystemView)coordinateSystemView)._traverseAxisView<ITraverseContext>((axis, traverseContext) => {
                ArrayExtension.push(axes, new[] { (ILineParallelAxisView)axis });
            }, null);
            // With fewer than two axes nothing is laid out, which also keeps GetAxisInterval from
            // dividing by zero.
            if (axes.Count <= 1)
            {
                return new _CoordinateSystemLayoutResult(null, null);
            }
            // Overlap checking stays on only while the axes are laid out and is turned off again
            // after the loop.
            context._checkOverlap = true;
            var definition = (IParallelCoordinateSystemDefinition)coordinateSystemView._getDefinition();
            var axisOption = definition._getParallelAxisOption();
            TitlePosition titlePosition = TitlePosition.Start;
            if (axisOption != null)
            {
                titlePosition = axisOption.titlePosition;
            }
            double? titleGap = null;
            if (axisOption != null)
            {
                titleGap = axisOption.titleGap;
            }
            // The gap falls back to 15 when there is no axis option or it has no titleGap.
            var gap = (0.0);
            if (titleGap.HasValue)
            {
                gap = titleGap.Value;
            }
            else
            {
                gap = 15;
            }
            var minSize = _calculateMinSizeValue(innerRectangle, definition._plotAreaOption.innerMinSize);
            var plotsMarginRectangle = context._plotsMarginRectangle;
            var content = this.MeasureContentRectangle(innerRectangle, render, axes, titlePosition, plotsMarginRectangle, minSize, gap);
            var interval = this.GetAxisInterval(content, axes);
            var top = content.top;
            for (var index = 0; index < axes.Count; index++)
            {
                var axis = ArrayExtension.get(axes, index);
                // Row index times interval offsets each band from the content top.
                var axisRectangle = new Rect(content.left, top + index * interval, content.width, interval);
                IRectangle titleRectangle;
                if (titlePosition == TitlePosition.Start)
                {
                    // The title fills from the inner left edge up to the gap before the axis. It
                    // is centred vertically on the axis line, spanning interval/2 above and below
                    // it.
                    var titleWidth = axisRectangle.left - gap - innerRectangle.left;
                    titleRectangle = new Rect(innerRectangle.left, axisRectangle.top - interval / 2, titleWidth, interval);
                }
                else
                {
                    var titleLeft = axisRectangle.right + gap;
                    var titleWidth = innerRectangle.right - titleLeft;
                    titleRectangle = new Rect(titleLeft, axisRectangle.top - interval / 2, titleWidth, interval);
                }
                // The scale maps values to x positions from the band's left edge to its right
                // edge.
                axis._scaleModel._setRange(new List<double> { axisRectangle.left, axisRectangle.right });
                // The content rectangle is exposed to the axis only during its own layout and is
                // cleared afterwards.
                context._lineCartesianCoordinateSystemContent = content;
                axis._layout(render, axisRectangle, context);
                context._lineCartesianCoordinateSystemContent = null;
                IAxisTitleView titleView = axis._titleView();
                if (titleView != null)
                {
                    titleView._layout(render, titleRectangle, context);
                }
            }
            context._checkOverlap = false;
            // The same content rectangle is returned for both results.
            return new _CoordinateSystemLayoutResult(content, content);
        }
    }
}
