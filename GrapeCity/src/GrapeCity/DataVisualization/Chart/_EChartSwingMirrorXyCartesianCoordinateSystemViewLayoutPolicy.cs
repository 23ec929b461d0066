/*
 * Lays out a mirrored XY cartesian chart as two horizontal halves, with the vertical axis drawn in
 * a strip between them. Each layout call first measures that strip's width into a field and then
 * runs the base layout. The horizontal range override gives each axis half of the width left after
 * the strip. The vertical axis override places the strip in the gap between the halves. Both
 * overrides read the width stored by the most recent call of _layoutCoordinateSystemView.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using static GrapeCity.DataVisualization.TypeScript.Functions;

namespace GrapeCity.DataVisualization.Chart
{
    public class _EChartSwingMirrorXyCartesianCoordinateSystemViewLayoutPolicy : _EChartMirrorXyCartesianCoordinateSystemViewLayoutPolicy
    {
        /// <summary>
        /// Width of the strip reserved for the vertical axis. It is 0 until a layout pass measures
        /// it, and it stays 0 when there is no vertical axis or the first one is not an
        /// ILineAxisView.
        /// </summary>
        private double _verticalAxisWidth;
        public _EChartSwingMirrorXyCartesianCoordinateSystemViewLayoutPolicy(ICoordinateSystemLayoutOption layoutOption) : base(layoutOption)
        {
            this._verticalAxisWidth = 0;
        }
        protected override ICoordinateSystemLayoutResult _layoutCoordinateSystemView(IXyCartesianCoordinateSystemView coordinateSystemView, IRender render, IRenderContext context, IRectangle rectangle)
        {
            // The width is stored before the base call so the overrides that read it get this
            // pass's value rather than the previous pass's.
            this._verticalAxisWidth = this._getVerticalAxisWidth(render, rectangle, coordinateSystemView);
            return base._layoutCoordinateSystemView(coordinateSystemView, render, context, rectangle);
        }

        protected override void _setHorizontalAxisRange(ILineAxisView horizontalAxisView, IRectangle plotLogicRect, bool scaleDirty)
        {
            // n is the plot width left once the central axis strip is removed; each side of the
            // mirror gets n * 0.5.
            var n = plotLogicRect.width - this._verticalAxisWidth;
            var forwardDirection = horizontalAxisView._getIsForwardDirection();

            // Example: left 0, width 400 and strip 40 give n = 360. A forward axis then gets [220,
            // 400], the right half, and any other axis gets [0, 180], the left half.
            if (forwardDirection == true)
            {
                // A dirty scale goes through _setRange; otherwise _internalSetRange applies the
                // same range.
                if (scaleDirty) horizontalAxisView._scaleModel._setRange(new List<double> { plotLogicRect.right - n * 0.5, plotLogicRect.right });
                else horizontalAxisView._scaleModel._internalSetRange(new List<double> { plotLogicRect.right - n * 0.5, plotLogicRect.right });
            }
            else
            {
                if (scaleDirty) horizontalAxisView._scaleModel._setRange(new List<double> { plotLogicRect.left, plotLogicRect.left + n * 0.5 });
                else horizontalAxisView._scaleModel._internalSetRange(new List<double> { plotLogicRect.left, plotLogicRect.left + n * 0.5 });
            }
        }

        protected override void _layoutVerticalAxisView(ILineAxisView axisView, IRender render, IRectangle rectangle, IRenderContext context, _Padding padding, IRectangle plotLogicRect, IRectangle plotRect, ILineAxisView horizontalBaseAxisView)
        {
            var n = plotRect.width - this._verticalAxisWidth;
            // With plotRect left 0, width 400 and strip 40, the strip runs from x = 180 to 220,
            // exactly the gap between the two halves. Width and height are passed swapped, as plot
            // height and strip width; _SwingVerticalLineAxisView swaps them back.
            var e = new Rect(plotRect.left + n * 0.5, plotLogicRect.top, plotLogicRect.height, this._verticalAxisWidth);
            // The axis view only lays out its labels while this content rectangle is set, so it is
            // set just for this call and cleared afterwards.
            context._lineCartesianCoordinateSystemContent = new Rect(plotLogicRect.left, plotLogicRect.top, plotRect.width, plotLogicRect.height);
            axisView._layout(render, e, context);
            context._lineCartesianCoordinateSystemContent = null;
        }

        private double _getVerticalAxisWidth(IRender render, IRectangle rectangle, IXyCartesianCoordinateSystemView coordinateSystemView)
        {
            var i = coordinateSystemView._getVerticalAxisViews();
            if (i.Count == 0)
            {
                return 0;
            }
            var f = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(i, 0) as ILineAxisView;
            if (f == null)
            {
                return 0;
            }
            // The measured widths hold two values: index 0 is used when the axis has no other
            // side, and index 1 when it does.
            var r = _getVerticanAxisViewWidth(f, rectangle.size, render);
            if (!f._hasOtherSide())
            {
                return GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(r, 0);
            }
            return GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(r, 1);
        }
    }
}
