/*
 * Makes each bar span a band of the given width, centered on its shifted x position, and draws its
 * data label, if it has one, with a polygonal bar label view.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PolygonalBarCartesianPointView : _BarRadialCartesianPointView
    {
        public _PolygonalBarCartesianPointView(
            ICartesianSeriesView ownerView,
            ICartesianPointDataModel data,
            int index,
            IQueryInterface pointViewLayout,
            IPointStyleBuilder pointStyleBuilder)
            : base(ownerView, data, index, pointViewLayout, pointStyleBuilder)
        {

        }

        protected override double _getMinXValue(double xValue, double xOffset, double width, double barWidth)
        {
            // The left edge sits half the width before the center: for xValue 3, xOffset 0.1 and
            // width 0.8, the band runs from 2.7 to 3.5.
            return xValue + xOffset - width/2;
        }

        protected override double _getMaxXValue(double xValue, double xOffset, double width, double barWidth)
        {
            return xValue + xOffset + width/2;
        }

        /// <summary>
        /// Returns null when the point has no data label, so callers must check the result before
        /// using it.
        /// </summary>
        public override IDataLabelView _createDataLabelView(IPlotConfigTextOption option)
        {
            var dataLabel = _dataLabel();
            if (dataLabel != null)
            {
                return new _PolygonalBarDataLabelView(this, dataLabel, option);
            }

            return null;
        }
    }
}
