/*
 * Registers the Cartesian Sankey plot as a plugin named "SankeyXy" of type "Plot" with priority 0,
 * and builds its plot definition. A shared instance is exposed through _defaultPlugin.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyXyPlotPlugin : IPlotDefinitionBuilder, IQueryInterface, IPlugin
    {
        public static readonly _SankeyXyPlotPlugin _defaultPlugin = new _SankeyXyPlotPlugin();
        private string _nameValue;
        private string _typeValue;
        private double _priorityValue;
        public _SankeyXyPlotPlugin()
        {
            name = "SankeyXy";
            type = "Plot";
            priority = 0;
        }
        /// <summary>
        /// Builds a definition only for Sankey options whose axis mode is Cartesian, using the data
        /// schema that the layout finds for the option's data. Any other option returns null.
        /// </summary>
        public IPlotDefinition _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, GrapeCity.DataVisualization.Options.IPlotOption option, IPlotDefinitionBuildContext context)
        {
            if (option.type == "Sankey" && option.config.axisMode == GrapeCity.DataVisualization.Options.AxisMode.Cartesian)
            {
                return new _SankeyXyPlotDefinition(layoutDefinition, layoutDefinition._findDataSchema(option.data), option);
            }
            return null;
        }
        public string name {
            get {
                return this._nameValue;
            }private set {
                this._nameValue = value;
            }
        }
        public string type {
            get {
                return this._typeValue;
            }private set {
                this._typeValue = value;
            }
        }
        public double priority { get { return this._priorityValue; }private set {
                this._priorityValue = value;
            } }
        /// <summary>
        /// Both supported interface names return this same instance, and any other name returns
        /// null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "IPlotDefinitionBuilder")
            {
                return this;
            }
            if (name == "IPlugin")
            {
                return this;
            }
            return null;
        }
    }
}
