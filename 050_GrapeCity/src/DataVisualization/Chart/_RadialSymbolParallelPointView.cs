/*
 * Places a radial parallel point on the plot axis that belongs to the point's category. It
 * converts the point's raw value into a location along that axis.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _RadialSymbolParallelPointView<TOwnerView, TPointDataModel> :
        _BaseSymbolParallelPointView<TOwnerView, TPointDataModel>
        where TOwnerView : IParallelSeriesView
        where TPointDataModel : IParallelPointDataModel
    {
        public _RadialSymbolParallelPointView(TOwnerView seriesView, TPointDataModel model, IPointStyleBuilder pointStyleBuilder)
            : base(seriesView, model, pointStyleBuilder)
        {

        }

        protected override IPoint _calculateLocation()
        {
            // For an interface type this default is null. It stays null when no axis matches, and
            // the base layout then hides the point.
            IPoint location = default(IPoint);

            var pointDataModel = _getParallelPointDataModel();

            var categoryValueModel = pointDataModel._getCategoryValue();

            foreach (var axisView in _getParallelSeriesView()._getParallelPlotView()._axisViews())
            {
                // Matching uses ==, and the first matching axis wins because of the break.
                if (axisView._getCategoryValue() == categoryValueModel)
                {
                    location = axisView._toLocation(pointDataModel._getValue().rawValue);
                    break;
                }
            }

            return location;
        }
    }
}
