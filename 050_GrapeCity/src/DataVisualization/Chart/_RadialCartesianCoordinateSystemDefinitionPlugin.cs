/*
 * Plugin that builds a radial Cartesian coordinate system definition when asked for the
 * "CartesianRadial" type and returns null for any other type. A single shared instance is exposed
 * as _defaultPlugin. The constructor sets name, type and priority once, through private setters.
 * queryInterface returns this same object for the builder and plugin interface names.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// _RadialCartesianCoordinateSystemDefinitionPlugin.
    /// </summary>
    public class _RadialCartesianCoordinateSystemDefinitionPlugin : ICoordinateSystemDefinitionBuilder
    {
        private string _name;
        private string _type;
        private double _priority;

        /// <summary>
        ///  create.
        /// </summary>
        public static readonly _RadialCartesianCoordinateSystemDefinitionPlugin _defaultPlugin = new _RadialCartesianCoordinateSystemDefinitionPlugin();

        /// <summary>
        ///  _RadialCartesianCoordinateSystemDefinitionPlugin.
        /// </summary>
        public _RadialCartesianCoordinateSystemDefinitionPlugin()
        {
            // name and type are both the generic "CoordinateSystem", not the "CartesianRadial"
            // value that _buildCoordinateSystemDefinition matches on.
            name = "CoordinateSystem";
            type = "CoordinateSystem";
            priority = 1;
        }

        /// <summary>
        ///  _buildCoordinateSystemDefinition.
        /// </summary>
        /// <param name="layoutDefinition"></param>
        /// <param name="type"></param>
        /// <param name="hAlign"></param>
        /// <param name="vAlign"></param>
        /// <returns></returns>
        public ICoordinateSystemDefinition _buildCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, string type, HAlign? hAlign, VAlign? vAlign)
        {
            // C# string == is an exact, case-sensitive ordinal comparison, so "cartesianradial",
            // "" or null all fall through and return null.
            if (type == _RadialCartesianCoordinateSystemDefinition._type)
            {
                // layoutDefinition, hAlign and vAlign are passed on unchanged, even when the
                // alignments are null, and each call creates a new definition.
                return new _RadialCartesianCoordinateSystemDefinition(layoutDefinition, hAlign, vAlign);
            };

            return null;
        }

        /// <summary>
        ///  name.
        /// </summary>
        public string name { get => _name; private set => _name = value; }

        /// <summary>
        ///  type.
        /// </summary>
        public string type { get => _type; private set => _type = value; }

        /// <summary>
        ///  priority.
        /// </summary>
        public double priority { get => _priority; private set => _priority = value; }

        /// <summary>
        ///  queryInterface.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IQueryInterface queryInterface(string name)
        {
            // Both names resolve to this same instance; any other name, including null, matches no
            // case and gets null.
            switch (name)
            {
                case "ICoordinateSystemDefinitionBuilder":
                case "IPlugin":
                    return this;
            };

            return null;
        }
    }
}
