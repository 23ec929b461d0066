/*
 * Supplies polygonal symbol points on a radial Cartesian plot, reusing all radial placement and
 * tracking, but returning a polygonal data label view instead of a radial one, or null when the
 * point has no data label.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _PolygonalSymbolCartesianPointView : _RadialSymbolCartesianPointView
    {
        public _PolygonalSymbolCartesianPointView(ICartesianSeriesView plotView, ICartesianPointDataModel data, int index, IPointStyleBuilder pointStyleBuilder) : base(plotView, data, index, pointStyleBuilder)
        {
        }

        public override IDataLabelView _createDataLabelView(GrapeCity.DataVisualization.Options.IPlotConfigTextOption option)
        {
            var dataLabel = this._dataLabel();
            if (dataLabel != null)
            {
                return new _PolygonalSymbolDataLabelView(this, dataLabel, option);
            }

            return null;
        }
    }
}
