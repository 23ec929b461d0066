/*
 * Waterfall bar series view that chooses the point view by axis mode. Radial and polygonal axes
 * get radial bar points; cartesian and any other mode get plain bar points.
 */
using GrapeCity.DataVisualization.TypeScript;

using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _WaterfallSeriesView : _BarCartesianSeriesView
    {
        public _WaterfallSeriesView(ICartesianGroupView ownerView, ICartesianSeriesDataModel data)
            : base(ownerView, data)
        {
        }
        protected override IBarCartesianPointView _createCartesianPointView(ICartesianSeriesView seriesView, ICartesianPointDataModel data)
        {
            switch (_getAxisMode())
            {
                case AxisMode.Radial:
                case AxisMode.Polygonal:
                    return _createRadialBarPointView(seriesView, data);
                case AxisMode.Cartesian:
                // Unlisted modes fall through to plain bar points, like cartesian.
                default:
                    return _createBarPointView(seriesView, data);
            }
        }
    }
}
