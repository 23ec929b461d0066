using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Candlestick stock plot definition; a null view builder takes the candlestick one.
    /// </summary>
    public class _CandlestickPlotDefinition : _BaseStockPlotDefinition
    {
        public _CandlestickPlotDefinition(ILayoutDefinition layoutDefinition, IDataSchema schema, IPlotOption option, IPlotViewBuilder plotViewBuilder = null)
            : base(layoutDefinition, schema, option, plotViewBuilder ?? new _CandlestickPlotViewBuilder())
        {
        }
    }
}
