/*
 * Plugin that builds an XY Cartesian coordinate system definition when asked for the "CartesianXy"
 * type and returns null for any other type. One shared instance is exposed as _defaultPlugin. The
 * constructor sets name, type and priority once, through private setters. queryInterface returns
 * this same object for the builder and plugin interface names.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    ///  define.
    /// </summary>
    public class _XyCartesianCoordinateSystemDefinitionPlugin : ICoordinateSystemDefinitionBuilder
    {
        private string _name;
        private string _type;
        private double _priority;

        /// <summary>
        ///  define.
        /// </summary>
        public static readonly _XyCartesianCoordinateSystemDefinitionPlugin _defaultPlugin = new _XyCartesianCoordinateSystemDefinitionPlugin();

        /// <summary>
        /// _XyCartesianCoordinateSystemDefinitionPlugin.
        /// </summary>
        public _XyCartesianCoordinateSystemDefinitionPlugin()
        {
            // name and type are both the generic "CoordinateSystem", not "CartesianXy", which is
            // what the build method compares against.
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
            // The comparison is exact and case-sensitive, so "cartesianxy", "" or null all return
            // null.
            if (type == "CartesianXy")
            {
                // The alignments are passed on unchanged, and the fourth constructor argument is
                // always null here; each matching call creates a new definition.
                return new _XyCartesianCoordinateSystemDefinition(layoutDefinition, hAlign, vAlign, null);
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
            // Both names return this instance; any other name, including null, returns null.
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
