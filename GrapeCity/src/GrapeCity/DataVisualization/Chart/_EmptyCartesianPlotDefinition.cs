/*
 * Defines a cartesian plot that builds its views with EmptyPlotViewBuilder, uses the standard
 * cartesian data and encoding builders, and passes null for the last base argument.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _EmptyCartesianPlotDefinition : _BaseCartesianPlotDefinition
    {
        public _EmptyCartesianPlotDefinition(ILayoutDefinition layoutDefinition, IDataSchema schema, IPlotOption option)
            : base(layoutDefinition, schema, option, new EmptyPlotViewBuilder(), new _CartesianPlotDataBuilder(),
                  new _CartesianEncodingsDefinitionBuilder(null, null), null)
        {
        }
    }
}
