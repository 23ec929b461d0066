/*
 * Supplies a Cartesian series view whose points are candlestick views, each built from one data
 * point.
 */
using System;
namespace GrapeCity.DataVisualization.Chart
{
public class _CandlestickSeriesView : _BaseCartesianSeriesView<ICartesianGroupView, ICandlestickPointView>
{
public _CandlestickSeriesView(ICartesianGroupView ownerView, ICartesianSeriesDataModel dataModel) : base(ownerView, dataModel)
{
}
protected override ICandlestickPointView _createCartesianPointView(ICartesianSeriesView seriesView, ICartesianPointDataModel data)
{
// The series' current point-view count is passed as the new point's index.
return new _CandlestickPointView(seriesView, data, seriesView._getPointViews().Count, null);
}
}
}
