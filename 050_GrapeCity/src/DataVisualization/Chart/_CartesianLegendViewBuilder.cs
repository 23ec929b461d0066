/*
 * Makes the default legend view builder create _CartesianItemizedLegendView for itemized legends.
 * Gradient legends and the availability and empty-item checks stay with the base _buildLegendView.
 */
using GrapeCity.DataVisualization.Common;
using GrapeCity.Enterprise.Data.Common;
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Chart.Options;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianLegendViewBuilder : _DefaultLegendViewBuilder
    {
        protected override _ItemizedLegendView _createItemizedLegendView(IPlotAreaView plotAreaView, IItemizedLegendDataModel legendModel)
        {
            return new _CartesianItemizedLegendView(plotAreaView, legendModel);
        }
    }
}
