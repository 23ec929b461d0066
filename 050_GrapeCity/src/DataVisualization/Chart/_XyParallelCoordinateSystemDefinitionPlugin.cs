/*
 * Creates coordinate system definitions for the two parallel XY orientations and refuses every
 * other type. Its name, type and priority identify it among plugins, and interface queries return
 * it only for the two roles it serves.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _XyParallelCoordinateSystemDefinitionPlugin : ICoordinateSystemDefinitionBuilder
    {
        public ICoordinateSystemDefinition _buildCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, string type, HAlign? hAlign, VAlign? vAlign)
        {
            switch (type)
            {
                // Both orientations share one definition class; the type string passed through is
                // what later tells the view builder which orientation to build.
                case "HorizontalParallelXy":
                case "VerticalParallelXy":
                    return new _XyParallelCoordinateSystemDefinition(layoutDefinition, type, hAlign, vAlign);
                default:
                    // Null for other types reports that this plugin built nothing for them.
                    return null;
            }
        }

        public static readonly _XyParallelCoordinateSystemDefinitionPlugin _defaultPlugin = new _XyParallelCoordinateSystemDefinitionPlugin();

        public _XyParallelCoordinateSystemDefinitionPlugin()
        {
            name = "CoordinateSystem";
            type = "CoordinateSystem";
            priority = 1;
        }

        private string _name;
        public string name { get { return _name; } private set { _name = value; } }

        private string _type;
        public string type { get { return _type; } private set { _type = value; } }

        private double _priority;
        public double priority { get { return _priority; } private set { _priority = value; } }

        /// <summary>
        /// Only "IPlugin" and "ICoordinateSystemDefinitionBuilder" return this instance; any other
        /// name returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                case "ICoordinateSystemDefinitionBuilder":
                    return this;
                default:
                    return null;
            }
        }
    }
}
