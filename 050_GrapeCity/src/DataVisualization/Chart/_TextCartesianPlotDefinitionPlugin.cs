/*
 * A plugin that turns plot options of type "Text" into text cartesian plot definitions, with the
 * option's data resolved against the layout's data schemas. A shared default instance is kept.
 * queryInterface exposes the builder and plugin roles by name.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TextCartesianPlotDefinitionPlugin : IPlotDefinitionBuilder, IQueryInterface, IPlugin
    {
        public _TextCartesianPlotDefinitionPlugin()
        {
            name = "Text";
            type = "Plot";
            priority = 0;
        }

        public static readonly _TextCartesianPlotDefinitionPlugin _defaultPlugin = new _TextCartesianPlotDefinitionPlugin();

        public IPlotDefinition _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, IPlotOption option, IPlotDefinitionBuildContext context)
        {
            if (option.type == "Text")
            {
                return new _TextCartesianPlotDefinition(layoutDefinition, layoutDefinition._findDataSchema(option.data), option, null, null, null);
            }

            // Any option whose type is not exactly "Text" yields null.
            return null;
        }

        public string name { get; private set; }
        public string type { get; private set; }
        public double priority { get; private set; }
        public IQueryInterface queryInterface(string name)
        {
            if (name == "IPlotDefinitionBuilder")
            {
                return this;
            }
            else if (name == "IPlugin")
            {
                return this;
            }

            // Any other name yields null, including "IQueryInterface", even though the class
            // implements it.
            return null;
        }
    }
}
