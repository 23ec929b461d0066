/*
 * Places a symbol point of a parallel plot on the axis line that belongs to the point's category.
 * A location is computed only when the plot is an XY parallel plot and that axis is a line axis.
 * The axis scale maps the point's value onto one coordinate, and the other coordinate is the
 * centre of the axis line rectangle. In any other case, or when the scale returns null, the point
 * has no location. A data label view is created only for points that have label content.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _XySymbolParallelPointView<TOwnerView, TPointDataModel>
        : _BaseSymbolParallelPointView<TOwnerView, TPointDataModel>

        where TOwnerView : IParallelSeriesView

        where TPointDataModel : IParallelPointDataModel
    {
        public _XySymbolParallelPointView(TOwnerView seriesView, TPointDataModel model, IPointStyleBuilder pointStyleBuilder) : base(seriesView, model, pointStyleBuilder)
        {
        }

        protected override IPoint _calculateLocation()
        {
            var plotView = _getParallelSeriesView()._getParallelPlotView();
            if (plotView is IXyParallelPlotView)
            {
                var model = _getParallelPointDataModel();
                var axis = ((IXyParallelPlotView)plotView)._getAxisView(model._getCategoryValue());
                if (axis is ILineParallelAxisView)
                {
                    var rect = ((ILineParallelAxisView)axis)._getAxisLineRectangle();
                    var value = model._getValue()._value();
                    // With swapped axes, the scaled value becomes x and y is the vertical centre
                    // of the axis line rectangle; for example, top 100 and height 20 give y = 110.
                    // Otherwise, x is the horizontal centre and the scaled value becomes y.
                    if (_getSwapAxes())
                    {
                        var x = axis._scaleModel._value(value);
                        // A null result from the scale skips the return, so the method falls
                        // through and returns null.
                        if (x != null)
                        {
                            var y = rect.top + rect.height / 2;
                            return new Point((double)x, y);
                        }
                    }
                    else
                    {
                        var x = rect.left + rect.width / 2;
                        var y = axis._scaleModel._value(value);
                        if (y != null)
                        {
                            return new Point(x, (double)y);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// When the point has no label content, the method returns null and no label view is made.
        /// </summary>
        public override IDataLabelView _createDataLabelView(IPlotConfigTextOption option)
        {
            var content = this._dataLabel();
            if (content != null)
            {
                return new _XySymbolParallelPointDataLabelView(this, content, option);
            }
            return null;
        }
    }
}
