/*
 * Builds the plot definition for options whose type is exactly "Empty", handing the layout
 * definition, the schema it finds for the option's data, and the option itself to
 * _EmptyCartesianPlotDefinition; other types get null. The plugin identifies itself as name
 * "Empty", type "Plot", priority 1, and queryInterface hands back the same instance for both
 * interface names it answers to.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;

    /// <summary>
    /// The default implementation of the default empty plot definition plugin.
    /// </summary>
    public class _EmptyCartesianPlotDefinitionPlugin : IPlotDefinitionBuilder, IQueryInterface, IPlugin
    {
        public static readonly _EmptyCartesianPlotDefinitionPlugin _defaultPlugin
            = new _EmptyCartesianPlotDefinitionPlugin();

        /// <summary>
        /// Create a empty plot definition plugin.
        /// </summary>
        public _EmptyCartesianPlotDefinitionPlugin()
        {
            this.PluginName = "Empty";
            this.PluginType = "Plot";
            this.priority = 1;
        }

        public IPlotDefinition _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, IPlotOption option, IPlotDefinitionBuildContext context)
        {
            // The match is ordinal and case-sensitive, so a type of "empty" or a null type falls
            // through and returns null.
            if(option.type=="Empty")
            {
                return new _EmptyCartesianPlotDefinition(layoutDefinition, layoutDefinition._findDataSchema(option.data), option);
            }

            return null;
        }

        #region IPlugin

        public string PluginName { get; private set; }

        public string PluginType { get; private set; }

        public double priority { get; private set; }

        /// <summary>
        /// Any other name, including "IQueryInterface", returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "IPlugin")
            {
                return this;
            }

            if (name == "IPlotDefinitionBuilder")
            {
                return this;
            }

            return null;
        }
        #endregion IPlugin
    }
}
