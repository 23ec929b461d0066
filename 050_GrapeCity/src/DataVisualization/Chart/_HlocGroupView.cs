/*
 * Groups the series of an HLOC plot, creating an _HlocSeriesView for each series data model the
 * base group view passes in.
 */
using GrapeCity.DataVisualization.Chart.Styles;
using GrapeCity.DataVisualization.Chart.Models;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    #region _HlocGroupView
    public class _HlocGroupView : _BaseCartesianGroupView<ICartesianPlotView, ICartesianSeriesView>
    {
        public _HlocGroupView(ICartesianPlotView ownerView, ICartesianGroupDataModel dataModel)
            : base(ownerView, dataModel)
        {
        }

        protected override ICartesianSeriesView _createCartesianSeriesView(ICartesianSeriesDataModel data)
        {
            return new _HlocSeriesView(this, data);
        }
    }
    #endregion
}
