/*
 * Builds chart series from the chart's flattened leaf members: categories index straight into the
 * plain category array, legend text comes from a plain series member's label path, and data points
 * are looked up in the point collection by category index first, then series index.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class PlainChartBuilder : ChartSeriesRenderer {
        public PlainChartBuilder(ChartRendererBase chartBuilder, ChartType plotType, ChartSubtype plotSubType, int plainSeriesIndex)
            : base(chartBuilder, plotType, plotSubType, plainSeriesIndex) {
        }

        protected override IChartMember GetCategoryMember(int crossGroupMemberIndex) {
            return Chart.PlainCategoryMembers[crossGroupMemberIndex];
        }

        // gets the legend text for single plain series member
        protected override string GetLegendText(int index) {
            string legend = GetCategoryLabelPath(Chart.PlainSeriesMembers[index]);
            // An empty or null label path falls back to a fixed name, whichever series index is
            // asked for.
            if (string.IsNullOrEmpty(legend))
                legend = "Series 1";
            return legend;
        }

        protected override IChartDataPoint GetDataPoint(int plainSeriesIndex, int plainCategoryIndex) {
            return Chart.DataPointCollection[plainCategoryIndex, plainSeriesIndex];
        }
    }
}
