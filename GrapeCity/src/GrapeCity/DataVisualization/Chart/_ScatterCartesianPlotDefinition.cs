using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Scatter plot definition: the scatter view builder, the cartesian data builder and the
    /// line/scatter encodings, where values without a category are read as x/y pairs.
    /// </summary>
    public class _ScatterCartesianPlotDefinition : _BaseCartesianPlotDefinition
    {
        public _ScatterCartesianPlotDefinition(ILayoutDefinition layoutDefinition, IDataSchema schema, IPlotOption option)
            : base(layoutDefinition, schema, option, new ScatterPlotViewBuilder(), new _CartesianPlotDataBuilder(), new _LineScatterCartesianEncodingsDefinitionBuilder(), new _ScatterCartesianLegendSymbolViewBuilder(), new _CartesianLegendAdopter())
        {
        }
    }
}
