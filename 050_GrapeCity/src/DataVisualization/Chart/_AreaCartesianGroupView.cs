/*
 * Builds area series views for a cartesian group and, during layout, puts a baseline on the shared
 * render context for the series views to read. The baseline is the y scale's lowest value, raised
 * to the computed origin in x axis mode.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _AreaCartesianGroupView<TOwnerView> : _BaseCartesianGroupView<TOwnerView, IAreaCartesianSeriesView>, IAreaCartesianGroupView where TOwnerView : ICartesianPlotView
    {
        public _AreaCartesianGroupView(TOwnerView ownerView, ICartesianGroupDataModel dataModel) : base(ownerView, dataModel)
        {
        }

        protected override IAreaCartesianSeriesView _createCartesianSeriesView(ICartesianSeriesDataModel data)
        {
            return new _AreaCartesianSeriesView(this, data);
        }

        /// <summary>
        /// The x axis option origin is used only when it lies within the y scale's minimum and
        /// maximum, with a missing bound counted as 0. Otherwise an all-negative scale gives its
        /// maximum, an all-positive one its minimum, and any other case 0. Example: minimum 3,
        /// maximum 9, no origin gives 3.
        /// </summary>
        public double _yOrigin()
        {
            var xAxisView = this._xAxisView();
            var yAxisView = this._yAxisView();

            double? origin = xAxisView._getDefinition()._option.origin;
            var originValue = 0.0;
            double? min = yAxisView._scaleModel._minimum;
            double? max = yAxisView._scaleModel._maximum;

            if (origin != null
                && origin >= (min != null ? min.Value : 0)
                && origin <= (max != null ? max.Value : 0))
            {
                originValue = origin.Value;
            }
            else if (max != null && max < 0)
            {
                originValue = max.Value;
            }
            else if (min != null && min > 0)
            {
                originValue = min.Value;
            }

            return originValue;
        }

        protected override void _layoutSeriesViews(IRender render, IRectangle rectangle, IRenderContext context)
        {
            var dataDomain = this._yAxisView()._scaleModel._scale._valueRange();
            // Range minimum -4 and origin 0 give 0.
            double min = Math.max(dataDomain._min, this._yOrigin());
            if (this._getAxisMode() != _AxisMode.x)
            {
                min = dataDomain._min.Value;
            }

            // The baseline exists only while the base layout runs and is cleared afterwards.
            context._areaBaseLine = new _BaseLine(min);
            base._layoutSeriesViews(render, rectangle, context);
            context._areaBaseLine = null;
        }
    }
}
