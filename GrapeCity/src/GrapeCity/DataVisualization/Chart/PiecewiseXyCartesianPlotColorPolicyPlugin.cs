/*
 * Registers a plot color policy builder named "Piecewise" under the "PlotColorPolicy" plugin type,
 * and the static constructor creates one shared default instance. When asked to build a policy, it
 * accepts only Cartesian plot views whose axis mode is Cartesian. It reads the plugin arguments as
 * piecewise color options and passes the ranges and the resolved out-of-range color to
 * _PiecewiseXyCartesianPlotColorPolicy. In every other case it returns null.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;


    public class PiecewiseXyCartesianPlotColorPolicyPlugin : IPlotColorPolicyBuilder, IQueryInterface, IPlugin
    {

        public static readonly PiecewiseXyCartesianPlotColorPolicyPlugin defaultPlugin;
        private string _pluginName;
        private string _pluginType;
        private double _priority;

        static PiecewiseXyCartesianPlotColorPolicyPlugin()
        {
            defaultPlugin = new PiecewiseXyCartesianPlotColorPolicyPlugin();
        }

        public PiecewiseXyCartesianPlotColorPolicyPlugin()
        {
            PluginName = "Piecewise";
            PluginType = "PlotColorPolicy";
            priority = 0;
        }

        public string PluginName
        {
            get { return _pluginName; }
            private set { _pluginName = value; }
        }

        public string PluginType
        {
            get { return _pluginType; }
            private set { _pluginType = value; }
        }

        public double priority
        {
            get { return _priority; }
            private set { _priority = value; }
        }

        /// <summary>
        /// Returns null for non-Cartesian views, for views whose axis mode is not Cartesian, and
        /// when the out-of-range color is missing or cannot be converted, so a policy exists only
        /// when a fallback color is available.
        /// </summary>
        public IPlotColorPolicy _buildPlotColorPolicy(IPlotView plotView, IConfigPluginOption pluginOption)
        {
            if (!(plotView is ICartesianPlotView))
            {
                return null;
            }

            if (((ICartesianPlotView)plotView)._getCartesianPlotDefinition()._getAxisMode() !=
                AxisMode.Cartesian)
            {
                return null;
            }

            var option = pluginOption != null ? pluginOption.arguments : null;
            IPiecewisePlotColorOption plotOption;
            // Arguments that are already piecewise options are used as they are; anything else,
            // including null arguments, is wrapped in a new _PiecewisePlotColorOption built from
            // its raw option value.
            if (option is IPiecewisePlotColorOption)
            {
                plotOption = (IPiecewisePlotColorOption)option;
            }
            else
            {
                plotOption = new _PiecewisePlotColorOption(option != null ? option.option() : null, false);
            }

            if (plotOption.outOfRangeColor != null)
            {
                var foreground = _OptionUtility._colorFromOption(plotOption.outOfRangeColor);
                if (foreground != null)
                {
                    return new _PiecewiseXyCartesianPlotColorPolicy(plotOption.ranges, foreground);
                }
            }

            return null;

        }

        /// <summary>
        /// Returns itself for the two interface names this class answers to; any other name,
        /// including "IQueryInterface", yields null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "IPlotColorPolicyBuilder")
            {
                return this;
            }

            if (name == "IPlugin")
            {
                return this;
            }

            return null;
        }

    }
}
