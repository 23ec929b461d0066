/*
 * Chooses the point view for a waterfall bar by the series' axis mode. Cartesian axes get a
 * rectangular bar view, while radial and polygonal axes share the radial bar view, so both curved
 * layouts draw bars the same way.
 */
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Chart.Cartesian;

namespace GrapeCity.DataVisualization.Chart
{
    /**
     * @internal
     */
    public class _WaterfallSeriesView : _BarCartesianSeriesView
    {
        public _WaterfallSeriesView(ICartesianGroupView ownerView, ICartesianSeriesDataModel data)
            : base(ownerView, data)
        {
        }
        protected override GrapeCity.DataVisualization.Chart.IBarCartesianPointView _createCartesianPointView(ICartesianSeriesView seriesView, ICartesianPointDataModel data)
        {
            var axisMode = this._getAxisMode();
            switch (axisMode) 
            {
                case AxisMode.Cartesian:
                    return this._createBarPointView(seriesView, data);
                case AxisMode.Radial:
                    return this._createRadialBarPointView(seriesView, data);
                case AxisMode.Polygonal:
                    return this._createRadialBarPointView(seriesView, data);
            } 
            // Any other axis mode value falls back to the rectangular bar view, the same as
            // cartesian mode.
            return this._createBarPointView(seriesView, data);
        }
    }
}
