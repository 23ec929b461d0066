/*
 * Cartesian plot definition that adds nothing to its base, passing on the layout, schema and
 * option with new default series view creator, data builder and encodings builder.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _EmptyCartesianPlotDefinition : _BaseCartesianPlotDefinition
    {
        /// <summary>
        /// The last base argument is null, and the encodings builder also gets null for both of its
        /// arguments.
        /// </summary>
        public _EmptyCartesianPlotDefinition(ILayoutDefinition layoutDefinition, IDataSchema schema, GrapeCity.DataVisualization.Options.IPlotOption option) : base(layoutDefinition, schema, option, new _CartesianSeriesViewCreator(), new _CartesianPlotDataBuilder(), new _CartesianEncodingsDefinitionBuilder(null, null), null)
        {

        }
    }
}
