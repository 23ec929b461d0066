/*
 * A plugin that creates mirror polygonal Cartesian coordinate system definitions. It has the name
 * "MirrorCoordinateSystem", the type "CoordinateSystem" and priority 2, and it offers one shared
 * default instance. The builder method answers only one type string and returns null for every
 * other type. queryInterface exposes the same object as a plugin or as a builder.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _MirrorPolygonalCartesianCoordinateSystemDefinitionPlugin
        : ICoordinateSystemDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// A single shared instance; the plugin's properties have private setters, so they keep the
        /// values set in the constructor.
        /// </summary>
        public static readonly _MirrorPolygonalCartesianCoordinateSystemDefinitionPlugin _defaultPlugin = new _MirrorPolygonalCartesianCoordinateSystemDefinitionPlugin();

        #region ICoordinateSystemDefinitionBuilder
        public _MirrorPolygonalCartesianCoordinateSystemDefinitionPlugin()
        {
            this.PluginName = "MirrorCoordinateSystem";
            this.PluginType = "CoordinateSystem";
            this.priority = 2;
        }

        /// <summary>
        /// The match is exact and case-sensitive. For example, "mirrorCartesianPolygonal" or a null
        /// type gives null, and the null result means this builder does not handle that type.
        /// </summary>
        public ICoordinateSystemDefinition _buildCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, string type, HAlign? hAlign, VAlign? vAlign)
        {
            if(type == "MirrorCartesianPolygonal")
                return new _MirrorPolygonalCartesianCoordinateSystemDefinition(layoutDefinition, hAlign, vAlign);
            return null;
        }

        string _name;

        public string PluginName
        {
            get { return _name; }
            private set { _name = value; }
        }

        string _type;

        public string PluginType
        {
            get { return _type; }
            private set { _type = value; }
        }

        double _priority;

        public double priority
        {
            get { return _priority; }
            private set { _priority = value; }
        }
        #endregion
        #region IPluginQueryInterface
        /// <summary>
        /// Any other name, including "IQueryInterface", returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                case "ICoordinateSystemDefinitionBuilder":
                    return this;
            }
            return null;
        }
        #endregion
    }
}
