/*
 * Lays out an area-chart group: it builds area series views and, during layout, puts a baseline on
 * the shared render context that its series can read, removing it once base layout returns. The
 * baseline comes from the x-axis origin option when that lies within the y-scale bounds, else from
 * the nearest bound or zero.
 */
namespace GrapeCity.DataVisualization.Chart {
    public class _AreaCartesianGroupView<TOwnerView> : _BaseCartesianGroupView<TOwnerView, IAreaCartesianSeriesView>, IAreaCartesianGroupView where TOwnerView : ICartesianPlotView {
        public _AreaCartesianGroupView(TOwnerView ownerView, ICartesianGroupDataModel dataModel) : base(ownerView, dataModel) {
        }
        protected override IAreaCartesianSeriesView _createCartesianSeriesView(ICartesianSeriesDataModel data) {
            return new _AreaCartesianSeriesView(this, data);
        }
        /// <summary>
        /// Null bounds count as 0 in the range test. For example, with no origin: min 5, max 20
        /// gives 5; min -10, max -2 gives -2; min -10, max 10 gives 0.
        /// </summary>
        public double _yOrigin() {
            var _xOrigin = this._xAxisView()._getDefinition()._option.origin;
            var _min = this._yAxisView()._scaleModel._minimum;
            var _max = this._yAxisView()._scaleModel._maximum;
            if (_xOrigin != null && _xOrigin >= (_min ?? 0) && _xOrigin <= (_max ?? 0)) {
                return (double)(_xOrigin);
            }
            if (_max != null && _max < 0) {
                return (double)(_max);
            }
            if (_min != null && _min > 0) {
                return (double)(_min);
            }
            return 0;
        }
        protected override void _layoutSeriesViews(IRender render, IRectangle rectangle, IRenderContext context) {
            double _valueMin;
            var _valueRange = this._yAxisView()._scaleModel._scale._valueRange();
            if (this._getAxisMode() == GrapeCity.DataVisualization.Options.AxisMode.Cartesian) {
                // In Cartesian axis mode, the baseline is never below the scale's range minimum.
                _valueMin = GrapeCity.DataVisualization.TypeScript.Math.max(_valueRange._min, this._yOrigin());
            } else {
                // Other axis modes ignore the origin and use the range minimum.
                _valueMin = (double)_valueRange._min;
            }
            context._areaBaseLine = new GrapeCity.DataVisualization.Chart._BaseLine(_valueMin);
            base._layoutSeriesViews(render, rectangle, context);
            // Clearing it limits the baseline to this group's series layout.
            context._areaBaseLine = null;
        }
    }
}
