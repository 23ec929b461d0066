/*
 * Provides the plot view's radar center lookup, hit testing and axis scale initialization. Hit
 * testing drops points on other z-levels, and points outside the plot outline when clipping or a
 * filtered data scale applies. It then asks the child visual views from last to first. Axis scale
 * setup resets both axes' range padding to zero, widens it with each padding-aware overlay's
 * requests, then calls _analysisFitRangePadding.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Base class for cartesian plot views.
    /// Represents view object for all cartesian plots
    /// </summary>
    public abstract partial class _BaseCartesianPlotView<TOwnerView, TGroupView, TSeriesView, TPointView>
        : _BasePlotView<TOwnerView, ICartesianPlotDefinition, ICartesianPlotDataModel, TPointView>, ICartesianPlotView
        where TOwnerView : IPlotListLayoutView
        where TGroupView : ICartesianGroupView
        where TSeriesView : ICartesianSeriesView
        where TPointView : ICartesianPointView
    {
        /// <summary>
        /// 获取雷达图的圆心纵坐标
        /// </summary>
        public double GetCenterY()
        {
            AxisMode axisMode = this._getAxisMode();
            switch (axisMode)
            {
                case AxisMode.Radial:
                case AxisMode.Polygonal:
                    // A missing center drops out of the switch to the rectangle midpoint, as does
                    // every non-radial mode; e.g. top 10 and height 200 give 110.
                    if (this._getCenter() != null)
                    {
                        return this._getCenter().y;
                    }
                    break;
            }
            return this._rectangle().top + this._rectangle().height / 2;
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            bool result = true;
            int idx = this._visualViews.Count - 1;
            HitTestResult part;
            if (this._zLevel != currentZLevel)
            {
                // There's no sense to hittest a layer which is not currently being rendered
                // This layer's contents should be skipped
                return null;
            }
            // Without clipping or a filtered data scale, result stays true and every point reaches
            // the child views.
            if (this._getClippingMode() == ClippingMode.Clip || this.HasFilteredDataScale())
            {
                switch (this._getAxisMode())
                {
                    case AxisMode.Cartesian:
                        var rect = this._getCartesianOutlineRectangle();
                        // A missing outline rectangle counts as a miss rather than an error.
                        result = rect != null && rect.contains(point);
                        break;
                    default:
                        // Radial and polygonal modes test against the outline path instead of a
                        // rectangle.
                        var path = _getRadialOutlinePath();
                        _PathUtil pathUtil = new _PathUtil();
                        result = pathUtil.contain(path, point.x, point.y);
                        break;
                }
            }

            if (!result)
            {
                return null;
            }
            // Walking from the last index down means later entries in _visualViews win over
            // earlier ones; the first non-null result is returned.
            while (idx >= 0)
            {

                part = this._visualViews.get(idx)._hitTest(point, currentZLevel, prediction);
                if (part != null)
                {
                    return part;
                }
                idx--;
            }

            return null;
        }

        /// <summary>
        /// Merges the range paddings requested by the overlay views into the axis scales.
        /// </summary>
        private void ApplyRangePadding(IRender render)
        {
            // These lists are changed in place by the overlay loop and written back to the scale
            // models at the end.
            var paddings = this._xAxisView()._scaleModel._getRangePadding();
            var paddingY = this._yAxisView()._scaleModel._getRangePadding();

            this._getOverlayViews().ForEach((overlayView) =>
            {
                // Overlays that don't expose IAxialPaddingConsumer add no padding.
                var fluxPadding = overlayView.queryInterface("IAxialPaddingConsumer") as IAxialPaddingConsumer;
                if (fluxPadding == null)
                {
                    return;
                }
                // Padding is prepared with the render before it is read.
                fluxPadding._preparePadding(render);
                var padding = fluxPadding._xRangePadding();
                if (padding != null)
                {
                    // The lower value keeps the minimum and the upper the maximum, so the range
                    // only widens; e.g. [0, 0] merged with [-5, 8] gives [-5, 8].
                    paddings[0] = Math.Min(paddings[0], padding[0]);
                    paddings[1] = Math.Max(paddings[1], padding[1]);
                }

                var padding2 = fluxPadding._yRangePadding();
                if (padding2 != null)
                {
                    paddingY[0] = Math.Min(paddingY[0], padding2[0]);
                    paddingY[1] = Math.Max(paddingY[1], padding2[1]);
                }
            });

            this._xAxisView()._scaleModel._setRangePadding(paddings);
            this._yAxisView()._scaleModel._setRangePadding(paddingY);
        }

        /// <summary>
        /// 遍历初始化坐标轴
        /// </summary>
        public virtual void _initAxis()
        {
            // Each group view initializes its own axes.
            foreach (var groupView in this._groupViews)
            {
                groupView._initAxis();
            }
        }

        public void _initAxisScale(IRender render)
        {
            var xAxisView = _xAxisView();
            var yAxisView = _yAxisView();
            // Resetting to zero first keeps padding from an earlier call from carrying over, since
            // the min/max merge can only widen it.
            xAxisView._scaleModel._setRangePadding(new List<double>() { 0, 0 });
            yAxisView._scaleModel._setRangePadding(new List<double>() { 0, 0 });
            this.ApplyRangePadding(render);
            // Runs after the overlay paddings are merged, so it sees the combined values.
            this._analysisFitRangePadding();
        }
    }
}
