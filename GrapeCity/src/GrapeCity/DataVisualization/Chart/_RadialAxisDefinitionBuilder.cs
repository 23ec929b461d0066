/*
 * Decides whether a plot gets a radial axis definition and which screen direction the axis runs
 * in. _buildAxisDefinition returns null unless the plot's coordinate system type is
 * "CartesianRadial" or "MirrorCartesianRadial". It then picks an orientation from the axis type
 * and swapAxes and wraps the result in a _RadialAxisDefinition. queryInterface returns this same
 * object for the builder and plugin roles, and a shared static instance exists from class load.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Runtime.CompilerServices;
    using GrapeCity.DataVisualization.Options;

    public class _RadialAxisDefinitionBuilder : IAxisDefinitionBuilder, IQueryInterface, IPlugin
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

        public _RadialAxisDefinitionBuilder()
        {
            // These values are set only here because the setters are private. The name
            // "RadialAxis" and type "Axis" identify this builder as a plugin.
            this.PluginName = "RadialAxis";
            this.PluginType = "Axis";
            this.priority = 1.0;
        }

        public IAxisDefinition _buildAxisDefinition(ICoordinateSystemDefinition coordinateSystemDefinition, IPlotDefinition plotDefinition, IAxisOption axisOption)
        {
            // Ordinal, case-sensitive comparison: a plot using any other coordinate system name,
            // such as a polygonal one, gets null from this builder.
            if (plotDefinition._getCoordinateSystemType() != "CartesianRadial"
                && plotDefinition._getCoordinateSystemType() != "MirrorCartesianRadial")
            {
                return null;
            }

            Orientation orientation;
            // With swapAxes set, an X axis becomes vertical and any other type horizontal. Without
            // it, X is horizontal and the others are vertical.
            if (plotDefinition._plotConfigOption.swapAxes)
            {
                orientation = axisOption.type == AxisType.X ? Orientation.Vertical : Orientation.Horizontal;
            }
            else
            {
                orientation = axisOption.type == AxisType.X ? Orientation.Horizontal : Orientation.Vertical;
            }

            return new _RadialAxisDefinition(coordinateSystemDefinition, axisOption, orientation, null);
        }

        /// <summary>
        /// Returns this object only for the exact strings "IAxisDefinitionBuilder" and "IPlugin";
        /// every other name returns null.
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

        public static readonly _RadialAxisDefinitionBuilder _defaultRadialAxisDefinitionBuilder = new _RadialAxisDefinitionBuilder();

        private string _pluginName;

        private string _pluginType;

        private double _priority;
    }
}
