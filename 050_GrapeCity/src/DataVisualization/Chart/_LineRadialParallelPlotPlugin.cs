/*
 * Plugs radial parallel line plots into plot creation by building a definition only for "Line"
 * options whose first value encoding is a parallel one. It advertises itself by name, type and
 * priority, and answers interface queries for the two plugin roles it fills.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LineRadialParallelPlotPlugin : IPlotDefinitionBuilder
    {
        public IPlotDefinition _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, IPlotOption option, IPlotDefinitionBuildContext context)
        {
            // Options of any other type skip construction entirely and fall through to the null
            // result.
            if (option.type == "Line")
            {
                // The definition pairs the "Xy" coordinate system type with the radial parallel
                // view, parallel data and line legend builders; the legend builder gets false for
                // both of its flags.
                var plotDefinition = new _LineRadialParallelPlotDefinition(
                    layoutDefinition,
                    layoutDefinition._findDataSchema(option.data),
                    option,
                    "Xy",
                    new _LineRadialParallelPlotViewBuilder(),
                    new _ParallelPlotDataBuilder(),
                    new _LineRadialParallelLegendSymbolViewBuilder(false, false));
                var valueDefinitions = plotDefinition._getValueDefinitions();
                // A null value list makes the comparison false, so a missing, empty or
                // non-parallel first encoding all reject the option, and the definition just built
                // is discarded.
                if (valueDefinitions?.Length > 0 && valueDefinitions.get(0) is IParallelValueEncodingDefinition)
                {
                    return plotDefinition;
                }
            }
            // Null reports that this plugin produced no definition for the option.
            return null;
        }

        public static readonly _LineRadialParallelPlotPlugin _defaultPlugin = new _LineRadialParallelPlotPlugin();

        public _LineRadialParallelPlotPlugin()
        {
            name = "Line";
            type = "Plot";
            priority = 2;
        }

        private string _name;
        public string name { get { return _name; } private set { _name = value; } }

        private string _type;
        public string type { get { return _type; } private set { _type = value; } }

        private double _priority;
        public double priority { get { return _priority; } private set { _priority = value; } }

        /// <summary>
        /// Only "IPlugin" and "IPlotDefinitionBuilder" return this instance; any other name,
        /// including unrelated queries, gets null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                case "IPlotDefinitionBuilder":
                    return this;
                default:
                    return null;
            }
        }
    }
}
