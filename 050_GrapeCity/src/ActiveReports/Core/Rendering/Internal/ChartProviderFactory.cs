using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Chart rendering class that implements 2d effects
    /// </summary>
    internal class ChartProviderFactory : ChartRendererBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChartProviderFactory"/> class.
        /// </summary>
        /// <param name="chart">The chart</param>
        /// <param name="chartData">The Cartesian data</param>
        /// <param name="canvas">drawing canvas</param>
        public ChartProviderFactory(IChart chart, IChartDataLayout chartData, IDrawingCanvas canvas)
            : base(chart, chart, chartData, canvas)
        {
        }

        /// <summary>
        /// Creates the axis X data provider.
        /// </summary>
        /// <returns>
        /// Axis data provider for category (string) axis
        /// </returns>
        protected override IChartDataSeries CreateAxisXDataProvider()
        {
            // The X axis is always built as plain category data from the chart model.
            return new PlainCategoryData(ChartModel);
        }

        /// <summary>
        /// Creates the series data provider.
        /// </summary>
        /// <param name="seriesIndex">Index of the series.</param>
        /// <param name="parentSeriesIndex">Index of the parent series.</param>
        /// <returns>
        /// series data provider
        /// </returns>
        protected override IChartDataSeries CreateSeriesDataProvider(int seriesIndex, int parentSeriesIndex)
        {
            // Each series provider is keyed by both its own index and its parent's index, so the
            // same series index can resolve to different data under different parents.
            return new DataPointSeriesData(ChartModel, seriesIndex, parentSeriesIndex);
        }

        /// <summary>
        /// Creates the data point label provider.
        /// </summary>
        /// <param name="seriesIndex">Index of the series.</param>
        /// <param name="seriesPointIndex">Index of the series point.</param>
        /// <returns>
        /// The data point label provider
        /// </returns>
        protected override IPointNameProvider CreateDataPointLabelProvider(int seriesIndex,
            int seriesPointIndex)
        {
            // This is the only provider here that is also given ChartData2 besides the chart
            // model, so point labels can read from the laid-out data.
            return new DataPointLabelProvider(ChartModel, ChartData2,
                seriesIndex, seriesPointIndex);
        }

        /// <summary>
        /// Creates the category label provider.
        /// </summary>
        /// <param name="label">The label.</param>
        /// <returns>
        /// The category label provider
        /// </returns>
        protected override ICategoryLabelFormatter CreateCategoryLabelProvider(string label)
        {
            // Each category label gets its own provider built around the label text.
            return new CategoryLabelProvider(ChartModel, label);
        }

        /// <summary>
        /// Creates the series point style provider.
        /// </summary>
        /// <param name="chartType">Type of the series.</param>
        /// <param name="chartSubtype">Subtype of the series.</param>
        /// <param name="seriesPointIndex">Index of the series point.</param>
        /// <returns>
        /// The series point style provider
        /// </returns>
        protected override ChartSeriesRenderer CreateSeriesPointStyleProvider(ChartType chartType,
            ChartSubtype chartSubtype, int seriesPointIndex)
        {
            // This factory itself is passed to the style provider, so the builder can reach its
            // chart, data and canvas. One builder is created per chart type, subtype and point
            // index.
            return new PlainChartBuilder(this, chartType, chartSubtype, seriesPointIndex);
        }
    }
}
