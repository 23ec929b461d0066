/*
 * Gives one axis a common scale with its sibling axes by feeding it the view dimensions of every
 * other axis in the list. apply first turns the plugin arguments into a common-scale option,
 * wrapping raw arguments when needed. It then acts only when the option's axis type matches the
 * target axis. The plugin registers as "AxisAddtional" with priority 1 and answers only its own
 * two interface names.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class CartesianAxesCommonScalePlugin : IAxisAddtionalPolicy, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared stateless instance, so one object can serve every axis.
        /// </summary>
        public static readonly CartesianAxesCommonScalePlugin _defaultPlugin = new CartesianAxesCommonScalePlugin();

        public CartesianAxesCommonScalePlugin()
        {
            this.PluginName = "CommonScale";
            this.PluginType = "AxisAddtional";
            this.priority = 1;
        }

        private string _name;
        public string PluginName
        {
            get
            {
                return this._name;
            }
            private set
            {
                this._name = value;
            }
        }

        private string _type;
        public string PluginType
        {
            get
            {
                return this._type;
            }
            private set
            {
                this._type = value;
            }
        }

        private double _priority;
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

        public void apply(IAxisView axisView, List<IAxisView> axisViews, IConfigPluginOption pluginOption)
        {
            // With no plugin option or no arguments there is nothing to configure, and the axis is
            // left alone.
            if (pluginOption == null || pluginOption.arguments == null)
            {
                return;
            }

            IAxesCommonScaleArgumentsOption commonScaleAxisOption;
            if (pluginOption.arguments is IAxesCommonScaleArgumentsOption)
            {
                commonScaleAxisOption = (IAxesCommonScaleArgumentsOption)pluginOption.arguments;
            }
            else
            {
                // Arguments that are not already typed are rebuilt from their raw option object.
                commonScaleAxisOption = new _AxesCommonScaleArgumentsOption(pluginOption.arguments.option(), false);
            }

            // Axes of any other type than the one configured are left alone.
            if (commonScaleAxisOption.type != axisView.axisType)
            {
                return;
            }

            // Only the target axis is skipped here; the other axes are not filtered by type. Each
            // dimension of each other axis is passed to the target's _applyDimension together with
            // its view.
            foreach (var item in axisViews)
            {
                if (item == axisView)
                {
                    continue;
                }

                var dimensions = item._getViewDimensions();
                for (int i = 0; i < dimensions.Length; ++i)
                {
                    var dimension = dimensions[i];
                    axisView._applyDimension(dimension._view, dimension._dimension);
                }
            }
        }

        /// <summary>
        /// There is no base class here, so any name not listed returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IAxisAddtionalPolicy":
                case "IPlugin":
                    return this;
            }
            return null;
        }
    }
}
