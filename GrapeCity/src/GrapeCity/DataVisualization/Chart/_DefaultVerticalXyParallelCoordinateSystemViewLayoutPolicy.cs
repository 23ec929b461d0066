/*
 * Lays out a vertical parallel-coordinate plot. It collects the coordinate system's axis views and
 * measures the end axes and the inner axes to reserve room for titles and labels. It then splits
 * the remaining rectangle into equal columns, one per axis. `_layout` computes the plot rectangle:
 * it trims the sides by half-title widths, trims the title side by the tallest title plus the
 * configured gap, then applies plot margins or a minimum size. Each axis then gets a bottom-to-top
 * scale range and a rotated layout rectangle, and its title is placed above or below the plot.
 * `context._checkOverlap` is switched on only while this layout runs.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    [SuppressMessage("ReSharper", "ConvertToAutoProperty")]
    public class _DefaultVerticalXyParallelCoordinateSystemViewLayoutPolicy : _BaseXyParallelCoordinateSystemViewLayoutPolicy
    {
        /// <summary>
        /// Spacing between adjacent axes is the width split into count-1 intervals, so the first
        /// and last axes sit on the rectangle's edges; for example, width 300 with 4 axes gives
        /// 100.
        /// </summary>
        private double _calculateTitleGap(IRectangle innerRectangle, List<ILineParallelAxisView> valueAxisViews)
        {
            var count = valueAxisViews.Count;
            return innerRectangle.width / (count - 1);
        }

        private IRectangle _layout(IRectangle innerRectangle, IRender render, List<ILineParallelAxisView> valueAxisViews, TitlePosition titlePosition, IRectangle plotsMarginRectangle, ISize minSize, double configuredTitleGap)
        {
            var count = valueAxisViews.Count;
            // The two end axes are measured first with an even share of the full width, because
            // their title widths decide how far the plot is inset on the left and right.
            var leftMeasure = valueAxisViews.get(0)._measure(render, new Size(innerRectangle.width / count, innerRectangle.height));
            var rightMeasure = valueAxisViews.get(count - 1)._measure(render, new Size(innerRectangle.width / count, innerRectangle.height));

            var rectangle = innerRectangle.clone();
            var leftGap = leftMeasure._titleSize.width / 2;
            // On the right, the larger of half the title width or label plus line height is
            // reserved.
            var rightGap = Math.Max(rightMeasure._titleSize.width / 2, rightMeasure._lablesSize.height + rightMeasure._linesSize.height);

            rectangle.left += leftGap;
            rectangle.width -= leftGap;
            rectangle.width -= rightGap;
            var titleGap = _calculateTitleGap(rectangle, valueAxisViews);

            var titleHeight = Math.Max(leftMeasure._titleSize.height, rightMeasure._titleSize.height);
            var lableHeight = Math.Max(leftMeasure._labelSize.height, rightMeasure._labelSize.height);

            int i = 1;
            for (; i < count - 1; i++)
            {
                // Inner axes are measured with the real spacing; only the tallest title and label
                // heights are kept from them.
                var measure = valueAxisViews.get(i)._measure(render, new Size(titleGap, rectangle.height));
                titleHeight = Math.Max(titleHeight, measure._titleSize.height);
                lableHeight = Math.Max(lableHeight, measure._labelSize.height);
            }

            // With titles at the start, the top drops by the tallest title plus the configured gap
            // and half the label height comes off the bottom; the other branch mirrors this.
            if (titlePosition == TitlePosition.Start)
            {
                var deltaY = titleHeight + configuredTitleGap;
                var lableGap = lableHeight / 2;
                rectangle.top += deltaY;
                rectangle.height -= deltaY;
                rectangle.height -= lableGap;
            }
            else
            {
                var deltaY = lableHeight / 2;
                var titleGapI = titleHeight + configuredTitleGap;
                rectangle.top += deltaY;
                rectangle.height -= deltaY;
                rectangle.height -= titleGapI;
            }

            // Plot margins from the context take precedence over the minimum size; at most one of
            // them is applied.
            if (plotsMarginRectangle != null)
            {
                _applyPlotsMarginRectangle(rectangle, plotsMarginRectangle);
            }
            else if (minSize != null)
            {
                _completeRectangleSize(rectangle, minSize, innerRectangle);
            }

            // Margins or the minimum size can change the width, so every axis is measured again
            // when the spacing differs from the first estimate.
            var newTitleGap = _calculateTitleGap(rectangle, valueAxisViews);
            if (newTitleGap != titleGap)
            {
                foreach (var valueAxisView in valueAxisViews)
                {
                    valueAxisView._measure(render, new Size(newTitleGap, rectangle.height));
                }
            }
            return rectangle;
        }

        /// <summary>
        /// Grows the rectangle up to `minSize`. Width grows leftward, but the left edge is clamped
        /// to `innerRectangle.left`: width 80, min 100, left 15 and inner left 0 give left 0 and
        /// width 100. Height grows downward, and only the part that does not fit above
        /// `innerRectangle.bottom` moves the top up.
        /// </summary>
        private void _completeRectangleSize(IRectangle rectangle, ISize minSize, IRectangle innerRectangle)
        {
            var deltaWidth = 0d;
            var deltaHeight = 0d;
            if (rectangle.width < minSize.width)
            {
                deltaWidth = minSize.width - rectangle.width;
                rectangle.left = Math.Max(innerRectangle.left, rectangle.left - deltaWidth);
                rectangle.width += deltaWidth;
            }

            if (rectangle.height < minSize.height)
            {
                deltaHeight = minSize.height - rectangle.height;
                var deltaBottom = innerRectangle.bottom - rectangle.bottom;
                if (deltaBottom < deltaHeight)
                    rectangle.top -= deltaHeight - deltaBottom;
                rectangle.height += deltaHeight;
            }
        }

        protected override ICoordinateSystemLayoutResult _layoutCoordinateSystemView(IXyParallelCoordinateSystemView coordinateSystemView, IRender render, IRenderContext context, IRectangle innerRectangle)
        {
            var valueAxisViews = new List<ILineParallelAxisView>();
            coordinateSystemView._traverseAxisView<ITraverseContext>((axisView, traverseContext) =>
            {
                valueAxisViews.push((ILineParallelAxisView)axisView);
            }, null);

            // With fewer than two axes there is no spacing to divide by (count-1 would be zero),
            // so an empty result is returned.
            if (valueAxisViews.Count <= 1)
            {
                return new _CoordinateSystemLayoutResult(null, null);
            }

            // Overlap checking is enabled for all axis and title layouts below and cleared again
            // after the loop.
            context._checkOverlap = true;

            var definition = (IParallelCoordinateSystemDefinition)coordinateSystemView._getDefinition();
            var parallelAxisOption = definition._getParallelAxisOption();
            var titleGap = 0d;
            {
                // A missing option or unset `titleGap` falls back to 15.
                if (parallelAxisOption == null || parallelAxisOption.titleGap == null)
                {
                    titleGap = 15;
                }
                else
                {
                    titleGap = (double)parallelAxisOption.titleGap;
                }
            }

            // Without a parallel axis option, titles go at the start.
            var titlePosition = parallelAxisOption != null ? parallelAxisOption.titlePosition : TitlePosition.Start;

            var minSize = _calculateMinSizeValue(innerRectangle, definition._plotAreaOption.innerMinSize);


            var plotsMarginRectangle = context._plotsMarginRectangle;

            var realRectangle = _layout(innerRectangle, render, valueAxisViews, titlePosition, plotsMarginRectangle, minSize, titleGap);
            var startX = realRectangle.left;
            var titleGap2 = _calculateTitleGap(realRectangle, valueAxisViews);
            var valueAxisLength = valueAxisViews.Count;
            for (var i = 0; i < valueAxisLength; i++)
            {
                var valueAxisView = valueAxisViews.get(i);

                // Column i starts at `startX + i * spacing`; for example, left 50 and spacing 100
                // put axis 2 at 250.
                var rectangle = new Rect(startX + i * (titleGap2), realRectangle.top, titleGap2, realRectangle.height);

                // The range runs from bottom to top, so larger values are drawn higher.
                valueAxisView._scaleModel._setRange(new List<double>() { rectangle.bottom, rectangle.top });

                // The plot rectangle is exposed on the context only while this one axis lays out.
                context._lineCartesianCoordinateSystemContent = realRectangle;

                // Width and height are swapped, handing the axis a rotated rectangle for its
                // vertical run.
                var rectangle2 = new Rect(rectangle.left, rectangle.top, rectangle.height, rectangle.width);

                valueAxisView._layout(render, rectangle2, context);

                context._lineCartesianCoordinateSystemContent = null;

                var titleView = valueAxisView._titleView();

                if (titleView != null)
                {
                    Rect titleRectangle;
                    if (titlePosition == TitlePosition.Start)
                    {
                        // The title box is centred on the axis line, one spacing wide, and reaches
                        // from `innerRectangle.top` down to the title gap above the plot.
                        titleRectangle = new Rect(rectangle.left - titleGap2 / 2, innerRectangle.top, titleGap2, rectangle.top - titleGap - innerRectangle.top);
                    }
                    else
                    {
                        var height = innerRectangle.bottom - (rectangle.bottom + titleGap);
                        titleRectangle = new Rect(rectangle.left - titleGap2 / 2, rectangle.bottom + titleGap, titleGap2, height);
                    }
                    titleView._layout(render, titleRectangle, context);
                }
            }
            context._checkOverlap = false;
            return new _CoordinateSystemLayoutResult(realRectangle, realRectangle);
        }

        protected override IXyParallelCoordinateSystemView _convertCoordinateSystemView(ICoordinateSystemView view)
        {
            {
                // Only parallel views whose definition type is "VerticalParallelXy" are accepted;
                // anything else gives null.
                if (view is IParallelCoordinateSystemView && view._getDefinition()._type == "VerticalParallelXy")
                {
                    return view as IXyParallelCoordinateSystemView;
                }
            }

            return null;
        }
    }
}
