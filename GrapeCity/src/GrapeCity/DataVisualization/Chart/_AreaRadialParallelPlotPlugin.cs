/*
 * Registers the radial parallel area plot as a plot plugin and turns an area plot option into a
 * plot definition. The definition bundles a plot view builder, a parallel data builder and a
 * legend symbol builder. It is returned only when its first value definition uses parallel
 * encoding; otherwise the caller gets null.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _AreaRadialParallelPlotPlugin : IPlotDefinitionBuilder, IPlugin
    {
        public static readonly _AreaRadialParallelPlotPlugin _defaultPlugin = new _AreaRadialParallelPlotPlugin();
        public _AreaRadialParallelPlotPlugin()
        {
            this.PluginName = "Area";
            this.PluginType = "Plot";
            this.priority = 2;
        }

        public IPlotDefinition _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, GrapeCity.DataVisualization.Options.IPlotOption option, IPlotDefinitionBuildContext context)
        {
            // Any option type other than "Area" yields null at once.
            if (option.type == "Area")
            {
                var dataSchema = layoutDefinition._findDataSchema(option.data);
                var plotDef = new _AreaRadialParallelPlotDefinition(layoutDefinition, dataSchema, option, "Xy", new _AreaRadialParallelPlotViewBuilder(), new _ParallelPlotDataBuilder(), new _AreaRadialParallelLegendSymbolViewBuilder(false, false), null);
                // The definition has to be built before this check because the value definitions
                // come from it. A null or empty list, or a first entry without parallel encoding,
                // discards it and returns null.
                var valueDefs = plotDef._getValueDefinitions();
                if (valueDefs == null)
                    return null;
                if (valueDefs.Length == 0)
                    return null;
                if (!(valueDefs[0] is IParallelValueEncodingDefinition))
                    return null;
                return plotDef;
            }
            return null;
        }

        public string PluginName
        {
            get;
            private set;
        }

        public string PluginType
        {
            get;
            private set;
        }

        public double priority
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns this instance for the two interface names it implements and null for any other
        /// name.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "IPlugin" ||
                name == "IPlotDefinitionBuilder")
            {
                return this;
            }
            return null;
        }
    }
}
