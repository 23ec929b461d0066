/*
 * Builds the swing layout policy for a coordinate-system view. It applies only when the view is
 * both a Cartesian and an XY Cartesian view, its layout type is "SwingXy", and its definition type
 * is "MirrorCartesianXy", the same type the swing definition plugin accepts. Otherwise it returns
 * null. The policy's options come from the plugin option's arguments, converted to a layout option
 * when needed.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {
    public class _SwingLineCartesianCoordinateSystemLayoutPlugin : ICoordinateSystemViewLayoutPolicyBuilder, IQueryInterface, IPlugin {
        public static readonly _SwingLineCartesianCoordinateSystemLayoutPlugin _defaultPlugin = new _SwingLineCartesianCoordinateSystemLayoutPlugin();
        private string pluginName;
        private string pluginType;
        private double priorityValue;
        public _SwingLineCartesianCoordinateSystemLayoutPlugin() {
            this.PluginName = "SwingLineCartesian";
            this.PluginType = "CoordinateSystemLayout";
            this.priority = 11;
        }
        public ICoordinateSystemViewLayoutPolicy _buildCoordinateSystemViewLayoutPolicy(ICoordinateSystemView view, IConfigPluginOption option) {
            // A null option, or an option whose arguments are null, still produces a policy, built
            // from a null raw option.
            IOption newOptions = option != null ? option.arguments : null;
            // Both interface checks are needed before the cast below, so a view implementing only
            // one of them is rejected rather than failing later.
            if (!(view is ICartesianCoordinateSystemView) || !(view is IXyCartesianCoordinateSystemView)) {
                return null;
            }
            IXyCartesianCoordinateSystemView xyView = view as IXyCartesianCoordinateSystemView;
            if (xyView._getLayoutType() != "SwingXy" || xyView._getDefinition()._type != "MirrorCartesianXy") {
                return null;
            }
            // Arguments that already implement the layout option interface are used as they are.
            // Anything else is rebuilt from its raw option value.
            ICoordinateSystemLayoutOption layoutOption = newOptions as ICoordinateSystemLayoutOption;
            if (layoutOption == null) {
                layoutOption = new GrapeCity.DataVisualization.Options._CoordinateSystemLayoutOption(newOptions != null ? newOptions.option() : null, false);
            }
            return new _EChartSwingMirrorXyCartesianCoordinateSystemViewLayoutPolicy(layoutOption);
        }
        public string PluginName {
            get {
                return this.pluginName;
            }
            private set {
                this.pluginName = value;
            }
        }
        public string PluginType {
            get {
                return this.pluginType;
            }
            private set {
                this.pluginType = value;
            }
        }
        public double priority {
            get {
                return this.priorityValue;
            }
            private set {
                this.priorityValue = value;
            }
        }
        /// <summary>
        /// The match is exact. Only these two names return this; any other name yields null.
        /// </summary>
        public IQueryInterface queryInterface(string name) {
            if (name == "ICoordinateSystemViewLayoutPolicyBuilder" || name == "IPlugin") {
                return this;
            }
            return null;
        }
    }
}
