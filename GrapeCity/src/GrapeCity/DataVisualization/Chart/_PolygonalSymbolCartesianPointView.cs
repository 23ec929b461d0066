/*
 * A radial-symbol point view that differs from its base only in the data label it builds: a
 * polygonal-symbol label instead of a radial-symbol one.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /** @ignore */
    public class _PolygonalSymbolCartesianPointView : _RadialSymbolCartesianPointView
    {
        public _PolygonalSymbolCartesianPointView(ICartesianSeriesView plotView, ICartesianPointDataModel data, int index, IPointStyleBuilder pointStyleBuilder)
            : base (plotView, data, index, pointStyleBuilder)
        {
        }

        public override IDataLabelView _createDataLabelView(IPlotConfigTextOption option)
        {
            IDataLabelContent by = _dataLabel();
            // When the point has no data label content, no label view is made and null is
            // returned.
            if (by != null)
                return new _PolygonalSymbolDataLabelView(this, by, option);
            return null;
        }
    }
}
