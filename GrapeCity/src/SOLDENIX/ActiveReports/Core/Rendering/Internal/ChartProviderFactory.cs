/*
 * Supplies the concrete data, label and series-style providers that ChartRendererBase obtains
 * through its protected factory methods. Each override builds a new provider bound to the base
 * class's Chart. The point-name provider also receives ChartData2, and each series renderer
 * receives this renderer itself.
 */
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class ChartProviderFactory : ChartRendererBase
    {
        /// <summary>
        /// Passes the same chart object as both of the first two base-constructor arguments.
        /// </summary>
        public ChartProviderFactory(IChart pComp, IChartDataSource pContext, IDrawingCanvas gDev) : base(pComp, pComp, pContext, gDev)
        {
        }
        protected override IChartValueSeries CreateAxisXDataProvider()
        {
            return new CategoryDataSource(Chart);
        }
        protected override IChartValueSeries CreateSeriesDataProvider(int seriesIndex,int groupIndex)
        {
            // A new provider is built per call for the given series and group pair.
            return new PointDataSeries(Chart, seriesIndex,groupIndex);
        }
        protected override IChartPointNamer CreateDataPointLabelProvider(int seriesIndex, int pointIndex)
        {
            return new PointNameProvider(Chart, ChartData2, seriesIndex, pointIndex);
        }
        protected override IChartLabelProvider CreateCategoryLabelProvider(string format)
        {
            return new CategoryLabelProvider(Chart, format);
        }
        protected override SeriesRenderer CreateSeriesPointStyleProvider(ChartType chartType, ChartSubtype chartSubtype, int seriesIndex)
        {
            // Hands itself to each PlainSeriesChart, tying every series renderer to this renderer
            // instance.
            return new PlainSeriesChart(this, chartType, chartSubtype, seriesIndex);
        }
    }
} // SOLDENIX.ActiveReports.Core.Rendering.Internal
