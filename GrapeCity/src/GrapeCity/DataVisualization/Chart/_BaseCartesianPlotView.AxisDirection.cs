/*
 * Decides which side of the origin or base line a value lies on, returning +1 or -1 per axis. An
 * axis with a reversed scale flips the sign. For example, a value above the origin on a reversed X
 * axis gives -1.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _BaseCartesianPlotView<TOwnerView, TGroupView, TSeriesView, TPointView> where TOwnerView : IPlotListLayoutView where TGroupView : ICartesianGroupView where TSeriesView : ICartesianSeriesView where TPointView : ICartesianPointView
    {
        public virtual double _xAxisDirection(double value)
        {
            var reverse = _xAxisView()._scaleModel._getReversed();
            var flag = IsBeyondXOrigin(value);
            if (reverse)
            {
                flag = !flag;
            }
            return flag ? 1 : -1;
        }
        public double _yAxisDirection(double? value = default(double?))
        {
            var reverse = _yAxisView()._scaleModel._getReversed();
            var flag = _yPositive(value);
            if (reverse)
            {
                flag = !flag;
            }
            return flag ? 1 : -1;
        }
        public bool _yPositive(double? value = default(double?))
        {
            // Cached per layout, so repeated calls during one layout pass cost little.
            var baseLineValue = _getBaseLineValue();
            // A null value counts as 0. A value exactly on the base line counts as positive.
            var a = value ?? 0.0;
            return !(a < baseLineValue);
        }
        private bool IsBeyondXOrigin(double a)
        {
            return !(a < _xOrigin());
        }
        protected double _xOrigin()
        {
            var xAxis = _xAxisView();
            // The origin comes from the Y axis definition's option, not the X axis.
            var origin = _yAxisView()._getDefinition()._option.origin;
            var result = 0.0;
            var xAxisScale = xAxis._scaleModel._scale;
            var valueRange = xAxisScale != null ? xAxisScale._valueRange() : null;
            var min = valueRange != null ? valueRange._min : null;
            var max = valueRange != null ? valueRange._max : null;
            // A null min or max is compared as 0. Example: origin 3 in range [-5, 10] gives 3; no
            // origin with range [2, 10] gives 2; range [-10, -2] gives -2; otherwise 0.
            if (origin != null && origin >= (min ?? 0.0) && origin <= (max ?? 0.0))
            {
                result = origin.Value;
            }
            else if (max != null && max < 0)
            {
                result = max.Value;
            }
            else if (min != null && min > 0)
            {
                result = min.Value;
            }
            return result;
        }
    }
}
