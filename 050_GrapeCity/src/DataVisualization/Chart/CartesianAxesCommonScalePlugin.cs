/*
 * Plugin that lets one axis take in the dimensions collected by the other axes. For the axis whose
 * type matches the configured argument, apply passes the view dimensions of every other axis in
 * the list into that axis through _applyDimension. It reports itself under the additional-axis
 * plugin type with priority 1. A single default instance is created by the static constructor.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class CartesianAxesCommonScalePlugin : IAxisAddtionalPolicy, IQueryInterface, IPlugin
    {
        public static readonly CartesianAxesCommonScalePlugin _defaultPlugin;
        public CartesianAxesCommonScalePlugin()
        {
            name = "CommonScale";
            type = "AxisAddtional";
            priority = 1;
        }
        private string _name;
        public string name
        {
            get
            {
                return _name;
            }
            private set
            {
                _name = value;
            }
        }
        private string _type;
        public string type
        {
            get
            {
                return _type;
            }
            private set
            {
                _type = value;
            }
        }
        private double _priority;
        public double priority
        {
            get
            {
                return _priority;
            }
            private set
            {
                _priority = value;
            }
        }

        public void apply(IAxisView axisView, List<IAxisView> axisViews, IConfigPluginOption pluginOption)
        {
            // Without an option or its arguments, no axis is changed.
            if (pluginOption == null)
            {
                return;
            }
            if (pluginOption.arguments == null)
            {
                return;
            }
            IAxesCommonScaleArgumentsOption option;
            // Arguments not already in the typed form are wrapped from their raw option() value,
            // so both typed and plain argument objects are accepted.
            if (!(pluginOption.arguments is IAxesCommonScaleArgumentsOption))
            {
                option = new _AxesCommonScaleArgumentsOption(pluginOption.arguments.option(), false);
            }
            else
            {
                option = pluginOption.arguments as IAxesCommonScaleArgumentsOption;
            }

            // Only the axis whose axisType equals the configured type is changed; for every other
            // axis the call returns here and leaves it untouched.
            if (option.type != axisView.axisType)
            {
                return;
            }

            foreach (var _axisView in axisViews)
            {
                // The target axis is skipped by reference so that its own dimensions are not
                // applied to itself a second time.
                if (_axisView == axisView)
                {
                    continue;
                }
                var dimensions = _axisView._getViewDimensions();
                for (var i = 0; i < dimensions.Length; i++)
                {
                    var dimension = dimensions[i];
                    axisView._applyDimension(dimension._view, dimension._dimension);
                }
            }
        }
        public IQueryInterface queryInterface(string name)
        {
            // There is no base lookup here, so any name other than these two gets null.
            switch (name)
            {
                case "IPlugin":
                case "IAxisAddtionalPolicy":
                    return this;
            }
            return null;
        }
        static CartesianAxesCommonScalePlugin()
        {
            _defaultPlugin = new CartesianAxesCommonScalePlugin();
        }
    }
}
