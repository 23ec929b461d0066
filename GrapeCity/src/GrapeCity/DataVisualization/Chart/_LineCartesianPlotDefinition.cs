using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Line plot definition. Builders left null take the line plot's own: its view builder, the
    /// cartesian data builder and the line/scatter encodings, where values without a category are
    /// read as x/y pairs.
    /// </summary>
    public class _LineCartesianPlotDefinition : _BaseCartesianPlotDefinition
    {
        public _LineCartesianPlotDefinition(ILayoutDefinition layoutDefinition, IDataSchema schema, IPlotOption option, IPlotViewBuilder plotViewBuilder = null, IPlotDataBuilder plotDataBuilder = null, IEncodingsDefinitionBuilder<ICartesianEncodingsDefinition> encodingsDefinitionBuilder = null)
            : base(layoutDefinition, schema, option, plotViewBuilder ?? new LinePlotViewBuilder(), plotDataBuilder ?? new _CartesianPlotDataBuilder(), encodingsDefinitionBuilder ?? new _LineScatterCartesianEncodingsDefinitionBuilder(), new _LineCartesianLegendSymbolViewBuilder(), new _CartesianLegendAdopter())
        {
        }
    }
}
