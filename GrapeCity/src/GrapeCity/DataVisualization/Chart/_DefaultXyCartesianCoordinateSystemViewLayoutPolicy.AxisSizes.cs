/*
 * Sizes the axes of an x/y cartesian coordinate system and picks how many ticks their scales use.
 * ComputeAxisHeights and ComputeAxisWidths measure an axis inside a suggested size and clamp the
 * result to that suggestion. A forced size then overrides the result and a forced maximum caps it,
 * and each returns a list of the size and the labels size. SetAxisTickNumber and ApplyAxisLayout
 * set an explicit tick count only when the scale has no usable major unit or would yield more than
 * 1000 ticks, deriving it from the available length divided by the label size plus 6. LayoutAxes
 * sets the ranges of the vertical axes first and then the horizontal axes, setting tick counts
 * only when measuring.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public partial class _DefaultXyCartesianCoordinateSystemViewLayoutPolicy : _BaseCoordinateSystemViewLayoutPolicy<IXyCartesianCoordinateSystemView>
    {
        /// <summary>
        /// Returns a list of two values: the axis height, and the labels height. The labels height
        /// stays 0 unless the axis has an other side.
        /// </summary>
        private System.Collections.Generic.List<System.Double> ComputeAxisHeights(ILineAxisView axisView, ISize availableSize, IRender render)
        {
            var height = 0D;
            var labelsHeight = 0D;
            var width = availableSize.width;
            var nearHeight = 0D;
            var farHeight = 0D;
            // True only when neither a forced height nor a forced maximum height applies; it
            // decides whether the axis may use 75% or 100% of the available height.
            var noForcedHeight = true;
            var forcedHeight = axisView._getForceHeight(availableSize.height);
            if (forcedHeight.HasValue)
            {
                noForcedHeight = false;
            }
            else
            {
                forcedHeight = axisView._getForceMaxHeight(availableSize.height);
                if (forcedHeight.HasValue)
                {
                    noForcedHeight = false;
                }
            }
            var suggestHeight = axisView._getSuggestHeight(availableSize.height);
            var viewPosition = axisView.getViewPosition();
            // Worked example: an available height of 400 with no forced height gives a maxHeight
            // of 300, and a suggestion of 80 then measures at min(300, 80) = 80.
            var ratio = noForcedHeight ? 0.75 : 1D;
            var maxHeight = availableSize.height * ratio;
            // Only the slot that matches the view position receives the clamped suggestion; the
            // other slot stays 0.
            if (viewPosition == GrapeCity.DataVisualization.Options.Position.Bottom)
            {
                nearHeight = GrapeCity.DataVisualization.TypeScript.Math.Min(maxHeight, suggestHeight);
            }
            else if (viewPosition == GrapeCity.DataVisualization.Options.Position.Top)
            {
                farHeight = GrapeCity.DataVisualization.TypeScript.Math.Min(maxHeight, suggestHeight);
            }
            else
            {
                // For any other view position, the suggestion itself is clamped so that the later
                // cap in the measure and result steps uses the reduced value.
                suggestHeight = GrapeCity.DataVisualization.TypeScript.Math.Min(maxHeight, suggestHeight);
            }
            ISize measureSize = null;
            // When the axis is Near but its view position is not Bottom, nearHeight is still 0, so
            // the axis is measured with zero height. The same applies to Far when the view
            // position is not Top.
            if (axisView.position == GrapeCity.DataVisualization.Options.AxisPosition.Near)
            {
                measureSize = new Size(width, nearHeight);
            }
            else if (axisView.position == GrapeCity.DataVisualization.Options.AxisPosition.Far)
            {
                measureSize = new Size(width, farHeight);
            }
            else
            {
                measureSize = new Size(width, GrapeCity.DataVisualization.TypeScript.Math.Min(maxHeight, suggestHeight));
            }
            var metrics = axisView._measure(render, measureSize);
            // With an other side, only the lines part counts toward the axis height, and the
            // labels height is reported separately without clamping.
            if (axisView._hasOtherSide())
            {
                var linesHeight = metrics._linesSize.height;
                if (linesHeight > suggestHeight)
                {
                    linesHeight = suggestHeight;
                }
                height = linesHeight;
                labelsHeight = metrics._lablesSize.height;
            }
            else
            {
                var sizeHeight = metrics.Size.height;
                if (sizeHeight > suggestHeight)
                {
                    sizeHeight = suggestHeight;
                }
                height = sizeHeight;
            }
            // The forced height is read again here so that it replaces the measured height
            // outright. The forced maximum can then only lower it.
            var forceHeight = axisView._getForceHeight(availableSize.height);
            if (forceHeight.HasValue)
            {
                height = forceHeight.Value;
            }
            var forceMaxHeight = axisView._getForceMaxHeight(availableSize.height);
            if (forceMaxHeight.HasValue && height > forceMaxHeight.Value)
            {
                height = forceMaxHeight.Value;
            }
            return new System.Collections.Generic.List<System.Double> {
                height,
                labelsHeight
            };
        }

        /// <summary>
        /// Mirrors ComputeAxisHeights for width: it measures at the suggested width and the full
        /// available height, with no 75% reduction. It returns the width and the labels width,
        /// reading both from the height fields of the measured sizes.
        /// </summary>
        private System.Collections.Generic.List<System.Double> ComputeAxisWidths(ILineAxisView axisView, ISize availableSize, IRender render)
        {
            var width = 0D;
            var labelsWidth = 0D;
            var suggestWidth = axisView._getSuggestWidth(availableSize.width);
            var metrics = axisView._measure(render, new Size(suggestWidth, availableSize.height));
            if (axisView._hasOtherSide())
            {
                var linesWidth = metrics._linesSize.height;
                if (linesWidth > suggestWidth)
                {
                    linesWidth = suggestWidth;
                }
                width = linesWidth;
                labelsWidth = metrics._lablesSize.height;
            }
            else
            {
                var sizeWidth = metrics.Size.height;
                if (sizeWidth > suggestWidth)
                {
                    sizeWidth = suggestWidth;
                }
                width = sizeWidth;
            }
            // A forced width wins over the measured value, and a forced maximum width caps
            // whichever value remains.
            var forceWidth = axisView._getForceWidth(availableSize.width);
            if (forceWidth.HasValue)
            {
                width = forceWidth.Value;
            }
            var forceMaxWidth = axisView._getForceMaxWidth(availableSize.width);
            if (forceMaxWidth.HasValue && width > forceMaxWidth.Value)
            {
                width = forceMaxWidth.Value;
            }
            return new System.Collections.Generic.List<System.Double> {
                width,
                labelsWidth
            };
        }

        /// <summary>
        /// Sets the tick count along the height of an axis, using the tallest label measured at the
        /// suggested width. It leaves the scale untouched when it has a usable major unit with at
        /// most 1000 ticks.
        /// </summary>
        private void SetAxisTickNumber(ILineAxisView axisView, ISize availableSize, IRender render)
        {
            var height = availableSize.height;
            var measureSize = new Size(axisView._getSuggestWidth(availableSize.width), height);
            var labelSize = axisView._measureMaxLabelSize(render, measureSize);
            var scale = axisView._scaleModel._scale;
            var majorUnit = scale._getMajorUnit();
            // A NaN major unit means the scale has no step of its own, so a tick count must be
            // supplied.
            var needTickNumber = GrapeCity.DataVisualization.TypeScript.Functions.isNaN(majorUnit);
            if (!needTickNumber)
            {
                // Counts ticks as ceil(range / majorUnit) + 1. For example, a range of 0 to 5000
                // with a unit of 1 gives 5001 ticks, which is more than 1000 and forces a computed
                // count.
                if (GrapeCity.DataVisualization.TypeScript.Math.ceil(new System.Nullable<System.Double>((scale.niceMax() - scale.niceMin()) / majorUnit)) + 1D > 1000D)
                {
                    needTickNumber = true;
                }
            }
            if (needTickNumber)
            {
                if (height > 0D)
                {
                    // Each label takes its height plus 6 units of spacing. For example, a height
                    // of 300 with 14-high labels gives 300 / 20 = 15 ticks. Values below 1 are
                    // raised to 1.
                    var tickNumber = height / (labelSize.height + 6D);
                    var scaleModel = axisView._scaleModel;
                    scaleModel._setTickNumber(tickNumber < 1D ? 1D : tickNumber);
                }
                else
                {
                    // A height of zero or less still yields one tick, so the scale is never left
                    // without a count.
                    axisView._scaleModel._setTickNumber(1D);
                }
            }
        }

        /// <summary>
        /// Repeats the height budgeting of ComputeAxisHeights to pick the measure size, then sets a
        /// tick count along the width instead of the height. It uses the widest label plus 6 units
        /// of spacing.
        /// </summary>
        private void ApplyAxisLayout(ILineAxisView axisView, ISize availableSize, IRender render)
        {
            var width = availableSize.width;
            var nearHeight = 0D;
            var farHeight = 0D;
            var noForcedHeight = true;
            var forcedHeight = axisView._getForceHeight(availableSize.height);
            if (!forcedHeight.HasValue)
            {
                forcedHeight = axisView._getForceMaxHeight(availableSize.height);
            }
            if (forcedHeight.HasValue)
            {
                noForcedHeight = false;
            }
            var suggestHeight = axisView._getSuggestHeight(availableSize.height);
            var viewPosition = axisView.getViewPosition();
            // The 75% limit applies only when neither a forced height nor a forced maximum height
            // is present.
            var maxHeight = availableSize.height * (noForcedHeight ? 0.75 : 1D);
            if (viewPosition == GrapeCity.DataVisualization.Options.Position.Bottom)
            {
                nearHeight = GrapeCity.DataVisualization.TypeScript.Math.Min(maxHeight, suggestHeight);
            }
            else if (viewPosition == GrapeCity.DataVisualization.Options.Position.Top)
            {
                farHeight = GrapeCity.DataVisualization.TypeScript.Math.Min(maxHeight, suggestHeight);
            }
            else
            {
                suggestHeight = GrapeCity.DataVisualization.TypeScript.Math.Min(maxHeight, suggestHeight);
            }
            ISize measureSize = null;
            if (axisView.position == GrapeCity.DataVisualization.Options.AxisPosition.Near)
            {
                measureSize = new Size(width, nearHeight);
            }
            else if (axisView.position == GrapeCity.DataVisualization.Options.AxisPosition.Far)
            {
                measureSize = new Size(width, farHeight);
            }
            else
            {
                measureSize = new Size(width, GrapeCity.DataVisualization.TypeScript.Math.Min(maxHeight, suggestHeight));
            }
            var labelSize = axisView._measureMaxLabelSize(render, measureSize);
            var scale = axisView._scaleModel._scale;
            var majorUnit = scale._getMajorUnit();
            var needTickNumber = GrapeCity.DataVisualization.TypeScript.Functions.isNaN(majorUnit);
            if (!needTickNumber)
            {
                if (GrapeCity.DataVisualization.TypeScript.Math.ceil(new System.Nullable<System.Double>((scale.niceMax() - scale.niceMin()) / majorUnit)) + 1D > 1000D)
                {
                    needTickNumber = true;
                }
            }
            if (needTickNumber)
            {
                if (width > 0D)
                {
                    // For example, a width of 600 with labels 54 wide gives 600 / 60 = 10 ticks.
                    // Values below 1 are raised to 1.
                    var tickNumber = width / (labelSize.width + 6D);
                    axisView._scaleModel._setTickNumber(tickNumber < 1D ? 1D : tickNumber);
                }
                else
                {
                    axisView._scaleModel._setTickNumber(1D);
                }
            }
        }

        /// <summary>
        /// Asks each cartesian plot view to set up its axis scale with the renderer and skips every
        /// other kind of plot view.
        /// </summary>
        private void InitCartesianAxisScales(IPlotListView plotListView, IRender render)
        {
            var plotViews = plotListView._getPlotViews();
            for (var index = 0; index < plotViews.Length; index++)
            {
                var plotView = plotViews[index];
                if (plotView is ICartesianPlotView)
                {
                    (plotView as ICartesianPlotView)._initAxisScale(render);
                }
            }
        }

        /// <summary>
        /// Vertical axes get a size of the full bounds width by the plot height, and horizontal
        /// axes get the plot width by the full bounds height. Ranges are always set from plotRect.
        /// </summary>
        private void LayoutAxes(IXyCartesianCoordinateSystemView coordinateSystemView, IRectangle bounds, IRectangle plotRect, IRender render, bool measure)
        {
            var verticalSize = new Size(bounds.width, plotRect.height);
            foreach (var verticalAxisView in coordinateSystemView._getVerticalAxisViews())
            {
                _setVerticalAxisRange((ILineAxisView)verticalAxisView, plotRect, measure);
                // Tick counts are recomputed only during a measure pass; otherwise just the ranges
                // are updated.
                if (measure)
                {
                    this.SetAxisTickNumber((ILineAxisView)verticalAxisView, verticalSize, render);
                }
            }
            var horizontalSize = new Size(plotRect.width, bounds.height);
            foreach (var horizontalAxisView in coordinateSystemView._getHorizontalAxisViews())
            {
                _setHorizontalAxisRange((ILineAxisView)horizontalAxisView, plotRect, measure);
                if (measure)
                {
                    // Horizontal axes go through ApplyAxisLayout so that their tick count follows
                    // the plot width and the label widths.
                    this.ApplyAxisLayout((ILineAxisView)horizontalAxisView, horizontalSize, render);
                }
            }
        }
    }
}
