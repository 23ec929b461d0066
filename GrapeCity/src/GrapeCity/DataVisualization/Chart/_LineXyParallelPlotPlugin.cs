/*
 * Plugin that builds Cartesian parallel line plot definitions. For an option of type "Line" in
 * Cartesian axis mode, it uses a horizontal coordinate system when the axes are swapped and a
 * vertical one otherwise. Either way it pairs the definition with the xy view builder, the
 * parallel data builder and a legend builder whose two flags are both false. The static
 * constructor creates one shared default instance. queryInterface returns that instance only for
 * the builder and plugin interface names.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LineXyParallelPlotPlugin : IPlotDefinitionBuilder, IQueryInterface, IPlugin
    {
        public static readonly _LineXyParallelPlotPlugin _defaultPlugin;
        private string pluginName;
        private string pluginType;
        private double priorityValue;

        public _LineXyParallelPlotPlugin()
        {
            this.PluginName = "Line";
            this.PluginType = "Plot";
            this.priority = 3.0;
        }

        public IPlotDefinition _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, IPlotOption option, IPlotDefinitionBuildContext context)
        {
            // Any other plot type or axis mode gets no definition from this plugin.
            if (option.type != "Line" || option.config.axisMode != AxisMode.Cartesian)
                return null;
            IParallelPlotDefinition yDefinition = null;
            if (option.config.swapAxes)
                yDefinition = new _LineXyParallelPlotDefinition(layoutDefinition, layoutDefinition._findDataSchema(option.data), option, "HorizontalParallelXy", new _LineXyParallelPlotViewBuilder(), new _ParallelPlotDataBuilder(), new _LineXyParallelLegendSymbolViewBuilder(false, false), null);
            else
                yDefinition = new _LineXyParallelPlotDefinition(layoutDefinition, layoutDefinition._findDataSchema(option.data), option, "VerticalParallelXy", new _LineXyParallelPlotViewBuilder(), new _ParallelPlotDataBuilder(), new _LineXyParallelLegendSymbolViewBuilder(false, false), null);
            IValueEncodingDefinition[] valueDefinitions = yDefinition._getValueDefinitions();
            // A definition whose first value encoding is a parallel one is returned at once,
            // without checking the config option.
            if (valueDefinitions != null && valueDefinitions.Length != 0 && ArrayExtension.get(valueDefinitions, 0) is IParallelValueEncodingDefinition)
                return yDefinition;
            // Otherwise the definition is kept only when it has a parallel plot config option.
            if (yDefinition._getParallelPlotConfigOption() == null)
                return null;
            return yDefinition;
        }

        public string PluginName
        {
            get => this.pluginName;
            private set => this.pluginName = value;
        }

        public string PluginType
        {
            get => this.pluginType;
            private set => this.pluginType = value;
        }

        public double priority
        {
            get => this.priorityValue;
            private set => this.priorityValue = value;
        }

        /// <summary>
        /// Every name other than the two listed returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlotDefinitionBuilder":
                case "IPlugin":
                    return this;
                default:
                    return null;
            }
        }

        static _LineXyParallelPlotPlugin()
        {
            _defaultPlugin = new _LineXyParallelPlotPlugin();
        }
    }
}
