/*
 * Lays out a parallel coordinate system whose axes are horizontal lines stacked from top to
 * bottom. _layoutCoordinateSystemView collects the axes, gets the plot rectangle from
 * _calculatePlotRectangle, then splits its height into equal gaps. Each axis gets a band and a
 * title rectangle on the start or end side. _calculatePlotRectangle measures the axes to reserve
 * room for the outer titles and labels, then applies a margin rectangle or a minimum size. The
 * shared context has _checkOverlap set for the whole layout and
 * _lineCartesianCoordinateSystemContent set only around each axis layout.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DefaultHorizontalXyParallelCoordinateSystemViewLayoutPolicy : _BaseXyParallelCoordinateSystemViewLayoutPolicy
    {
        /// <summary>
        /// Divides by Count - 1, so the first and last axes sit on the top and bottom edges. For
        /// example, a height of 300 with 4 axes gives 100. It needs at least two axes, which
        /// _layoutCoordinateSystemView checks before calling.
        /// </summary>
        private double _getAxisGap(IRectangle rect, List<ILineParallelAxisView> axes)
        {
            return rect.height / (axes.Count - 1);
        }

        private IRectangle _calculatePlotRectangle(IRectangle rect, IRender render, List<ILineParallelAxisView> axes, TitlePosition titlePosition, IRectangle marginRectangle, ISize minSize)
        {
            // The first and last axes are measured against the full rectangle to find how far the
            // top title and the bottom labels reach past the axis lines.
            var m = axes.get(0)._measure(render, new Size(rect.width, rect.height));
            var ch = axes.get(axes.Count - 1)._measure(render, new Size(rect.width, rect.height));

            // Shrinking acts on clone, because rect is still needed unchanged as the container for
            // _applyInnerMinSize.
            var clone = rect.clone();

            // The top axis lies on the top edge, so only half its title height is reserved above
            // it.
            var topGap = m._titleSize.height / 2;
            var bottomGap = Math.b(ch._titleSize.height / 2, ch._lablesSize.height + ch._linesSize.height);

            clone.top += topGap;
            clone.height -= topGap;
            clone.height -= bottomGap;

            // fs is a provisional gap, used as the band height when measuring each axis below.
            var fs = this._getAxisGap(clone, axes);

            double maxTitleWidth = 0, maxStartLabelWidth = 0, maxEndLabelWidth = 0;

            foreach (var g in axes)
            {
                var j = g._measure(render, new Size(clone.width, fs));
                maxTitleWidth = Math.b(maxTitleWidth, j._titleSize.width);
                var labelTexts = g._majorTickLabelViews();

                var labelCount = labelTexts.Count;
                if (labelCount > 0)
                {
                    var firstLabelSize = g._measureLabelSize(render, new Size(clone.width, fs), labelTexts.get(0));
                    var lastLabelSize = labelCount == 1
                        ? firstLabelSize
                        : g._measureLabelSize(render, new Size(clone.width, fs), labelTexts.get(labelCount - 1));

                    // On a reversed scale the last label is drawn at the start, so the first and
                    // last widths swap roles.
                    if (g._scaleModel._getReversed())
                    {
                        maxStartLabelWidth = Math.b(maxStartLabelWidth, lastLabelSize.width);
                        maxEndLabelWidth = Math.b(maxEndLabelWidth, firstLabelSize.width);
                    }
                    else
                    {
                        maxStartLabelWidth = Math.b(maxStartLabelWidth, firstLabelSize.width);
                        maxEndLabelWidth = Math.b(maxEndLabelWidth, lastLabelSize.width);
                    }
                }
            }

            var titleGap = 15;

            switch (titlePosition)
            {
                // With titles at the start, the widest title plus titleGap is taken from the left
                // and half the end label width from the right. For example, a title of 60 and an
                // end label of 20 give left += 75 and width -= 85.
                case TitlePosition.Start:
                    {
                        var tmp = maxTitleWidth + titleGap;
                        var n1 = maxEndLabelWidth / 2;
                        clone.left += tmp;
                        clone.width -= tmp;
                        clone.width -= n1;
                        break;
                    }
                case TitlePosition.End:
                    {
                        var hn1 = maxStartLabelWidth / 2;
                        var pn = maxTitleWidth + titleGap;
                        clone.left += hn1;
                        clone.width -= hn1;
                        clone.width -= pn;
                        break;
                    }
            }

            // A margin rectangle takes precedence, and the minimum size is applied only when no
            // margin is given.
            if (marginRectangle != null)
            {
                _applyPlotsMarginRectangle(clone, marginRectangle);
            }
            else if (minSize != null)
            {
                this._applyInnerMinSize(clone, minSize, rect);
            }

            // If margins or the minimum size changed the gap, every axis is measured again with
            // the final band height so later layout uses matching sizes.
            var newGap = this._getAxisGap(clone, axes);
            if (newGap != fs)
            {
                foreach (var g in axes)
                {
                    g._measure(render, new Size(clone.width, newGap));
                }
            }

            return clone;
        }

        /// <summary>
        /// Widens rect to minSize.width, growing to the right while the container has room there,
        /// and otherwise moving left by the shortfall. For example, width 80, minimum 100 and
        /// rightGap 5 give left -= 15 and width += 20. Height grows by the full gap, with top
        /// combined with container.top through Math.b.
        /// </summary>
        private void _applyInnerMinSize(IRectangle rect, ISize minSize, IRectangle container)
        {
            var limitWidth = minSize.width;

            if (rect.width < limitWidth)
            {
                var widthGap = limitWidth - rect.width;

                var rightGap = container.right - rect.right;

                if (rightGap >= widthGap)
                {
                    rect.width += widthGap;
                }
                else
                {
                    rect.left -= widthGap - rightGap;
                    rect.width += widthGap;
                }
            }

            var limitHeight = minSize.height;

            if (rect.height < limitHeight)
            {
                var heightGap = limitHeight - rect.height;
                rect.top = Math.b(container.top, rect.top - heightGap);
                rect.height += heightGap;
            }
        }

        /// <summary>
        /// Accepts only parallel views whose definition type is "HorizontalParallelXy", and returns
        /// null for any other view.
        /// </summary>
        protected override IXyParallelCoordinateSystemView _convertCoordinateSystemView(ICoordinateSystemView view)
        {
            if (!(view is IParallelCoordinateSystemView))
            {
                return null;
            }

            switch (view._getDefinition()._type)
            {
                case "HorizontalParallelXy":
                    return view as IXyParallelCoordinateSystemView;
            }

            return null;
        }

        protected override ICoordinateSystemLayoutResult _layoutCoordinateSystemView(IXyParallelCoordinateSystemView coordinateSystemView, IRender render, IRenderContext context, IRectangle innerRectangle)
        {
            // Axes are stacked in traversal order, so the first axis visited becomes the top line.
            var axes = new List<ILineParallelAxisView>();
            ((IParallelCoordinateSystemView)coordinateSystemView)._traverseAxisView<ITraverseContext>(
                delegate (IParallelAxisView axisView, ITraverseContext traverseContext)
                {
                    axes.push((ILineParallelAxisView)axisView);
                },
                null);

            // With fewer than two axes no gap can be computed, so a result with null rectangles is
            // returned.
            if (axes.Count <= 1)
            {
                return new _CoordinateSystemLayoutResult(null, null);
            }

            context._checkOverlap = true;

            var coordinateSystemDefinition1 = (IParallelCoordinateSystemDefinition)(coordinateSystemView._getDefinition());
            var parallelAxisOption = coordinateSystemDefinition1._getParallelAxisOption();

            // get titlePosition
            var titlePosition = parallelAxisOption != null ? parallelAxisOption.titlePosition : TitlePosition.Start;

            // When the option or its titleGap is absent, the title gap falls back to 15.
            double titleGap;
            if (parallelAxisOption != null && parallelAxisOption.titleGap.HasValue)
            {
                titleGap = parallelAxisOption.titleGap.Value;
            }
            else
            {
                titleGap = 15;
            }

            var plotAreaRect = context._plotsMarginRectangle;
            // The context's plots margin rectangle and the min size computed from innerMinSize
            // both go to _calculatePlotRectangle, which uses at most one of them.
            var plotSizeAfterMargin = this._calculatePlotRectangle(innerRectangle, render, axes, titlePosition, plotAreaRect, _calculateMinSizeValue(innerRectangle, coordinateSystemDefinition1._plotAreaOption.innerMinSize));

            var gap = this._getAxisGap(plotSizeAfterMargin, axes);

            double top = plotSizeAfterMargin.top;

            for (var i = 0; i < axes.Count; ++i)
            {
                var lineAxisView = axes.get(i);

                // Axis i starts at top + i * gap. For example, with top 20 and gap 100, axis 2
                // starts at 220.
                var startRange = top + i * gap;
                var tickLabelArea = new Rect(plotSizeAfterMargin.left, startRange, plotSizeAfterMargin.width, gap);

                IRectangle titleRect;
                switch (titlePosition)
                {
                    case TitlePosition.Start:
                        {
                            // The title spans from the inner rectangle's left edge to titleGap
                            // before the band. Shifting up by gap / 2 centres it on the axis line.
                            var titleWidth = tickLabelArea.left - titleGap - innerRectangle.left;
                            titleRect = new Rect(innerRectangle.left, tickLabelArea.top - gap / 2, titleWidth, gap);
                            break;
                        }
                    default:
                        {
                            var titleWidth = innerRectangle.right - (tickLabelArea.right + titleGap);
                            titleRect = new Rect(tickLabelArea.right + titleGap, tickLabelArea.top - gap / 2, titleWidth, gap);
                            break;
                        }
                }

                // The scale range is set to the band's horizontal extent, so axis values map from
                // left to right across the plot.
                lineAxisView._scaleModel._setRange(new List<double> { tickLabelArea.left, tickLabelArea.right });
                // The plot rectangle is exposed through the context only while this axis lays out,
                // and is cleared afterwards.
                context._lineCartesianCoordinateSystemContent = plotSizeAfterMargin;
                lineAxisView._layout(render, tickLabelArea, context);
                context._lineCartesianCoordinateSystemContent = null;

                var titleView = lineAxisView._titleView();
                if (titleView != null)
                {
                    titleView._layout(render, titleRect, context);
                }
            }

            context._checkOverlap = false;
            // The same plot rectangle is passed as both parts of the result.
            return new _CoordinateSystemLayoutResult(plotSizeAfterMargin, plotSizeAfterMargin);
        }
    }
}
