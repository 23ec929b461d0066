/*
 * Creates the HLOC point view for each cartesian point model that this series view asks for,
 * passing the series and the data model through.
 */
using System;
using System.Linq;

namespace GrapeCity.DataVisualization.Chart
{
    public class _HlocSeriesView: _BaseCartesianSeriesView<ICartesianGroupView, IHlocPointView>
    {
        public _HlocSeriesView(ICartesianGroupView ownerView, ICartesianSeriesDataModel dataModel) : base(ownerView, dataModel)
        {
        }

        protected override IHlocPointView _createCartesianPointView(ICartesianSeriesView seriesView, ICartesianPointDataModel data)
        {
            // The number of point views already built becomes the new point's index, and the last
            // argument is passed as null.
            return new _HlocPointView(seriesView, data, seriesView._getPointViews().Count, null);
        }
    }
}
