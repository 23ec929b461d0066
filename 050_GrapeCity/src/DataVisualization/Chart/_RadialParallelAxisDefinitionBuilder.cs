/*
 * Plugin that builds axis definitions for parallel plots: it returns a vertical
 * _RadialParallelAxisDefinition only when the plot's coordinate system type is "Xy" and the plot
 * implements IParallelPlotDefinition, and null in every other case. A shared static instance is
 * offered, and queryInterface exposes the builder under its plugin and builder interface names.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _RadialParallelAxisDefinitionBuilder : IAxisDefinitionBuilder
    {
        static public readonly _RadialParallelAxisDefinitionBuilder _defaultParallelRadialAxisDefinitionBuilder =
            new _RadialParallelAxisDefinitionBuilder();

        public _RadialParallelAxisDefinitionBuilder()
        {
            name = "ParallelRadialAxis";
            type = "Axis";
            // Name, type and priority are fixed here and can only be read afterwards, since their
            // setters are private.
            priority = 1;
        }

        public IAxisDefinition _buildAxisDefinition(ICoordinateSystemDefinition coordinateSystemDefinition, IPlotDefinition plotDefinition, IAxisOption axisOption)
        {
            switch (plotDefinition._getCoordinateSystemType())
            {
                case "Xy":
                    if (plotDefinition is IParallelPlotDefinition)
                    {
                        return new _RadialParallelAxisDefinition(coordinateSystemDefinition, axisOption, Orientation.Vertical, null);
                    }
                    break;
            }

            return null;
        }

        public string name { get; private set; }

        public string type { get; private set; }

        public double priority { get; private set; }

        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                case "IAxisDefinitionBuilder":
                    return this;
            }

            // Any other interface name yields null, so callers must check the result.
            return null;
        }
    }
}
