using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Bar plot definition. Builders left null take the bar plot's own: its view builder and the
    /// cartesian data builder; the encodings are the cartesian ones.
    /// </summary>
    public class _BarCartesianPlotDefinition : _BaseCartesianPlotDefinition
    {
        public _BarCartesianPlotDefinition(ILayoutDefinition layoutDefinition, IDataSchema schema, IPlotOption option, IPlotViewBuilder plotViewBuilder = null, IPlotDataBuilder plotDataBuilder = null)
            : base(layoutDefinition, schema, option, plotViewBuilder ?? new BarPlotViewBuilder(), plotDataBuilder ?? new _CartesianPlotDataBuilder(), new _CartesianEncodingsDefinitionBuilder(), new _BarCartesianLegendSymbolViewBuilder(), new _CartesianLegendAdopter())
        {
        }
    }
}
