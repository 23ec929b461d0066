/*
 * Decides whether a plot gets a polygonal axis definition and which screen direction that axis
 * runs in. _buildAxisDefinition returns null for plots outside the two polygonal coordinate
 * systems. Otherwise it turns the axis type and the plot's swapAxes flag into an orientation and
 * wraps them in a _PolygonalAxisDefinition. queryInterface hands back this same object for the
 * builder and plugin roles, and one shared static instance is created with the class.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Runtime.CompilerServices;
    using GrapeCity.DataVisualization.Options;

    public class _PolygonalAxisDefinitionBuilder : IAxisDefinitionBuilder, IQueryInterface, IPlugin
    {
        public string PluginName
        {
            get
            {
                return this._pluginName;
            }
            private set
            {
                this._pluginName = value;
            }
        }

        public string PluginType
        {
            get
            {
                return this._pluginType;
            }
            private set
            {
                this._pluginType = value;
            }
        }

        public double priority
        {
            get
            {
                return this._priority;
            }
            private set
            {
                this._priority = value;
            }
        }

        public _PolygonalAxisDefinitionBuilder()
        {
            // The plugin identity is fixed here: the setters are private, so the name
            // "PolygonalAxis", type "Axis" and priority 1.0 cannot change after construction.
            this.PluginName = "PolygonalAxis";
            this.PluginType = "Axis";
            this.priority = 1.0;
        }

        public IAxisDefinition _buildAxisDefinition(ICoordinateSystemDefinition coordinateSystemDefinition, IPlotDefinition plotDefinition, IAxisOption axisOption)
        {
            // Only the two polygonal names pass. String equality is ordinal and case-sensitive, so
            // any other name, even "cartesianpolygonal", returns null instead of a definition.
            if (plotDefinition._getCoordinateSystemType() != "CartesianPolygonal"
                && plotDefinition._getCoordinateSystemType() != "MirrorCartesianPolygonal")
            {
                return null;
            }

            Orientation orientation;
            // swapAxes flips the mapping. Unswapped, an X axis runs horizontally and every other
            // axis type runs vertically; swapped, X becomes vertical and the rest horizontal.
            if (plotDefinition._plotConfigOption.swapAxes)
            {
                orientation = axisOption.type == AxisType.X ? Orientation.Vertical : Orientation.Horizontal;
            }
            else
            {
                orientation = axisOption.type == AxisType.X ? Orientation.Horizontal : Orientation.Vertical;
            }

            return new _PolygonalAxisDefinition(coordinateSystemDefinition, axisOption, orientation, null);
        }

        /// <summary>
        /// Only exact matches of the two role names return this object; any other name, including
        /// "IQueryInterface", gets null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "IAxisDefinitionBuilder")
            {
                return this;
            }
            if (name == "IPlugin")
            {
                return this;
            }
            return null;
        }

        public static readonly _PolygonalAxisDefinitionBuilder _defaultPolygonalAxisDefinitionBuilder = new _PolygonalAxisDefinitionBuilder();

        private string _pluginName;

        private string _pluginType;

        private double _priority;
    }
}
