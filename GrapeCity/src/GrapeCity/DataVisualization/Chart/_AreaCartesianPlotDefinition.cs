using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Area plot definition. Builders left null take the area plot's own: its view builder, the
    /// cartesian data builder and the cartesian encodings.
    /// </summary>
    public class _AreaCartesianPlotDefinition : _BaseCartesianPlotDefinition
    {
        public _AreaCartesianPlotDefinition(ILayoutDefinition layoutDefinition, IDataSchema schema, IPlotOption option, IPlotViewBuilder plotViewBuilder = null, IPlotDataBuilder plotDataBuilder = null, IEncodingsDefinitionBuilder<ICartesianEncodingsDefinition> encodingsDefinitionBuilder = null)
            : base(layoutDefinition, schema, option, plotViewBuilder ?? new AreaPlotViewBuilder(), plotDataBuilder ?? new _CartesianPlotDataBuilder(), encodingsDefinitionBuilder ?? new _CartesianEncodingsDefinitionBuilder(), new _AreaCartesianLegendSymbolViewBuilder(), new _CartesianLegendAdopter())
        {
        }
    }
}
