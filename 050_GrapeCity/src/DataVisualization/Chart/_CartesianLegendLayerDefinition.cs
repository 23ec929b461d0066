/*
 * Legend-layer plugin for cartesian charts. The shared static instance and any new instance carry
 * fixed name, type and priority. Building a layer definition returns the object itself, and each
 * request for a view builder creates a new _CartesianLegendViewBuilder. queryInterface answers for
 * the builder and plugin interface names and yields null for anything else.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianLegendLayerDefinition : _BuildInLegendLayerDefinition, ILegendLayerDefinitionBuilder, IPlugin
    {
        public static readonly _CartesianLegendLayerDefinition _defaultPlugin;

        static _CartesianLegendLayerDefinition()
        {
            _defaultPlugin = new _CartesianLegendLayerDefinition();
        }

        public _CartesianLegendLayerDefinition()
        {
            name = "CartesianLegendLayerDefinition";
            type = "LegendViewManagerModel";
            priority = 0;
        }

        /// <summary>
        /// The plugin option is ignored, so every call returns this same instance.
        /// </summary>
        public ILegendLayerDefinition _buildLegendLayerDefinition(Options.IConfigPluginOption pluginOption)
        {
            return this;
        }

        public override ILegendViewBuilder _getLegendViewBuilder()
        {
            return new _CartesianLegendViewBuilder();
        }

        public string name { get; private set; }

        public string type { get; private set; }

        public double priority { get; private set; }

        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case nameof(ILegendLayerDefinitionBuilder):
                    return this;
                case nameof(IPlugin):
                    return this;
                default:
                    return null;
            }
        }
    }
}
