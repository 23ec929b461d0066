/*
 * Two plugins that support a "swing" variant of the mirrored Cartesian XY chart. The definition
 * builder creates a _SwingCoordinateSystemDefinition for "MirrorCartesianXy" layouts where some
 * plot swaps axes and no category field is nested. The layout builder then pairs XY Cartesian
 * views with layout type "SwingXy" and definition type "MirrorCartesianXy" with an ECharts
 * swing-mirror layout policy. Each plugin exposes itself through queryInterface.
 */
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _SwingLineCartesianCoordinateSystemLayoutPlugin : ICoordinateSystemViewLayoutPolicyBuilder
    {
        public _SwingLineCartesianCoordinateSystemLayoutPlugin()
        {
            name = "SwingLineCartesian"; type = "CoordinateSystemLayout";
            priority = 11;
        }
        public ICoordinateSystemViewLayoutPolicy _buildCoordinateSystemViewLayoutPolicy(ICoordinateSystemView view, Options.IConfigPluginOption option)
        {
            // All three checks must pass; any other view gets null.
            if (view is ICartesianCoordinateSystemView && view is IXyCartesianCoordinateSystemView v && v._getLayoutType() == "SwingXy" && v._getDefinition()._type == "MirrorCartesianXy")
            {
                var argument = option?.arguments;
                // Plugin arguments may already be a layout option; otherwise their raw option() is
                // wrapped, and a null argument still yields a new option.
                var optionOfLayout = argument as Options.ICoordinateSystemLayoutOption;
                if (optionOfLayout == null)
                {
                    var argOption = argument?.option();
                    optionOfLayout = new Options._CoordinateSystemLayoutOption(argOption, false);
                }
                return new _EChartSwingMirrorXyCartesianCoordinateSystemViewLayoutPolicy(optionOfLayout);
            }
            else
                return null;
        }
        /// <summary>
        /// Shared instance, so callers need not construct their own.
        /// </summary>
        static readonly public _SwingLineCartesianCoordinateSystemLayoutPlugin _defaultPlugin = new _SwingLineCartesianCoordinateSystemLayoutPlugin();
        public string name { get; private set; }
        public string type { get; private set; }
        public double priority { get; private set; }
        /// <summary>
        /// Only "IPlugin" and "ICoordinateSystemViewLayoutPolicyBuilder" resolve to this instance;
        /// any other name gives null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                default:
                    return null;
                case "IPlugin":
                case "ICoordinateSystemViewLayoutPolicyBuilder":
                    return this;
            }
        }
    }
    public class SwingLineCartesianCoordinateSystemPlugin : ICoordinateSystemDefinitionBuilder
    {
        static readonly public SwingLineCartesianCoordinateSystemPlugin defaultPlugin = new SwingLineCartesianCoordinateSystemPlugin();
        public SwingLineCartesianCoordinateSystemPlugin()
        {
            name = "SwingCoordinateSystem"; type = "CoordinateSystem";
            priority = 3;
        }
        public ICoordinateSystemDefinition _buildCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, string type, Options.HAlign? hAlign, Options.VAlign? vAlign)
        {
            if (type == "MirrorCartesianXy")
            {
                var plotOptions = layoutDefinition._plotOptions;
                // A category field like "Region>City" splits into two parts and blocks the swing
                // definition, even when axes are swapped.
                if (plotOptions.some(a => a.config.swapAxes) && !plotOptions.some(a => a.encodings.category.field.split(">").Count > 1))
                    return new _SwingCoordinateSystemDefinition(layoutDefinition, hAlign, vAlign);
            }
            return null;
        }


        public string name { get; private set; }
        public string type { get; private set; }
        public double priority { get; private set; }
        /// <summary>
        /// Only "IPlugin" and "ICoordinateSystemDefinitionBuilder" resolve to this instance.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                case "ICoordinateSystemDefinitionBuilder":
                    return this;
                default: return null;
            }
        }
    }
}
