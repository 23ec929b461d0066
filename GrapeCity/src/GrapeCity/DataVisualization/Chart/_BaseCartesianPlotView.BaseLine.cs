/*
 * Computes the Y value that bars or areas grow from, caching it until the next layout clears the
 * cache. Stacked and percentage plots clamp zero into the axis range. Other plots use the Y
 * origin.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _BaseCartesianPlotView<TOwnerView, TGroupView, TSeriesView, TPointView> where TOwnerView : IPlotListLayoutView where TGroupView : ICartesianGroupView where TSeriesView : ICartesianSeriesView where TPointView : ICartesianPointView
    {
        public double _getBaseLineValue()
        {
            if (cachedBaseLine != null)
            {
                return cachedBaseLine.Value;
            }
            var axisView = _yAxisView();
            var value = 0.0;
            if (_isPercentage() || _isStack())
            {
                var valueRange = axisView._scaleModel._scale._valueRange();
                // Example: range [2, 50] gives 2, range [-30, -4] gives -4, and a range spanning
                // zero gives 0.
                if (valueRange._max != null && valueRange._max < 0)
                {
                    value = valueRange._max.Value;
                }
                else if (valueRange._min != null && valueRange._min > 0)
                {
                    value = valueRange._min.Value;
                }
                else
                {
                    value = 0.0;
                }
            }
            else
            {
                value = _yOrigin();
            }
            cachedBaseLine = value;
            return cachedBaseLine.Value;
        }
    }
}
