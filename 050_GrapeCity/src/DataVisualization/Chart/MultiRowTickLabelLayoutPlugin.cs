using GrapeCity.DataVisualization.Common;
using GrapeCity.DataVisualization.Css;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// MultiRowTickLabelLayoutPlugin class.
    /// </summary>
    public class MultiRowTickLabelLayoutPlugin: ITickLabelLayoutPolicyBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Create a MultiRowTickLabelLayoutPlugin.
        /// </summary>
        public MultiRowTickLabelLayoutPlugin()
        {
            this.name = "MultiRowTickLabelLayoutPlugin";
            this.type = "TickLabelLayout";
            this.priority = 0.0;
        }

        /// <summary>
        /// Default of MultiRowTickLabelLayoutPlugin.
        /// </summary>
        public static readonly MultiRowTickLabelLayoutPlugin defaultPlugin = new MultiRowTickLabelLayoutPlugin();

        /// <summary>
        /// Get/Set the name of MultiRowTickLabelLayoutPlugin.
        /// </summary>
        public string name { get; private set; }

        /// <summary>
        /// Get/Set the type of MultiRowTickLabelLayoutPlugin.
        /// </summary>
        public string type { get; private set; }

        /// <summary>
        /// Build TickLabelLayoutPolicy.
        /// </summary>
        /// <param name="axis"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        public ITickLabelLayoutPolicy _buildTickLabelLayoutPolicy(IAxisView axis, IConfigPluginOption option)
        {
            // Only a bottom line axis gets the multi-row layout; any other axis returns null.
            if (axis._getDefinition()._orientation == AxisOrientation.Bottom && axis is ILineAxisView)
            {
                var argumentsOption = option?.arguments;
                // Arguments of another type, or none at all, are wrapped in a fresh
                // _MultiRowTickLabelLayoutPluginOption built from their raw option, so args is
                // never null here.
                var args = (argumentsOption is IMultiRowTickLabelLayoutPluginOption) ? (IMultiRowTickLabelLayoutPluginOption)argumentsOption : new _MultiRowTickLabelLayoutPluginOption(argumentsOption?.option(), false);
                // The row count comes from args.row.
                return new _MultiRowTickLabelLayoutPolicy(args.row);
            }
            return null;
        }


        /// <summary>
        /// Get/Set the priority of MultiRowTickLabelLayoutPlugin.
        /// </summary>
        public double priority { get; private set; }

        /// <summary>
        /// Get IQueryInterface of MultiRowTickLabelLayoutPlugin.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IQueryInterface queryInterface(string name)
        {
            // Only the two interface names matched here return this plugin; any other name returns
            // null.
            if (name== "ITickLabelLayoutPolicyBuilder")
            {
                return this;
            }
            if(name == "IPlugin")
            {
                return this;
            }
            return null;
        }
    }
}
