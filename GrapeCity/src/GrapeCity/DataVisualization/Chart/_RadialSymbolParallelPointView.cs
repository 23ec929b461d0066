/*
 * Places a parallel-plot point on a radial layout by finding the axis whose category matches the
 * point's category and converting the point's raw value through that axis.
 */
namespace GrapeCity.DataVisualization.Chart
{
    // TOwnerView：所在的SeriesView类型。（使用this.SeriesView时操作）
    // TPointDataModel：所在的DataPointDataModel类型。（使用this.DataPointDataModel时操作）
    public class _RadialSymbolParallelPointView<TOwnerView, TPointDataModel> : _BaseSymbolParallelPointView<TOwnerView, TPointDataModel>
            where TOwnerView : IParallelSeriesView
            where TPointDataModel : IParallelPointDataModel
    {
        public _RadialSymbolParallelPointView(TOwnerView seriesView, TPointDataModel model, IPointStyleBuilder pointStyleBuilder) : base(seriesView, model, pointStyleBuilder)
        {
        }

        protected override IPoint _calculateLocation()
        {
            var pointDataModel = this._getParallelPointDataModel();
            var categoryValue = pointDataModel._getCategoryValue();
            // The first matching axis is used. If no axis matches, null is returned and the base
            // layout hides the point.
            foreach (var axisView in this._getParallelSeriesView()._getParallelPlotView()._axisViews())
            {
                if (axisView._getCategoryValue() != categoryValue)
                {
                    continue;
                }
                return axisView._toLocation(pointDataModel._getValue().rawValue);
            }
            return null;
        }
    }
}
