/*
 * Turns Bar plot options drawn on a Radial or Polygonal axis into sunburst plot definitions. It
 * rejects any result that has no detail definition or fewer than two data field definitions. The
 * shared default instance is a plot plugin with priority 1 and answers both builder and plugin
 * lookups through queryInterface.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SunburstPlotPlugin : IPlotDefinitionBuilder, IQueryInterface, IPlugin
    {
        public readonly static _SunburstPlotPlugin _defaultPlugin = new _SunburstPlotPlugin();

        public _SunburstPlotPlugin()
        {
            name = "Sunburst";
            type = "Plot";
            priority = 1;
        }

        public string name { get; private set; }

        public string type { get; private set; }

        public double priority { get; private set; }

        public IPlotDefinition? _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, IPlotOption option, IPlotDefinitionBuildContext context)
        {
            _SunburstPlotDefinition? plotDefinition = null;

            switch (option.type)
            {
                case "Bar":
                    // Only Bar options with a Radial or Polygonal axis mode create a definition;
                    // every other option type or axis mode leaves plotDefinition null.
                    if (option.config.axisMode == AxisMode.Radial || option.config.axisMode == AxisMode.Polygonal)
                    {
                        plotDefinition = new _SunburstPlotDefinition(layoutDefinition, layoutDefinition._findDataSchema(option.data), option, null);
                    }
                    break;
            }

            // The null-conditional call also covers a null plotDefinition, so the unguarded calls
            // below never run on null.
            if (plotDefinition?._detailDefinition() == null)
            {
                return null;
            }
            if (plotDefinition._detailDefinition()._dataFieldDefinitions == null)
            {
                return null;
            }
            // A definition needs at least two data field definitions; with one or none, nothing is
            // built.
            if (plotDefinition._detailDefinition()._dataFieldDefinitions.Count <= 1)
            {
                return null;
            }
            return plotDefinition;
        }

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
