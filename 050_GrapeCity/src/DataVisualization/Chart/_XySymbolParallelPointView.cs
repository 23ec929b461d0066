/*
 * Places the symbol for one parallel point on the axis that matches the point's category value.
 * Across the axis the symbol sits at the center of the axis line, and along the axis its position
 * is the point value mapped through that axis's scale. The location is null if the plot is not an
 * XY parallel plot, if no axis matches, if that axis is not a line axis, or if the scale gives no
 * position. A data label view is created only when the point has a data label.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _XySymbolParallelPointView<TOwnerView, TPointDataModel> : _BaseSymbolParallelPointView<TOwnerView, TPointDataModel>
        where TOwnerView : IParallelSeriesView
        where TPointDataModel : IParallelPointDataModel
    {
        public _XySymbolParallelPointView(TOwnerView seriesView, TPointDataModel model, IPointStyleBuilder pointStyleBuilder) : base(seriesView, model, pointStyleBuilder)
        {
        }

        protected override IPoint _calculateLocation()
        {
            IParallelPlotView parallelPlotView = _getParallelSeriesView()._getParallelPlotView();
            if (!(parallelPlotView is IXyParallelPlotView xyPlotView))
            {
                return null;
            }

            IParallelPointDataModel pointDataModel = _getParallelPointDataModel();
            IParallelAxisView axisView = xyPlotView._getAxisView(pointDataModel._getCategoryValue());
            if (axisView == null)
            {
                return null;
            }

            if (!(axisView is ILineParallelAxisView lineAxisView))
            {
                return null;
            }

            var axisLineRectangle = lineAxisView._getAxisLineRectangle();
            var value = pointDataModel._getValue()._value();

            // Swapped axes lay the axis out horizontally, so the fixed coordinate is y. For
            // example, top 40 and height 10 give y = 45, and x comes from the scale.
            if (_getSwapAxes())
            {
                var y = axisLineRectangle.top + axisLineRectangle.height / 2;
                var x = axisView._scaleModel._value(value);
                if (!x.HasValue)
                {
                    return null;
                }
                return new Point(x.Value, y);
            }
            else
            {
                // Without swapping, a line rectangle with left 100 and width 20 gives x = 110, and
                // y comes from the scale.
                var x = axisLineRectangle.left + axisLineRectangle.width / 2;
                var y = axisView._scaleModel._value(value);
                if (!y.HasValue)
                {
                    return null;
                }
                return new Point(x, y.Value);
            }
        }

        public override IDataLabelView _createDataLabelView(IPlotConfigTextOption option)
        {
            var dataLabel = _dataLabel();
            if (dataLabel != null)
            {
                return new _XySymbolParallelPointDataLabelView(this, dataLabel, option);
            }
            // No label view is made when the point has no data label.
            return null;
        }
    }
}
