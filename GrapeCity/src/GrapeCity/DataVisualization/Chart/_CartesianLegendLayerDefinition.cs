/*
 * Registers the Cartesian legend as a plugin of type "LegendViewManagerModel" whose layer
 * definition supplies Cartesian legend view builders. A shared default instance is created once in
 * the static constructor. The builder interface returns the instance itself, so every option
 * receives the same definition.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianLegendLayerDefinition : _BuildInLegendLayerDefinition, ILegendLayerDefinitionBuilder, IPlugin
    {
        public static readonly _CartesianLegendLayerDefinition _defaultPlugin;

        private string _pluginName;
        private string _pluginType;
        private double _priority;
        static _CartesianLegendLayerDefinition()
        {         
            _defaultPlugin = new _CartesianLegendLayerDefinition();
        }

        public _CartesianLegendLayerDefinition()
        {
            PluginName = "CartesianLegendLayerDefinition";
            PluginType = "LegendViewManagerModel";
            priority = 0;
        }

        public ILegendLayerDefinition _buildLegendLayerDefinition(IConfigPluginOption pluginOption)
        {
            // The plugin option is ignored and no new definition is created.
            return this;
        }

        public override ILegendViewBuilder _getLegendViewBuilder()
        {
            // Each call creates a new builder instance.
            return new _CartesianLegendViewBuilder();
        }

        public string PluginName { get { return this._pluginName; } private set { this._pluginName = value; } }

        public string PluginType { get { return this._pluginType; } private set { this._pluginType = value; } }

        public double priority { get { return this._priority; } private set { this._priority = value; } }

        public IQueryInterface queryInterface(string name)
        {
            // Only these two interface names resolve, both to this instance, and any other name
            // yields null.
            switch (name)
            {
                case "ILegendLayerDefinitionBuilder":
                    return this;
                case "IPlugin":
                    return this;
            }
            return null;
        }
    }
}
