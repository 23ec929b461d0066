/*
 * Builds the plot definition for options whose type is exactly "Line", handing the layout
 * definition, the schema it finds for the option's data and the option to
 * _LineCartesianPlotDefinition, with its last three arguments left null; other types get null. The
 * plugin identifies itself as name "Line", type "Plot", priority 0, and queryInterface hands back
 * the same instance under both interface names it accepts.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;

    /// <summary>
    /// The default implementation of the default line scatter plot definition plugin.
    /// </summary>
    public class _LineCartesianPlotDefinitionPlugin : IPlotDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared instance created once when the type initializes; the public constructor still
        /// allows more instances.
        /// </summary>
        public static readonly _LineCartesianPlotDefinitionPlugin _defaultPlugin
            = new _LineCartesianPlotDefinitionPlugin();

        /// <summary>
        /// Create a line scatter plot definition plugin.
        /// </summary>
        public _LineCartesianPlotDefinitionPlugin()
        {
            this.PluginName = "Line";
            this.PluginType = "Plot";
            this.priority = 0;
        }

        public IPlotDefinition _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, IPlotOption option, IPlotDefinitionBuildContext context)
        {
            if(option.type=="Line")
            {
                return new _LineCartesianPlotDefinition(layoutDefinition, layoutDefinition._findDataSchema(option.data), option, null, null, null);
            }

            return null;
        }

        #region IPlugin

        public string PluginName { get; private set; }

        public string PluginType { get; private set; }

        public double priority { get; private set; }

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
