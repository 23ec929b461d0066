/*
 * Decides whether a plot option becomes a sunburst plot definition, returning null to decline it.
 * Only "Bar" options in Polygonal or Radial axis mode are considered. For those it builds a
 * definition with the data schema found for the option's data. It then keeps the definition only
 * if its detail definition has more than one data field.
 */
using System;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SunburstPlotPlugin : IPlotDefinitionBuilder, IQueryInterface, IPlugin
    {
        public static readonly _SunburstPlotPlugin _defaultPlugin = new _SunburstPlotPlugin();

        public _SunburstPlotPlugin()
        {
            this.PluginName = "Sunburst";
            this.PluginType = "Plot";
            this.priority = 1;
        }

        public string PluginName { get; private set; }

        public string PluginType { get; private set; }

        public double priority { get; private set; }

        public IPlotDefinition _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, IPlotOption option, IPlotDefinitionBuildContext context)
        {
            if (option.type != "Bar")
                return null;
            // Any other axis mode, such as a Cartesian one, is declined before a definition or
            // schema lookup is made.
            if (option.config.axisMode != AxisMode.Polygonal && option.config.axisMode != AxisMode.Radial)
                return null;
            _SunburstPlotDefinition definition = new _SunburstPlotDefinition(layoutDefinition,layoutDefinition._findDataSchema(option.data),option,null);
            if (definition._detailDefinition() == null)
                return null;
            if (definition._detailDefinition()._dataFieldDefinitions == null)
                return null;
            // With one detail field the option yields null; with two or more the sunburst
            // definition is returned.
            if (definition._detailDefinition()._dataFieldDefinitions.Count <= 1)
                return null;
            return definition;
        }

        public IQueryInterface queryInterface(string name)
        {
            if (name == "IPlotDefinitionBuilder")
                return this;
            if (name == "IPlugin")
                return this;
            return null;
        }
    }
}
