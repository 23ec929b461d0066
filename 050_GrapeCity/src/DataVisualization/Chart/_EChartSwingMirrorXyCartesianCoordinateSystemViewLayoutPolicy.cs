/*
 * Lays out a mirrored XY Cartesian system in which a central band holds the vertical axis. Each
 * horizontal axis gets half of the remaining plot width: the right half when it runs forward, the
 * left half otherwise. Before the base layout runs, the width of the first vertical line axis is
 * measured and stored in a field, and both overrides below read that field. The vertical axis
 * reads the full plot content from the render context. That context value is set only for the
 * duration of the axis's own layout call.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;
using static GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
    public class _EChartSwingMirrorXyCartesianCoordinateSystemViewLayoutPolicy : _EChartMirrorXyCartesianCoordinateSystemViewLayoutPolicy
    {
        /// <summary>
        /// Width of the central band reserved for the vertical axis, in the same units as the plot
        /// rectangles; it is 0 when there is no vertical line axis to measure.
        /// </summary>
        private double _horizaontalAxisWidth;
        public _EChartSwingMirrorXyCartesianCoordinateSystemViewLayoutPolicy(
            ICoordinateSystemLayoutOption layoutOption
            )
            : base(layoutOption
                  )
        {
            _horizaontalAxisWidth = 0;
        }

        protected override ICoordinateSystemLayoutResult _layoutCoordinateSystemView(
            IXyCartesianCoordinateSystemView coordinateSystemView,
            IRender render,
            IRenderContext context,
            IRectangle rectangle
            )
        {
            // Recomputed on every layout before delegating, because _setHorizontalAxisRange and
            // _layoutVerticalAxisView read it, and a stale value would misplace the central band
            // and the axis ranges.
            _horizaontalAxisWidth = _compute_horizontal_bar_width(render, rectangle, coordinateSystemView);
            return base._layoutCoordinateSystemView(coordinateSystemView, render, context, rectangle);
        }

        protected override void _setHorizontalAxisRange(
            ILineAxisView horizontalAxisView,
            IRectangle plotLogicRect,
            bool scaleDirty
            )
        {
            // Example: left 0, width 400 and a band of 40 give width 360; a forward axis gets
            // [220, 400] and a reverse one gets [0, 180], which leaves 180 to 220 for the band.
            var width = plotLogicRect.width - _horizaontalAxisWidth;
            if (horizontalAxisView._getIsForwardDirection() == true)
            {
                // scaleDirty only chooses between _setRange and _internalSetRange; both branches
                // pass the same bounds.
                if (scaleDirty)
                {
                    horizontalAxisView._scaleModel._setRange(
                        new List<double>() {
                            plotLogicRect.right - width * 0.5,
                            plotLogicRect.right
                        }
                    );
                }
                else
                {
                    horizontalAxisView._scaleModel._internalSetRange(
                        new List<double>() {
                            plotLogicRect.right - width * 0.5,
                            plotLogicRect.right
                        }
                    );
                }
            }
            else
            {
                if (scaleDirty)
                {
                    horizontalAxisView._scaleModel._setRange(
                        new List<double>() {
                            plotLogicRect.left,
                            plotLogicRect.left + width * 0.5
                        }
                    );
                }
                else
                {
                    horizontalAxisView._scaleModel._internalSetRange(
                        new List<double>() {
                            plotLogicRect.left,
                            plotLogicRect.left + width * 0.5
                        }
                    );
                }
            }
        }

        protected override void _layoutVerticalAxisView(
            ILineAxisView axisView,
            IRender render,
            IRectangle rectangle,
            IRenderContext context,
            _Padding padding,
            IRectangle plotLogicRect,
            IRectangle plotRect,
            ILineAxisView horizontalBaseAxisView
            )
        {
            // Same split as the horizontal range but taken from plotRect, so the band starts where
            // the left half ends.
            var width = plotRect.width - _horizaontalAxisWidth;
            // The third and fourth arguments carry the plot height and the band width in swapped
            // order; _SwingVerticalLineAxisView._layoutContent swaps them back before use.
            var rect = new Rect(plotRect.left + width * 0.5, plotLogicRect.top, plotLogicRect.height, _horizaontalAxisWidth);
            // The vertical axis view returns early from its content layout when this is null, so
            // it is set just before _layout and cleared right after so it does not outlive this
            // call.
            context._lineCartesianCoordinateSystemContent = new Rect(plotLogicRect.left, plotLogicRect.top, plotRect.width, plotLogicRect.height);
            axisView._layout(render, rect, context);
            context._lineCartesianCoordinateSystemContent = null;
        }

        /// <summary>
        /// Returns 0 when there are no vertical axes or the first one is not a line axis. Otherwise
        /// it takes one entry of the measured width list: index 1 when the axis has an other side,
        /// index 0 otherwise.
        /// </summary>
        private double _compute_horizontal_bar_width(IRender render, IRectangle rectangle, IXyCartesianCoordinateSystemView coordinateSystemView)
        {
            var verticalChartAxisViews = coordinateSystemView._getVerticalAxisViews();

            if (verticalChartAxisViews.Count == 0)
            {
                return 0;
            }

            IAxisView axisView = verticalChartAxisViews.get(0);
            if (axisView is ILineAxisView)
            {
                var lineAxisView = (ILineAxisView)axisView;

                var axisViewWidths = _getVerticanAxisViewWidth(lineAxisView, rectangle.size, render);

                if (lineAxisView._hasOtherSide())
                {
                    return axisViewWidths.get(1);
                }
                else
                {

                    return axisViewWidths.get(0);

                }
            }

            return 0;
        }
    }
}
