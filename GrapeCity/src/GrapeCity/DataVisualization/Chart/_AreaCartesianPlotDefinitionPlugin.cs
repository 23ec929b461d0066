/*
 * Registers area plots as a plot plugin named "Area". Its builder only answers options whose type
 * is "Area": it looks up the data schema the layout holds for the option's data and wraps both in
 * an area plot definition. It returns null for every other type. Lookup through queryInterface
 * hands back this same object under either interface name it implements.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    public class _AreaCartesianPlotDefinitionPlugin : IPlotDefinitionBuilder, IPlugin
    {
        /// <summary>
        /// Shared instance; every instance gets the same name, type and a priority of zero.
        /// </summary>
        public static readonly _AreaCartesianPlotDefinitionPlugin _defaultPlugin = new _AreaCartesianPlotDefinitionPlugin();

        public _AreaCartesianPlotDefinitionPlugin()
        {
            this.PluginName = "Area";
            this.PluginType = "Plot";
            this.priority = 0;
        }

        public IPlotDefinition _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, IPlotOption option, IPlotDefinitionBuildContext context)
        {
            // The string comparison is ordinal and case-sensitive, so "area" yields null.
            if (option.type == "Area")
            {
                var dataSchema = layoutDefinition._findDataSchema(option.data);
                return new _AreaCartesianPlotDefinition(layoutDefinition, dataSchema, option, null, null, null);
            }
            else
            {
                return null;
            }
        }

        public string PluginName { get; private set; }

        public string PluginType { get; private set; }

        public double priority { get; private set; }

        /// <summary>
        /// Any other name, including a differently cased one, gives null.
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
    }
}
