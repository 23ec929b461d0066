using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// High-low-open-close stock plot definition; a null view builder takes the HLOC one.
    /// </summary>
    public class _HlocPlotDefinition : _BaseStockPlotDefinition
    {
        public _HlocPlotDefinition(ILayoutDefinition layoutDefinition, IDataSchema schema, IPlotOption option, IPlotViewBuilder plotViewBuilder = null)
            : base(layoutDefinition, schema, option, plotViewBuilder ?? new _HlocPlotViewBuilder())
        {
        }
    }
}
